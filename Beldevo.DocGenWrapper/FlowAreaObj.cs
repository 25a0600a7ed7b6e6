using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    /**
	 * FlowArea wraps a list of IBaseFlowObj with a rectangle region.
	 * Several FlowArea Objects can make up a PDF DocAction
	 *
	 * @see PDFDocAction
	 * @see IBaseFlowObj
	 * @see IImpose
	 */
    public class FlowAreaObj
    {
        /// <summary>
        /// These codes are compared with IBaseFlowObj.Type in ToXml; each must equal the value the
        /// matching class reports, and an object whose Type matches none of them is left out of the
        /// XML without any error.
        /// </summary>
        private const int TYPE_CHUNK = 1;
        private const int TYPE_PHRASE = 2;
        private const int TYPE_PARAGRAPH = 3;
        private const int TYPE_TABLE = 4;
        private const int TYPE_LIST = 5;
        private const int TYPE_BKIMAGE = 6;

        private float fWidth;
        private float fHeight;
        private float fPosX;
        private float fPosY;
        private FontObj m_DefaultFontObj;

        private List<IBaseFlowObj> m_FlowObjList;//IBaseFlowObj 
        /**
         * Build FlowArea with 595x842 and (0,0), null DefaultFont
         *(A4)
         */
        public FlowAreaObj()
        {
            this.fWidth = 595.0F;
            this.fHeight = 842.0F;
            this.fPosX = 0.0F;
            this.fPosY = 0.0F;
            m_DefaultFontObj = null;

            this.m_FlowObjList = new List<IBaseFlowObj>();
        }

        /**
         * Build FlowArea with specified size and positon, null DefaultFont
         * @param fWidth
         * @param fHeight
         * @param fPosX
         * @param fPosY
         */
        public FlowAreaObj(float fWidth, float fHeight, float fPosX, float fPosY) :this(fWidth,fHeight,fPosX,fPosY,null)
        {
        }
        /**
         * Build FlowArea with specified size and positon, and DefaultFont
         * @param fWidth
         * @param fHeight
         * @param fPosX
         * @param fPosY
         * @param defaultFontObj
         */
        public FlowAreaObj(float fWidth, float fHeight, float fPosX, float fPosY, FontObj defaultFontObj)
        {
            this.fWidth = fWidth;
            this.fHeight = fHeight;
            this.fPosX = fPosX;
            this.fPosY = fPosY;
            m_DefaultFontObj = defaultFontObj;
            this.m_FlowObjList = new List<IBaseFlowObj>();
        }
        #region Xml
        // ----------------------------------------------------------
        // Xml
        // ----------------------------------------------------------
        // ---------------------------------------
        // KEY                   DESCRIPTION,
        // <FlowArea Width Height PosX PosY>
        // <Chunk/Phrase/Paragraph/Table/List>
        // (it maybe have many)
        // </FlowArea>
        // ---------------------------------------

        /*
         * <FlowArea Width="595" Height="842" PosX="0" PosY="0">
         *      <Chunk....><Chunk>................</Chunk>
         *      <Chunk....><Chunk>................</Chunk>
         * </FlowArea>
         * KEY                   DESCRIPTION
         * <FlowArea>            A FlowArea contains several chunks
         * Width                 FlowArea Width
         * Height                FlowArea Height
         * PosX                  position, X
         * PosY                  position, Y
         * <Chunk/Phrase/Paragraph/Table/List/PDFBkImage>
         *                       Contains text and image element
         * </FlowArea>
         */
        /**
         * Convert FlowArea object to XML Element.
         * @param write
         * @param strElementName The Name of the Element
         */
        public void ToXml(XmlWriter write, String strElementName)
        {
            // Attributes have to be written before any child element, since XmlWriter cannot add
            // attributes once element content has started, so the four size values come first.
            write.WriteStartElement(strElementName);
            // Invariant culture keeps the decimal point as '.', e.g. 297.5 is written "297.5" and
            // not "297,5", so CreateFlowAreaObjFromXML parses it back to the same value on any
            // locale.
            write.WriteAttributeString("Width", fWidth.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("Height", fHeight.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("PosX", fPosX.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("PosY", fPosY.ToString(CultureInfo.InvariantCulture));

            foreach (IBaseFlowObj flowObj in m_FlowObjList)
            {
                if (flowObj.Type == TYPE_CHUNK)
                {
                    // The cast trusts the Type code alone; an object that reports TYPE_CHUNK but
                    // is not a ChunkObj throws InvalidCastException here.
                    ChunkObj chunkObj = (ChunkObj)flowObj;
                    chunkObj.ToXml(write);
                }
                else if (flowObj.Type == TYPE_PHRASE)
                {
                    PhraseObj phraseObj = (PhraseObj)flowObj;
                    phraseObj.ToXml(write);
                }
                else if (flowObj.Type == TYPE_PARAGRAPH)
                {
                    ParagraphObj paragraphObj = (ParagraphObj)flowObj;
                    paragraphObj.ToXml(write);
                }
                else if (flowObj.Type == TYPE_TABLE)
                {
                    TableObj tableObj = (TableObj)flowObj;
                    tableObj.ToXml(write);
                }
                else if (flowObj.Type == TYPE_LIST)
                {
                    ListObj listObj = (ListObj)flowObj;
                    listObj.ToXml(write);
                }
                else if (flowObj.Type == TYPE_BKIMAGE)
                {
                    PDFBkImageObj bkImageObj = (PDFBkImageObj)flowObj;
                    bkImageObj.ToXml(write);
                }
            }
            write.WriteEndElement();
        }

        /**
         * Convert FlowArea object to XML Element.
         * @param write
         */
        public void ToXml(XmlWriter write)
        {
            ToXml(write, "FlowArea");
        }

        /**
         * Create FlowAreaObj from specified XML data
         * Use default Font if some case needed
         * @param root
         * @return
         */
        public static FlowAreaObj CreateFlowAreaObjFromXML(XmlNode root)
        {
            return CreateFlowAreaObjFromXML(root, null);
        }
        /**
         * Create FlowAreaObj from specified XML data
         * use given Font as default Font
         * @param root
         * @param defaultFontObj 
         * @return
         */
        public static FlowAreaObj CreateFlowAreaObjFromXML(XmlNode root, FontObj defaultFontObj)
        {
            FlowAreaObj flowAreaObj = null;
            String str = "";
            // A null node yields null rather than an empty area, so callers must check the result.
            if (root == null)
            {
                return null;
            }
            // Throws InvalidCastException if root is not an element, e.g. a text or comment node
            // passed by mistake.
            XmlElement element = (XmlElement)root;
            // Each missing attribute falls back to the same value the parameterless constructor
            // uses, while a present but malformed value makes float.Parse throw FormatException,
            // so one bad number rejects the whole area.
            float width = 595.0F;
            if (element.HasAttribute("Width"))
            {
                str = element.GetAttribute("Width");
                width = float.Parse(str, CultureInfo.InvariantCulture);
            }
            float height = 842.0F;
            if (element.HasAttribute("Height"))
            {
                str = element.GetAttribute("Height");
                height = float.Parse(str, CultureInfo.InvariantCulture);
            }
            float posX = 0.0F;
            if (element.HasAttribute("PosX"))
            {
                str = element.GetAttribute("PosX");
                posX = float.Parse(str, CultureInfo.InvariantCulture);
            }
            float posY = 0.0F;
            if (element.HasAttribute("PosY"))
            {
                str = element.GetAttribute("PosY");
                posY = float.Parse(str, CultureInfo.InvariantCulture);
            }
            // The default font is kept on the area as well as handed to each child factory below,
            // so both share the same instance.
            flowAreaObj = new FlowAreaObj(width, height, posX, posY, defaultFontObj);

            XmlNodeList nodeList = root.ChildNodes;
            // Children are read in document order, matching the order ToXml wrote them; names not
            // listed below, including whitespace and comment nodes, are skipped, and a factory
            // that returns null drops that child.
            foreach (XmlNode node in nodeList)
            {
                String name = node.Name;
                if (name == "Chunk")
                {
                    ChunkObj newObj = ChunkObj.CreateChunkObjFromXML(node, defaultFontObj);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
                else if (name == "Phrase")
                {
                    PhraseObj newObj = PhraseObj.CreatePhraseObjFromXML(node, defaultFontObj);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
                else if (name == "Paragraph")
                {
                    ParagraphObj newObj = ParagraphObj.CreateParagraphObjFromXML(node, defaultFontObj);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
                else if (name == "Table")
                {
                    TableObj newObj = TableObj.CreateTableObjFromXML(node, defaultFontObj);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
                else if (name == "List")
                {
                    ListObj newObj = ListObj.CreateListObjFromXML(node, defaultFontObj);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
                else if (name == "PDFBkImage")
                {
                    // Unlike the other children, the background image factory is not given the
                    // default font.
                    PDFBkImageObj newObj = PDFBkImageObj.CreatePDFBkImageObjFromXML(node);
                    if (newObj != null)
                    {
                        flowAreaObj.m_FlowObjList.Add(newObj);
                    }
                }
            }
            return flowAreaObj;
        }
        #endregion

        #region Properties
        /**
         * Returns the Width
         * @return Width
         */
        public float Width
        {
            get
            {
                return fWidth;
            }
        }


        /**
         * Returns the Height
         * @return Height
         */
        public float Height
        {
            get
            {
                return fHeight;
            }
        }


        /**
         * Returns the PosX
         * @return PosX
         */
        public float PosX
        {
            get
            {
                return fPosX;
            }
        }


        /**
         * Returns the PosY
         * @return PosY
         */
        public float PosY
        {
            get
            {
                return fPosY;
            }
        }


        /**
         * Returns the DefaultFont
         * @return DefaultFont
         */
        public FontObj DefaultFont
        {
            get
            {
                // May be null when the area was built without a font.
                return m_DefaultFontObj;
            }
        }
        /**
         * Returns the List<IBaseFlowObj> FlowObjList 
         */
        public List<IBaseFlowObj> FlowObjList
        {
            // Returns the live list, not a copy; adding or removing items here changes what ToXml
            // writes.
            get
            {
                return m_FlowObjList;
            }
        }
        #endregion
    }
}
