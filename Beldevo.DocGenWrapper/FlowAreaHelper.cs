/*
 * Converts layout descriptions into iTextSharp PDF objects: colors, borders, fonts, images,
 * imported PDF pages, chunks, phrases, paragraphs, list items, lists, cells and tables. Most
 * builders come in pairs. One reads the attributes and child elements of an XmlNode, and the other
 * reads an in-memory object model; both largely map the same numeric codes to the same iText
 * settings. The builders call each other from the top down: a table builds cells, cells build
 * phrases, paragraphs, images or nested tables, and those build chunks, fonts and colors. The
 * caller owns the caches that every call shares: loaded images keyed by file name, and PDF readers
 * and imported pages keyed by file name and page.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Xml;
using System.IO;
using iTextSharp.text.pdf.draw;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// A stateless holder of static builders. All cross-call state lives in the dictionaries the
    /// caller passes in, so the same dictionaries must be handed to every call that should share
    /// loaded images, open readers or imported pages.
    /// </summary>
    public class FlowAreaHelper
    {
        #region BaseColor Set
        /// <summary>
        /// Get baseColor from xmlNode
        /// </summary>
        public static BaseColor GetBaseColor(XmlNode root)
        {
            // Black is the result for a null node, for a missing Type attribute, and for any Type
            // other than 0 or 1, because the switch below has no case that changes it.
            BaseColor baseColor = BaseColor.Black;
            if (root == null)
                return baseColor;

            XmlElement rootEle = (XmlElement)root;
            // Values are split on single spaces with empty entries dropped, so "255  0   0" still
            // gives three parts; commas and tabs are not treated as separators.
            char[] separators = new char[1] { ' ' };

            string attributeValue;
            //BaseColorType: 0: Rgb 1: Cmyk
            if (rootEle.HasAttribute("Type"))
            {
                attributeValue = rootEle.GetAttribute("Type");
                // int.Parse uses the current culture and throws FormatException on a non-integer
                // code; the exception is not caught here and reaches the caller.
                int type = int.Parse(attributeValue);
                switch (type)
                {
                    case 0://Rgb
                        //R G B
                        attributeValue = rootEle.GetAttribute("RGB");
                        string[] strings = attributeValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        // RGB components are 0–255 integers as BaseColor expects. With fewer than
                        // three parts the color falls back to black, and any parts after the third
                        // are ignored.
                        if (strings.Length >= 3)
                        {
                            // A component outside 0–255 is passed straight to BaseColor, which
                            // does its own range checking.
                            int a1 = int.Parse(strings[0]);
                            int a2 = int.Parse(strings[1]);
                            int a3 = int.Parse(strings[2]);
                            baseColor = new BaseColor(a1, a2, a3);
                        }
                        else
                        {
                            baseColor = BaseColor.Black;
                        }
                        break;
                    case 1://Cmyk
                        attributeValue = rootEle.GetAttribute("CMYK");
                        string[] valArr = attributeValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        // CMYK needs four parts; a shorter list takes the else branch below.
                        if (valArr.Length >= 4)
                        {
                            int c = int.Parse(valArr[0]);
                            int m = int.Parse(valArr[1]);
                            int y = int.Parse(valArr[2]);
                            int k = int.Parse(valArr[3]);
                            // CMYK components are written as percentages and scaled to the 0–1
                            // range CmykColor expects, e.g. "100 0 50 10" gives cyan 1.0, magenta
                            // 0.0, yellow 0.5 and black 0.1.
                            baseColor = new CmykColor(c / 100.0f, m / 100.0f, y / 100.0f, k / 100.0f);
                        }
                        else
                        {
                            // The fallback is full key ink with no other ink, so a short CMYK
                            // value still gives a CMYK black rather than switching to the RGB
                            // black used elsewhere.
                            baseColor = new CmykColor(0, 0, 0, 1);
                        }
                        break;
                    default:
                        break;
                }
            }

            return baseColor;
        }

        /// <summary>
        /// This is the object-model twin of the XML reader. It returns null for a null ColorObj so
        /// that callers can tell "no color" from black, and it falls back to black when the object
        /// is flagged neither RGB nor CMYK. CMYK values use the same 0–100 percentage scale as the
        /// XML form.
        /// </summary>
        public static BaseColor GetBaseColor(ColorObj colorObj)
        {
            if (colorObj == null)
            {
                return null;
            }

            BaseColor baseColor = BaseColor.Black;
            int type = colorObj.ColorType;
            // RGB is tested first, so an object flagged as both is read as RGB.
            if (colorObj.IsRGB)
            {
                int r = colorObj.Red;
                int g = colorObj.Green;
                int b = colorObj.Blue;
                baseColor = new BaseColor(r, g, b);
            }
            else if (colorObj.IsCMYK)
            {
                int c = colorObj.Cyan;
                int m = colorObj.Magenta;
                int y = colorObj.Yellow;
                int k = colorObj.Black;
                // Same percentage scaling as the XML form, e.g. Cyan 40 becomes 0.4.
                baseColor = new CmykColor(c / 100.0f, m / 100.0f, y / 100.0f, k / 100.0f);
            }

            return baseColor;
        }


        /// <summary>
        /// A zero-size Rectangle serves only as a carrier for border width, border sides, stroke
        /// color and fill color; GetCell later copies these fields onto a PdfPCell. The root must
        /// be a non-null element, because its attributes are read without a null check.
        /// </summary>
        public static Rectangle GetRectBorder(XmlNode root)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            //Width
            XmlElement rootEle = (XmlElement)root;
            if (rootEle.HasAttribute("Width"))
            {
                string attributeValue = rootEle.GetAttribute("Width");
                // Width is parsed with the invariant culture, so "0.5" means half a point on any
                // machine locale, while the integer flags below use plain int.Parse.
                float width = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                rect.BorderWidth = width;
            }

            //Type
            if (rootEle.HasAttribute("Type"))
            {
                string attributeValue = rootEle.GetAttribute("Type");
                int borderType = int.Parse(attributeValue);
                // Type is stored as iText's Rectangle border bitmask, where the side flags add up;
                // for example, top 1 plus bottom 2 gives 3 for horizontal rules only, and 15 draws
                // all four sides.
                rect.Border = borderType;
            }

            // StrokeColor
            BaseColor borderColor = BaseColor.Black;
            if (rootEle.HasAttribute("StrokeColor"))
            {
                string attributeValue = rootEle.GetAttribute("StrokeColor");
                // The StrokeColor attribute is only an on/off switch. Any nonzero value makes the
                // code read the child StrokeColor element, and a missing child still yields black
                // because GetBaseColor returns black for null.
                bool borderStroke = int.Parse(attributeValue) != 0;
                if (borderStroke)
                {
                    XmlNode strokeColorNode = root.SelectSingleNode("StrokeColor");
                    borderColor = GetBaseColor(strokeColorNode);
                }
            }
            // The border color is always set here: black unless a stroke color was switched on and
            // read.
            rect.BorderColor = borderColor;

            //Fill Color
            if (rootEle.HasAttribute("FillColor"))
            {
                string attributeValue = rootEle.GetAttribute("FillColor");
                // Fill follows the same switch-plus-child pattern as the stroke color above.
                bool borderFill = int.Parse(attributeValue) != 0;
                if (borderFill)
                {
                    XmlNode fillColorNode = root.SelectSingleNode("FillColor");
                    BaseColor fillColor = GetBaseColor(fillColorNode);

                    // BackgroundColor stays unset when fill is off; GetCell checks it for null and
                    // then leaves the cell's background alone.
                    rect.BackgroundColor = fillColor;
                }
            }
            return rect;
        }

        /// <summary>
        /// This is the object-model twin; it returns null for a null BorderObj. Unlike the XML
        /// reader, it leaves BorderColor unset when stroke is off. A stroke or fill whose ColorObj
        /// is null also stays null, and GetCell skips null colors in both cases.
        /// </summary>
        public static Rectangle GetRectBorder(BorderObj borderObj)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            if (borderObj == null)
            {
                return null;
            }
            float width = borderObj.BorderWidth;
            // Width is in points and Border uses the same side bitmask as the XML form.
            rect.BorderWidth = width;
            int borderType = borderObj.BorderType;
            rect.Border = borderType;

            BaseColor borderColor = BaseColor.Black;
            bool borderStroke = borderObj.IsBorderStroke;
            if (borderStroke)
            {
                // GetBaseColor(ColorObj) may return null here, which leaves BorderColor null
                // instead of black.
                borderColor = GetBaseColor(borderObj.StrokeColor);

                rect.BorderColor = borderColor;
            }
            
            bool borderFill = borderObj.IsBorderFill;
            if (borderFill)
            {
                // A null fill ColorObj likewise leaves BackgroundColor null, so the cell keeps its
                // own background.
                BaseColor fillColor = GetBaseColor(borderObj.FillColor);

                rect.BackgroundColor = fillColor;
            }
            return rect;
        }
        #endregion

        #region Font Set
        /// <summary>
        /// Starts from iText's built-in default base font, Helvetica and not embedded, at 12
        /// points, normal style and black; a null node returns exactly that font. A Name attribute
        /// swaps in a TrueType file found through SystemFonts.
        /// </summary>
        public static Font GetFont(XmlNode root)
        {
            BaseFont baseFont = BaseFont.CreateFont();
            float size = 12;
            int style = Font.NORMAL;
            // Casting a null node yields null rather than throwing, so this cast is harmless
            // before the null check below.
            XmlElement rootEle = (XmlElement)root;
            if (root == null)
            {
                return new Font(baseFont, size, style, BaseColor.Black);
            }

            //Name
            if (rootEle.HasAttribute("Name"))
            {
                string fontName = rootEle.GetAttribute("Name");
                string trueTypeFileName = SystemFonts.GetTrueTypeFileName(fontName);
                // Identity-H encoding with embedding set to true lets any Unicode text in the
                // chunk be drawn with this font's glyphs. If the resolved file cannot be loaded,
                // CreateFont throws and the exception reaches the caller.
                baseFont = BaseFont.CreateFont(trueTypeFileName, BaseFont.IDENTITY_H, true);
            }

            //Size
            if (rootEle.HasAttribute("Size"))
            {
                string attributeValue = rootEle.GetAttribute("Size");
                // Size is in points and parsed with the invariant culture, e.g. "10.5".
                size = float.Parse(attributeValue, CultureInfo.InvariantCulture);
            }

            //Bold
            if (rootEle.HasAttribute("Bold"))
            {
                string attributeValue = rootEle.GetAttribute("Bold");
                if (int.Parse(attributeValue) == 1)
                {
                    // The style flags are OR-ed together, so Bold="1" and Italic="1" give
                    // BOLD|ITALIC. Only the exact value 1 turns a flag on; any other integer
                    // leaves it off.
                    style |= Font.BOLD;
                }
            }

            //Italic
            if (rootEle.HasAttribute("Italic"))
            {
                string attributeValue = rootEle.GetAttribute("Italic");
                if (int.Parse(attributeValue) == 1)
                {
                    style |= Font.ITALIC;
                }
            }

            //Underline
            if (rootEle.HasAttribute("Underline"))
            {
                string attributeValue = rootEle.GetAttribute("Underline");
                if (int.Parse(attributeValue) == 1)
                {
                    // Underline and strike-through here are the font's own simple lines. GetChunk
                    // can add finer-tuned lines separately through SetUnderline.
                    style |= Font.UNDERLINE;
                }
            }

            //Strikethrough
            if (rootEle.HasAttribute("Strikethrough"))
            {
                string attributeValue = rootEle.GetAttribute("Strikethrough");
                if (int.Parse(attributeValue) == 1)
                {
                    style |= Font.STRIKETHRU;
                }
            }

            // The text color comes from a child Color element; without one, GetBaseColor returns
            // black.
            XmlNode colorNode = root.SelectSingleNode("Color");
            BaseColor color = GetBaseColor(colorNode);

            Font font = new Font(baseFont, size, style, color);
            return font;
        }

        /// <summary>
        /// This is the object-model twin. A null FontObj gives null, and the chunk, phrase,
        /// paragraph and list-item builders then return null themselves. The font name is always
        /// resolved through SystemFonts and embedded, with no fallback to the built-in font, and a
        /// null color becomes black.
        /// </summary>
        public static Font GetFont(FontObj fontObj)
        {
            BaseFont baseFont = BaseFont.CreateFont();
            float size = 12;
            int style = Font.NORMAL;
            if (fontObj == null)
            {
                return null;
            }

            string trueTypeFileName = SystemFonts.GetTrueTypeFileName(fontObj.FontName);
            // Same Identity-H, embedded loading as the XML form; the default base font created
            // above is replaced on every non-null path.
            baseFont = BaseFont.CreateFont(trueTypeFileName, BaseFont.IDENTITY_H, true);

            //Size
            size = fontObj.FontSize;

            //Bold
            if (fontObj.Bold)
            {
                // The boolean flags are OR-ed into the style just as in the XML form, e.g. Bold
                // and Underline together give BOLD|UNDERLINE.
                style |= Font.BOLD;
            }

            //Italic
            if (fontObj.Italic)
            {
                style |= Font.ITALIC;
            }

            //Underline
            if (fontObj.Underline)
            {
                style |= Font.UNDERLINE;
            }

            //Strikethrough
            if (fontObj.Strikethrough)
            {
                style |= Font.STRIKETHRU;
            }

            BaseColor color = GetBaseColor(fontObj.Color);
            // The font is the one place where a missing ColorObj means black rather than "skip".
            if (color == null)
            {
                color = BaseColor.Black;
            }

            Font font = new Font(baseFont, size, style, color);

            return font;
        }

        /// <summary>
        /// Reports whether SystemFonts finds a TrueType font under the given name; the result is
        /// exactly what SystemFonts.IsTrueTypeFontExist returns.
        /// </summary>
        public static bool IsFontExist(string strFontName)
        {
            bool bFontExist = false;
            bFontExist = SystemFonts.IsTrueTypeFontExist(strFontName);
            return bFontExist;
        }
        #endregion

        #region Image Set        
        /// <summary>
        /// Loads an image once per file name and keeps it in imageDict, so a picture used in many
        /// chunks or cells is read from disk only once. The returned instance is the shared cached
        /// one. GetImage copies it before scaling or spacing it, so code that changes an image
        /// should go through GetImage rather than modify this result.
        /// </summary>
        public static Image GetBaseImage(XmlNode root, Dictionary<string, Image> imageDict)
        {
            Image img = null;
            XmlElement rootEle = (XmlElement)root;
            if (root == null)
            {
                return null;
            }
            //FileName
            string fileName = "";
            // A missing FileName attribute leaves the empty string, which fails the length test
            // below, so the method returns null.
            if (rootEle.HasAttribute("FileName"))
            {
                fileName = rootEle.GetAttribute("FileName");
            }

            try
            {
                // The cache is checked before the disk. A file changed or deleted after its first
                // load keeps returning the cached image for as long as the dictionary lives.
                if (!imageDict.TryGetValue(fileName, out img))
                {
                    // Names of four characters or fewer are rejected before the disk is touched;
                    // for example, "a.png" (5 characters) passes but ".png" does not. A file that
                    // does not exist is not cached, so it is checked again on every call.
                    if (fileName.Length > 4 && File.Exists(fileName))
                    {
                        img = Image.GetInstance(fileName);
                        // Add runs only after a cache miss, so within a single call the key cannot
                        // already be present.
                        imageDict.Add(fileName, img);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading, such as an unsupported or corrupt image, is logged
                // through Trace and turned into null. As a result, one bad picture removes only
                // that image instead of stopping the document.
                img = null;
                System.Diagnostics.Trace.WriteLine(string.Format("Load image {0} failed, error message: {1}",
                    fileName, e.Message));
            }

            return img;
        }

        /// <summary>
        /// This is the object-model twin, with the same cache and length rules; the file name comes
        /// from ImageObj.FileName instead of an attribute.
        /// </summary>
        public static Image GetBaseImage(ImageObj imageObj, Dictionary<string, Image> imageDict)
        {
            Image img = null;
            if (imageObj == null)
            {
                return null;
            }
            //FileName
            string fileName = imageObj.FileName;

            try
            {
                // A null FileName makes TryGetValue throw ArgumentNullException, which the catch
                // below turns into a logged null.
                if (!imageDict.TryGetValue(fileName, out img))
                {
                    if (fileName.Length > 4 && File.Exists(fileName))
                    {
                        img = Image.GetInstance(fileName);
                        
                        imageDict.Add(fileName, img);
                    }
                }
            }
            catch (Exception e)
            {
                img = null;
                System.Diagnostics.Trace.WriteLine(string.Format("Load image {0} failed, error message: {1}",
                    fileName, e.Message));
            }

            return img;
        }

        /// <summary>
        /// Builds a placement-ready copy of the cached image with its own scaling, spacing and
        /// text-wrap alignment. It returns null when the base image could not be loaded, and in
        /// that case no attributes are parsed.
        /// </summary>
        public static Image GetImage(XmlNode root, Dictionary<string, Image> imageDict)
        {
            Image img = null;
            Image baseImg = GetBaseImage(root, imageDict);
            if (baseImg != null)
            {
                string attributeValue = "";
                XmlElement rootEle = (XmlElement)root;
                if (root == null)
                {
                    return null;
                }
                //scaleFitWidth
                float scaleFitWidth = 0;
                if (rootEle.HasAttribute("ScaleFitWidth"))
                {
                    attributeValue = rootEle.GetAttribute("ScaleFitWidth");
                    scaleFitWidth = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //scaleFitHeight
                float scaleFitHeight = 0;
                if (rootEle.HasAttribute("ScaleFitHeight"))
                {
                    attributeValue = rootEle.GetAttribute("ScaleFitHeight");
                    scaleFitHeight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //SpaceBefore
                float spaceBefore = 0;
                if (rootEle.HasAttribute("SpaceBefore"))
                {
                    attributeValue = rootEle.GetAttribute("SpaceBefore");
                    spaceBefore = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //SpaceAfter
                float spaceAfter = 0;
                if (rootEle.HasAttribute("SpaceAfter"))
                {
                    attributeValue = rootEle.GetAttribute("SpaceAfter");
                    spaceAfter = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                try
                {
                    // Image.GetInstance(Image) creates a new Image from the cached one, so
                    // ScaleToFit and the spacing affect only this use, and the dictionary entry
                    // keeps its original size.
                    img = Image.GetInstance(baseImg);
                    //// 按比例调整
                    if (scaleFitWidth > 10 && scaleFitHeight > 10)
                    {
                        // Scaling happens only when both limits exceed 10 points, and ScaleToFit
                        // keeps the aspect ratio; for example, a 400×200 image fitted to 100×100
                        // becomes 100×50. A limit of 10 or less on either side leaves the natural
                        // size.
                        img.ScaleToFit(scaleFitWidth, scaleFitHeight);
                    }
                    // spaceBefore
                    img.SpacingBefore = spaceBefore;
                    // spaceAfter
                    img.SpacingAfter = spaceAfter;
                    // TEXTWRAP lets surrounding text flow beside the image when the image is added
                    // as a document element.
                    img.Alignment = Image.TEXTWRAP;
                }
                catch (Exception e)
                {
                    // Failures while copying or scaling are logged and give null instead of
                    // propagating.
                    img = null;
                    System.Diagnostics.Trace.WriteLine(string.Format("Load image failed, error message: {0}",
                        e.Message));
                }
            }

            return img;
        }

        /// <summary>
        /// This is the object-model twin, with the same copy, scale threshold and wrap behavior;
        /// scaling and spacing come from the ImageObj fields.
        /// </summary>
        public static Image GetImage(ImageObj imageObj, Dictionary<string, Image> imageDict)
        {
            Image img = null;
            Image baseImg = GetBaseImage(imageObj, imageDict);
            if (baseImg != null)
            {
                // scaleFitWidth
                float scaleFitWidth = imageObj.ScaleFitWidth;
                //scaleFitHeight
                float scaleFitHeight = imageObj.ScaleFitHeight;
                // spaceBefore
                float spaceBefore = imageObj.SpaceBefore;
                // spaceAfter
                float spaceAfter = imageObj.SpaceAfter;

                try
                {
                    img = Image.GetInstance(baseImg);
                    //// 按比例调整
                    if (scaleFitWidth > 10 && scaleFitHeight > 10)
                    {
                        // Same rule as the XML form: both limits must exceed 10 for ScaleToFit to
                        // run.
                        img.ScaleToFit(scaleFitWidth, scaleFitHeight);
                    }
                    // spaceBefore
                    img.SpacingBefore = spaceBefore;
                    // spaceAfter
                    img.SpacingAfter = spaceAfter;
                    img.Alignment = Image.TEXTWRAP;
                }
                catch (Exception e)
                {
                    img = null;
                    System.Diagnostics.Trace.WriteLine(string.Format("Load image failed, error message: {0}",
                        e.Message));
                }
            }

            return img;
        }        
        #endregion

        #region Pdf Set
        /// <summary>
        /// Imports one page of an existing PDF as a PdfTemplate that can be drawn into the output.
        /// Two caches cooperate: pdfPageNameMapDict holds finished templates keyed by file and
        /// page, and pdfReaderMapDict holds one open PdfReader per file, so several pages of one
        /// file share a reader. The templates belong to the given writer, so both dictionaries
        /// should only be reused with that same writer.
        /// </summary>
        public static PdfTemplate GetPdfPage(XmlNode root, Dictionary<string, PdfReader> pdfReaderMapDict, Dictionary<string, PdfTemplate> pdfPageNameMapDict, PdfWriter writer)
        {
            PdfTemplate pdfPage = null;
            string attributeValue = "";
            XmlElement rootEle = (XmlElement)root;
            if (root == null)
            {
                return null;
            }
            //FileName
            string fileName = "";
            if (rootEle.HasAttribute("FileName"))
            {
                fileName = rootEle.GetAttribute("FileName");
            }

            //PageNum
            int pageNum = 0;
            if (rootEle.HasAttribute("PageNum"))
            {
                // PageNum is 1-based, as in PdfReader. A missing attribute leaves 0, which the
                // check below rejects.
                attributeValue = rootEle.GetAttribute("PageNum");
                pageNum = int.Parse(attributeValue);
            }

            // A page number of 0 or a missing file is logged and returns null before any reader is
            // opened.
            if (pageNum == 0 || !File.Exists(fileName))
            {
                pdfPage = null;
                System.Diagnostics.Trace.WriteLine(string.Format("pdf file {0} or page number {1} not exist",
                    fileName, pageNum));
                return null;
            }
            // The template cache key joins the path and page with an underscore; for example,
            // "form.pdf" page 3 becomes "form.pdf_3".
            string name = string.Format("{0}_{1}", fileName, pageNum);
            try
            {
                // A cached template is returned as is, without rereading the file.
                if (!pdfPageNameMapDict.TryGetValue(name, out pdfPage))
                {
                    PdfReader pdfReader = null;
                    // A cached reader is reused for any page of its file. A newly opened reader is
                    // kept only when the requested page exists.
                    if (!pdfReaderMapDict.TryGetValue(fileName, out pdfReader))
                    {
                        pdfReader = new PdfReader(fileName);
                        int totalPage = pdfReader.NumberOfPages;
                        // For example, a request for page 5 of a 3-page file fails this test.
                        if (pageNum <= totalPage)
                        {
                            pdfReaderMapDict[fileName] = pdfReader;
                        }
                        else
                        {
                            // When the page is past the end, the new reader is closed and null is
                            // returned, with no Trace message and nothing cached, so the next
                            // request for that file opens it again.
                            pdfReader.Close();
                            pdfReader = null;
                            return null;
                        }
                    }
                    // GetImportedPage reads from the reader, so cached readers stay open. This
                    // method never closes a reader it has stored; that is left to whoever owns
                    // pdfReaderMapDict.
                    pdfPage = writer.GetImportedPage(pdfReader, pageNum);
                    // The template is cached only after a successful import, so a failed page is
                    // tried again on the next call.
                    pdfPageNameMapDict[name] = pdfPage;
                }
            }
            catch (Exception e)
            {
                // Errors from opening or importing, such as a damaged file or a page beyond the
                // count of an already cached reader, are logged and turned into null.
                pdfPage = null;
                System.Diagnostics.Trace.WriteLine(string.Format("Load pdf {0} page num {1} failed, error message: {2}", fileName, pageNum, e.Message));
            }
                      

            return pdfPage;
        }

        /// <summary>
        /// This is the object-model twin, with identical checks, cache keys and reader handling;
        /// the file and page come from PDFBkImageObj.
        /// </summary>
        public static PdfTemplate GetPdfPage(PDFBkImageObj pdfBkImageObj, Dictionary<string, PdfReader> pdfReaderMapDict, Dictionary<string, PdfTemplate> pdfPageNameMapDict, PdfWriter writer)
        {
            PdfTemplate pdfPage = null;
            if (pdfBkImageObj == null)
            {
                return null;
            }
            //FileName
            string fileName = pdfBkImageObj.FileName;

            //PageNum
            int pageNum = pdfBkImageObj.PageNum;

            // Same guard as the XML form: page 0 or a missing file returns null before any reader
            // is opened.
            if (pageNum == 0 || !File.Exists(fileName))
            {
                pdfPage = null;
                System.Diagnostics.Trace.WriteLine(string.Format("pdf file {0} or page number {1} not exist",
                    fileName, pageNum));
                return null;
            }
            string name = string.Format("{0}_{1}", fileName, pageNum);
            try
            {
                if (!pdfPageNameMapDict.TryGetValue(name, out pdfPage))
                {
                    PdfReader pdfReader = null;
                    if (!pdfReaderMapDict.TryGetValue(fileName, out pdfReader))
                    {
                        pdfReader = new PdfReader(fileName);
                        int totalPage = pdfReader.NumberOfPages;
                        if (pageNum <= totalPage)
                        {
                            pdfReaderMapDict[fileName] = pdfReader;
                        }
                        else
                        {
                            // A reader opened for a page past its end is closed at once and never
                            // cached.
                            pdfReader.Close();
                            pdfReader = null;
                            return null;
                        }
                    }
                    // The template is tied to this writer, like the ones from the XML form, and
                    // cached under the same "file_page" key.
                    pdfPage = writer.GetImportedPage(pdfReader, pageNum);
                    pdfPageNameMapDict[name] = pdfPage;
                }
            }
            catch (Exception e)
            {
                pdfPage = null;
                System.Diagnostics.Trace.WriteLine(string.Format("Load pdf {0} page num {1} failed, error message: {2}", fileName, pageNum, e.Message));
            }


            return pdfPage;
        }
        #endregion

        #region BaseFlow Set

        #region Chunk Set
        /// <summary>
        /// Builds one chunk from a Chunk element in a fixed order: text and font first, then
        /// spacing, then decorations. Two steps replace the chunk along the way: an enabled
        /// LineSeparator swaps the text for a separator, and an enabled Image swaps in an image, so
        /// the image wins over both. Each optional feature needs its flag attribute equal to 1 and
        /// a same-named child element; a flag without the child is ignored. The root must be
        /// non-null, since its children are selected before any check.
        /// </summary>
        public static Chunk GetChunk(XmlNode root, Dictionary<string, Image> imageDict)
        {
            //Font
            XmlNode fontNode = root.SelectSingleNode("Font");
            // A missing Font child gives GetFont's default: 12-point Helvetica in black.
            Font font = GetFont(fontNode);

            // Contents
            XmlNode contentsNode = root.SelectSingleNode("S");
            // The text comes from the S child's InnerText; without it the chunk is empty but still
            // carries the font.
            string contents = "";
            if (contentsNode != null)
            {
                contents = contentsNode.InnerText;
            }
            Chunk chunk = new Chunk(contents, font);

            XmlElement rootEle = (XmlElement)root;

            //HScale
            string attributeValue;
            if (rootEle.HasAttribute("HScale"))
            {
                attributeValue = rootEle.GetAttribute("HScale");
                // The Chunk setters return the chunk itself, so the reassignment keeps the same
                // object. HScale is a horizontal scale factor where 1 is normal width; 0.5, for
                // example, squeezes the glyphs to half width.
                chunk = chunk.SetHorizontalScaling(float.Parse(attributeValue, CultureInfo.InvariantCulture));
            }

            //SubSupScript
            if (rootEle.HasAttribute("SubSupScript"))
            {
                attributeValue = rootEle.GetAttribute("SubSupScript");
                // SubSupScript is a text rise in points: a positive value lifts the text above the
                // baseline as for a superscript, and a negative value lowers it as for a
                // subscript.
                chunk = chunk.SetTextRise(float.Parse(attributeValue, CultureInfo.InvariantCulture));
            }

            //CharSpacing
            if (rootEle.HasAttribute("CharSpacing"))
            {
                attributeValue = rootEle.GetAttribute("CharSpacing");
                // Extra space in points added after each character.
                chunk = chunk.SetCharacterSpacing(float.Parse(attributeValue, CultureInfo.InvariantCulture));
            }

            //WordSpacing
            if (rootEle.HasAttribute("WordSpacing"))
            {
                attributeValue = rootEle.GetAttribute("WordSpacing");
                // Extra space in points added at each space character.
                chunk = chunk.SetWordSpacing(float.Parse(attributeValue, CultureInfo.InvariantCulture));
            }

            //LineSeparator
            if (rootEle.HasAttribute("LineSeparator"))
            {
                attributeValue = rootEle.GetAttribute("LineSeparator");
                // Only the exact value 1 enables the separator. The child element then supplies
                // its settings, each with a default when absent.
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode lineSeparatorNode = root.SelectSingleNode("LineSeparator");
                    if (lineSeparatorNode != null)
                    {
                        XmlElement lineSepEle = (XmlElement)lineSeparatorNode;

                        //LineWidth
                        float lineWidth = 1;
                        // Defaults: a 1-point line spanning 100 percent of the available width,
                        // with no vertical offset.
                        if (lineSepEle.HasAttribute("LineWidth"))
                        {
                            attributeValue = lineSepEle.GetAttribute("LineWidth");
                            lineWidth = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        // Percentage
                        float percentage = 100;
                        if (lineSepEle.HasAttribute("Percentage"))
                        {
                            attributeValue = lineSepEle.GetAttribute("Percentage");
                            percentage = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //Offset
                        float offset = 0;
                        if (lineSepEle.HasAttribute("Offset"))
                        {
                            attributeValue = lineSepEle.GetAttribute("Offset");
                            offset = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //Alignment
                        int alignment = 6;
                        // Alignment defaults to 6 when absent and is passed to LineSeparator
                        // unchanged, not mapped through a switch like the paragraph alignment
                        // codes.
                        if (lineSepEle.HasAttribute("Alignment"))
                        {
                            attributeValue = lineSepEle.GetAttribute("Alignment");
                            alignment = int.Parse(attributeValue);
                        }

                        //BeseColor
                        XmlNode lineColorNode = lineSeparatorNode.SelectSingleNode("Color");
                        // A missing Color child gives a black line.
                        BaseColor lineColor = GetBaseColor(lineColorNode);

                        LineSeparator lineSeparator = new LineSeparator(lineWidth, percentage, lineColor,
                            alignment, offset);
                        // The new chunk holds only the separator, so the text, font and spacing
                        // set above are dropped. The decorations below still run and apply to this
                        // separator chunk.
                        chunk = new Chunk(lineSeparator);
                    }
                }
            }

            //UnderLine
            if (rootEle.HasAttribute("UnderLine"))
            {
                attributeValue = rootEle.GetAttribute("UnderLine");
                // Same flag-plus-child pattern as the line separator.
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode underLineNode = root.SelectSingleNode("UnderLine");
                    if (underLineNode != null)
                    {
                        XmlElement underLineEle = (XmlElement)underLineNode;

                        //Thick
                        float thick = 0;
                        // The line's thickness is Thick plus ThickMul times the font size, and its
                        // height is YPosition plus YPositionMul times the font size. With the
                        // defaults and a 12-point font, that is 0 + 0.07 × 12 = 0.84 points thick,
                        // placed at 0 + (−0.1) × 12 = −1.2 points, just below the baseline.
                        if (underLineEle.HasAttribute("Thick"))
                        {
                            attributeValue = underLineEle.GetAttribute("Thick");
                            thick = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //ThickMul
                        float thickMul = 0.07f;
                        if (underLineEle.HasAttribute("ThickMul"))
                        {
                            attributeValue = underLineEle.GetAttribute("ThickMul");
                            thickMul = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //YPosition
                        float yPosition = 0;
                        if (underLineEle.HasAttribute("YPosition"))
                        {
                            attributeValue = underLineEle.GetAttribute("YPosition");
                            yPosition = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        // YPositionMul
                        float yPositionMul = (float)-1.0 / 10;
                        if (underLineEle.HasAttribute("YPositionMul"))
                        {
                            attributeValue = underLineEle.GetAttribute("YPositionMul");
                            yPositionMul = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        XmlNode colorNode = underLineNode.SelectSingleNode("Color");
                        // A missing Color child gives a black underline.
                        BaseColor color = GetBaseColor(colorNode);

                        // SetUnderline adds a line to the chunk's list of lines rather than
                        // replacing it, so an underline and the strike-through below can both
                        // appear. The butt cap ends the line exactly at the edges of the text.
                        chunk = chunk.SetUnderline(color, thick, thickMul, yPosition, yPositionMul, PdfContentByte.LINE_CAP_BUTT);

                    }
                }
            }

            //StrikeThrough
            if (rootEle.HasAttribute("StrikeThrough"))
            {
                attributeValue = rootEle.GetAttribute("StrikeThrough");
                // Same flag-plus-child pattern; the child is named StrikeThrough.
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode strikeThroughNode = root.SelectSingleNode("StrikeThrough");
                    if (strikeThroughNode != null)
                    {
                        XmlElement strikeThroughEle = (XmlElement)strikeThroughNode;

                        //Thick
                        float thick = 0;
                        if (strikeThroughEle.HasAttribute("Thick"))
                        {
                            attributeValue = strikeThroughEle.GetAttribute("Thick");
                            thick = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //ThickMul
                        float thickMul = 0.07f;
                        if (strikeThroughEle.HasAttribute("ThickMul"))
                        {
                            attributeValue = strikeThroughEle.GetAttribute("ThickMul");
                            thickMul = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //YPosition
                        float yPosition = 0;
                        if (strikeThroughEle.HasAttribute("YPosition"))
                        {
                            attributeValue = strikeThroughEle.GetAttribute("YPosition");
                            yPosition = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //YPositionMul
                        float yPositionMul = (float)1.0 / 4;
                        // Strike-through reuses SetUnderline with a positive multiplier that lifts
                        // the line into the letters. For a 12-point font, (1/4) × 12 = 3 points
                        // above the baseline, with the same default thickness of 0.84 points.
                        if (strikeThroughEle.HasAttribute("YPositionMul"))
                        {
                            attributeValue = strikeThroughEle.GetAttribute("YPositionMul");
                            yPositionMul = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                      
                        XmlNode colorNode = strikeThroughNode.SelectSingleNode("Color");
                        BaseColor color = GetBaseColor(colorNode);

                        // Added as another line next to any underline, not as a replacement.
                        chunk = chunk.SetUnderline(color, thick, thickMul, yPosition, yPositionMul, PdfContentByte.LINE_CAP_BUTT);
                    }
                }
            }

            //Skew
            if (rootEle.HasAttribute("Skew"))
            {
                attributeValue = rootEle.GetAttribute("Skew");
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode skewNode = root.SelectSingleNode("Skew");
                    if (skewNode != null)
                    {
                        XmlElement skewEle = (XmlElement)skewNode;

                        //Alpha
                        float alpha = 0;
                        // The skew angles come from attributes named a and b. Both are in degrees
                        // for SetSkew, which uses their tangents as the skew terms of the text
                        // matrix; alpha tilts the baseline and beta slants the glyphs.
                        if (skewEle.HasAttribute("a"))
                        {
                            attributeValue = skewEle.GetAttribute("a");
                            alpha = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //Beta
                        float beta = 0;
                        if (skewEle.HasAttribute("b"))
                        {
                            attributeValue = skewEle.GetAttribute("b");
                            beta = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        chunk = chunk.SetSkew(alpha, beta);
                    }
                }
            }

            //BackGround
            if (rootEle.HasAttribute("BackGround"))
            {
                attributeValue = rootEle.GetAttribute("BackGround");
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode backgroundNode = root.SelectSingleNode("BackGround");
                    if (backgroundNode != null)
                    {
                        XmlElement backgroundEle = (XmlElement)backgroundNode;

                        //ExtraLeft
                        float extraLeft = 0;
                        // The Extra values widen the painted background beyond the text box on
                        // each side, in points, and default to 0.
                        if (backgroundEle.HasAttribute("ExtraLeft"))
                        {
                            attributeValue = backgroundEle.GetAttribute("ExtraLeft");
                            extraLeft = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //ExtraBottom
                        float extraBottom = 0;
                        if (backgroundEle.HasAttribute("ExtraBottom"))
                        {
                            attributeValue = backgroundEle.GetAttribute("ExtraBottom");
                            extraBottom = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //ExtraRight
                        float extraRight = 0;
                        if (backgroundEle.HasAttribute("ExtraRight"))
                        {
                            attributeValue = backgroundEle.GetAttribute("ExtraRight");
                            extraRight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //ExtraTop
                        float extraTop = 0;
                        if (backgroundEle.HasAttribute("ExtraTop"))
                        {
                            attributeValue = backgroundEle.GetAttribute("ExtraTop");
                            extraTop = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        XmlNode colorNode = backgroundNode.SelectSingleNode("Color");
                        // A missing Color child paints a black background.
                        BaseColor color = GetBaseColor(colorNode);

                        // SetBackground takes the extras in left, bottom, right, top order, which
                        // differs from the order they are read above.
                        chunk = chunk.SetBackground(color, extraLeft, extraBottom,extraRight,extraTop);
                    }
                }
            }

            //TextRenderMode
            if (rootEle.HasAttribute("TextRenderMode"))
            {
                attributeValue = rootEle.GetAttribute("TextRenderMode");
                // Same flag-plus-child pattern; the child holds StrokeWidth, Mode and an optional
                // Color.
                if (int.Parse(attributeValue) == 1)
                {
                    XmlNode textRenderModeNode = root.SelectSingleNode("TextRenderMode");
                    if (textRenderModeNode != null)
                    {
                        XmlElement textRenderModeEle = (XmlElement)textRenderModeNode;

                        //StrokeWidth
                        float strokeWidth = 0;
                        // StrokeWidth defaults to 0 and matters only for the modes that stroke the
                        // outline.
                        if (textRenderModeEle.HasAttribute("StrokeWidth"))
                        {
                            attributeValue = textRenderModeEle.GetAttribute("StrokeWidth");
                            strokeWidth = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                        }

                        //Mode
                        int mode = 0;
                        if (textRenderModeEle.HasAttribute("Mode"))
                        {
                            attributeValue = textRenderModeEle.GetAttribute("Mode");
                            mode = int.Parse(attributeValue);
                        }

                        int renderMode = 0;
                        // The mode codes follow the PDF text rendering mode order 0–7: fill,
                        // stroke, fill and stroke, invisible, then the same three with clipping
                        // added, then clip only. Any other value falls back to fill.
                        switch (mode)
                        {
                            case 0:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL;
                                break;
                            case 1:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_STROKE;
                                break;
                            case 2:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE;
                                break;
                            case 3:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_INVISIBLE;
                                break;
                            case 4:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_CLIP;
                                break;
                            case 5:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_STROKE_CLIP;
                                break;
                            case 6:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE_CLIP;
                                break;
                            case 7:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_CLIP;
                                break;
                            default:
                                renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL;
                                break;
                        }

                        XmlNode colorNode = textRenderModeNode.SelectSingleNode("Color");
                        // The color is used for the outline in stroking modes; a missing child
                        // gives black.
                        BaseColor color = GetBaseColor(colorNode);

                        chunk = chunk.SetTextRenderMode(renderMode, strokeWidth, color);
                    }
                }
            }

            //Image
            if (rootEle.HasAttribute("Image"))
            {
                attributeValue = rootEle.GetAttribute("Image");
                if (int.Parse(attributeValue) == 1)
                {
                    // The Image flag also needs a child Image element carrying the file name and
                    // fit settings.
                    XmlNode imageNode = root.SelectSingleNode("Image");
                    if (imageNode != null)
                    {
                        // GetImage returns a scaled copy of the shared cached image. If it fails,
                        // the chunk built so far is kept.
                        Image image = GetImage(imageNode, imageDict);
                        if (image != null)
                        {
                            // An image chunk with no offset and changeLeading set to true, so the
                            // line grows to the image's height. It replaces any text or separator
                            // chunk built above.
                            chunk = new Chunk(image, 0, 0, true);
                        }
                    }
                }
            }

            return chunk;
        }

        /// <summary>
        /// This is the object-model twin, with a different precedence: an image chunk is decided
        /// first and returned at once, then a line separator, then a text chunk. It returns null
        /// when the image fails to load, when no font object is set, or when the text is empty;
        /// callers skip null chunks. The underline, strike-through, background and render mode run
        /// only when their ColorObj is non-null, with no fallback to black.
        /// </summary>
        public static Chunk GetChunk(ChunkObj chunkObj, Dictionary<string, Image> imageDict)
        {
            // When TextImage is set, all other chunk fields are ignored.
            if (chunkObj.TextImage)
            {
                Image img = GetImage(chunkObj.ImageObject, imageDict);
                if (img != null)
                {
                    return new Chunk(img, 0, 0, true);
                }
                return null;
            }
            if (chunkObj.LineSeparator)
            {
                float width = chunkObj.LineSeparatorWidth;
                float percentage = chunkObj.LineSeparatorPercentage;
                float offset = chunkObj.LineSeparatorOffset;
                int alignment = chunkObj.LineSeparatorAlignment;
                BaseColor color = GetBaseColor(chunkObj.LineSeparatorColor);
                // The separator is the one effect here whose missing color falls back to black.
                if (color == null)
                {
                    color = BaseColor.Black;
                }
                LineSeparator lineSeparator = new LineSeparator(width, percentage, color, alignment, offset);
                // The separator chunk is returned directly, so no font, text or decoration is
                // needed for it.
                return new Chunk(lineSeparator);
            }

            Font font = null;
            // The chunk's own font wins over the inherited default; with neither, the chunk is
            // dropped.
            if (chunkObj.FontObject != null)
            {
                font = GetFont(chunkObj.FontObject);
            }
            else if (chunkObj.DefaultFontObject != null)
            {
                font = GetFont(chunkObj.DefaultFontObject);
            }

            if (font == null)
            {
                return null;
            }
                
            string contents = chunkObj.Contents;
            // Empty text yields no chunk at all, so an empty run adds nothing to its phrase or
            // paragraph.
            if(contents.Length == 0)
            {
                return null;
            }

            Chunk chunk = new Chunk(chunkObj.Contents, font);
            // These four setters run unconditionally, so ChunkObj must carry usable values for
            // them: the scale factor, rise, character spacing and word spacing are applied exactly
            // as stored.
            chunk = chunk.SetHorizontalScaling(chunkObj.HScale);
            chunk = chunk.SetTextRise(chunkObj.SubSupScript);
            chunk = chunk.SetCharacterSpacing(chunkObj.CharSpacing);
            chunk = chunk.SetWordSpacing(chunkObj.WordSpacing);

            if(chunkObj.UnderLine)
            {
                float thick = chunkObj.UnderLineThick;
                float thickMul = chunkObj.UnderLineThickMul;
                float yPosition = chunkObj.UnderLineYPosition;
                float yPositionMul = chunkObj.UnderLineYPositionMul;
                BaseColor color = GetBaseColor(chunkObj.UnderLineColor);
                if (color != null)
                {
                    // Same formula as the XML form: thickness is Thick + ThickMul × font size and
                    // height is YPosition + YPositionMul × font size.
                    chunk = chunk.SetUnderline(color, thick, thickMul, yPosition, yPositionMul, PdfContentByte.LINE_CAP_BUTT);
                }

            }

            if(chunkObj.StrikeThrough)
            {
                float thick = chunkObj.StrikeThroughThick;
                float thickMul = chunkObj.StrikeThroughThickMul;
                float yPosition = chunkObj.StrikeThroughYPosition;
                float yPositionMul = chunkObj.StrikeThroughYPositionMul;
                BaseColor color = GetBaseColor(chunkObj.StrikeThroughColor);
                if (color != null)
                {
                    // Strike-through is another SetUnderline line; its height comes from the
                    // StrikeThrough fields and it sits alongside any underline.
                    chunk = chunk.SetUnderline(color, thick, thickMul, yPosition, yPositionMul, PdfContentByte.LINE_CAP_BUTT);
                }
            }

            if(chunkObj.Skew)
            {
                float alpha = chunkObj.SkewAlpha;
                float beta = chunkObj.SkewBeta;
                // Both angles are in degrees, as in the XML form.
                chunk = chunk.SetSkew(alpha, beta);
            }

            if(chunkObj.BackGround)
            {
                float extraLeft = chunkObj.ExtraLeft;
                float extraRight = chunkObj.ExtraRight;
                float extraTop = chunkObj.ExtraTop;
                float extraBottom = chunkObj.ExtraBottom;
                BaseColor color = GetBaseColor(chunkObj.BackGroundColor);
                if (color != null)
                {
                    // Note the left, bottom, right, top argument order, which differs from the
                    // order of the locals above.
                    chunk = chunk.SetBackground(color, extraLeft, extraBottom,
                        extraRight, extraTop);
                }
            }

            if(chunkObj.TextRenderMode)
            {
                float strokeWidth = chunkObj.RenderStrokeWidth;
                int mode = chunkObj.RenderMode;
                int renderMode = 0;
                // Same 0–7 mapping as the XML form; unknown codes draw filled text.
                switch (mode)
                {
                    case 0:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL;
                        break;
                    case 1:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_STROKE;
                        break;
                    case 2:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE;
                        break;
                    case 3:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_INVISIBLE;
                        break;
                    case 4:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_CLIP;
                        break;
                    case 5:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_STROKE_CLIP;
                        break;
                    case 6:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE_CLIP;
                        break;
                    case 7:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_CLIP;
                        break;
                    default:
                        renderMode = PdfContentByte.TEXT_RENDER_MODE_FILL;
                        break;
                }
                BaseColor color = GetBaseColor(chunkObj.RenderColor);
                if (color != null)
                {
                    // The render mode is applied only when a color exists, so a mode with a null
                    // color leaves the text drawn the default way.
                    chunk = chunk.SetTextRenderMode(renderMode, strokeWidth, color);
                }

            }

            return chunk;
        }
        #endregion

        #region Phrase Set
        /// <summary>
        /// Builds a Phrase whose font and leading come from the element, then appends the children
        /// in document order. Chunk elements go through GetChunk, and S elements become plain text
        /// in the phrase's font. Any other child, including the Font element itself and whitespace
        /// text nodes, is skipped.
        /// </summary>
        public static Phrase GetPhrase(XmlNode root, Dictionary<string, Image> imageDict)
        {
            Phrase phrase = null;
            string attributeValue;
            XmlElement rootEle = (XmlElement)root;
            //Leading
            float leading = (float)1.1;
            if (rootEle.HasAttribute("Leading"))
            {
                attributeValue = rootEle.GetAttribute("Leading");
                leading = float.Parse(attributeValue, CultureInfo.InvariantCulture);
            }

            
            //Font
            XmlNode fontNode = root.SelectSingleNode("Font");
            // A missing Font child gives the 12-point default, which also becomes the font for
            // bare S text below.
            Font font = GetFont(fontNode);

            // The empty string gives a phrase with no text yet, but with its font and leading set
            // for what is added next.
            phrase = new Phrase("", font);
            phrase.MultipliedLeading = leading;

            XmlNodeList childList = root.ChildNodes;
            foreach (XmlNode childNode in childList)
            {
                string name = childNode.Name;
                if (name == "Chunk")
                {
                    // A Chunk child keeps its own font and decorations, independent of the phrase
                    // font.
                    Chunk chunk = GetChunk(childNode, imageDict);
                    if (chunk != null)
                    {
                        phrase.Add(chunk);
                    }
                }
                else if (name == "S")
                {
                    string contents = childNode.InnerText;
                    // Empty S elements add nothing.
                    if (contents.Length > 0)
                    {
                        phrase.Add(new Chunk(contents, font));
                    }
                }
            }

            return phrase;
        }

        /// <summary>
        /// This is the object-model twin; it returns null when neither FontObject nor
        /// DefaultFontObject yields a font. Every FlowObjList entry is cast to ChunkObj, so a
        /// phrase may only contain chunks, and any other flow type throws InvalidCastException.
        /// </summary>
        public static Phrase GetPhrase(PhraseObj phraseObj, Dictionary<string, Image> imageDict)
        {
            Phrase phrase = null;
            //Leading
            float leading = phraseObj.MultipliedLeading;


            //Font
            Font font = null;
            if (phraseObj.FontObject != null)
            {
                font = GetFont(phraseObj.FontObject);
            }
            else if (phraseObj.DefaultFontObject != null)
            {
                font = GetFont(phraseObj.DefaultFontObject);
            }

            if (font == null)
            {
                return null;
            }

            phrase = new Phrase("", font);
            // The leading multiplier is taken as stored, with no 1.1 default on this path.
            phrase.MultipliedLeading = leading;
            
            foreach (IBaseFlowObj flowObj in phraseObj.FlowObjList)
            {
                // Null chunks (failed image, empty text, no font) are skipped rather than added.
                Chunk chunk = GetChunk((ChunkObj)flowObj, imageDict);
                if (chunk != null)
                {
                    phrase.Add(chunk);
                }
            }         
            return phrase;
        }
        #endregion

        #region Paragraph Set
        /// <summary>
        /// Builds a Paragraph from an element's attributes and its Chunk and Phrase children. Each
        /// layout attribute is applied only when present, so absent ones keep iText's Paragraph
        /// defaults; leading is the exception and defaults to a 1.1 multiplier. Unlike GetPhrase,
        /// bare S text children are not added here.
        /// </summary>
        public static Paragraph GetParagraph(XmlNode root, Dictionary<string, Image> imageDict)
        {
            Paragraph paragraph = null;
            XmlElement rootEle = (XmlElement)root;

            string attributeValue;

            //Leading
            float leading = (float)1.1;
            if (rootEle.HasAttribute("Leading"))
            {
                attributeValue = rootEle.GetAttribute("Leading");
                // The multiplier is relative to the paragraph font, e.g. 1.5 with 10-point text
                // gives 15 points between baselines.
                leading = float.Parse(attributeValue, CultureInfo.InvariantCulture);
            }

            //Font
            XmlNode fontNode = root.SelectSingleNode("Font");
            Font font = GetFont(fontNode);

            paragraph = new Paragraph("", font);
            paragraph.MultipliedLeading = leading;

            //Alignment
            if (rootEle.HasAttribute("Alignment"))
            {
                int alignment = 0;
                attributeValue = rootEle.GetAttribute("Alignment");
                alignment = int.Parse(attributeValue);
                int hAlign;
                // The XML uses its own codes 0–4 (left, center, right, justified, and justified
                // including the last line). These are mapped to iText's Element constants, which
                // do not share those numbers for every case; anything else becomes left.
                switch (alignment)
                {
                    case 0:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                    case 1:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                    case 2:
                        hAlign = Element.ALIGN_RIGHT;
                        break;
                    case 3:
                        hAlign = Element.ALIGN_JUSTIFIED;
                        break;
                    case 4:
                        hAlign = Element.ALIGN_JUSTIFIED_ALL;
                        break;
                    default:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                }
                paragraph.Alignment = hAlign;
            }

            //IndentLeft
            if (rootEle.HasAttribute("IndentLeft"))
            {
                float indentLeft = 0;
                attributeValue = rootEle.GetAttribute("IndentLeft");
                indentLeft = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // The indents and spacings below are all in points.
                paragraph.IndentationLeft = indentLeft;
            }

            // IndentRight
            if (rootEle.HasAttribute("IndentRight"))
            {
                float indentRight = 0;
                attributeValue = rootEle.GetAttribute("IndentRight");
                indentRight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                paragraph.IndentationRight = indentRight;
            }

            //FirstLineIndent
            if (rootEle.HasAttribute("FirstLineIndent"))
            {
                float firstLineIndent = 0;
                attributeValue = rootEle.GetAttribute("FirstLineIndent");
                firstLineIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // FirstLineIndent shifts only the first line relative to the left indent; a
                // negative value gives a hanging first line.
                paragraph.FirstLineIndent = firstLineIndent;
            }

            // SpaceBefore
            if (rootEle.HasAttribute("SpaceBefore"))
            {
                float spaceBefore = 0;
                attributeValue = rootEle.GetAttribute("SpaceBefore");
                spaceBefore = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                paragraph.SpacingBefore = spaceBefore;
            }
            // SpaceAfter
            if (rootEle.HasAttribute("SpaceAfter"))
            {
                float spaceAfter = 0;
                attributeValue = rootEle.GetAttribute("SpaceAfter");
                spaceAfter = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                paragraph.SpacingAfter = spaceAfter;
            }

            //ExtraParaSpace
            if (rootEle.HasAttribute("ExtraParaSpace"))
            {
                float extraParaSpace = 0;
                attributeValue = rootEle.GetAttribute("ExtraParaSpace");
                extraParaSpace = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                paragraph.ExtraParagraphSpace = extraParaSpace;
            }

            //KeepTogether
            if (rootEle.HasAttribute("KeepTogether"))
            {
                bool keepTogether = false;
                attributeValue = rootEle.GetAttribute("KeepTogether");
                // Any nonzero value counts as true here, whereas the font style flags require
                // exactly 1.
                keepTogether = (int.Parse(attributeValue) == 0 ? false : true);
                paragraph.KeepTogether = keepTogether;
            }

            // Children are added in document order, and only the names Chunk and Phrase are used.
            XmlNodeList childList = root.ChildNodes;
            foreach (XmlNode childNode in childList)
            {
                string name = childNode.Name;
                if (name == "Chunk")
                {
                    Chunk chunk = GetChunk(childNode, imageDict);
                    if (chunk != null)
                    {
                        paragraph.Add(chunk);
                    }
                }
                else if (name == "Phrase")
                {
                    // A nested Phrase brings its own font and leading, independent of the
                    // paragraph's.
                    Phrase phrase = GetPhrase(childNode, imageDict);
                    if(phrase != null)
                    {
                        paragraph.Add(phrase);
                    }
                }
            }
            return paragraph;

        }

        /// <summary>
        /// This is the object-model twin; it returns null for a null object or when no font can be
        /// built. All layout values are applied unconditionally, using the same 0–4 alignment
        /// mapping. FlowObjList entries of chunk or phrase type are added, and other types are
        /// skipped.
        /// </summary>
        public static Paragraph GetParagraph(ParagraphObj paragraphObj, Dictionary<string, Image> imageDict)
        {
            Paragraph paragraph = null;
            if (paragraphObj == null)
            {
                return null;
            }

            //Leading
            float leading = paragraphObj.MultipliedLeading;

            //Font
            Font font = null;
            if (paragraphObj.FontObject != null)
            {
                font = GetFont(paragraphObj.FontObject);
            }
            else if (paragraphObj.DefaultFontObject != null)
            {
                font = GetFont(paragraphObj.DefaultFontObject);
            }

            if (font == null)
            {
                return null;
            }

            paragraph = new Paragraph("", font);
            paragraph.MultipliedLeading = leading;

            int alignment = paragraphObj.Alignment;
            int hAlign;
            // Same mapping as the XML form; an unknown code gives left.
            switch (alignment)
            {
                case 0:
                    hAlign = Element.ALIGN_LEFT;
                    break;
                case 1:
                    hAlign = Element.ALIGN_CENTER;
                    break;
                case 2:
                    hAlign = Element.ALIGN_RIGHT;
                    break;
                case 3:
                    hAlign = Element.ALIGN_JUSTIFIED;
                    break;
                case 4:
                    hAlign = Element.ALIGN_JUSTIFIED_ALL;
                    break;
                default:
                    hAlign = Element.ALIGN_LEFT;
                    break;
            }
            paragraph.Alignment = hAlign;

            paragraph.IndentationLeft = paragraphObj.IndentLeft;
            paragraph.IndentationRight = paragraphObj.IndentRight;

            paragraph.FirstLineIndent = paragraphObj.FirstLineIndent;

            paragraph.SpacingBefore = paragraphObj.SpaceBefore;
            paragraph.SpacingAfter = paragraphObj.SpaceAfter;

            paragraph.ExtraParagraphSpace = paragraphObj.ExtraParaSpace;

            // KeepTogether is assigned from the object in every case, so false clears any earlier
            // setting.
            paragraph.KeepTogether = paragraphObj.KeepTogether;

            foreach (IBaseFlowObj flowObj in paragraphObj.FlowObjList)
            {
                if(flowObj.Type == BaseFlowType.FLOW_TYPE_CHUNK)
                {
                    // The cast is safe only because Type was checked on the line above.
                    Chunk chunk = GetChunk((ChunkObj)flowObj, imageDict);
                    if (chunk != null)
                    {
                        paragraph.Add(chunk);
                    }
                }
                else if(flowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
                {
                    Phrase phrase = GetPhrase((PhraseObj)flowObj, imageDict);
                    if(phrase != null)
                    {
                        paragraph.Add(phrase);
                    }
                }
            }
            return paragraph;
        }
        #endregion

        #region ListItem Set
        /// <summary>
        /// Get ListItem form root xmlNode
        /// </summary>
        public static ListItem GetListItem(XmlNode root, Dictionary<string, Image> imageDict)
        {
            // Same attribute handling as GetParagraph, plus a list symbol and auto-indent. A
            // ListItem is a Paragraph, so the shared settings behave the same way.
            ListItem listItem = null;
            XmlElement rootEle = (XmlElement)root;

            string attributeValue;

            //Leading
            float leading = (float)1.1;
            // Same 1.1 default multiplier as paragraphs and phrases.
            if (rootEle.HasAttribute("Leading"))
            {
                attributeValue = rootEle.GetAttribute("Leading");
                leading = float.Parse(attributeValue, CultureInfo.InvariantCulture);
            }

            //Font
            XmlNode fontNode = root.SelectSingleNode("Font");
            Font font = GetFont(fontNode);

            listItem = new ListItem("", font);
            listItem.MultipliedLeading = leading;

            //Alignment
            if (rootEle.HasAttribute("Alignment"))
            {
                int alignment = 0;
                attributeValue = rootEle.GetAttribute("Alignment");
                alignment = int.Parse(attributeValue);
                int hAlign;
                // Same 0–4 alignment codes as GetParagraph.
                switch (alignment)
                {
                    case 0:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                    case 1:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                    case 2:
                        hAlign = Element.ALIGN_RIGHT;
                        break;
                    case 3:
                        hAlign = Element.ALIGN_JUSTIFIED;
                        break;
                    case 4:
                        hAlign = Element.ALIGN_JUSTIFIED_ALL;
                        break;
                    default:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                }
                listItem.Alignment = hAlign;
            }

            //IndentLeft
            if (rootEle.HasAttribute("IndentLeft"))
            {
                float indentLeft = 0;
                attributeValue = rootEle.GetAttribute("IndentLeft");
                indentLeft = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.IndentationLeft = indentLeft;
            }

            // IndentRight
            if (rootEle.HasAttribute("IndentRight"))
            {
                float indentRight = 0;
                attributeValue = rootEle.GetAttribute("IndentRight");
                indentRight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.IndentationRight = indentRight;
            }

            //FirstLineIndent
            if (rootEle.HasAttribute("FirstLineIndent"))
            {
                float firstLineIndent = 0;
                attributeValue = rootEle.GetAttribute("FirstLineIndent");
                firstLineIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.FirstLineIndent = firstLineIndent;
            }

            // SpaceBefore
            if (rootEle.HasAttribute("SpaceBefore"))
            {
                float spaceBefore = 0;
                attributeValue = rootEle.GetAttribute("SpaceBefore");
                spaceBefore = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.SpacingBefore = spaceBefore;
            }
            // SpaceAfter
            if (rootEle.HasAttribute("SpaceAfter"))
            {
                float spaceAfter = 0;
                attributeValue = rootEle.GetAttribute("SpaceAfter");
                spaceAfter = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.SpacingAfter = spaceAfter;
            }

            //ExtraParaSpace
            if (rootEle.HasAttribute("ExtraParaSpace"))
            {
                float extraParaSpace = 0;
                attributeValue = rootEle.GetAttribute("ExtraParaSpace");
                extraParaSpace = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                listItem.ExtraParagraphSpace = extraParaSpace;
            }

            //KeepTogether
            if (rootEle.HasAttribute("KeepTogether"))
            {
                bool keepTogether = false;
                attributeValue = rootEle.GetAttribute("KeepTogether");
                keepTogether = (int.Parse(attributeValue) == 0 ? false : true);
                listItem.KeepTogether = keepTogether;
            }

            //ListSymbol
            bool isListSymbol = false;
            Chunk symbolChunk = null;
            // When ListSymbol is switched on, the child ListSymbol element is read as a full
            // chunk, so the symbol can carry its own font, color or even an image, and it becomes
            // this item's symbol.
            if (rootEle.HasAttribute("ListSymbol"))
            {
                attributeValue = rootEle.GetAttribute("ListSymbol");
                isListSymbol = (int.Parse(attributeValue) == 0 ? false : true);
                if (isListSymbol)
                {
                    XmlNode chunkNode = root.SelectSingleNode("ListSymbol");
                    symbolChunk = GetChunk(chunkNode, imageDict);
                    if (symbolChunk != null)
                    {
                        listItem.ListSymbol = symbolChunk;
                    }
                }
            }


            // AutoIndent          
            if (rootEle.HasAttribute("AutoIndent"))
            {
                bool autoIndent = false;
                attributeValue = rootEle.GetAttribute("AutoIndent");
                autoIndent = (int.Parse(attributeValue) == 0 ? false : true);
                // AutoIndent is applied only when a symbol exists. ListItem.SetIndentationLeft
                // with autoindent set to true makes the left indent equal to the symbol's width,
                // replacing any IndentLeft read above; without a symbol there is no width to read.
                if (autoIndent && symbolChunk != null)
                {
                    listItem.SetIndentationLeft(listItem.IndentationLeft, autoIndent);
                }
            }

            // Content children follow the same Chunk and Phrase rules as in GetParagraph; the
            // ListSymbol child is not one of them.
            XmlNodeList childList = root.ChildNodes;
            foreach (XmlNode childNode in childList)
            {
                string name = childNode.Name;
                if (name == "Chunk")
                {
                    Chunk chunk = GetChunk(childNode, imageDict);
                    if (chunk != null)
                    {
                        listItem.Add(chunk);
                    }
                }
                else if (name == "Phrase")
                {
                    Phrase phrase = GetPhrase(childNode, imageDict);
                    if (phrase != null)
                    {
                        listItem.Add(phrase);
                    }
                }
            }
            return listItem;

        }

        /// <summary>
        /// This is the object-model twin; it returns null for a null object or when no font can be
        /// built. When ListSymbol is set, the symbol chunk is built from SymbolChunkObj, and
        /// auto-indent again runs only when the item ends up with a symbol.
        /// </summary>
        public static ListItem GetListItem(ListItemObj listItemObj, Dictionary<string, Image> imageDict)
        {
            ListItem listItem = null;
            if(listItemObj == null)
            {
                return null;
            }

            //Font
            Font font = null;
            if (listItemObj.FontObject != null)
            {
                font = GetFont(listItemObj.FontObject);
            }
            else if (listItemObj.DefaultFontObject != null)
            {
                font = GetFont(listItemObj.DefaultFontObject);
            }
            if (font == null)
            {
                return null;
            }

            //Leading
            float leading = listItemObj.MultipliedLeading;

            listItem = new ListItem("", font);
            // The leading multiplier comes from the object, with no default on this path.
            listItem.MultipliedLeading = leading;

            //Alignment
            int alignment = listItemObj.Alignment;
            int hAlign;
            switch (alignment)
            {
                case 0:
                    hAlign = Element.ALIGN_LEFT;
                    break;
                case 1:
                    hAlign = Element.ALIGN_CENTER;
                    break;
                case 2:
                    hAlign = Element.ALIGN_RIGHT;
                    break;
                case 3:
                    hAlign = Element.ALIGN_JUSTIFIED;
                    break;
                case 4:
                    hAlign = Element.ALIGN_JUSTIFIED_ALL;
                    break;
                default:
                    hAlign = Element.ALIGN_LEFT;
                    break;
            }
            listItem.Alignment = hAlign;

            listItem.IndentationLeft = listItemObj.IndentLeft;
            listItem.IndentationRight = listItemObj.IndentRight;

            listItem.FirstLineIndent = listItemObj.FirstLineIndent;

            listItem.SpacingBefore = listItemObj.SpaceBefore;
            listItem.SpacingAfter = listItemObj.SpaceAfter;

            listItem.ExtraParagraphSpace = listItemObj.ExtraParaSpace;

            // All layout values, like KeepTogether here, are assigned unconditionally from the
            // object.
            listItem.KeepTogether = listItemObj.KeepTogether;

            //ListSymbol
            if (listItemObj.ListSymbol)
            {
                Chunk symbolChunk = GetChunk(listItemObj.SymbolChunkObj, imageDict);
                listItem.ListSymbol = symbolChunk;

            }

            // The built item's ListSymbol is checked, so a symbol chunk that came back null also
            // skips auto-indent.
            if(listItemObj.AutoIndent && listItemObj.AutoIndent && listItem.ListSymbol != null)
            {
                listItem.SetIndentationLeft(listItem.IndentationLeft, listItemObj.AutoIndent);
            }
               

            // Only chunk and phrase entries are added; other flow types are skipped.
            foreach (IBaseFlowObj flowObj in listItemObj.FlowObjList)
            {
                if (flowObj.Type == BaseFlowType.FLOW_TYPE_CHUNK)
                {
                    Chunk chunk = GetChunk((ChunkObj)flowObj, imageDict);
                    if (chunk != null)
                    {
                        listItem.Add(chunk);
                    }
                }
                else if (flowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
                {
                    Phrase phrase = GetPhrase((PhraseObj)flowObj, imageDict);
                    if (phrase != null)
                    {
                        listItem.Add(phrase);
                    }
                }
            }
            return listItem;
        }
        #endregion

        #region List Set
        /// <summary>
        /// Builds a list, choosing the iText list class from Type, then applies numbering and
        /// symbol settings before adding children, because List.Add uses the list's numbering,
        /// symbols and indent as each item is added. Child List elements are built recursively as
        /// nested lists and ListItem elements as items; other children are skipped.
        /// </summary>
        public static List GetList(XmlNode root, Dictionary<string, Image> imageDict)
        {
            List list = null;
            string attributeValue = "";
            XmlElement rootEle = (XmlElement)root;


            //SymbolIndent
            float symbolIndent = 12;
            // SymbolIndent is the width reserved for the bullet or number, in points; it defaults
            // to 12.
            if (rootEle.HasAttribute("SymbolIndent"))
            {
                attributeValue = rootEle.GetAttribute("SymbolIndent");
                symbolIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
            }

            //Lowercase
            bool lowercase = false;
            if (rootEle.HasAttribute("Lowercase"))
            {
                attributeValue = rootEle.GetAttribute("Lowercase");
                lowercase = (int.Parse(attributeValue) == 0 ? false : true);
            }

            //ListType
            int listType = 0;
            if (rootEle.HasAttribute("Type"))
            {
                attributeValue = rootEle.GetAttribute("Type");
                listType = int.Parse(attributeValue);
            }
            // Types 1 to 4 pick a special list class. Anything else, including a missing Type,
            // builds a plain List where Numbered and Lettered choose between bullets, numbers and
            // letters.
            if (listType < 1 || listType > 4)
            {
                bool numbered = false;
                if (rootEle.HasAttribute("Numbered"))
                {
                    attributeValue = rootEle.GetAttribute("Numbered");
                    numbered = (int.Parse(attributeValue) == 0 ? false : true);
                }
                bool lettered = false;
                if (rootEle.HasAttribute("Lettered"))
                {
                    attributeValue = rootEle.GetAttribute("Lettered");
                    lettered = (int.Parse(attributeValue) == 0 ? false : true);
                }
                list = new List(numbered, lettered, symbolIndent);
                // Lowercase matters for lettered plain lists, giving a, b, c instead of A, B, C.
                list.Lowercase = lowercase;
            }
            else if (listType == 1)//Roman
            {
                // The special list constructors take an int indent, so the value is truncated,
                // e.g. 12.7 becomes 12. Lowercase goes through the constructor here instead of the
                // property.
                list = new RomanList(lowercase, (int)symbolIndent);
            }
            else if (listType == 2)//GreekList
            {
                list = new GreekList(lowercase, (int)symbolIndent);
            }
            else if (listType == 3)//ZapfDingbatsNumberList
            {
                int numberType = 0;
                if (rootEle.HasAttribute("NumberType"))
                {
                    attributeValue = rootEle.GetAttribute("NumberType");
                    numberType = int.Parse(attributeValue);
                }
                // NumberType defaults to 0 and is passed to ZapfDingbatsNumberList unchanged.
                list = new ZapfDingbatsNumberList(numberType, (int)symbolIndent);
            }
            else if (listType == 4)//ZapfDingbatsList
            {
                // CharNumber defaults to 42 and is passed to ZapfDingbatsList unchanged.
                int charNumber = 42;
                if (rootEle.HasAttribute("CharNumber"))
                {
                    attributeValue = rootEle.GetAttribute("CharNumber");
                    charNumber = int.Parse(attributeValue);
                }
                list = new ZapfDingbatsList(charNumber, (int)symbolIndent);
            }

            //Autoindent
            if (rootEle.HasAttribute("Autoindent"))
            {
                bool autoindent = false;
                attributeValue = rootEle.GetAttribute("Autoindent");
                autoindent = (int.Parse(attributeValue) == 0 ? false : true);
                // Autoindent and Alignindent are set only when present, so absent ones keep the
                // list class's defaults.
                list.Autoindent = autoindent;
            }

            //Alignindent
            if (rootEle.HasAttribute("Alignindent"))
            {
                bool alignIndent = false;
                attributeValue = rootEle.GetAttribute("Alignindent");
                alignIndent = (int.Parse(attributeValue) == 0 ? false : true);
                list.Alignindent = alignIndent;
            }

            // First
            if (rootEle.HasAttribute("First"))
            {
                int first = 0;
                attributeValue = rootEle.GetAttribute("First");
                first = int.Parse(attributeValue);
                // First sets the number the list starts counting from.
                list.First = first;
            }

            //PreSymbol
            if (rootEle.HasAttribute("PreSymbol"))
            {
                attributeValue = rootEle.GetAttribute("PreSymbol");
                // PreSymbol and PostSymbol are placed around each generated number or letter, e.g.
                // "(" and ")" turn 1 into (1).
                list.PreSymbol = attributeValue;
            }

            //PostSymbol
            if (rootEle.HasAttribute("PostSymbol"))
            {
                attributeValue = rootEle.GetAttribute("PostSymbol");
                list.PostSymbol = attributeValue;
            }

            //ListSymbol
            bool isListSymbol = false;
            Chunk symbolChunk = null;
            if (rootEle.HasAttribute("ListSymbol"))
            {
                attributeValue = rootEle.GetAttribute("ListSymbol");
                isListSymbol = (int.Parse(attributeValue) == 0 ? false : true);
                if (isListSymbol)
                {
                    XmlNode chunkNode = root.SelectSingleNode("ListSymbol");
                    // The symbol chunk is set before any item is added below, so the items added
                    // afterwards can use it.
                    symbolChunk = GetChunk(chunkNode, imageDict);
                    if (symbolChunk != null)
                    {
                        list.ListSymbol = symbolChunk;
                    }
                }
            }

            //IndentationLeft
            if (rootEle.HasAttribute("IndentationLeft"))
            {
                float indentationLeft = 0;
                attributeValue = rootEle.GetAttribute("IndentationLeft");
                indentationLeft = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // The whole list's indentation, in points.
                list.IndentationLeft = indentationLeft;
            }

            // IndentationRight
            if (rootEle.HasAttribute("IndentationRight"))
            {
                float indentationRight = 0;
                attributeValue = rootEle.GetAttribute("IndentationRight");
                indentationRight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                list.IndentationRight = indentationRight;
            }

            XmlNodeList childList = root.ChildNodes;
            foreach (XmlNode childNode in childList)
            {
                string name = childNode.Name;
                if (name == "List")
                {
                    // The recursion handles nesting to any depth, and every level shares the same
                    // imageDict.
                    List childList2 = GetList(childNode, imageDict);
                    if (childList2 != null)
                    {
                        list.Add(childList2);
                    }
                }
                else if (name == "ListItem")
                {
                    ListItem listItem = GetListItem(childNode, imageDict);
                    if (listItem != null)
                    {
                        list.Add(listItem);
                    }
                }
            }
            return list;

        }

        /// <summary>
        /// This is the object-model twin. ListType 0 builds a plain List, and 1 to 4 build the same
        /// special classes as the XML form. All settings are applied unconditionally before
        /// FlowObjList is walked; list entries recurse, list-item entries go through GetListItem,
        /// and other flow types are skipped.
        /// </summary>
        public static List GetList(ListObj listObj, Dictionary<string, Image> imageDict)
        {
            List list = null;
            if (listObj == null)
            {
                return null;
            }

            //SymbolIndent
            float symbolIndent = listObj.SymbolIndent;

            //Lowercase
            bool lowercase = listObj.Lowercase;

            //ListType
            int listType = listObj.ListType;
            if (listType == 0)
            {
                bool numbered = listObj.Numbered;
                bool lettered = listObj.Lettered;
                list = new List(numbered, lettered, symbolIndent);
                // Lowercase is set through the property only for the plain list; the special
                // classes take it in their constructors.
                list.Lowercase = lowercase;
            }
            else if (listType == 1)//Roman
            {
                list = new RomanList(lowercase, (int)symbolIndent);
            }
            else if (listType == 2)//GreekList
            {
                list = new GreekList(lowercase, (int)symbolIndent);
            }
            else if (listType == 3)//ZapfDingbatsNumberList
            {
                int numberType = listObj.NumberType;
                // The ZapfDingbats variants take NumberType or CharNumber from the object as
                // stored.
                list = new ZapfDingbatsNumberList(numberType, (int)symbolIndent);
            }
            else if (listType == 4)//ZapfDingbatsList
            {
                int charNumber = listObj.CharNumber;
                list = new ZapfDingbatsList(charNumber, (int)symbolIndent);
            }
            
            //Autoindent
            list.Autoindent = listObj.Autoindent;

            //Alignindent           
            list.Alignindent = listObj.Alignindent;
            

            // First
            list.First = listObj.First;         

            //PreSymbol
            list.PreSymbol = listObj.PreSymbol;

            //PostSymbol
            list.PostSymbol = listObj.PostSymbol;

            //ListSymbol
          
            if (listObj.ListSymbol)
            {
                // The symbol is built before the items are added, in the same order as the XML
                // form.
                Chunk symbolChunk = GetChunk(listObj.SymbolChunkObj, imageDict);
                list.ListSymbol = symbolChunk;
            }

            //IndentationLeft
            list.IndentationLeft = listObj.IndentationLeft;

            // IndentationRight
            list.IndentationRight = listObj.IndentationRight;

            foreach (IBaseFlowObj flowObj in listObj.FlowObjList)
            {
                if (flowObj.Type == BaseFlowType.FLOW_TYPE_LIST)
                {
                    // Nested lists are built with the same imageDict as their parent.
                    List childList = GetList((ListObj)flowObj, imageDict);
                    if (childList != null)
                    {
                        list.Add(childList);
                    }
                }
                else if (flowObj.Type == BaseFlowType.FLOW_TYPE_LISTITEM)
                {
                    ListItem listItem = GetListItem((ListItemObj)flowObj, imageDict);
                    if (listItem != null)
                    {
                        list.Add(listItem);
                    }
                }
            }
            return list;

        }
        #endregion

        #region Table Set
        /// <summary>
        /// Parses a table's DefaultCellProperty element into cellAttribute, keyed by attribute
        /// name, with the values already converted: alignment as iText Element constants, sizes as
        /// float, flags as bool and the border as a Rectangle. GetCell unboxes each entry with a
        /// direct cast, so every value must be stored with exactly the type written here; a float
        /// boxed as double, for example, would throw InvalidCastException. Only attributes that are
        /// present create keys.
        /// </summary>
        public static void GetDefaultCellProperty(XmlNode root, Dictionary<string, object> cellAttribute)
        {
            //Get Cell Attribute
            //Alignment
            XmlElement rootEle = (XmlElement)root;
            string attributeValue;
            if (rootEle.HasAttribute("HAlignment"))
            {
                attributeValue = rootEle.GetAttribute("HAlignment");
                int hAlign = Element.ALIGN_LEFT;
                int alignment = int.Parse(attributeValue);
                // Cell horizontal codes are 0–2 only, and unknown values fall back to left.
                switch (alignment)
                {
                    case 0:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                    case 1:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                    case 2:
                        hAlign = Element.ALIGN_RIGHT;
                        break;
                    default:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                }
                cellAttribute["HAlignment"] = hAlign;
            }

            //Vertical Alignment
            if (rootEle.HasAttribute("VAlignment"))
            {
                attributeValue = rootEle.GetAttribute("VAlignment");
                int vAlign = Element.ALIGN_TOP;
                int valignment = int.Parse(attributeValue);
                // Vertical codes 0–2 map to top, middle and bottom; anything else is top.
                switch (valignment)
                {
                    case 0:
                        vAlign = Element.ALIGN_TOP;
                        break;
                    case 1:
                        vAlign = Element.ALIGN_MIDDLE;
                        break;
                    case 2:
                        vAlign = Element.ALIGN_BOTTOM;
                        break;
                    default:
                        vAlign = Element.ALIGN_TOP;
                        break;
                }
                cellAttribute["VAlignment"] = vAlign;
            }

            //MinimumHeight
            if (rootEle.HasAttribute("MinimumHeight"))
            {
                attributeValue = rootEle.GetAttribute("MinimumHeight");
                float minimumHeight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // MinimumHeight lets a row grow past it, while FixedHeight below forces the height
                // regardless of content.
                cellAttribute["MinimumHeight"] = minimumHeight;
            }

            // FixedHeight
            if (rootEle.HasAttribute("FixedHeight"))
            {
                attributeValue = rootEle.GetAttribute("FixedHeight");
                float fixedHeight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                cellAttribute["FixedHeight"] = fixedHeight;
            }

            //NoWrap
            if (rootEle.HasAttribute("NoWrap"))
            {
                attributeValue = rootEle.GetAttribute("NoWrap");
                bool noWrap = (int.Parse(attributeValue) == 0 ? false : true);
                // Stored as bool, and any nonzero value means true.
                cellAttribute["NoWrap"] = noWrap;
            }

            //Rotation
            if (rootEle.HasAttribute("Rotation"))
            {
                attributeValue = rootEle.GetAttribute("Rotation");
                // Rotation is in degrees. PdfPCell accepts only multiples of 90, so any other
                // value throws later, when GetCell assigns it.
                int rotation = int.Parse(attributeValue);
                cellAttribute["Rotation"] = rotation;
            }

            //Indent
            if (rootEle.HasAttribute("Indent"))
            {
                attributeValue = rootEle.GetAttribute("Indent");
                // Indent applies to the first line of text-mode cell content and FollowingIndent
                // to the lines after it.
                float indent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                cellAttribute["Indent"] = indent;
            }

            //FollowingIndent
            if (rootEle.HasAttribute("FollowingIndent"))
            {
                attributeValue = rootEle.GetAttribute("FollowingIndent");
                float followingIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                cellAttribute["FollowingIndent"] = followingIndent;
            }

            // RightIndent
            if (rootEle.HasAttribute("RightIndent"))
            {
                attributeValue = rootEle.GetAttribute("RightIndent");
                float rightIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                cellAttribute["RightIndent"] = rightIndent;
            }

            //ExtraParagraphSpace
            if (rootEle.HasAttribute("ExtraParagraphSpace"))
            {
                attributeValue = rootEle.GetAttribute("ExtraParagraphSpace");
                float extraParagraphSpace = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                cellAttribute["ExtraParagraphSpace"] = extraParagraphSpace;
            }

            //SpaceCharRatio
            if (rootEle.HasAttribute("SpaceCharRatio"))
            {
                attributeValue = rootEle.GetAttribute("SpaceCharRatio");
                float spaceCharRatio = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // SpaceCharRatio sets how extra width in fully justified text is shared between
                // wider spaces and wider character spacing.
                cellAttribute["SpaceCharRatio"] = spaceCharRatio;
            }

            //UseAscender
            if (rootEle.HasAttribute("UseAscender"))
            {
                attributeValue = rootEle.GetAttribute("UseAscender");
                // UseAscender and UseDescender make the cell's top and bottom padding measure from
                // the font's ascender and descender instead of from the leading.
                bool useAscender = (int.Parse(attributeValue) == 0 ? false : true);
                cellAttribute["UseAscender"] = useAscender;
            }

            //UseDescender
            if (rootEle.HasAttribute("UseDescender"))
            {
                attributeValue = rootEle.GetAttribute("UseDescender");
                bool useDescender = (int.Parse(attributeValue) == 0 ? false : true);
                cellAttribute["UseDescender"] = useDescender;
            }

            //Padding
            if (rootEle.HasAttribute("Padding"))
            {
                attributeValue = rootEle.GetAttribute("Padding");
                char[] separators = new char[1] { ' ' };
                // Padding is four space-separated numbers in the order left, right, top, bottom;
                // for example, "2 4 1 3" gives left 2, right 4, top 1 and bottom 3. Fewer than
                // four values set no padding at all, and extra values are ignored.
                string[] values = attributeValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length >= 4)
                {
                    float paddingLeft = float.Parse(values[0], CultureInfo.InvariantCulture);
                    float paddingRight = float.Parse(values[1], CultureInfo.InvariantCulture);
                    float paddingTop = float.Parse(values[2], CultureInfo.InvariantCulture);
                    float paddingBottom = float.Parse(values[3], CultureInfo.InvariantCulture);
                    cellAttribute["PaddingLeft"] = paddingLeft;
                    cellAttribute["PaddingRight"] = paddingRight;
                    cellAttribute["PaddingTop"] = paddingTop;
                    cellAttribute["PaddingBottom"] = paddingBottom;
                }
            }

            //Use Border
            if (rootEle.HasAttribute("UseBorder"))
            {
                attributeValue = rootEle.GetAttribute("UseBorder");
                bool useBorder = (int.Parse(attributeValue) == 0 ? false : true);
                // UseBorder and Border are stored only when the flag is nonzero, so a zero flag
                // adds no key and cells keep their default border.
                if (useBorder)
                {
                    XmlNode borderNode = root.SelectSingleNode("Border");
                    // GetRectBorder reads the Border child into one Rectangle, which every cell
                    // using these defaults then reads from.
                    Rectangle border = GetRectBorder(borderNode);
                    cellAttribute["UseBorder"] = useBorder;
                    cellAttribute["Border"] = border;
                }
            }

            //UseBorderPadding
            if (rootEle.HasAttribute("UseBorderPadding"))
            {
                attributeValue = rootEle.GetAttribute("UseBorderPadding");
                bool useBorderPadding = (int.Parse(attributeValue) == 0 ? false : true);
                // UseBorderPadding adds the border width to the padding, so text does not touch a
                // thick border.
                cellAttribute["UseBorderPadding"] = useBorderPadding;
            }

            //Leading
            if (rootEle.HasAttribute("Leading"))
            {
                attributeValue = rootEle.GetAttribute("Leading");
                float leading = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                // Leading here is a multiplier; GetCell passes it to SetLeading with a fixed part
                // of 0.
                cellAttribute["Leading"] = leading;
            }
        }

        /// <summary>
        /// Builds one cell from a Cell element in three stages: content, then spans and table-level
        /// defaults from cellAttribute, then the cell's own attributes, which run last and so
        /// override the defaults. The content comes from the first nonzero flag among Phrase,
        /// Paragraph, Image and Table, checked in that order. With none set, the result is null and
        /// GetTable adds an empty cell in its place.
        /// </summary>
        public static PdfPCell GetCell(XmlNode root, Dictionary<string, Image> imageDict, Dictionary<string, object> cellAttribute)
        {
            PdfPCell cell = null;
            
            XmlElement rootEle = (XmlElement)root;
            bool isPhrase = false;
            bool isParagraph = false;
            bool isImage = false;
            bool isTable = false;

            string attributeValue;
            if (rootEle.HasAttribute("Phrase"))
            {
                attributeValue = rootEle.GetAttribute("Phrase");
                // Several content flags may be set at once, but only the first in the order
                // checked below is used.
                isPhrase = (int.Parse(attributeValue) == 0 ? false : true);
            }
            if (rootEle.HasAttribute("Paragraph"))
            {
                attributeValue = rootEle.GetAttribute("Paragraph");
                isParagraph = (int.Parse(attributeValue) == 0 ? false : true);
            }
            if (rootEle.HasAttribute("Image"))
            {
                attributeValue = rootEle.GetAttribute("Image");
                isImage = (int.Parse(attributeValue) == 0 ? false : true);
            }
            if (rootEle.HasAttribute("Table"))
            {
                attributeValue = rootEle.GetAttribute("Table");
                isTable = (int.Parse(attributeValue) == 0 ? false : true);
            }

            if(isPhrase)
            {
                XmlNode phraseNode = root.SelectSingleNode("Phrase");
                Phrase phrase = GetPhrase(phraseNode, imageDict);
                // A phrase goes into the cell in text mode, where the cell's alignment, indents
                // and leading apply to it.
                cell = new PdfPCell(phrase);
            }
            else if(isParagraph)
            {
                XmlNode paragraphNode = root.SelectSingleNode("Paragraph");
                Paragraph paragraph = GetParagraph(paragraphNode, imageDict);
                cell = new PdfPCell();
                // AddElement puts the cell in composite mode, where iText lays out the paragraph
                // with its own alignment and leading, and the cell-level text settings applied
                // below do not change it.
                cell.AddElement(paragraph);
            }
            else if (isImage)
            {
                XmlNode imageNode = root.SelectSingleNode("Image");
                Image image = GetImage(imageNode, imageDict);
                // The true argument scales the image to fit the cell's width.
                cell = new PdfPCell(image, true);
            }
            else if (isTable)
            {
                XmlNode tableNode = root.SelectSingleNode("Table");
                PdfPTable pdfPTable = GetTable(tableNode, imageDict);
                // A nested table becomes the whole content of this cell.
                cell = new PdfPCell(pdfPTable);
            }

            if (cell != null)
            {
                //Cell rowspan  
                if (rootEle.HasAttribute("Rowspan"))
                {
                    attributeValue = rootEle.GetAttribute("Rowspan");
                    int rowSpan = int.Parse(attributeValue);
                    // Rowspan and Colspan are read only from the cell itself; there is no
                    // table-wide default for them.
                    cell.Rowspan = rowSpan;
                }

                //Cell colspan  
                if (rootEle.HasAttribute("Colspan"))
                {
                    attributeValue = rootEle.GetAttribute("Colspan");
                    int colSpan = int.Parse(attributeValue);
                    cell.Colspan = colSpan;
                }

                // Defaults from the table's DefaultCellProperty go on first, each only if its key
                // exists; the cell's own attributes further down replace them.
                if (cell != null)
                {
                    //Default Cell Attribute
                    //Alignment 
                    if (cellAttribute.ContainsKey("HAlignment"))
                    {
                        // The defaults already hold Element constants, so they are assigned
                        // without a switch.
                        cell.HorizontalAlignment = (int)cellAttribute["HAlignment"];
                    }

                    //Vertical Alignment  
                    if (cellAttribute.ContainsKey("VAlignment"))
                    {
                        cell.VerticalAlignment = (int)cellAttribute["VAlignment"];
                    }

                    //MinimumHeight  
                    if (cellAttribute.ContainsKey("MinimumHeight"))
                    {
                        cell.MinimumHeight = (float)cellAttribute["MinimumHeight"];
                    }

                    //FixedHeight      
                    if (cellAttribute.ContainsKey("FixedHeight"))
                    {
                        cell.FixedHeight = (float)cellAttribute["FixedHeight"];
                    }

                    //NoWrap        
                    if (cellAttribute.ContainsKey("NoWrap"))
                    {
                        cell.NoWrap = (bool)cellAttribute["NoWrap"];
                    }

                    //Rotation        
                    if (cellAttribute.ContainsKey("Rotation"))
                    {
                        // The stored rotation must be a multiple of 90, or this assignment throws.
                        cell.Rotation = (int)cellAttribute["Rotation"];
                    }

                    //Indent         
                    if (cellAttribute.ContainsKey("Indent"))
                    {
                        cell.Indent = (float)cellAttribute["Indent"];
                    }

                    //FollowingIndent           
                    if (cellAttribute.ContainsKey("FollowingIndent"))
                    {
                        cell.FollowingIndent = (float)cellAttribute["FollowingIndent"];
                    }

                    // RightIndent            
                    if (cellAttribute.ContainsKey("RightIndent"))
                    {
                        cell.RightIndent = (float)cellAttribute["RightIndent"];
                    }

                    //ExtraParagraphSpace             
                    if (cellAttribute.ContainsKey("ExtraParagraphSpace"))
                    {
                        cell.ExtraParagraphSpace = (float)cellAttribute["ExtraParagraphSpace"];
                    }

                    //SpaceCharRatio
                    if (cellAttribute.ContainsKey("SpaceCharRatio"))
                    {
                        cell.SpaceCharRatio = (float)cellAttribute["SpaceCharRatio"];
                    }

                    //UseAscender
                    if (cellAttribute.ContainsKey("UseAscender"))
                    {
                        cell.UseAscender = (bool)cellAttribute["UseAscender"];
                    }

                    //UseDescender
                    if (cellAttribute.ContainsKey("UseDescender"))
                    {
                        cell.UseDescender = (bool)cellAttribute["UseDescender"];
                    }

                    //Padding
                    if (cellAttribute.ContainsKey("PaddingLeft"))
                    {
                        cell.PaddingLeft = (float)cellAttribute["PaddingLeft"];
                    }
                    if (cellAttribute.ContainsKey("PaddingRight"))
                    {
                        cell.PaddingRight = (float)cellAttribute["PaddingRight"];
                    }
                    if (cellAttribute.ContainsKey("PaddingTop"))
                    {
                        cell.PaddingTop = (float)cellAttribute["PaddingTop"];
                    }
                    if (cellAttribute.ContainsKey("PaddingBottom"))
                    {
                        cell.PaddingBottom = (float)cellAttribute["PaddingBottom"];
                    }

                    //UseBorderPadding
                    if (cellAttribute.ContainsKey("UseBorderPadding"))
                    {
                        cell.UseBorderPadding = (bool)cellAttribute["UseBorderPadding"];
                    }

                    //Leading
                    if (cellAttribute.ContainsKey("Leading"))
                    {
                        // SetLeading(0, m) makes the line height m times the font size, e.g. 1.5
                        // with a 10-point font gives 15 points.
                        cell.SetLeading(0, (float)cellAttribute["Leading"]);
                    }

                    //Use Border
                    if (cellAttribute.ContainsKey("UseBorder"))
                    {
                        bool useBorder = (bool)cellAttribute["UseBorder"];
                        if (useBorder)
                        {
                            // Border holds the one Rectangle shared by every cell of the table;
                            // its width and side flags are copied over as values.
                            Rectangle border = (Rectangle)cellAttribute["Border"];

                            cell.BorderWidth = border.BorderWidth;
                            cell.Border = border.Border;
                            if (border.BorderColor != null)
                            {
                                // Colors are rebuilt as new objects, CMYK from its four components
                                // and any other color from its red, green and blue, so each cell
                                // gets its own color instance rather than the shared one.
                                if (border.BorderColor is CmykColor)
                                {
                                    CmykColor borderColor = (CmykColor)border.BorderColor;
                                    cell.BorderColor = new CmykColor(borderColor.Cyan, borderColor.Magenta,
                                        borderColor.Yellow, borderColor.Black);
                                }
                                else
                                {
                                    cell.BorderColor = new BaseColor(border.BorderColor.R, border.BorderColor.G, border.BorderColor.B);
                                }
                            }

                            // No fill color in the default border leaves the cell background
                            // unchanged.
                            if (border.BackgroundColor != null)
                            {
                                if (border.BackgroundColor is CmykColor)
                                {
                                    CmykColor background = (CmykColor)border.BackgroundColor;
                                    cell.BackgroundColor = new CmykColor(background.Cyan, background.Magenta,
                                        background.Yellow, background.Black);
                                }
                                else
                                {
                                    cell.BackgroundColor = new BaseColor(border.BackgroundColor.R, border.BackgroundColor.G, border.BackgroundColor.B);
                                }
                            }
                        }
                    }
                }

                //Cell's own Attribute
                //Alignment
                if (rootEle.HasAttribute("HAlignment"))
                {
                    // The cell-level HAlignment uses the same 0–2 codes as the defaults and
                    // replaces any default set above.
                    attributeValue = rootEle.GetAttribute("HAlignment");
                    int hAlign = Element.ALIGN_LEFT;
                    int alignment = int.Parse(attributeValue);
                    switch (alignment)
                    {
                        case 0:
                            hAlign = Element.ALIGN_LEFT;
                            break;
                        case 1:
                            hAlign = Element.ALIGN_CENTER;
                            break;
                        case 2:
                            hAlign = Element.ALIGN_RIGHT;
                            break;
                        default:
                            hAlign = Element.ALIGN_LEFT;
                            break;
                    }
                    cell.HorizontalAlignment = hAlign;
                }

                //Vertical Alignment
                if (rootEle.HasAttribute("VAlignment"))
                {
                    attributeValue = rootEle.GetAttribute("VAlignment");
                    int vAlign = Element.ALIGN_TOP;
                    int valignment = int.Parse(attributeValue);
                    switch (valignment)
                    {
                        case 0:
                            vAlign = Element.ALIGN_TOP;
                            break;
                        case 1:
                            vAlign = Element.ALIGN_MIDDLE;
                            break;
                        case 2:
                            vAlign = Element.ALIGN_BOTTOM;
                            break;
                        default:
                            vAlign = Element.ALIGN_TOP;
                            break;
                    }
                    cell.VerticalAlignment = vAlign;
                }

                //MinimumHeight
                if (rootEle.HasAttribute("MinimumHeight"))
                {
                    attributeValue = rootEle.GetAttribute("MinimumHeight");
                    // The invariant culture is used for every size here, as in the defaults.
                    cell.MinimumHeight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //FixedHeight
                if (rootEle.HasAttribute("FixedHeight"))
                {
                    attributeValue = rootEle.GetAttribute("FixedHeight");
                    cell.FixedHeight = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //NoWrap
                if (rootEle.HasAttribute("NoWrap"))
                {
                    attributeValue = rootEle.GetAttribute("NoWrap");
                    cell.NoWrap = (int.Parse(attributeValue) == 0 ? false : true);
                }

                //Rotation
                if (rootEle.HasAttribute("Rotation"))
                {
                    attributeValue = rootEle.GetAttribute("Rotation");
                    // Must be a multiple of 90, or PdfPCell throws.
                    cell.Rotation = int.Parse(attributeValue);
                }

                //Indent
                if (rootEle.HasAttribute("Indent"))
                {
                    attributeValue = rootEle.GetAttribute("Indent");
                    cell.Indent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //FollowingIndent
                if (rootEle.HasAttribute("FollowingIndent"))
                {
                    attributeValue = rootEle.GetAttribute("FollowingIndent");
                    cell.FollowingIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                // RightIndent
                if (rootEle.HasAttribute("RightIndent"))
                {
                    attributeValue = rootEle.GetAttribute("RightIndent");
                    cell.RightIndent = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //ExtraParagraphSpace
                if (rootEle.HasAttribute("ExtraParagraphSpace"))
                {
                    attributeValue = rootEle.GetAttribute("ExtraParagraphSpace");
                    cell.ExtraParagraphSpace = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //SpaceCharRatio
                if (rootEle.HasAttribute("SpaceCharRatio"))
                {
                    attributeValue = rootEle.GetAttribute("SpaceCharRatio");
                    cell.SpaceCharRatio = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                }

                //UseAscender
                if (rootEle.HasAttribute("UseAscender"))
                {
                    attributeValue = rootEle.GetAttribute("UseAscender");
                    cell.UseAscender = (int.Parse(attributeValue) == 0 ? false : true);
                }

                //UseDescender
                if (rootEle.HasAttribute("UseDescender"))
                {
                    attributeValue = rootEle.GetAttribute("UseDescender");
                    cell.UseDescender = (int.Parse(attributeValue) == 0 ? false : true);
                }

                //Padding
                if (rootEle.HasAttribute("Padding"))
                {
                    attributeValue = rootEle.GetAttribute("Padding");
                    char[] separators = new char[1] { ' ' };
                    string[] values = attributeValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    // Same left, right, top, bottom order and four-value minimum as the default
                    // padding.
                    if (values.Length >= 4)
                    {
                        cell.PaddingLeft = float.Parse(values[0], CultureInfo.InvariantCulture);
                        cell.PaddingRight = float.Parse(values[1], CultureInfo.InvariantCulture);
                        cell.PaddingTop = float.Parse(values[2], CultureInfo.InvariantCulture);
                        cell.PaddingBottom = float.Parse(values[3], CultureInfo.InvariantCulture);
                    }
                }

                //Use Border
                if (rootEle.HasAttribute("UseBorder"))
                {
                    attributeValue = rootEle.GetAttribute("UseBorder");
                    bool useBorder = (int.Parse(attributeValue) == 0 ? false : true);
                    if (useBorder)
                    {
                        XmlNode borderNode = root.SelectSingleNode("Border");
                        // A cell's own border is read from its Border child and replaces the
                        // default border values, with the same color copying as above.
                        Rectangle border = GetRectBorder(borderNode);

                        cell.BorderWidth = border.BorderWidth;
                        cell.Border = border.Border;
                        if (border.BorderColor != null)
                        {
                            if (border.BorderColor is CmykColor)
                            {
                                CmykColor borderColor = (CmykColor)border.BorderColor;
                                cell.BorderColor = new CmykColor(borderColor.Cyan, borderColor.Magenta,
                                    borderColor.Yellow, borderColor.Black);
                            }
                            else
                            {
                                cell.BorderColor = new BaseColor(border.BorderColor.R, border.BorderColor.G, border.BorderColor.B);
                            }
                        }

                        if (border.BackgroundColor != null)
                        {
                            if (border.BackgroundColor is CmykColor)
                            {
                                CmykColor background = (CmykColor)border.BackgroundColor;
                                cell.BackgroundColor = new CmykColor(background.Cyan, background.Magenta,
                                    background.Yellow, background.Black);
                            }
                            else
                            {
                                cell.BackgroundColor = new BaseColor(border.BackgroundColor.R, border.BackgroundColor.G, border.BackgroundColor.B);
                            }
                        }
                    }
                }

                //UseBorderPadding
                if (rootEle.HasAttribute("UseBorderPadding"))
                {
                    attributeValue = rootEle.GetAttribute("UseBorderPadding");
                    cell.UseBorderPadding = (int.Parse(attributeValue) == 0 ? false : true);
                }

                //Leading
                if (rootEle.HasAttribute("Leading"))
                {
                    attributeValue = rootEle.GetAttribute("Leading");
                    // The cell's own leading multiplier replaces the default one.
                    cell.SetLeading(0, float.Parse(attributeValue, CultureInfo.InvariantCulture));
                }
            }

            return cell;
        }

        /// <summary>
        /// This is the object-model twin. It returns null only for a null object or a null
        /// BaseFlowObj; an unknown content type still gives an empty cell. Spans are always
        /// assigned. The property dictionary holds raw codes, so alignment is mapped through a
        /// switch here, and Border holds a BorderObj that GetRectBorder converts.
        /// TableCellPropertyObject must be non-null, because its CellAttribute is read without a
        /// check.
        /// </summary>
        public static PdfPCell GetCell(TableCellObj cellObj, Dictionary<string, Image> imageDict)
        {
            PdfPCell cell = null;
            if(cellObj == null)
            {
                return null;
            }
            if(cellObj.BaseFlowObj == null)
            {
                return null;
            }
            if(cellObj.BaseFlowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
            {
                Phrase phrase = GetPhrase((PhraseObj)cellObj.BaseFlowObj, imageDict);
                // Text mode, as in the XML form.
                cell = new PdfPCell(phrase);
            }
            else if (cellObj.BaseFlowObj.Type == BaseFlowType.FLOW_TYPE_PARAGRAPH)
            {
                Paragraph paragraph = GetParagraph((ParagraphObj)cellObj.BaseFlowObj, imageDict);
                cell = new PdfPCell();
                // Composite mode, where the paragraph's own alignment and leading govern its
                // layout.
                cell.AddElement(paragraph);
            }
            else if (cellObj.BaseFlowObj.Type == BaseFlowType.FLOW_TYPE_IMAGE)
            {
                Image image = GetImage((ImageObj)cellObj.BaseFlowObj, imageDict);
                cell = new PdfPCell(image, true);
            }
            else if (cellObj.BaseFlowObj.Type == BaseFlowType.FLOW_TYPE_TABLE)
            {
                PdfPTable pdfPTable = GetTable((TableObj)cellObj.BaseFlowObj, imageDict);
                cell = new PdfPCell(pdfPTable);
            }
            else
            {
                // An empty cell keeps its grid position, so later cells stay in their columns.
                cell = new PdfPCell();
            }
            
            //Get Cell Attribute
            cell.Rowspan = cellObj.Rowspan;
            //Cell colspan  
            cell.Colspan = cellObj.Colspan;

            // Unlike the XML path, there is no separate cell-level pass; this one dictionary
            // carries all of the cell's properties.
            Dictionary<String, Object> cellAttribute = cellObj.TableCellPropertyObject.CellAttribute;
            if (cellAttribute != null)
            {
                //Alignment 
                if (cellAttribute.ContainsKey("HAlignment"))
                {
                    int hAlign = Element.ALIGN_LEFT;
                    // The values here are the raw 0–2 codes, not Element constants as in the XML
                    // defaults dictionary.
                    int alignment = (int)cellAttribute["HAlignment"];
                    switch (alignment)
                    {
                        case 0:
                            hAlign = Element.ALIGN_LEFT;
                            break;
                        case 1:
                            hAlign = Element.ALIGN_CENTER;
                            break;
                        case 2:
                            hAlign = Element.ALIGN_RIGHT;
                            break;
                        default:
                            hAlign = Element.ALIGN_LEFT;
                            break;
                    }
                    cell.HorizontalAlignment = hAlign;
                }

                //Vertical Alignment  
                if (cellAttribute.ContainsKey("VAlignment"))
                {
                    int vAlign = Element.ALIGN_TOP;
                    int valignment = (int)cellAttribute["VAlignment"];
                    switch (valignment)
                    {
                        case 0:
                            vAlign = Element.ALIGN_TOP;
                            break;
                        case 1:
                            vAlign = Element.ALIGN_MIDDLE;
                            break;
                        case 2:
                            vAlign = Element.ALIGN_BOTTOM;
                            break;
                        default:
                            vAlign = Element.ALIGN_TOP;
                            break;
                    }
                    cell.VerticalAlignment = vAlign;
                }

                //MinimumHeight  
                if (cellAttribute.ContainsKey("MinimumHeight"))
                {
                    cell.MinimumHeight = (float)cellAttribute["MinimumHeight"];
                }

                //FixedHeight      
                if (cellAttribute.ContainsKey("FixedHeight"))
                {
                    cell.FixedHeight = (float)cellAttribute["FixedHeight"];
                }

                //NoWrap        
                if (cellAttribute.ContainsKey("NoWrap"))
                {
                    cell.NoWrap = (bool)cellAttribute["NoWrap"];
                }

                //Rotation        
                if (cellAttribute.ContainsKey("Rotation"))
                {
                    // Must be a multiple of 90, or PdfPCell throws.
                    cell.Rotation = (int)cellAttribute["Rotation"];
                }

                //Indent         
                if (cellAttribute.ContainsKey("Indent"))
                {
                    cell.Indent = (float)cellAttribute["Indent"];
                }

                //FollowingIndent           
                if (cellAttribute.ContainsKey("FollowingIndent"))
                {
                    cell.FollowingIndent = (float)cellAttribute["FollowingIndent"];
                }

                // RightIndent            
                if (cellAttribute.ContainsKey("RightIndent"))
                {
                    cell.RightIndent = (float)cellAttribute["RightIndent"];
                }

                //ExtraParagraphSpace             
                if (cellAttribute.ContainsKey("ExtraParagraphSpace"))
                {
                    cell.ExtraParagraphSpace = (float)cellAttribute["ExtraParagraphSpace"];
                }

                //SpaceCharRatio
                if (cellAttribute.ContainsKey("SpaceCharRatio"))
                {
                    cell.SpaceCharRatio = (float)cellAttribute["SpaceCharRatio"];
                }

                //UseAscender
                if (cellAttribute.ContainsKey("UseAscender"))
                {
                    cell.UseAscender = (bool)cellAttribute["UseAscender"];
                }

                //UseDescender
                if (cellAttribute.ContainsKey("UseDescender"))
                {
                    cell.UseDescender = (bool)cellAttribute["UseDescender"];
                }

                //Padding
                if (cellAttribute.ContainsKey("PaddingLeft"))
                {
                    cell.PaddingLeft = (float)cellAttribute["PaddingLeft"];
                }
                if (cellAttribute.ContainsKey("PaddingRight"))
                {
                    cell.PaddingRight = (float)cellAttribute["PaddingRight"];
                }
                if (cellAttribute.ContainsKey("PaddingTop"))
                {
                    cell.PaddingTop = (float)cellAttribute["PaddingTop"];
                }
                if (cellAttribute.ContainsKey("PaddingBottom"))
                {
                    cell.PaddingBottom = (float)cellAttribute["PaddingBottom"];
                }

                //UseBorderPadding
                if (cellAttribute.ContainsKey("UseBorderPadding"))
                {
                    cell.UseBorderPadding = (bool)cellAttribute["UseBorderPadding"];
                }

                //Leading
                if (cellAttribute.ContainsKey("Leading"))
                {
                    // Same multiplier leading as the XML path, with a fixed part of 0.
                    cell.SetLeading(0, (float)cellAttribute["Leading"]);
                }

                //Use Border
                if (cellAttribute.ContainsKey("UseBorder"))
                {
                    bool useBorder = (bool)cellAttribute["UseBorder"];
                    if (useBorder)
                    {
                        // The object model stores a BorderObj under Border, while the XML defaults
                        // store a ready Rectangle; a dictionary of the other kind would fail this
                        // cast.
                        BorderObj borderObj = (BorderObj)cellAttribute["Border"];
                        Rectangle border = GetRectBorder(borderObj);

                        // GetRectBorder(BorderObj) returns null only for a null BorderObj, so
                        // Border must be present whenever UseBorder is true.
                        cell.BorderWidth = border.BorderWidth;
                        cell.Border = border.Border;
                        // The border color is null when stroke was off or its ColorObj was null,
                        // and in that case the cell's border color is left as it was.
                        if (border.BorderColor != null)
                        {
                            if (border.BorderColor is CmykColor)
                            {
                                CmykColor borderColor = (CmykColor)border.BorderColor;
                                cell.BorderColor = new CmykColor(borderColor.Cyan, borderColor.Magenta,
                                    borderColor.Yellow, borderColor.Black);
                            }
                            else
                            {
                                cell.BorderColor = new BaseColor(border.BorderColor.R, border.BorderColor.G, border.BorderColor.B);                               
                            }
                        }
                        

                       
                        if (border.BackgroundColor != null)
                        {
                            if (border.BackgroundColor is CmykColor)
                            {
                                CmykColor background = (CmykColor)border.BackgroundColor;
                                cell.BackgroundColor = new CmykColor(background.Cyan, background.Magenta,
                                    background.Yellow, background.Black);
                            }
                            else
                            {
                                cell.BackgroundColor = new BaseColor(border.BackgroundColor.R, border.BackgroundColor.G, border.BackgroundColor.B);
                            }
                        }
                    }
                }
            }
            return cell;
        }
        

        /// <summary>
        /// Builds a table whose column count and relative widths come from WidthArray; without that
        /// attribute the result is null. Table attributes are applied only when present. A single
        /// defaults dictionary is then parsed from DefaultCellProperty and shared by every Cell
        /// child, and the cells are added in document order so the table fills row by row.
        /// </summary>
        public static PdfPTable GetTable(XmlNode root, Dictionary<string, Image> imageDict)
        {
            PdfPTable table = null;
            XmlElement rootEle = (XmlElement)root;
            float[] widthPercentageArray = null;
            string attributeValue;
            if (rootEle.HasAttribute("WidthArray"))
            {
                char[] separators = new char[1] { ' ' };
                attributeValue = rootEle.GetAttribute("WidthArray");
                // The widths are relative; for example, "1 2 1" makes three columns taking 25, 50
                // and 25 percent of the table's width.
                string[] strings = attributeValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                if (strings.Length > 0)
                {
                    widthPercentageArray = new float[strings.Length];
                    for (int i = 0; i < strings.Length; i++)
                    {
                        widthPercentageArray[i] = float.Parse(strings[i], CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                return null;
            }

            table = new PdfPTable(widthPercentageArray);

            //LockedWidth
            bool lockedWidth = false;
            if (rootEle.HasAttribute("LockedWidth"))
            {
                attributeValue = rootEle.GetAttribute("LockedWidth");
                lockedWidth = (int.Parse(attributeValue) == 0 ? false : true);
                table.LockedWidth = lockedWidth;
            }
           
            // A locked width uses TotalWidth in points; otherwise WidthPercentage of the available
            // width applies. Each is set only when its attribute is present, and otherwise the
            // table keeps PdfPTable's own default.
            if (lockedWidth)
            {
                //TotalWidth
                float totalWidth = 0;
                if (rootEle.HasAttribute("TotalWidth"))
                {
                    attributeValue = rootEle.GetAttribute("TotalWidth");
                    totalWidth = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                    table.TotalWidth = totalWidth;
                }
            }
            else
            {
                //WidthPercentage
                float widthPercentage = 80;
                if (rootEle.HasAttribute("WidthPercentage"))
                {
                    attributeValue = rootEle.GetAttribute("WidthPercentage");
                    widthPercentage = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                    table.WidthPercentage = widthPercentage;
                }
            }


            //Alignment
            int alignment = 0;
            if (rootEle.HasAttribute("HAlignment"))
            {
                attributeValue = rootEle.GetAttribute("HAlignment");
                alignment = int.Parse(attributeValue);
                int hAlign = Element.ALIGN_CENTER;
                // Table alignment codes are 0–2, and unknown codes center the table, unlike cells,
                // where they fall back to left.
                switch (alignment)
                {
                    case 0:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                    case 1:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                    case 2:
                        hAlign = Element.ALIGN_RIGHT;
                        break;
                    default:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                }
                table.HorizontalAlignment = hAlign;
            }

            //SpacingBefore
            float spacingBefore = 0;
            if (rootEle.HasAttribute("SpacingBefore"))
            {
                attributeValue = rootEle.GetAttribute("SpacingBefore");
                spacingBefore = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                table.SpacingBefore = spacingBefore;
            }

            //SpacingAfter
            float spacingAfter = 0;
            if (rootEle.HasAttribute("SpacingAfter"))
            {
                attributeValue = rootEle.GetAttribute("SpacingAfter");
                spacingAfter = float.Parse(attributeValue, CultureInfo.InvariantCulture);
                table.SpacingAfter = spacingAfter;
            }

            // HeaderRows
            int headerRows = 0;
            if (rootEle.HasAttribute("HeaderRows"))
            {
                attributeValue = rootEle.GetAttribute("HeaderRows");
                headerRows = int.Parse(attributeValue);
                // HeaderRows counts the rows repeated at the top of each page, and in iText this
                // count includes the footer rows.
                table.HeaderRows = headerRows;
            }

            //FooterRows
            int footerRows = 0;
            if (rootEle.HasAttribute("FooterRows"))
            {
                attributeValue = rootEle.GetAttribute("FooterRows");
                footerRows = int.Parse(attributeValue);
                // FooterRows is set only when it is smaller than HeaderRows, since footer rows are
                // taken from the end of the header rows. HeaderRows 3 with FooterRows 1 gives two
                // repeated header rows and one footer row, which is the third row added.
                if (headerRows > footerRows)
                {
                    table.FooterRows = footerRows;
                }
            }

            //SkipFirstHeader
            bool skipFirstHeader = false;
            if (rootEle.HasAttribute("SkipFirstHeader"))
            {
                attributeValue = rootEle.GetAttribute("SkipFirstHeader");
                skipFirstHeader = (int.Parse(attributeValue) == 0 ? false : true);
                // SkipFirstHeader leaves the header off the first page only; SkipLastFooter below
                // leaves the footer off the last page only.
                table.SkipFirstHeader = skipFirstHeader;
            }

            //SkipLastFooter
            bool skipLastFooter = false;
            if (rootEle.HasAttribute("SkipLastFooter"))
            {
                attributeValue = rootEle.GetAttribute("SkipLastFooter");
                skipLastFooter = (int.Parse(attributeValue) == 0 ? false : true);
                table.SkipLastFooter = skipLastFooter;
            }

            //ExtendLastRow
            bool extendLastRow = false;
            if (rootEle.HasAttribute("ExtendLastRow"))
            {
                attributeValue = rootEle.GetAttribute("ExtendLastRow");
                extendLastRow = (int.Parse(attributeValue) == 0 ? false : true);
                // ExtendLastRow stretches the final row down to the bottom of the page.
                table.ExtendLastRow = extendLastRow;
            }

            //SplitLate
            bool splitLate = true;
            if (rootEle.HasAttribute("SplitLate"))
            {
                attributeValue = rootEle.GetAttribute("SplitLate");
                splitLate = (int.Parse(attributeValue) == 0 ? false : true);
                // With SplitLate true, a row that does not fit is first moved whole to the next
                // page and split only if it still does not fit there; false splits it at once.
                table.SplitLate = splitLate;
            }
           
            //KeepTogether
            bool keepTogether = false;
            if (rootEle.HasAttribute("KeepTogether"))
            {
                attributeValue = rootEle.GetAttribute("KeepTogether");
                keepTogether = (int.Parse(attributeValue) == 0 ? false : true);
                // KeepTogether asks iText to move the whole table to a new page rather than split
                // it, when it fits on one.
                table.KeepTogether = keepTogether;
            }

            //Get DefaultCell Property
            XmlNode defaultCellNode = root.SelectSingleNode("DefaultCellProperty");
            // The dictionary is created even without a DefaultCellProperty child, so GetCell can
            // read it without a null check; in that case it is empty.
            Dictionary<String, Object> cellAttribute = new Dictionary<String, Object>();
            if (defaultCellNode != null)
            {
                GetDefaultCellProperty(defaultCellNode, cellAttribute);
            }

            XmlNodeList childList = root.ChildNodes;
            foreach (XmlNode childNode in childList)
            {
                string name = childNode.Name;
                if (name == "Cell")
                {
                    // Every cell reads the same defaults dictionary, so the shared border
                    // Rectangle is read many times but never changed.
                    PdfPCell pdfPCell = GetCell(childNode, imageDict, cellAttribute);
                    if (pdfPCell != null)
                    {
                        // Cells fill the grid left to right and wrap after WidthArray.Length
                        // columns, with spans taking extra positions.
                        table.AddCell(pdfPCell);
                    }
                    else
                    {
                        // An empty text cell takes the place of a Cell element without content, so
                        // later cells stay in their intended columns. It uses the table's
                        // DefaultCell, not cellAttribute.
                        table.AddCell("");
                    }
                }
            }
            return table;

        }

        /// <summary>
        /// This is the object-model twin; it returns null for a null object or a null WidthArray.
        /// Every table setting is assigned unconditionally with the same rules as the XML form,
        /// including centering for unknown alignment codes and setting FooterRows only when it is
        /// below HeaderRows. Each TableCellObj becomes a cell or an empty placeholder.
        /// </summary>
        public static PdfPTable GetTable(TableObj tableObj, Dictionary<string, Image> imageDict)
        {
            PdfPTable table = null;
            if (tableObj == null)
            {
                return null;
            }
            float[] widthPercentageArray = tableObj.WidthArray;
            if(widthPercentageArray == null)
            {
                return null;
            }
            // The widths are relative, as in the XML form, and their count fixes the number of
            // columns.
            table = new PdfPTable(widthPercentageArray);

            //LockedWidth
            table.LockedWidth = tableObj.LockedWidth;

            // Only one of TotalWidth and WidthPercentage is assigned, depending on the
            // locked-width choice.
            if (tableObj.LockedWidth)
            {
                //TotalWidth
                table.TotalWidth = tableObj.TotalWidth;
            }
            else
            {
                //WidthPercentage
                table.WidthPercentage = tableObj.WidthPercentage;
            }


            //Alignment
            int alignment = tableObj.HAlignment;
                
            int hAlign = Element.ALIGN_CENTER;
            // Same 0–2 codes as the XML form; an unknown code centers the table.
            switch (alignment)
                {
                    case 0:
                        hAlign = Element.ALIGN_LEFT;
                        break;
                    case 1:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                    case 2:
                        hAlign = Element.ALIGN_RIGHT;
                        break;
                    default:
                        hAlign = Element.ALIGN_CENTER;
                        break;
                }
                table.HorizontalAlignment = hAlign;

            //SpacingBefore
            table.SpacingBefore = tableObj.SpacingBefore;

            //SpacingAfter
            table.SpacingAfter = tableObj.SpacingAfter;

            //HeaderRows
            table.HeaderRows = tableObj.HeaderRows;

            //FooterRows
            if (tableObj.HeaderRows > tableObj.FooterRows)
            {
                // Same rule as the XML form: footer rows are carved out of the header rows, so
                // they must be fewer.
                table.FooterRows = tableObj.FooterRows;
            }

            //SkipFirstHeader
            table.SkipFirstHeader = tableObj.SkipFirstHeader;

            //SkipLastFooter
            table.SkipLastFooter = tableObj.SkipLastFooter;

            //ExtendLastRow
            table.ExtendLastRow = tableObj.ExtendLastRow;

            //SplitLate
            table.SplitLate = tableObj.SplitLate;


            //KeepTogether
            table.KeepTogether = tableObj.KeepTogether;

            // Each cell carries its own property dictionary, so there is no table-wide defaults
            // pass here.
            foreach (TableCellObj tableCellObj in tableObj.TableCellList)
            {
                PdfPCell pdfPCell = GetCell(tableCellObj, imageDict);
                if (pdfPCell != null)
                {
                    table.AddCell(pdfPCell);
                }
                else
                {
                    // A placeholder keeps the grid aligned when a cell object has no usable
                    // content.
                    table.AddCell("");
                }
            }
            return table;
        }
        #endregion

        #endregion
    }
}
