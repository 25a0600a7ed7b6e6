// Stand-in for the maker's DocGen additions (Beldevo.DocGen): the catalog's /EI dictionary (the RIP version /V and
// embed time /T) that PDFEmbedInfo writes through PdfStamper.RipVersionCatalog and reads back through PdfName.EI.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace iTextSharp.text.pdf
{
    public static class EmbedInfoExtensions
    {
        extension(PdfName)
        {
            public static PdfName EI => new PdfName("EI");
        }

        extension(PdfStamper stamper)
        {
            // numbers become PdfNumber, anything else PdfString
            public Dictionary<String, Object> RipVersionCatalog
            {
                set
                {
                    PdfDictionary ei = new PdfDictionary();
                    foreach (KeyValuePair<String, Object> kv in value)
                    {
                        ei.Put(new PdfName(kv.Key), kv.Value is int ? new PdfNumber((int)kv.Value) : (PdfObject)new PdfString(kv.Value.ToString()));
                    }
                    PdfDictionary catalog = stamper.Reader.Catalog;
                    catalog.Put(PdfName.EI, ei);
                    typeof(PdfStamperImp).GetMethod("MarkUsed", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(PdfObject) }, null)
                        .Invoke(stamper.Writer, new object[] { catalog });
                }
            }
        }
    }
}
