// Stand-in for the maker's DocGen text extraction (iTextSharp.text.pdf.parser), which the package lacks: the text of
// each page comes from PdfPig, on an unencrypted copy of the reader's document.
using System.IO;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
        string GetResultantText();
    }

    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly System.Text.StringBuilder m_text = new System.Text.StringBuilder();

        internal void AppendText(string text)
        {
            m_text.Append(text);
        }

        public virtual string GetResultantText()
        {
            return m_text.ToString();
        }
    }

    public class PdfReaderContentParser
    {
        private readonly UglyToad.PdfPig.PdfDocument m_document;

        public PdfReaderContentParser(PdfReader reader)
        {
            MemoryStream copy = new MemoryStream();
            PdfStamper stamper = new PdfStamper(new PdfReader(reader), copy);
            stamper.Close();
            m_document = UglyToad.PdfPig.PdfDocument.Open(copy.ToArray());
        }

        /// <summary>
        /// Takes only SimpleTextExtractionStrategy types, where iTextSharp takes any render
        /// listener.
        /// </summary>
        public E ProcessContent<E>(int pageNumber, E strategy) where E : SimpleTextExtractionStrategy
        {
            strategy.AppendText(ContentOrderTextExtractor.GetText(m_document.GetPage(pageNumber)));
            return strategy;
        }
    }
}
