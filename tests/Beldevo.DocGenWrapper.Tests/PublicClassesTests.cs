/*
 * Tests that drive PDFMerge, PDFAddImage, PDFEmbedInfo and PDFSeparationImageMerge through the
 * call sequences a caller would make, then read the written PDFs back. Each test builds its inputs
 * with the TestPdf helpers (Make, MakePreSeparated, MakeImage, MakeTiff) inside its own temporary
 * directory, and F turns a file name into a path there. Each test checks the return codes (0 when
 * a call succeeds, -1 or 1 for the checked mistakes shown). It then checks the output two ways:
 * with iTextSharp's PdfReader for raw content streams and dictionaries, and with the PdfPig-based
 * helpers (Sizes, Texts, Placed) for page sizes and words.
 */
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Xunit;
using static Beldevo.DocGenWrapper.Tests.TestPdf;

namespace Beldevo.DocGenWrapper.Tests
{
    // The public classes driven by a caller's calls: PDFMerge, PDFAddImage, PDFEmbedInfo, PDFSeparationImageMerge.
    public class PublicClassesTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh directory,
        /// and Dispose removes it afterwards.
        /// </summary>
        private readonly string dir = NewDir();
        /// <summary>
        /// An absolute path to the DejaVu TrueType font, so the tests that use it need that file
        /// installed on the machine.
        /// </summary>
        private const string Ttf = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private string F(string name) { return Path.Combine(dir, name); }

        /// <summary>
        /// A recursive delete, which removes every input and output the test wrote.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        private static string Content(string pdf, int page)
        {
            PdfReader reader = new PdfReader(pdf);
            // GetPageContent returns the raw bytes of the page's content stream, and ASCII is
            // enough to search it for operators such as "re" and "k". The reader is closed before
            // the string is returned.
            string content = System.Text.Encoding.ASCII.GetString(reader.GetPageContent(page));
            reader.Close();
            return content;
        }

