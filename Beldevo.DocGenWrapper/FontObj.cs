/*
 * Holds a font description (name, size, four style flags and a color) and converts it to and from
 * an XML element. ToXml writes the name, the size and each set flag as attributes, followed by the
 * color's own element. CreateFontObjFromXML reads that shape back and looks for a child named
 * Color. The constructors build their own ColorObj, so no two fonts made through them share a
 * color instance.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    public class FontObj
    {
        protected string m_strFontName;
        protected float m_fFontSize;
        protected bool m_bBold;
        protected bool m_bItalic;
        protected bool m_bUnderline;
        protected bool m_bStrikethrough;
        /// <summary>
        /// Text color. Each constructor except the copy constructor creates one, but the Color
        /// setter and the XML reader store whatever they are given, null included.
        /// </summary>
        protected ColorObj m_Color;


        #region Constructors

        /// <summary>
        /// Arial at 16 matches the fallbacks CreateFontObjFromXML uses for missing attributes.
        /// </summary>
        public FontObj() :
            this("Arial", 16.0f)
        {
        }


        public FontObj(string strFontName, float fFontSize) :
            this(strFontName, fFontSize, false, false, false, false)
        {
        }


        public FontObj(string strFontName, float fFontSize, bool bBold, bool bItalic, bool bUnderline, bool bStrikethrough)
        {
            this.m_strFontName = strFontName;
            this.m_fFontSize = fFontSize;
            this.m_bBold = bBold;
            this.m_bItalic = bItalic;
            this.m_bUnderline = bUnderline;
            this.m_bStrikethrough = bStrikethrough;

            // Uses ColorObj's parameterless constructor, so the color is whatever that default is.
            this.m_Color = new ColorObj();
        }


        public FontObj(string strFontName, float fFontSize, int red, int green, int blue)
        {
            this.m_strFontName = strFontName;
            this.m_fFontSize = fFontSize;
            this.m_bBold = false;
            this.m_bItalic = false;
            this.m_bUnderline = false;
            this.m_bStrikethrough = false;

            this.m_Color = new ColorObj(red, green, blue);
        }


        /// <summary>
        /// Overload resolution tells this apart from the bool-flag constructor with the same
        /// parameter count: four int arguments select this one and pass all four components to
        /// ColorObj.
        /// </summary>
        public FontObj(string strFontName, float fFontSize,
                       int cyan, int magenta, int yellow, int black)
        {
            this.m_strFontName = strFontName;
            this.m_fFontSize = fFontSize;
            this.m_bBold = false;
            this.m_bItalic = false;
            this.m_bUnderline = false;
            this.m_bStrikethrough = false;

            this.m_Color = new ColorObj(cyan, magenta, yellow, black);
        }


        public FontObj(string strFontName, float fFontSize, bool bBold, bool bItalic,
                       bool bUnderline, bool bStrikethrough,
                       int red, int green, int blue)
        {
            this.m_strFontName = strFontName;
            this.m_fFontSize = fFontSize;
            this.m_bBold = bBold;
            this.m_bItalic = bItalic;
            this.m_bUnderline = bUnderline;
            this.m_bStrikethrough = bStrikethrough;

            this.m_Color = new ColorObj(red, green, blue);
        }


        public FontObj(string strFontName, float fFontSize, bool bBold, bool bItalic,
                       bool bUnderline, bool bStrikethrough,
                       int cyan, int magenta, int yellow, int black)
        {
            this.m_strFontName = strFontName;
            this.m_fFontSize = fFontSize;
            this.m_bBold = bBold;
            this.m_bItalic = bItalic;
            this.m_bUnderline = bUnderline;
            this.m_bStrikethrough = bStrikethrough;

            this.m_Color = new ColorObj(cyan, magenta, yellow, black);
        }

        /// <summary>
        /// Creates a new ColorObj from the source color rather than sharing the instance; a null
        /// color stays null.
        /// </summary>
        public FontObj(FontObj fontObj)
        {
            this.m_strFontName = fontObj.m_strFontName;
            this.m_fFontSize = fontObj.m_fFontSize;
            this.m_bBold = fontObj.m_bBold;
            this.m_bItalic = fontObj.m_bItalic;
            this.m_bUnderline = fontObj.m_bUnderline;
            this.m_bStrikethrough = fontObj.m_bStrikethrough;

            if (fontObj.m_Color != null)
                m_Color = new ColorObj(fontObj.m_Color);
            else
                m_Color = null;
        }

        #endregion

        #region Methods

        //---FontObj convert to XmlNode
        public void ToXml(XmlWriter write, string strElementName)
        {
            write.WriteStartElement(strElementName);

            write.WriteAttributeString("Name", m_strFontName);
            // The size uses the invariant culture, so 10.5 is written as "10.5" under any locale
            // and the reader's invariant float.Parse reads it back.
            write.WriteAttributeString("Size", this.m_fFontSize.ToString(CultureInfo.InvariantCulture));

            // Flags are written only when true, as "1". The reader treats a missing attribute as
            // false, so a round trip keeps every flag.
            if (this.m_bBold)
                write.WriteAttributeString("Bold", "1");

            if (this.m_bItalic)
                write.WriteAttributeString("Italic", "1");

            if (this.m_bUnderline)
                write.WriteAttributeString("Underline", "1");

            if (this.m_bStrikethrough)
                write.WriteAttributeString("Strikethrough", "1");

            // The color element comes after all attributes, since XmlWriter needs attributes
            // before child content. Its element name is chosen inside ColorObj.ToXml.
            if (m_Color != null)
                this.m_Color.ToXml(write);

            write.WriteEndElement();
        }


        public void ToXml(XmlWriter write)
        {
            // "Font" is only the default name; the reader works on whatever node it receives.
            this.ToXml(write, "Font");
        }


        //---XmlNode convert to FontObj
        public static FontObj CreateFontObjFromXML(XmlNode root)
        {
            // The font created here is filled from the parsed values below, and a null node
            // returns null before any parsing.
            string strText = "";
            FontObj font = new FontObj();
            if (root == null)
                return null;

            XmlElement fontElement = (XmlElement) root;
            string strFontFamily = "Arial";
            if (fontElement.HasAttribute("Name"))
                strFontFamily = fontElement.GetAttribute("Name");

            float fontSize = 16.0f;
            if (fontElement.HasAttribute("Size"))
            {
                strText = fontElement.GetAttribute("Size");
                fontSize = float.Parse(strText, CultureInfo.InvariantCulture);
            }

            bool bBold = false;
            if (fontElement.HasAttribute("Bold"))
            {
                strText = fontElement.GetAttribute("Bold");
                // Only exactly 1 enables a flag: "0" or "2" leave it false, while a non-integer
                // value throws FormatException out of this method.
                if (int.Parse(strText) == 1)
                    bBold = true;
            }

            bool bItalic = false;
            if (fontElement.HasAttribute("Italic"))
            {
                strText = fontElement.GetAttribute("Italic");
                if (int.Parse(strText) == 1)
                    bItalic = true;
            }

            bool bUnderline = false;
            if (fontElement.HasAttribute("Underline"))
            {
                strText = fontElement.GetAttribute("Underline");
                if (int.Parse(strText) == 1)
                    bUnderline = true;
            }

            bool bStrikethrough = false;
            if (fontElement.HasAttribute("Strikethrough"))
            {
                strText = fontElement.GetAttribute("Strikethrough");
                if (int.Parse(strText) == 1)
                    bStrikethrough = true;
            }

            // When there is no Color child, SelectSingleNode returns null, and that null is passed
            // straight to ColorObj.CreateColorObjFromXML.
            XmlNode colorElement = root.SelectSingleNode("Color");
            ColorObj colorObj = ColorObj.CreateColorObjFromXML(colorElement);

            font.FontName = strFontFamily;
            font.FontSize = fontSize;
            font.Bold = bBold;
            font.Italic = bItalic;
            font.Underline = bUnderline;
            font.Strikethrough = bStrikethrough;
            // Replaces the color made by the default constructor with the parsed result.
            font.Color = colorObj;

            return font;
        }

        #endregion

        #region Properties

        public string FontName
        {
            get { return m_strFontName; }
            set { m_strFontName = value; }
        }

        public float FontSize
        {
            get { return m_fFontSize; }
            set { m_fFontSize = value; }
        }

        public bool Bold
        {
            get { return m_bBold; }
            set { m_bBold = value; }
        }

        public bool Italic
        {
            get { return m_bItalic; }
            set { m_bItalic = value; }
        }

        public bool Underline
        {
            get { return m_bUnderline; }
            set { m_bUnderline = value; }
        }

        public bool Strikethrough
        {
            get { return m_bStrikethrough; }
            set { m_bStrikethrough = value; }
        }

        public ColorObj Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        #endregion
    }
}
