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
            // A fresh GUID per call keeps each call in its own directory.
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
                // A page size applies to the next page, so it is set before Open or NewPage starts
                // that page.
                document.SetPageSize(pages[i].EndsWith("r") ? rect.Rotate() : rect);
                if (i == 0) document.Open(); else document.NewPage();
                WriteText(writer, "Page " + (i + 1));
            }
            document.Close();
            return path;
        }

        // two pages whose MediaBox is [50 60 545 782], the second also rotated 90; "trim page N" 30 pt from the left and
        // 31 pt from the top of each page as shown (the 24 pt word's top stands 17 pt above its baseline)
        public static string MakeOffset(string path)
        {
            Rectangle box = new Rectangle(50, 60, 545, 782);
            Document document = new Document(box);
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
            document.Open();
            WriteText(writer, "trim page 1", 50 + 30, 782 - 31 - 17);
            document.SetPageSize(box.Rotate());
            document.NewPage();
            WriteText(writer, "trim page 2", 60 + 30, 495 - 31 - 17);
            document.Close();
            return path;
        }

        // where the word "trim" of a page begins, from the top left of the page as shown: "x,y"
        public static string TrimAt(string path, int page)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                UglyToad.PdfPig.Content.Page p = document.GetPage(page);
                UglyToad.PdfPig.Content.Word trim = p.GetWords().FirstOrDefault(w => w.Text == "trim");
                // PdfPig measures from the bottom left, so subtracting from the page height gives
                // the distance from the top.
                return trim == null ? "none" : Math.Round(trim.BoundingBox.Left) + "," + Math.Round(p.Height - trim.BoundingBox.Top);
            }
        }

        // groups of pre-separated pages (one page a colorant, text "G<group> <colorant>"), then a plain page
        public static string MakePreSeparated(string path, params string[][] groups)
        {
            return MakePreSeparated(path, true, groups);
        }

        public static string MakePreSeparated(string path, bool plainPage, params string[][] groups)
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
                    // The first colorant of the first group uses the page that Open made, and
                    // every other colorant starts a new page.
                    if (g > 0 || colorant != groups[0][0]) document.NewPage();
                    pdfDocument.SetSeparationInfo(new PdfString(colorant));
                    WriteText(writer, "G" + (g + 1) + " " + colorant);
                }
                pdfDocument.EndPreSeparatedPage();
            }
            if (plainPage)
            {
                document.NewPage();
                WriteText(writer, "Plain");
            }
            document.Close();
            return path;
        }

        // a 200x100 image at 100 dpi, white with a red block, in the format its extension names (PNG, GIF, BMP, JPEG)
        public static string MakeImage(string path)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(200, 100, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                // At 100 dpi the 200x100 image is 2 by 1 inches.
                bitmap.SetResolution(100, 100);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.White);
                    g.FillRectangle(System.Drawing.Brushes.Red, 10, 10, 80, 40);
                }
                string ext = Path.GetExtension(path).ToLower();
                // Any other extension, .jpg included, is saved as JPEG.
                bitmap.Save(path, ext == ".png" ? System.Drawing.Imaging.ImageFormat.Png : ext == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif
                    : ext == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp : System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            return path;
        }

        // an uncompressed TIFF of width x height at dpi, black in its top-left quarter: 1-bit (WhiteIsZero), or 8-bit grey
        // (System.Drawing's TIFF writer clashes with ImageMagick's in one process); its Orientation tag, when not 1
        public static string MakeTiff(string path, int bits = 1, int width = 200, int height = 100, int dpi = 100, int orientation = 1)
        {
            // Rows are padded to whole bytes, so 200 pixels take 25 bytes at 1 bit and 200 bytes
            // at 8 bits.
            int stride = (width * bits + 7) / 8;
            // Entries are in ascending tag order, as TIFF requires. Type 3 is SHORT, 4 is LONG and
            // 5 is RATIONAL. The header (8) + entry count (2) + 13 entries of 12 + next-IFD offset
            // (4) make 170, which is where the X resolution sits. Y follows at 178 and the pixels
            // at 186.
            int[,] tags = { { 256, 3, width }, { 257, 3, height }, { 258, 3, bits }, { 259, 3, 1 }, { 262, 3, bits == 1 ? 0 : 1 }, { 273, 4, 8 + 2 + 12 * 13 + 4 + 16 },
                { 274, 3, orientation }, { 277, 3, 1 }, { 278, 3, height }, { 279, 4, stride * height }, { 282, 5, 8 + 2 + 12 * 13 + 4 }, { 283, 5, 8 + 2 + 12 * 13 + 4 + 8 }, { 296, 3, 2 } };
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                // The first IFD starts right after the 8-byte header.
                w.Write(8);
                w.Write((short)13);
                for (int i = 0; i < 13; i++)
                {
                    // Each value goes out as 4 little-endian bytes, so a SHORT lands in the first
                    // two bytes of its field, as the "II" byte order expects.
                    w.Write((short)tags[i, 0]); w.Write((short)tags[i, 1]); w.Write(1); w.Write(tags[i, 2]);
                }
                // A zero next-IFD offset leaves a single image.
                w.Write(0);
                // These are the two dpi/1 rationals that the resolution entries point at.
                w.Write(dpi); w.Write(1); w.Write(dpi); w.Write(1);
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < stride; x++)
                        w.Write((byte)((y < height / 2 && x < stride / 2) == (bits == 1) ? 0xFF : 0x00));
            }
            return path;
        }

        // a copy that opens with no password but whose owner password (not given) is needed to import its pages
        public static string MakeRestricted(string source, string path)
        {
            PdfStamper stamper = new PdfStamper(new PdfReader(source), new FileStream(path, FileMode.Create));
            // With no user password the file opens freely, and permissions 0 grant nothing.
            stamper.SetEncryption(null, System.Text.Encoding.ASCII.GetBytes("owner"), 0, PdfWriter.STANDARD_ENCRYPTION_128);
            stamper.Close();
            return path;
        }

        // each word of a page with where it begins, from the bottom left: "word@x,y"
        public static string Placed(string path, int page = 1)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                return string.Join(" ", document.GetPage(page).GetWords().Select(w => w.Text + "@" + Math.Round(w.BoundingBox.Left) + "," + Math.Round(w.BoundingBox.Bottom)));
            }
        }

        private static void WriteText(PdfWriter writer, string text, float x = 20, float y = 20)
        {
            PdfContentByte cb = writer.DirectContent;
            cb.BeginText();
            cb.SetFontAndSize(BaseFont.CreateFont(), 24);
            cb.SetTextMatrix(x, y);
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

        // the base font names of all fonts in the file
        public static string Fonts(string path)
        {
            PdfReader reader = new PdfReader(path);
            // Object 0 heads the free list, so numbering starts at 1.
            string fonts = string.Join(" ", Enumerable.Range(1, reader.XrefSize - 1).Select(i => reader.GetPdfObject(i) as PdfDictionary)
                .Where(d => d != null && PdfName.Font.Equals(d.Get(PdfName.TYPE))).Select(d => d.GetAsName(PdfName.Basefont).ToString()));
            reader.Close();
            return fonts;
        }

        // the text that each page shows (inside its crop box)
        public static string[] Texts(string path)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                // A word counts by its centre, so a word straddling the crop edge is kept or
                // dropped whole.
                return document.GetPages().Select(p => string.Join(" ", p.GetWords()
                    .Where(w => w.BoundingBox.Centroid.X > p.CropBox.Bounds.Left && w.BoundingBox.Centroid.X < p.CropBox.Bounds.Right
                        && w.BoundingBox.Centroid.Y > p.CropBox.Bounds.Bottom && w.BoundingBox.Centroid.Y < p.CropBox.Bounds.Top)
                    .Select(w => w.Text))).ToArray();
            }
        }
    }
}
