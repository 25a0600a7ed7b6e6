/*
 * Models a border as a width, an integer type and optional stroke and fill colors, each color
 * guarded by an on/off flag, and converts it to and from XML. ToXml writes the width, the type and
 * the flags as attributes of one element, with the colors as child elements.
 * CreateBorderObjFromXML reads that same shape back and fetches a color child only when its flag
 * attribute is nonzero. Equals compares every field and treats two null colors as equal.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    public class BorderObj
    {
        /// <summary>
        /// Border width. The default constructor sets 0.5, and the XML reader also falls back to
        /// 0.5 when the Width attribute is missing.
        /// </summary>
        protected float m_fWidth; //0.5
        /// <summary>
        /// Integer border type, written and read as a plain number. The default constructor uses
        /// 15, while the XML reader falls back to 0 when Type is absent.
        /// </summary>
        protected int m_nType; //underline,overline,overunderline
        /// <summary>
        /// Decides whether the stroke color is written to XML; a stroke ColorObj can exist while
        /// this flag is false.
        /// </summary>
        protected bool m_bStrokeColor;
        protected ColorObj m_StrokeColor;
        protected bool m_bFillColor;
        protected ColorObj m_FillColor;

        #region Constructors

        /// <summary>
        /// Chains down to width 0.5 and type 15, with stroke on and color components 0,0,0, and
        /// fill off with 0,0,0.
        /// </summary>
        public BorderObj() : this(0.5f, 15)
        {
        }

        public BorderObj(float fWidth, int nType)
            : this(fWidth, nType, true, 0, 0, 0)
        {
        }

        public BorderObj(float fWidth, int nType,
                         bool bStroke, int nRedS, int nGreenS, int nBlueS)
            : this(fWidth, nType, bStroke,
                   nRedS, nGreenS, nBlueS,
                   false, 0, 0, 0)
        {
        }

        /// <summary>
        /// Both colors are created here even when their flags are false, so only the copy
        /// constructor, the XML reader or the setters can leave a color null.
        /// </summary>
        public BorderObj(float fWidth, int nType,
                         bool bStroke, int nRedS, int nGreenS, int nBlueS,
                         bool bFill, int nRedF, int nGreenF, int nBlueF)
        {
            this.m_fWidth = fWidth;
            this.m_nType = nType;

            this.m_bStrokeColor = bStroke;
            this.m_StrokeColor = new ColorObj(nRedS, nGreenS, nBlueS);

            this.m_bFillColor = bFill;
            this.m_FillColor = new ColorObj(nRedF, nGreenF, nBlueF);
        }


        /// <summary>
        /// Builds new ColorObj instances from the source colors instead of sharing them, so
        /// replacing or changing one border's color object does not reach the copy. Null colors
        /// stay null.
        /// </summary>
        public BorderObj(BorderObj borderObj)
        {
            m_fWidth = borderObj.m_fWidth;
            m_nType = borderObj.m_nType;

            m_bStrokeColor = borderObj.m_bStrokeColor;
            if (borderObj.m_StrokeColor != null)
                m_StrokeColor = new ColorObj(borderObj.m_StrokeColor);
            else
                m_StrokeColor = null;

            m_bFillColor = borderObj.m_bFillColor;
            if (borderObj.m_FillColor != null)
                m_FillColor = new ColorObj(borderObj.m_FillColor);
            else
                m_FillColor = null;
        }

        #endregion

        #region Methods

        public void ToXml(XmlWriter write, string strElementName)
        {
            write.WriteStartElement(strElementName);

            //no <Name></Name>, its attribute
            write.WriteAttributeString("Width", this.m_fWidth.ToString(CultureInfo.InvariantCulture));
            // Width above uses the invariant culture, so 0.5 is written as "0.5" under any locale
            // and the invariant float.Parse in the reader reads it back.
            write.WriteAttributeString("Type", this.m_nType.ToString());

            // The FillColor flag attribute is written here, before the StrokeColor child element,
            // because XmlWriter accepts attributes only before child content.
            // Convert.ToInt16(true) gives 1, and a flag is written only when true, so the
            // attribute is either "1" or absent.
            if (m_bFillColor && m_FillColor != null)
                write.WriteAttributeString("FillColor", Convert.ToInt16(this.m_bFillColor).ToString());
            if (m_bStrokeColor && m_StrokeColor != null)
            {
                write.WriteAttributeString("StrokeColor", Convert.ToInt16(this.m_bStrokeColor).ToString());
                this.m_StrokeColor.ToXml(write, "StrokeColor");
            }

            if (m_bFillColor && m_FillColor != null)
            {
                this.m_FillColor.ToXml(write, "FillColor");
            }

            write.WriteEndElement();
        }


        /// <summary>
        /// Uses "Border" as the element name; the reader accepts any element name, because it only
        /// reads the node it is handed.
        /// </summary>
        public void ToXml(XmlWriter write)
        {
            this.ToXml(write, "Border");
        }

        public static BorderObj CreateBorderObjFromXML(XmlNode root)
        {
            // This instance is replaced by the one built from the parsed values further down, so a
            // null node returns null before any parsing.
            BorderObj borderObj = new BorderObj();

            string strText = "";
            if (root == null)
                return null;

            XmlElement bordetElement = (XmlElement) root;
            float width = 0.5f;
            if (bordetElement.HasAttribute("Width"))
            {
                strText = bordetElement.GetAttribute("Width");
                // A malformed number makes float.Parse throw FormatException out of this method.
                width = float.Parse(strText, CultureInfo.InvariantCulture);
            }

            int type = 0;
            if (bordetElement.HasAttribute("Type"))
            {
                strText = bordetElement.GetAttribute("Type");
                type = int.Parse(strText);
            }


            bool bStroke = false;
            ColorObj strokeColor = null;
            if (bordetElement.HasAttribute("StrokeColor"))
            {
                strText = bordetElement.GetAttribute("StrokeColor");
                // Any nonzero integer turns the stroke on, so "2" counts as true. If there is no
                // StrokeColor child, SelectSingleNode yields null and that null goes to
                // ColorObj.CreateColorObjFromXML.
                bStroke = int.Parse(strText) == 0 ? false : true;

                if (bStroke)
                {
                    XmlNode strokeColorElement = root.SelectSingleNode("StrokeColor");
                    strokeColor = ColorObj.CreateColorObjFromXML(strokeColorElement);
                }
            }


            bool bFill = false;
            ColorObj fillColor = null;
            if (bordetElement.HasAttribute("FillColor"))
            {
                strText = bordetElement.GetAttribute("FillColor");
                bFill = int.Parse(strText) == 0 ? false : true;
                if (bFill)
                {
                    XmlNode fillColorElement = root.SelectSingleNode("FillColor");
                    fillColor = ColorObj.CreateColorObjFromXML(fillColorElement);
                }
            }

            // The two-argument constructor turns stroke on with a 0,0,0 color, but the assignments
            // below overwrite both flags and both colors. A node without a StrokeColor attribute
            // therefore yields stroke off and a null stroke color, and the same holds for fill.
            borderObj = new BorderObj(width, type);
            borderObj.IsBorderStroke = bStroke;
            borderObj.StrokeColor = strokeColor;

            borderObj.IsBorderFill = bFill;
            borderObj.FillColor = fillColor;

            return borderObj;
        }


        #endregion

        #region Compare

        /// <summary>
        /// Overloads rather than overrides object.Equals, so comparisons made through an
        /// object-typed reference still use reference equality. Widths are compared exactly, so
        /// 0.5f and 0.50001f differ.
        /// </summary>
        public virtual bool Equals(BorderObj obj)
        {
            bool b = true;
            if (obj == null)
                return false;
            if (this == obj)
                return true;

            if (this.m_fWidth != obj.m_fWidth)
                return false;
            if (this.m_nType != obj.m_nType)
                return false;

            if (!this.m_bStrokeColor.Equals(obj.m_bStrokeColor))
                return false;
            // When both colors exist they are compared by value. Otherwise the reference check
            // below passes only when both are null.
            if (this.m_StrokeColor != null && obj.m_StrokeColor != null)
            {
                if (!this.m_StrokeColor.Equals(obj.m_StrokeColor))
                    return false;
            }
            else
            {
                if (this.m_StrokeColor != obj.m_StrokeColor)
                    return false;
            }

            if (!this.m_bFillColor.Equals(obj.m_bFillColor))
                return false;
            if (this.m_FillColor != null && obj.m_FillColor != null)
            {
                if (!this.m_FillColor.Equals(obj.m_FillColor))
                    return false;
            }
            else
            {
                if (this.m_FillColor != obj.m_FillColor)
                    return false;
            }

            return b;
        }

        #endregion

        #region Properties

        public float BorderWidth
        {
            get { return this.m_fWidth; }
            set { this.m_fWidth = value; }
        }

        public int BorderType
        {
            get { return this.m_nType; }
            set { this.m_nType = value; }
        }

        public bool IsBorderStroke
        {
            get { return this.m_bStrokeColor; }
            set { this.m_bStrokeColor = value; }
        }

        public ColorObj StrokeColor
        {
            get { return this.m_StrokeColor; }
            set { this.m_StrokeColor = value; }
        }


        public bool IsBorderFill
        {
            get { return this.m_bFillColor; }
            set { this.m_bFillColor = value; }
        }

        public ColorObj FillColor
        {
            get { return this.m_FillColor; }
            set { this.m_FillColor = value; }
        }

        #endregion
    }
}
