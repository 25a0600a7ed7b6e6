/*
 * Represents a phrase in a text flow: a line-spacing multiplier (1.1 by default), an optional
 * font, an inherited default font and an ordered list of flow items. It is built from an XML node,
 * where its own font, or failing that the inherited one, becomes the default for its Chunk and S
 * children. ToXml writes it back. Copying and writing handle only items whose Type is 1, cast to
 * ChunkObj; other IBaseFlowObj items in the list are skipped on both paths.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
namespace Beldevo.DocGenWrapper
{
    public class PhraseObj : IBaseFlowObj
    {
        /// <summary>
        /// Written as the Leading attribute only when it differs from 1.1.
        /// </summary>
        protected float m_fMultipliedLeading;
        protected FontObj m_FontObj;
        /// <summary>
        /// Font inherited from an enclosing element; it is kept by reference and ToXml never writes
        /// it.
        /// </summary>
        protected FontObj m_DefaultFontObj;
        //flow Obj list may contain ChunkObj / PhraseObj
        protected List<IBaseFlowObj> m_FlowObjList;
        #region Constructors 

        public PhraseObj()
        {
            this.m_fMultipliedLeading = 1.1f;
            this.m_FontObj = null;
            this.m_DefaultFontObj = null;
            this.m_FlowObjList = new List<IBaseFlowObj>();
        }
        /// <summary>
        /// The single chunk built here is given the phrase's own FontObj.
        /// </summary>
        public PhraseObj(string strFontName, float fFontSize, string strContents)
        {
            this.m_fMultipliedLeading = 1.1f;
            this.m_FontObj = new FontObj(strFontName, fFontSize);
            this.m_DefaultFontObj = null;
            this.m_FlowObjList = new List<IBaseFlowObj>();
            ChunkObj chunObj = new ChunkObj(strContents, m_FontObj);
            this.m_FlowObjList.Add(chunObj);
        }
        /// <summary>
        /// Copies the font with FontObj's copy constructor but shares the default font object. Each
        /// Type 1 item is cast to ChunkObj and copied; items of other types are left out of the
        /// copy.
        /// </summary>
        public PhraseObj(PhraseObj phraseObj)
        {
            this.m_fMultipliedLeading = phraseObj.m_fMultipliedLeading;
            if (phraseObj.m_FontObj != null)
            {
                this.m_FontObj = new FontObj(phraseObj.m_FontObj);
            }
            else
            {
                this.m_FontObj = null;
            }
            this.m_DefaultFontObj = phraseObj.m_DefaultFontObj;
            this.m_FlowObjList = new List<IBaseFlowObj>();
            foreach (IBaseFlowObj flowObj in phraseObj.m_FlowObjList)
            {
                if (1 == flowObj.Type)
                {
                    ChunkObj chunckObj = new ChunkObj((ChunkObj)flowObj);
                    this.m_FlowObjList.Add(chunckObj);
                }
            }
        }

        #endregion
        #region IBaseFlowObj members
        public void ToXml(XmlWriter write, string strElementName)
        {
            write.WriteStartElement(strElementName);
            if (1.1f != this.m_fMultipliedLeading)
            {
                // Invariant culture keeps '.' as the decimal mark, so 1.5 is written as "1.5" in
                // any locale. This matches the parse in CreatePhraseObjFromXML.
                write.WriteAttributeString("Leading", this.m_fMultipliedLeading.ToString(CultureInfo.InvariantCulture));
            }
            if (this.m_FontObj != null)
            {
                this.m_FontObj.ToXml(write);
            }
            foreach (IBaseFlowObj flowObj in this.m_FlowObjList)
            {
                if (1 == flowObj.Type)
                {
                    ChunkObj chunckObj = (ChunkObj)flowObj;
                    chunckObj.ToXml(write);
                }
            }
            write.WriteEndElement();
        }
        public void ToXml(XmlWriter write)
        {
            this.ToXml(write, "Phrase");
        }
        #endregion
        #region properties
        //parse node, create phrase obj
        public static PhraseObj CreatePhraseObjFromXML(XmlNode root)
        {
            return CreatePhraseObjFromXML(root, null);
        }
        /// <summary>
        /// Returns null for a null root. A root that is not an XmlElement makes the cast throw
        /// InvalidCastException, and a Leading value that cannot be parsed makes float.Parse throw.
        /// </summary>
        public static PhraseObj CreatePhraseObjFromXML(XmlNode root, FontObj defaultFontObj)
        {
            PhraseObj phraseObj = new PhraseObj();
            string strTemp = "";
            if (null == root)
            {
                return null;
            }
            XmlElement paragraphElem = (XmlElement)root;
            float multipliedLeading = 1.1f;
            if (paragraphElem.HasAttribute("Leading"))
            {
                strTemp = paragraphElem.GetAttribute("Leading");
                multipliedLeading = float.Parse(strTemp, CultureInfo.InvariantCulture);
            }
            XmlNode fontNode = root.SelectSingleNode("Font");
            FontObj fontObj = FontObj.CreateFontObjFromXML(fontNode);
            phraseObj.MultipliedLeading = multipliedLeading;
            phraseObj.FontObject = fontObj;
            phraseObj.DefaultFontObject = defaultFontObj;
            // Children inherit this phrase's font when it has one, or else the default passed in,
            // which may itself be null.
            FontObj childDefaultFontObj = fontObj;
            if (null == childDefaultFontObj)
            {
                childDefaultFontObj = defaultFontObj;
            }

            //all chunck node configed
            XmlNodeList nodelist = root.ChildNodes;
            // Children are read in document order. Only Chunk and S elements add items; any other
            // child, the Font element included, is skipped, and an S element with empty text adds
            // nothing.
            foreach (XmlNode node in nodelist)
            {
                string strType = node.Name;
                if ("Chunk" == strType)
                {
                    ChunkObj chunkObj = ChunkObj.CreateChunkObjFromXML(node, childDefaultFontObj);
                    if (chunkObj != null)
                    {
                        phraseObj.m_FlowObjList.Add(chunkObj);
                    }
                }
                else if ("S" == strType)
                {
                    string strContents = node.InnerText;
                    if (strContents.Length > 0)
                    {
                        ChunkObj chunkObj = new ChunkObj(strContents, childDefaultFontObj);
                        phraseObj.m_FlowObjList.Add(chunkObj);
                    }
                }
            }
            return phraseObj;
        }
        public float MultipliedLeading
        {
            get { return m_fMultipliedLeading; }
            set { m_fMultipliedLeading = value; }
        }
        public FontObj FontObject
        {
            get { return m_FontObj; }
            set { m_FontObj = value; }
        }
        public FontObj DefaultFontObject
        {
            get { return this.m_DefaultFontObj; }
            set { this.m_DefaultFontObj = value; }
        }
        /// <summary>
        /// The getter returns the live list, so changes through it affect this phrase. The setter
        /// replaces the list reference itself.
        /// </summary>
        public List<IBaseFlowObj> FlowObjList
        {
            get { return m_FlowObjList; }
            set { m_FlowObjList = value; }
        }
        public int Type
        {
            get { return BaseFlowType.FLOW_TYPE_PHRASE; }
        }
        #endregion
    }
}
