// Stand-in for the maker's DocGen additions (Beldevo.DocGen): overprint, spot colour fills by reference, TIFF images
// and 1-bit images painted in a separation colour, and the two flags PDFMerge sets on its forms.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace iTextSharp.text.pdf
{
    public static class ContentByteExtensions
    {
        extension(PdfContentByte cb)
        {
            public void SetOverPrint(bool stroke, bool fill)
            {
                PdfGState gstate = new PdfGState();
                gstate.OverPrintStroking = stroke;
                gstate.OverPrintNonStroking = fill;
                cb.SetGState(gstate);
            }

            // sets the fill to the spot colour; returns the reference of its /Separation colour space
            public PdfIndirectReference SetColorFillWithRef(PdfSpotColor spot, float tint)
            {
                cb.SetColorFill(spot, tint);
                object details = typeof(PdfWriter).GetMethod("AddSimple", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(PdfSpotColor) }, null)
                    .Invoke(cb.PdfWriter, new object[] { spot });
                return (PdfIndirectReference)details.GetType().GetProperty("IndirectReference", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(details);
            }
        }

        private static readonly ConditionalWeakTable<PdfTemplate, StrongBox<bool>> s_reusableForms = new ConditionalWeakTable<PdfTemplate, StrongBox<bool>>();

        // The package writes each form once and reuses it wherever it is placed; the flag is kept, with no effect.
        extension(PdfTemplate template)
        {
            public bool ReusableForm
            {
                get { return s_reusableForms.GetValue(template, t => new StrongBox<bool>(true)).Value; }
                set { s_reusableForms.GetValue(template, t => new StrongBox<bool>(true)).Value = value; }
            }
        }

        private static readonly ConditionalWeakTable<PdfImportedPage, StrongBox<int>> s_imposePageNums = new ConditionalWeakTable<PdfImportedPage, StrongBox<int>>();

        // What the maker's copy did with the number is not known; the value is kept, with no effect.
        extension(PdfImportedPage page)
        {
            public int ImposePageNum
            {
                get { return s_imposePageNums.GetValue(page, p => new StrongBox<int>()).Value; }
                set { s_imposePageNums.GetValue(page, p => new StrongBox<int>()).Value = value; }
            }
        }
    }
}

namespace iTextSharp.text
{
    public static class ImageExtensions
    {
        extension(Image)
        {
            // the first page of a TIFF, through the package's own TIFF reader
            public static Image GetInstance4Tiff(string filename)
            {
                return iTextSharp.text.pdf.codec.TiffImage.GetTiffImage(new iTextSharp.text.pdf.RandomAccessFileOrArray(filename), 1);
            }
        }

        extension(Image image)
        {
            // The package writes an image's colour space itself, from its samples. The 1-bit image is painted as a
            // stencil mask instead (as PDFWaterMark paints its masks), in the current fill: the separation that
            // SetColorFillWithRef set and referenced.
            public iTextSharp.text.pdf.PdfIndirectReference InDirectRefSeparation
            {
                set
                {
                    image.MakeMask();
                    image.Inverted = false;
                }
            }
        }
    }
}
