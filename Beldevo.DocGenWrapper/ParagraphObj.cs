/*
 * Models a paragraph as layout settings, an optional own font and an ordered list of chunk and
 * phrase children, and converts it to and from XML. Reading starts at CreateParagraphObjFromXML,
 * which fills a default instance from attributes, picks the paragraph's Font child or else the
 * caller's default font, and passes that font to each child factory. ToXml writes the same
 * attribute names back but omits values equal to those set by Default, so parsing treats a missing
 * attribute as that default. The copy constructor builds new font and child objects but shares the
 * default font reference.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    public class ParagraphObj : IBaseFlowObj
    {
        #region members

        /// <summary>
        /// Line-height multiplier. 1.1 is the default and is the one value ToXml leaves out.
        /// </summary>
        protected float m_fMultipliedLeading;
        /// <summary>
        /// Kept as a plain int rather than the enum. ToXml compares it with
        /// EParaAlignmentType.PAT_Left and writes it only when it differs.
        /// </summary>
        protected int m_nAlignment;
        protected float m_fIndentLeft;
        protected float m_fIndentRight;
        protected float m_fFirstLineIndent;
        protected float m_fSpaceBefore;
        protected float m_fSpaceAfter;
        protected float m_fExtraParaSpace;
        protected bool m_bKeepTogether;
        /// <summary>
        /// The paragraph's own font, or null for none. It is written as a child element and takes
        /// precedence over m_DefaultFontObj when children are parsed.
        /// </summary>
        protected FontObj m_FontObj;
        /// <summary>
        /// Font supplied by the caller of the parser. It is never written to XML and is used only
        /// as the fallback font for children.
        /// </summary>
        protected FontObj m_DefaultFontObj;
        /// <summary>
        /// Ordered child flow objects. Only chunk and phrase entries are copied or serialized, so
        /// any other type added through FlowObjList is silently dropped by both.
        /// </summary>
        protected List<IBaseFlowObj> m_FlowObjList;

        #endregion

        #region constructors

        public ParagraphObj()
        {
            Default();
        }

        /// <summary>
        /// Requires paragraphObj and its FlowObjList to be non-null, since the list is iterated
        /// without a check.
        /// </summary>
        public ParagraphObj(ParagraphObj paragraphObj)
        {
            this.m_fMultipliedLeading = paragraphObj.m_fMultipliedLeading;
            this.m_nAlignment = paragraphObj.m_nAlignment;
            this.m_fIndentLeft = paragraphObj.m_fIndentLeft;
            this.m_fIndentRight = paragraphObj.m_fIndentRight;
            this.m_fFirstLineIndent = paragraphObj.m_fFirstLineIndent;
            this.m_fSpaceBefore = paragraphObj.m_fSpaceBefore;
            this.m_fSpaceAfter = paragraphObj.m_fSpaceAfter;
            this.m_fExtraParaSpace = paragraphObj.m_fExtraParaSpace;
            this.m_bKeepTogether = paragraphObj.m_bKeepTogether;
            // A null font stays null, so the copy also has no own font.
            if (paragraphObj.m_FontObj != null)
            {
                this.m_FontObj = new FontObj(paragraphObj.m_FontObj);
            }
            else
            {
                this.m_FontObj = null;
            }
            // Assigned by reference, so both paragraphs point to the same default FontObj.
            this.m_DefaultFontObj = paragraphObj.m_DefaultFontObj;
            this.m_FlowObjList = new List<IBaseFlowObj>();
            ChunkObj chunkObj;
            PhraseObj phraseObj;
            // Each child is re-created through its own copy constructor, so editing the copy's
            // list or entries does not touch the source list.
            foreach (IBaseFlowObj baseFlowObj in paragraphObj.FlowObjList)
            {
                if (baseFlowObj.Type == BaseFlowType.FLOW_TYPE_CHUNK)
                {
                    chunkObj = new ChunkObj((ChunkObj)baseFlowObj);
                    this.m_FlowObjList.Add(chunkObj);
                }
                else if (baseFlowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
                {
                    phraseObj = new PhraseObj((PhraseObj)baseFlowObj);
                    this.m_FlowObjList.Add(phraseObj);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets exactly the values that ToXml treats as absent, so a freshly constructed paragraph
        /// serializes as an element with no attributes.
        /// </summary>
        protected void Default()
        {
            this.m_fMultipliedLeading = 1.1f;
            this.m_nAlignment = 0;
            this.m_fIndentLeft = 0;
            this.m_fIndentRight = 0;
            this.m_fFirstLineIndent = 0;
            this.m_fSpaceBefore = 0;
            this.m_fSpaceAfter = 0;
            this.m_fExtraParaSpace = 0;
            this.m_bKeepTogether = false;
            this.m_FontObj = null;
            this.m_DefaultFontObj = null;
            this.m_FlowObjList = new List<IBaseFlowObj>();
        }

        #region operations

        /// <summary>
        /// All attributes are written before the font and child elements, because XmlWriter rejects
        /// an attribute once child content has started in the element.
        /// </summary>
        public void ToXml(XmlWriter write, string strElementName)
        {
            write.WriteStartElement(strElementName);
            // Exact float comparison. A value parsed from "1.1" becomes 1.1f, so it is omitted
            // again on output.
            if (this.m_fMultipliedLeading != 1.1f)
            {
                write.WriteAttributeString("Leading", this.m_fMultipliedLeading.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_nAlignment != (int)EParaAlignmentType.PAT_Left)
            {
                // Written with the default int formatting, matching the int.Parse used when
                // reading.
                write.WriteAttributeString("Alignment", this.m_nAlignment.ToString());
            }
            if (this.m_fIndentLeft != 0)
            {
                write.WriteAttributeString("IndentLeft", this.m_fIndentLeft.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fIndentRight != 0)
            {
                write.WriteAttributeString("IndentRight", this.m_fIndentRight.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fFirstLineIndent != 0)
            {
                write.WriteAttributeString("FirstLineIndent", this.m_fFirstLineIndent.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fSpaceBefore != 0)
            {
                write.WriteAttributeString("SpaceBefore", this.m_fSpaceBefore.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fSpaceAfter != 0)
            {
                write.WriteAttributeString("SpaceAfter", this.m_fSpaceAfter.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_fExtraParaSpace != 0)
            {
                write.WriteAttributeString("ExtraParaSpace", this.m_fExtraParaSpace.ToString(CultureInfo.InvariantCulture));
            }
            // Written as "1". The parser accepts any non-zero integer as true.
            if (this.m_bKeepTogether == true)
            {
                write.WriteAttributeString("KeepTogether", "1");
            }
            // The font goes out as a child element ahead of the flow children. The parser finds it
            // by name, so its position does not matter when reading.
            if (this.m_FontObj != null)
            {
                this.m_FontObj.ToXml(write);
            }

            ChunkObj chunkObj;
            PhraseObj phraseObj;
            foreach (IBaseFlowObj baseFlowObj in m_FlowObjList)
            {
                if (baseFlowObj.Type == BaseFlowType.FLOW_TYPE_CHUNK)
                {
                    chunkObj = (ChunkObj)baseFlowObj;
                    chunkObj.ToXml(write);
                }
                else if (baseFlowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
                {
                    phraseObj = (PhraseObj)baseFlowObj;
                    phraseObj.ToXml(write);
                }
            }

            write.WriteEndElement();
        }

        /// <summary>
        /// Uses "Paragraph" as the element name. The other overload lets a caller choose a
        /// different one.
        /// </summary>
        public void ToXml(XmlWriter write)
        {
            ToXml(write, "Paragraph");
        }

        /// <summary>
        /// Parses without a fallback font, so children get no font unless the element has its own
        /// Font child.
        /// </summary>
        public static ParagraphObj CreateParagraphObjFromXML(XmlNode root)
        {
            return CreateParagraphObjFromXML(root, null);
        }

        /// <summary>
        /// Returns null for a null node. A non-element node fails the cast, and a malformed number
        /// makes Parse throw, so no partly built object escapes.
        /// </summary>
        public static ParagraphObj CreateParagraphObjFromXML(XmlNode root, FontObj defaultFontObj)
        {
            ParagraphObj paragraphObj = new ParagraphObj();
            string strVale = "";
            if (root == null)
            {
                return null;
            }
            XmlElement xmlElement = (XmlElement)root;

            #region Parse Attribute

            int i_value;
            if (xmlElement.HasAttribute("Leading") == true)
            {
                strVale = xmlElement.GetAttribute("Leading");
                paragraphObj.MultipliedLeading = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            // The relative path "Font" selects the first direct child element with that name.
            XmlNode fontNode = root.SelectSingleNode("Font");
            FontObj fontObj = FontObj.CreateFontObjFromXML(fontNode);
            paragraphObj.FontObject = fontObj;
            paragraphObj.DefaultFontObject = defaultFontObj;
            // Example: no Font child with a default font D gives every child D. A Font child P
            // gives every child P, even when D is supplied.
            FontObj curFontObj = fontObj != null ? fontObj : defaultFontObj;
            if (xmlElement.HasAttribute("Alignment") == true)
            {
                strVale = xmlElement.GetAttribute("Alignment");
                paragraphObj.Alignment = int.Parse(strVale);
            }
            if (xmlElement.HasAttribute("IndentLeft") == true)
            {
                strVale = xmlElement.GetAttribute("IndentLeft");
                paragraphObj.IndentLeft = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("IndentRight") == true)
            {
                strVale = xmlElement.GetAttribute("IndentRight");
                paragraphObj.IndentRight = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("FirstLineIndent") == true)
            {
                strVale = xmlElement.GetAttribute("FirstLineIndent");
                paragraphObj.FirstLineIndent = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("SpaceBefore") == true)
            {
                strVale = xmlElement.GetAttribute("SpaceBefore");
                paragraphObj.SpaceBefore = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("SpaceAfter") == true)
            {
                strVale = xmlElement.GetAttribute("SpaceAfter");
                paragraphObj.SpaceAfter = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("ExtraParaSpace") == true)
            {
                strVale = xmlElement.GetAttribute("ExtraParaSpace");
                paragraphObj.ExtraParaSpace = float.Parse(strVale, CultureInfo.InvariantCulture);
            }
            if (xmlElement.HasAttribute("KeepTogether") == true)
            {
                strVale = xmlElement.GetAttribute("KeepTogether");
                // "0" gives false, while "1" or "2" give true. Text that is not an integer throws.
                i_value = int.Parse(strVale);
                paragraphObj.KeepTogether = i_value == 0 ? false : true;
            }

            #endregion

            #region Parse Element

            // ChildNodes also yields text, comments and the Font element. Only Chunk and Phrase
            // are kept, in document order.
            XmlNodeList nodelist = root.ChildNodes;
            foreach (XmlNode node in nodelist)
            {
                string strName = node.Name;
                if (strName == "Chunk")
                {
                    ChunkObj chunkObj = ChunkObj.CreateChunkObjFromXML(node, curFontObj);
                    // A child factory may return null, and such entries are skipped rather than
                    // added.
                    if (chunkObj != null)
                    {
                        paragraphObj.FlowObjList.Add(chunkObj);
                    }
                }
                else if (strName == "Phrase")
                {
                    PhraseObj phraseObj = PhraseObj.CreatePhraseObjFromXML(node, curFontObj);
                    if (phraseObj != null)
                    {
                        paragraphObj.FlowObjList.Add(phraseObj);
                    }
                }
            }

            #endregion

            return paragraphObj;
        }

        #endregion

        #region properties

        public float MultipliedLeading
        {
            get { return this.m_fMultipliedLeading; }
            set { this.m_fMultipliedLeading = value; }
        }

        public int Alignment
        {
            get { return this.m_nAlignment; }
            set { this.m_nAlignment = value; }
        }

        public float IndentLeft
        {
            get { return this.m_fIndentLeft; }
            set { this.m_fIndentLeft = value; }
        }

        public float IndentRight
        {
            get { return this.m_fIndentRight; }
            set { this.m_fIndentRight = value; }
        }

        public float FirstLineIndent
        {
            get { return this.m_fFirstLineIndent; }
            set { this.m_fFirstLineIndent = value; }
        }

        public float SpaceBefore
        {
            get { return this.m_fSpaceBefore; }
            set { this.m_fSpaceBefore = value; }
        }

        public float SpaceAfter
        {
            get { return this.m_fSpaceAfter; }
            set { this.m_fSpaceAfter = value; }
        }

        public float ExtraParaSpace
        {
            get { return this.m_fExtraParaSpace; }
            set { this.m_fExtraParaSpace = value; }
        }

        public bool KeepTogether
        {
            get { return this.m_bKeepTogether; }
            set { this.m_bKeepTogether = value; }
        }

        public FontObj FontObject
        {
            get { return this.m_FontObj; }
            set { this.m_FontObj = value; }
        }

        public FontObj DefaultFontObject
        {
            get { return this.m_DefaultFontObj; }
            set { this.m_DefaultFontObj = value; }
        }

        /// <summary>
        /// The setter replaces the whole list and accepts null, which would make ToXml and the copy
        /// constructor throw when they iterate it.
        /// </summary>
        public List<IBaseFlowObj> FlowObjList
        {
            get { return this.m_FlowObjList; }
            set { this.m_FlowObjList = value; }
        }

        /// <summary>
        /// A fixed type code that lets code holding an IBaseFlowObj pick the right cast, as this
        /// class does with its own children.
        /// </summary>
        public virtual int Type
        {
            get { return BaseFlowType.FLOW_TYPE_PARAGRAPH; }
        }

        #endregion
    }
}
