/*
 * Drives PDFToolBox's static PDF_* entry points with XML job strings and checks what they return
 * and write. The jobs covered here are info reading, text extraction, watermarking, image
 * conversion, and the .inx decrypt and impose jobs. Each test instance gets its own folder from
 * NewDir. The constructor writes a four-page a.pdf into it, and Dispose deletes the folder with
 * everything in it, so no test sees another's files. Results are read back through the TestPdf
 * helpers (Texts, Sizes, Fonts) or directly with iTextSharp's PdfReader, down to page content
 * streams and resource dictionaries.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Xunit;
using static Beldevo.DocGenWrapper.Tests.TestPdf;

namespace Beldevo.DocGenWrapper.Tests
{
    // The info, text, watermark, image and inx jobs of PDFToolBox, each through its PDF_* call.
    public class InfoImageInxJobsTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a folder of its own.
        /// </summary>
        private readonly string dir = NewDir();

        public InfoImageInxJobsTests()
        {
            // The third spec, marked with r, gives the page that the info reader later reports
            // with rotation 90.
            Make(Path.Combine(dir, "a.pdf"), "300x400", "400x300", "300x400r", "200x200");
        }

        /// <summary>
        /// Every path put into a job string goes through Win. Paths that are only read back by the
        /// test use Path.Combine alone.
        /// </summary>
        private string P(string name) { return Win(Path.Combine(dir, name)); }

        /// <summary>
        /// Deletes recursively, so the folders and outputs a test creates go with it.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void PDFInfoReader_ReportsTheSelectedPage_OrAllPagesIntoAFile()
        {
            // docinfo adds the document entries, such as Producer. selectedpageinfo limits the
            // Page elements to page 3 alone.
            string info = PDFToolBox.PDF_PDFInfoReader($"<PDFInfoReader><FileName path=\"{P("a.pdf")}\" docinfo=\"1\" selectedpageinfo=\"3\"/></PDFInfoReader>");
            Assert.Contains("pages=\"4\"", info);
            Assert.Contains("Producer=", info);
            // Page 3 reports rotation 90 together with its unrotated 300x400 size.
            Assert.Equal(new[] { "3 90 300 400" }, Pages(info));

            // Given a second argument, the call returns a status code (0 here) and writes the XML
            // to that file. allpageinfo then lists every page.
            Assert.Equal(0, PDFToolBox.PDF_PDFInfoReader($"<PDFInfoReader><FileName path=\"{P("a.pdf")}\" allpageinfo=\"1\"/></PDFInfoReader>", Path.Combine(dir, "info.xml")));
            Assert.Equal(new[] { "1 0 300 400", "2 0 400 300", "3 90 300 400", "4 0 200 200" }, Pages(File.ReadAllText(Path.Combine(dir, "info.xml"))));

            // the reader built on a path reports without writing a file; the one built on a job counts the logical pages
            Assert.Contains("pages=\"4\"", new PDFInfoReader(Path.Combine(dir, "a.pdf"), "").GetInfoXml());
            // Two groups of two separations, plus the plain page that the Colorants helper in
            // PageJobsTests reports after them. That makes five physical pages and three logical
            // pages: the two groups and the plain page.
            MakePreSeparated(Path.Combine(dir, "sep.pdf"), new[] { "Cyan", "Black" }, new[] { "Cyan", "Magenta" });
            // This constructor takes an XmlElement, so the job is parsed first and its
            // DocumentElement is passed in.
            System.Xml.XmlDocument job = new System.Xml.XmlDocument();
            job.LoadXml($"<PDFInfoReader><FileName path=\"{P("sep.pdf")}\" allpageinfo=\"1\"/></PDFInfoReader>");
            Assert.Equal(3, new PDFInfoReader(job.DocumentElement).GetLogicPageNum());
        }

        private static string[] Pages(string info)
        {
            // Group 0 is the whole match and is skipped, so each Page element becomes "index
            // rotation width height", for example "3 90 300 400".
            return Regex.Matches(info, "<Page index=\"(\\d+)\" rotation=\"(\\d+)\" width=\"(\\d+)\" height=\"(\\d+)\"").Cast<Match>()
                .Select(m => string.Join(" ", m.Groups.Cast<Group>().Skip(1).Select(g => g.Value))).ToArray();
        }

        [Fact]
        public void ExtractText_WritesTheTextOfTheChosenPages()
        {
            // rangetype 1 with pagerange 1 picks the even pages, as the PageRange theory in
            // PageJobsTests also shows. Pages 2 and 4 are taken.
            Assert.Equal(0, PDFToolBox.PDF_ExtractText($"<ExtractText><FileName path=\"{P("a.pdf")}\" rangetype=\"1\" pagerange=\"1\" dstpath=\"{P("text.xml")}\"/></ExtractText>"));
            System.Xml.XmlDocument store = new System.Xml.XmlDocument();
            store.Load(Path.Combine(dir, "text.xml"));
            // TotalPage counts the whole source, not only the pages extracted.
            Assert.Equal("4", store.SelectSingleNode("InfoStore/TotalPage").InnerText);
            // Skip(1) steps over the TotalPage element. The remaining children are named PageN
            // after their page number and hold that page's text.
            Assert.Equal(new[] { "Page2:Page 2", "Page4:Page 4" },
                store.DocumentElement.ChildNodes.Cast<System.Xml.XmlNode>().Skip(1).Select(n => n.Name + ":" + n.InnerText.Trim()));
        }

        [Fact]
        public void WaterMark_StampsText_Images_AndAMaskOnTheChosenPages()
        {
            MakeImage(Path.Combine(dir, "img.png"));
            MakeImage(Path.Combine(dir, "img.gif"));
            MakeTiff(Path.Combine(dir, "mask.tif"));
            // Pages 1-2 only. One text string, a PNG and a GIF placed as images, and a TIFF drawn
            // as a mask in the CMYK colour 0,1,0,0 with overprint.
            Assert.Equal(0, PDFToolBox.PDF_WaterMark($"<WaterMark><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("wm.pdf")}\" rangetype=\"0\" pagerange=\"1-2\"/>"
                + "<String contents=\"DRAFT\" fontname=\"DejaVu Sans\" fontsize=\"30\" strokepaint=\"255,0,0\" offsetx=\"50\" offsety=\"100\"/>"
                + $"<Image path=\"{P("img.png")}\" offsetx=\"10\" offsety=\"200\"/><Image path=\"{P("img.gif")}\" offsetx=\"100\" offsety=\"200\"/>"
                + $"<Image path=\"{P("mask.tif")}\" offsetx=\"150\" offsety=\"50\" mask=\"1\" maskcolor=\"0,1,0,0\" overprint=\"1\"/></WaterMark>"));
            string wm = Path.Combine(dir, "wm.pdf");
            // Only the pages in the range gain the DRAFT text ahead of their own.
            Assert.Equal(new[] { "DRAFT Page 1", "DRAFT Page 2", "Page 3", "Page 4" }, Texts(wm));

            PdfReader reader = new PdfReader(wm);
            byte[] page1 = reader.GetPageContent(1);
            // ASCII is enough to search the content stream for PDF operators such as k (CMYK fill)
            // and the inline-image keys.
            string text = System.Text.Encoding.ASCII.GetString(page1);
            Assert.Contains("0 1 0 0 k", text);                                   // the mask in its colour
            Assert.Contains("/IM true", text);                                    // drawn as a stencil mask
            Assert.Contains("DejaVuSans", Fonts(wm));                             // the font of font2file.ini
            Assert.Equal(2, Forms(reader, 1));                                   // the PNG and the GIF
            // Page 3 is outside the 1-2 range, so it gets no XObject at all.
            Assert.Equal(0, Forms(reader, 3));

            // a rotated image (200x100 pt): its form is as large as the image turned
            Assert.Equal(0, PDFToolBox.PDF_WaterMark($"<WaterMark><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("wr.pdf")}\"/><Image path=\"{P("img.png")}\" rotate=\"90\"/></WaterMark>"));
            PdfReader rotated = new PdfReader(Path.Combine(dir, "wr.pdf"));
            PdfDictionary xobjects = rotated.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            // Takes the first XObject on page 1 and reads its BBox. Entries 2 and 3 are the
            // upper-right x and y.
            PdfArray bbox = ((PdfDictionary)PdfReader.GetPdfObject(xobjects.Get(xobjects.Keys.Cast<PdfName>().First()))).GetAsArray(PdfName.Bbox);
            // The 200x100 PNG turned 90 degrees gives a 100 wide, 200 high form.
            Assert.Equal("100x200", bbox.GetAsNumber(2).FloatValue + "x" + bbox.GetAsNumber(3).FloatValue);

            // an image that is not a mask keeps its opacity and blend mode, on each page
            Assert.Equal(0, PDFToolBox.PDF_WaterMark($"<WaterMark><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("wt.pdf")}\" rangetype=\"0\" pagerange=\"1-2\"/>"
                + $"<Image path=\"{P("img.png")}\" transparency=\"1\" objectopacity=\"0.5\" blendmode=\"2\"/></WaterMark>"));
            PdfReader translucent = new PdfReader(Path.Combine(dir, "wt.pdf"));
            for (int page = 1; page <= 2; page++)
            {
                PdfDictionary forms = translucent.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
                PdfDictionary form = (PdfDictionary)PdfReader.GetPdfObject(forms.Get(forms.Keys.Cast<PdfName>().First()));
                PdfDictionary states = form.GetAsDict(PdfName.Resources).GetAsDict(PdfName.Extgstate);
                // The first ExtGState in the first form's resources holds the image's transparency
                // settings.
                PdfDictionary state = (PdfDictionary)PdfReader.GetPdfObject(states.Get(states.Keys.Cast<PdfName>().First()));
                // ca is the fill opacity, set from objectopacity 0.5. The blendmode value 2 comes
                // out as /Multiply.
                Assert.Equal("0.5 /Multiply", state.GetAsNumber(new PdfName("ca")).FloatValue + " " + state.Get(PdfName.Bm));
            }
        }

        private static int Forms(PdfReader reader, int page)
        {
            PdfDictionary xobjects = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            // A page with no XObject dictionary counts as 0 forms rather than failing.
            return xobjects == null ? 0 : xobjects.Keys.Count;
        }

        [Fact]
        public void ImageConvert_MakesAPageAnImage_AtImageSize_OrFixedAndAligned()
        {
            Directory.CreateDirectory(Path.Combine(dir, "img"));
            foreach (string name in new[] { "img.bmp", "img.png", "img.jpg", "img.gif" })
            {
                MakeImage(Path.Combine(dir, "img", name));
            }
            // This TIFF is made with the extra argument 8. The same kind of TIFF comes out at
            // 144x72 in the tga.pdf check below.
            MakeTiff(Path.Combine(dir, "img", "img.tif"), 8);

            // a folder, all images: each page at its image's size at its resolution (1-bit TIFF: 100 dpi)
            MakeTiff(Path.Combine(dir, "img", "mask.tif"));
            // With no filter, every image in the folder becomes a page. The four MakeImage files
            // and the two TIFFs give six pages.
            Assert.Equal(0, PDFToolBox.PDF_ImageConvert($"<ImageConvert><DstFile path=\"{P("all.pdf")}\"/><SrcDir><DirPath path=\"{P("img")}\"/></SrcDir></ImageConvert>"));
            string[] sizes = Sizes(Path.Combine(dir, "all.pdf"));
            Assert.Equal(6, sizes.Length);
            Assert.Contains("144x72", sizes);

            // a filter, then files placed on a fixed page: top left, and rotated
            Assert.Equal(0, PDFToolBox.PDF_ImageConvert($"<ImageConvert><DstFile path=\"{P("fixed.pdf")}\" width=\"400\" height=\"300\" margin=\"10;10;10;10\"/>"
                + $"<SrcDir><DirPath path=\"{P("img")}\" filter=\"*.png;*.gif\"/></SrcDir>"
                + $"<SrcFile aligntype=\"5\"><FileName path=\"{P("img/img.png")}\"/><FileName path=\"{P("img/img.jpg")}\" rotate=\"1\"/></SrcFile></ImageConvert>"));
            PdfReader reader = new PdfReader(Path.Combine(dir, "fixed.pdf"));
            // Two pages from the filtered folder plus two named files.
            Assert.Equal(4, reader.NumberOfPages);
            Assert.All(Sizes(Path.Combine(dir, "fixed.pdf")), s => Assert.Equal("400x300", s));
            // the 200x100 PNG (no resolution: 72 dpi) at the top left inside the margins; the JPEG rotated 90 there
            Assert.Contains("200 0 0 100 10 190 cm", System.Text.Encoding.ASCII.GetString(reader.GetPageContent(3)));
            // The matrix 0 200 -100 0 draws the image turned 90 degrees, 100 wide and 200 high.
            // With c = -100 it spans x 10 to 110, so e is 110, and y starts at 300 - 10 - 200 =
            // 90.
            Assert.Contains("0 200 -100 0 110 90 cm", System.Text.Encoding.ASCII.GetString(reader.GetPageContent(4)));

            // with TIFFs made JPEG, a TGA is still made JPEG too (an uncompressed 20x10 true-colour TGA); a small TIFF turned a half stays as wide
            byte[] tga = new byte[18 + 20 * 10 * 3];
            // This is an 18-byte TGA header: image type 2 (uncompressed true colour), width 20,
            // height 10, 24 bits a pixel. The header is followed by 20*10*3 zero pixel bytes.
            tga[2] = 2; tga[12] = 20; tga[14] = 10; tga[16] = 24;
            File.WriteAllBytes(Path.Combine(dir, "img.tga"), tga);
            // tif2jpg is set. The second file is a TIFF written with orientation 3.
            Assert.Equal(0, PDFToolBox.PDF_ImageConvert($"<ImageConvert><DstFile path=\"{P("tga.pdf")}\" tif2jpg=\"1\"/><SrcFile><FileName path=\"{P("img.tga")}\"/><FileName path=\"{Win(MakeTiff(Path.Combine(dir, "half.tif"), 8, orientation: 3))}\"/></SrcFile></ImageConvert>"));
            // The TGA, having no resolution, lands at 20x10 points. The turned TIFF keeps the 144
            // width of the unturned one.
            Assert.Equal(new[] { "20x10", "144x72" }, Sizes(Path.Combine(dir, "tga.pdf")));
        }

        [Fact]
        public void DecryptInx_WritesDecryptedCopies_OrAFileAPage()
        {
            Directory.CreateDirectory(Path.Combine(dir, "inx"));
            Make(Path.Combine(dir, "b.pdf"), "500x500", "500x500");
            // ReversePage is used here only to write password-protected copies. p2.pdf is b.pdf
            // reversed, so its first page is b's page 2.
            PDFToolBox.PDF_ReversePage($"<ReversePage><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("inx/p1.pdf")}\" passwordout=\"pw\"/><FileName path=\"{P("b.pdf")}\" dstpath=\"{P("inx/p2.pdf")}\" passwordout=\"pw\"/></ReversePage>");
            // An .inx naming both protected files, marked Encrypt="1".
            File.WriteAllText(Path.Combine(dir, "inx", "job.inx"), "<SplitFile><FileAttribute Num=\"2\" Encrypt=\"1\"><Num1><Name>p1.pdf</Name></Num1><Num2><Name>p2.pdf</Name></Num2></FileAttribute></SplitFile>");

            // Decrypts both files into the dec folder with the password. overlaymask adds the tint
            // checked below.
            Assert.Equal(0, PDFToolBox.PDF_DecryptInx($"<DecryptInx><FileName inxpath=\"{P("inx/job.inx")}\" password=\"pw\" dstInxpath=\"{P("dec")}\" overlaymask=\"1\"/></DecryptInx>"));
            // The copied .inx is rewritten to mark its files as no longer encrypted.
            Assert.Contains("Encrypt=\"0\"", File.ReadAllText(Path.Combine(dir, "dec", "job.inx")));
            PdfReader copy = new PdfReader(Path.Combine(dir, "dec", "p2.pdf"));   // opens with no password
            Assert.Equal(2, copy.NumberOfPages);
            Assert.Contains("0 0 0 0.05 k", System.Text.Encoding.ASCII.GetString(copy.GetPageContent(1)));   // the overlay tint

            // singlePage writes one file per page across all the files the .inx names, numbered on
            // from one file to the next.
            Assert.Equal(0, PDFToolBox.PDF_DecryptInx($"<DecryptInx><FileName inxpath=\"{P("inx/job.inx")}\" password=\"pw\" dstInxpath=\"{P("single")}\" singlePage=\"1\"/></DecryptInx>"));
            string[] files = Directory.GetFiles(Path.Combine(dir, "single")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            // Four pages from p1 plus two from p2 make six files, named from the .inx stem with no
            // extension.
            Assert.Equal(new[] { "job_001", "job_002", "job_003", "job_004", "job_005", "job_006" }, files);
            // job_005 is p2's first page. p2 is b reversed, so that page is b's page 2.
            Assert.Equal(new[] { "Page 2" }, Texts(Path.Combine(dir, "single", "job_005")));
        }

        // an .inx of two files of four 300x400 pages each, beside it
        private string MakeInx(string folder)
        {
            Directory.CreateDirectory(Path.Combine(dir, folder));
            // The $src$ names and the Name, PageNum and PageRange entries of the .inx line up with
            // these two files: pages 1-4 and 5-8 of an eight-page job.
            Make(Path.Combine(dir, folder, "job_1$src$0000.pdf"), "300x400", "300x400", "300x400", "300x400");
            Make(Path.Combine(dir, folder, "job_1$src$0001.pdf"), "300x400", "300x400", "300x400", "300x400");
            File.WriteAllText(Path.Combine(dir, folder, "job.inx"), "<SplitFile><FileAttribute Num=\"2\" TotalPages=\"8\" TimeStamp=\"1\" PageSize=\"300 400\">"
                + "<Num1><Name>job_1$src$0000.pdf</Name><PageNum>4</PageNum><PageRange>1 4</PageRange></Num1>"
                + "<Num2><Name>job_1$src$0001.pdf</Name><PageNum>4</PageNum><PageRange>5 8</PageRange></Num2></FileAttribute></SplitFile>");
            return P(folder + "/job.inx");
        }

        private static string Impose(string duplex, string file)
        {
            // The imposition settings are fixed: 230x300 base cells with 5 pt gaps, cut marks, and
            // NupType 1. Only the duplex type and the FileName elements vary, and the FileName
            // elements go after the Impose element.
            return "<InxAutoImpose><Impose><Type>SimpleNup</Type><SimpleNup><BaseSize X=\"230\" Y=\"300\"/><GapX>5</GapX><GapY>5</GapY>"
                + "<Mark><Type>Cut</Type><LineWidth>0.2</LineWidth><Size X=\"5\" Y=\"5\"/><Offset X=\"2\" Y=\"2\"/></Mark>"
                + $"<NupType>1</NupType><Duplex><Type>{duplex}</Type></Duplex></SimpleNup></Impose>{file}</InxAutoImpose>";
        }

        // the text of each sheet of the one PDF that the .inx in the folder names
        private string[] Sheets(string folder, string inx)
        {
            // Only the first Name in the .inx is read, so this covers the first output PDF alone.
            string name = Regex.Match(File.ReadAllText(Path.Combine(dir, folder, inx)), "<Name>([^<]*)</Name>").Groups[1].Value;
            return Texts(Path.Combine(dir, folder, name));
        }

        [Fact]
        public void InxAutoImpose_ImposesSimplex_AndDuplexFlipsTheBacks()
        {
            string inx = MakeInx("src");
            Directory.CreateDirectory(Path.Combine(dir, "simplex"));
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{inx}\" dstInxpath=\"{P("simplex")}\"/>")));
            // In simplex, each sheet holds the four pages of one source file in order.
            Assert.Equal(new[] { "Page 1 Page 2 Page 3 Page 4", "Page 1 Page 2 Page 3 Page 4" }, Sheets("simplex", "job.inx"));
            // The two sheets go into one output file, so the new .inx lists one file of two pages.
            Assert.Contains("Num=\"1\" TotalPages=\"2\"", File.ReadAllText(Path.Combine(dir, "simplex", "job.inx")));

            // 501 sheets (a page a sheet) split into files of 500: each file's range ends at its own last sheet
            Directory.CreateDirectory(Path.Combine(dir, "big"));
            Make(Path.Combine(dir, "big", "big_1$src$0000.pdf"), Enumerable.Repeat("600x800", 501).ToArray());
            File.WriteAllText(Path.Combine(dir, "big", "big.inx"), "<SplitFile><FileAttribute Num=\"1\" TotalPages=\"501\" TimeStamp=\"1\" PageSize=\"600 800\">"
                + "<Num1><Name>big_1$src$0000.pdf</Name><PageNum>501</PageNum><PageRange>1 501</PageRange></Num1></FileAttribute></SplitFile>");
            Directory.CreateDirectory(Path.Combine(dir, "split"));
            // splitpagenum 500 caps each output file at 500 sheets.
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{P("big/big.inx")}\" dstInxpath=\"{P("split")}\" splitpagenum=\"500\"/>")));
            // The 501 sheets make two files. The second file's range is "501 501", not 501 to
            // 1000.
            Assert.Equal(new[] { "1 500", "501 501" }, Regex.Matches(File.ReadAllText(Path.Combine(dir, "split", "big.inx")), "<PageRange>([^<]*)</PageRange>").Cast<Match>().Select(m => m.Groups[1].Value));

            Directory.CreateDirectory(Path.Combine(dir, "duplex"));
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Duplex_X", $"<FileName inxpath=\"{inx}\" dstInxpath=\"{P("duplex")}\"/>")));
            // front: 1 3 / 5 7; back, mirrored: 4 2 / 8 6 (each source file's pages say Page 1 to 4)
            Assert.Equal(new[] { "Page 1 Page 3 Page 1 Page 3", "Page 4 Page 2 Page 4 Page 2" }, Sheets("duplex", "job.inx"));
        }

        [Fact]
        public void InxAutoImpose_OverridingTheSource_LeavesAWholeJobBesideTheInx()
        {
            string inx = MakeInx("src");
            // With overridesource and no dstInxpath, the output is written next to the source
            // .inx.
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{inx}\" overridesource=\"1\"/>")));
            Assert.Equal(2, Sheets("src", "job.inx").Length);
            // Two files are left: the rewritten job.inx and its one sheet PDF. The two source PDFs
            // are gone.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "src")).Length);   // the new .inx and its sheets, no more the sources

            // a file neither overriding its source nor given a destination is left out; the others are imposed
            string other = MakeInx("other");
            Directory.CreateDirectory(Path.Combine(dir, "dst"));
            // The first FileName has neither overridesource nor a destination, so it is skipped.
            // The job still returns 0 and the second entry is imposed.
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{other}\"/><FileName inxpath=\"{other}\" dstInxpath=\"{P("dst")}\"/>")));
            Assert.Equal(2, Sheets("dst", "job.inx").Length);
        }

        // stacks of 0 pages (no stacks), and of -1 (each file's sheets in one stack, file by file)
        [Fact]
        public void InxAutoImpose_Stacks()
        {
            string inx = MakeInx("src");
            // half.inx copies job.inx with its header changed to one four-page file. Its Num2
            // element is turned into an XML comment, so only the first source file remains.
            File.WriteAllText(Path.Combine(dir, "src", "half.inx"), File.ReadAllText(Path.Combine(dir, "src", "job.inx")).Replace("Num=\"2\" TotalPages=\"8\"", "Num=\"1\" TotalPages=\"4\"").Replace("<Num2>", "<!--").Replace("</Num2>", "-->"));
            // The template is put in place of the closing NupType tag, so the Stack element
            // follows NupType inside SimpleNup. string.Format fills PagesPerStack.
            string stack = "</NupType><Stack><StackEnable>1</StackEnable><PagesPerStack>{0}</PagesPerStack></Stack>";
            Directory.CreateDirectory(Path.Combine(dir, "zero"));
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{inx}\" dstInxpath=\"{P("zero")}\"/>").Replace("</NupType>", string.Format(stack, 0))));
            // PagesPerStack 0 gives the same sheets as the simplex test with no Stack element.
            Assert.Equal(new[] { "Page 1 Page 2 Page 3 Page 4", "Page 1 Page 2 Page 3 Page 4" }, Sheets("zero", "job.inx"));
            Directory.CreateDirectory(Path.Combine(dir, "all"));
            // Both jobs are written to the same folder and are stacked with -1.
            Assert.Equal(0, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{P("src/half.inx")}\" dstInxpath=\"{P("all")}\"/><FileName inxpath=\"{inx}\" dstInxpath=\"{P("all")}\"/>").Replace("</NupType>", string.Format(stack, -1))));
            // Four pages fill one sheet, so each stack is one page deep and the order stays 1-4.
            Assert.Equal(new[] { "Page 1 Page 2 Page 3 Page 4" }, Sheets("all", "half.inx"));
            // Eight pages on two sheets make four stacks of two: (1,2), (3,4), (5,6), (7,8). Sheet
            // 1 takes the top of each stack, pages 1 3 5 7. Pages 5 and 7 are pages 1 and 3 of the
            // second source file.
            Assert.Equal(new[] { "Page 1 Page 3 Page 1 Page 3", "Page 2 Page 4 Page 2 Page 4" }, Sheets("all", "job.inx"));
        }

        [Fact]
        public void CheckedMistakes_ReturnTheirCodes()
        {
            // A missing source gives -1.
            Assert.Equal(-1, PDFToolBox.PDF_WaterMark($"<WaterMark><FileName path=\"{P("missing.pdf")}\" dstpath=\"{P("x.pdf")}\"/></WaterMark>"));
            // A job with no FileName element also gives -1.
            Assert.Equal(-1, PDFToolBox.PDF_WaterMark("<WaterMark/>"));
            Assert.Equal(-1, PDFToolBox.PDF_ExtractText($"<ExtractText><FileName path=\"{P("missing.pdf")}\" dstpath=\"{P("t.xml")}\"/></ExtractText>"));
            // P("") is the test folder, which holds only a.pdf here, so the *.png filter finds
            // nothing and the job returns -1.
            Assert.Equal(-1, PDFToolBox.PDF_ImageConvert($"<ImageConvert><DstFile path=\"{P("x.pdf")}\"/><SrcDir><DirPath path=\"{P("")}\" filter=\"*.png\"/></SrcDir></ImageConvert>"));
            // DecryptInx reports a missing .inx with 2, not -1.
            Assert.Equal(2, PDFToolBox.PDF_DecryptInx($"<DecryptInx><FileName inxpath=\"{P("missing.inx")}\" dstInxpath=\"{P("d")}\"/></DecryptInx>"));
            Assert.Equal(-1, PDFToolBox.PDF_InxAutoImpose(Impose("Simple", $"<FileName inxpath=\"{P("missing.inx")}\"/>")));
            Assert.Equal(-1, PDFToolBox.PDF_PDFInfoReader("<PDFInfoReader/>", Path.Combine(dir, "i.xml")));
            // None of the failed jobs above leaves an x.pdf behind.
            Assert.False(File.Exists(Path.Combine(dir, "x.pdf")));
        }
    }
}
