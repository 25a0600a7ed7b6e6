/*
 * Holds the size, margins, trace flag, default font and flow areas of one page, and converts them
 * to and from an XML element. CreatePageObjFromXML reads the attributes, falling back to the same
 * defaults the parameterless constructor uses, builds the page and then parses each FlowArea child
 * with the page's default font. ToXml writes only the attributes that differ from those defaults,
 * followed by each flow area's own XML in list order.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;


namespace Beldevo.DocGenWrapper
{
	public class PageObj
	{
		private float m_fWidth;
		private float m_fHeight;
		private float m_fMarginLeft;
		private float m_fMarginRight;
		private float m_fMarginTop;
		private float m_fMarginBottom;
		private bool m_bTraceFlowArea;
		private FontObj m_DefaultFontObj;
		private List<FlowAreaObj> m_FlowAreaList;

		public PageObj()
		{
			// The values are in points, and ToXml compares against these exact numbers to decide
			// what to omit.
			m_fWidth = 595.0f;			// default is A4 size.
			m_fHeight = 842.0f;
			m_fMarginLeft = 0.0f;
			m_fMarginRight = 0.0f;
			m_fMarginTop = 0.0f;
			m_fMarginBottom = 0.0f;
			m_bTraceFlowArea = false;
			m_DefaultFontObj = null;
			m_FlowAreaList = new List<FlowAreaObj>();
		}

		/// <summary>
		/// Creates a page with tracing off and null passed in as the default font.
		/// </summary>
		public PageObj(float fWidth, float fHeight, float fMarginLeft,
					   float fMarginRight, float fMarginTop, float fMarginBottom)
			: this(fWidth, fHeight, fMarginLeft, fMarginRight, fMarginTop, fMarginBottom, null, false)
		{
		}

		public PageObj(	float fWidth, float fHeight, float fMarginLeft,
						float fMarginRight, float fMarginTop, float fMarginBottom,
						FontObj defaultFontObj, bool bTraceFlowArea)
		{
			m_fWidth = fWidth;
			m_fHeight = fHeight;
			m_fMarginLeft = fMarginLeft;
			m_fMarginRight = fMarginRight;
			m_fMarginTop = fMarginTop;
			m_fMarginBottom = fMarginBottom;
			m_bTraceFlowArea = bTraceFlowArea;
			// The default font goes through the FontObj constructor, even when null, rather than
			// being stored as given.
			m_DefaultFontObj = new FontObj(defaultFontObj);
			m_FlowAreaList = new List<FlowAreaObj>();
		}

		/// <summary>
		/// Width and height are compared exactly, so only 595 and 842 themselves are left out. The
		/// margins are written together as "left right top bottom", for example "36 36 20 20",
		/// whenever any of them is non-zero.
		/// </summary>
		public void ToXml(XmlWriter write, String strElementName)
		{
			write.WriteStartElement(strElementName);

			if( m_fWidth != 595.0f )
			{
				write.WriteAttributeString("Width", m_fWidth.ToString(CultureInfo.InvariantCulture));
			}

			if ( m_fHeight != 842.0f )
			{
				write.WriteAttributeString("Height", m_fHeight.ToString(CultureInfo.InvariantCulture));
			}

			if( (m_fMarginLeft != 0.0f) ||
				(m_fMarginRight != 0.0f) ||
				(m_fMarginTop != 0.0f) ||
				(m_fMarginBottom != 0.0f) )
			{
				write.WriteAttributeString("Margin", String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}",
																	m_fMarginLeft,
																	m_fMarginRight,
																	m_fMarginTop,
																	m_fMarginBottom));
			}

			if ( m_bTraceFlowArea == true)
			{
				write.WriteAttributeString("TraceArea", "1");
			}

			
			foreach (FlowAreaObj flowAreaObj in m_FlowAreaList)
			{
				flowAreaObj.ToXml(write);
			}

			write.WriteEndElement();
		}

		public void ToXml(XmlWriter write)
		{
			ToXml(write, "Page");
		}

		public void AddFlowAreaObj( FlowAreaObj flowAreaObj )
		{
			m_FlowAreaList.Add(flowAreaObj);
		}

		static public PageObj CreatePageObjFromXML(XmlNode root)
		{
			return CreatePageObjFromXML(root, null);
		}

		/// <summary>
		/// Returns null for a null node. The node must be an element or the cast throws, and
		/// malformed numbers throw from the parsers instead of falling back to the defaults.
		/// </summary>
		static public PageObj CreatePageObjFromXML(XmlNode root, FontObj defaultFontObj)
		{
			PageObj pageObj = null;
			String strTmp = "";

			if( root == null )
			{
				return null;
			}

			// Get the Page info.
			XmlElement ele = (XmlElement)root;

            char[] splitChars = { ' ' };

            // Width, Default is: 595
            float fWidth = 595.0f;
            if (ele.HasAttribute("Width"))
            {
                strTmp = ele.GetAttribute("Width");
                fWidth = float.Parse(strTmp, CultureInfo.InvariantCulture);
            }

            // Height, Default is: 842
            float fHeight = 842.0f;
            if (ele.HasAttribute("Height"))
            {
                strTmp = ele.GetAttribute("Height");
                fHeight = float.Parse(strTmp, CultureInfo.InvariantCulture);
            }

            // Margin, Default is: "0 0 0 0"
            float fMarginLeft = 0.0f;
            float fMarginRight = 0.0f;
            float fMarginTop = 0.0f;
            float fMarginBottom = 0.0f;
            if (ele.HasAttribute("Margin"))
            {
                strTmp = ele.GetAttribute("Margin");
                String[] arrString = strTmp.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                // A Margin with fewer than four values is ignored as a whole, leaving all margins
                // at 0; values past the fourth are ignored.
                if (arrString.Length >= 4)
                {
                    fMarginLeft = float.Parse(arrString[0], CultureInfo.InvariantCulture);
                    fMarginRight = float.Parse(arrString[1], CultureInfo.InvariantCulture);
                    fMarginTop = float.Parse(arrString[2], CultureInfo.InvariantCulture);
                    fMarginBottom = float.Parse(arrString[3], CultureInfo.InvariantCulture);
                }
            }

            // TraceArea, Default is: "0"
            bool bTraceArea = false;
            if (ele.HasAttribute("TraceArea"))
            {
                strTmp = ele.GetAttribute("TraceArea");
                // Any non-zero integer turns tracing on; text such as "true" makes int.Parse
                // throw.
                bTraceArea = ((int.Parse(strTmp) == 0) ? false : true);
            }

            pageObj = new PageObj(fWidth, fHeight, fMarginLeft, fMarginRight, fMarginTop, fMarginBottom, defaultFontObj, bTraceArea);

            // FlowArea
            XmlNodeList flowareaList = root.SelectNodes("FlowArea");
            // Only direct FlowArea children are read, each with the page's own default font rather
            // than the argument; ones that fail to parse are skipped.
            foreach (XmlNode flowareaNode in flowareaList)
            {
                FlowAreaObj flowAreaObj = FlowAreaObj.CreateFlowAreaObjFromXML(flowareaNode, pageObj.DefaultFont);
                if (flowAreaObj != null)
                {
                    pageObj.FlowAreaList.Add(flowAreaObj);
                }
            }

			return pageObj;
		}

		public float PageWidth
		{
			get{ return m_fWidth; }
		}

		public float PageHeight
		{
			get{ return m_fHeight; }
		}

		public float MarginLeft
		{
			get{ return m_fMarginLeft; }
		}

		public float MarginRight
		{
			get{ return m_fMarginRight; }
		}

		public float MarginTop
		{
			get{ return m_fMarginTop; }
		}

		public float MarginBottom
		{
			get{ return m_fMarginBottom; }
		}

		public bool IsTraceFlowArea
		{
			get{ return m_bTraceFlowArea; }
		}

		public FontObj DefaultFont
		{
			get{ return m_DefaultFontObj; }
		}

		public List<FlowAreaObj> FlowAreaList
		{
			get{ return m_FlowAreaList; }
		}
	}
}