        [Fact]
        public void PDFMerge_ComposesACompositeSheet_WithDrawingOverlaysAndMetadata()
        {
            // Two pages: page 1 is 300x400 and shows "Page 1", page 2 is 200x200 and shows "Page
            // 2".
            string src = Make(F("src.pdf"), "300x400", "200x200");
            PDFMerge merge = new PDFMerge();
            Assert.Equal(0, merge.Create(F("sheet.pdf"), ""));
            // A single 600x500 composite sheet (false, unlike the separated sheet in the next
            // test). The check on Sizes expects exactly that one page.
            Assert.Equal(0, merge.CreateSheet(0, 0, 600, 500, false));
            Assert.Equal(0, merge.SetImposePageNum(2));
            // Page 1 is placed at 10,10 with size 300x400 and a matching translation. The content
            // check below expects the clip rectangle "10 10 300 400 re".
            Assert.Equal(0, merge.Place(src, "", 1, 10, 10, 300, 400, new Matrix(1, 0, 0, 1, 10, 10), true));
            Assert.Equal(0, merge.PlaceWithOverPrint(src, "", 2, 350, 10, 200, 200, new Matrix(1, 0, 0, 1, 350, 10)));
            CNumberInfo number = new CNumberInfo { FontFile = Ttf, FontSize = 12, FixFontFile = Ttf, FixFontSize = 12, Prefix = "No.", Postfix = "", PaddingNum = 3 };
            // The number check further down strips spaces, so it does not depend on how the
            // extracted glyphs of "No." and the number are spaced.
            Assert.Equal(0, merge.PlacePageWithNum(src, "", 2, 350, 250, 200, 200, new Matrix(1, 0, 0, 1, 350, 250), false, 7, number));
            Assert.Equal(0, merge.PlaceBlankRect(400, 460, 50, 20, 0));

            // Save and Restore bracket the CTM, colour, line width, opacity and blend-mode
            // changes, so the text and the diagonal stroke drawn afterwards use the state from
            // before.
            merge.Graphics_SaveState();
            merge.Graphics_ConcatCTM(1, 0, 0, 1, 5, 5);
            // The CMYK fill 0 1 0 0 is what the content check expects to find as "0 1 0 0 k".
            merge.Graphics_SetFillColor(0, 1, 0, 0);
            merge.Graphics_SetColor(new float[] { 1, 0, 0 }, 3, 1, false);
            merge.Graphics_SetLineWidth(2);
            merge.Graphics_SetFillOpacity(0.5f);
            merge.Graphics_SetBM("Multiply");
            merge.Graphics_DrawLine(0, 0, 100, 100);
            merge.Graphics_DrawRect(20, 430, 50, 30, true);
            merge.Graphics_DrawEllipse(100, 430, 50, 30, false);
            merge.Graphics_RestoreState();
            Assert.Equal(0, merge.Graphics_DrawText(Ttf, "Drawn text", 12, 200, 440, 150, 30));
            merge.Graphics_MoveTo(0, 0);
            merge.Graphics_LineTo(600, 500);
            merge.Graphics_Stroke();

            // The 100x50 overlay is defined and selected, so the following SetColor goes into the
            // overlay rather than the sheet. After UnSelectOverLay, OutputOverLay draws the
            // overlay onto the sheet.
            Assert.Equal(0, merge.DefineOverLay("ov", 100, 50));
            Assert.Equal(0, merge.SelectOverLay("ov"));
            merge.Graphics_SetColor(new float[] { 0, 0, 1, 0 }, 4, 2, true);
            Assert.Equal(0, merge.UnSelectOverLay());
            Assert.Equal(0, merge.OutputOverLay("ov", 100, 50, 90, 300, 450));
            // The literal stream strokes a diagonal across a 4x4 pattern cell.
            // SetPatternColor_Uncolored then makes it the current colour with a CMYK tint and an
            // identity matrix, and the rectangle after it is filled with that pattern.
            Assert.Equal(0, merge.CreateLiteralUncoloredPattern("0 0 m 4 4 l S", "pat", 4, 4));
            Assert.Equal(0, merge.SetPatternColor_Uncolored("pat", new float[] { 0, 0, 0, 1 }, 4, 2, true, new float[] { 1, 0, 0, 1, 0, 0 }));
            merge.Graphics_DrawRect(500, 430, 50, 30, true);

            // The sheet is finished before the XMP metadata is added and before Close writes the
            // file. The metadata is checked for "42" and the Creator entry is checked as well.
            Assert.Equal(0, merge.Finishsheet());
            Assert.Equal(0, merge.AddXmlMetaData("http://ns.beldevo.example/job/", "<job:Id>42</job:Id>"));
            Assert.Equal(0, merge.Close(false));

            string sheet = F("sheet.pdf");
            Assert.Equal(new[] { "600x500" }, Sizes(sheet));
            string text = Texts(sheet)[0];
            Assert.Contains("Page 1", text);
            Assert.Contains("Page 2", text);
            Assert.Contains("No.7", text.Replace(" ", ""));
            Assert.Contains("Drawn text", text);
            string content = Content(sheet, 1);
            Assert.Contains("10 10 300 400 re", content);            // the clip of the first placed page
            Assert.Contains("0 1 0 0 k", content);
            PdfReader reader = new PdfReader(sheet);
            Assert.Contains("42", System.Text.Encoding.UTF8.GetString(reader.Metadata));
            Assert.Equal("EpxService", reader.Info["Creator"]);
        }

