using System;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper.Tests
{
    // Inputs made by the tests, and what the tests read back from the results.
    static class TestPdf
    {
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "beldevo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // the path as the job XML gives it: Windows separators
        public static string Win(string path)
        {
            return path.Replace('/', '\\');
        }

        // one page a size such as "300x400" ("300x400r": the same, rotated 90), with the text "Page N"
        public static string Make(string path, params string[] pages)
        {
            Document document = new Document();
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
            for (int i = 0; i < pages.Length; i++)
            {
                string[] size = pages[i].TrimEnd('r').Split('x');
                Rectangle rect = new Rectangle(float.Parse(size[0]), float.Parse(size[1]));
                document.SetPageSize(pages[i].EndsWith("r") ? rect.Rotate() : rect);
                if (i == 0) document.Open(); else document.NewPage();
                WriteText(writer, "Page " + (i + 1));
            }
            document.Close();
            return path;
        }

        // groups of pre-separated pages (one page a colorant, text "G<group> <colorant>"), then a plain page
        public static string MakePreSeparated(string path, params string[][] groups)
        {
            Document document = new Document(new Rectangle(300, 400));
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
            document.Open();
            PdfDocument pdfDocument = writer.PdfDocument;
            for (int g = 0; g < groups.Length; g++)
            {
                pdfDocument.BeginPreSeparatedPage();
                foreach (string colorant in groups[g])
                {
                    if (g > 0 || colorant != groups[0][0]) document.NewPage();
                    pdfDocument.SetSeparationInfo(new PdfString(colorant));
                    WriteText(writer, "G" + (g + 1) + " " + colorant);
                }
                pdfDocument.EndPreSeparatedPage();
            }
            document.NewPage();
            WriteText(writer, "Plain");
            document.Close();
            return path;
        }

        private static void WriteText(PdfWriter writer, string text)
        {
            PdfContentByte cb = writer.DirectContent;
            cb.BeginText();
            cb.SetFontAndSize(BaseFont.CreateFont(), 24);
            cb.SetTextMatrix(20, 20);
            cb.ShowText(text);
            cb.EndText();
        }

        public static int PageCount(string path)
        {
            PdfReader reader = new PdfReader(path);
            int n = reader.NumberOfPages;
            reader.Close();
            return n;
        }

        // width x height of each page as shown (rotation applied)
        public static string[] Sizes(string path)
        {
            PdfReader reader = new PdfReader(path);
            string[] sizes = Enumerable.Range(1, reader.NumberOfPages)
                .Select(i => reader.GetPageSizeWithRotation(i))
                .Select(r => Math.Round(r.Width) + "x" + Math.Round(r.Height)).ToArray();
            reader.Close();
            return sizes;
        }

        // the text that each page shows (inside its crop box)
        public static string[] Texts(string path)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                return document.GetPages().Select(p => string.Join(" ", p.GetWords()
                    .Where(w => w.BoundingBox.Centroid.X > p.CropBox.Bounds.Left && w.BoundingBox.Centroid.X < p.CropBox.Bounds.Right
                        && w.BoundingBox.Centroid.Y > p.CropBox.Bounds.Bottom && w.BoundingBox.Centroid.Y < p.CropBox.Bounds.Top)
                    .Select(w => w.Text))).ToArray();
            }
        }
    }
}
