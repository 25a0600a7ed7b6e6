// Stand-in for the maker's DocGen additions (Beldevo.DocGen): multiplied leading on a Phrase, and character and word
// spacing on a Chunk. The package's text layout knows no character or word spacing: those values are kept in the
// chunk's attributes ("CHAR_SPACING", "WORD_SPACING"), with no effect on the page.
namespace iTextSharp.text
{
    public static class TextExtensions
    {
        extension(Phrase phrase)
        {
            // a leading of this many times the font size
            public float MultipliedLeading
            {
                set
                {
                    Paragraph paragraph = phrase as Paragraph;
                    if (paragraph != null)
                    {
                        paragraph.SetLeading(0, value);
                    }
                    else
                    {
                        phrase.Leading = value * phrase.Font.CalculatedSize;
                    }
                }
            }
        }

        extension(Chunk chunk)
        {
            public Chunk SetCharacterSpacing(float charSpace)
            {
                return chunk.SetSpacingAttribute("CHAR_SPACING", charSpace);
            }

            public Chunk SetWordSpacing(float wordSpace)
            {
                return chunk.SetSpacingAttribute("WORD_SPACING", wordSpace);
            }

            private Chunk SetSpacingAttribute(string key, float value)
            {
                if (chunk.Attributes == null)
                {
                    chunk.Attributes = new System.util.NullValueDictionary<string, object>();
                }
                chunk.Attributes[key] = value;
                return chunk;
            }
        }
    }
}
