/*
 * Holds one run of text that shares a single font, together with its optional decorations (line
 * separator, underline, strike-through, skew, background box, text render mode and image fill),
 * and converts it to and from XML. Each decoration is a boolean flag paired with a group of
 * parameters. ToXml writes the flags as attributes of the chunk element and then one child element
 * per enabled group. CreateChunkObjFromXML reads the flags back and parses a group's child element
 * only when its flag attribute equals 1. Numeric parameters are written only when they differ from
 * a fixed baseline value, and the reader substitutes a baseline when an attribute is missing. The
 * copy constructor builds new color, image and font instances but shares the default font
 * reference.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Chunk: a few texts with the same font(Fontweight,Oblique and so on),it is not a
    /// 'Lexical chunk' from NLP
    /// </summary>
    public class ChunkObj:IBaseFlowObj
    {
        /// <summary>
        /// Default 1.0, meaning no stretch; ToXml writes HScale only when the value is not exactly
        /// 1.0.
        /// </summary>
        protected float m_fHScale;//chunk's horizonal stretch,default: 1
        protected float m_fSubSupScript;//point,when sub or sup,baseline moves up or down
        protected float m_fCharSpacing;//the distance between two chars
        protected float m_fWordSpacing;//the distance between two word
        protected bool  m_bLineSeparator;//whether draw a line separator
        protected float m_fLineSeparatorWidth;//the width of line
        /// <summary>
        /// Stored as a float even though it is read and written as a percentage; Default sets 100,
        /// and LineSeparatorToXml writes Percentage only when the value is not 100.
        /// </summary>
        protected float m_nLineSeparatorPercentage;//the percengtage of the chunk's width
        protected float m_fLineSeparatorOffset;//the offset from baseline
        /// <summary>
        /// Default sets 1, but LineSeparatorToXml skips the attribute only for 0 and the reader
        /// falls back to 0. So a default-constructed chunk with the separator on writes
        /// Alignment="1".
        /// </summary>
        protected int   m_nLineSeparatorAlignment;//the alignment of the line,0:left,1:center,2:right
        protected ColorObj  m_LineSeparatorColor;//the color of the line

        protected bool  m_bUnderLine;//whether underline
        protected float m_fUnderLineThick;//the thickness of the underline
        /// <summary>
        /// Default 0.07 (70/1000); kept beside the absolute thickness and written as ThickMul only
        /// when it is not 0.070.
        /// </summary>
        protected float m_fUnderLineThickMul;
        /// <summary>
        /// Default 0; written as YPosition only when non-zero.
        /// </summary>
        protected float m_fUnderLineYPosition;
        /// <summary>
        /// Default -0.1 (-100/1000); omitted from the XML when it equals -0.100.
        /// </summary>
        protected float m_fUnderLineYPositionMul;
        protected ColorObj  m_UnderLineColor;//the color of the underline

        protected bool  m_bStrikeThrough;//whether strike through
        protected float m_fStrikeThroughThick;//the thickness of the strike line
        /// <summary>
        /// Default 0.07, the same baseline as the underline; written as ThickMul only when it
        /// differs.
        /// </summary>
        protected float m_fStrikeThroughThickMul;
        protected float m_fStrikeThroughYPosition;
        /// <summary>
        /// Default 0.25 (250/1000); positive where the underline's counterpart is negative, and
        /// omitted when it equals 0.250.
        /// </summary>
        protected float m_fStrikeThroughYPositionMul;
        protected ColorObj  m_StrikeThroughColor;//the color of the strike line

        protected bool  m_bSkew;//whether skew the text
        protected float m_fSkewAlpha;//the angle along X axis
        protected float m_fSkewBeta;//the angle along Y axis

        /// <summary>
        /// Enables the BackGround child element; while false, the extra margins and color below are
        /// neither written nor read.
        /// </summary>
        protected bool  m_bBackGround;
        /// <summary>
        /// The four extra margins default to 0, and each one is written as its own attribute only
        /// when non-zero.
        /// </summary>
        protected float m_fExtraLeft;
        protected float m_fExtraRight;
        protected float m_fExtraTop;
        protected float m_fExtraBottom;
        /// <summary>
        /// May be null; the BackGround element then gets no Color child.
        /// </summary>
        protected ColorObj  m_BackGroundColor;

        protected bool  m_bTextRenderMode;//whether render mode changed
        protected int   m_nRenderMode;//render mode
        /// <summary>
        /// Default 0; written as StrokeWidth only when non-zero.
        /// </summary>
        protected float m_fRenderStrokeWidth;
        /// <summary>
        /// After CreateChunkObjFromXML reads a TextRenderMode child, this is never null, because a
        /// missing Color is replaced by a new ColorObj.
        /// </summary>
        protected ColorObj m_RenderColor;

        protected bool  m_bTextImage;//whether fill with a image
        /// <summary>
        /// Written only when m_bTextImage is also true; a non-null image with the flag false is
        /// left out of the XML.
        /// </summary>
        protected ImageObj  m_ImageObj;
        /// <summary>
        /// Written as the first child of the chunk element when non-null. The reader fills it from
        /// the Font child through FontObj.CreateFontObjFromXML.
        /// </summary>
        protected FontObj   m_FontObj;
        /// <summary>
        /// ToXml never writes this field; it comes only from a constructor, the property, or the
        /// caller of CreateChunkObjFromXML.
        /// </summary>
        protected FontObj   m_DefaultFontObj;//default fonts of Text
        /// <summary>
        /// Default sets an empty string. ToXml reads Length, so this must not be null when
        /// serializing.
        /// </summary>
        protected string    m_strContents;

        /// <summary>
        /// Produces a chunk with every field at its Default() value: empty contents, no font and
        /// all decorations off.
        /// </summary>
        public ChunkObj()
        {
            Default();
        }
        /// <summary>
        /// Copies every field of chunkObj. Color, image and font members are rebuilt as new
        /// instances from the source's objects, and a null stays null. chunkObj itself must not be
        /// null, or the first field read throws NullReferenceException.
        /// </summary>
        public ChunkObj(ChunkObj chunkObj)
        {
            m_fHScale = chunkObj.m_fHScale;
            m_fSubSupScript = chunkObj.m_fSubSupScript;
            m_fCharSpacing = chunkObj.m_fCharSpacing;
            m_fWordSpacing = chunkObj.m_fWordSpacing;
            m_bLineSeparator = chunkObj.m_bLineSeparator;
            m_fLineSeparatorWidth = chunkObj.m_fLineSeparatorWidth;
            m_nLineSeparatorPercentage = chunkObj.m_nLineSeparatorPercentage;
            m_fLineSeparatorOffset = chunkObj.m_fLineSeparatorOffset;
            m_nLineSeparatorAlignment = chunkObj.m_nLineSeparatorAlignment;
            if (chunkObj.m_LineSeparatorColor != null)
            {
                // A new ColorObj is constructed, so the two chunks hold distinct color instances
                // for the separator; the same applies to the other colors below.
                m_LineSeparatorColor = new ColorObj(chunkObj.m_LineSeparatorColor);
            }
            else
            {
                m_LineSeparatorColor = null;
            }

            m_bUnderLine = chunkObj.m_bUnderLine;
            m_fUnderLineThick = chunkObj.m_fUnderLineThick;
            m_fUnderLineThickMul = chunkObj.m_fUnderLineThickMul;
            m_fUnderLineYPosition = chunkObj.m_fUnderLineYPosition;
            m_fUnderLineYPositionMul = chunkObj.m_fUnderLineYPositionMul;
            if (chunkObj.m_UnderLineColor != null)
            {
                m_UnderLineColor = new ColorObj(chunkObj.m_UnderLineColor);
            }
            else
            {
                m_UnderLineColor = null;
            }

            m_bStrikeThrough = chunkObj.m_bStrikeThrough;
            m_fStrikeThroughThick = chunkObj.m_fStrikeThroughThick;
            m_fStrikeThroughThickMul = chunkObj.m_fStrikeThroughThickMul;
            m_fStrikeThroughYPosition = chunkObj.m_fStrikeThroughYPosition;
            m_fStrikeThroughYPositionMul = chunkObj.m_fStrikeThroughYPositionMul;
            if (chunkObj.m_StrikeThroughColor != null)
            {
                m_StrikeThroughColor = new ColorObj(chunkObj.m_StrikeThroughColor);
            }
            else
            {
                m_StrikeThroughColor = null;
            }

            m_bSkew = chunkObj.m_bSkew;
            m_fSkewAlpha = chunkObj.m_fSkewAlpha;
            m_fSkewBeta = chunkObj.m_fSkewBeta;

            m_bBackGround = chunkObj.m_bBackGround;
            m_fExtraLeft = chunkObj.m_fExtraLeft;
            m_fExtraRight = chunkObj.m_fExtraRight;
            m_fExtraTop = chunkObj.m_fExtraTop;
            m_fExtraBottom = chunkObj.m_fExtraBottom;
            if (chunkObj.m_BackGroundColor != null)
            {
                m_BackGroundColor = new ColorObj(chunkObj.m_BackGroundColor);
            }
            else
            {
                m_BackGroundColor = null;
            }

            m_bTextRenderMode = chunkObj.m_bTextRenderMode;
            m_nRenderMode = chunkObj.m_nRenderMode;
            m_fRenderStrokeWidth = chunkObj.m_fRenderStrokeWidth;
            if (chunkObj.m_RenderColor != null)
            {
                m_RenderColor = new ColorObj(chunkObj.m_RenderColor);
            }
            else
            {
                m_RenderColor = null;
            }
            m_bTextImage = chunkObj.m_bTextImage;
            if (chunkObj.m_ImageObj != null)
            {
                // The image gets its own new instance, like the colors.
                m_ImageObj = new ImageObj(chunkObj.m_ImageObj);
            }
            else
            {
                m_ImageObj = null;
            }
            if (chunkObj.m_FontObj != null)
            {
                m_FontObj = new FontObj(chunkObj.m_FontObj);
            }
            else
            {
                m_FontObj = null;
            }
            // Unlike the other reference members, the default font is assigned directly, so the
            // copy and the source share one FontObj instance. Both branches give the same result
            // as a plain assignment.
            if (chunkObj.m_DefaultFontObj != null)
            {
                m_DefaultFontObj = chunkObj.m_DefaultFontObj;
            }
            else
            {
                m_DefaultFontObj = null;
            }
            // Strings are immutable, so sharing the reference is enough.
            m_strContents = chunkObj.m_strContents;
        }
        /// <summary>
        /// Starts from defaults and then sets only the text and the default font; decorations stay
        /// off until they are set through the properties.
        /// </summary>
        public ChunkObj(string strContents, FontObj defaultFontObj)
        {
            // Must run first, because it resets m_DefaultFontObj and m_strContents, which the next
            // two lines then overwrite.
            Default();
            m_DefaultFontObj = defaultFontObj;
            m_strContents = strContents;
        }
        /// <summary>
        /// Sets the baseline values used by all three ways of creating a chunk. The XML writers and
        /// the reader use mostly the same numbers as thresholds and fallbacks, so a change here
        /// usually has to be mirrored in the ToXml helpers and in CreateChunkObjFromXML.
        /// </summary>
        private void Default()
        {
            m_fHScale = 1.0f;
            m_fSubSupScript = 0.0f;
            m_fCharSpacing = 0.0f;
            m_fWordSpacing = 0.0f;
            m_bLineSeparator = false;
            m_fLineSeparatorWidth = 1;
            // 100 means the separator spans the full chunk width, per the field's comment.
            m_nLineSeparatorPercentage = 100;
            m_fLineSeparatorOffset = 0;
            m_nLineSeparatorAlignment = 1;
            m_LineSeparatorColor = null;

            m_bUnderLine = false;
            m_fUnderLineThick = 0.0f;
            // 70/1000 is 0.07; UnderLineToXml compares against 0.070f to decide whether to write
            // ThickMul.
            m_fUnderLineThickMul = 70.0f/1000;
            m_fUnderLineYPosition = 0.0f;
            // -100/1000 is -0.1; the reader uses the same fallback when YPositionMul is absent.
            m_fUnderLineYPositionMul = -100.0f/1000;
            m_UnderLineColor = null;

            m_bStrikeThrough = false;
            m_fStrikeThroughThick = 0.0f;
            m_fStrikeThroughThickMul = 70.0f/1000;
            m_fStrikeThroughYPosition = 0.0f;
            // 250/1000 is 0.25; StrikeThroughToXml skips YPositionMul at 0.250f.
            m_fStrikeThroughYPositionMul = 250.0f/1000;
            m_StrikeThroughColor = null;

            m_bSkew = false;
            m_fSkewAlpha = 0.0f;
            m_fSkewBeta = 0.0f;

            m_bBackGround = false;
            m_fExtraLeft = 0.0f;
            m_fExtraRight = 0.0f;
            m_fExtraTop = 0.0f;
            m_fExtraBottom = 0.0f;
            m_BackGroundColor = null;

            m_bTextRenderMode = false;
            m_nRenderMode = 0;
            m_fRenderStrokeWidth = 0.0f;
            m_RenderColor = null;

            m_bTextImage = false;
            m_ImageObj = null;

            m_FontObj = null;
            m_DefaultFontObj = null;

            // Empty rather than null, so ToXml's Length check works and matches the reader, which
            // also sets an empty string when no S child exists.
            m_strContents = "";
        }
        #region readwrite
        /// <summary>
        /// to xml
        /// </summary>
        /// <param name="write">xml writer</param>
        public void ToXml(XmlWriter write,string strElementName)
        {
            // Writes one element named strElementName. Every flag attribute comes before any child
            // element, because XmlWriter accepts attributes only while the start tag is still
            // open. Moving a WriteAttributeString below StringContentsToXml would throw
            // InvalidOperationException.
            write.WriteStartElement(strElementName);

            if (m_bLineSeparator)
            {
                // Boolean flags are written as "1" only when true; the reader treats a missing
                // attribute as false.
                write.WriteAttributeString("LineSeparator","1");
            }
            // Exact float comparison: HScale 1.5 gives HScale="1.5", while 1.0 writes nothing and
            // reads back as 1.0 from Default(). The invariant culture keeps "." as the decimal
            // separator, matching the reader's float.Parse.
            if (m_fHScale!=1.0f)
            {
                write.WriteAttributeString("HScale",m_fHScale.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fSubSupScript!=0.0f)
            {
                write.WriteAttributeString("SubSupScript",m_fSubSupScript.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fCharSpacing!=0.0f)
            {
                write.WriteAttributeString("CharSpacing",m_fCharSpacing.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fWordSpacing!=0.0f)
            {
                write.WriteAttributeString("WordSpacing",m_fWordSpacing.ToString(CultureInfo.InvariantCulture));
            }
            if (m_bUnderLine)
            {
                write.WriteAttributeString("UnderLine","1");
            }
            if (m_bStrikeThrough)
            {
                write.WriteAttributeString("StrikeThrough","1");
            }
            if (m_bSkew)
            {
                write.WriteAttributeString("Skew","1");
            }
            if (m_bBackGround)
            {
                write.WriteAttributeString("BackGround","1");
            }
            if (m_bTextRenderMode)
            {
                write.WriteAttributeString("TextRenderMode", "1");
            }
            if (m_bTextImage)
            {
                write.WriteAttributeString("Image", "1");
            }
            // The font child, if any, comes before the S text element and the decoration children.
            if (m_FontObj!=null)
            {
                m_FontObj.ToXml(write);
            }
            // Empty contents produce no S element; reading the chunk back then gives Contents
            // equal to an empty string.
            if (m_strContents.Length>0)
            {
                StringContentsToXml(write);
            }
            // Each enabled group writes its own child element, in the same order as the flag
            // attributes above.
            if (m_bLineSeparator)
            {
                LineSeparatorToXml(write);
            }
            if (m_bUnderLine)
            {
                UnderLineToXml(write);
            }
            if (m_bStrikeThrough)
            {
                StrikeThroughToXml(write);
            }
            if (m_bSkew)
            {
                SkewToXml(write);
            }
            if (m_bBackGround)
            {
                BackGroundToXml(write);
            }
            if (m_bTextRenderMode)
            {
                TextRenderModeToXml(write);
            }
            // Both the flag and the object are needed. With the flag true and no image, the Image
            // attribute is still written but no image child follows, so reading it back leaves
            // ImageObject null with TextImage true.
            if (m_bTextImage && m_ImageObj != null)
            {
                m_ImageObj.ToXml(write);
            }

            write.WriteEndElement();
        }
        public void ToXml(XmlWriter write)
        {
            // Uses the element name Chunk. The reader does not check the element name; it only
            // inspects root's attributes and children.
            ToXml(write, "Chunk");
        }

        private void StringContentsToXml(XmlWriter write)
        {
            // The text goes into a separate S child so it can carry its own xml:space attribute.
            write.WriteStartElement("S");
            // Writes the reserved xml:space="preserve" attribute, which marks leading, trailing
            // and repeated whitespace in the text as significant.
            write.WriteAttributeString("xml", "space", null, "preserve");
            write.WriteString(m_strContents);
            write.WriteEndElement();
        }
        private void LineSeparatorToXml(XmlWriter write)
        {
            // Writes only the parameters that differ from their baselines; with all baselines and
            // no color, this yields an empty LineSeparator element.
            write.WriteStartElement("LineSeparator");

            // Width 1 is the baseline on both sides, the same value the reader falls back to.
            if (m_fLineSeparatorWidth!=1)
            {
                write.WriteAttributeString("LineWidth",m_fLineSeparatorWidth.ToString(CultureInfo.InvariantCulture));
            }
            if (m_nLineSeparatorPercentage!=100)
            {
                // Percentage 100 is omitted; 50 would be written as Percentage="50".
                write.WriteAttributeString("Percentage",m_nLineSeparatorPercentage.ToString());
            }
            if (m_fLineSeparatorOffset!=0.0f)
            {
                write.WriteAttributeString("Offset",m_fLineSeparatorOffset.ToString(CultureInfo.InvariantCulture));
            }
            // Alignment 0 is omitted, and the reader falls back to 0, so only 1 and 2 appear in
            // the XML.
            if (m_nLineSeparatorAlignment!=0)
            {
                write.WriteAttributeString("Alignment",m_nLineSeparatorAlignment.ToString());
            }
            if (m_LineSeparatorColor!=null)
            {
                // The color is nested inside LineSeparator, which is why the reader looks for
                // Color under that node and not under the chunk.
                m_LineSeparatorColor.ToXml(write);
            }

            write.WriteEndElement();
        }
        private void UnderLineToXml(XmlWriter write)
        {
            // For example, Thick 0.5 with every other value at its default gives an UnderLine
            // element with only Thick="0.5", plus a Color child when a color is set.
            write.WriteStartElement("UnderLine");
            if (m_fUnderLineThick!=0.0f)
            {
                write.WriteAttributeString("Thick",m_fUnderLineThick.ToString(CultureInfo.InvariantCulture));
            }
            // The threshold 0.070f corresponds to the 70/1000 baseline that Default and the reader
            // use.
            if (m_fUnderLineThickMul!=0.070f)
            {
                write.WriteAttributeString("ThickMul",m_fUnderLineThickMul.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fUnderLineYPosition!=0)
            {
                write.WriteAttributeString("YPosition",m_fUnderLineYPosition.ToString(CultureInfo.InvariantCulture));
            }
            // The baseline is negative (-0.100f); a value of 0 differs from it and is written as
            // YPositionMul="0".
            if (m_fUnderLineYPositionMul!=-0.100f)
            {
                write.WriteAttributeString("YPositionMul",m_fUnderLineYPositionMul.ToString(CultureInfo.InvariantCulture));
            }
            if (m_UnderLineColor!=null)
            {
                m_UnderLineColor.ToXml(write);
            }
            write.WriteEndElement();
        }
        private void StrikeThroughToXml(XmlWriter write)
        {
            // Same layout as the underline, but the YPositionMul baseline is 0.250 instead of
            // -0.100.
            write.WriteStartElement("StrikeThrough");
            if (m_fStrikeThroughThick!=0.0f)
            {
                write.WriteAttributeString("Thick",m_fStrikeThroughThick.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fStrikeThroughThickMul!=0.07f)
            {
                write.WriteAttributeString("ThickMul",m_fStrikeThroughThickMul.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fStrikeThroughYPosition!=0)
            {
                write.WriteAttributeString("YPosition",m_fStrikeThroughYPosition.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fStrikeThroughYPositionMul!=0.250f)
            {
                write.WriteAttributeString("YPositionMul",m_fStrikeThroughYPositionMul.ToString(CultureInfo.InvariantCulture));
            }
            if (m_StrikeThroughColor!=null)
            {
                m_StrikeThroughColor.ToXml(write);
            }
            write.WriteEndElement();
        }
        private void SkewToXml(XmlWriter write)
        {
            // The angles are written under the short attribute names a and b, which the reader
            // maps back to SkewAlpha and SkewBeta.
            write.WriteStartElement("Skew");
            if (m_fSkewAlpha!=0)
            {
                write.WriteAttributeString("a",m_fSkewAlpha.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fSkewBeta!=0)
            {
                write.WriteAttributeString("b",m_fSkewBeta.ToString(CultureInfo.InvariantCulture));
            }
            write.WriteEndElement();
        }
        private void BackGroundToXml(XmlWriter write)
        {
            // Each margin is written only when non-zero, so a background with only a color is
            // written as a BackGround element holding just the Color child.
            write.WriteStartElement("BackGround");
            if (m_fExtraLeft!=0)
            {
                write.WriteAttributeString("ExtraLeft",m_fExtraLeft.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fExtraRight!=0)
            {
                write.WriteAttributeString("ExtraRight",m_fExtraRight.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fExtraTop!=0)
            {
                write.WriteAttributeString("ExtraTop",m_fExtraTop.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fExtraBottom!=0)
            {
                write.WriteAttributeString("ExtraBottom",m_fExtraBottom.ToString(CultureInfo.InvariantCulture));
            }
            if (m_BackGroundColor!=null)
            {
                m_BackGroundColor.ToXml(write);
            }
            write.WriteEndElement();
        }
        private void TextRenderModeToXml(XmlWriter write)
        {
            // Mode 0 and StrokeWidth 0 are both omitted; the reader uses 0 for each when the
            // attribute is absent.
            write.WriteStartElement("TextRenderMode");
            if (m_nRenderMode != 0)
            {
                write.WriteAttributeString("Mode",m_nRenderMode.ToString());
            }
            if (m_fRenderStrokeWidth != 0)
            {
                write.WriteAttributeString("StrokeWidth",m_fRenderStrokeWidth.ToString(CultureInfo.InvariantCulture));
            }
            if (m_RenderColor != null)
            {
                m_RenderColor.ToXml(write);
            }
            write.WriteEndElement();
        }

        public static ChunkObj CreateChunkObjFromXML(XmlNode root)
        {
            // Same as the two-argument overload with no default font, so DefaultFontObject ends up
            // null.
            return CreateChunkObjFromXML(root, null);
        }
        /// <summary>
        /// create a ChunkObj from xml
        /// </summary>
        /// <param name="root">an xml document object</param>
        /// <returns>a ChunkObj object</returns>
        public static ChunkObj CreateChunkObjFromXML(XmlNode root,FontObj defaultFontObj)
        {
            // Created before the null check; when root is null this instance is discarded and null
            // is returned.
            ChunkObj chunkObj = new ChunkObj();
            string strTemp = "";
            if (root == null)
            {
                return null;
            }
            XmlNode fontNode = root.SelectSingleNode("Font");
            // A missing Font child passes null to FontObj.CreateFontObjFromXML, and whatever that
            // returns becomes FontObject.
            chunkObj.FontObject = FontObj.CreateFontObjFromXML(fontNode);
            chunkObj.DefaultFontObject = defaultFontObj;

            XmlNode contentsNode = root.SelectSingleNode("S");
            string strContents = "";
            if (contentsNode != null)
            {
                // InnerText joins all text under S; an S element with no text gives an empty
                // string.
                strContents = contentsNode.InnerText;
            }
            chunkObj.Contents = strContents;

            // root must be an XmlElement; any other node type makes this cast throw
            // InvalidCastException.
            XmlElement eleTemp = (XmlElement)root;
            if (eleTemp.HasAttribute("HScale"))
            {
                strTemp = eleTemp.GetAttribute("HScale");
                // Parsed with the invariant culture to match ToXml, so "1.5" reads as 1.5 whatever
                // the thread culture is; malformed text throws FormatException.
                chunkObj.HScale = float.Parse(strTemp, CultureInfo.InvariantCulture);
            }
            if (eleTemp.HasAttribute("SubSupScript"))
            {
                strTemp = eleTemp.GetAttribute("SubSupScript");
                chunkObj.SubSupScript = float.Parse(strTemp, CultureInfo.InvariantCulture);
            }
            if (eleTemp.HasAttribute("CharSpacing"))
            {
                strTemp = eleTemp.GetAttribute("CharSpacing");
                chunkObj.CharSpacing = float.Parse(strTemp, CultureInfo.InvariantCulture);
            }
            if (eleTemp.HasAttribute("WordSpacing"))
            {
                strTemp = eleTemp.GetAttribute("WordSpacing");
                chunkObj.WordSpacing = float.Parse(strTemp, CultureInfo.InvariantCulture);
            }
            if (eleTemp.HasAttribute("LineSeparator"))
            {
                strTemp = eleTemp.GetAttribute("LineSeparator");
                // Only the integer 1 turns the flag on. "0" or "2" sets it to false, and
                // non-integer text throws FormatException. The other flags below follow the same
                // rule.
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.LineSeparator = true;
                    // With the flag on but no LineSeparator child, the separator stays enabled
                    // with the Default() values: width 1, percentage 100, offset 0 and alignment
                    // 1.
                    XmlNode lineSeparatorNode = root.SelectSingleNode("LineSeparator");
                    if (lineSeparatorNode != null)
                    {
                        XmlElement lineSeparatorEle = (XmlElement)lineSeparatorNode;
                        float fLineSeparatorWidth = 1.0f;
                        if (lineSeparatorEle.HasAttribute("LineWidth"))
                        {
                            strTemp = lineSeparatorEle.GetAttribute("LineWidth");
                            fLineSeparatorWidth = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fLineSeparatorPercentage = 100;
                        if (lineSeparatorEle.HasAttribute("Percentage"))
                        {
                            strTemp = lineSeparatorEle.GetAttribute("Percentage");
                            fLineSeparatorPercentage = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fLineSeparatorOffset = 0;
                        if (lineSeparatorEle.HasAttribute("Offset"))
                        {
                            strTemp = lineSeparatorEle.GetAttribute("Offset");
                            fLineSeparatorOffset = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        // A missing Alignment gives 0 here, not the constructor's 1, in line with
                        // ToXml, which omits only 0.
                        int nLineSeparatorAlignment = 0;
                        if (lineSeparatorEle.HasAttribute("Alignment"))
                        {
                            strTemp = lineSeparatorEle.GetAttribute("Alignment");
                            nLineSeparatorAlignment = int.Parse(strTemp);
                        }
                        XmlNode lineSeparatorColorNode = lineSeparatorNode.SelectSingleNode("Color");
                        // A missing Color child passes null, and the result is stored as is;
                        // unlike the render-mode color, no replacement instance is created.
                        ColorObj lineSeparatorColor = ColorObj.CreateColorObjFromXML(lineSeparatorColorNode);

                        // The parsed values are applied together, only after the child element has
                        // been found.
                        chunkObj.LineSeparatorWidth = fLineSeparatorWidth;
                        chunkObj.LineSeparatorPercentage = fLineSeparatorPercentage;
                        chunkObj.LineSeparatorOffset = fLineSeparatorOffset;
                        chunkObj.LineSeparatorAlignment = nLineSeparatorAlignment;
                        chunkObj.LineSeparatorColor = lineSeparatorColor;
                    }
                }
                else
                {
                    chunkObj.LineSeparator = false;
                }
            }
            if (eleTemp.HasAttribute("UnderLine"))
            {
                strTemp = eleTemp.GetAttribute("UnderLine");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.UnderLine = true;
                    XmlNode underLineNode = root.SelectSingleNode("UnderLine");
                    if (underLineNode != null)
                    {
                        XmlElement underLineEle = (XmlElement)underLineNode;
                        float fUnderLineThick = 0.0f;
                        if (underLineEle.HasAttribute("Thick"))
                        {
                            strTemp = underLineEle.GetAttribute("Thick");
                            fUnderLineThick = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        // These fallbacks repeat Default(): 0 for Thick, 0.07 for ThickMul, 0 for
                        // YPosition and -0.1 for YPositionMul.
                        float fUnderLineThickMul = 70.0f/1000;
                        if (underLineEle.HasAttribute("ThickMul"))
                        {
                            strTemp = underLineEle.GetAttribute("ThickMul");
                            fUnderLineThickMul = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fUnderLineYPosition = 0.0f;
                        if (underLineEle.HasAttribute("YPosition"))
                        {
                            strTemp = underLineEle.GetAttribute("YPosition");
                            fUnderLineYPosition = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fUnderLineYPositionMul = -100.0f/1000;
                        if (underLineEle.HasAttribute("YPositionMul"))
                        {
                            strTemp = underLineEle.GetAttribute("YPositionMul");
                            fUnderLineYPositionMul = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        XmlNode underLineColorNode = underLineNode.SelectSingleNode("Color");
                        ColorObj underLineColor = ColorObj.CreateColorObjFromXML(underLineColorNode);

                        chunkObj.UnderLineThick = fUnderLineThick;
                        chunkObj.UnderLineThickMul = fUnderLineThickMul;
                        chunkObj.UnderLineYPosition = fUnderLineYPosition;
                        chunkObj.UnderLineYPositionMul = fUnderLineYPositionMul;
                        chunkObj.UnderLineColor = underLineColor;
                    }
                }
                else
                {
                    chunkObj.UnderLine = false;
                }
            }
            if (eleTemp.HasAttribute("StrikeThrough"))
            {
                strTemp = eleTemp.GetAttribute("StrikeThrough");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.StrikeThrough = true;
                    // Same flag-then-child pattern as the underline, with 0.25 as the YPositionMul
                    // fallback.
                    XmlNode strikeThroughNode = root.SelectSingleNode("StrikeThrough");
                    if (strikeThroughNode != null)
                    {
                        XmlElement strikeThroughEle = (XmlElement)strikeThroughNode;
                        float fStrikeThroughThick = 0.0f;
                        if (strikeThroughEle.HasAttribute("Thick"))
                        {
                            strTemp = strikeThroughEle.GetAttribute("Thick");
                            fStrikeThroughThick = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fStrikeThroughThickMul = 70.0f/1000;
                        if (strikeThroughEle.HasAttribute("ThickMul"))
                        {
                            strTemp = strikeThroughEle.GetAttribute("ThickMul");
                            fStrikeThroughThickMul = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fStrikeThroughYPosition = 0.0f;
                        if (strikeThroughEle.HasAttribute("YPosition"))
                        {
                            strTemp = strikeThroughEle.GetAttribute("YPosition");
                            fStrikeThroughYPosition = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fStrikeThroughYPositionMul = 250.0f/1000;
                        if (strikeThroughEle.HasAttribute("YPositionMul"))
                        {
                            strTemp = strikeThroughEle.GetAttribute("YPositionMul");
                            fStrikeThroughYPositionMul = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        XmlNode strikeThroughColorNode = strikeThroughNode.SelectSingleNode("Color");
                        ColorObj strikeThroughColor = ColorObj.CreateColorObjFromXML(strikeThroughColorNode);

                        chunkObj.StrikeThroughThick = fStrikeThroughThick;
                        chunkObj.StrikeThroughThickMul = fStrikeThroughThickMul;
                        chunkObj.StrikeThroughYPosition = fStrikeThroughYPosition;
                        chunkObj.StrikeThroughYPositionMul = fStrikeThroughYPositionMul;
                        chunkObj.StrikeThroughColor = strikeThroughColor;
                    }
                }
                else
                {
                    chunkObj.StrikeThrough = false;
                }
            }
            if (eleTemp.HasAttribute("Skew"))
            {
                strTemp = eleTemp.GetAttribute("Skew");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.Skew = true;
                    // Only the a and b attributes are read; the Skew element has no color child.
                    XmlNode skewNode = root.SelectSingleNode("Skew");
                    if (skewNode != null)
                    {
                        XmlElement skewEle = (XmlElement)skewNode;
                        float fSkewAlpha = 0.0f;
                        if (skewEle.HasAttribute("a"))
                        {
                            strTemp = skewEle.GetAttribute("a");
                            fSkewAlpha = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fSkewBeta = 0.0f;
                        if (skewEle.HasAttribute("b"))
                        {
                            strTemp = skewEle.GetAttribute("b");
                            fSkewBeta = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }

                        chunkObj.SkewAlpha = fSkewAlpha;
                        chunkObj.SkewBeta = fSkewBeta;
                    }
                }
                else
                {
                    chunkObj.Skew = false;
                }
            }
            if (eleTemp.HasAttribute("BackGround"))
            {
                strTemp = eleTemp.GetAttribute("BackGround");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.BackGround = true;
                    // A BackGround child with no attributes leaves all four margins at 0.
                    XmlNode backGroundNode = root.SelectSingleNode("BackGround");
                    if (backGroundNode != null)
                    {
                        XmlElement backGroundEle = (XmlElement)backGroundNode;
                        float fExtraLeft = 0.0f;
                        if (backGroundEle.HasAttribute("ExtraLeft"))
                        {
                            strTemp = backGroundEle.GetAttribute("ExtraLeft");
                            fExtraLeft = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fExtraRight = 0.0f;
                        if (backGroundEle.HasAttribute("ExtraRight"))
                        {
                            strTemp = backGroundEle.GetAttribute("ExtraRight");
                            fExtraRight = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fExtraTop = 0.0f;
                        if (backGroundEle.HasAttribute("ExtraTop"))
                        {
                            strTemp = backGroundEle.GetAttribute("ExtraTop");
                            fExtraTop = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        float fExtraBottom = 0.0f;
                        if (backGroundEle.HasAttribute("ExtraBottom"))
                        {
                            strTemp = backGroundEle.GetAttribute("ExtraBottom");
                            fExtraBottom = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        XmlNode backGroundColorNode = backGroundNode.SelectSingleNode("Color");
                        ColorObj backGroundColor = ColorObj.CreateColorObjFromXML(backGroundColorNode);

                        chunkObj.ExtraLeft = fExtraLeft;
                        chunkObj.ExtraRight = fExtraRight;
                        chunkObj.ExtraTop = fExtraTop;
                        chunkObj.ExtraBottom = fExtraBottom;
                        chunkObj.BackGroundColor = backGroundColor;
                    }
                }
                else
                {
                    chunkObj.BackGround = false;
                }
            }

            if (eleTemp.HasAttribute("TextRenderMode"))
            {
                strTemp = eleTemp.GetAttribute("TextRenderMode");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.TextRenderMode = true;
                    // Mode and StrokeWidth each fall back to 0 when absent.
                    XmlNode renderNode = root.SelectSingleNode("TextRenderMode");
                    if (renderNode != null)
                    {
                        XmlElement renderEle = (XmlElement)renderNode;
                        float fRenderStrokeWidth = 0;
                        if (renderEle.HasAttribute("StrokeWidth"))
                        {
                            strTemp = renderEle.GetAttribute("StrokeWidth");
                            fRenderStrokeWidth = float.Parse(strTemp, CultureInfo.InvariantCulture);
                        }
                        int nRenderMode = 0;
                        if (renderEle.HasAttribute("Mode"))
                        {
                            strTemp = renderEle.GetAttribute("Mode");
                            nRenderMode = int.Parse(strTemp);
                        }
                        XmlNode  renderColorNode = renderNode.SelectSingleNode("Color");
                        ColorObj renderColor = ColorObj.CreateColorObjFromXML(renderColorNode);
                        // Unlike the other groups, a missing Color is replaced by a new ColorObj,
                        // so RenderColor is non-null whenever the TextRenderMode child exists.
                        if (renderColor == null)
                        {
                            renderColor = new ColorObj();
                        }

                        chunkObj.RenderStrokeWidth = fRenderStrokeWidth;
                        chunkObj.RenderMode = nRenderMode;
                        chunkObj.RenderColor = renderColor;
                    }
                }
                else
                {
                    chunkObj.TextRenderMode = false;
                }
            }            

            if (eleTemp.HasAttribute("Image"))
            {
                strTemp = eleTemp.GetAttribute("Image");
                if (int.Parse(strTemp) == 1)
                {
                    chunkObj.TextImage = true;
                    // The Image child is read only when the flag is 1; an Image child without the
                    // flag attribute is ignored.
                    XmlNode imageNode = root.SelectSingleNode("Image");
                    if (imageNode != null)
                    {
                        // The whole Image node goes to ImageObj.CreateImageObjFromXML, and its
                        // result is stored without a null check.
                        ImageObj imageObj = ImageObj.CreateImageObjFromXML(imageNode);
                        chunkObj.ImageObject = imageObj;
                    }
                }
                else
                {
                    chunkObj.TextImage = false;
                }
            }

            // Flags absent from root keep their Default() value of false, and their parameter
            // groups keep the baselines.
            return chunkObj;
        }
        #endregion
        #region properties
        public float HScale
        {
            get { return m_fHScale; }
            // No validation; any value, including 0 or a negative number, is stored and
            // serialized.
            set { m_fHScale = value; }
        }
        public float SubSupScript
        {
            get { return m_fSubSupScript; }
            set { m_fSubSupScript = value; }
        }
        public float CharSpacing
        {
            get { return m_fCharSpacing; }
            set { m_fCharSpacing = value; }
        }
        public float WordSpacing
        {
            get { return m_fWordSpacing; }
            set { m_fWordSpacing = value; }
        }

        public bool LineSeparator
        {
            get { return m_bLineSeparator; }
            set { m_bLineSeparator = value; }
        }
        public float LineSeparatorWidth
        {
            get { return m_fLineSeparatorWidth; }
            set { m_fLineSeparatorWidth = value; }
        }
        public float LineSeparatorPercentage
        {
            // Backed by m_nLineSeparatorPercentage; there is no range check, so a value above 100
            // is stored as given.
            get { return m_nLineSeparatorPercentage; }
            set { m_nLineSeparatorPercentage = value; }
        }
        public float LineSeparatorOffset
        {
            get { return m_fLineSeparatorOffset; }
            set { m_fLineSeparatorOffset = value; }
        }
        public int LineSeparatorAlignment
        {
            get { return m_nLineSeparatorAlignment; }
            // Expected values per the field comment are 0, 1 and 2; the setter does not enforce
            // them.
            set { m_nLineSeparatorAlignment = value; }
        }
        public ColorObj LineSeparatorColor
        {
            get { return m_LineSeparatorColor; }
            // Accepts null, which drops the Color child from LineSeparator on output.
            set { m_LineSeparatorColor = value; }
        }

        public bool UnderLine
        {
            get { return m_bUnderLine; }
            // Setting the flag alone is enough for ToXml to write an UnderLine element, using
            // whatever parameters are currently stored.
            set { m_bUnderLine = value; }
        }
        public float UnderLineThick
        {
            get { return m_fUnderLineThick; }
            set { m_fUnderLineThick = value; }
        }
        public float UnderLineThickMul
        {
            get { return m_fUnderLineThickMul; }
            set { m_fUnderLineThickMul = value; }
        }
        public float UnderLineYPosition
        {
            get { return m_fUnderLineYPosition; }
            set { m_fUnderLineYPosition = value; }
        }
        public float UnderLineYPositionMul
        {
            get { return m_fUnderLineYPositionMul; }
            set { m_fUnderLineYPositionMul = value; }
        }
        public ColorObj UnderLineColor
        {
            get { return m_UnderLineColor; }
            set { m_UnderLineColor = value; }
        }

        public bool StrikeThrough
        {
            get { return m_bStrikeThrough; }
            set { m_bStrikeThrough = value; }
        }
        public float StrikeThroughThick
        {
            get { return m_fStrikeThroughThick; }
            set { m_fStrikeThroughThick = value; }
        }
        public float StrikeThroughThickMul
        {
            get { return m_fStrikeThroughThickMul; }
            set { m_fStrikeThroughThickMul = value; }
        }
        public float StrikeThroughYPosition
        {
            get { return m_fStrikeThroughYPosition; }
            set { m_fStrikeThroughYPosition = value; }
        }
        public float StrikeThroughYPositionMul
        {
            get { return m_fStrikeThroughYPositionMul; }
            set { m_fStrikeThroughYPositionMul = value; }
        }
        public ColorObj StrikeThroughColor
        {
            get { return m_StrikeThroughColor; }
            set { m_StrikeThroughColor = value; }
        }

        public bool Skew
        {
            get { return m_bSkew; }
            set { m_bSkew = value; }
        }
        public float SkewAlpha
        {
            get { return m_fSkewAlpha; }
            set { m_fSkewAlpha = value; }
        }
        public float SkewBeta
        {
            get { return m_fSkewBeta; }
            set { m_fSkewBeta = value; }
        }
        public bool BackGround
        {
            get { return m_bBackGround; }
            set { m_bBackGround = value; }
        }

        public float ExtraLeft
        {
            get { return m_fExtraLeft; }
            set { m_fExtraLeft = value; }
        }
        public float ExtraRight
        {
            get { return m_fExtraRight; }
            set { m_fExtraRight = value; }
        }
        public float ExtraTop
        {
            get { return m_fExtraTop; }
            set { m_fExtraTop = value; }
        }
        public float ExtraBottom
        {
            get { return m_fExtraBottom; }
            set { m_fExtraBottom = value; }
        }
        public ColorObj BackGroundColor
        {
            get { return m_BackGroundColor; }
            set { m_BackGroundColor = value; }
        }

        // for TextRenderMode
        public bool TextRenderMode
        {
            get { return m_bTextRenderMode; }
            set { m_bTextRenderMode = value; }
        }
        public int RenderMode
        {
            get { return m_nRenderMode; }
            set { m_nRenderMode = value; }
        }

        public float RenderStrokeWidth
        {
            get { return m_fRenderStrokeWidth; }
            set { m_fRenderStrokeWidth = value; }
        }
        public ColorObj RenderColor
        {
            // May be set to null directly, even though the reader never leaves it null after
            // reading a TextRenderMode child.
            get { return m_RenderColor; }
            set { m_RenderColor = value; }
        }

        public bool TextImage
        {
            get { return m_bTextImage; }
            // Must be paired with a non-null ImageObject for an image child to be written.
            set { m_bTextImage = value; }
        }
        public ImageObj ImageObject
        {
            get { return m_ImageObj; }
            set { m_ImageObj = value; }
        }
        public FontObj FontObject
        {
            get { return m_FontObj; }
            // Replaces the reference without copying; ToXml writes this font but never
            // DefaultFontObject.
            set { m_FontObj = value; }
        }
        public FontObj DefaultFontObject
        {
            get { return m_DefaultFontObj; }
            set { m_DefaultFontObj = value; }
        }
        public string Contents
        {
            get { return m_strContents; }
            // Must not be null when ToXml runs, because ToXml reads Length.
            set { m_strContents = value; }
        }
        public int Type
        {
            // Fixed type code from BaseFlowType; there is no setter.
            get { return BaseFlowType.FLOW_TYPE_CHUNK; }
        }
        #endregion

    }
}
