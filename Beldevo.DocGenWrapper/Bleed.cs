/*
 * Holds bleed settings read from an XML element: two sets of four margins, a rotation code, and a
 * page-range type with its range string. Both constructors set defaults first. ConfigProperty then
 * splits the range string into PageRangePair entries and sets the flag that matches the type.
 * Callers read the flags and lists, not the raw strings. PDFNormalize applies set 1 to custom
 * ranges and alternates sets 1 and 2 for the even/odd type.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Xml;
namespace Beldevo.DocGenWrapper
{
	
	public class Bleed
	{
		
		/// <summary>
		/// Only these two range-type codes are accepted. The XML constructor resets any other value
		/// to custom with page "1".
		/// </summary>
		private const int BleedRangeType_Custom = 0;
        
		private const int BleedRangeType_EvenOrOdd = 1;
		/// <summary>
		/// Margin set 1. PDFNormalize uses it for custom ranges and for odd positions in the
		/// even/odd selection.
		/// </summary>
		public float bleed1_left;
        public float bleed1_top;
        public float bleed1_right;
        public float bleed1_bottom; 
        /// <summary>
        /// Margin set 2, used only for even positions in the even/odd selection.
        /// </summary>
        public float bleed2_left;
        public float bleed2_top;
        public float bleed2_right;
        public float bleed2_bottom;
        public int rotate;
        public int rangetype;
        public string pagerange;

        public bool bCustomPageRange;
        /// <summary>
        /// Created only when rangetype is custom, and otherwise left null. evenOddPageList follows
        /// the same rule for the even/odd type.
        /// </summary>
        public ArrayList customPageList;
        public bool bEvenOddPageRange;  
        public ArrayList evenOddPageList;
		
		public Bleed()
		{
			bleed1_left = bleed1_top = bleed1_right = bleed1_bottom = 0;
			bleed2_left = bleed2_top = bleed2_right = bleed2_bottom = 0;
			rotate = 0; // not rotate as default

            rangetype = BleedRangeType_Custom; // according to page range
            // ConfigProperty splits "1--1" at the first '-', so Substring(0,1) gives "1" and
            // Substring(2) gives "-1". This yields the pair (1, -1), and callers read an end of -1
            // as the last page.
            pagerange = "1--1"; // all page
            ConfigProperty();
		}
		
		public  Bleed(XmlNode root)
        {
			bleed1_left = bleed1_top = bleed1_right = bleed1_bottom = 0;
			bleed2_left = bleed2_top = bleed2_right = bleed2_bottom = 0;
			rotate = 0; // not rotate as default

            rangetype = BleedRangeType_Custom; // according to page range
            // This default covers only page 1, unlike the parameterless constructor's "1--1".
            pagerange = "1"; // be the first page

            // With a null root, ConfigProperty is never called, so both flags stay false and both
            // lists stay null.
            if(root != null)
            {
                string    str_bleed;
                XmlElement elem = (XmlElement)root;
                if(elem.HasAttribute("bleed1"))

                {
                    str_bleed = elem.GetAttribute("bleed1");
                    string[] str_bleedarray = str_bleed.Split(';');
                    // A value that does not split into exactly four parts, such as "3;3;3", is
                    // ignored and the margins stay 0. InvariantCulture means the decimal separator
                    // is always '.'.
                    if(str_bleedarray.Length == 4)
                    {
                        bleed1_left = float.Parse(str_bleedarray[0], CultureInfo.InvariantCulture);
                        bleed1_top = float.Parse(str_bleedarray[1], CultureInfo.InvariantCulture);
                        bleed1_right = float.Parse(str_bleedarray[2], CultureInfo.InvariantCulture);
                        bleed1_bottom = float.Parse(str_bleedarray[3], CultureInfo.InvariantCulture);
                    }
                }
                if(elem.HasAttribute("bleed2"))
                {
                    str_bleed = elem.GetAttribute("bleed2");
                    string[] str_bleedarray = str_bleed.Split(';');
                    if(str_bleedarray.Length == 4)
                    {
                        bleed2_left = float.Parse(str_bleedarray[0], CultureInfo.InvariantCulture);
                        bleed2_top = float.Parse(str_bleedarray[1], CultureInfo.InvariantCulture);
                        bleed2_right = float.Parse(str_bleedarray[2], CultureInfo.InvariantCulture);
                        bleed2_bottom = float.Parse(str_bleedarray[3], CultureInfo.InvariantCulture);
                    }
                }

                if(elem.HasAttribute("rotate"))
                {
                    str_bleed = elem.GetAttribute("rotate");
                    // int.Parse throws FormatException on a non-numeric attribute. The same
                    // applies to bleedrangetype.
                    rotate = int.Parse(str_bleed);
                    rotate = NormalizeRotate.GetNormalizeRotate(rotate);
                }

                if(elem.HasAttribute("bleedrangetype"))
                {
                    str_bleed = elem.GetAttribute("bleedrangetype");
                    rangetype = int.Parse(str_bleed);
                }
                if(elem.HasAttribute("bleedpagerange"))
                {
                    pagerange = elem.GetAttribute("bleedpagerange");
                }

                // 若PageRange[Type, Content] 非法，则需要进行处理
                if (false == IsValidBleedPageRangeType(rangetype))
                {
                    rangetype = BleedRangeType_Custom; // according to page range
                    pagerange = "1"; // be the first page
                }

                // 在构造函数中就进行解析，以前是在函数调用过程中进行解析

                ConfigProperty();
            }
		}


        private bool IsValidBleedPageRangeType(int nType)
        {
            bool bIsValidRangeType = true;
            if (nType != BleedRangeType_Custom &&
                nType != BleedRangeType_EvenOrOdd)
            {
                bIsValidRangeType = false;
            }
            return bIsValidRangeType;
        }
	
        /// <summary>
        /// Both flags are cleared first, so at most one of them is true afterwards. Each
        /// ';'-separated item is either "n", giving (n, n), or "a-b", giving (a, b). For example,
        /// "2;5-7" yields (2,2) and (5,7). Start greater than end is kept as is, and callers skip
        /// such pairs. An empty item, or one starting with '-', gives int.Parse an empty or
        /// non-numeric string and throws.
        /// </summary>
        private void ConfigProperty()
        {
            this.bCustomPageRange = false;
            this.bEvenOddPageRange = false;
		
            // according to the rangetype of the page range
            // confige the various property of pagerange
            if (this.rangetype == Bleed.BleedRangeType_Custom)
            {
                this.bCustomPageRange = true;
			
                this.customPageList = new ArrayList();
                int nStart = 0;
                int nEnd = 0;
                string[] rangeArray = this.pagerange.Split(';');
                foreach (string str_single in rangeArray)
                {
                    int nIndex = str_single.IndexOf('-');
                    // just one page
                    if (nIndex == -1)
                    {
                        nStart = int.Parse(str_single);
                        nEnd = nStart;
                    }
                    else
                    {
                        string str_start = str_single.Substring(0, nIndex);
                        string str_end = str_single.Substring(nIndex + 1);
                        nStart = int.Parse(str_start);
                        nEnd = int.Parse(str_end);
                    }

                    PageRangePair pair = new PageRangePair(nStart, nEnd);
                    this.customPageList.Add(pair);
                }
            }
            else if (this.rangetype == Bleed.BleedRangeType_EvenOrOdd)
            {
                this.bEvenOddPageRange = true;

                this.evenOddPageList = new ArrayList();
                int nStart = 0;
                int nEnd = 0;
                string[] rangeArray = this.pagerange.Split(';');
                foreach (string str_single in rangeArray)
                {
                    int nIndex = str_single.IndexOf('-');
                    // just one page
                    if (nIndex == -1)
                    {
                        nStart = int.Parse(str_single);
                        nEnd = nStart;
                    }
                    else
                    {
                        string str_start = str_single.Substring(0, nIndex);
                        string str_end = str_single.Substring(nIndex + 1);
                        nStart = int.Parse(str_start);
                        nEnd = int.Parse(str_end);
                    }

                    PageRangePair pair = new PageRangePair(nStart, nEnd);
                    this.evenOddPageList.Add(pair);
                }
            }
        }

	}
}
