/*
 * A list node in a document flow tree: it holds list formatting (type, numbering, indents, symbol
 * text and an optional symbol chunk) and an ordered set of child lists and list items. ToXml
 * writes only the attributes that differ from the values set in Default, and CreateListObjFromXML
 * starts from those same defaults and overrides only the attributes present. Because of this, the
 * defaults and the ToXml comparisons must stay in step for a value to survive a write and
 * read-back. The default font given to the parser is passed down to the symbol chunk and to every
 * nested list and item.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    public class ListObj : IBaseFlowObj
    {
        /// <summary>
        /// Stored as an int form of ListType; ToXml compares it against Numbered, Lettered and
        /// Symbol to decide which extra attributes to write.
        /// </summary>
        protected int m_nListType;
        protected bool m_bNumbered;
        protected bool m_bLettered;
        protected bool m_bLowercase;
        protected float m_fSymbolIndent;
        protected bool m_bAutoindent;
        protected bool m_bAlignindent;
        protected int m_nFirst;
        /// <summary>
        /// Empty by default; ToXml reads Length on both symbol strings, so they must not be set to
        /// null before serializing.
        /// </summary>
        protected string m_strPreSymbol;
        protected string m_strPostSymbol;
        protected float m_fIndentationLeft;
        protected float m_fIndentationRight;
        protected bool m_bListSymbol;
        protected int m_nNumberType;
        /// <summary>
        /// Written to XML whenever the list type is Symbol, even when it still holds the default.
        /// </summary>
        protected int m_nCharNumber;
        /// <summary>
        /// The copy constructor assigns this reference directly, while the symbol chunk and
        /// children are rebuilt through their own copy constructors.
        /// </summary>
        private FontObj m_DefaultFontObj;
        protected ChunkObj m_SymbolChunkObj;
        /// <summary>
        /// Children in document order; copying and serializing pick entries by their Type value and
        /// handle only lists and list items.
        /// </summary>
        protected List<IBaseFlowObj> m_FlowObjList;

        public ListObj() 
        {
            Default();
        }

        /// <summary>
        /// Builds a deep copy: scalar settings are assigned, and the symbol chunk and each child
        /// are rebuilt, so the source and copy can be edited separately.
        /// </summary>
        public ListObj(ListObj listObj)
        {
            m_nListType = listObj.m_nListType;
            m_bNumbered = listObj.m_bNumbered;
            m_bLettered = listObj.m_bLettered;
            m_bLowercase = listObj.m_bLowercase;
            m_fSymbolIndent = listObj.m_fSymbolIndent;
            m_bAutoindent = listObj.m_bAutoindent;
            m_bAlignindent = listObj.m_bAlignindent;
            m_nFirst = listObj.m_nFirst;
            m_strPreSymbol = listObj.m_strPreSymbol;
            m_strPostSymbol = listObj.m_strPostSymbol;
            m_fIndentationLeft = listObj.m_fIndentationLeft;
            m_fIndentationRight = listObj.m_fIndentationRight;
            m_bListSymbol = listObj.m_bListSymbol;
            m_nNumberType = listObj.m_nNumberType;
            m_nCharNumber = listObj.m_nCharNumber;
            m_DefaultFontObj = listObj.m_DefaultFontObj;
            if (listObj.m_SymbolChunkObj != null)
            {
                m_SymbolChunkObj = new ChunkObj(listObj.m_SymbolChunkObj);
            }
            else
            {
                m_SymbolChunkObj = null;
            }

            m_FlowObjList = new List<IBaseFlowObj>();
            // Nested lists recurse through this constructor, so a whole tree is copied; entries
            // whose Type is neither list nor list item are not carried into the copy.
            foreach (IBaseFlowObj iFlowObj in listObj.m_FlowObjList)
            {
                if (iFlowObj.Type == BaseFlowType.FLOW_TYPE_LIST)
                {
                    ListObj list = new ListObj((ListObj)iFlowObj);
                    m_FlowObjList.Add(list);
                }
                else if (iFlowObj.Type == BaseFlowType.FLOW_TYPE_LISTITEM)
                {
                    ListItemObj item = new ListItemObj((ListItemObj)iFlowObj);
                    m_FlowObjList.Add(item);
                }
            }
        }

        /// <summary>
        /// These values are the baseline ToXml compares against. If one changes without the
        /// matching check in ToXml, a value equal to the old default is left out of the XML and
        /// reads back as the new default.
        /// </summary>
        private void Default()
        {
            m_nListType = (int)Beldevo.DocGenWrapper.ListType.Numbered;
            m_bNumbered = true;
            m_bLettered = false;
            m_bLowercase = false;
            m_fSymbolIndent = 12;
            m_bAutoindent = false;
            m_bAlignindent = false;
            m_nFirst = 1;
            m_strPreSymbol = "";
            m_strPostSymbol = "";
            m_fIndentationLeft = 0;
            m_fIndentationRight = 0;
            m_bListSymbol = false;
            m_nNumberType = (int)ListNumberType.ARABIC;
            m_nCharNumber = 42;
            m_DefaultFontObj = null;
            m_SymbolChunkObj = null;
            m_FlowObjList = new List<IBaseFlowObj>();
        }

        /// <summary>
        /// Writes one element with only the non-default attributes, then the optional symbol chunk,
        /// then the children in list order.
        /// </summary>
        public void ToXml(XmlWriter write, string strElementName)
        {
            write.WriteStartElement(strElementName);

            if (m_nListType != (int)Beldevo.DocGenWrapper.ListType.Numbered)
            {
                write.WriteAttributeString("Type", m_nListType.ToString());
            }
            if (!m_bNumbered)
            {
                write.WriteAttributeString("Numbered", "0");
            }
            if ( m_bLettered )
            {
                write.WriteAttributeString("Lettered", "1");
            }
            if ( m_bLowercase )
            {
                write.WriteAttributeString("Lowercase", "1");
            }
            // The invariant culture fixes '.' as the decimal mark, so 7.5 is written as "7.5" on
            // any machine, matching the invariant parse on read.
            if (m_fSymbolIndent != 12)
            {
                write.WriteAttributeString("SymbolIndent", m_fSymbolIndent.ToString(CultureInfo.InvariantCulture));
            }
            if (m_bAutoindent)
            {
                write.WriteAttributeString("Autoindent", "1");
            }
            if ( m_bAlignindent )
            {
                write.WriteAttributeString("Alignindent", "1");
            }
            if (m_nFirst != 1)
            {
                write.WriteAttributeString("First", m_nFirst.ToString());
            }
            if (m_strPreSymbol.Length > 0)
            {
                write.WriteAttributeString("PreSymbol", m_strPreSymbol);
            }
            if (m_strPostSymbol.Length > 0)
            {
                write.WriteAttributeString("PostSymbol", m_strPostSymbol);
            }
            if (m_fIndentationLeft != 0)
            {
                write.WriteAttributeString("IndentationLeft", m_fIndentationLeft.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fIndentationRight != 0)
            {
                write.WriteAttributeString("IndentationRight", m_fIndentationRight.ToString(CultureInfo.InvariantCulture));
            }
            if (m_bListSymbol)
            {
                write.WriteAttributeString("ListSymbol", "1");
            }
            // NumberType is written only for Lettered lists, so on any other list type a
            // non-Arabic value reads back as ARABIC.
            if (m_nListType == (int)Beldevo.DocGenWrapper.ListType.Lettered && m_nNumberType != (int)ListNumberType.ARABIC)
            {
                write.WriteAttributeString("NumberType", m_nNumberType.ToString());
            }
            if (m_nListType == (int)Beldevo.DocGenWrapper.ListType.Symbol)
            {
                write.WriteAttributeString("CharNumber", m_nCharNumber.ToString());
            }
            // The chunk is written as a child element named ListSymbol, which the reader finds by
            // that name only when the ListSymbol attribute is non-zero.
            if (m_bListSymbol && m_SymbolChunkObj != null)
            {
                m_SymbolChunkObj.ToXml(write, "ListSymbol");
            }
            // Items serialize through their own ToXml; nested lists use the one-argument overload
            // and so become "List" elements, the name the reader recurses on.
            foreach (IBaseFlowObj iFlowObj in m_FlowObjList)
            {
                if (iFlowObj.Type == BaseFlowType.FLOW_TYPE_LISTITEM)
                {
                    ListItemObj item = (ListItemObj)iFlowObj;
                    item.ToXml(write);
                }
                else if (iFlowObj.Type == BaseFlowType.FLOW_TYPE_LIST)
                {
                    ListObj list = (ListObj)iFlowObj;
                    list.ToXml(write);
                }
            }
            write.WriteEndElement();
        }

        /// <summary>
        /// Uses "List", the element name CreateListObjFromXML matches for nested lists.
        /// </summary>
        public void ToXml(XmlWriter write)
        {
            ToXml(write, "List");
        }
        public static ListObj CreateListObjFromXML(XmlNode root)
        {
            return CreateListObjFromXML(root, null);
        }
        /// <summary>
        /// Rebuilds a list from an element written by ToXml; absent attributes keep the Default
        /// values that ToXml leaves out.
        /// </summary>
        public static ListObj CreateListObjFromXML(XmlNode root, FontObj defaultFontObj)
        {
            ListObj list = new ListObj();
            string strValue = "";

            // A null node gives null, which the child loop below skips. Any other node must be an
            // XmlElement, or the cast throws.
            if (root == null)
            {
                return null;
            }

            // Set before any parsing so that the symbol chunk and all children receive the same
            // font.
            list.DefaultFont = defaultFontObj;

            XmlElement ele = (XmlElement)root;
            if (ele.HasAttribute("SymbolIndent"))
            {
                strValue = ele.GetAttribute("SymbolIndent");
                list.SymbolIndent = float.Parse( strValue , CultureInfo.InvariantCulture);
            }
            if (ele.HasAttribute("Lowercase"))
            {
                strValue = ele.GetAttribute("Lowercase");
                // Flags are read as integers: any non-zero value, such as "2", gives true; a
                // non-numeric value like "true" makes int.Parse throw FormatException.
                list.Lowercase = (int.Parse(strValue) == 0) ? false : true;
            }
            if (ele.HasAttribute("Type"))
            {
                strValue = ele.GetAttribute("Type");
                list.ListType = int.Parse(strValue);
            }
            if (ele.HasAttribute("Numbered"))
            {
                strValue = ele.GetAttribute("Numbered");
                list.Numbered = (int.Parse(strValue) == 0) ? false : true;
            }
            if( ele.HasAttribute( "Lettered" ) )
            {
                strValue = ele.GetAttribute("Lettered");
                list.Lettered = (int.Parse(strValue) == 0) ? false : true;
            }
            if( ele.HasAttribute( "NumberType" ) )
            {
                strValue = ele.GetAttribute("NumberType");
                list.NumberType = int.Parse(strValue);
            }
            if( ele.HasAttribute( "CharNumber" ) )
            {
                strValue = ele.GetAttribute("CharNumber");
                list.CharNumber = int.Parse(strValue);
            }
            if( ele.HasAttribute( "Autoindent" ) )
            {
                strValue = ele.GetAttribute("Autoindent");
                list.Autoindent = (int.Parse(strValue) == 0) ? false : true;
            }
            if( ele.HasAttribute( "Alignindent" ) )
            {
                strValue = ele.GetAttribute("Alignindent");
                list.Alignindent = (int.Parse(strValue) == 0) ? false : true;
            }
            if (ele.HasAttribute("First"))
            {
                strValue = ele.GetAttribute("First");
                list.First = int.Parse(strValue);
            }
            if (ele.HasAttribute("PreSymbol"))
            {
                strValue = ele.GetAttribute("PreSymbol");
                list.PreSymbol = strValue;
            }
            if (ele.HasAttribute("PostSymbol"))
            {
                strValue = ele.GetAttribute("PostSymbol");
                list.PostSymbol = strValue;
            }
            if (ele.HasAttribute("ListSymbol"))
            {
                strValue = ele.GetAttribute("ListSymbol");
                // The symbol chunk is read only when this flag is set; if the chunk parser returns
                // null, SymbolChunkObj stays null while ListSymbol stays true.
                bool listSymbol = (int.Parse(strValue) == 0) ? false : true;
                list.ListSymbol = listSymbol;

                if (listSymbol)
                {
                    XmlNode chunkRoot = root.SelectSingleNode("ListSymbol");
                    ChunkObj chunk = ChunkObj.CreateChunkObjFromXML( chunkRoot, list.DefaultFont );
                    if (chunk != null)
                    {
                        list.SymbolChunkObj = chunk;
                    }
                }
            }
            if( ele.HasAttribute( "IndentationLeft" ) )
            {
                strValue = ele.GetAttribute("IndentationLeft");
                list.IndentationLeft = float.Parse(strValue, CultureInfo.InvariantCulture);
            }
            if( ele.HasAttribute( "IndentationRight" ) )
            {
                strValue = ele.GetAttribute("IndentationRight");
                list.IndentationRight = float.Parse(strValue, CultureInfo.InvariantCulture);
            }

            // Only "List" and "ListItem" children are rebuilt, in document order; the ListSymbol
            // element and any other nodes are skipped here, and null results are not added.
            XmlNodeList nodeList = root.ChildNodes;
            foreach (XmlNode node in nodeList)
            {
                string strNodeName = node.Name;
                if (strNodeName == "List")
                {
                    ListObj item = CreateListObjFromXML(node, list.DefaultFont);
                    if (item != null)
                    {
                        list.FlowObjList.Add(item);
                    }
                }
                else if (strNodeName == "ListItem")
                {
                    ListItemObj item = ListItemObj.CreateListItemObjFromXML(node, list.DefaultFont);
                    if (item != null)
                    {
                        list.FlowObjList.Add(item);
                    }
                }
            }
            return list;
        }



        public int ListType
        {
            get { return m_nListType; }
            set { m_nListType = value; }
        }
        public bool Numbered
        {
            get { return m_bNumbered; }
            set { m_bNumbered = value; }
        }
        public bool Lettered
        {
            get { return m_bLettered; }
            set { m_bLettered = value; }
        }
        public bool Lowercase
        {
            get { return m_bLowercase; }
            set { m_bLowercase = value; }
        }
        public float SymbolIndent
        {
            get { return m_fSymbolIndent; }
            set { m_fSymbolIndent = value; }
        }
        public bool Autoindent
        {
            get { return m_bAutoindent; }
            set { m_bAutoindent = value; }
        }
        public bool Alignindent
        {
            get { return m_bAlignindent; }
            set { m_bAlignindent = value; }
        }
        public int First
        {
            get { return m_nFirst; }
            set { m_nFirst = value; }
        }
        public string PreSymbol
        {
            get { return m_strPreSymbol; }
            set { m_strPreSymbol = value; }
        }
        public string PostSymbol
        {
            get { return m_strPostSymbol; }
            set { m_strPostSymbol = value; }
        }
        public float IndentationLeft
        {
            get { return m_fIndentationLeft; }
            set { m_fIndentationLeft = value; }
        }
        public float IndentationRight
        {
            get { return m_fIndentationRight; }
            set { m_fIndentationRight = value; }
        }
        public bool ListSymbol
        {
            get { return m_bListSymbol; }
            set { m_bListSymbol = value; }
        }
        public int NumberType
        {
            get { return m_nNumberType; }
            set { m_nNumberType = value; }
        }
        public int CharNumber
        {
            get { return m_nCharNumber; }
            set { m_nCharNumber = value; }
        }
        public FontObj DefaultFont
        {
            get { return m_DefaultFontObj; }
            set { m_DefaultFontObj = value; }
        }
        public ChunkObj SymbolChunkObj
        {
            get { return m_SymbolChunkObj; }
            set { m_SymbolChunkObj = value; }
        }
        public List<IBaseFlowObj> FlowObjList
        {
            get { return m_FlowObjList; }
            set { m_FlowObjList = value; }
        }

        /// <summary>
        /// Fixed list tag that the copy constructor and ToXml of a parent list use to choose the
        /// cast for this child.
        /// </summary>
        public int Type
        {
            get { return BaseFlowType.FLOW_TYPE_LIST; }
        }

    }
}
