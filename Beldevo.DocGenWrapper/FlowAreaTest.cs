/*
 * Builds markup strings for text chunks, phrases, paragraphs, cells, tables, borders, lists and
 * images, passes them to a FlowAreaContainer, and writes the laid-out results into PDF files with
 * iTextSharp. The string builders nest. Chunk and phrase builders embed font and color markup,
 * cell builders embed phrase, paragraph, image or table markup, and table builders embed a default
 * cell property element followed by the cell strings. The Create...Test methods each assemble one
 * kind of content and hand it to the container, returning the container's integer result where it
 * gives one. TestFlowArea runs those tests in a fixed order, opening a new flow area before each
 * and flushing again while the result is 2, then draws every collected template on its own page.
 * TestPage takes a second route: it writes a page description with XmlWriter, parses it back, and
 * dispatches each flow area child by element name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;



using System.Xml;


namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Static-only harness with no fields, so every method works only from its arguments and the
    /// strings it builds. Both public entry points call CreateNewFlowArea on a container before any
    /// content is added to it.
    /// </summary>
    public class FlowAreaTest
    {



        /// <summary>
        /// Returns a self-closing Color element with Type 0, the three channel values joined by
        /// single spaces in RGB, and a fixed CMYK value. For (200, 10, 125) the attribute reads
        /// RGB="200 10 125". The integers are written exactly as given and are not clamped, so a
        /// value outside 0 to 255 passes through unchanged.
        /// </summary>
        private static string CreateColorXML(int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Color");
            resultBuiler.Append(" Type=\"0\"");
            string strRGB = string.Format("{0} {1} {2}", red, green, blue);
            resultBuiler.Append(" RGB=\"").Append(strRGB).Append("\"");
            // CMYK is the same constant for every color this builder makes, so only the RGB
            // attribute varies with the arguments.
            resultBuiler.Append(" CMYK=\"100 0 0 0\"/>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Short form of the Font element: it carries only the name and size, with no style flags
        /// and no nested Color child, so it is opened and immediately closed with an empty body.
        /// The decorated chunk builders use this form. CreateChunkXML and the phrase builders use
        /// the nine-argument overload instead.
        /// </summary>
        private static string CreateFontXML(string strFontName, float fFontSize )
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Font");
            resultBuiler.Append(" Name=\"").Append(strFontName).Append("\"");
            // float.ToString follows the current culture. Under a culture that uses a comma
            // decimal separator, a size of 12.5 is written as "12,5". Whole sizes such as 16 are
            // written the same way under any culture.
            resultBuiler.Append(" Size=\"").Append(fFontSize.ToString()).Append("\"");
            resultBuiler.Append(">");
            resultBuiler.Append("</Font>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Full Font element. Each style flag becomes "1" or "0", and a Color child from
        /// CreateColorXML sits between the opening and closing tags. The call ("x", 16, false,
        /// false, true, false, 0, 255, 0) produces Underline="1", the other three flags "0", and
        /// RGB "0 255 0".
        /// </summary>
        private static string CreateFontXML(string strFontName, float fFontSize, bool bBold, bool bItalic, bool bUnderline, bool bStrikeThrough, int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Font");
            resultBuiler.Append(" Name=\"").Append(strFontName).Append("\"");
            resultBuiler.Append(" Size=\"").Append(fFontSize.ToString()).Append("\"");
            resultBuiler.Append(" Bold=\"").Append(bBold ? "1" : "0").Append("\"");
            resultBuiler.Append(" Italic=\"").Append(bItalic ? "1" : "0").Append("\"");
            resultBuiler.Append(" Underline=\"").Append(bUnderline ? "1" : "0").Append("\"");
            resultBuiler.Append(" Strikethrough=\"").Append(bStrikeThrough ? "1" : "0").Append("\"");
            resultBuiler.Append(">");
            // The color is a child element rather than an attribute, which is why the opening tag
            // is closed with '>' before this append.
            resultBuiler.Append(CreateColorXML(red, green, blue));
            resultBuiler.Append("</Font>");
            string result = resultBuiler.ToString();
            return result;
        }


        /// <summary>
        /// Self-closing Image element holding the file name and four numbers formatted from one
        /// template. The name is appended verbatim, so any backslashes appear exactly as passed. It
        /// is used on its own for image cells and wrapped by CreateImageChunkXML for inline images.
        /// </summary>
        private static string CreateImageXml(string strImageFile,
        float scaleFitWidth, float scaleFitHeight, float spaceBefore, float spaceAfter)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Image");
            resultBuiler.Append(" FileName=\"").Append(strImageFile).Append("\"");
            string strValue = " ScaleFitWidth=\"{0}\" ScaleFitHeight=\"{1}\" SpaceBefore=\"{2}\" SpaceAfter=\"{3}\"";
            string strImageInfoXML;
            strImageInfoXML = string.Format(strValue, scaleFitWidth, scaleFitHeight, spaceBefore, spaceAfter);
            resultBuiler.Append(strImageInfoXML).Append("/>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Plain chunk shortcut. It forwards to the full overload with every style flag false and
        /// color 0, 0, 0, so the text gets an unstyled black font of the given name and size.
        /// </summary>
        private static string CreateChunkXML(string strFontName, float fFontSize, string strContents)
        {
            return CreateChunkXML(strFontName, fFontSize, strContents, false, false, false, false, 0, 0, 0);

        }

        /// <summary>
        /// Chunk with a full Font element (flags and color) followed by the text in an S element.
        /// Every chunk builder in this class writes the font before the text. strContents is
        /// appended as is, so a trailing "\n" stays inside the S element. The xml:space="preserve"
        /// attribute marks that whitespace as significant when the markup is parsed.
        /// </summary>
        private static string CreateChunkXML(string strFontName, float fFontSize, string strContents,
            bool bFontBold, bool bFontItalic, bool bFontUnderline, bool bFontStrikeThrough,
            int fontRed, int fontGreen, int fontBlue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk>");
            string strFont = CreateFontXML(strFontName, fFontSize, bFontBold, bFontItalic, bFontUnderline,
                bFontStrikeThrough, fontRed, fontGreen, fontBlue);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Chunk marked BackGround="1" on its opening tag. Its body is a plain font, the text, then
        /// a BackGround element carrying four extra-space values and a nested color. With extras
        /// (0, 0, 0, 0) and color (200, 10, 125), ExtraLeft through ExtraTop are all "0" and the
        /// RGB reads "200 10 125". The flag attribute and the BackGround child are always written
        /// together.
        /// </summary>
        private static string CreateBackGroundChunkXML(string strFontName, float fFontSize, string strContents,
            float extraLeft, float extraBottom, float extraRight, float extraTop,
            int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            resultBuiler.Append(" BackGround=\"1\">");
            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            // The attributes follow the parameter order left, bottom, right, top. Callers must
            // pass the extras in that order, not left, top, right, bottom.
            string strValue = "<BackGround ExtraLeft=\"{0}\"  ExtraBottom=\"{1}\" ExtraRight=\"{2}\" ExtraTop=\"{3}\">";
            string strBackGroundXML;
            strBackGroundXML = string.Format(strValue,
                extraLeft, extraBottom, extraRight, extraTop);
            resultBuiler.Append(strBackGroundXML);

            resultBuiler.Append(CreateColorXML(red, green, blue));
            resultBuiler.Append("</BackGround>");

            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// One builder serves two decorations. With bUnderLine true it writes UnderLine on the
        /// opening tag, an UnderLine child and that child's end tag; with false it writes
        /// StrikeThrough in all three places. All three branches test the same flag, so the
        /// attribute, the child and the end tag always agree. Thick, ThickMul, YPosition and
        /// YPositionMul are written in that order. The strike-through calls here pass YPositionMul
        /// 0.25 and the underline calls pass -0.10.
        /// </summary>
        private static string CreateUnderLineChunkXML(string strFontName, float fFontSize, string strContents,
            bool bUnderLine, float thick, float thickMul, float yPosition, float yPositionMul,
            int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            if (bUnderLine)
            {
                resultBuiler.Append(" UnderLine=\"1\">");
            }
            else
            {
                resultBuiler.Append(" StrikeThrough=\"1\">");
            }

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            // strValue starts empty and is replaced by exactly one of the two templates below,
            // which is then formatted in place with the same four numbers.
            string strValue = "";
            if (bUnderLine)
            {
                strValue = "<UnderLine Thick=\"{0}\"  ThickMul=\"{1}\" YPosition=\"{2}\" YPositionMul=\"{3}\">";
                strValue = string.Format(strValue,
                    thick, thickMul, yPosition, yPositionMul);
                resultBuiler.Append(strValue);
            }
            else
            {
                strValue = "<StrikeThrough Thick=\"{0}\"  ThickMul=\"{1}\" YPosition=\"{2}\" YPositionMul=\"{3}\">";
                strValue = string.Format(strValue,
                    thick, thickMul, yPosition, yPositionMul);
                resultBuiler.Append(strValue);
            }

            // The color goes inside the decoration element, after its attributes. The element must
            // still be open at this point, or the color would end up outside it.
            resultBuiler.Append(CreateColorXML(red, green, blue));

            if (bUnderLine)
            {
                resultBuiler.Append("</UnderLine>");
            }
            else
            {
                resultBuiler.Append("</StrikeThrough>");
            }
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }


        /// <summary>
        /// Sub- or superscript chunk. The rise is a third of the original size, negative for
        /// subscript, and the font is written at half the original size. For an original size of
        /// 16, the subscript rise is about -5.33 and the superscript rise about 5.33, both with a
        /// font size of 8. The rise goes into the SubSupScript attribute on the opening tag.
        /// </summary>
        private static string CreateSubSuperScriptChunkXML(string strFontName, float fOriginalFontSize, bool bSubScript, string strContents)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            float fRise = 0;
            if (bSubScript)
            {
                fRise = -fOriginalFontSize / 3.0f;
            }
            else
            {
                fRise = fOriginalFontSize / 3.0f;
            }

            // fRise is a float with a fraction in most cases, so the attribute receives as many
            // digits as float formatting produces, with the current culture's decimal separator.
            string strValue = string.Format(" SubSupScript=\"{0}\">", fRise);
            resultBuiler.Append(strValue);

            // Halving happens here, independently of the rise. A caller passing 24 gets a size-12
            // font and a rise of 8 or -8.
            string strFont = CreateFontXML(strFontName, fOriginalFontSize / 2);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Chunk marked Skew="1". Its Skew child carries the two angles as attributes a and b and
        /// is written after the text. The tests pass 15 and 20, which appear as a="15" and b="20".
        /// </summary>
        private static string CreateSkewChunkXML(string strFontName, float fFontSize, string strContents, float fAlpha, float fBeta)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            resultBuiler.Append(" Skew=\"1\">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            string strValue = string.Format("<Skew a=\"{0}\"  b=\"{1}\"/>", fAlpha, fBeta);
            resultBuiler.Append(strValue);

            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Horizontal-scale chunk. The factor is written directly onto the opening tag as HScale,
        /// followed by a plain font and the text. The tests pass 0.5 and 2.0, which format as "0.5"
        /// and "2" under a culture that uses a period separator.
        /// </summary>
        private static string CreateHScaleChunkXML(string strFontName, float fFontSize, string strContents, float fHScale)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");


            string strValue = string.Format(" HScale=\"{0}\">", fHScale);
            resultBuiler.Append(strValue);

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Character-spacing chunk with the same shape as the HScale builder, except that the value
        /// is written as CharSpacing; 4f becomes CharSpacing="4".
        /// </summary>
        private static string CreateCharSpacingChunkXML(string strFontName, float fFontSize, string strContents, float fCharSpace)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");

            string strValue = string.Format(" CharSpacing=\"{0}\">", fCharSpace);
            resultBuiler.Append(strValue);

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Word-spacing chunk built the same way, with the value written as WordSpacing. The tests
        /// pass 8f, which is written as "8".
        /// </summary>
        private static string CreateWordSpacingChunkXML(string strFontName, float fFontSize, string strContents, float fWordSpace)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");

            string strValue = string.Format(" WordSpacing=\"{0}\">", fWordSpace);
            resultBuiler.Append(strValue);

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }


        /// <summary>
        /// Chunk marked TextRenderMode="1". Its TextRenderMode child holds the stroke width, the
        /// integer mode and a nested color, and it follows the text. The tests pass modes 0, 1 and
        /// 2 with widths 1.0, 0.5 and 0.2. The mode is written as given and is not checked against
        /// any range here.
        /// </summary>
        private static string CreateTextRenderModeChunkXML(string strFontName, float fFontSize, string strContents,
            float strokeWidth, int renderMode,
            int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            resultBuiler.Append(" TextRenderMode=\"1\">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append(strContents).Append("</S>");
            string strValue = string.Format("<TextRenderMode StrokeWidth=\"{0}\"  Mode=\"{1}\" >",
                strokeWidth, renderMode);
            resultBuiler.Append(strValue);

            resultBuiler.Append(CreateColorXML(red, green, blue));

            resultBuiler.Append("</TextRenderMode>");


            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Inline image chunk marked Image="1". It holds a plain font and an Image element from
        /// CreateImageXml but no S element, so it carries no characters. The four numbers are
        /// passed to CreateImageXml unchanged.
        /// </summary>
        private static string CreateImageChunkXML(string strFontName, float fFontSize, string strImageFile,
        float scaleFitWidth, float scaleFitHeight, float spaceBefore, float spaceAfter)
        {

            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            resultBuiler.Append(" Image=\"1\">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            string strImage = CreateImageXml(strImageFile, scaleFitWidth, scaleFitHeight, spaceBefore, spaceAfter);
            resultBuiler.Append(strImage);

            resultBuiler.Append("</Chunk>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Separator chunk marked LineSeparator="1". It holds a plain font, then a LineSeparator
        /// element with width, percentage, offset, an integer alignment and a nested color, and no
        /// text. The tests pass font size 1, line width 1, percentage 100, offset 16 and alignment
        /// 0 with color (255, 120, 120).
        /// </summary>
        private static string CreateLineSeparatorChunkXML(string strFontName, float fFontSize,
            float lineWidth, float fPercentage, float fOffset, int alignment,
            int red, int green, int blue)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Chunk");
            resultBuiler.Append(" LineSeparator=\"1\">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            string strValue = "<LineSeparator LineWidth=\"{0}\"  Percentage=\"{1}\"  Offset=\"{2}\" Alignment=\"{3}\" >";
            string strLineSeparatorXML;
            strLineSeparatorXML = string.Format(strValue,
                lineWidth, fPercentage, fOffset, alignment);
            resultBuiler.Append(strLineSeparatorXML);

            resultBuiler.Append(CreateColorXML(red, green, blue));

            resultBuiler.Append("</LineSeparator>");
            resultBuiler.Append("</Chunk>");

            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Shortcut to the full phrase builder with every style off and a black phrase font.
        /// </summary>
        private static string CreatePhraseXML(string strFontName, float fFontSize, float fLeading)
        {
            return CreatePhraseXML(strFontName, fFontSize, fLeading, false, false, false, false, 0, 0, 0);
        }



        /// <summary>
        /// Builds one large showcase Phrase. The opening tag carries Leading, then come the
        /// phrase's own styled and colored Font, three bare S strings, and a blue strike-through
        /// chunk. After those come label chunks, each followed by samples of background,
        /// strike-through, underline, subscript, superscript, skew, scale, spacing, render modes,
        /// an inline image and a separator, ending with a closing label. Output order is append
        /// order, so each label precedes the sample it names. Only the font, size, leading, styles
        /// and color come from the arguments; all text is fixed.
        /// </summary>
        private static string CreatePhraseXML(string strFontName, float fFontSize, float fLeading,
            bool bBold, bool bItalic, bool bUnderline, bool bStrikeThrough,
            int red, int green, int blue)
        {

            StringBuilder resultBuiler = new StringBuilder();

            // fLeading goes through float.ToString, so 1.2 is written as "1.2" under a period
            // culture and "1,2" under a comma culture.
            resultBuiler.Append("<Phrase Leading=\"").Append(fLeading.ToString()).Append("\">");
            string strFont = CreateFontXML(strFontName, fFontSize,
                bBold, bItalic, bUnderline, bStrikeThrough, red, green, blue);
            resultBuiler.Append(strFont);

            // These S elements are direct children of Phrase, without a Chunk wrapper or a font of
            // their own. The only Font at this level is the phrase's.
            resultBuiler.Append("<S xml:space=\"preserve\">").Append("Phrase类型测试!").Append("\n").Append("</S>");
            resultBuiler.Append("<S xml:space=\"preserve\">").Append("您好, 中国--字符串!").Append("\n").Append("</S>");

            // This chunk turns on the strike-through flag in its own Font and uses blue (0, 0,
            // 255), unlike the plain label chunks that follow.
            string strChunkXML = CreateChunkXML("微软雅黑", 12f, "您好, 中国--Chunk!", false, false, false, true, 0, 0, 255);
            resultBuiler.Append(strChunkXML);


            resultBuiler.Append("<S xml:space=\"preserve\">").Append("您好, 美国--字符串!").Append("\n").Append("</S>");

            strChunkXML = CreateChunkXML("宋体", 16, "背景色 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateBackGroundChunkXML("Arial", 16, "background\n", 0f, 0f, 0f, 0f, 200, 10, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "中划线 ");
            resultBuiler.Append(strChunkXML);

            // Strike-through sample. bUnderLine false selects the StrikeThrough form, with
            // YPositionMul 0.25 against -0.10 for the underline sample below.
            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "strikethrough\n", false, 0.0f, 0.07f, 0.0f, 0.25f, 200, 100, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "下划线 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "underline\n", true, 0.0f, 0.07f, 0.0f, -0.10f, 200, 100, 100);
            resultBuiler.Append(strChunkXML);


            strChunkXML = CreateChunkXML("宋体", 16, "下标 ");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "SubScript");
            resultBuiler.Append(strChunkXML);
            // Subscript, then superscript, both at original size 16. Each is preceded by a plain
            // size-16 chunk without a newline, so the shifted text comes directly after its
            // reference text.
            strChunkXML = CreateSubSuperScriptChunkXML("Arial", 16, true, "sub\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "上标 ");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "SuperScript");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateSubSuperScriptChunkXML("Arial", 16, false, "super\n");

            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "偏斜\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, " \n");
            resultBuiler.Append(strChunkXML);
            // Skew sample with angles 15 and 20. The chunk before it holds only a space and a
            // newline.
            strChunkXML = CreateSkewChunkXML("Arial", 16, "Text skew 15*20\n", 15, 20);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "水平变倍\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text Scale\n");
            resultBuiler.Append(strChunkXML);
            // Two scaled samples, factor 0.5 then 2.0, both at size 16, after an unscaled
            // reference line.
            strChunkXML = CreateHScaleChunkXML("Arial", 16, "Text Scale 0.5 \n", 0.5f);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateHScaleChunkXML("Arial", 16, "Text Scale 2 \n", 2.0f);
            resultBuiler.Append(strChunkXML);


            strChunkXML = CreateChunkXML("宋体", 16, "字符间距\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text char spacing\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateCharSpacingChunkXML("Arial", 16, "Text char spacing 4.0\n", 4f);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "字间距\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text word space\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateWordSpacingChunkXML("Arial", 16, "Text word space 8.0\n", 8f);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "呈现模式\n");
            resultBuiler.Append(strChunkXML);
            // Three render-mode samples with modes 0, 1 and 2. Each has its own stroke width and
            // color: black, red (255, 0, 0) and (5, 255, 0).
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Normal Mode\n", 1.0f, 0, 0, 0, 0);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Stroke Mode\n", 0.5f, 1, 255, 0, 0);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Fill Mode\n", 0.2f, 2, 5, 255, 0);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("Arial", 16, "Image Before");
            resultBuiler.Append(strChunkXML);
            // Inline image placed between two text chunks. The chunk before it has no newline, so
            // the image follows that text on the same run.
            strChunkXML = CreateImageChunkXML("Arial", 16, "f:\\out\\rgb.tif", 100f, 100f, 1f, 0f);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Image After\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "水平分隔线\n");
            resultBuiler.Append(strChunkXML);
            // Separator chunk, followed by a chunk holding only a newline at size 16.
            strChunkXML = CreateLineSeparatorChunkXML("Arial", 1f, 1f, 100f, 16, 0, 255, 120, 120);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16f, "\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "结束\n");
            resultBuiler.Append(strChunkXML);



            // The Phrase end tag closes every child appended above, so every child must be
            // appended before this line.
            resultBuiler.Append("</Phrase>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Shortcut to the styled simple phrase with every style off and black.
        /// </summary>
        private static string CreateSimplePhraseXML(string strFontName, float fFontSize, float fLeading)
        {
            return CreateSimplePhraseXML(strFontName, fFontSize, fLeading, false, false, false, false, 0, 0, 0);
        }

        /// <summary>
        /// Shorter showcase Phrase: leading, a styled font, two bare S strings, then label and
        /// sample pairs for background, strike-through and underline only. Unlike CreatePhraseXML,
        /// none of these strings end in a newline, so the text itself starts no new lines.
        /// CreateSimpleParagraphXML embeds this phrase 29 times.
        /// </summary>
        private static string CreateSimplePhraseXML(string strFontName, float fFontSize, float fLeading,
            bool bBold, bool bItalic, bool bUnderline, bool bStrikeThrough,
            int red, int green, int blue)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Phrase Leading=\"").Append(fLeading.ToString()).Append("\">");
            string strFont = CreateFontXML(strFontName, fFontSize,
                bBold, bItalic, bUnderline, bStrikeThrough, red, green, blue);
            resultBuiler.Append(strFont);

            resultBuiler.Append("<S xml:space=\"preserve\">").Append("Simple Phrase类型测试!").Append("</S>");
            resultBuiler.Append("<S xml:space=\"preserve\">").Append("您好, 中国--字符串!").Append("</S>");

            string strChunkXML = CreateChunkXML("宋体", 16, "背景色 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateBackGroundChunkXML("Arial", 16, "background", 0.0f, 0.0f, 0.0f, 0.0f, 200, 10, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "中划线 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "strikethrough", false, 0.0f, 0.07f, 0.0f, 0.25f, 200, 100, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "下划线 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "underline", true, 0.0f, 0.07f, 0.0f, -0.1f, 200, 100, 100);
            resultBuiler.Append(strChunkXML);

            resultBuiler.Append("</Phrase>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Text-only phrase. The contents come first, then font name, size and leading, and that
        /// argument order is what separates it from the three-argument overload. It writes an
        /// unstyled black Font and a single S element holding strContents followed by a newline.
        /// For "Simple Phrase Table!" the S element holds "Simple Phrase Table!\n". Every table
        /// cell in the tests wraps its text with this builder.
        /// </summary>
        private static string CreateSimplePhraseXML(string strContents, string strFontName, float fFontSize, float fLeading)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Phrase Leading=\"").Append(fLeading.ToString()).Append("\">");
            string strFont = CreateFontXML(strFontName, fFontSize, false, false, false, false, 0, 0, 0);
            resultBuiler.Append(strFont);

            // AppendFormat places the newline inside the S element, before </S>, so the newline is
            // part of the preserved text.
            resultBuiler.AppendFormat("<S xml:space=\"preserve\">{0}\n</S>", strContents);

            resultBuiler.Append("</Phrase>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Default paragraph. It forwards alignment code 0, zero indents, zero spacing and
        /// KeepTogether off to the full builder.
        /// </summary>
        private static string CreateParagraphXML(string strFontName, float fFontSize, float fLeading)
        {
            return CreateParagraphXML(strFontName, fFontSize, fLeading,
                 0, 0, 0, 0, 0, 0, 0, false
                );
        }

        /// <summary>
        /// Paragraph showcase. The opening tag gets leading, alignment, three indents, spacing
        /// before and after, extra paragraph space, and KeepTogether as "1" or "0". A plain Font
        /// follows, then two heading chunks, and from the background sample onward the same label
        /// and sample chunks as CreatePhraseXML, in the same order. The alignment tests call this
        /// with codes 0 through 4 and otherwise identical content, so their outputs differ only in
        /// the Alignment attribute.
        /// </summary>
        private static string CreateParagraphXML(string strFontName, float fFontSize, float fLeading,
            int alignment, float indenetLeft, float indentRight, float firstLineIndent,
            float spaceBefore, float spaceAfter, float extraParaSpace, bool keepTogether)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Paragraph ");


            string strValue = "Leading=\"{0}\"  Alignment=\"{1}\"  IndentLeft=\"{2}\" IndentRight=\"{3}\" FirstLineIndent=\"{4}\"";

            string strParagraphXML;
            // indenetLeft keeps its spelling as it stands. The indent test passes 22, 20 and 12
            // here, giving IndentLeft="22" IndentRight="20" FirstLineIndent="12".
            strParagraphXML = string.Format(strValue, fLeading, alignment, indenetLeft, indentRight, firstLineIndent);
            resultBuiler.Append(strParagraphXML);

            // The second template starts with a space so that it joins the first group of
            // attributes cleanly. KeepTogether is written as "1" or "0", not as True or False.
            strValue = " SpaceBefore=\"{0}\"  SpaceAfter=\"{1}\"  ExtraParaSpace=\"{2}\" KeepTogether=\"{3}\" ";
            strParagraphXML = string.Format(strValue,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether ? "1" : "0"
                );

            // The opening tag is closed only after both attribute groups are written. Anything
            // appended after this '>' lands in the element body.
            resultBuiler.Append(strParagraphXML).Append(">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            // All of the paragraph's text is carried by Chunk children. Unlike the phrase builder,
            // no bare S element is written at this level.
            string strChunkXML = CreateChunkXML("微软雅黑", 12f, "Paragraph类型测试!\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("微软雅黑", 12f, "您好, 中国--Chunk!");
            resultBuiler.Append(strChunkXML);


            strChunkXML = CreateChunkXML("宋体", 16, "背景色 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateBackGroundChunkXML("Arial", 16, "background\n", 0f, 0f, 0f, 0f, 200, 10, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "中划线 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "strikethrough\n", false, 0.0f, 0.07f, 0.0f, 0.25f, 200, 100, 125);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "下划线 ");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateUnderLineChunkXML("Arial", 16, "underline\n", true, 0.0f, 0.07f, 0.0f, -0.10f, 200, 100, 100);
            resultBuiler.Append(strChunkXML);


            strChunkXML = CreateChunkXML("宋体", 16, "下标 ");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "SubScript");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateSubSuperScriptChunkXML("Arial", 16, true, "sub\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "上标 ");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "SuperScript");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateSubSuperScriptChunkXML("Arial", 16, false, "super\n");

            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "偏斜\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, " \n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateSkewChunkXML("Arial", 16, "Text skew 15*20\n", 15, 20);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "水平变倍\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text Scale\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateHScaleChunkXML("Arial", 16, "Text Scale 0.5 \n", 0.5f);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateHScaleChunkXML("Arial", 16, "Text Scale 2 \n", 2.0f);
            resultBuiler.Append(strChunkXML);


            strChunkXML = CreateChunkXML("宋体", 16, "字符间距\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text char spacing\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateCharSpacingChunkXML("Arial", 16, "Text char spacing 4.0\n", 4f);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "字间距\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Text word space\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateWordSpacingChunkXML("Arial", 16, "Text word space 8.0\n", 8f);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "呈现模式\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Normal Mode\n", 1.0f, 0, 0, 0, 0);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Stroke Mode\n", 0.5f, 1, 255, 0, 0);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Fill Mode\n", 0.2f, 2, 5, 255, 0);
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("Arial", 16, "Image Before");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateImageChunkXML("Arial", 16, "f:\\out\\rgb.tif", 100f, 100f, 1f, 0f);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16, "Image After\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "水平分隔线\n");
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateLineSeparatorChunkXML("Arial", 1f, 1f, 100f, 16, 0, 255, 120, 120);
            resultBuiler.Append(strChunkXML);
            strChunkXML = CreateChunkXML("Arial", 16f, "\n");
            resultBuiler.Append(strChunkXML);

            strChunkXML = CreateChunkXML("宋体", 16, "结束\n");
            resultBuiler.Append(strChunkXML);



            resultBuiler.Append("</Paragraph>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Default simple paragraph with all layout values zero and KeepTogether off. strContent
        /// only labels the heading chunk.
        /// </summary>
        private static string CreateSimpleParagraphXML(string strFontName, float fFontSize, float fLeading, string strContent)
        {
            return CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                 strContent, 0, 0, 0, 0, 0, 0, 0, false
                );
        }

        /// <summary>
        /// Long paragraph used by the property tests. It has the same opening tag and plain font as
        /// CreateParagraphXML, a heading chunk ending with strContent and a newline, then 29
        /// repetitions of a numbered chunk plus an embedded simple phrase, and a closing chunk. The
        /// body therefore holds 1 + 29 × 2 + 1 = 60 elements after the Font.
        /// </summary>
        private static string CreateSimpleParagraphXML(string strFontName, float fFontSize, float fLeading, string strContent,
            int alignment, float indenetLeft, float indentRight, float firstLineIndent,
            float spaceBefore, float spaceAfter, float extraParaSpace, bool keepTogether)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Paragraph ");


            string strValue = "Leading=\"{0}\"  Alignment=\"{1}\"  IndentLeft=\"{2}\" IndentRight=\"{3}\" FirstLineIndent=\"{4}\"";

            string strParagraphXML;
            strParagraphXML = string.Format(strValue, fLeading, alignment, indenetLeft, indentRight, firstLineIndent);
            resultBuiler.Append(strParagraphXML);

            strValue = " SpaceBefore=\"{0}\"  SpaceAfter=\"{1}\"  ExtraParaSpace=\"{2}\" KeepTogether=\"{3}\" ";
            strParagraphXML = string.Format(strValue,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether ? "1" : "0"
                );

            resultBuiler.Append(strParagraphXML).Append(">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            // strContent is the label chosen by the caller, so each test paragraph's heading names
            // the setting being shown.
            string strChunkXML = CreateChunkXML("微软雅黑", 12f, string.Format("Simple Paragraph类型测试! -- {0}\n", strContent));
            resultBuiler.Append(strChunkXML);

            // i runs from 0 to 28, so the chunk numbers printed are #0 through #28.
            for (int i = 0; i < 29; i++)
            {
                strChunkXML = CreateChunkXML("微软雅黑", 12f, string.Format("您好, 中国--Chunk#{0}!",i));
                resultBuiler.Append(strChunkXML);

                // Each pass embeds a whole Phrase element from the three-argument
                // CreateSimplePhraseXML, so phrases nest inside paragraph content.
                strChunkXML = CreateSimplePhraseXML("宋体", 12f, 1.2f);
                resultBuiler.Append(strChunkXML);
            }


            strChunkXML = CreateChunkXML("微软雅黑", 12f, "结束");
            resultBuiler.Append(strChunkXML);



            resultBuiler.Append("</Paragraph>");
            string result = resultBuiler.ToString();
            return result;
        }

        
        /// <summary>
        /// Minimal paragraph for table cells. It writes only the Leading attribute, a plain font, a
        /// heading chunk ending with strContent, and one background sample chunk. Alignment,
        /// indents and spacing are omitted entirely rather than written as zero.
        /// </summary>
        private static string CreateSimpleTextParagraphXML(string strFontName, float fFontSize, float fLeading, string strContent)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Paragraph ");


            string strValue = "Leading=\"{0}\"  ";

            string strParagraphXML;
            strParagraphXML = string.Format(strValue, fLeading);


            resultBuiler.Append(strParagraphXML).Append(">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            string strChunkXML = CreateChunkXML("微软雅黑", 12f, string.Format("Simple Paragraph类型测试! -- {0}\n", strContent));
            resultBuiler.Append(strChunkXML);



       
            strChunkXML = CreateBackGroundChunkXML("Arial", 16, "background\n", 0f, 0f, 0f, 0f, 200, 10, 125);
            resultBuiler.Append(strChunkXML);

         

            resultBuiler.Append("</Paragraph>");
            string result = resultBuiler.ToString();
            return result;
        }



        /// <summary>
        /// Border shortcut: type 15 with a red (255, 0, 0) stroke color and no fill.
        /// </summary>
        private static string CreateSimpleBorderXML(float fWidth)
        {
           return  CreateBorderXML(fWidth, 15, true, 255, 0, 0, false, 0, 0, 0);
        }
        /// <summary>
        /// Border element with a width, an integer type and two flags, followed by up to two Color
        /// children. The stroke color comes first when bStrokeColor is set, the fill color second
        /// when bFillColor is set. Both children use the same Color tag. With one flag set there is
        /// a single Color and the flags say which it is; with both set, order tells them apart.
        /// Colors passed for a flag that is off are ignored.
        /// </summary>
        private static string CreateBorderXML(float fWidth, int nTYPE,
            bool bStrokeColor, int red, int green, int blue,
            bool bFillColor, int redFill, int greenFill, int blueFill
            )
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<Border");


            string strValue = " Width=\"{0}\" Type=\"{1}\" StrokeColor=\"{2}\" FillColor=\"{3}\"";
            string strBorderAttr;
            strBorderAttr = string.Format(strValue, fWidth, nTYPE,
                bStrokeColor ? "1" : "0", bFillColor ? "1" : "0"
                );
            resultBuiler.Append(strBorderAttr);

            resultBuiler.Append(">");
            if (bStrokeColor)
            {
                string strColor = CreateColorXML(red, green, blue);
                resultBuiler.Append(strColor);
            }

            if (bFillColor)
            {
                string strColor = CreateColorXML(redFill, greenFill, blueFill);
                resultBuiler.Append(strColor);
            }
            resultBuiler.Append("</Border>");
            string result = resultBuiler.ToString();
            return result;
        }


        /// <summary>
        /// Empty property set. CreateCellPropertyXML then writes no attributes and no border,
        /// producing just an empty DefaultCellProperty element.
        /// </summary>
        private static string CreateSimpleCellPropertyXML()
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            return CreateCellPropertyXML(cellProperty);
        }

        /// <summary>
        /// Writes a DefaultCellProperty element from the optional entries in cellProperty. Each key
        /// is checked on its own and written only if present, always in the fixed order below,
        /// never in dictionary order. Values are unboxed with casts, so each entry must hold
        /// exactly the boxed type read for it: int for HAlignment, VAlignment and Rotation, float
        /// for heights, indents, spacing, padding and leading, bool for flags. Storing 12 (an int)
        /// under PaddingLeft throws InvalidCastException. An empty dictionary yields
        /// &lt;DefaultCellProperty&gt;&lt;/DefaultCellProperty&gt;.
        /// </summary>
        private static string CreateCellPropertyXML(Dictionary<string, Object> cellProperty)
        {
            StringBuilder resultBuiler = new StringBuilder();

            string strValue = "";

            resultBuiler.Append("<DefaultCellProperty");
            if (cellProperty.ContainsKey("HAlignment"))
            {
                int nValue = (int)cellProperty["HAlignment"];
                strValue = string.Format(" HAlignment=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }


            if (cellProperty.ContainsKey("VAlignment"))
            {
                int nValue = (int)cellProperty["VAlignment"];
                strValue = string.Format(" VAlignment=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("FixedHeight"))
            {
                // Unboxing with (float) needs a boxed float. 30f works; 30.0 (a double) or 30 (an
                // int) throws.
                float fValue = (float)cellProperty["FixedHeight"];
                strValue = string.Format(" FixedHeight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("MinimumHeight"))
            {
                float fValue = (float)cellProperty["MinimumHeight"];
                strValue = string.Format(" MinimumHeight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("NoWrap"))
            {
                bool bValue = (bool)cellProperty["NoWrap"];
                strValue = string.Format(" NoWrap=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("Rotation"))
            {
                int nValue = (int)cellProperty["Rotation"];
                strValue = string.Format(" Rotation=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("Indent"))
            {
                float fValue = (float)cellProperty["Indent"];
                strValue = string.Format(" Indent=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("FollowingIndent"))
            {
                float fValue = (float)cellProperty["FollowingIndent"];
                strValue = string.Format(" FollowingIndent=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("ExtraParagraphSpace"))
            {
                float fValue = (float)cellProperty["ExtraParagraphSpace"];
                strValue = string.Format(" ExtraParagraphSpace=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("SpaceCharRatio"))
            {
                float fValue = (float)cellProperty["SpaceCharRatio"];
                strValue = string.Format(" SpaceCharRatio=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("UseAscender"))
            {
                bool bValue = (bool)cellProperty["UseAscender"];
                strValue = string.Format(" UseAscender=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("UseDescender"))
            {
                bool bValue = (bool)cellProperty["UseDescender"];
                strValue = string.Format(" UseDescender=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            if (cellProperty.ContainsKey("PaddingLeft"))
            {
                float fValue = (float)cellProperty["PaddingLeft"];
                strValue = string.Format(" PaddingLeft=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingRight"))
            {
                float fValue = (float)cellProperty["PaddingRight"];
                strValue = string.Format(" PaddingRight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingTop"))
            {
                float fValue = (float)cellProperty["PaddingTop"];
                strValue = string.Format(" PaddingTop=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingBottom"))
            {
                float fValue = (float)cellProperty["PaddingBottom"];
                strValue = string.Format(" PaddingBottom=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("UseBorderPadding"))
            {
                bool bValue = (bool)cellProperty["UseBorderPadding"];
                strValue = string.Format(" UseBorderPadding=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            if (cellProperty.ContainsKey("Leading"))
            {
                float fValue = (float)cellProperty["Leading"];
                strValue = string.Format(" Leading=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            // bExistsBorder follows the UseBorder value, not merely the key's presence. UseBorder
            // false writes UseBorder="0" and no Border child. UseBorder true also needs a
            // BorderXml string entry, or the lookup below throws KeyNotFoundException.
            bool bExistsBorder = false;
            if (cellProperty.ContainsKey("UseBorder"))
            {
                bool bValue = (bool)cellProperty["UseBorder"];
                bExistsBorder = bValue;
                strValue = string.Format(" UseBorder=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            // Every attribute must be appended before this '>'. The border markup belongs to the
            // element body after it.
            resultBuiler.Append(">");


            if (bExistsBorder)
            {
                string strBorderXML = (string)cellProperty["BorderXml"];
                resultBuiler.Append(strBorderXML);
            }

            resultBuiler.Append("</DefaultCellProperty>");
            string result = resultBuiler.ToString();
            return result;
        }




        /// <summary>
        /// Phrase cell with no other properties. It sets the Phrase flag and the PhraseXml body, so
        /// CreateCellXML writes Phrase="1" and embeds the phrase markup.
        /// </summary>
        private static string CreateSimplePhraseCellXML(string strPhraseXml)
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            cellProperty["Phrase"] = true;
            cellProperty["PhraseXml"] = strPhraseXml;
            return CreateCellXML(cellProperty);
        }
        /// <summary>
        /// Phrase cell with spans. The table tests pass rowSpan 1 and coloumSpan 4, giving
        /// Rowspan="1" Colspan="4". With a four-entry WidthArray, such a cell covers all four
        /// columns, and the tests use it for header and footer entries. Both values are stored as
        /// int, so the casts in CreateCellXML succeed.
        /// </summary>
        private static string CreateSimplePhraseCellXML( string strPhraseXml, int rowSpan, int coloumSpan)
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            cellProperty["Rowspan"] = rowSpan;
            cellProperty["Colspan"] = coloumSpan;

            cellProperty["Phrase"] = true;
            cellProperty["PhraseXml"] = strPhraseXml;
            return CreateCellXML(cellProperty);
        }
        /// <summary>
        /// Image cell: the Image flag plus ImageXml, which is embedded verbatim after the cell's
        /// attributes.
        /// </summary>
        private static string CreateSimpleImageCellXML( string strImageXml)
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            cellProperty["Image"] = true;
            cellProperty["ImageXml"] = strImageXml;
            return CreateCellXML(cellProperty);
        }

        /// <summary>
        /// Paragraph cell: the Paragraph flag plus ParagraphXml, embedded verbatim.
        /// </summary>
        private static string CreateSimpleParagraphCellXML(string strParagraphXml)
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            cellProperty["Paragraph"] = true;
            cellProperty["ParagraphXml"] = strParagraphXml;
            return CreateCellXML(cellProperty);
        }

        /// <summary>
        /// Table cell: the Table flag plus TableXml. This lets a whole table nest inside one cell,
        /// as CreateSimpleNestTableXML's output does in the nested-table test.
        /// </summary>
        private static string CreateSimpleTableCellXML(string strTableXml)
        {
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();
            cellProperty["Table"] = true;
            cellProperty["TableXml"] = strTableXml;
            return CreateCellXML(cellProperty);
        }

        /// <summary>
        /// Writes a Cell element with the same optional attributes as CreateCellPropertyXML, then
        /// Rowspan and Colspan, then the four content flags. The unboxing rule is the same: each
        /// present key must hold exactly the int, float or bool type read below. After '&gt;' the
        /// body follows a fixed order: border, then phrase, paragraph, image and table markup, each
        /// written only when its flag is true. A flag set true without its matching ...Xml entry
        /// throws KeyNotFoundException. If several content flags are true, their markup is
        /// concatenated in that order.
        /// </summary>
        private static string CreateCellXML(Dictionary<string, Object> cellProperty)
        {
            StringBuilder resultBuiler = new StringBuilder();

            string strValue = "";

            resultBuiler.Append("<Cell");
            if (cellProperty.ContainsKey("HAlignment"))
            {
                int nValue = (int)cellProperty["HAlignment"];
                strValue = string.Format(" HAlignment=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("VAlignment"))
            {
                int nValue = (int)cellProperty["VAlignment"];
                strValue = string.Format(" VAlignment=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("FixedHeight"))
            {
                float fValue = (float)cellProperty["FixedHeight"];
                strValue = string.Format(" FixedHeight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("MinimumHeight"))
            {
                float fValue = (float)cellProperty["MinimumHeight"];
                strValue = string.Format(" MinimumHeight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("NoWrap"))
            {
                bool bValue = (bool)cellProperty["NoWrap"];
                strValue = string.Format(" NoWrap=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("Rotation"))
            {
                int nValue = (int)cellProperty["Rotation"];
                strValue = string.Format(" Rotation=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("Indent"))
            {
                float fValue = (float)cellProperty["Indent"];
                strValue = string.Format(" Indent=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("FollowingIndent"))
            {
                float fValue = (float)cellProperty["FollowingIndent"];
                strValue = string.Format(" FollowingIndent=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("ExtraParagraphSpace"))
            {
                float fValue = (float)cellProperty["ExtraParagraphSpace"];
                strValue = string.Format(" ExtraParagraphSpace=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("SpaceCharRatio"))
            {
                float fValue = (float)cellProperty["SpaceCharRatio"];
                strValue = string.Format(" SpaceCharRatio=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            if (cellProperty.ContainsKey("UseAscender"))
            {
                bool bValue = (bool)cellProperty["UseAscender"];
                strValue = string.Format(" UseAscender=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("UseDescender"))
            {
                bool bValue = (bool)cellProperty["UseDescender"];
                strValue = string.Format(" UseDescender=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            if (cellProperty.ContainsKey("PaddingLeft"))
            {
                float fValue = (float)cellProperty["PaddingLeft"];
                strValue = string.Format(" PaddingLeft=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingRight"))
            {
                float fValue = (float)cellProperty["PaddingRight"];
                strValue = string.Format(" PaddingRight=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingTop"))
            {
                float fValue = (float)cellProperty["PaddingTop"];
                strValue = string.Format(" PaddingTop=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("PaddingBottom"))
            {
                float fValue = (float)cellProperty["PaddingBottom"];
                strValue = string.Format(" PaddingBottom=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("UseBorderPadding"))
            {
                bool bValue = (bool)cellProperty["UseBorderPadding"];
                strValue = string.Format(" UseBorderPadding=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            if (cellProperty.ContainsKey("Leading"))
            {
                float fValue = (float)cellProperty["Leading"];
                strValue = string.Format(" Leading=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }

            bool bExistsBorder = false;
            if (cellProperty.ContainsKey("UseBorder"))
            {
                bool bValue = (bool)cellProperty["UseBorder"];
                bExistsBorder = bValue;
                strValue = string.Format(" UseBorder=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            // Rowspan and Colspan must be stored as int. The simple-cell helpers store their int
            // parameters directly, so they satisfy this.
            if (cellProperty.ContainsKey("Rowspan"))
            {
                int nValue = (int)cellProperty["Rowspan"];
                strValue = string.Format(" Rowspan=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }
            if (cellProperty.ContainsKey("Colspan"))
            {
                int nValue = (int)cellProperty["Colspan"];
                strValue = string.Format(" Colspan=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            // Each content flag records the stored boolean, so a key holding false writes
            // Phrase="0" and adds no body.
            bool bPhrase = false;
            if (cellProperty.ContainsKey("Phrase"))
            {
                bool bValue = (bool)cellProperty["Phrase"];
                bPhrase = bValue;
                strValue = string.Format(" Phrase=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            bool bParagraph = false;
            if (cellProperty.ContainsKey("Paragraph"))
            {
                bool bValue = (bool)cellProperty["Paragraph"];
                bParagraph = bValue;
                strValue = string.Format(" Paragraph=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            bool bImage = false;
            if (cellProperty.ContainsKey("Image"))
            {
                bool bValue = (bool)cellProperty["Image"];
                bImage = bValue;
                strValue = string.Format(" Image=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            bool bTable = false;
            if (cellProperty.ContainsKey("Table"))
            {
                bool bValue = (bool)cellProperty["Table"];
                bTable = bValue;
                strValue = string.Format(" Table=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            resultBuiler.Append(">");

            // The body is written in block order: border first, then content. Reordering these
            // blocks changes the order of the child elements.
            if (bExistsBorder)
            {
                string strBorderXML = (string)cellProperty["BorderXml"];
                resultBuiler.Append(strBorderXML);
            }

            if (bPhrase)
            {
                string strValue1 = (string)cellProperty["PhraseXml"];
                resultBuiler.Append(strValue1);
            }
            if (bParagraph)
            {
                string strValue1 = (string)cellProperty["ParagraphXml"];
                resultBuiler.Append(strValue1);
            }
            if (bImage)
            {
                string strValue1 = (string)cellProperty["ImageXml"];
                resultBuiler.Append(strValue1);
            }
            if (bTable)
            {
                string strValue1 = (string)cellProperty["TableXml"];
                resultBuiler.Append(strValue1);
            }


            resultBuiler.Append("</Cell>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Builds a table from a width array and prepared cell strings, with an empty default cell
        /// property. Each width is followed by two spaces, so {1, 2, 2, 1} becomes "1  2  2  1  "
        /// with trailing spaces. An empty widthArray gives an empty WidthArray attribute. The cell
        /// strings are passed through unchanged.
        /// </summary>
        private static string CreateSimpleTableXML( float[] widthArray,string[] strCellXmlArray)
        {
            Dictionary<string, Object> tableProperty = new Dictionary<string, Object>();
            StringBuilder widthArrayAttr = new StringBuilder();
            for (int cell = 0; cell < widthArray.Length; cell++)
            {
                // The format string adds one space and the Append on the next line adds another,
                // which is where the double spacing comes from.
                widthArrayAttr.Append(string.Format("{0} ", widthArray[cell]));

                widthArrayAttr.Append(" ");
            }

            tableProperty["WidthArray"] = widthArrayAttr.ToString();

            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();

            return CreateTableXML( tableProperty, cellProperty, strCellXmlArray);
        }

        /// <summary>
        /// 2 × 2 table of text-only phrase cells, used as the content of an outer cell. Each inner
        /// cell holds strContent, a newline, and a label with the 1-based loop positions. The entry
        /// for cell 1, row 0 has a label ending in "2*1" and sits at index 1 * 2 + 0 = 2. Widths
        /// {2, 2} give two equal columns.
        /// </summary>
        private static string  CreateSimpleNestTableXML(string strContent)
        {
            float[] widthArray = { 2f, 2f };

            // The array holds exactly 2 * 2 entries, and cell * 2 + row hits each index from 0 to
            // 3 once, so every entry is filled.
            string[] strCellPhraseXmlArray = new string[2 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 2; row++)
                {

                    StringBuilder sbCellContent = new StringBuilder(strContent);
                    sbCellContent.Append("\n");
                    sbCellContent.Append(string.Format("内嵌单元 {0}*{1}", cell + 1, row + 1));

                    string strXml = CreateSimplePhraseXML(sbCellContent.ToString(), "宋体", 8f, 1.2f);
                    strCellPhraseXmlArray[cell * 2 + row] = CreateSimplePhraseCellXML(strXml);
                }
            }

            string strNestTableXml = CreateSimpleTableXML(widthArray, strCellPhraseXmlArray);
            return strNestTableXml;
        }

        /// <summary>
        /// Writes a Table element from tableProperty, then a DefaultCellProperty from cellProperty,
        /// then every cell string in array order. Each optional key is written only if present, in
        /// the fixed order below. Each value must have the exact boxed type read for it: string for
        /// WidthArray, float for TotalWidth, WidthPercentage and both spacings, int for HAlignment,
        /// HeaderRows and FooterRows, bool for the flags. The DefaultCellProperty element is always
        /// written, even from an empty dictionary, and always before the first cell.
        /// </summary>
        private static string CreateTableXML(
            Dictionary<string, Object> tableProperty ,
            Dictionary<string, Object> cellProperty ,
            string[] strCellXmlArray
            )
        {
            string strValue = "";

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<Table");
            if (tableProperty.ContainsKey("WidthArray"))
            {
                // WidthArray is copied as a string, so its separators are whatever the caller
                // built. CreateSimpleTableXML uses double spaces; CreateTableTest uses single
                // spaces, as in "2 1 1 2".
                string strWidthArray = (string)tableProperty["WidthArray"];
                strValue = string.Format(" WidthArray=\"{0}\"", strWidthArray);

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("LockedWidth"))
            {
                bool bValue = (bool)tableProperty["LockedWidth"];
                strValue = string.Format(" LockedWidth=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("TotalWidth"))
            {
                float fwValue = (float)tableProperty["TotalWidth"];
                strValue = string.Format(" TotalWidth=\"{0}\"", fwValue);

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("WidthPercentage"))
            {
                float fpValue = (float)tableProperty["WidthPercentage"];
                strValue = string.Format(" WidthPercentage=\"{0}\"", fpValue);

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("HAlignment"))
            {
                int nValue = (int)tableProperty["HAlignment"];
                strValue = string.Format(" HAlignment=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("SpacingBefore"))
            {
                float fValue = (float)tableProperty["SpacingBefore"];
                strValue = string.Format(" SpacingBefore=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("SpacingAfter"))
            {
                float fValue = (float)tableProperty["SpacingAfter"];
                strValue = string.Format(" SpacingAfter=\"{0}\"", fValue);

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("HeaderRows"))
            {
                int nValue = (int)tableProperty["HeaderRows"];
                strValue = string.Format(" HeaderRows=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("FooterRows"))
            {
                int nValue = (int)tableProperty["FooterRows"];
                strValue = string.Format(" FooterRows=\"{0}\"", nValue);

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("SkipFirstHeader"))
            {
                bool bValue = (bool)tableProperty["SkipFirstHeader"];
                strValue = string.Format(" SkipFirstHeader=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("SkipLastFooter"))
            {
                bool bValue = (bool)tableProperty["SkipLastFooter"];
                strValue = string.Format(" SkipLastFooter=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }
            if (tableProperty.ContainsKey("ExtendLastRow"))
            {
                bool bValue = (bool)tableProperty["ExtendLastRow"];
                strValue = string.Format(" ExtendLastRow=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("SplitLate"))
            {
                bool bValue = (bool)tableProperty["SplitLate"];
                strValue = string.Format(" SplitLate=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }

            if (tableProperty.ContainsKey("KeepTogether"))
            {
                bool bValue = (bool)tableProperty["KeepTogether"];
                strValue = string.Format(" KeepTogether=\"{0}\"", bValue ? "1" : "0");

                resultBuiler.Append(strValue);
            }


            resultBuiler.Append(">");

            string strDefaultCellPropertyXML = CreateCellPropertyXML(cellProperty);
            resultBuiler.Append(strDefaultCellPropertyXML);

            // Cells are appended in array order, so array order is markup order. A null entry
            // appends nothing, because StringBuilder.Append ignores a null string.
            foreach (string strCellValue in strCellXmlArray)
            {
                resultBuiler.Append(strCellValue);
            }


            resultBuiler.Append("</Table>");
            string result = resultBuiler.ToString();
            return result;
        }


        /// <summary>
        /// Adds a series of independent chunks to the current flow area, one AddChunk2FlowArea call
        /// each with false as the second argument. The samples are plain and colored text,
        /// background, strike-through, underline, a lone newline, skew, scale, spacing, render
        /// modes, an inline image between two text chunks, and a separator. None of the container's
        /// return values are read, so this test passes nothing back to TestFlowArea.
        /// </summary>
        private static void CreateChunkTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            // Red (255, 0, 0) text at size 16 with every style off. The next chunk repeats the
            // color in a different font.
            strContent = CreateChunkXML("宋体", 16f, "Chunk类型测试!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateChunkXML("Arial", 16f, "Hello World!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateChunkXML("宋体", 16f, "您好, 中国!\n", false, false, true, false, 0, 255, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            // This background sample passes 2.0 for all four extras, giving ExtraLeft through
            // ExtraTop "2". The phrase and paragraph samples pass zeros.
            strContent = CreateBackGroundChunkXML("Arial", 16, "background\n", 2.0f, 2.0f, 2.0f, 2.0f, 200, 20, 125);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateUnderLineChunkXML("Arial", 16, "strikethrough", false, 0.0f, 0.07f, 0.0f, 0.25f, 200, 100, 125);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateUnderLineChunkXML("Arial", 16, "underline", true, 0.0f, 0.07f, 0.0f, -0.1f, 200, 100, 100);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            // This chunk holds only a newline. It separates the decoration samples above from the
            // skew, scale, spacing and render samples below, none of which carry newlines here.
            strContent = CreateChunkXML("Arial", 16, "\n");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateSkewChunkXML("Arial", 16, "Text skew 15*20", 15, 20);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateChunkXML("Arial", 16, "Text Scale");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateHScaleChunkXML("Arial", 16, "Text Scale 0.5 ", 0.5f);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateHScaleChunkXML("Arial", 16, "Text Scale 2 ", 2.0f);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);


            strContent = CreateChunkXML("Arial", 16, "Text char spacing");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateCharSpacingChunkXML("Arial", 16, "Text char spacing 4.0", 4f);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateChunkXML("Arial", 16, "Text word space");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateWordSpacingChunkXML("Arial", 16, "Text word space 8.0", 8f);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Normal Mode", 1.0f, 0, 0, 0, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Stroke Mode", 0.5f, 1, 255, 0, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateTextRenderModeChunkXML("Arial", 16, "Text Render Fill Mode", 0.2f, 2, 5, 255, 0);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);

            strContent = CreateChunkXML("Arial", 16, "Image Before");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateImageChunkXML("Arial", 16, "f:\\out\\rgb.tif", 100f, 100f, 1f, 0f);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateChunkXML("Arial", 16, "Image After");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);


            strContent = CreateLineSeparatorChunkXML("Arial", 1f, 1f, 100f, 16, 0, 255, 120, 120);
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
            strContent = CreateChunkXML("Arial", 16f, "End");
            flowAreaContainer.AddChunk2FlowArea(strContent, false);
        }

        /// <summary>
        /// Builds the full showcase phrase at size 16 with leading 1.2 and a blue (0, 0, 255) font,
        /// adds it with AddPhrase2FlowArea, and returns that call's result. TestFlowArea stores the
        /// result in overFlag.
        /// </summary>
        private static int CreatePhraseTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;
            strContent = CreatePhraseXML("微软雅黑", 16, 1.2f, false, false, false, false, 0, 0, 255);

            overFlag = flowAreaContainer.AddPhrase2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// Left-alignment case. It uses the default CreateParagraphXML overload, so alignment is 0
        /// and every indent and spacing value is 0. It returns the result of AddParagraph2FlowArea.
        /// </summary>
        private static int CreateParagraphLeftAlignTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

           
            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading);

            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// The same paragraph with alignment code 1 and every other layout value zero. Only the
        /// Alignment attribute differs from the left-aligned case.
        /// </summary>
        private static int CreateParagraphCenterAlignTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 1;
            float indenetLeft = 0;
            float indentRight = 0;
            float firstLineIndent = 0;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 0;

            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading,
                alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, false);

            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// Alignment code 2, with everything else as in the centered case.
        /// </summary>
        private static int CreateParagraphRightAlignTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 2;
            float indenetLeft = 0;
            float indentRight = 0;
            float firstLineIndent = 0;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 0;

            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading,
                alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, false);

            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// Alignment code 3, with every other layout value zero.
        /// </summary>
        private static int CreateParagraphJustAlignTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 3;
            float indenetLeft = 0;
            float indentRight = 0;
            float firstLineIndent = 0;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 0;

            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading,
                alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, false);

            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// Alignment code 4, with every other layout value zero. This method and the three before
        /// it differ only in that one integer.
        /// </summary>
        private static int CreateParagraphJustAllAlignTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 4;
            float indenetLeft = 0;
            float indentRight = 0;
            float firstLineIndent = 0;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 0;

            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading,
                alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, false);

            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
            return overFlag;
        }

        /// <summary>
        /// Indent case: alignment 0, left indent 22, right indent 20, first-line indent 12, extra
        /// paragraph space 30, and zero spacing before and after. Its result drives the first flush
        /// loop in TestFlowArea, which keeps opening flow areas and calling FlushContents while the
        /// value is 2.
        /// </summary>
        private static int CreateParagraphIndentTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            string strFontName = "微软雅黑";
            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 0;
            float indenetLeft = 22;
            float indentRight = 20;
            float firstLineIndent = 12;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 30;

            strContent = CreateParagraphXML(strFontName, fFontSize, fLeading,
                alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, false);
             overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);
             return overFlag;
        }

        /// <summary>
        /// Adds eight long paragraphs, one per setting: no indent, indent 12, spacing 50 before and
        /// after, alignment 1, extra paragraph space 10, alignment 2, and two with KeepTogether
        /// true, the first of those with indents of 10. strAttrValue labels each paragraph with its
        /// setting. Each AddParagraph2FlowArea result overwrites overFlag, so only the eighth
        /// call's value reaches TestFlowArea's flush loop.
        /// </summary>
        private static int CreateParagraphSimplePropertyTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;



            string strFontName = "微软雅黑";
            string strAttrValue = "";

            float fFontSize = 16f;
            float fLeading = 1.2f;

            int alignment = 0;
            float indenetLeft = 0;
            float indentRight = 0;
            float firstLineIndent = 0;
            float spaceBefore = 0;
            float spaceAfter = 0;
            float extraParaSpace = 0;


            bool  keepTogether = false;

            strAttrValue = "缩进为0";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);


            // This block does not set alignment, which stays at its initial 0. Every later block
            // sets all eight layout variables, so nothing carries over from the paragraph before.
            indenetLeft = 12;
            indentRight = 0;
            firstLineIndent = 12;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 0;
            keepTogether = false;
            strAttrValue = "缩进为12";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);

            alignment = 0;
            indenetLeft = 0;
            indentRight = 0;
            firstLineIndent = 0;
            spaceBefore = 50;
            spaceAfter = 50;
            extraParaSpace = 0;
            keepTogether = false;
            strAttrValue = "段落间隔为50";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);


            alignment = 1;
            indenetLeft = 0;
            indentRight = 0;
            firstLineIndent = 0;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 0;
            keepTogether = false;
            strAttrValue = "居中对齐";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);



            alignment = 0;
            indenetLeft = 0;
            indentRight = 0;
            firstLineIndent = 0;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 10;
            keepTogether = false;
            strAttrValue = "额外段落间隔为10";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);


            alignment = 2;
            indenetLeft = 0;
            indentRight = 0;
            firstLineIndent = 0;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 0;
            keepTogether = false;
            strAttrValue = "居右对齐";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);


            alignment = 0;
            indenetLeft = 10;
            indentRight = 0;
            firstLineIndent = 10;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 0;
            // KeepTogether true is written as KeepTogether="1" on the paragraph's opening tag.
            keepTogether = true;
            strAttrValue = "不拆分段落#1";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);


            alignment = 0;
            indenetLeft = 0;
            indentRight = 0;
            firstLineIndent = 0;
            spaceBefore = 0;
            spaceAfter = 0;
            extraParaSpace = 0;
            keepTogether = true;
            strAttrValue = "不拆分段落#2";
            strContent = CreateSimpleParagraphXML(strFontName, fFontSize, fLeading,
                strAttrValue, alignment, indenetLeft, indentRight, firstLineIndent,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether);
            overFlag = flowAreaContainer.AddParagraph2FlowArea(strContent, false);

            return overFlag;
        }

        /// <summary>
        /// Runs sixteen table cases, each preceded by a caption chunk added with AddChunk. The
        /// cases are: total width 550 with locked width, 50% width, left, center and right
        /// alignment, spacing 30 before, spacing 30 after, single and multiple header and footer
        /// rows, skipped first header twice, skipped last footer twice, KeepTogether, SplitLate
        /// false, and ExtendLastRow. Every case builds its own property dictionary but shares one
        /// empty cellProperty, so each table gets an empty DefaultCellProperty, and a key added to
        /// it would reach every later table. The last AddTable result is returned.
        /// </summary>
        private static int CreateTableTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            strContent = CreateChunkXML("宋体", 16, "表格指定宽度类型测试(宽度550)!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty = new Dictionary<string, Object>();
            // "2 1 1 2" gives relative widths. TotalWidth is stored as 550f so that the (float)
            // cast in CreateTableXML succeeds, and LockedWidth is written as "1".
            tableProperty["WidthArray"] = "2 1 1 2";
            tableProperty["LockedWidth"] = true;
            tableProperty["TotalWidth"] = 550f;

 
            Dictionary<string, Object> cellProperty = new Dictionary<string, Object>();

            // Eight entries for four columns. The outer loop runs twice, and each pass fills four
            // consecutive slots at cell * 4 + row, so cell 1, row 3 lands in slot 7, the last one.
            string[] strCellPhraseXmlArray = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty,
                cellProperty,
               strCellPhraseXmlArray);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "表格指定宽度比例测试(比例50%)!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty2 = new Dictionary<string, Object>();
            tableProperty2["WidthArray"] = "1 1 1 1";
            // WidthPercentage must be a boxed float; 50f is written as WidthPercentage="50".
            tableProperty2["WidthPercentage"] = 50f;
     

            string[] strCellPhraseXmlArray2 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray2[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty2,
                cellProperty,
               strCellPhraseXmlArray2);
            overFlag = flowAreaContainer.AddTable(strContent);


            strContent = CreateChunkXML("宋体", 16, "表格左对齐测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty3 = new Dictionary<string, Object>();
            tableProperty3["WidthArray"] = "1 2 1 2";
            tableProperty3["WidthPercentage"] = 50f;
            // HAlignment is stored as int 0 here and as 1 and 2 in the next two cases. A float
            // would fail the (int) cast.
            tableProperty3["HAlignment"] = 0;
   

            string[] strCellPhraseXmlArray3 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray3[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty3,
                cellProperty,
               strCellPhraseXmlArray3);
            overFlag = flowAreaContainer.AddTable(strContent);



            strContent = CreateChunkXML("宋体", 16, "表格居中对齐测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty4 = new Dictionary<string, Object>();
            tableProperty4["WidthArray"] = "1 1 1 1";
            tableProperty4["HAlignment"] = 1;
            tableProperty4["WidthPercentage"] = 50f;

         
            string[] strCellPhraseXmlArray4 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray4[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty4,
                cellProperty,
               strCellPhraseXmlArray4);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "表格右对齐测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty5 = new Dictionary<string, Object>();
            tableProperty5["WidthArray"] = "1 1 1 1";
            tableProperty5["HAlignment"] = 2;
            tableProperty5["WidthPercentage"] = 50f;
 

            string[] strCellPhraseXmlArray5 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray5[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty5,
                cellProperty,
               strCellPhraseXmlArray5);
            overFlag = flowAreaContainer.AddTable(strContent);


            strContent = CreateChunkXML("宋体", 16, "表格上空白间隔齐测试(上30)!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty6 = new Dictionary<string, Object>();
            tableProperty6["WidthArray"] = "1 1 1 1";
            tableProperty6["SpacingBefore"] = 30f;

            string[] strCellPhraseXmlArray6 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray6[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty6,
                cellProperty,
               strCellPhraseXmlArray6);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "表格下空白间隔齐测试(下30)!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty7 = new Dictionary<string, Object>();
            tableProperty7["WidthArray"] = "1 1 1 1";
            tableProperty7["SpacingAfter"] = 30f;

            string[] strCellPhraseXmlArray7 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray7[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty7,
                cellProperty,
               strCellPhraseXmlArray7);
            overFlag = flowAreaContainer.AddTable(strContent);



            strContent = CreateChunkXML("宋体", 16, "单表格头表尾测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty8 = new Dictionary<string, Object>();
            tableProperty8["WidthArray"] = "1 1 1 1";
            // HeaderRows 2 and FooterRows 1 become attributes. The first two array slots hold
            // full-width spanning cells, and the eight body cells follow them.
            tableProperty8["HeaderRows"] = 2;
            tableProperty8["FooterRows"] = 1;

            // The array size is 4 * 2 + 2 = 10. Slots 0 and 1 take the spanning cells, and the
            // body loop offsets every index by 2, so cell 1, row 3 goes to 1 * 4 + 3 + 2 = 9, the
            // last slot.
            string[] strCellPhraseXmlArray8 = new string[4 * 2 + 2];
            string strHeaderValue = CreateSimplePhraseXML("表头", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray8[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            strHeaderValue = CreateSimplePhraseXML("表尾", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray8[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray8[cell * 4 + row + 2] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty8,
                cellProperty,
               strCellPhraseXmlArray8);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "多表格头表尾测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty9 = new Dictionary<string, Object>();
            tableProperty9["WidthArray"] = "1 2 2 1";
            // HeaderRows 5 and FooterRows 3 add up to the five spanning cells written to slots 0
            // to 4 before the body.
            tableProperty9["HeaderRows"] = 5;
            tableProperty9["FooterRows"] = 3;

            // 4 * 10 + 5 = 45 slots: five spanning cells, then ten passes of four body cells at
            // cell * 4 + row + 5, ending at 9 * 4 + 3 + 5 = 44.
            string[] strCellPhraseXmlArray9 = new string[4 * 10 + 5];
            strHeaderValue = CreateSimplePhraseXML("表头#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray9[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            strHeaderValue = CreateSimplePhraseXML("表头#2", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray9[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);

            strHeaderValue = CreateSimplePhraseXML("表尾#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray9[2] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            strHeaderValue = CreateSimplePhraseXML("表尾#2", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray9[3] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            strHeaderValue = CreateSimplePhraseXML("表尾#3", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray9[4] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 10; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray9[cell * 4 + row + 5] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty9,
                cellProperty,
               strCellPhraseXmlArray9);
            overFlag = flowAreaContainer.AddTable(strContent);



            strContent = CreateChunkXML("宋体", 16, "跳过第一个表格头测试#1(目前有错误, 后继对象计算时,Y方向错误)!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty10 = new Dictionary<string, Object>();
            tableProperty10["WidthArray"] = "1 2 2 1";
            tableProperty10["HeaderRows"] = 2;
            tableProperty10["FooterRows"] = 1;
            // SkipFirstHeader is true. This case and the next differ only in the number of body
            // passes, 10 against 40.
            tableProperty10["SkipFirstHeader"] = true;

            string[] strCellPhraseXmlArray10 = new string[4 * 10 + 2];
            strHeaderValue = CreateSimplePhraseXML("表头#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray10[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);

            strHeaderValue = CreateSimplePhraseXML("表尾#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray10[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 10; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray10[cell * 4 + row + 2] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty10,
                cellProperty,
               strCellPhraseXmlArray10);
            overFlag = flowAreaContainer.AddTable(strContent);


            strContent = CreateChunkXML("宋体", 16, "跳过第一个表格头测试#2(目前有错误, 后继对象计算时,Y方向错误)!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty11 = new Dictionary<string, Object>();
            tableProperty11["WidthArray"] = "1 2 2 1";
            tableProperty11["HeaderRows"] = 2;
            tableProperty11["FooterRows"] = 1;
            tableProperty11["SkipFirstHeader"] = true;

            // 4 * 40 + 2 = 162 slots, with the last body cell at 39 * 4 + 3 + 2 = 161.
            string[] strCellPhraseXmlArray11 = new string[4 * 40 + 2];
            strHeaderValue = CreateSimplePhraseXML("表头#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray11[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);

            strHeaderValue = CreateSimplePhraseXML("表尾#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray11[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 40; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray11[cell * 4 + row + 2] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty11,
                cellProperty,
               strCellPhraseXmlArray11);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "跳过最后一个表格尾部测试#1(目前有错误, 后继对象计算时,Y方向错误)!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty12 = new Dictionary<string, Object>();
            tableProperty12["WidthArray"] = "1 2 2 1";
            tableProperty12["HeaderRows"] = 2;
            tableProperty12["FooterRows"] = 1;
            // SkipLastFooter is true, with 10 body passes here and 65 in the next case.
            tableProperty12["SkipLastFooter"] = true;

            string[] strCellPhraseXmlArray12 = new string[4 * 10 + 2];
            strHeaderValue = CreateSimplePhraseXML("表头#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray12[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);

            strHeaderValue = CreateSimplePhraseXML("表尾#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray12[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 10; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray12[cell * 4 + row + 2] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty12,
                cellProperty,
               strCellPhraseXmlArray12);
            overFlag = flowAreaContainer.AddTable(strContent);


            strContent = CreateChunkXML("宋体", 16, "跳过最后一个表格尾部测试#2(目前有错误, 后继对象计算时,Y方向错误)!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty13 = new Dictionary<string, Object>();
            tableProperty13["WidthArray"] = "1 2 2 1";
            tableProperty13["HeaderRows"] = 2;
            tableProperty13["FooterRows"] = 1;
            tableProperty13["SkipLastFooter"] = true;

            // 4 * 65 + 2 = 262 slots, with the last body cell at 64 * 4 + 3 + 2 = 261.
            string[] strCellPhraseXmlArray13 = new string[4 * 65 + 2];
            strHeaderValue = CreateSimplePhraseXML("表头#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray13[0] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);

            strHeaderValue = CreateSimplePhraseXML("表尾#1", "微软雅黑", 12f, 1.2f);
            strCellPhraseXmlArray13[1] = CreateSimplePhraseCellXML(strHeaderValue, 1, 4);
            for (int cell = 0; cell < 65; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray13[cell * 4 + row + 2] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty13,
                cellProperty,
               strCellPhraseXmlArray13);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "表格尽可能保持在一个页面中测试(该功能只在PdfDocument中实现, 在ColumnText中并没有实现, 参见AddPTable方法)!\n", false, false, false, false, 255, 0, 0);
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty14 = new Dictionary<string, Object>();
            tableProperty14["WidthArray"] = "1 2 2 1";
            // KeepTogether is true. The body cells use a size-24 font, and four passes of four
            // cells fill all 16 slots at cell * 4 + row.
            tableProperty14["KeepTogether"] = true;

            string[] strCellPhraseXmlArray14 = new string[4 * 4];

            for (int cell = 0; cell < 4; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 24f, 1.2f);

                    strCellPhraseXmlArray14[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty14,
                cellProperty,
               strCellPhraseXmlArray14);
            overFlag = flowAreaContainer.AddTable(strContent);


            strContent = CreateChunkXML("宋体", 16, "Cell单元内的内容允许拆分测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty15 = new Dictionary<string, Object>();
            tableProperty15["WidthArray"] = "1 2 2 1";
            // SplitLate is stored as false and written as SplitLate="0". The key's presence is
            // what matters, since a missing key writes no attribute at all.
            tableProperty15["SplitLate"] = false;

            string[] strCellPhraseXmlArray15 = new string[4 * 20];

            for (int cell = 0; cell < 20; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    // Each body cell holds a label followed by nine repeated words, longer than
                    // the labels in the other cases, over 20 passes of four cells.
                    string strCellValue = string.Format("单元格 {0} , {1} 两行 两行 两行 两行 两行 两行 两行 两行 两行", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "微软雅黑", 12f, 1.2f);

                    strCellPhraseXmlArray15[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty15,
                cellProperty,
               strCellPhraseXmlArray15);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateChunkXML("宋体", 16, "最后一个单元格扩展到页面尾部测试!\n");
            flowAreaContainer.AddChunk(strContent);

            Dictionary<string, Object> tableProperty16 = new Dictionary<string, Object>();
            tableProperty16["WidthArray"] = "1 2 2 1";
            // ExtendLastRow is true, on a short table of eight cells.
            tableProperty16["ExtendLastRow"] = true;

            string[] strCellPhraseXmlArray16 = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray16[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }


            strContent = CreateTableXML(tableProperty16,
                cellProperty,
               strCellPhraseXmlArray16);
            overFlag = flowAreaContainer.AddTable(strContent);

            return overFlag;
        }

        /// <summary>
        /// Builds four tables with the same 2 × 4 layout, each after a caption phrase added with
        /// AddPhrase: text-phrase cells with widths {1, 2, 2, 1}, then image cells, paragraph cells
        /// and nested-table cells with four equal widths. The one strCellPhraseXmlArray is reused
        /// for all four tables. Every loop overwrites all eight slots before CreateSimpleTableXML
        /// reads them, so no cell from an earlier table survives. The last AddTable result is
        /// returned.
        /// </summary>
        private static int CreateSimpleTableTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;

            strContent = CreateSimplePhraseXML("Simple Phrase Table!", "Arial", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);

           
            float[] widthArray = {1f,2f,2f,1f};

            string[] strCellPhraseXmlArray = new string[4 * 2];
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellPhraseValue = CreateSimplePhraseXML(strCellValue, "Arial", 12f, 1.2f);

                    strCellPhraseXmlArray[cell * 4 + row] = CreateSimplePhraseCellXML(strCellPhraseValue);
                }
            }

            strContent = CreateSimpleTableXML(widthArray, strCellPhraseXmlArray);
            overFlag = flowAreaContainer.AddTable(strContent);

            // widthArray is replaced by four equal widths, which stay in use for the image,
            // paragraph and nested-table tables.
            widthArray = new float[] { 1f, 1f, 1f, 1f };

            strContent = CreateSimplePhraseXML("Simple Image Table!", "Arial", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);

            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);


                    // Every image cell uses the same settings: a 100 × 100 fit box with 2 before
                    // and 2 after.
                    string strCellImageValue = CreateImageXml("f:\\out\\rgb.tif",
                  100, 100, 2f, 2f);

                    strCellPhraseXmlArray[cell * 4 + row] = CreateSimpleImageCellXML(strCellImageValue);



                }
            }

            strContent = CreateSimpleTableXML(widthArray, strCellPhraseXmlArray);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateSimplePhraseXML("Simple Paragraph Table!", "Arial", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);

                    string strCellParagraphValue = CreateSimpleTextParagraphXML("微软雅黑", 12f, 1.2f,
                        "段落内容");
                    
                    strCellPhraseXmlArray[cell * 4 + row] = CreateSimpleParagraphCellXML(strCellParagraphValue);

                }
            }

            strContent = CreateSimpleTableXML(widthArray, strCellPhraseXmlArray);
            overFlag = flowAreaContainer.AddTable(strContent);

            strContent = CreateSimplePhraseXML("Simple Nest Table!", "Arial", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);
            for (int cell = 0; cell < 2; cell++)
            {
                for (int row = 0; row < 4; row++)
                {

                    string strCellContent = string.Format("主单元 {0}* {1}", cell + 1, row + 1);
                    // Each outer cell holds a complete 2 × 2 table whose inner texts start with
                    // this cell's label, so the markup nests a Table inside a Cell inside a Table.
                    string strCellTable = CreateSimpleNestTableXML(strCellContent);
                    
                    strCellPhraseXmlArray[cell * 4 + row] = CreateSimpleTableCellXML(strCellTable);

                }
            }

            strContent = CreateSimpleTableXML(widthArray, strCellPhraseXmlArray);
            overFlag = flowAreaContainer.AddTable(strContent);

            // A closing caption phrase is added after the nested-table table and before the result
            // is returned.
            strContent = CreateSimplePhraseXML("简单表格类型测试!", "宋体", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);


            return overFlag;
        }

        /// <summary>
        /// Adds two caption phrases with AddPhrase and returns the initial overFlag value of 0.
        /// </summary>
        private static int CreateTableCellTest(FlowAreaContainer flowAreaContainer)
        {
            String strContent = "";
            int overFlag = 0;


            strContent = CreateSimplePhraseXML("Simple Phrase Table!", "Arial", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);

       

            strContent = CreateSimplePhraseXML("简单表格类型测试!", "宋体", 16f, 1.1f);
            flowAreaContainer.AddPhrase(strContent);

            return overFlag;
        }

        /// <summary>
        /// Self-closing PDFBkImage element naming a PDF file, a page number, and a target width,
        /// height and center point. The page number is written as given; the only caller passes 1.
        /// </summary>
        private static string CreatePdfImageXML(string strPdfFile, int nPageIndex, float fWidth, float fHeight, float fCenterX, float fCenterY)
        {
            StringBuilder resultBuiler = new StringBuilder();
            resultBuiler.Append("<PDFBkImage");
            resultBuiler.Append(" FileName=\"").Append(strPdfFile).Append("\"");


            string strValue = " PageNum=\"{0}\" Width=\"{1}\" Height=\"{2}\" CenterX=\"{3}\" CenterY=\"{4}\"";
            string strImageInfoXML;
            strImageInfoXML = string.Format(strValue, nPageIndex, fWidth, fHeight, fCenterX, fCenterY);
            resultBuiler.Append(strImageInfoXML).Append("/>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Places one page of a PDF file in a 575 × 822 area. The center is half of each dimension,
        /// (287.5, 411). Returns the result of AddPDF2FlowArea.
        /// </summary>
        private static int CreatePdfImageTest(FlowAreaContainer flowAreaContainer)
        {
            int overFlag = 0;
            string strContent = "";


            float imagWidth = 575f;
            float imageHeight = 822f;
            float fCenterX = imagWidth / 2;
            float fCenterY = imageHeight / 2;
            strContent = CreatePdfImageXML("f:\\out\\mediabox.pdf", 1, imagWidth, imageHeight, fCenterX, fCenterY);
            overFlag = flowAreaContainer.AddPDF2FlowArea(strContent);
            return overFlag;
        }


        /// <summary>
        /// List item with every layout value zero and both symbol flags off.
        /// </summary>
        private static string CreateListItemXML(string strFontName, float fFontSize,float fLeading,
            string strContents)
        {

            return CreateListItemXML(strFontName, fFontSize, fLeading, strContents,
              0, 0, 0, 0, 0, 0, 0, false, false, false
             );
        }

        /// <summary>
        /// ListItem element. It carries the paragraph attributes (leading, alignment, indents,
        /// spacing, KeepTogether) plus bListSymbol and bAutoIndent as "1" or "0". Its body is a
        /// plain font, a background chunk when bListSymbol is true, and a chunk carrying
        /// strContents at size 12. The attribute names keep their b prefixes as written. The
        /// content chunk always comes last.
        /// </summary>
        private static string CreateListItemXML(string strFontName, float fFontSize,float fLeading,
            string strContents,
            int alignment, float indenetLeft, float indentRight, float firstLineIndent,
            float spaceBefore, float spaceAfter, float extraParaSpace, bool keepTogether,
            bool bListSymbol,bool bAutoIndent)
        {

            StringBuilder resultBuiler = new StringBuilder();

            resultBuiler.Append("<ListItem ");


            string strValue = "Leading=\"{0}\"  Alignment=\"{1}\"  IndentLeft=\"{2}\" IndentRight=\"{3}\" FirstLineIndent=\"{4}\"";

            string strParagraphXML;
            strParagraphXML = string.Format(strValue, 
                fLeading,alignment, indenetLeft, indentRight, firstLineIndent);
            resultBuiler.Append(strParagraphXML);

            strValue = " SpaceBefore=\"{0}\"  SpaceAfter=\"{1}\"  ExtraParaSpace=\"{2}\" KeepTogether=\"{3}\" ";
            strParagraphXML = string.Format(strValue,
                spaceBefore, spaceAfter, extraParaSpace, keepTogether ? "1" : "0"
                );
            resultBuiler.Append(strParagraphXML);

            strParagraphXML = string.Format(" bListSymbol=\"{0}\"  bAutoIndent=\"{1}\" ",
                bListSymbol ? "1" : "0", bAutoIndent ? "1" : "0");
            resultBuiler.Append(strParagraphXML);

            resultBuiler.Append(">");

            string strFont = CreateFontXML(strFontName, fFontSize);
            resultBuiler.Append(strFont);

            if (bListSymbol)
            {
                string strChunkXML = CreateBackGroundChunkXML("Arial", 16, "SYMBOL\n", 0f, 0f, 0f, 0f, 200, 10, 125);
                resultBuiler.Append(strChunkXML);
            }

            string strHeaderValue = CreateChunkXML("微软雅黑", 12f, strContents);
            resultBuiler.Append(strHeaderValue);

           
            resultBuiler.Append("</ListItem>");
            string result = resultBuiler.ToString();
            return result;
        }

        /// <summary>
        /// Type 0 list. The numbered, lettered and lowercase flags are written as given.
        /// CreateListTest passes (true, false, false), (false, true, false) and (false, true,
        /// true). Everything else uses the shared defaults: no autoindent, First 1, empty pre and
        /// post symbols, no symbol chunk, zero indentation.
        /// </summary>
        private static string CreateNormalListXML(bool bNumbered, bool bLettered, bool bLowercase, float fSymbolIndent)
        {
            return CreateListXML(0, bNumbered, bLettered, bLowercase, fSymbolIndent,
               false, false, 1, "", "", false,
               0.0f, 0.0f, 0, 0
                );
        }

        /// <summary>
        /// Type 1 list, where only the lowercase flag and the symbol indent vary.
        /// </summary>
        private static string CreateRomanListXML(bool bLowercase, float fSymbolIndent)
        {
            return CreateListXML(1, false, false, bLowercase, fSymbolIndent,
               false, false, 1, "", "", false,
               0.0f, 0.0f, 0, 0
                );
        }

        /// <summary>
        /// Type 2 list, with the same defaults as the type 1 wrapper.
        /// </summary>
        private static string CreateGreekListXML(bool bLowercase, float fSymbolIndent)
        {
            return CreateListXML(2, false, false, bLowercase, fSymbolIndent,
               false, false, 1, "", "", false,
               0.0f, 0.0f, 0, 0
                );
        }

        /// <summary>
        /// Type 3 list. nNumberType is written as NumberType; CreateListTest passes 0 through 3 in
        /// turn. CharNumber stays 0.
        /// </summary>
        private static string CreateDingBatsNumberListXML(float fSymbolIndent, int nNumberType)
        {
            return CreateListXML(3, false, false, false, fSymbolIndent,
               false, false, 1, "", "", false,
               0.0f, 0.0f, nNumberType, 0
                );
        }

        /// <summary>
        /// Type 4 list. nCharNumber is written as CharNumber; the tests pass 42 and 43. NumberType
        /// stays 0.
        /// </summary>
        private static string CreateDingBatsListXML(float fSymbolIndent, int nCharNumber)
        {
            return CreateListXML(4, false, false, false, fSymbolIndent,
               false, false, 1, "", "", false,
               0.0f, 0.0f, 0, nCharNumber
                );
        }

        /// <summary>
        /// Writes a List element whose fifteen parameters map one to one onto attributes in three
        /// groups. Booleans are written as "1" or "0", and the PreSymbol and PostSymbol strings are
        /// appended as given. A background chunk follows when bListSymbol is true, then four list
        /// items with fixed labels. Every wrapper above passes First 1, empty symbols and zero
        /// indentation, so only the type, style flags, symbol indent, NumberType and CharNumber
        /// vary between them.
        /// </summary>
        private static string CreateListXML(int nType, bool bNumbered, bool bLettered, bool bLowercase, float fSymbolIndent,
           bool bAutoindent, bool bAlignindent, int nFirst, string strPreSymbol, string strPostSymbol, bool bListSymbol,
           float fIndentationLeft, float fIndentationRight, int nNumberType, int nCharNumber)
        {
            StringBuilder listBuiler = new StringBuilder();

            listBuiler.Append("<List ");


            string strValue = "Type=\"{0}\"  Numbered=\"{1}\"  Lettered=\"{2}\" Lowercase=\"{3}\" SymbolIndent=\"{4}\" ";

            string strListXML;
            strListXML = string.Format(strValue, nType, bNumbered ? "1" : "0", bLettered ? "1" : "0", bLowercase ? "1" : "0", fSymbolIndent);
            listBuiler.Append(strListXML);

            strValue = "Autoindent=\"{0}\"  Alignindent=\"{1}\"  First=\"{2}\" PreSymbol=\"{3}\" PostSymbol=\"{4}\" ";
            strListXML = string.Format(strValue, bAutoindent ? "1" : "0", bAlignindent ? "1" : "0", nFirst, strPreSymbol, strPostSymbol);
            listBuiler.Append(strListXML);

            strValue = "ListSymbol=\"{0}\"  IndentationLeft=\"{1}\"  IndentationRight=\"{2}\" NumberType=\"{3}\" CharNumber=\"{4}\" ";
            strListXML = string.Format(strValue, bListSymbol ? "1" : "0", fIndentationLeft, fIndentationRight, nNumberType, nCharNumber);
            listBuiler.Append(strListXML);

            listBuiler.Append(">");

            if (bListSymbol)
            {
                string strChunkXML = CreateBackGroundChunkXML("Arial", 16, "symbol\n", 0f, 0f, 0f, 0f, 200, 10, 125);
                listBuiler.Append(strChunkXML);
            }
            // Four items regardless of type, with the loop index 0 to 3 in each item's text.
            for (int cell = 0; cell < 4; cell++)
            {
                string strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目#{0}", cell));
                listBuiler.Append(strListItemXML);
            }


            listBuiler.Append("</List>");
            string result = listBuiler.ToString();
            return result;

        }


        /// <summary>
        /// Builds a chain of twelve lists, each nested inside the one before, plus one sibling
        /// list. The outer list (Numbered="1") gets four items. Inside it, in order, are Lettered,
        /// Lettered lowercase, Type 1, Type 1 lowercase, Type 2, Type 2 lowercase, Type 3 with
        /// NumberType 0, 1, 2 and 3, and Type 4 with CharNumber 42, each with four items of its
        /// own. The outer list then gets a separate type 4 list and is closed. The chain's opening
        /// tags are written by hand and lack the Autoindent, First and indentation attributes that
        /// CreateListXML writes.
        /// </summary>
        private static string CreateNestListXML()
        {
            string strListItemXML = "";
            string strValue = "";

            StringBuilder listBuiler = new StringBuilder();
            listBuiler.Append("<List");
            strValue = " Type=\"0\"  Numbered=\"1\"  Lettered=\"0\" Lowercase=\"0\" SymbolIndent=\"12\" ";
            listBuiler.Append(strValue);
            listBuiler.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目数字#{0}", cell));
                listBuiler.Append(strListItemXML);
            }

            // Despite its name, the numberedList builder holds the Lettered="1", Lowercase="0"
            // list, which is the second level of the chain.
            StringBuilder numberedList = new StringBuilder();
            numberedList.Append("<List");
            strValue = " Type=\"0\"  Numbered=\"0\"  Lettered=\"1\" Lowercase=\"0\" SymbolIndent=\"12\" ";
            numberedList.Append(strValue);
            numberedList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目字母大写#{0}", cell));
                numberedList.Append(strListItemXML);
            }

            StringBuilder lowerCaseList = new StringBuilder();
            lowerCaseList.Append("<List");
            strValue = " Type=\"0\"  Numbered=\"0\"  Lettered=\"1\" Lowercase=\"1\" SymbolIndent=\"12\" ";
            lowerCaseList.Append(strValue);
            lowerCaseList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目字母小写#{0}", cell));
                lowerCaseList.Append(strListItemXML);
            }

            StringBuilder romanList = new StringBuilder();
            romanList.Append("<List");
            strValue = " Type=\"1\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"0\" SymbolIndent=\"12\" ";
            romanList.Append(strValue);
            romanList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目罗马数字大写#{0}", cell));
                romanList.Append(strListItemXML);
            }

            StringBuilder romanLowerCaseList = new StringBuilder();
            romanLowerCaseList.Append("<List");
            strValue = " Type=\"1\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"12\" ";
            romanLowerCaseList.Append(strValue);
            romanLowerCaseList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目罗马数字大写#{0}", cell));
                romanLowerCaseList.Append(strListItemXML);
            }

            StringBuilder greekList = new StringBuilder();
            greekList.Append("<List");
            strValue = " Type=\"2\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"0\" SymbolIndent=\"24\" ";
            greekList.Append(strValue);
            greekList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目希腊字母大写#{0}", cell));
                greekList.Append(strListItemXML);
            }

            StringBuilder greekLowerCaseList = new StringBuilder();
            greekLowerCaseList.Append("<List");
            strValue = " Type=\"2\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"24\" ";
            greekLowerCaseList.Append(strValue);
            greekLowerCaseList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目希腊字母小写#{0}", cell));
                greekLowerCaseList.Append(strListItemXML);
            }

            StringBuilder dingBatsNumList0 = new StringBuilder();
            dingBatsNumList0.Append("<List");
            strValue = " Type=\"3\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"0\" SymbolIndent=\"12\" NumberType=\"0\" ";
            dingBatsNumList0.Append(strValue);
            dingBatsNumList0.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目DingBatsNum#{0}", cell));
                dingBatsNumList0.Append(strListItemXML);
            }

            StringBuilder dingBatsNumList1 = new StringBuilder();
            dingBatsNumList1.Append("<List");
            // From this level down, the lists carry Lowercase="1" alongside their NumberType.
            strValue = " Type=\"3\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"12\" NumberType=\"1\" ";
            dingBatsNumList1.Append(strValue);
            dingBatsNumList1.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目DingBatsNum#{0}", cell));
                dingBatsNumList1.Append(strListItemXML);
            }

            StringBuilder dingBatsNumList2 = new StringBuilder();
            dingBatsNumList2.Append("<List");
            strValue = " Type=\"3\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"12\" NumberType=\"2\" ";
            dingBatsNumList2.Append(strValue);
            dingBatsNumList2.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目DingBatsNum#{0}", cell));
                dingBatsNumList2.Append(strListItemXML);
            }

            StringBuilder dingBatsNumList3 = new StringBuilder();
            dingBatsNumList3.Append("<List");
            strValue = " Type=\"3\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"12\" NumberType=\"3\" ";
            dingBatsNumList3.Append(strValue);
            dingBatsNumList3.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目DingBatsNum#{0}", cell));
                dingBatsNumList3.Append(strListItemXML);
            }

            StringBuilder dingBatsList = new StringBuilder();
            dingBatsList.Append("<List");
            strValue = " Type=\"4\"  Numbered=\"0\"  Lettered=\"0\" Lowercase=\"1\" SymbolIndent=\"12\" CharNumber=\"42\" ";
            dingBatsList.Append(strValue);
            dingBatsList.Append(">");
            for (int cell = 0; cell < 4; cell++)
            {
                strListItemXML = CreateListItemXML("微软雅黑", 12f, 1.2f, string.Format("列表项目DingBats#{0}", cell));
                dingBatsList.Append(strListItemXML);
            }
            // The chain is closed from the inside out. Each inner builder gets its end tag, is
            // appended whole to its parent, and only then does the parent get its own end tag. The
            // parent receives the child's text as it stands at the moment of the append, so
            // appending a child before its end tag would leave it unclosed.
            dingBatsList.Append("</List>");

            dingBatsNumList3.Append(dingBatsList);
            dingBatsNumList3.Append("</List>");

            dingBatsNumList2.Append(dingBatsNumList3);
            dingBatsNumList2.Append("</List>");

            dingBatsNumList1.Append(dingBatsNumList2);
            dingBatsNumList1.Append("</List>");

            dingBatsNumList0.Append(dingBatsNumList1);
            dingBatsNumList0.Append("</List>");

            greekLowerCaseList.Append(dingBatsNumList0);
            greekLowerCaseList.Append("</List>");

            greekList.Append(greekLowerCaseList);
            greekList.Append("</List>");

            romanLowerCaseList.Append(greekList);
            romanLowerCaseList.Append("</List>");

            romanList.Append(romanLowerCaseList);
            romanList.Append("</List>");

            lowerCaseList.Append(romanList);
            lowerCaseList.Append("</List>");

            numberedList.Append(lowerCaseList);
            numberedList.Append("</List>");

            // numberedList, now holding the whole closed chain, becomes a child of the outer list
            // after that list's four items. The outer list is still open at this point.
            listBuiler.Append(numberedList);


            // A standalone type 4 list with CharNumber 42 becomes the outer list's last child.
            // Only after it is the outer List closed.
            strValue = CreateDingBatsListXML( 12f,42);
            listBuiler.Append(strValue);


            listBuiler.Append("</List>");
            strValue = listBuiler.ToString();
            return strValue;
        }

        /// <summary>
        /// Adds twelve separate lists, one AddList call each. The calls cover three type 0
        /// variants, type 1 with indent 24 and then lowercase with 12, type 2 plain and lowercase
        /// at 24, type 3 with NumberType 0 to 3, and type 4 with CharNumber 42. Only the last
        /// AddList result is returned.
        /// </summary>
        private static int CreateListTest(FlowAreaContainer flowAreaContainer)
        {
            int overFlag = 0;
            string strContent = "";

            strContent = CreateNormalListXML(true, false, false,12f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateNormalListXML(false, true, false,12f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateNormalListXML(false, true, true,12f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateRomanListXML( false,24f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateRomanListXML( true, 12f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateGreekListXML(false, 24f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateGreekListXML(true, 24f);

            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateDingBatsNumberListXML(24f, 0);
            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateDingBatsNumberListXML(24f, 1);
            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateDingBatsNumberListXML(24f, 2);
            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateDingBatsNumberListXML(24f, 3);
            overFlag = flowAreaContainer.AddList(strContent);

            strContent = CreateDingBatsListXML(12f, 42);
            overFlag = flowAreaContainer.AddList(strContent);
            return overFlag;
        }

        /// <summary>
        /// Adds the nested list from CreateNestListXML, then a separate type 4 list with CharNumber
        /// 43, and returns the second AddList result.
        /// </summary>
        private static int CreateListTest2(FlowAreaContainer flowAreaContainer)
        {
            int overFlag = 0;
            string strContent = "";

            strContent = CreateNestListXML();

            overFlag = flowAreaContainer.AddList(strContent);


            strContent = CreateDingBatsListXML(12f, 43);
            overFlag = flowAreaContainer.AddList(strContent);
            return overFlag;
        }

        #region page xml test
        /// <summary>
        /// Writes the test page description with an XmlWriter into a StringBuilder, indented with
        /// four spaces, and returns the text. BuildPageXML writes the whole Page element inside the
        /// DocPage root. The root's end tag is not written explicitly; the writer adds it when it
        /// is closed at the end of the using block. That is why the string is read only after the
        /// block.
        /// </summary>
        private static string BuildDocPageXML()
        {
            string vDocPageXML = "";

            StringBuilder contentsBuf = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Indentation puts whitespace between elements. TestPage loads this text with
            // PreserveWhitespace true, so that whitespace comes back as extra nodes beside the
            // real children.
            settings.IndentChars = "    ";

            using (XmlWriter writer = XmlWriter.Create(contentsBuf, settings))
            {
                writer.WriteStartElement("DocPage");

                // page xml
                BuildPageXML(writer);
                writer.Flush();
            }

            vDocPageXML = contentsBuf.ToString();
            return vDocPageXML;
        }

        /// <summary>
        /// Page element of 595 × 842 with margin "10 10 10 10". The single FlowArea inside it is
        /// sized to fit within those margins.
        /// </summary>
        private static void BuildPageXML(XmlWriter writer)
        {
            writer.WriteStartElement("Page");
            writer.WriteAttributeString("Width", "595");
            writer.WriteAttributeString("Height", "842");
            writer.WriteAttributeString("Margin", "10 10 10 10");



            BuildFlowAreaXML(writer);
            // End Page
            writer.WriteEndElement();
        }
        /// <summary>
        /// FlowArea of 575 × 822 at (10, 10), which is the page size minus a 10-unit margin on each
        /// side: 595 − 2 × 10 = 575 and 842 − 2 × 10 = 822. Its children are written in order: a
        /// PDF image, two text chunks around an image chunk, a phrase, then a table. TestPage
        /// dispatches them in that same order.
        /// </summary>
        private static void BuildFlowAreaXML(XmlWriter writer)
        {
            writer.WriteStartElement("FlowArea");
            writer.WriteAttributeString("Width", "575");
            writer.WriteAttributeString("Height", "822");
            writer.WriteAttributeString("PosX", "10");
            writer.WriteAttributeString("PosY", "10");

            BuildPDFImageXML(writer);

            // The first text chunk turns underline on and the second turns strike-through on, so
            // both decoration branches of BuildChunkXML run.
            BuildChunkXML(writer, "微软雅黑", 16f, "Chunk Test#1!!!", true, false, 255, 0, 125);
            BuildImageChunkXML(writer);
            BuildChunkXML(writer, "微软雅黑", 16f, "Chunk测试#2!!!", false, true, 255, 125, 0);

            BuildPhraseXML(writer, "微软雅黑", 16f, "中华人民共和国\n");
            BuildParagraphXML(writer);

            BuildTableXML(writer);
            // End flowarea
            writer.WriteEndElement();
        }

        /// <summary>
        /// PDFImage element filling the flow area: width 575, height 822, and a center of (287.5,
        /// 411), computed as half of each size and formatted with float.ToString.
        /// </summary>
        private static void BuildPDFImageXML(XmlWriter writer)
        {
            writer.WriteStartElement("PDFImage");
            writer.WriteAttributeString("FileName", "f:\\out\\200_Number.pdf");
            writer.WriteAttributeString("PageNum", "1");
            writer.WriteAttributeString("Width", "575");
            writer.WriteAttributeString("Height", "822");
            writer.WriteAttributeString("CenterX", (575*1.0f/2).ToString());
            writer.WriteAttributeString("CenterY", (822*1.0f/2).ToString());

             writer.WriteEndElement();
        }

        /// <summary>
        /// Fixed Image element with a 100 × 100 fit box and 10 before and after. It is written as
        /// the only child of the image chunk.
        /// </summary>
        private static void BuildImageXML(XmlWriter writer)
        {
            writer.WriteStartElement("Image");
            writer.WriteAttributeString("FileName", "f:\\out\\rgb.tif");
            writer.WriteAttributeString("ScaleFitWidth", "100");
            writer.WriteAttributeString("ScaleFitHeight", "100");
            writer.WriteAttributeString("SpaceBefore", "10");
            writer.WriteAttributeString("SpaceAfter", "10");
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Black color shortcut, used for strokes and strike-through.
        /// </summary>
        private static void BuildColorXML(XmlWriter writer)
        {
            BuildColorXML(writer, 0, 0, 0);
        }

        /// <summary>
        /// XmlWriter counterpart of CreateColorXML: Type 0, RGB from the arguments, and a fixed
        /// CMYK value. Here that value is "0 0 0 100", where the string builder writes "100 0 0 0".
        /// </summary>
        private static void BuildColorXML(XmlWriter writer, int red, int green, int blue)
        {
            writer.WriteStartElement("Color");
            writer.WriteAttributeString("Type", "0");
            writer.WriteAttributeString("RGB", string.Format("{0} {1} {2}", red, green, blue));
            writer.WriteAttributeString("CMYK", "0 0 0 100");
            writer.WriteEndElement();
        }

        private static void BuildFontXML(XmlWriter writer)
        {
            BuildFontXML(writer, "Arial", 16);
        }

        /// <summary>
        /// Plain black font shortcut that forwards color 0, 0, 0.
        /// </summary>
        private static void BuildFontXML(XmlWriter writer, string strFontName, float fSize)
        {
             BuildFontXML(writer, strFontName, fSize,0, 0, 0);
        }


        /// <summary>
        /// Font element with all four style flags written as "0" and a nested color. In this path,
        /// decoration is carried by the chunk's own attributes and child elements, not by the font.
        /// </summary>
        private static void BuildFontXML(XmlWriter writer, string strFontName, float fSize, int red, int green, int blue)
        {
            writer.WriteStartElement("Font");
            writer.WriteAttributeString("Name", strFontName);
            writer.WriteAttributeString("Size", fSize.ToString());
            writer.WriteAttributeString("Bold", "0");
            writer.WriteAttributeString("Italic", "0");
            writer.WriteAttributeString("Underline", "0");
            writer.WriteAttributeString("Strikethrough", "0");

            BuildColorXML(writer,red,green,blue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Border with a stroke color and no fill.
        /// </summary>
        private static void BuildBorderXML(XmlWriter writer, int nType)
        {
            BuildBorderXML(writer, nType, true, false);
        }
        /// <summary>
        /// Border of width 0.5 and the given type. A black stroke Color comes first when bStroke is
        /// set, and a (220, 200, 200) fill Color second when bFill is set, the same order
        /// CreateBorderXML uses.
        /// </summary>
        private static void BuildBorderXML(XmlWriter writer, int nType, bool bStroke, bool bFill)
        {
            writer.WriteStartElement("Border");
            writer.WriteAttributeString("Width", "0.5");
            writer.WriteAttributeString("Type", nType.ToString());
            writer.WriteAttributeString("StrokeColor", bStroke ? "1" : "0");
            writer.WriteAttributeString("FillColor", bFill ? "1" : "0");

            if (bStroke)
            {
                BuildColorXML(writer);
            }
            if (bFill)
            {
                BuildColorXML(writer, 220, 200, 200);
            }
            writer.WriteEndElement();
        }

        private static void BuildChunkXML(XmlWriter writer, string strContents)
        {
           
            BuildChunkXML(writer, "Arial", 16, strContents, false, false, 0, 0, 0);
        }

        /// <summary>
        /// Chunk whose only child is an Image element. It has no Font and no S text.
        /// </summary>
        private static void BuildImageChunkXML(XmlWriter writer)
        {
            writer.WriteStartElement("Chunk");
            writer.WriteAttributeString("Image", "1");
            BuildImageXML(writer);
            // End Chunk
            writer.WriteEndElement();
        }

        private static void BuildChunkXML(XmlWriter writer, string strFontName, float fFontSize, string strContents)
        {
            BuildChunkXML(writer, strFontName, fFontSize, strContents, false, false, 0, 0, 0);
        }

        /// <summary>
        /// XmlWriter chunk. UnderLine and StrikeThrough are always written as attributes, "1" or
        /// "0". Then come the font, the text, and for each flag that is true a decoration child
        /// holding only a color: (220, 200, 200) for underline, black for strike-through. These
        /// children carry no thickness or position attributes.
        /// </summary>
        private static void BuildChunkXML(XmlWriter writer, string strFontName, float fFontSize, string strContents, bool bUnderLine, bool bStrikeThrough, int red, int green, int blue)
        {


            writer.WriteStartElement("Chunk");
            writer.WriteAttributeString("UnderLine", bUnderLine ? "1" : "0");
            writer.WriteAttributeString("StrikeThrough", bStrikeThrough ? "1" : "0");

            BuildFontXML(writer, strFontName, fFontSize, red, green, blue);

            writer.WriteStartElement("S");
            // The "xml" prefix with a null namespace writes xml:space. XmlWriter binds that prefix
            // to the reserved XML namespace itself, so no declaration is emitted.
            writer.WriteAttributeString("xml", "space", null, "preserve");
            // WriteString escapes characters such as '<' and '&', so the contents are stored as
            // text and never as markup.
            writer.WriteString(strContents);
            writer.WriteEndElement();

            if (bUnderLine)
            {
                writer.WriteStartElement("UnderLine");
        
                BuildColorXML(writer, 220, 200, 200);

                writer.WriteEndElement();
            }
            if (bStrikeThrough)
            {
                writer.WriteStartElement("StrikeThrough");
                BuildColorXML(writer);

                writer.WriteEndElement();

            }
            // End Chunk
            writer.WriteEndElement();
        }



        private static void BuildPhraseXML(XmlWriter writer, string strContents)
        {
            BuildPhraseXML(writer, "Arial", 16, strContents);
        }

        /// <summary>
        /// Phrase with leading 1.2 and a black font. It holds a colored size-12 chunk, a bare S
        /// element with strContents, and a second colored chunk, so the caller's text sits between
        /// the two chunks.
        /// </summary>
        private static void BuildPhraseXML(XmlWriter writer, string strFontName, float fFontSize, string strContents)
        {

            writer.WriteStartElement("Phrase");

            writer.WriteAttributeString("Leading", "1.2");

            BuildFontXML(writer, strFontName, fFontSize);

            BuildChunkXML(writer, "Arial", 12, "Phrase Test#1 Start\n", false, false, 120, 25, 15);

            writer.WriteStartElement("S");
            writer.WriteAttributeString("xml", "space", null, "preserve");
            writer.WriteString(strContents);
            writer.WriteEndElement();

            BuildChunkXML(writer, "Arial", 12, "Phrase Test#1 End\n", false, false, 255, 120, 125);

            writer.WriteEndElement();
        }


        private static void BuildParagraphXML(XmlWriter writer)
        {
        }


        /// <summary>
        /// Table at 90% width with WidthArray "1, 2, 2, 1", separated by commas where the string
        /// builders use spaces. The outer variable named cell counts the two rows and the inner one
        /// named row counts the four columns, so the loops emit 2 × 4 = 8 cells. Each cell gets
        /// Phrase="1", HAlignment="1", and a Phrase holding one (0, 0, 125) chunk.
        /// </summary>
        private static void BuildTableXML(XmlWriter writer)
        {
            int cols = 4;
            int rows = 2;

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("WidthPercentage", "90");
            writer.WriteAttributeString("WidthArray", "1, 2, 2, 1");
 
            for (int cell = 0; cell < rows; cell++)
            {
                for (int row = 0; row < cols; row++)
                {

                    string strCellValue = string.Format("单元格 {0} , {1}", cell + 1, row + 1);
                    writer.WriteStartElement("Cell");

                    writer.WriteAttributeString("Phrase", "1");

                    writer.WriteAttributeString("HAlignment", "1");

                    // The two WriteEndElement calls below close the Phrase first and then the
                    // Cell. XmlWriter always closes the innermost open element, so the nesting
                    // stays correct.
                    writer.WriteStartElement("Phrase");
                writer.WriteAttributeString("Leading", "1.2");

                        BuildChunkXML(writer, "微软雅黑", 12, strCellValue, false, false, 0, 0, 125);

                    writer.WriteEndElement();


                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        #endregion page xml test


        /// <summary>
        /// Renders the string-built tests into one PDF. It opens an A4 document with zero margins,
        /// gives the writer to a FlowAreaContainer, and runs each test after CreateNewFlowArea with
        /// 575 × 822. After each test whose result is checked, a loop creates another flow area and
        /// calls FlushContents while the result is 2. Only at the end are the collected templates
        /// drawn: each PdfTemplate in PDFTemplateList goes through OutputFlowArea, followed by a
        /// new page. Then the document is closed.
        /// </summary>
        public static void TestFlowArea()
        {
            int overFlag = 0;
            string outFileName = "f:\\out\\test_flowarea.pdf";
            Document document = new Document(iTextSharp.text.PageSize.A4, 0, 0, 0, 0);
            // The PdfWriter is attached before document.Open, and the container receives this same
            // writer.
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(outFileName, FileMode.Create));

            document.Open();

            float wPdfPage = 575;
            float hPdfPage = 822;

            FlowAreaContainer flowAreaContainer = new FlowAreaContainer(writer);
            // The three-argument form with true is used for the first flow area and again before
            // the table, PDF image and both list tests. The other calls use the two-argument form.
            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage, true);

            CreateChunkTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreatePhraseTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphLeftAlignTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphCenterAlignTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphRightAlignTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphJustAlignTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphJustAllAlignTest(flowAreaContainer);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphIndentTest(flowAreaContainer);

            // This loop starts from the value returned by the indent test.
            while (overFlag == 2)
            {
                flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
                overFlag = flowAreaContainer.FlushContents(false);
            }
            
            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateParagraphSimplePropertyTest(flowAreaContainer);
            while (overFlag == 2)
            {
                flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
                overFlag = flowAreaContainer.FlushContents(false);
            }

            // For the table test, FlushContents is called once right after the tables are added.
            // Its result, not the AddTable result, is what starts the loop.
            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage, true);
                overFlag = CreateTableTest(flowAreaContainer);
                overFlag = flowAreaContainer.FlushContents(false);
                while (overFlag == 2)
                {
                    flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
                    overFlag = flowAreaContainer.FlushContents(false);
                }

             flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateSimpleTableTest(flowAreaContainer);
            overFlag = flowAreaContainer.FlushContents(false);
            while (overFlag == 2)
            {
                flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
                overFlag = flowAreaContainer.FlushContents(false);
            }

             flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
            overFlag = CreateTableCellTest(flowAreaContainer);
            overFlag = flowAreaContainer.FlushContents(false);
            while (overFlag == 2)
            {
                flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage);
                overFlag = flowAreaContainer.FlushContents(false);
            }

            // The PDF image and list tests flush once and their results are not read, so no extra
            // flow areas are created for them here.
            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage, true);
            CreatePdfImageTest(flowAreaContainer);
            flowAreaContainer.FlushContents(false);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage, true);
            CreateListTest(flowAreaContainer);
            flowAreaContainer.FlushContents(false);

            flowAreaContainer.CreateNewFlowArea(wPdfPage, hPdfPage, true);
            CreateListTest2(flowAreaContainer);
            flowAreaContainer.FlushContents(false);

            float wFlowArea = wPdfPage;
            float hFlowArea = hPdfPage;


            // Templates are drawn in list order. Each call passes the 575 × 822 area size, 0, and
            // the point (297, 421). 421 is half of the 842 page height, and 297 is just under half
            // of 595.
            foreach (PdfTemplate pdfTemplate in flowAreaContainer.PDFTemplateList)
            {
                
                flowAreaContainer.OutputFlowArea(pdfTemplate
                    , wFlowArea, hFlowArea
                    , 0
                    , 297.0f, 421.0f
                    );
                // NewPage after each template puts the next template on a fresh page.
                document.NewPage();
            }


            document.Close();
        }

        /// <summary>
        /// Renders the XmlWriter-built page. It builds and parses the description, creates the
        /// document from the Page node's size and margins, then processes each FlowArea node in
        /// turn. For each node it makes a fresh container, creates one flow area of the node's
        /// size, dispatches each child by element name, flushes until the result is no longer 2,
        /// and draws the first template at the area's center.
        /// </summary>
        public static void TestPage()
        {
            int overFlag = 0;
            string outFileName = "f:\\out\\test_page.pdf";


            string strDocPageXML = BuildDocPageXML();

            XmlNode pDocPageObject = null;
            try
            {
                //load the xml
                XmlDocument xmldom = new XmlDocument();
                // PreserveWhitespace keeps the indentation as whitespace nodes. Their names are
                // "#whitespace" or "#significant-whitespace", so the name dispatch below passes
                // over them.
                xmldom.PreserveWhitespace = true;
                xmldom.LoadXml(strDocPageXML);

                
                pDocPageObject = xmldom.DocumentElement;

            }
            catch (Exception e)
            {
                // On a parse failure the message goes to Trace, indented one level and flushed
                // immediately. The method then returns before any output file is created.
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();
                return;
            }

            // If the loaded document has no root element, pDocPageObject is null and nothing is
            // written.
            if (pDocPageObject == null)
            {
                return;
            }
            // Page is looked up as a direct child of DocPage. A missing Page element leaves
            // vPageXMLNode null.
            XmlNode vPageXMLNode = pDocPageObject.SelectSingleNode("Page");

            PageObj pageObj = PageObj.CreatePageObjFromXML(vPageXMLNode);

            RectangleReadOnly rectReadOnly = new RectangleReadOnly(pageObj.PageWidth, pageObj.PageHeight);
            // iTextSharp's Document takes margins in the order left, right, top, bottom, which
            // matches the PageObj properties passed here.
            Document document = new Document(rectReadOnly
                , pageObj.MarginLeft
                , pageObj.MarginRight
                , pageObj.MarginTop
                , pageObj.MarginBottom
                );

            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(outFileName, FileMode.Create));
            document.Open();

            XmlNodeList flowAreaList = vPageXMLNode.SelectNodes("FlowArea");

            foreach (XmlNode flowAreaNode in flowAreaList)
            {

                //创建FlowAreaObject 属性
                FlowAreaObj flowAreaObj = FlowAreaObj.CreateFlowAreaObjFromXML(flowAreaNode);

                // Each FlowArea node gets a new container with its own template list, so the [0]
                // lookup below reads this area's first template.
                FlowAreaContainer flowAreaContainer = new FlowAreaContainer(writer);

                flowAreaContainer.CreateNewFlowArea(flowAreaObj.Width, flowAreaObj.Height, true);

                XmlNodeList flowAreaObjList = flowAreaNode.ChildNodes;
                // Children are handled in document order. Any element whose name is not one of the
                // five below is skipped.
                foreach (XmlNode flowAreaObjNode in flowAreaObjList)
                {
                    string name = flowAreaObjNode.Name;
                    if (name == "PDFImage")
                    {
                        flowAreaContainer.AddPDF2FlowArea(flowAreaObjNode);
                    }
                    else if (name == "Chunk")
                    {
                        flowAreaContainer.AddChunk(flowAreaObjNode);
                    }
                    else if (name == "Phrase")
                    {
                        flowAreaContainer.AddPhrase(flowAreaObjNode);
                    }
                    else if (name == "Paragraph")
                    {
                        flowAreaContainer.AddParagraph(flowAreaObjNode);
                    }
                    else if (name == "Table")
                    {
                        flowAreaContainer.AddTable(flowAreaObjNode);
                    }
                }


                overFlag = flowAreaContainer.FlushContents(false);
                // Unlike TestFlowArea, this loop calls FlushContents again without creating a new
                // flow area between calls.
                while (overFlag == 2)
                {
                    overFlag = flowAreaContainer.FlushContents(false);
                }


                // Only the first template of this container is drawn.
                PdfTemplate pdfTemplate = flowAreaContainer.PDFTemplateList[0];


                // 设置在哪部分输出
                float wFlowArea = flowAreaObj.Width;
                float hFlowArea = flowAreaObj.Height;
                // The area's center in page coordinates. For the area BuildFlowAreaXML writes
                // (PosX 10, PosY 10, 575 × 822), x = 10 + 287.5 = 297.5 and y = 10 + 411 = 421.
                float x = flowAreaObj.PosX + flowAreaObj.Width / 2;
                float y = flowAreaObj.PosY + flowAreaObj.Height / 2;

                flowAreaContainer.OutputFlowArea(pdfTemplate
                    , wFlowArea, hFlowArea
                    , 0
                    , x, y
                    );
            }


            // Closing the document finishes the PDF after every flow area has been drawn.
            document.Close();
        }
    }
}
