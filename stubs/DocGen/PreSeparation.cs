// Stand-in for the maker's DocGen additions (Beldevo.DocGen): pre-separated pages. Each page written between
// PdfDocument.BeginPreSeparatedPage and EndPreSeparatedPage gets /SeparationInfo << /Pages [the pages of that group]
// /DeviceColorant (the name set for it) >>; PdfReader reads that dictionary back, and a page's /UserUnit.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace iTextSharp.text.pdf
{
    public static class PreSeparationExtensions
    {
        private class SeparationGroup
        {
            public PdfWriter Writer;
            public PdfArray Pages;
            public PdfIndirectReference PagesRef;
        }

        private static readonly ConditionalWeakTable<PdfDocument, SeparationGroup> s_groups = new ConditionalWeakTable<PdfDocument, SeparationGroup>();

        extension(PdfWriter writer)
        {
            public PdfDocument PdfDocument
            {
                get
                {
                    PdfDocument document = (PdfDocument)typeof(PdfWriter).GetField("Pdf", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(writer);
                    s_groups.GetValue(document, d => new SeparationGroup()).Writer = writer;
                    return document;
                }
            }
        }

        extension(PdfDocument document)
        {
            public void BeginPreSeparatedPage()
            {
                document.EndPreSeparatedPage();
                SeparationGroup group = s_groups.GetValue(document, d => new SeparationGroup());
                group.Pages = new PdfArray();
                group.PagesRef = group.Writer.PdfIndirectReference;
            }

            // the current page belongs to the open group, with this colorant
            public void SetSeparationInfo(PdfString colorant)
            {
                SeparationGroup group;
                if (!s_groups.TryGetValue(document, out group) || group.Pages == null)
                {
                    return;
                }
                PdfWriter writer = group.Writer;
                group.Pages.Add(writer.GetPageReference(writer.CurrentPageNumber));
                PdfDictionary info = new PdfDictionary();
                info.Put(PdfName.Pages, group.PagesRef);
                info.Put(new PdfName("DeviceColorant"), colorant);
                writer.PageDictionary.Put(new PdfName("SeparationInfo"), info);
            }

            public void EndPreSeparatedPage()
            {
                SeparationGroup group;
                if (!s_groups.TryGetValue(document, out group) || group.Pages == null)
                {
                    return;
                }
                group.Writer.AddToBody(group.Pages, group.PagesRef);
                group.Pages = null;
            }
        }

        extension(PdfReader reader)
        {
            public bool GetPagePreSeparation(int page)
            {
                return reader.GetPageN(page).GetAsDict(new PdfName("SeparationInfo")) != null;
            }

            // the page's /DeviceColorant, or "" where it has none
            public string GetPagePreSeparationName(int page)
            {
                PdfDictionary info = reader.GetPageN(page).GetAsDict(new PdfName("SeparationInfo"));
                PdfObject colorant = info == null ? null : PdfReader.GetPdfObject(info.Get(new PdfName("DeviceColorant")));
                if (colorant is PdfName)
                {
                    return PdfName.DecodeName(colorant.ToString());
                }
                return colorant == null ? "" : ((PdfString)colorant).ToUnicodeString();
            }

            // the references of all pages of the page's group
            public PdfArray GetPagePreSeparationPageArray(int page)
            {
                PdfDictionary info = reader.GetPageN(page).GetAsDict(new PdfName("SeparationInfo"));
                return info == null ? null : info.GetAsArray(PdfName.Pages);
            }

            public int GetPageUserUnit(int page)
            {
                PdfNumber userUnit = reader.GetPageN(page).GetAsNumber(PdfName.Userunit);
                return userUnit == null ? 1 : (int)userUnit.FloatValue;
            }
        }
    }
}
