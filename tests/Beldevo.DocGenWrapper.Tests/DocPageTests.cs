/*
 * End-to-end xUnit tests of the doc page generator. Each case builds DocPage XML from small string
 * helpers, or composes pages through DocPageHelper or FlowAreaContainer, and writes a PDF into a
 * fresh per-test directory. The result is checked through extracted text, page sizes, placement,
 * font names and drawn paths. Several cases push the same content through Save and Load, the XML
 * writer calls or a second PDF_DocPage run and require identical output, so the XML form must
 * round-trip without loss.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Beldevo.DocGenWrapper.Tests.TestPdf;

namespace Beldevo.DocGenWrapper.Tests
{
    // Doc pages: PDF_DocPage on a DocPage file, and DocPageHelper's composition calls.
    public class DocPageTests : System.IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own directory, and
        /// Dispose deletes it recursively afterwards.
        /// </summary>
        private readonly string dir = NewDir();

        /// <summary>
        /// Paths embedded in job XML strings go through Win; paths handed straight to .NET or
        /// PdfPig calls use Path.Combine alone.
        /// </summary>
        private string P(string name) { return Win(Path.Combine(dir, name)); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Every page built by Page uses this one 300 by 200 flow area at 50,50, so a 400 by 300
        /// page leaves a 50-point band on each side.
        /// </summary>
        private const string Area = "<FlowArea Width=\"300\" Height=\"200\" PosX=\"50\" PosY=\"50\">";

        /// <summary>
        /// The content is placed inside the flow area, and both the FlowArea and Page tags are
        /// closed here, so callers pass only inner elements.
        /// </summary>
        private static string Page(string content)
        {
            return "<Page Width=\"400\" Height=\"300\">" + Area + content + "</FlowArea></Page>";
        }

        /// <summary>
        /// The optional font XML goes before the Chunk inside the Paragraph. Leaving it empty lets
        /// the DocPage-level default font apply.
        /// </summary>
        private static string Para(string text, string font = "")
        {
            return "<Paragraph>" + font + "<Chunk><S>" + text + "</S></Chunk></Paragraph>";
        }

        /// <summary>
        /// Builds five one-item lists of Type 0 to 4. Type 3 also gets NumberType="0" and Type 4
        /// gets CharNumber="52", for example &lt;List Type="3"
        /// NumberType="0"&gt;&lt;ListItem&gt;&lt;Chunk&gt;&lt;S&gt;Type3&lt;/S&gt;&lt;/Chunk&gt;&lt;/ListItem&gt;&lt;/List&gt;.
        /// Types 1 and 2 carry no extra attribute and have no named ListType member.
        /// </summary>
        private static string Lists()
        {
            return string.Concat(Enumerable.Range(0, 5).Select(t => $"<List Type=\"{t}\"" + (t == 3 ? " NumberType=\"0\"" : t == 4 ? " CharNumber=\"52\"" : "")
                + $"><ListItem><Chunk><S>Type{t}</S></Chunk></ListItem></List>"));
        }

        // the DocPage file, then PDF_DocPage on it; its return code
        private int DocPage(params string[] pages)
        {
            // Each call overwrites page.xml and page.pdf in the test directory. Later reads of
            // page.xml in the same test therefore see the last call's pages.
            File.WriteAllText(Path.Combine(dir, "page.xml"), "<DocPage><Font Name=\"DejaVu Sans\" Size=\"12\"/>" + string.Concat(pages) + "</DocPage>");
            return PDFToolBox.PDF_DocPage($"<DocPage><FileName docpagexml=\"{P("page.xml")}\" docpagepdf=\"{P("page.pdf")}\"/></DocPage>");
        }

        [Fact]
        public void DocPage_WritesTheTextTableAndListsInTheFontsNamed()
        {
            Assert.Equal(0, DocPage(Page(Para("Hello") + "<Table WidthPercentage=\"80\" WidthArray=\"1 1\"><Cell Phrase=\"1\"><Phrase><Chunk><S>CellA</S></Chunk></Phrase></Cell>"
                + "<Cell Phrase=\"1\"><Phrase><Font Name=\"DejaVu Serif\" Size=\"10\"/><Chunk><S>CellB</S></Chunk></Phrase></Cell></Table>" + Lists())));
            string pdf = Path.Combine(dir, "page.pdf");
            // The page's words are sorted by ordinal comparison so the check does not depend on
            // extraction order. Under UTF-16 order, digits and Latin come first, then Greek Α,
            // then ① and ✔. The tokens 1, I, Α, ① and ✔ appear in no chunk text, so the rendered
            // lists must produce them.
            Assert.Equal("1 CellA CellB Hello I Type0 Type1 Type2 Type3 Type4 Α ① ✔", string.Join(" ", Texts(pdf).Single().Split(' ').OrderBy(w => w, System.StringComparer.Ordinal)));
            // Both the DocPage default font and the second cell's own Font element must reach the
            // output.
            string fonts = Fonts(pdf);
            Assert.Contains("DejaVuSans", fonts);
            Assert.Contains("DejaVuSerif", fonts);
        }

        [Fact]
        public void DocPageHelper_ComposesInCode_AndWithItsXmlWriter()
        {
            // The composition calls must pair up in order: a page, then a flow area inside it,
            // then content, then EndFlowArea and EndPage before OutputFile.
            DocPageHelper helper = new DocPageHelper();
            helper.SetDefaultFont("DejaVu Sans", 12);
            Assert.Equal(0, helper.BeginPage(400, 300));
            helper.BeginFlowArea(300, 200, 50, 50);
            FontObj font = new FontObj("DejaVu Serif", 14);
            ParagraphObj paragraph = new ParagraphObj();
            paragraph.FontObject = font;
            paragraph.FlowObjList.Add(new ChunkObj("Hello", font));
            Assert.Equal(0, helper.AddParagraph(paragraph));
            Assert.Equal(0, helper.AddPhrase(new PhraseObj("DejaVu Sans", 12, "Phrase")));
            Assert.Equal(0, helper.AddTableFromXml("<Table WidthArray=\"1\"><DefaultCellProperty/><Cell Phrase=\"1\"><Phrase><Chunk><S>Cell</S></Chunk></Phrase></Cell></Table>"));
            // An XML declaration before the List element must be accepted.
            Assert.Equal(0, helper.AddListFromXml("<?xml version=\"1.0\"?><List Type=\"1\"><ListItem><Chunk><S>Item</S></Chunk></ListItem></List>"));
            helper.EndFlowArea();
            helper.EndPage();
            Assert.Equal(0, helper.OutputFile(Path.Combine(dir, "code.pdf"), false));
            Assert.Equal(new[] { "Hello Phrase Cell I Item" }, Texts(Path.Combine(dir, "code.pdf")));

            // what Save writes, Load reads back to the same PDF
            Assert.Equal(0, helper.Save(Path.Combine(dir, "code.xml")));
            DocPageHelper loaded = new DocPageHelper();
            Assert.Equal(0, loaded.Load(Path.Combine(dir, "code.xml")));
            Assert.Equal(0, loaded.OutputFile(Path.Combine(dir, "loaded.pdf"), false));
            Assert.Equal(Texts(Path.Combine(dir, "code.pdf")), Texts(Path.Combine(dir, "loaded.pdf")));

            // The XML writer path must call InitXml first and FinishXml before SaveXml. Feeding
            // its file to PDF_DocPage proves that it writes the same DocPage format that
            // PDF_DocPage reads.
            DocPageHelper writer = new DocPageHelper();
            Assert.Equal(0, writer.InitXml("DejaVu Sans", 12));
            writer.BeginPageXml(400, 300);
            writer.BeginFlowAreaXml(300, 200, 50, 50);
            writer.AddParagraphXml(Para("Written"));
            writer.AddChunkXml("<Chunk><S>Chunk</S></Chunk>");
            writer.EndFlowAreaXml();
            writer.EndPageXml();
            Assert.Equal(0, writer.FinishXml());
            Assert.Equal(0, writer.SaveXml(Path.Combine(dir, "writer.xml")));
            Assert.Equal(0, PDFToolBox.PDF_DocPage($"<DocPage><FileName docpagexml=\"{P("writer.xml")}\" docpagepdf=\"{P("writer.pdf")}\"/></DocPage>"));
            Assert.Equal(new[] { "Written Chunk" }, Texts(Path.Combine(dir, "writer.pdf")));
        }

        [Fact]
        public void Pages_EachPageStartsAPage_AndOverflowContinuesOnTheNext()
        {
            // Three hundred words at 12 points cannot fit one 300 by 200 area, so the paragraph
            // must overflow onto further pages.
            string text = string.Join(" ", Enumerable.Range(1, 300).Select(i => "Word" + i));
            Assert.Equal(0, DocPage(Page(Para("One")), Page(Para(text))));
            string[] pages = Texts(Path.Combine(dir, "page.pdf"));
            Assert.Equal("One", pages[0]);
            // More than two pages means page 1 holds only "One" even though it has room left,
            // because each Page element starts a new PDF page, and the long text needs more than
            // one page after it.
            Assert.True(pages.Length > 2);
            Assert.StartsWith("Word1 ", pages[1]);
            Assert.EndsWith("Word300", pages.Last());
        }

        [Fact]
        public void Pages_EachTakeTheirOwnSize()
        {
            // A portrait page followed by a landscape one, each with its own flow area size.
            Assert.Equal(0, DocPage("<Page Width=\"595\" Height=\"842\"><FlowArea Width=\"500\" Height=\"700\" PosX=\"50\" PosY=\"50\">" + Para("Tall") + "</FlowArea></Page>",
                "<Page Width=\"842\" Height=\"595\"><FlowArea Width=\"700\" Height=\"400\" PosX=\"50\" PosY=\"50\"><Table WidthPercentage=\"100\" WidthArray=\"1 1\">"
                + "<Cell Phrase=\"1\"><Phrase><Chunk><S>Left</S></Chunk></Phrase></Cell><Cell Phrase=\"1\"><Phrase><Chunk><S>Right</S></Chunk></Phrase></Cell></Table></FlowArea></Page>"));
            Assert.Equal(new[] { "595x842", "842x595" }, Sizes(Path.Combine(dir, "page.pdf")));
            Assert.Equal(new[] { "Tall", "Left Right" }, Texts(Path.Combine(dir, "page.pdf")));
        }

        /// <summary>
        /// A 2-point border with a black stroke and a grey fill. The grey's red value of 200 is
        /// what the path check below looks for.
        /// </summary>
        private const string OwnBorder = "<Border Width=\"2\" Type=\"15\" StrokeColor=\"1\" FillColor=\"1\"><StrokeColor Type=\"0\" RGB=\"0 0 0\"/><FillColor Type=\"0\" RGB=\"200 200 200\"/></Border>";

        // a cell of its own border of both colours, and cells of the default border, under a default cell property without a border,
        // with one, or with none at all: saved, loaded and output, the table still on the left and the own border's fill still grey
        [Theory]
        [InlineData("<DefaultCellProperty/>", OwnBorder)]
        [InlineData("<DefaultCellProperty/>", "")]
        [InlineData("<DefaultCellProperty UseBorder=\"1\"><Border Width=\"0.5\" Type=\"15\" StrokeColor=\"1\"><StrokeColor Type=\"0\" RGB=\"0 0 0\"/></Border></DefaultCellProperty>", OwnBorder)]
        [InlineData("", OwnBorder)]
        public void Tables_SavedAndLoaded_AreOutput(string defaultCell, string border)
        {
            // The four rows vary the default cell property (empty, absent, or with a 0.5-point
            // black border) and whether the first cell has its own border.
            DocPageHelper helper = new DocPageHelper();
            helper.SetDefaultFont("DejaVu Sans", 12);
            helper.BeginPage(400, 300);
            helper.BeginFlowArea(300, 200, 50, 50);
            Assert.Equal(0, helper.AddTableFromXml($"<Table WidthArray=\"1 1\" WidthPercentage=\"60\" HAlignment=\"0\">{defaultCell}<Cell Phrase=\"1\" UseBorder=\"1\">{border}<Phrase><Chunk><S>CellA</S></Chunk></Phrase></Cell>"
                + "<Cell Phrase=\"1\" UseBorder=\"1\"><Phrase><Chunk><S>CellB</S></Chunk></Phrase></Cell></Table>"));
            helper.EndFlowArea();
            helper.EndPage();
            Assert.Equal(0, helper.Save(Path.Combine(dir, "table.xml")));
            DocPageHelper loaded = new DocPageHelper();
            Assert.Equal(0, loaded.Load(Path.Combine(dir, "table.xml")));
            Assert.Equal(0, loaded.OutputFile(Path.Combine(dir, "table.pdf"), false));
            Assert.Equal(new[] { "CellA CellB" }, Texts(Path.Combine(dir, "table.pdf")));
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(dir, "table.pdf")))
            {
                UglyToad.PdfPig.Content.Page page = document.GetPage(1);
                // HAlignment="0" must keep the table at the area's left edge after Save and Load.
                // A centred 60% table (180 of 300 points) would start at 50 + 60 = 110, far
                // outside the 50 to 60 range.
                Assert.InRange(page.GetWords().First().BoundingBox.Left, 50, 60);
                // PdfPig gives colour components from 0 to 1, so red is scaled and rounded to
                // compare with 200. A grey fill must exist exactly when the cell has its own
                // border, so neither default cell property may add one.
                Assert.Equal(border != "", page.ExperimentalAccess.Paths.Any(path => path.IsFilled && System.Math.Round(path.FillColor.ToRGBValues().r * 255) == 200));
            }
        }

        [Fact]
        public void Lists_WrittenByToXml_ReadBackAsTheSameType()
        {
            // a list whose symbol indent is 0 keeps it through Save and Load
            Assert.Equal(0, DocPage(Page(Lists() + "<List SymbolIndent=\"0\"><ListItem><Chunk><S>NoType</S></Chunk></ListItem></List>")));
            // The file written by DocPage is loaded and saved, and the saved file is loaded again.
            // The return codes of the first Load and Save are not checked; the reloaded one's are.
            DocPageHelper helper = new DocPageHelper();
            helper.Load(Path.Combine(dir, "page.xml"));
            helper.Save(Path.Combine(dir, "saved.xml"));
            helper = new DocPageHelper();
            Assert.Equal(0, helper.Load(Path.Combine(dir, "saved.xml")));
            Assert.Equal(0, helper.OutputFile(Path.Combine(dir, "saved.pdf"), false));
            // Placement must match the original PDF, which covers the list types and the zero
            // symbol indent.
            Assert.Equal(Placed(Path.Combine(dir, "page.pdf")), Placed(Path.Combine(dir, "saved.pdf")));
            // The saved file must also give the same placement when run through PDF_DocPage, not
            // only through DocPageHelper.
            Assert.Equal(0, PDFToolBox.PDF_DocPage($"<DocPage><FileName docpagexml=\"{P("saved.xml")}\" docpagepdf=\"{P("saved2.pdf")}\"/></DocPage>"));
            Assert.Equal(Placed(Path.Combine(dir, "page.pdf")), Placed(Path.Combine(dir, "saved2.pdf")));
        }

        // a flow area takes its content's XML with a declaration before it, and a list of no Type
        [Fact]
        public void FlowAreaContainer_TakesDeclaredXml_AndListsOfNoType()
        {
            // The document must be opened before the container is created and filled. Closing it
            // at the end writes the file that Texts reads.
            iTextSharp.text.Document document = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(400, 300));
            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, new FileStream(Path.Combine(dir, "area.pdf"), FileMode.Create));
            document.Open();
            // FlowAreaContainer is driven directly here, without DocPageHelper.
            FlowAreaContainer container = new FlowAreaContainer(writer);
            container.CreateNewFlowArea(300, 200);
            string font = "<Font Name=\"DejaVu Sans\" Size=\"12\"/>";
            Assert.Equal(0, container.AddChunk($"<?xml version=\"1.0\"?><Chunk>{font}<S>Declared </S></Chunk>"));
            // The list has no Type attribute and carries its font on both the ListItem and the
            // Chunk.
            Assert.Equal(0, container.AddList($"<List><ListItem>{font}<Chunk>{font}<S>NoType</S></Chunk></ListItem></List>"));
            // Contents are flushed before OutputFlowArea places the first template, so the
            // template holds both the chunk and the list.
            container.FlushContents(false);
            container.OutputFlowArea(container.PDFTemplateList[0], 300, 200, 0, 200, 150);
            document.Close();
            string text = Texts(Path.Combine(dir, "area.pdf")).Single();
            Assert.StartsWith("Declared", text);
            Assert.EndsWith("NoType", text);
        }

        // point decimals read and written under a comma-decimal culture
        [Fact]
        public void CommaDecimalCulture_ReadsAndWritesPointDecimals()
        {
            // Every numeric attribute has a fractional part. A parse under the current culture
            // would misread them under de-DE: "400.5" would read as 4005, because "." is the group
            // separator there.
            string page = "<Page Width=\"400.5\" Height=\"300.5\" Margin=\"1.5 1.5 1.5 1.5\"><FlowArea Width=\"300.5\" Height=\"200.5\" PosX=\"50.5\" PosY=\"50.5\">"
                + Para("Point", "<Font Name=\"DejaVu Sans\" Size=\"10.5\"/>") + "<Phrase Leading=\"1.5\"><Chunk HScale=\"1.5\"><S>Wide</S></Chunk></Phrase>"
                + "<Table WidthPercentage=\"60.5\" WidthArray=\"1.5 1\" SpacingBefore=\"4.5\"><DefaultCellProperty Padding=\"3.5 3.5 3.5 3.5\"/><Cell Phrase=\"1\" MinimumHeight=\"30.5\"><Phrase><Chunk><S>Cell</S></Chunk></Phrase></Cell><Cell Phrase=\"1\"><Phrase><Chunk><S>Next</S></Chunk></Phrase></Cell></Table>"
                + "<List SymbolIndent=\"20.5\" IndentationLeft=\"5.5\"><ListItem><Chunk><S>Item</S></Chunk></ListItem></List></FlowArea></Page>";
            Assert.Equal(0, DocPage(page));
            string expected = Placed(Path.Combine(dir, "page.pdf"));
            // The culture is switched only for this thread and restored in finally, so later tests
            // running on the same thread keep theirs.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(0, PDFToolBox.PDF_DocPage($"<DocPage><FileName docpagexml=\"{P("page.xml")}\" docpagepdf=\"{P("de.pdf")}\"/></DocPage>"));
                Assert.Equal(expected, Placed(Path.Combine(dir, "de.pdf")));
                DocPageHelper helper = new DocPageHelper();
                Assert.Equal(0, helper.Load(Path.Combine(dir, "page.xml")));
                // Save runs under de-DE. Loading the saved file after the culture is restored then
                // shows that the file was written with point decimals.
                Assert.Equal(0, helper.Save(Path.Combine(dir, "saved.xml")));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            DocPageHelper loaded = new DocPageHelper();
            Assert.Equal(0, loaded.Load(Path.Combine(dir, "saved.xml")));
            Assert.Equal(0, loaded.OutputFile(Path.Combine(dir, "saved.pdf"), false));
            // All three outputs (de-DE rendering, de-DE save, and the reload after restore) must
            // match the placement rendered under the original culture.
            Assert.Equal(expected, Placed(Path.Combine(dir, "saved.pdf")));
        }

        // an underlined chunk made in code is underlined below its baseline, as one read from XML
        [Fact]
        public void Underline_StandsBelowTheBaseline()
        {
            DocPageHelper helper = new DocPageHelper();
            helper.SetDefaultFont("DejaVu Sans", 12);
            helper.BeginPage(400, 300);
            helper.BeginFlowArea(300, 200, 50, 50);
            // A 20-point font makes the underline's offset from the baseline large enough to
            // detect.
            ChunkObj chunk = new ChunkObj("Under", new FontObj("DejaVu Sans", 20));
            chunk.UnderLine = true;
            chunk.UnderLineColor = new ColorObj(0, 0, 0);
            Assert.Equal(0, helper.AddChunk(chunk));
            helper.EndFlowArea();
            helper.EndPage();
            Assert.Equal(0, helper.OutputFile(Path.Combine(dir, "under.pdf"), false));
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(dir, "under.pdf")))
            {
                UglyToad.PdfPig.Content.Page page = document.GetPage(1);
                double baseline = page.Letters.First().StartBaseLine.Y;
                // PdfPig's y axis points up, so a path whose top is below the first letter's
                // baseline lies entirely under the text.
                Assert.Contains(page.ExperimentalAccess.Paths, path => path.GetBoundingRectangle().Value.Top < baseline);
            }
        }

        [Fact]
        public void CheckedMistakes_ReturnMinusOne()
        {
            // An unknown font name must fail the whole run with -1 rather than fall back to
            // another font.
            Assert.Equal(-1, DocPage(Page(Para("Text", "<Font Name=\"No Such Font\" Size=\"12\"/>"))));
            // A FileName with no docpagexml attribute is also a checked mistake and returns -1.
            Assert.Equal(-1, PDFToolBox.PDF_DocPage($"<DocPage><FileName docpagepdf=\"{P("x.pdf")}\"/></DocPage>"));
        }
    }
}
