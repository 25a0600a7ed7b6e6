/*
 * Models one list item as a paragraph that can also carry a bullet flag, an auto-indent flag and a
 * chunk used as the bullet, and moves it to and from XML. Reading hands the shared paragraph
 * attributes to ParagraphObj.CreateParagraphObjFromXML and copies the result into a new item
 * through CopyParagraphObj. It then reads the two list attributes and the optional ListSymbol
 * child element. Writing emits the non-default paragraph attributes, the list flags, the font, the
 * bullet chunk and each chunk or phrase in the flow list, inside one element named ListItem unless
 * another name is passed. Both the copy constructor and CopyParagraphObj rebuild the flow list
 * from new chunk and phrase objects and keep no other flow types.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// 类功能：列表项信息
    /// </summary>
    public class ListItemObj : ParagraphObj
    {
        /// <summary>
        /// Type codes compared against IBaseFlowObj.Type to pick the cast for each flow entry; 7 is
        /// the value this class reports from its own Type property.
        /// </summary>
        private const int FLOW_TYPE_CHUNK = 1;
        private const int FLOW_TYPE_PHRASE = 2;
        private const int FLOW_TYPE_LISTITEM = 7;

        /// <summary>
        /// 是否有项目符号
        /// </summary>
        protected bool m_bListSymbol;
        /// <summary>
        /// 是否自动缩进
        /// </summary>
        protected bool m_bAutoIndent;
        /// <summary>
        /// 项目符号
        /// </summary>
        protected ChunkObj m_SymbolChunkObj;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListItemObj()
        {
            // Resets the inherited paragraph fields and then the three list fields, so a new item
            // has no bullet, no auto indent and no bullet chunk.
            Default();
        }

        /// <summary>
        /// 复制构造函数
        /// </summary>
        /// <param name="listItemObj">待复制的ListItemObj对象的引用</param>
        public ListItemObj(ListItemObj listItemObj)
        {
            // Copies each paragraph setting one by one, so a field added to ParagraphObj has to be
            // added here and in CopyParagraphObj to survive copying.
            this.m_fMultipliedLeading = listItemObj.MultipliedLeading;
            this.m_nAlignment = listItemObj.Alignment;
            this.m_fIndentLeft = listItemObj.IndentLeft;
            this.m_fIndentRight = listItemObj.IndentRight;
            this.m_fFirstLineIndent = listItemObj.FirstLineIndent;
            this.m_fSpaceBefore = listItemObj.SpaceBefore;
            this.m_fSpaceAfter = listItemObj.SpaceAfter;
            this.m_fExtraParaSpace = listItemObj.ExtraParaSpace;
            this.m_bKeepTogether = listItemObj.KeepTogether;
            // A new FontObj is built from the source font, so the two items do not hold the same
            // font instance; a null font stays null.
            if (listItemObj.m_FontObj != null)
            {
                this.m_FontObj = new FontObj(listItemObj.m_FontObj);
            }
            else
            {
                this.m_FontObj = null;
            }
            // The default font is assigned by reference, so both items share that one object.
            this.m_DefaultFontObj = listItemObj.m_DefaultFontObj;

            // A fresh list is built and filled with new chunk and phrase objects made by their
            // copy constructors; entries of any other type are left out.
            this.m_FlowObjList = new List<IBaseFlowObj>();
            ChunkObj chunkObj;
            PhraseObj phraseObj;
            foreach (IBaseFlowObj baseFlowObj in listItemObj.m_FlowObjList)
            {
                if (baseFlowObj.Type == FLOW_TYPE_CHUNK)
                {
                    chunkObj = new ChunkObj((ChunkObj)baseFlowObj);
                    this.m_FlowObjList.Add(chunkObj);
                }
                else if (baseFlowObj.Type == FLOW_TYPE_PHRASE)
                {
                    phraseObj = new PhraseObj((PhraseObj)baseFlowObj);
                    this.m_FlowObjList.Add(phraseObj);
                }
            }

            this.m_bListSymbol = listItemObj.m_bListSymbol;
            this.m_bAutoIndent = listItemObj.m_bAutoIndent;
            // When the source has a bullet chunk, the copy gets its own ChunkObj instance built
            // from it.
            if (listItemObj.m_SymbolChunkObj != null)
            {
                this.m_SymbolChunkObj = new ChunkObj(listItemObj.m_SymbolChunkObj);
            }
            else
            {
                this.m_SymbolChunkObj = null;
            }
        }

        /// <summary>
        /// Calls the ParagraphObj reset first so the inherited fields get their defaults before the
        /// list fields are cleared.
        /// </summary>
        private void Default()
        {
            base.Default();
            this.m_bListSymbol = false;
            this.m_bAutoIndent = false;
            this.m_SymbolChunkObj = null;
        }

        /// <summary>
        /// Takes settings from a plain ParagraphObj produced by the XML parser. It mirrors the copy
        /// constructor but reads the font, default font and flow list through public properties,
        /// and it leaves the list flags and bullet chunk as they are.
        /// </summary>
        private void CopyParagraphObj(ParagraphObj paragraphObj)
        {
            this.m_fMultipliedLeading = paragraphObj.MultipliedLeading;
            this.m_nAlignment = paragraphObj.Alignment;
            this.m_fIndentLeft = paragraphObj.IndentLeft;
            this.m_fIndentRight = paragraphObj.IndentRight;
            this.m_fFirstLineIndent = paragraphObj.FirstLineIndent;
            this.m_fSpaceBefore = paragraphObj.SpaceBefore;
            this.m_fSpaceAfter = paragraphObj.SpaceAfter;
            this.m_fExtraParaSpace = paragraphObj.ExtraParaSpace;
            this.m_bKeepTogether = paragraphObj.KeepTogether;
            if (paragraphObj.FontObject != null)
            {
                this.m_FontObj = new FontObj(paragraphObj.FontObject);
            }
            else
            {
                this.m_FontObj = null;
            }
            this.m_DefaultFontObj = paragraphObj.DefaultFontObject;

            this.m_FlowObjList = new List<IBaseFlowObj>();
            ChunkObj chunkObj;
            PhraseObj phraseObj;
            foreach (IBaseFlowObj baseFlowObj in paragraphObj.FlowObjList)
            {
                if (baseFlowObj.Type == FLOW_TYPE_CHUNK)
                {
                    chunkObj = new ChunkObj((ChunkObj)baseFlowObj);
                    this.m_FlowObjList.Add(chunkObj);
                }
                else if (baseFlowObj.Type == FLOW_TYPE_PHRASE)
                {
                    phraseObj = new PhraseObj((PhraseObj)baseFlowObj);
                    this.m_FlowObjList.Add(phraseObj);
                }
            }
        }

        /// <summary>
        /// 转换为xml格式
        /// </summary>
        /// <param name="strElementName">根节点名称</param>
        public void ToXml(XmlWriter write, string strElementName)
        {
            // All attributes are written before any child element, because XmlWriter refuses
            // attributes once element content has started; the font, bullet and flow entries
            // therefore come last.
            write.WriteStartElement(strElementName);
            // Attributes equal to their defaults are skipped: leading 1.1, alignment 0, zero
            // indents and spacing, and false flags. For example, an item with leading 1.5 and left
            // indent 20 writes only Leading="1.5" and IndentLeft="20". Floats use the invariant
            // culture, so the decimal separator is a dot on any machine.
            if (this.m_fMultipliedLeading != 1.1f)
            {
                write.WriteAttributeString("Leading", this.m_fMultipliedLeading.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_nAlignment != 0)
            {
                write.WriteAttributeString("Alignment", this.m_nAlignment.ToString());
            }
            if (this.m_fIndentLeft != 0f)
            {
                write.WriteAttributeString("IndentLeft", this.m_fIndentLeft.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fIndentRight != 0f)
            {
                write.WriteAttributeString("IndentRight", this.m_fIndentRight.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fFirstLineIndent != 0f)
            {
                write.WriteAttributeString("FirstLineIndent", this.m_fFirstLineIndent.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fSpaceBefore != 0f)
            {
                write.WriteAttributeString("SpaceBefore", this.m_fSpaceBefore.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fSpaceAfter != 0f)
            {
                write.WriteAttributeString("SpaceAfter", this.m_fSpaceAfter.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fExtraParaSpace != 0f)
            {
                write.WriteAttributeString("ExtraParaSpace", this.m_fExtraParaSpace.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_bKeepTogether)
            {
                write.WriteAttributeString("KeepTogether", "1");
            }

            if (this.m_bListSymbol)
            {
                write.WriteAttributeString("ListSymbol", "1");
            }
            if (this.m_bAutoIndent)
            {
                write.WriteAttributeString("AutoIndent", "1");
            }

            if (this.m_FontObj != null)
            {
                this.m_FontObj.ToXml(write);
            }

            // The bullet chunk is written as a ListSymbol child only when the flag is on. This
            // matches the reader, which looks for that child only when the ListSymbol attribute is
            // non-zero.
            if (this.m_bListSymbol && this.m_SymbolChunkObj != null)
            {                
                this.m_SymbolChunkObj.ToXml(write,"ListSymbol");
            }

            ChunkObj chunkObj;
            PhraseObj phraseObj;
            // Flow entries other than chunks and phrases are not written.
            foreach (IBaseFlowObj baseFlowObj in m_FlowObjList)
            {
                if (baseFlowObj.Type == FLOW_TYPE_CHUNK)
                {
                    chunkObj = (ChunkObj)baseFlowObj;
                    chunkObj.ToXml(write);
                }
                else if (baseFlowObj.Type == FLOW_TYPE_PHRASE)
                {
                    phraseObj = (PhraseObj)baseFlowObj;
                    phraseObj.ToXml(write);
                }
            }
            write.WriteEndElement();
        }

        /// <summary>
        /// 将对象转换成xml格式
        /// </summary>
        public void ToXml(XmlWriter write)
        {
            // Uses ListItem as the element name.
            this.ToXml(write, "ListItem");
        }

        /// <summary>
        /// 从xml格式解析列表项信息
        /// </summary>
        /// <param name="root">xml的根节点指针</param>
        /// <returns>列表项对象</returns>
        public static ListItemObj CreateListItemObjFromXML(XmlNode root)
        {
            // Parses with no fallback font.
            return CreateListItemObjFromXML(root, null);
        }
        /// <summary>
        /// Returns an item with default settings, not null, when root is null. A non-null root is
        /// cast to XmlElement, so passing another kind of node throws InvalidCastException.
        /// </summary>
        public static ListItemObj CreateListItemObjFromXML(XmlNode root,FontObj defaultFontObj)
        {
            ListItemObj listItemObj = new ListItemObj();
            string strParameter = "";
            if (root == null)
            {
                return listItemObj;
            }
            // Paragraph attributes, font and flow content are parsed by ParagraphObj and then
            // copied onto the new item.
            ParagraphObj paragraphObj = ParagraphObj.CreateParagraphObjFromXML(root,defaultFontObj);
            listItemObj.CopyParagraphObj(paragraphObj);

            // The bullet chunk is parsed with the item's own font when it has one, otherwise with
            // the default font taken from the parsed paragraph.
            FontObj fontObj = listItemObj.FontObject;
            if (fontObj == null)
            {
                fontObj = listItemObj.DefaultFontObject;
            }

            XmlElement element = (XmlElement)root;
            if (element.HasAttribute("ListSymbol"))
            {
                strParameter = element.GetAttribute("ListSymbol");
                // Any integer other than 0 counts as true, so "1" and "2" both turn the flag on;
                // int.Parse throws FormatException on text that is not an integer.
                bool bListSymbol = int.Parse(strParameter) == 0 ? false : true;
                listItemObj.ListSymbol = bListSymbol;
                if (bListSymbol)
                {
                    // Reads the first child element named ListSymbol. A null result from the chunk
                    // parser leaves the bullet chunk unset while the flag stays true.
                    XmlNode childChunkNode = root.SelectSingleNode("ListSymbol");                   
                    ChunkObj chunkObj = ChunkObj.CreateChunkObjFromXML(childChunkNode, fontObj);
                    if (chunkObj != null)
                    {
                        listItemObj.m_SymbolChunkObj = chunkObj;
                    }
                }
            }
            if (element.HasAttribute("AutoIndent"))
            {
                strParameter = element.GetAttribute("AutoIndent");
                // Same rule as ListSymbol: "0" gives false, and any other integer gives true.
                bool bAutoIndent = int.Parse(strParameter) == 0 ? false : true;
                listItemObj.AutoIndent = bAutoIndent;
            }
            return listItemObj;
        }

        /// <summary>
        /// 是否有项目符号
        /// </summary>
        public bool ListSymbol
        {
            get
            {
                return m_bListSymbol;
            }
            set
            {
                m_bListSymbol = value;
            }
        }

        /// <summary>
        /// 是否自动缩进
        /// </summary>
        public bool AutoIndent
        {
            get
            {
                return m_bAutoIndent;
            }
            set
            {
                m_bAutoIndent = value;
            }
        }

        /// <summary>
        /// 项目符号
        /// </summary>
        public ChunkObj SymbolChunkObj
        {
            get
            {
                return m_SymbolChunkObj;
            }
            set
            {
                m_SymbolChunkObj = value;
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public override int Type
        {
            get
            {
                // Reports 7, so code switching on flow types can tell a list item from a chunk (1)
                // or a phrase (2).
                return FLOW_TYPE_LISTITEM;
            }
        }
    }
}
