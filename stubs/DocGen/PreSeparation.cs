// Stand-in for the maker's DocGen additions (Beldevo.DocGen): pre-separated pages. Each page written between
// PdfDocument.BeginPreSeparatedPage and EndPreSeparatedPage gets /SeparationInfo << /Pages [the pages of that group]
// /DeviceColorant (the name set for it) >>; PdfReader reads that dictionary back, and a page's /UserUnit.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace iTextSharp.text.pdf
{
    public static class PreSeparationExtensions
    {
        // the open group of a document, and the /SeparationInfo of each page set so far, by page number
        private class SeparationState : PdfPageEventHelper
        {
            public PdfWriter Writer;
            public PdfArray Pages;
            public PdfIndirectReference PagesRef;
            public readonly System.Collections.Generic.Dictionary<int, PdfDictionary> PageInfos = new System.Collections.Generic.Dictionary<int, PdfDictionary>();

            // the page dictionary is built after this: it gets the page's own /SeparationInfo, or none
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                PdfDictionary info;
                if (PageInfos.TryGetValue(writer.CurrentPageNumber, out info))
                {
                    writer.PageDictionary.Put(SeparationInfo, info);
                }
                else
                {
                    writer.PageDictionary.Remove(SeparationInfo);
                }
            }
        }

        private static readonly PdfName SeparationInfo = new PdfName("SeparationInfo");
        private static readonly PdfName DeviceColorant = new PdfName("DeviceColorant");
        private static readonly ConditionalWeakTable<PdfDocument, SeparationState> s_states = new ConditionalWeakTable<PdfDocument, SeparationState>();

        extension(PdfWriter writer)
        {
            public PdfDocument PdfDocument
            {
                get
                {
                    PdfDocument document = (PdfDocument)typeof(PdfWriter).GetField("Pdf", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(writer);
                    SeparationState state = s_states.GetValue(document, d => new SeparationState());
                    if (state.Writer == null)
                    {
                        state.Writer = writer;
                        writer.PageEvent = state;
                    }
                    return document;
                }
            }
        }

        extension(PdfDocument document)
        {
            public void BeginPreSeparatedPage()
            {
                document.EndPreSeparatedPage();
                SeparationState state = s_states.GetValue(document, d => new SeparationState());
                state.Pages = new PdfArray();
                state.PagesRef = state.Writer.PdfIndirectReference;
            }

            // the current page belongs to the open group, with this colorant
            public void SetSeparationInfo(PdfString colorant)
            {
                SeparationState state;
                if (!s_states.TryGetValue(document, out state) || state.Pages == null)
                {
                    return;
                }
                PdfWriter writer = state.Writer;
                state.Pages.Add(writer.GetPageReference(writer.CurrentPageNumber));
                PdfDictionary info = new PdfDictionary();
                info.Put(PdfName.Pages, state.PagesRef);
                info.Put(DeviceColorant, colorant);
                state.PageInfos[writer.CurrentPageNumber] = info;
            }

            public void EndPreSeparatedPage()
            {
                SeparationState state;
                if (!s_states.TryGetValue(document, out state) || state.Pages == null)
                {
                    return;
                }
                state.Writer.AddToBody(state.Pages, state.PagesRef);
                state.Pages = null;
            }
        }

        extension(PdfReader reader)
        {
            public bool GetPagePreSeparation(int page)
            {
                return reader.GetPageN(page).GetAsDict(SeparationInfo) != null;
            }

            // the page's /DeviceColorant, or "" where it has none
            public string GetPagePreSeparationName(int page)
            {
                PdfDictionary info = reader.GetPageN(page).GetAsDict(SeparationInfo);
                PdfObject colorant = info == null ? null : PdfReader.GetPdfObject(info.Get(DeviceColorant));
                if (colorant is PdfName)
                {
                    return PdfName.DecodeName(colorant.ToString());
                }
                return colorant == null ? "" : ((PdfString)colorant).ToUnicodeString();
            }

            // the references of all pages of the page's group
            public PdfArray GetPagePreSeparationPageArray(int page)
            {
                PdfDictionary info = reader.GetPageN(page).GetAsDict(SeparationInfo);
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
