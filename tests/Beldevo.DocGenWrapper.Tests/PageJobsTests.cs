/*
 * Runs PDFToolBox's page jobs through their PDF_* entry points, each with an XML job string naming
 * files in a per-instance folder. Each test checks a return code and the pages written: sizes,
 * texts, file names, and the pre-separated colorant groups reported by PDF_PDFInfoReader. The
 * constructor writes a four-page a.pdf whose third page is rotated, and most tests read from it.
 * Dispose removes the folder after each test. Where a job is expected to fail, later calls in the
 * same test show whether the failure left its output path usable.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Beldevo.DocGenWrapper.Tests.TestPdf;

namespace Beldevo.DocGenWrapper.Tests
{
    // The page jobs of PDFToolBox, each through its PDF_* call, reading the result files.
    public class PageJobsTests : System.IDisposable
    {
        private readonly string dir = NewDir();
        /// <summary>
        /// Holds the path Make returns. It is later given to MakeRestricted as the source of a
        /// locked copy.
        /// </summary>
        private readonly string a;   // 4 pages: 300x400, 400x300, 300x400 rotated, 200x200

        public PageJobsTests()
        {
            a = Make(Path.Combine(dir, "a.pdf"), "300x400", "400x300", "300x400r", "200x200");
        }

        private string P(string name) { return Win(Path.Combine(dir, name)); }

        /// <summary>
        /// xUnit calls this after each test, removing every file the test wrote.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void Nup_PutsFourPagesOnASheet()
        {
            Make(Path.Combine(dir, "five.pdf"), "300x400", "300x400", "300x400", "300x400", "300x400");
            // Four 300x400 pages fit on a 600x800 sheet in a 2x2 grid, so five pages make two
            // sheets, and the second holds page 5 alone.
            Assert.Equal(0, PDFToolBox.PDF_Nup($"<Nup><FileName path=\"{P("five.pdf")}\" dstpath=\"{P("nup.pdf")}\" width=\"600\" height=\"800\" nupx=\"2\" nupy=\"2\" nuptype=\"0\"/></Nup>"));
            string nup = Path.Combine(dir, "nup.pdf");
            Assert.Equal(new[] { "600x800", "600x800" }, Sizes(nup));
            Assert.Equal("Page 1 Page 2 Page 3 Page 4", Texts(nup)[0]);
        }

        [Fact]
        public void ReversePage_ReversesEachFile()
        {
            Assert.Equal(0, PDFToolBox.PDF_ReversePage($"<ReversePage><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("r.pdf")}\"/></ReversePage>"));
            Assert.Equal(new[] { "Page 4", "Page 3", "Page 2", "Page 1" }, Texts(Path.Combine(dir, "r.pdf")));
            // a job that begins with an XML declaration
            Assert.Equal(0, PDFToolBox.PDF_ReversePage($"<?xml version=\"1.0\"?><ReversePage><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("r2.pdf")}\"/></ReversePage>"));
            Assert.Equal("Page 4", Texts(Path.Combine(dir, "r2.pdf"))[0]);
        }

        [Fact]
        public void Split_WritesFilesOfSplitnumPages()
        {
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            // splitnum 3 over four pages gives pages 1-3 and then 4 alone.
            Assert.Equal(0, PDFToolBox.PDF_Split($"<Split><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("out/")}\" splitnum=\"3\" prefix=\"pre_\" suffix=\"_suf\" numposition=\"3\" keepstem=\"1\"/></Split>"));
            // Each name is built from prefix, the kept stem a, suffix, and then the page range in
            // three-digit numbers.
            Assert.Equal(new[] { "pre_a_suf_001-003.pdf", "pre_a_suf_004-004.pdf" }, Directory.GetFiles(Path.Combine(dir, "out")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(3, PageCount(Path.Combine(dir, "out", "pre_a_suf_001-003.pdf")));
        }

        [Fact]
        public void Burst_WritesAFileAPage()
        {
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            Assert.Equal(0, PDFToolBox.PDF_Burst($"<Burst><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("out/")}\" prefix=\"p_\" keepstem=\"1\"/></Burst>"));
            Assert.Equal(new[] { "p_a_001.pdf", "p_a_002.pdf", "p_a_003.pdf", "p_a_004.pdf" }, Directory.GetFiles(Path.Combine(dir, "out")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(new[] { "Page 3" }, Texts(Path.Combine(dir, "out", "p_a_003.pdf")));
            // keepstem is on unless the job says otherwise
            Directory.CreateDirectory(Path.Combine(dir, "out2"));
            // Without keepstem the stem a still appears in the name, so leaving the attribute out
            // keeps it.
            Assert.Equal(0, PDFToolBox.PDF_Burst($"<Burst><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("out2/")}\" prefix=\"p_\"/></Burst>"));
            Assert.Equal("p_a_001.pdf", Directory.GetFiles(Path.Combine(dir, "out2")).Select(Path.GetFileName).OrderBy(f => f).First());
        }

        [Fact]
        public void Extract_TakesTheChosenPagesOfSeveralFiles()
        {
            Make(Path.Combine(dir, "b.pdf"), "500x500", "500x500", "500x500");
            // A semicolon separates single pages in pagerange. Output keeps file order, then page
            // order within each file.
            Assert.Equal(0, PDFToolBox.PDF_Extract($"<Extract><DstFile path=\"{P("x.pdf")}\"/><SrcFile><FileName path=\"{P("a.pdf")}\" rangetype=\"0\" pagerange=\"2;4\"/><FileName path=\"{P("b.pdf")}\" rangetype=\"0\" pagerange=\"3\"/></SrcFile></Extract>"));
            string x = Path.Combine(dir, "x.pdf");
            Assert.Equal(new[] { "Page 2", "Page 4", "Page 3" }, Texts(x));
            // Page 2 of a is 400x300 and page 4 is 200x200.
            Assert.Equal(new[] { "400x300", "200x200", "500x500" }, Sizes(x));
        }

        [Fact]
        public void Concat_JoinsFilesAndPlacesThemOnAFixedSize()
        {
            Make(Path.Combine(dir, "b.pdf"), "500x500");
            Assert.Equal(0, PDFToolBox.PDF_Concat($"<Concat><DstFile path=\"{P("c.pdf")}\"/><SrcFile><FileName path=\"{P("a.pdf")}\"/><FileName path=\"{P("b.pdf")}\"/></SrcFile></Concat>"));
            // a's rotated third page (300x400) is listed as 400x300 by Sizes. b's page follows a's
            // four.
            Assert.Equal(new[] { "300x400", "400x300", "400x300", "200x200", "500x500" }, Sizes(Path.Combine(dir, "c.pdf")));
            // a source that does not open fails the job with the code of an unreadable source
            File.WriteAllText(Path.Combine(dir, "bad.pdf"), "not a PDF");
            // The unreadable file in the middle fails the whole job with code 1.
            Assert.Equal(1, PDFToolBox.PDF_Concat($"<Concat><DstFile path=\"{P("c2.pdf")}\"/><SrcFile><FileName path=\"{P("a.pdf")}\"/><FileName path=\"{P("bad.pdf")}\"/><FileName path=\"{P("b.pdf")}\"/></SrcFile></Concat>"));
            // a source whose pages may not be imported fails the job, and leaves its output free for the next
            MakeRestricted(a, Path.Combine(dir, "locked.pdf"));
            // Pages that may not be imported give code 2.
            Assert.Equal(2, PDFToolBox.PDF_Concat($"<Concat><DstFile path=\"{P("c3.pdf")}\"/><SrcFile><FileName path=\"{P("locked.pdf")}\"/></SrcFile></Concat>"));
            // The same destination succeeds right after the failed job, so the failure left c3.pdf
            // free.
            Assert.Equal(0, PDFToolBox.PDF_Concat($"<Concat><DstFile path=\"{P("c3.pdf")}\"/><SrcFile><FileName path=\"{P("b.pdf")}\"/></SrcFile></Concat>"));
            Assert.Equal(0, PDFToolBox.PDF_Concat($"<Concat><DstFile path=\"{P("f.pdf")}\" width=\"600\" height=\"600\" margin=\"10\"/><SrcFile aligntype=\"0\"><FileName path=\"{P("a.pdf")}\"/></SrcFile></Concat>"));
            // With a fixed size, every page takes 600x600 whatever its own size.
            Assert.Equal(Enumerable.Repeat("600x600", 4), Sizes(Path.Combine(dir, "f.pdf")));
        }

        [Fact]
        public void Divide_CutsALargePageIntoOverlappingTiles()
        {
            Make(Path.Combine(dir, "big.pdf"), "1000x800");
            // Tiles step 400 - 20 = 380. Across 1000 that is tiles at 0, 380 and 760; down 800 the
            // same three rows, giving 3x3 = 9 tiles.
            Assert.Equal(0, PDFToolBox.PDF_Divide($"<Divide><FileName path=\"{P("big.pdf")}\" dstpath=\"{P("d.pdf")}\" width=\"400\" height=\"400\" overlapx=\"20\" overlapy=\"20\"/></Divide>"));
            string[] texts = Texts(Path.Combine(dir, "d.pdf"));
            Assert.Equal(9, texts.Length);
            Assert.Equal(2, texts.Count(t => t == "Page 1"));   // in the corner tile, and again in its overlap
            // a range past the last page takes the pages there are; a range of no page gives a blank page
            Assert.Equal(0, PDFToolBox.PDF_Divide($"<Divide><FileName path=\"{P("big.pdf")}\" dstpath=\"{P("d2.pdf")}\" width=\"400\" height=\"400\" overlapx=\"20\" overlapy=\"20\" rangetype=\"0\" pagerange=\"1-3\"/></Divide>"));
            // The one-page file with range 1-3 gives the same nine tiles as page 1 alone.
            Assert.Equal(9, PageCount(Path.Combine(dir, "d2.pdf")));
            Assert.Equal(0, PDFToolBox.PDF_Divide($"<Divide><FileName path=\"{P("big.pdf")}\" dstpath=\"{P("d3.pdf")}\" rangetype=\"0\" pagerange=\"3\"/></Divide>"));
            // Page 3 does not exist, so the output is a single page with no text.
            Assert.Equal(new[] { "" }, Texts(Path.Combine(dir, "d3.pdf")));
        }

        [Fact]
        public void Normalize_AddsTheBleedToEachPage()
        {
            // bleed1 adds 10 on each side. The range 1--1 runs from page 1 to the last page, -1.
            Assert.Equal(0, PDFToolBox.PDF_Normalize($"<Normalize><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("n.pdf")}\" bboxtype=\"0\"><Bleed bleed1=\"10;10;10;10\" bleedpagerange=\"1--1\"/></FileName></Normalize>"));
            // Each side grows by 20: 300x400 becomes 320x420, and the rotated page 3 shows as
            // 420x320.
            Assert.Equal(new[] { "320x420", "420x320", "420x320", "220x220" }, Sizes(Path.Combine(dir, "n.pdf")));
        }

        [Fact]
        public void Booklet_OrdersEightPagesForSaddleStitch()
        {
            Make(Path.Combine(dir, "e.pdf"), Enumerable.Repeat("300x400", 8).ToArray());
            Assert.Equal(0, PDFToolBox.PDF_Booklet($"<Booklet><FileName path=\"{P("e.pdf")}\" dstpath=\"{P("bk.pdf")}\" width=\"842\" height=\"595\" bookletsubset=\"0\" binding=\"0\"/></Booklet>"));
            // The digits of each output page are sorted numerically, so a pair reads the same
            // whichever side of the sheet each page sits on.
            string[] sheets = Texts(Path.Combine(dir, "bk.pdf")).Select(t => string.Join("|", Regex.Matches(t, @"\d+").Cast<Match>().Select(m => m.Value).OrderBy(int.Parse))).ToArray();
            // Eight pages make four saddle-stitch spreads, pairing pages that add up to 9.
            Assert.Equal(new[] { "1|8", "2|7", "3|6", "4|5" }, sheets);
            // a source whose pages may not be imported fails the job, and leaves its output free for the next
            MakeRestricted(Path.Combine(dir, "e.pdf"), Path.Combine(dir, "locked.pdf"));
            Assert.Equal(2, PDFToolBox.PDF_Booklet($"<Booklet><FileName path=\"{P("locked.pdf")}\" dstpath=\"{P("bk2.pdf")}\" width=\"842\" height=\"595\"/></Booklet>"));
            Assert.Equal(0, PDFToolBox.PDF_Booklet($"<Booklet><FileName path=\"{P("e.pdf")}\" dstpath=\"{P("bk2.pdf")}\" width=\"842\" height=\"595\"/></Booklet>"));
        }

        [Fact]
        public void InsertPages_InsertsAfterTheIndex()
        {
            Make(Path.Combine(dir, "b.pdf"), "500x500", "500x500", "500x500");
            // Pages 2-3 of b go after a's page 1. a's pages 2-4 follow.
            Assert.Equal(0, PDFToolBox.PDF_InsertPages($"<InsertPages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("i.pdf")}\"/><SrcFile path=\"{P("b.pdf")}\" rangetype=\"0\" pagerange=\"2-3\" insertafterindex=\"1\"/></InsertPages>"));
            Assert.Equal(new[] { "300x400", "500x500", "500x500", "400x300", "400x300", "200x200" }, Sizes(Path.Combine(dir, "i.pdf")));
        }

        [Fact]
        public void ReplacePages_ReplacesTheNamedPages_WithTheSourcesPassword()
        {
            Make(Path.Combine(dir, "b.pdf"), "500x500", "600x600");
            // pagepair "2,1" replaces a's page 2 with b's page 1: the first number names the page
            // in the target, the second the page in the source.
            Assert.Equal(0, PDFToolBox.PDF_ReplacePages($"<ReplacePages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("e.pdf")}\"/><SrcFile path=\"{P("b.pdf")}\" pagepair=\"2,1\"/></ReplacePages>"));
            Assert.Equal(new[] { "300x400", "500x500", "400x300", "200x200" }, Sizes(Path.Combine(dir, "e.pdf")));
            // the last page named by its number
            Assert.Equal(0, PDFToolBox.PDF_ReplacePages($"<ReplacePages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("e1.pdf")}\"/><SrcFile path=\"{P("b.pdf")}\" pagepair=\"4,2\"/></ReplacePages>"));
            // Page 4, the last, is replaced by b's 600x600 page 2.
            Assert.Equal("600x600", Sizes(Path.Combine(dir, "e1.pdf"))[3]);

            // the source's password is read from its own element
            PDFToolBox.PDF_ReversePage($"<ReversePage><FileName path=\"{P("b.pdf")}\" dstpath=\"{P("locked.pdf")}\" passwordout=\"pw\"/></ReversePage>");
            Assert.Equal(0, PDFToolBox.PDF_ReplacePages($"<ReplacePages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("e2.pdf")}\"/><SrcFile path=\"{P("locked.pdf")}\" password=\"pw\" pagepair=\"1,1\"/></ReplacePages>"));
            Assert.Equal("600x600", Sizes(Path.Combine(dir, "e2.pdf"))[0]);
        }

        [Fact]
        public void DeletePages_RemovesTheNamedPages()
        {
            Assert.Equal(0, PDFToolBox.PDF_DeletePages($"<DeletePages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("x.pdf")}\" rangetype=\"0\" pagerange=\"2-3\"/></DeletePages>"));
            // The range 2-3 removes the middle two pages.
            Assert.Equal(new[] { "Page 1", "Page 4" }, Texts(Path.Combine(dir, "x.pdf")));
        }

        [Fact]
        public void CropPages_WritesACroppedPageACrop()
        {
            // Each Crop element writes one output page for the page it names, at its own width and
            // height.
            Assert.Equal(0, PDFToolBox.PDF_CropPages($"<CropPages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("x.pdf")}\"><Crop pageindex=\"1\" width=\"200\" height=\"100\" offsetx=\"10\" offsety=\"10\"/><Crop pageindex=\"4\" width=\"120\" height=\"80\"/></FileName></CropPages>"));
            string x = Path.Combine(dir, "x.pdf");
            Assert.Equal(new[] { "200x100", "120x80" }, Sizes(x));
            Assert.Equal(new[] { "Page 1", "Page 4" }, Texts(x));

            // after a pre-separated page, a plain page is found by its logical number
            MakePreSeparated(Path.Combine(dir, "sep.pdf"), new[] { "Cyan", "Magenta" });
            Assert.Equal(0, PDFToolBox.PDF_CropPages($"<CropPages><FileName path=\"{P("sep.pdf")}\" dstpath=\"{P("y.pdf")}\"><Crop pageindex=\"2\" width=\"200\" height=\"100\"/></FileName></CropPages>"));
            Assert.Equal(new[] { "Plain" }, Texts(Path.Combine(dir, "y.pdf")));

            // point decimals under a comma-decimal culture
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The values use a point decimal, where de-DE uses a comma.
                Assert.Equal(0, PDFToolBox.PDF_CropPages($"<CropPages><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("z.pdf")}\"><Crop pageindex=\"1\" width=\"120.4\" height=\"80.4\"/></FileName></CropPages>"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // The job succeeds and the page lists as 120x80, so 120.4 and 80.4 were read as
            // decimals despite the culture.
            Assert.Equal(new[] { "120x80" }, Sizes(Path.Combine(dir, "z.pdf")));
        }

        // a page whose MediaBox does not start at 0,0 keeps its text where a viewer shows it
        [Fact]
        public void PagesOffTheOrigin_KeepTheirTextInPlace()
        {
            // The page MakeOffset writes has a MediaBox that does not start at 0,0.
            MakeOffset(Path.Combine(dir, "t.pdf"));
            Assert.Equal(0, PDFToolBox.PDF_Nup($"<Nup><FileName path=\"{P("t.pdf")}\" dstpath=\"{P("nup.pdf")}\" width=\"495\" height=\"722\" nupx=\"1\" nupy=\"1\" nuptype=\"0\"/></Nup>"));
            Assert.Equal(0, PDFToolBox.PDF_DeletePages($"<DeletePages><FileName path=\"{P("t.pdf")}\" dstpath=\"{P("d.pdf")}\" rangetype=\"0\" pagerange=\"1\"/></DeletePages>"));
            // With binding 2, the 495-wide page goes on the right half of the 990-wide sheet.
            Assert.Equal(0, PDFToolBox.PDF_Booklet($"<Booklet><FileName path=\"{P("t.pdf")}\" dstpath=\"{P("bk.pdf")}\" width=\"990\" height=\"722\" bookletsubset=\"0\" binding=\"2\"/></Booklet>"));
            // The text lands at the same point in the Nup and delete outputs. In the booklet it
            // sits 495 further right: 30 + 495 = 525.
            Assert.Equal(new[] { "30,31", "30,31", "525,31" },
                new[] { TrimAt(Path.Combine(dir, "nup.pdf"), 1), TrimAt(Path.Combine(dir, "d.pdf"), 1), TrimAt(Path.Combine(dir, "bk.pdf"), 1) });
        }

        // the page-range forms, through what PDF_Extract keeps and PDF_DeletePages removes
        [Theory]
        [InlineData(0, "2--1", "Page 2 Page 3 Page 4 Page 5", "Page 1")]   // -1: the last page
        [InlineData(1, "1", "Page 2 Page 4", "Page 1 Page 3 Page 5")]      // even pages
        [InlineData(1, "0", "Page 1 Page 3 Page 5", "Page 2 Page 4")]      // odd pages
        [InlineData(2, "2", "Page 2 Page 4", "Page 1 Page 3 Page 5")]      // every 2nd
        [InlineData(0, "4-9", "Page 4 Page 5", "Page 1 Page 2 Page 3")]   // a range past the last page
        [InlineData(2, "9", "", "Page 1 Page 2 Page 3 Page 4 Page 5")]     // no page is a 9th: nothing removed
        public void PageRange_SelectsTheSamePagesInExtractAndDelete(int rangetype, string pagerange, string chosen, string rest)
        {
            // The five-page source is rewritten for each data row.
            Make(Path.Combine(dir, "five.pdf"), "300x400", "300x400", "300x400", "300x400", "300x400");
            // Extract's return code is not checked, because a range that picks no page has nothing
            // to check.
            PDFToolBox.PDF_Extract($"<Extract><DstFile path=\"{P("x.pdf")}\"/><SrcFile><FileName path=\"{P("five.pdf")}\" rangetype=\"{rangetype}\" pagerange=\"{pagerange}\"/></SrcFile></Extract>");
            if (chosen.Length > 0)
            {
                Assert.Equal(chosen, string.Join(" ", Texts(Path.Combine(dir, "x.pdf"))));
            }
            // DeletePages must succeed even when the range picks no page, leaving all five.
            Assert.Equal(0, PDFToolBox.PDF_DeletePages($"<DeletePages><FileName path=\"{P("five.pdf")}\" dstpath=\"{P("d.pdf")}\" rangetype=\"{rangetype}\" pagerange=\"{pagerange}\"/></DeletePages>"));
            Assert.Equal(rest, string.Join(" ", Texts(Path.Combine(dir, "d.pdf"))));
        }

        [Fact]
        public void CheckedMistakes_ReturnMinusOne()
        {
            Assert.Equal(-1, PDFToolBox.PDF_ReversePage($"<ReversePage><FileName path=\"{P("missing.pdf")}\" dstpath=\"{P("r.pdf")}\"/></ReversePage>"));
            Assert.Equal(-1, PDFToolBox.PDF_DeletePages($"<DeletePages><FileName path=\"{P("missing.pdf")}\" dstpath=\"{P("d.pdf")}\"/></DeletePages>"));
            // A destination folder that does not exist gives -1.
            Assert.Equal(-1, PDFToolBox.PDF_Split($"<Split><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("nofolder/")}\"/></Split>"));
            Assert.Equal(-1, PDFToolBox.PDF_Burst($"<Burst><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("nofolder/")}\"/></Burst>"));
            // An overlap of 250 is not smaller than the 200 tile width, so the job is refused.
            Assert.Equal(-1, PDFToolBox.PDF_Divide($"<Divide><FileName path=\"{P("a.pdf")}\" dstpath=\"{P("r.pdf")}\" width=\"200\" height=\"200\" overlapx=\"250\" overlapy=\"10\"/></Divide>"));   // overlap not smaller than a tile
            // Neither the failed ReversePage nor the failed Divide leaves r.pdf behind.
            Assert.False(File.Exists(Path.Combine(dir, "r.pdf")));
        }

        // pre-separated input keeps its groups through Concat, Divide, Normalize and CropPages
        [Fact]
        public void PreSeparatedGroups_AreKept_AndReported()
        {
            // Two groups of two separations, then a plain page.
            MakePreSeparated(Path.Combine(dir, "sep.pdf"), new[] { "Cyan", "Black" }, new[] { "Cyan", "Magenta" });
            string[] jobs =
            {
                $"<Concat><DstFile path=\"{P("o1.pdf")}\"/><SrcFile><FileName path=\"{P("sep.pdf")}\"/></SrcFile></Concat>",
                $"<Divide><FileName path=\"{P("sep.pdf")}\" dstpath=\"{P("o2.pdf")}\" width=\"300\" height=\"200\" overlapx=\"0\" overlapy=\"0\" rangetype=\"0\" pagerange=\"1-2\"/></Divide>",
                $"<Normalize><FileName path=\"{P("sep.pdf")}\" dstpath=\"{P("o3.pdf")}\"><Bleed bleed1=\"5;5;5;5\" bleedpagerange=\"1--1\"/></FileName></Normalize>",
                $"<CropPages><FileName path=\"{P("sep.pdf")}\" dstpath=\"{P("o4.pdf")}\"><Crop pageindex=\"2\" width=\"100\" height=\"100\"/></FileName></CropPages>",
            };
            Assert.Equal(0, PDFToolBox.PDF_Concat(jobs[0]));
            Assert.Equal(0, PDFToolBox.PDF_Divide(jobs[1]));
            Assert.Equal(0, PDFToolBox.PDF_Normalize(jobs[2]));
            Assert.Equal(0, PDFToolBox.PDF_CropPages(jobs[3]));

            // The first group, then the second, and then the plain page, which is reported as 0
            // with no colorant.
            string whole = "1Cyan 1Black 1Cyan 1Magenta 0";
            // Concat and Normalize keep all three logical pages. Divide gives two tiles per group,
            // four tiles in all. CropPages on logical page 2 keeps the Cyan and Magenta group.
            Assert.Equal(new[] { whole, "1Cyan 1Black 1Cyan 1Black 1Cyan 1Magenta 1Cyan 1Magenta", whole, "1Cyan 1Magenta" },
                new[] { Colorants("o1.pdf"), Colorants("o2.pdf"), Colorants("o3.pdf"), Colorants("o4.pdf") });
        }

        // preseparated and devicecolorant of each page, as PDF_PDFInfoReader reports them
        private string Colorants(string name)
        {
            // With no second argument, PDF_PDFInfoReader returns the XML string itself.
            string info = PDFToolBox.PDF_PDFInfoReader($"<PDFInfoReader><FileName path=\"{P(name)}\" allpageinfo=\"1\"/></PDFInfoReader>");
            // Each page's preseparated flag and devicecolorant value are joined without a space,
            // for example "1Cyan".
            return string.Join(" ", Regex.Matches(info, "preseparated=\"(\\d)\" devicecolorant=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value));
        }
    }
}
