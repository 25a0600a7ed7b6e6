/*
 * Describes one source PDF whose pages are to be inserted into another document. The constructor
 * stores the raw settings and at once parses the page-range text into flags and values, according
 * to the range type: 0 for an explicit list, 1 for even or odd pages, 2 for every n-th page.
 * PageRangePair holds one parsed start and end, PageRangeType checks the type code, and CompareTo
 * lets a list of these objects be sorted by insertafterindex.
 */
using System;
using System.Collections;

namespace Beldevo.DocGenWrapper
{
    //page range Object.
    public class PageRangePair
    {
        public PageRangePair(int startpage, int endpage)
        {
            nStart = startpage;
            nEnd = endpage;
        }
        public int nStart;
        public int nEnd;
    }

    //pagerange type
    public class PageRangeType
    {
        public PageRangeType()
        {
        }

        //custom page range
        public const int PageRangeType_Custom = 0;

        //Even or Odd
        public const int PageRangeType_EvenOrOdd = 1;

        //Multiple Time
        public const int PageRangeType_MultipleTimes = 2;

        /// <summary>
        /// Accepts only the codes 0, 1 and 2; every other value gives false.
        /// </summary>
        public static bool IsValidPageRangeType(int nType)
        {
            bool bRet = true;
            if (PageRangeType_Custom != nType &&
                PageRangeType_EvenOrOdd != nType &&
                PageRangeType_MultipleTimes != nType)
            {
                bRet = false;
            }
            return bRet;
        }
    }

    //insert page object
    public class InsertPagesObj : IComparable
    {
        public string path;
        public string password;
        public int rangetype;
        public string pagerange;
        /// <summary>
        /// 0 places the pages before the main file, -1 after everything, and any other value after
        /// that page of the main file. Sorting uses this value alone.
        /// </summary>
        public int insertafterindex;
        public bool bCustomPageRange;           //custom page range
        public ArrayList customPageList;  // page range list
        public bool bEvenOrOddPageRange;        //even or odd page
        public bool bEvenPage;
        public bool bMultipleTimesPageRange;    //multiple times
        public int nMultipleNumber;
        public InsertPagesObj(string path, string password, int rangetype, string pagerange, int insertafterindex)
        {
            this.path = path;
            this.password = password;
            this.rangetype = rangetype;
            this.pagerange = pagerange;
            this.insertafterindex = insertafterindex;
            // ConfigProperty must run after the fields above are set, because it reads rangetype
            // and pagerange.
            ConfigProperty();
        }

        /// <summary>
        /// Clears all three mode flags, then sets the one that matches rangetype. With an unknown
        /// code all flags stay false and customPageList stays null. Non-numeric text makes
        /// int.Parse throw FormatException.
        /// </summary>
        private void ConfigProperty()
        {
            bCustomPageRange = false;
            bEvenOrOddPageRange = false;
            bMultipleTimesPageRange = false;
            if (this.rangetype == PageRangeType.PageRangeType_Custom)
            {
                bCustomPageRange = true;

                customPageList = new ArrayList();
                int startpage = 0, endpage = 0;
                // Entries are separated by ';' and empty ones are dropped. Each entry is a single
                // page or "a-b", split at the first dash. Example: "1;3-5;8--1" gives (1,1), (3,5)
                // and (8,-1); AdjustPageRange later reads an end of -1 as the last page.
                string[] strlist = this.pagerange.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (object o in strlist)
                {
                    string str = (string)o;
                    int nIndex = str.IndexOf('-');
                    if (-1 == nIndex)
                    {
                        startpage = int.Parse(str);
                        endpage = startpage;
                    }
                    else
                    {
                        string str1 = str.Substring(0, nIndex);
                        string str2 = str.Substring(nIndex + 1);
                        startpage = int.Parse(str1);
                        endpage = int.Parse(str2);
                    }
                    PageRangePair item = new PageRangePair(startpage, endpage);
                    customPageList.Add(item);
                }
            }
            else if (this.rangetype == PageRangeType.PageRangeType_EvenOrOdd)
            {
                bEvenOrOddPageRange = true;
                //1: even case, other odd case
                int nEvenOrOdd = int.Parse(this.pagerange);
                // Only the value 1 selects even pages; any other number, such as 0 or 2, selects
                // odd pages.
                bEvenPage = (1 == nEvenOrOdd) ? true : false;
            }
            else if (this.rangetype == PageRangeType.PageRangeType_MultipleTimes)
            {
                bMultipleTimesPageRange = true;
                int nMuliple = int.Parse(pagerange);
                // Values below 2 are raised to 2, so "0" or "1" still picks every second page,
                // while "5" picks pages 5, 10, 15 and so on.
                if (nMuliple < 2)
                {
                    nMultipleNumber = 2;
                }
                else
                {
                    nMultipleNumber = nMuliple;
                }
            }
        }

        #region IComparable ≥…‘±

        /// <summary>
        /// Orders by insertafterindex alone. Any argument that is not an InsertPagesObj, null
        /// included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is InsertPagesObj)
            {
                InsertPagesObj c = (InsertPagesObj)obj;
                return this.insertafterindex.CompareTo(c.insertafterindex);
            }
            throw new ArgumentException("object is not a InsertPagesObj");
        }
        #endregion
    }
}
