/*
 * Describes a table for the flow layout: its width rule, column widths, alignment, spacing, header
 * and footer rows, splitting flags, default cell property and cells. The copy constructor clones
 * the column widths, the default cell property and every cell, but shares the default font. ToXml
 * and CreateTableObjFromXML convert to and from an XML element whose DefaultCellProperty and Cell
 * children are handled by TableCellPropertyObj and TableCellObj. Each cell is built and written
 * against the table's default cell property. Type reports the table kind through IBaseFlowObj.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using System.Xml;

namespace  Beldevo.DocGenWrapper
{
	public class TableObj : IBaseFlowObj
	{
		protected bool m_bLockedWidth;
		protected float m_fTotalWidth;
		protected float m_fWidthPercentage;
		/// <summary>
		/// One entry per space-separated value of the WidthArray attribute; the default holds a
		/// single 1.
		/// </summary>
		protected float[] m_fWidthArray;
		protected int m_nHAlignment;
		protected float m_fSpacingBefore;
		protected float m_fSpacingAfter;
		protected int m_nHeaderRows;
		protected int m_nFooterRows;
		protected bool m_bSkipFirstHeader;
		protected bool m_bSkipLastFooter;
		protected bool m_bExtendLastRow;
		/// <summary>
		/// True by default, so ToXml writes SplitLate only when it is false.
		/// </summary>
		protected bool m_bSplitLate;
		protected bool m_bKeepTogether;

		/// <summary>
		/// Shared by reference with the source in the copy constructor and with the caller when
		/// parsing; ToXml does not write it.
		/// </summary>
		private FontObj m_DefaultFontObj;
		protected TableCellPropertyObj m_DefaultCellPropertyObj;
		protected List<TableCellObj> m_TableCellList;

		/// <summary>
		/// Parsing starts from these values, so any attribute missing from the XML keeps its value
		/// from here.
		/// </summary>
		public TableObj()
		{
			// defaults
			m_bLockedWidth = false;
			m_fTotalWidth = 0;
			// Unlike the optional attributes, WidthPercentage is always written when the width is
			// not locked.
			m_fWidthPercentage = 80;
			m_fWidthArray = new float[1] { 1 };
			m_nHAlignment = 1;
			m_fSpacingBefore = 0;
			m_fSpacingAfter = 0;
			m_nHeaderRows = 0;
			m_nFooterRows = 0;
			m_bSkipFirstHeader = false;
			m_bSkipLastFooter = false;
			m_bExtendLastRow = false;
			m_bSplitLate = true;
			m_bKeepTogether = false;
			m_DefaultFontObj = null;
			m_DefaultCellPropertyObj = new TableCellPropertyObj();
			m_TableCellList = new List<TableCellObj>();
		}

		/// <summary>
		/// tableObj must not be null. The copy always ends up with a width array, a cell property
		/// and a cell list, using the defaults when the source lacks them.
		/// </summary>
		public TableObj(TableObj tableObj)
		{
			// basic
			m_bLockedWidth = tableObj.m_bLockedWidth;
			m_fTotalWidth = tableObj.m_fTotalWidth;
			m_fWidthPercentage = tableObj.m_fWidthPercentage;
			if( tableObj.m_fWidthArray != null )
			{
				int nNumber = tableObj.m_fWidthArray.Length;
				m_fWidthArray = new float[nNumber];
				for( int j=0; j<nNumber; ++j )
				{
					m_fWidthArray[j] = tableObj.m_fWidthArray[j];
				}
			}
			else
			{
				m_fWidthArray = new float[1] { 1 };
			}
			m_nHAlignment = tableObj.m_nHAlignment;
			m_fSpacingBefore = tableObj.m_fSpacingBefore;
			m_fSpacingAfter = tableObj.m_fSpacingAfter;
			m_nHeaderRows = tableObj.m_nHeaderRows;
			m_nFooterRows = tableObj.m_nFooterRows;
			m_bSkipFirstHeader = tableObj.m_bSkipFirstHeader;
			m_bSkipLastFooter = tableObj.m_bSkipLastFooter;
			m_bExtendLastRow = tableObj.m_bExtendLastRow;
			m_bSplitLate = tableObj.m_bSplitLate;
			m_bKeepTogether = tableObj.m_bKeepTogether;
			m_DefaultFontObj = tableObj.m_DefaultFontObj;
			if( tableObj.m_DefaultCellPropertyObj != null )
			{
				m_DefaultCellPropertyObj = new TableCellPropertyObj(tableObj.m_DefaultCellPropertyObj);
			}
			else
			{
				m_DefaultCellPropertyObj = new TableCellPropertyObj();
			}
			if( tableObj.m_TableCellList != null )
			{
				m_TableCellList = new List<TableCellObj>();
				foreach(TableCellObj cellObj in tableObj.m_TableCellList)
				{
					TableCellObj tmpCellObj = new TableCellObj(cellObj);
					m_TableCellList.Add(tmpCellObj);
				}
			}
			else
			{
				m_TableCellList = new List<TableCellObj>();
			}
		}

		/// <summary>
		/// Writes either LockedWidth with TotalWidth or WidthPercentage alone, matching the branch
		/// the parser takes. HAlignment and WidthArray are always written, a null width array as
		/// "1", and the widths are space-separated: {2, 1, 1} becomes "2 1 1". The other attributes
		/// appear only when they differ from the defaults.
		/// </summary>
		public void ToXml(XmlWriter write, String strElementName)
		{
			write.WriteStartElement(strElementName);

			// Write the node attributes
			if( m_bLockedWidth == true )
			{
				write.WriteAttributeString("LockedWidth", "1");
				write.WriteAttributeString("TotalWidth", m_fTotalWidth.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				write.WriteAttributeString("WidthPercentage", m_fWidthPercentage.ToString(CultureInfo.InvariantCulture));
			}
			write.WriteAttributeString("HAlignment", m_nHAlignment.ToString());
			if( m_fWidthArray != null )
			{
				String strWidth = "";
				for( int j=0; j<m_fWidthArray.Length; ++j )
				{
					strWidth += m_fWidthArray[j].ToString(CultureInfo.InvariantCulture);
					if( j < (m_fWidthArray.Length-1) )
					{
						strWidth += " ";
					}
				}
				write.WriteAttributeString("WidthArray", strWidth);
			}
			else
			{
				write.WriteAttributeString("WidthArray", "1");
			}
			if( m_fSpacingBefore != 0 )
			{
				write.WriteAttributeString("SpacingBefore", m_fSpacingBefore.ToString(CultureInfo.InvariantCulture));
			}
			if( m_fSpacingAfter != 0 )
			{
				write.WriteAttributeString("SpacingAfter", m_fSpacingAfter.ToString(CultureInfo.InvariantCulture));
			}
			if( m_nHeaderRows != 0 )
			{
				write.WriteAttributeString("HeaderRows", m_nHeaderRows.ToString());
				// FooterRows is written only under a non-zero header count and only when smaller
				// than it, which is the parser's rule: 3 header and 1 footer rows are both
				// written, while with 2 and 2 the footer is dropped.
				if( (m_nFooterRows != 0) && (m_nFooterRows < m_nHeaderRows))
				{
					write.WriteAttributeString("FooterRows", m_nFooterRows.ToString());
				}
			}
			if( m_bSkipFirstHeader == true )
			{
				write.WriteAttributeString("SkipFirstHeader", "1");
			}
			if( m_bSkipLastFooter == true )
			{
				write.WriteAttributeString("SkipLastFooter", "1");
			}
			if( m_bExtendLastRow == true )
			{
				write.WriteAttributeString("ExtendLastRow", "1");
			}
			if( m_bSplitLate == false )
			{
				write.WriteAttributeString("SplitLate", "0");
			}
			if( m_bKeepTogether == true )
			{
				write.WriteAttributeString("KeepTogether", "1");
			}

			// Write the Default Cell Property node
			if( m_DefaultCellPropertyObj != null )
			{
				m_DefaultCellPropertyObj.ToXml(write);
			}

            // Each cell is written with the table's default cell property handed to it.
            foreach (TableCellObj cellObj in m_TableCellList)
			{
				cellObj.ToXml(write, m_DefaultCellPropertyObj);
			}

			write.WriteEndElement();
		}

		public void ToXml(XmlWriter write)
		{
			ToXml(write, "Table");
		}

		static public TableObj CreateTableObjFromXML(XmlNode root)
		{
			return CreateTableObjFromXML(root, null);
		}

		/// <summary>
		/// Returns null when the node is null or lacks WidthArray. Malformed numbers make the
		/// parsers throw, and a non-element node makes the cast throw.
		/// </summary>
		static public TableObj CreateTableObjFromXML(XmlNode root, FontObj defaultFontObj)
		{
			TableObj obj = new TableObj();
			String strTmp = "";

			if( root == null )
			{
				return null;
			}

			// Get the current flow info.

            obj.DefaultFont = defaultFontObj;

            XmlElement ele = (XmlElement)root;

            // WidthArray
            float[] fWidthArray = null;
            if (ele.HasAttribute("WidthArray"))
            {
                char[] splitChars = { ' ' };
                strTmp = ele.GetAttribute("WidthArray");
                String[] arrString = strTmp.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                // A WidthArray of only spaces leaves the widths null; ToXml then writes "1", and
                // the copy constructor substitutes a single 1.
                if (arrString.Length > 0)
                {
                    fWidthArray = new float[arrString.Length];
                    for (int j = 0; j < arrString.Length; ++j)
                    {
                        fWidthArray[j] = float.Parse(arrString[j], CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                // if not exist, return null.
                return null;
            }
            obj.WidthArray = fWidthArray;

            // LockedWidth
            bool bLockedWidth = false;
            if (ele.HasAttribute("LockedWidth"))
            {
                strTmp = ele.GetAttribute("LockedWidth");
                // Any non-zero integer counts as true, and every flag below follows the same rule;
                // text such as "true" makes int.Parse throw.
                bLockedWidth = ((int.Parse(strTmp) == 0) ? false : true);
                obj.LockedWidth = bLockedWidth;
            }

            // TotalWidth
            // WidthPercentage
            if (bLockedWidth == true)
            {
                // Only one of the two widths is read: with LockedWidth="1" a WidthPercentage is
                // ignored, otherwise a TotalWidth is, and the skipped one keeps its default.
                if (ele.HasAttribute("TotalWidth"))
                {
                    strTmp = ele.GetAttribute("TotalWidth");
                    float fTotalWidth = float.Parse(strTmp, CultureInfo.InvariantCulture);
                    obj.TotalWidth = fTotalWidth;
                }
            }
            else
            {
                if (ele.HasAttribute("WidthPercentage"))
                {
                    strTmp = ele.GetAttribute("WidthPercentage");
                    float fWidthPercentage = float.Parse(strTmp, CultureInfo.InvariantCulture);
                    obj.WidthPercentage = fWidthPercentage;
                }
            }

            // HAlignment
            if (ele.HasAttribute("HAlignment"))
            {
                strTmp = ele.GetAttribute("HAlignment");
                int nHAlignment = int.Parse(strTmp);
                obj.HAlignment = nHAlignment;
            }

            // SpacingBefore
            if (ele.HasAttribute("SpacingBefore"))
            {
                strTmp = ele.GetAttribute("SpacingBefore");
                float fSpacingBefore = float.Parse(strTmp, CultureInfo.InvariantCulture);
                obj.SpacingBefore = fSpacingBefore;
            }

            // SpacingAfter
            if (ele.HasAttribute("SpacingAfter"))
            {
                strTmp = ele.GetAttribute("SpacingAfter");
                float fSpacingAfter = float.Parse(strTmp, CultureInfo.InvariantCulture);
                obj.SpacingAfter = fSpacingAfter;
            }

            // HeaderRows
            int nHeaderRow = 0;
            // HeaderRows must be read before FooterRows because the footer check compares against
            // it. Without HeaderRows the count is 0, so any non-negative FooterRows is dropped.
            if (ele.HasAttribute("HeaderRows"))
            {
                strTmp = ele.GetAttribute("HeaderRows");
                nHeaderRow = int.Parse(strTmp);
                obj.HeaderRows = nHeaderRow;
            }

            // FooterRows
            if (ele.HasAttribute("FooterRows"))
            {
                strTmp = ele.GetAttribute("FooterRows");
                int nFooterRow = int.Parse(strTmp);
                if (nHeaderRow > nFooterRow)
                {
                    obj.FooterRows = nFooterRow;
                }
            }

            // SkipFirstHeader
            if (ele.HasAttribute("SkipFirstHeader"))
            {
                strTmp = ele.GetAttribute("SkipFirstHeader");
                bool bSkipFirstHeader = ((int.Parse(strTmp) == 0) ? false : true);
                obj.SkipFirstHeader = bSkipFirstHeader;
            }

            // SkipLastFooter
            if (ele.HasAttribute("SkipLastFooter"))
            {
                strTmp = ele.GetAttribute("SkipLastFooter");
                bool bSkipLastFooter = ((int.Parse(strTmp) == 0) ? false : true);
                obj.SkipLastFooter = bSkipLastFooter;
            }

            // ExtendLastRow
            if (ele.HasAttribute("ExtendLastRow"))
            {
                strTmp = ele.GetAttribute("ExtendLastRow");
                bool bExtendLastRow = ((int.Parse(strTmp) == 0) ? false : true);
                obj.ExtendLastRow = bExtendLastRow;
            }

            // SplitLate
            if (ele.HasAttribute("SplitLate"))
            {
                strTmp = ele.GetAttribute("SplitLate");
                bool bSplitLate = ((int.Parse(strTmp) == 0) ? false : true);
                obj.SplitLate = bSplitLate;
            }

            // KeepTogether
            if (ele.HasAttribute("KeepTogether"))
            {
                strTmp = ele.GetAttribute("KeepTogether");
                bool bKeepTogether = ((int.Parse(strTmp) == 0) ? false : true);
                obj.KeepTogether = bKeepTogether;
            }

            // DefaultCellProperty
            XmlNode defaultCellPropertyNode = root.SelectSingleNode("DefaultCellProperty");
            // The parsed default cell property replaces the constructor's one, and each cell is
            // parsed against it; ToXml skips it when it is null.
            TableCellPropertyObj defaultCellPropertyObj = TableCellPropertyObj.CreateTableCellPropertyObjFromXML(defaultCellPropertyNode);
            obj.m_DefaultCellPropertyObj = defaultCellPropertyObj;

            // Cell List
            XmlNodeList cellList = root.ChildNodes;
            // Every child node is scanned, but only elements named Cell count, in document order.
            // A cell that fails to parse is stored as an empty TableCellObj, so each Cell element
            // keeps its place in the list.
            foreach (XmlNode cellNode in cellList)
            {
                String strNodeName = cellNode.Name;
                if (strNodeName == "Cell")
                {
                    TableCellObj cellObj = TableCellObj.CreateTableCellObjFromXML(cellNode, defaultCellPropertyObj, obj.DefaultFont);
                    if (cellObj != null)
                    {
                        obj.m_TableCellList.Add(cellObj);
                    }
                    else
                    {
                        obj.m_TableCellList.Add(new TableCellObj());
                    }
                }
            }


			return obj;
		}

		public bool LockedWidth
		{
			get { return m_bLockedWidth; }
			set { m_bLockedWidth = value; }
		}

		public float TotalWidth
		{
			get { return m_fTotalWidth; }
			set { m_fTotalWidth = value; }
		}

		public float WidthPercentage
		{
			get { return m_fWidthPercentage; }
			set { m_fWidthPercentage = value; }
		}

		/// <summary>
		/// The setter stores the given array itself, so later changes by the caller show up in this
		/// table.
		/// </summary>
		public float[] WidthArray
		{
			get { return m_fWidthArray; }
			set { m_fWidthArray = value; }
		}

		public int HAlignment
		{
			get { return m_nHAlignment; }
			set { m_nHAlignment = value; }
		}

		public float SpacingBefore
		{
			get { return m_fSpacingBefore; }
			set { m_fSpacingBefore = value; }
		}

		public float SpacingAfter
		{
			get { return m_fSpacingAfter; }
			set { m_fSpacingAfter = value; }
		}

		public int HeaderRows
		{
			get { return m_nHeaderRows; }
			set { m_nHeaderRows = value; }
		}

		public int FooterRows
		{
			get { return m_nFooterRows; }
			set { m_nFooterRows = value; }
		}

		public bool SkipFirstHeader
		{
			get { return m_bSkipFirstHeader; }
			set { m_bSkipFirstHeader = value; }
		}

		public bool SkipLastFooter
		{
			get { return m_bSkipLastFooter; }
			set { m_bSkipLastFooter = value; }
		}

		public bool ExtendLastRow
		{
			get { return m_bExtendLastRow; }
			set { m_bExtendLastRow = value; }
		}

		public bool SplitLate
		{
			get { return m_bSplitLate; }
			set { m_bSplitLate = value; }
		}

		public bool KeepTogether
		{
			get { return m_bKeepTogether; }
			set { m_bKeepTogether = value; }
		}

		public FontObj DefaultFont
		{
			get { return m_DefaultFontObj; }
			set { m_DefaultFontObj = value; }
		}

		public TableCellPropertyObj DefaultCellPropertyObject
		{
			get { return m_DefaultCellPropertyObj; }
			set { m_DefaultCellPropertyObj = value; }
		}

		public List<TableCellObj> TableCellList
		{
			get { return m_TableCellList; }
			set { m_TableCellList = value; }
		}

		// IBaseFlowObj
		public int Type
		{
			// Lets flow consumers recognize this object as a table without checking its class.
			get { return BaseFlowType.FLOW_TYPE_TABLE; }
		}
	}
}
