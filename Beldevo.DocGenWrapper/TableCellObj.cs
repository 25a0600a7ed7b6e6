/*
 * Holds one table cell: its row and column span, a default font for nested content, one content
 * object (phrase, paragraph, table or image), and a TableCellPropertyObj of layout attributes. It
 * converts the cell to and from a Cell XML element. Writing compares each layout attribute with a
 * supplied default property object, or with fixed constants when there is none, and emits only the
 * attributes that differ. It then writes a marker attribute naming the content type, an optional
 * Border child and the content child. Reading parses spans and content itself and hands the same
 * element to TableCellPropertyObj for the layout attributes. The copy constructor deep-copies
 * content by switching on the same type codes.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;

namespace Beldevo.DocGenWrapper
{
    /**
	 * TableCell represents one cell of a PDFTable.
	 *
	 * @see TableCellPropertyObj
	 * @see IBaseFlowObj
	 * @see PhraseObj
	 * @see ParagraphObj
	 * @see ImageObj
	 * @see TableObj
	 */
    public class TableCellObj
    {
        /// <summary>
        /// These are compared with IBaseFlowObj.Type to choose the concrete class in the copy
        /// constructor and in both XML directions. A content type not listed here is neither copied
        /// nor written.
        /// </summary>
        private const int TYPE_PHRASE = 2;
        private const int TYPE_PARAGRAPH = 3;
        private const int TYPE_TABLE = 4;
        private const int TYPE_IMAGE = 8;

        /// <summary>
        /// Both spans default to 1. ToXml writes Rowspan or Colspan only when the value is not 1,
        /// and the reader keeps 1 when the attribute is absent.
        /// </summary>
        protected int m_nRowspan;
        protected int m_nColspan;
        /// <summary>
        /// Passed to nested phrase, paragraph and table content while reading XML; image content
        /// does not receive it.
        /// </summary>
        private FontObj m_DefaultFontObj;

        /// <summary>
        /// The single content object. ToXml reads its Type without a null check, so it must be
        /// non-null when writing.
        /// </summary>
        protected IBaseFlowObj m_IBaseFlowObj;
        protected TableCellPropertyObj m_TableCellPropertyObj;

        /**
         * Build TableCellObj with default PhraseObj("Arial",12,""), 1 rowspan and colspan,
         * null DefaultFont.
         */
        public TableCellObj()
        {
            m_nRowspan = 1;
            m_nColspan = 1;
            m_DefaultFontObj = null;
            // A new cell starts with a PhraseObj built from these arguments, so it has content
            // before BaseFlowObj is ever set.
            m_IBaseFlowObj = new PhraseObj("Arial", 12, "");
            m_TableCellPropertyObj = new TableCellPropertyObj();
        }

        /**
         * Copy Constructor.
         *
         * @param tableCellObj The Object to be copied.
         */
        public TableCellObj(TableCellObj tableCellObj)
        {
            this.m_nRowspan = tableCellObj.m_nRowspan;
            this.m_nColspan = tableCellObj.m_nColspan;
            // The font is shared by reference, while the content and the property object below are
            // rebuilt.
            this.m_DefaultFontObj = tableCellObj.m_DefaultFontObj;

            // Content is copied through the copy constructor of its concrete class, chosen by
            // Type. A Type matching none of the four codes leaves the new cell's content null. A
            // null tableCellObj throws on the first line of this constructor.
            if (tableCellObj.m_IBaseFlowObj == null)
            {
                this.m_IBaseFlowObj = null;
            }
            else if (tableCellObj.m_IBaseFlowObj.Type == TYPE_PHRASE)
            {
                this.m_IBaseFlowObj = new PhraseObj((PhraseObj)tableCellObj.m_IBaseFlowObj);
            }
            else if (tableCellObj.m_IBaseFlowObj.Type == TYPE_PARAGRAPH)
            {
                this.m_IBaseFlowObj = new ParagraphObj((ParagraphObj)tableCellObj.m_IBaseFlowObj);
            }
            else if (tableCellObj.m_IBaseFlowObj.Type == TYPE_TABLE)
            {
                this.m_IBaseFlowObj = new TableObj((TableObj)tableCellObj.m_IBaseFlowObj);
            }
            else if (tableCellObj.m_IBaseFlowObj.Type == TYPE_IMAGE)
            {
                this.m_IBaseFlowObj = new ImageObj((ImageObj)tableCellObj.m_IBaseFlowObj);
            }
            // A new TableCellPropertyObj is built from the source's instead of sharing the same
            // instance.
            this.m_TableCellPropertyObj = new TableCellPropertyObj(tableCellObj.m_TableCellPropertyObj);
        }

        /////////////////////////////
        //Xml
        ////////////////////////////
        /**
         *  Convert TableCell object to XML Element.
         *  This is a FULL format, which means it contains all non-default info in the XML.
         *  @param write
         *  @param strElementName The Name of the Element
         *  @param defaultCellPropertyObj The default cell property
         */
        public void ToXml(XmlWriter write, String strElementName, TableCellPropertyObj defaultCellPropertyObj)
        {
            write.WriteStartElement(strElementName);
            // XmlWriter does not accept attributes after child content, so the Border child is
            // only remembered here and written after every attribute.
            BorderObj borderElement = null;   // a child element: written after the attributes

            #region CellPropertyAttr
            // With a default property object, each attribute the cell defines is compared with the
            // same key in the default. The default's dictionary must hold every key the cell
            // holds, or the lookup throws KeyNotFoundException. Values must be boxed as exactly
            // the cast type (int, float, bool or BorderObj), or unboxing throws
            // InvalidCastException.
            if (defaultCellPropertyObj != null)
            {
                Dictionary<String, Object> attrDefault = defaultCellPropertyObj.CellAttribute;
                Dictionary<String, Object> attrObj = this.m_TableCellPropertyObj.CellAttribute;
                // An attribute absent from the cell's dictionary is never written, even when the
                // default holds it.
                if (attrObj.ContainsKey("HAlignment"))
                {
                    int myAttr = (int)(attrObj["HAlignment"]);
                    int defaultAttr = (int)(attrDefault["HAlignment"]);
                    if (myAttr != defaultAttr)
                    {
                        // Example: a cell HAlignment of 1 against a default of 0 writes
                        // HAlignment="1"; equal values write nothing.
                        write.WriteAttributeString("HAlignment", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("VAlignment"))
                {
                    int myAttr = (int)(attrObj["VAlignment"]);
                    int defaultAttr = (int)(attrDefault["VAlignment"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("VAlignment", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("MinimumHeight"))
                {
                    float myAttr = (float)(attrObj["MinimumHeight"]);
                    float defaultAttr = (float)(attrDefault["MinimumHeight"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("MinimumHeight", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("FixedHeight"))
                {
                    float myAttr = (float)(attrObj["FixedHeight"]);
                    float defaultAttr = (float)(attrDefault["FixedHeight"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("FixedHeight", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("NoWrap"))
                {
                    bool myAttr = (bool)(attrObj["NoWrap"]);
                    bool defaultAttr = (bool)(attrDefault["NoWrap"]);
                    if (!myAttr.Equals(defaultAttr))
                    {
                        // Booleans are written as "1" or "0".
                        write.WriteAttributeString("NoWrap", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("Rotation"))
                {
                    int myAttr = (int)(attrObj["Rotation"]);
                    int defaultAttr = (int)(attrDefault["Rotation"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Rotation", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("Indent"))
                {
                    float myAttr = (float)(attrObj["Indent"]);
                    float defaultAttr = (float)(attrDefault["Indent"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Indent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("FollowingIndent"))
                {
                    float myAttr = (float)(attrObj["FollowingIndent"]);
                    float defaultAttr = (float)(attrDefault["FollowingIndent"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("FollowingIndent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("RightIndent"))
                {
                    float myAttr = (float)(attrObj["RightIndent"]);
                    float defaultAttr = (float)(attrDefault["RightIndent"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("RightIndent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("ExtraParagraphSpace"))
                {
                    float myAttr = (float)(attrObj["ExtraParagraphSpace"]);
                    float defaultAttr = (float)(attrDefault["ExtraParagraphSpace"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("ExtraParagraphSpace", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("SpaceCharRatio"))
                {
                    float myAttr = (float)(attrObj["SpaceCharRatio"]);
                    float defaultAttr = (float)(attrDefault["SpaceCharRatio"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("SpaceCharRatio", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("UseAscender"))
                {
                    bool myAttr = (bool)(attrObj["UseAscender"]);
                    bool defaultAttr = (bool)(attrDefault["UseAscender"]);
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseAscender", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("UseDescender"))
                {
                    bool myAttr = (bool)(attrObj["UseDescender"]);
                    bool defaultAttr = (bool)(attrDefault["UseDescender"]);
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseDescender", myAttr ? "1" : "0");
                    }
                }
                // The four sides start at 2 and are overwritten only for sides the cell defines,
                // each taking the default's matching side for comparison. A difference on any one
                // side emits all four sides as a single Padding attribute, in left, right, top,
                // bottom order.
                float myPaddingLeft = 2, myPaddingRight = 2, myPaddingTop = 2, myPaddingBottom = 2;
                float defaultPaddingLeft = 2, defaultPaddingRight = 2, defaultPaddingTop = 2, defaultPaddingBottom = 2;
                if (attrObj.ContainsKey("PaddingLeft"))
                {
                    myPaddingLeft = (float)(attrObj["PaddingLeft"]);
                    defaultPaddingLeft = (float)(attrDefault["PaddingLeft"]);
                }
                if (attrObj.ContainsKey("PaddingRight"))
                {
                    myPaddingRight = (float)(attrObj["PaddingRight"]);
                    defaultPaddingRight = (float)(attrDefault["PaddingRight"]);
                }
                if (attrObj.ContainsKey("PaddingTop"))
                {
                    myPaddingTop = (float)(attrObj["PaddingTop"]);
                    defaultPaddingTop = (float)(attrDefault["PaddingTop"]);
                }
                if (attrObj.ContainsKey("PaddingBottom"))
                {
                    myPaddingBottom = (float)(attrObj["PaddingBottom"]);
                    defaultPaddingBottom = (float)(attrDefault["PaddingBottom"]);
                }
                // Example: a cell PaddingLeft of 5 against a default left of 2, with the other
                // sides undefined, writes Padding="5 2 2 2".
                if (myPaddingLeft != defaultPaddingLeft
                    || myPaddingRight != defaultPaddingRight
                    || myPaddingTop != defaultPaddingTop
                    || myPaddingBottom != defaultPaddingBottom)
                {
                    write.WriteAttributeString("Padding",
                        String.Format("{0} {1} {2} {3}", myPaddingLeft, myPaddingRight, myPaddingTop, myPaddingBottom));
                }

                if (attrObj.ContainsKey("UseBorderPadding"))
                {
                    bool myAttr = (bool)(attrObj["UseBorderPadding"]);
                    bool defaultAttr = (bool)(attrDefault["UseBorderPadding"]);
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseBorderPadding", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("Leading"))
                {
                    float myAttr = (float)(attrObj["Leading"]);
                    float defaultAttr = (float)(attrDefault["Leading"]);
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Leading", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                // useBorder stays false when the cell defines no UseBorder, and that suppresses
                // the Border child whatever the cell's Border holds.
                bool useBorder = false;
                if (attrObj.ContainsKey("UseBorder"))
                {
                    useBorder = (bool)(attrObj["UseBorder"]);
                    bool defaultAttr = (bool)(attrDefault["UseBorder"]);
                    if (!useBorder.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseBorder", useBorder ? "1" : "0");
                    }
                }
                // The Border child is emitted only when the cell turns borders on and its Border
                // is not Equals to the default's Border.
                if (useBorder && attrObj.ContainsKey("Border"))
                {
                    BorderObj myBorder = (BorderObj)attrObj["Border"];
                    BorderObj defaultBorder = (BorderObj)attrDefault["Border"];
                    if (!myBorder.Equals(defaultBorder))
                    {
                        borderElement = myBorder;
                        // If the default already enables borders, the cell's matching UseBorder
                        // was skipped above, so it is added here together with the Border child.
                        // If the default disables borders, UseBorder="1" was already written
                        // above, so it is never written twice.
                        if ((bool)(attrDefault["UseBorder"]))
                        {
                            write.WriteAttributeString("UseBorder", "1");   // a cell's Border is read only under its own UseBorder
                        }
                    }
                }

            }
            else
            {
                // Without a default property object, values are compared with fixed constants.
                // These are 0 for alignments, heights, rotation, indents and extra paragraph
                // space, false for booleans, 2.5 for SpaceCharRatio, 1.1 for Leading and 2 for
                // each padding side.
                Dictionary<String, Object> attrObj = this.m_TableCellPropertyObj.CellAttribute;
                if (attrObj.ContainsKey("HAlignment"))
                {
                    int myAttr = (int)(attrObj["HAlignment"]);
                    int defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("HAlignment", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("VAlignment"))
                {
                    int myAttr = (int)(attrObj["VAlignment"]);
                    int defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("VAlignment", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("MinimumHeight"))
                {
                    float myAttr = (float)(attrObj["MinimumHeight"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("MinimumHeight", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("FixedHeight"))
                {
                    float myAttr = (float)(attrObj["FixedHeight"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("FixedHeight", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("NoWrap"))
                {
                    bool myAttr = (bool)(attrObj["NoWrap"]);
                    bool defaultAttr = false;
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("NoWrap", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("Rotation"))
                {
                    int myAttr = (int)(attrObj["Rotation"]);
                    int defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Rotation", myAttr.ToString());
                    }
                }
                if (attrObj.ContainsKey("Indent"))
                {
                    float myAttr = (float)(attrObj["Indent"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Indent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("FollowingIndent"))
                {
                    float myAttr = (float)(attrObj["FollowingIndent"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("FollowingIndent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("RightIndent"))
                {
                    float myAttr = (float)(attrObj["RightIndent"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("RightIndent", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("ExtraParagraphSpace"))
                {
                    float myAttr = (float)(attrObj["ExtraParagraphSpace"]);
                    float defaultAttr = 0;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("ExtraParagraphSpace", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("SpaceCharRatio"))
                {
                    float myAttr = (float)(attrObj["SpaceCharRatio"]);
                    // The comparison is between floats, so a stored 2.5F matches exactly and is
                    // not written.
                    float defaultAttr = (float)2.5;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("SpaceCharRatio", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                if (attrObj.ContainsKey("UseAscender"))
                {
                    bool myAttr = (bool)(attrObj["UseAscender"]);
                    bool defaultAttr = false;
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseAscender", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("UseDescender"))
                {
                    bool myAttr = (bool)(attrObj["UseDescender"]);
                    bool defaultAttr = false;
                    if (!myAttr.Equals(defaultAttr))
                    {
                        write.WriteAttributeString("UseDescender", myAttr ? "1" : "0");
                    }
                }
                // The default sides stay at 2 here, so any defined side other than 2 emits
                // Padding. For example, a top padding of 4 alone writes "2 2 4 2".
                float myPaddingLeft = 2, myPaddingRight = 2, myPaddingTop = 2, myPaddingBottom = 2;
                float defaultPaddingLeft = 2, defaultPaddingRight = 2, defaultPaddingTop = 2, defaultPaddingBottom = 2;
                if (attrObj.ContainsKey("PaddingLeft"))
                {
                    myPaddingLeft = (float)(attrObj["PaddingLeft"]);
                }
                if (attrObj.ContainsKey("PaddingRight"))
                {
                    myPaddingRight = (float)(attrObj["PaddingRight"]);
                }
                if (attrObj.ContainsKey("PaddingTop"))
                {
                    myPaddingTop = (float)(attrObj["PaddingTop"]);
                }
                if (attrObj.ContainsKey("PaddingBottom"))
                {
                    myPaddingBottom = (float)(attrObj["PaddingBottom"]);
                }
                if (myPaddingLeft != defaultPaddingLeft
                    || myPaddingRight != defaultPaddingRight
                    || myPaddingTop != defaultPaddingTop
                    || myPaddingBottom != defaultPaddingBottom)
                {
                    write.WriteAttributeString("Padding",
                        String.Format("{0} {1} {2} {3}", myPaddingLeft, myPaddingRight, myPaddingTop, myPaddingBottom));
                }

                if (attrObj.ContainsKey("UseBorderPadding"))
                {
                    bool myAttr = (bool)(attrObj["UseBorderPadding"]);
                    bool defaultAttr = false;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("UseBorderPadding", myAttr ? "1" : "0");
                    }
                }
                if (attrObj.ContainsKey("Leading"))
                {
                    float myAttr = (float)(attrObj["Leading"]);
                    float defaultAttr = (float)1.1;
                    if (myAttr != defaultAttr)
                    {
                        write.WriteAttributeString("Leading", myAttr.ToString(CultureInfo.InvariantCulture));
                    }
                }
                // Only a true UseBorder is written, since false is the assumed default.
                bool useBorder = false;
                if (attrObj.ContainsKey("UseBorder"))
                {
                    useBorder = (bool)(attrObj["UseBorder"]);
                    if (useBorder)
                    {
                        write.WriteAttributeString("UseBorder", "1");
                    }
                }
                // With nothing to compare against, the cell's Border is written as a child
                // whenever borders are on and a Border is defined.
                if (useBorder && attrObj.ContainsKey("Border"))
                {
                    BorderObj myBorder = (BorderObj)attrObj["Border"];
                    borderElement = myBorder;
                }

            }
            #endregion

            // A span of 1 is omitted, and any other value, including 0 or a negative, is written
            // unchanged.
            if (m_nRowspan != 1)
            {
                write.WriteAttributeString("Rowspan", m_nRowspan.ToString());
            }
            if (m_nColspan != 1)
            {
                write.WriteAttributeString("Colspan", m_nColspan.ToString());
            }

            //content
            if (m_IBaseFlowObj.Type == TYPE_PHRASE)
            {
                // The marker attribute tells the reader which child element to select. Exactly one
                // marker is written for the four known types, and none for any other type.
                write.WriteAttributeString("Phrase", "1");
            }
            else if (m_IBaseFlowObj.Type == TYPE_PARAGRAPH)
            {
                write.WriteAttributeString("Paragraph", "1");
            }
            else if (m_IBaseFlowObj.Type == TYPE_IMAGE)
            {
                write.WriteAttributeString("Image", "1");
            }
            else if (m_IBaseFlowObj.Type == TYPE_TABLE)
            {
                write.WriteAttributeString("Table", "1");
            }
            // The Border child comes before the content child. On reading, content is found by
            // element name, so this order does not affect it.
            if (borderElement != null)
            {
                borderElement.ToXml(write);
            }

            // The content child is produced by the concrete class's own ToXml.
            if (m_IBaseFlowObj.Type == TYPE_PHRASE)
            {
                PhraseObj phraseObj = (PhraseObj)m_IBaseFlowObj;
                phraseObj.ToXml(write);
            }
            else if (m_IBaseFlowObj.Type == TYPE_PARAGRAPH)
            {
                ParagraphObj paragraphObj = (ParagraphObj)m_IBaseFlowObj;
                paragraphObj.ToXml(write);
            }
            else if (m_IBaseFlowObj.Type == TYPE_IMAGE)
            {
                ImageObj imageObj = (ImageObj)m_IBaseFlowObj;
                imageObj.ToXml(write);
            }
            else if (m_IBaseFlowObj.Type == TYPE_TABLE)
            {
                TableObj tableObj = (TableObj)m_IBaseFlowObj;
                tableObj.ToXml(write);
            }
            write.WriteEndElement();
        }

        /**
         * Convert TableCell object to XML Element.
         * This is a FULL format, which means it contains all non-default info in the XML.
         * @param write
         * @param strElementName The Name of the Element
         */
        public void ToXml(XmlWriter write, String strElementName)
        {
            // Passing no default property object makes attributes compare against the fixed
            // constants.
            ToXml(write, strElementName, null);
        }

        /**
         * Convert TableCell object to XML Element.
         * This is a FULL format, which means it contains all non-default info in the XML.
         * @param write
         * @param defaultCellPropertyObj The default cell property
         */
        public void ToXml(XmlWriter write, TableCellPropertyObj defaultCellPropertyObj)
        {
            // The element is named "Cell".
            ToXml(write, "Cell", defaultCellPropertyObj);
        }

        /**
         * Convert TableCell object to XML Element.
         * This is a FULL format, which means it contains all non-default info in the XML.
         * @param write
         */
        public void ToXml(XmlWriter write)
        {
            // Element name "Cell" and fixed-constant comparison.
            ToXml(write, "Cell");
        }

        /**
         * Extract XML Attributes according to the given XML root
         * This is a MIN format
         * @param root
         * @param defaultCellPropertyObj Default Cell Property
         * @param defaultFontObj
         * @return TableCellObj
         */
        public static TableCellObj CreateTableCellObjFromXML(XmlNode root, TableCellPropertyObj defaultCellPropertyObj, FontObj defaultFontObj)
        {
            // The cell is created before the null check, so a null root discards it and returns
            // null.
            TableCellObj tableCellObj = new TableCellObj();
            String str = "";
            if (root == null)
            {
                return null;
            }
            //set default font
            tableCellObj.DefaultFont = defaultFontObj;
            // DefaultFont was set just above so the content creators below receive it. A node that
            // is not an element fails this cast with InvalidCastException.
            XmlElement element = (XmlElement)root;
            //Cell Row Col
            if (element.HasAttribute("Rowspan"))
            {
                str = element.GetAttribute("Rowspan");
                // int.Parse uses the current culture, and a non-numeric span throws
                // FormatException, which ends the read.
                tableCellObj.m_nRowspan = int.Parse(str);
            }
            if (element.HasAttribute("Colspan"))
            {
                str = element.GetAttribute("Colspan");
                tableCellObj.m_nColspan = int.Parse(str);
            }
            //content
            if (element.HasAttribute("Phrase"))
            {
                // Only the first marker present is honoured, in the order Phrase, Paragraph,
                // Image, Table, and ToXml writes just one marker per cell.
                str = element.GetAttribute("Phrase");
                // Any nonzero value counts as true, for example "2". A "0" keeps the PhraseObj
                // placeholder from the constructor.
                bool isPhrase = (int.Parse(str) == 0) ? false : true;
                if (isPhrase)
                {
                    // SelectSingleNode returns the first child element with that name. The result
                    // is passed on without a null check, even when the child is missing.
                    XmlNode node = root.SelectSingleNode("Phrase");
                    tableCellObj.m_IBaseFlowObj = PhraseObj.CreatePhraseObjFromXML(node, tableCellObj.DefaultFont);
                }
            }
            else if (element.HasAttribute("Paragraph"))
            {
                str = element.GetAttribute("Paragraph");
                bool isParagraph = (int.Parse(str) == 0) ? false : true;
                if (isParagraph)
                {
                    XmlNode node = root.SelectSingleNode("Paragraph");
                    tableCellObj.m_IBaseFlowObj = ParagraphObj.CreateParagraphObjFromXML(node, tableCellObj.DefaultFont);
                }
            }
            else if (element.HasAttribute("Image"))
            {
                str = element.GetAttribute("Image");
                bool isImage = (int.Parse(str) == 0) ? false : true;
                if (isImage)
                {
                    XmlNode node = root.SelectSingleNode("Image");
                    // Image content is built without the default font.
                    tableCellObj.m_IBaseFlowObj = ImageObj.CreateImageObjFromXML(node);
                }
            }
            else if (element.HasAttribute("Table"))
            {
                str = element.GetAttribute("Table");
                bool isTable = (int.Parse(str) == 0) ? false : true;
                if (isTable)
                {
                    XmlNode node = root.SelectSingleNode("Table");
                    tableCellObj.m_IBaseFlowObj = TableObj.CreateTableObjFromXML(node, tableCellObj.DefaultFont);
                }
            }

            // Layout attributes are read from the same element against the given default property
            // object, which the shorter overloads pass as null.
            tableCellObj.m_TableCellPropertyObj = TableCellPropertyObj.CreateTableCellPropertyObjFromXML(root, defaultCellPropertyObj);

            // Example: <Cell Colspan="2" Paragraph="1"><Paragraph .../></Cell> gives rowspan 1,
            // colspan 2 and content built from the Paragraph child.
            return tableCellObj;
        }

        /**
         * Extract XML Attributes according to the given XML root
         * This is a MIN format
         * @param root
         * @param defaultCell
         * @return TableCellObj
         */
        public static TableCellObj CreateTableCellObjFromXML(XmlNode root, TableCellPropertyObj defaultCellPropertyObj)
        {
            // No default font is passed, so nested content gets null.
            return CreateTableCellObjFromXML(root, defaultCellPropertyObj, null);
        }

        /**
         * Extract XML Attributes according to the given XML root
         * This is a MIN format
         * @param root
         * @return TableCellObj
         */
        public static TableCellObj CreateTableCellObjFromXML(XmlNode root)
        {
            // Neither a default property object nor a default font is passed.
            return CreateTableCellObjFromXML(root, null, null);
        }

        #region properties
        /**
         * Returns the Rowspan
         * @return Rowspan
         */
        public int Rowspan
        {
            get
            {
                return m_nRowspan;
            }
            set
            {
                // There is no validation, and ToXml writes any value other than 1.
                this.m_nRowspan = value;
            }
        }


        /**
         * Returns the Colspan
         * @return Colspan
         */
        public int Colspan
        {
            get
            {
                return m_nColspan;
            }
            set
            {
                // There is no validation, and ToXml writes any value other than 1.
                this.m_nColspan = value;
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
                return m_DefaultFontObj;
            }
            set
            {
                // Read by CreateTableCellObjFromXML when building nested content; ToXml does not
                // use it.
                this.m_DefaultFontObj = value;
            }
        }


        /**
         * Returns the BaseFlowObj
         * @return BaseFlowObj
         */
        public IBaseFlowObj BaseFlowObj
        {
            get
            {
                return m_IBaseFlowObj;
            }
            set
            {
                // Setting null makes ToXml throw when it reads Type. A content type outside the
                // four codes is written with no marker and no child.
                this.m_IBaseFlowObj = value;
            }
        }


        /**
         * Returns the TableCellPropertyObject
         * @return TableCellPropertyObject
         */
        public TableCellPropertyObj TableCellPropertyObject
        {
            get
            {
                return m_TableCellPropertyObj;
            }
            set
            {
                // ToXml dereferences this without a null check, so it must be non-null before
                // writing.
                this.m_TableCellPropertyObj = value;
            }
        }
        #endregion
    }
}