        [Fact]
        public void PDFMerge_SeparatedSheet_WritesAPageAColorant()
        {
            // No plain page is added, so the source has exactly two 300x400 pages: "G1 Cyan" and
            // "G1 Black".
            string src = MakePreSeparated(F("sep.pdf"), false, new[] { "Cyan", "Black" });
            PDFMerge merge = new PDFMerge();
            Assert.Equal(0, merge.Create2(F("sheet.pdf"), "", "", -1));
            // A separated sheet writes one sheet-sized page per colorant of the placed page, which
            // gives two 400x500 pages.
            Assert.Equal(0, merge.CreateSheet(0, 0, 400, 500, true));
            Assert.Equal(0, merge.Place(src, "", 1, 0, 0, 300, 400, new Matrix(1, 0, 0, 1, 50, 50), false));
            Assert.Equal(0, merge.Finishsheet());
            Assert.Equal(0, merge.Close(false));

            string sheet = F("sheet.pdf");
            Assert.Equal(new[] { "400x500", "400x500" }, Sizes(sheet));
            Assert.Equal(new[] { "G1 Cyan", "G1 Black" }, Texts(sheet));
            // The info reader takes a job XML with a Windows-style path. The regex pairs each
            // page's preseparated flag with its device colorant, which yields "1Cyan" and
            // "1Black".
            string info = PDFToolBox.PDF_PDFInfoReader($"<PDFInfoReader><FileName path=\"{Win(sheet)}\" allpageinfo=\"1\"/></PDFInfoReader>");
            Assert.Equal(new[] { "1Cyan", "1Black" }, Regex.Matches(info, "preseparated=\"(\\d)\" devicecolorant=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));

            // a page turned a quarter and placed scaled: the separations stand where a composite sheet puts the page
            PdfReader turn = new PdfReader(src);
            // Both source pages get a /Rotate of 90, and the stamper writes them out as
            // turned.pdf.
            turn.GetPageN(1).Put(PdfName.Rotate, new PdfNumber(90));
            turn.GetPageN(2).Put(PdfName.Rotate, new PdfNumber(90));
            new PdfStamper(turn, new FileStream(F("turned.pdf"), FileMode.Create)).Close();
            foreach (bool separated in new[] { false, true })
            {
                merge = new PDFMerge();
                // Because bool.ToString capitalises, the two outputs are named "False.pdf" and
                // "True.pdf".
                Assert.Equal(0, merge.Create2(F(separated + ".pdf"), "", "", -1));
                Assert.Equal(0, merge.CreateSheet(0, 0, 400, 500, separated));
                Assert.Equal(0, merge.Place(F("turned.pdf"), "", 1, 0, 0, 400, 500, new Matrix(0.5f, 0, 0, 0.5f, 50, 50), false));
                Assert.Equal(0, merge.Finishsheet());
                Assert.Equal(0, merge.Close(false));
            }
            // The words on page 1 of the separated sheet (the Cyan separation) must land at the
            // same rounded positions as on the composite sheet.
            Assert.Equal(Placed(F("False.pdf")), Placed(F("True.pdf")));
        }

        [Fact]
        public void PDFMerge_CheckedMistakes_ReturnMinusOne()
        {
            PDFMerge merge = new PDFMerge();
            Assert.Equal(-1, merge.Place(F("src.pdf"), "", 1, 0, 0, 10, 10, new Matrix(), false));   // before Create
            // CreateSheet before Create also fails with -1.
            Assert.Equal(-1, merge.CreateSheet(0, 0, 100, 100, false));
            Assert.Equal(0, merge.Create(F("sheet.pdf"), ""));
            Assert.Equal(0, merge.CreateSheet(0, 0, 100, 100, false));
            Assert.Equal(-1, merge.Place(F("missing.pdf"), "", 1, 0, 0, 10, 10, new Matrix(), false));   // an internal PDF not there
            Assert.Equal(-1, merge.SelectOverLay("undefined"));
            // a rotated image mask drawn while an overlay is selected goes into the overlay, not onto the page
            Assert.Equal(0, merge.DefineOverLay("ov", 100, 50));
            Assert.Equal(0, merge.SelectOverLay("ov"));
            Assert.Equal(0, merge.Graphics_ImageMask(new byte[] { 0xF0, 0x0F }, 2, 8, 2, 40, 10, 30, 50, 25, false));
            Assert.Equal(0, merge.UnSelectOverLay());
            Assert.Equal(0, merge.Close(false));
            // The overlay is never output, so no XObject may be painted on the page. Close is
            // called here without Finishsheet and still writes page 1.
            Assert.DoesNotContain(" Do", Content(F("sheet.pdf"), 1));
        }

        [Fact]
        public void PDFAddImage_AddsAPageAnImage_AtItsSizeAndResolution()
        {
            // Six 200x100 images at 100 dpi: four made with System.Drawing, an 8-bit grey TIFF,
            // and a 1-bit TIFF.
            string[] images = { MakeImage(F("a.png")), MakeImage(F("a.jpg")), MakeImage(F("a.gif")), MakeImage(F("a.bmp")), MakeTiff(F("a.tif"), 8), MakeTiff(F("m.tif")) };
            PDFAddImage add = new PDFAddImage();
            Assert.Equal(0, add.Create(F("images.pdf")));
            foreach (string image in images)
            {
                Assert.Equal(0, add.AddImage(Win(image), 0, 4, 90));
            }
            Assert.Equal(0, add.AddImage(Win(F("a.tif")), 1, 4, 90));   // a TIFF through JPEG
            Assert.Equal(0, add.AddImage(Win(MakeTiff(F("quarter.tif"), 8, orientation: 6)), 1, 4, 90));   // kept a TIFF, turned a quarter
            Assert.Equal(0, add.AddImage(Win(MakeTiff(F("half.tif"), 8, orientation: 3)), 1, 4, 90));      // and a half
            // The missing file returns -1 and adds no page, so the result has 6 + 3 = 9 pages.
            Assert.Equal(-1, add.AddImage(Win(F("missing.png")), 0, 4, 90));
            Assert.Equal(0, add.Close());

            string pdf = F("images.pdf");
            string[] sizes = Sizes(pdf);
            Assert.Equal(9, sizes.Length);
            // Index 4 is a.tif. Index 7 (quarter.tif, Orientation 6) swaps width and height to
            // 72x144. Index 8 (half.tif, Orientation 3) keeps 144x72.
            Assert.Equal("144x72", sizes[4]);                            // 200x100 px at 100 dpi
            Assert.Equal("144x72", sizes[6]);
            Assert.Equal("72x144", sizes[7]);
            Assert.Equal("144x72", sizes[8]);
            PdfReader reader = new PdfReader(pdf);
            // Each page's label prefix is the name of the image file it came from, in the order
            // the images were added, including a.tif twice.
            Assert.Equal(new[] { "a.png", "a.jpg", "a.gif", "a.bmp", "a.tif", "m.tif", "a.tif", "quarter.tif", "half.tif" }, PdfPageLabels.GetPageLabelFormats(reader).Select(f => f.Prefix));
        }

        [Fact]
        public void PDFEmbedInfo_WritesTheRipInfo_ThatInitReadsBack()
        {
            string src = Make(F("src.pdf"), "300x400");
            PDFEmbedInfo embed = new PDFEmbedInfo(src, F("out.pdf"));
            // Process before Init returns 1, not -1.
            Assert.Equal(1, embed.Process());                            // before Init
            Assert.Equal(0, embed.Init());
            // A PDF made by Make carries no embedded rip information, so it reads back as version
            // 0.
            Assert.Equal(0, embed.SrcRipVersion);
            embed.RipVersion = 3;
            embed.RipEmbedTime = "2026-12-11 10:00";
            Assert.Equal(0, embed.Process());
            embed.Finish();

            // out.pdf is read back to confirm that the version 3 and time string written above
            // survive.
            PDFEmbedInfo check = new PDFEmbedInfo(F("out.pdf"), F("again.pdf"), true);
            Assert.Equal(0, check.Init());
            Assert.Equal(3, check.SrcRipVersion);
            Assert.Equal("2026-12-11 10:00", check.SrcRipEmbedTime);
            check.RipVersion = 4;
            Assert.Equal(0, check.Process());                            // append mode
            check.Finish();

            // Here the source and the destination are the same path. The next reader confirms that
            // version 5 really landed in again.pdf.
            PDFEmbedInfo onSource = new PDFEmbedInfo(F("again.pdf"), F("again.pdf"));
            Assert.Equal(0, onSource.Init());
            Assert.Equal(4, onSource.SrcRipVersion);
            onSource.RipVersion = 5;
            Assert.Equal(0, onSource.Process());                         // onto the source itself
            onSource.Finish();
            PDFEmbedInfo last = new PDFEmbedInfo(F("again.pdf"), F("x.pdf"));
            Assert.Equal(0, last.Init());
            Assert.Equal(5, last.SrcRipVersion);
            // Finish is called without Process, only to release the reader.
            last.Finish();
        }

        [Fact]
        public void PDFSeparationImageMerge_PaintsEachImageInItsSpotColour()
        {
            // Two 1-bit 200x100 TIFFs at 100 dpi, which is why the page comes out as 144x72.
            string cyan = MakeTiff(F("c.tif"));
            string spot = MakeTiff(F("s.tif"));
            PDFSeparationImageMerge merge = new PDFSeparationImageMerge();
            Assert.Equal(0, merge.Create(F("sep.pdf"), ""));
            Assert.Equal(0, merge.CreatePage("Set"));
            Assert.Equal(-1, merge.Place());                             // no images yet
            Assert.Equal(0, merge.DefineInternalImage(cyan, "Cyan", 1, 0, 0, 0));
            // The spot colour gets its name and four alternate components (0, 0.9, 0.8, 0).
            Assert.Equal(0, merge.DefineInternalImage(spot, "PANTONE 185", 0, 0.9f, 0.8f, 0));
            Assert.Equal(0, merge.Place());
            Assert.Equal(0, merge.FinishPage());
            Assert.Equal(0, merge.Close());

            string pdf = F("sep.pdf");
            Assert.Equal(new[] { "144x72" }, Sizes(pdf));
            string content = Content(pdf, 1);
            // Two matches means each image selects its own colour space and paints at full tint 1.
            Assert.Equal(2, Regex.Matches(content, "/CS\\d+ cs 1 scn").Count);
            PdfReader reader = new PdfReader(pdf);
            PdfDictionary resources = reader.GetPageN(1).GetAsDict(PdfName.Resources);
            PdfDictionary colorspaces = resources.GetAsDict(PdfName.Colorspace);
            // Each colour space is a Separation array [/Separation name alternate tint], so
            // element 1 is the colorant name. The sorted names show the space in "PANTONE 185"
            // written as #20.
            string[] names = colorspaces.Keys.Select(k => ((PdfArray)PdfReader.GetPdfObject(colorspaces.Get(k))).GetAsName(1).ToString()).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "/Cyan", "/PANTONE#20185" }, names);
            PdfDictionary xobjects = resources.GetAsDict(PdfName.Xobject);
            Assert.Equal(2, xobjects.Keys.Count);
            // Each image XObject carries /ImageMask true, so its 1-bit data paints as a stencil in
            // the current fill colour.
            Assert.All(xobjects.Keys, k => Assert.Equal("true", ((PdfDictionary)PdfReader.GetPdfObject(xobjects.Get(k))).Get(PdfName.Imagemask).ToString()));
            PdfDictionary states = resources.GetAsDict(PdfName.Extgstate);
            // At least one graphics state must have /OP true, compared through its string form.
            Assert.Contains(states.Keys, k => PdfBoolean.Pdftrue.ToString() == "" + (((PdfDictionary)PdfReader.GetPdfObject(states.Get(k))).Get(new PdfName("OP"))));   // overprint
        }
    }
}
