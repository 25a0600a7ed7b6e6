using System;
using System.Text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    /**
     * DocInfo is a wrapper class for PDF document information dictionary.
     * When using <code>IPDFInput.GetPDFFileInfo</code> to read information about <code>PDF</code> files,
     * it will return an object of class <code>DocInfo</code>.
     * The returned object has String properties corresponding to dictionary keys:
     * Title, Author, Subject, KeyWorkds, Creator, Producer, CreationDate, Mod Date and Trapped.
     * 
     * @see IPDFInput
     */
    public class DocInfo
    {
        //Trapped Flag
        /** 
         * Trapped is set to False 
         */
        public const int Trapped_False = 0;
        /** 
         * Trapped is set to True 
         */
        public const int Trapped_True = 1;
        /** 
         * Trapped is set to UnKnow 
         */
        public const int Trapped_Unknown = 2;
        /**
         * Trapped field not found in Document  
         */
        public const int Trapped_NotExist = -1;

        //Information Index
        /** 
         * The document's title. 
         */
        public String strTitle;
        /** 
         * The name of the document's author. 
         */
        public String strAuthor;
        /** 
         * The subject of the document. 
         */
        public String strSubject;
        /** 
         * Keywords associated with the document. 
         */
        public String strKeywords;
        /**
         * If the document was converted to PDF from another format. 
         */
        public String strCreator;
        /**
         * If the document was converted to PDF from  another format .
         */
        public String strProducer;
        /** 
         * The creation date of the document.
         */
        public String strCreationDate;
        /** 
         * The date of the last modification to the document.
         */
        public String strModDate;
        /** 
         * A flag indicationg whether the document has been modified
         * to inlcude trapping information.(-1 for no such field)
         */
        public int nTrapped;

        /**
        * Build a defalut DocInfo, all infomation is empty.
        */
        public DocInfo()
        {
            // Text fields start as empty strings rather than null, and nTrapped starts at
            // Trapped_NotExist, so ToString on a fresh object emits no attributes at all:
            // "<DocInfo></DocInfo>\n".
            strTitle = "";
            strAuthor = "";
            strSubject = "";
            strKeywords = "";
            strCreator = "";
            strProducer = "";
            strCreationDate = "";
            strModDate = "";
            nTrapped = Trapped_NotExist;
        }
        /** 
         * ToString
         * Returns a string contains The Document information, which 
         * formatted as below:
         * <pre>
         * &lt;DocInfo
         * Title=<i>..</i>
         * Author=<i>..</i>
         * Subject=<i>..</i>
         * Keywords=<i>..</i>
         * Creator=<i>..</i>
         * Producer=<i>..</i>
         * CreationDate=<i>..</i>
         * ModDate=<i>..</i>
         * Trapped=<i>0/1/2 (False/True/Unknown)</i> >
         * &lt;/DocInfo&gt;
         * </pre>
         */
        public override String ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("<DocInfo");
            // A null or empty field is left out entirely rather than written as an empty
            // attribute. Values are inserted as they are, with no escaping of quotes or angle
            // brackets.
            if (strTitle != null && strTitle.Length > 0)
            {
                buf.AppendFormat(" Title=\"{0}\"", strTitle);
            }
            if (strAuthor != null && strAuthor.Length > 0)
            {
                buf.AppendFormat(" Author=\"{0}\"", strAuthor);
            }
            if (strSubject != null && strSubject.Length > 0)
            {
                buf.AppendFormat(" Subject=\"{0}\"", strSubject);
            }
            if (strKeywords != null && strKeywords.Length > 0)
            {
                buf.AppendFormat(" Keywords=\"{0}\"", strKeywords);
            }
            if (strCreator != null && strCreator.Length > 0)
            {
                buf.AppendFormat(" Creator=\"{0}\"", strCreator);
            }
            if (strProducer != null && strProducer.Length > 0)
            {
                buf.AppendFormat(" Producer=\"{0}\"", strProducer);
            }
            if (strCreationDate != null && strCreationDate.Length > 0)
            {
                // Dates are printed after decoding, not as the raw PDF string. A string that
                // cannot be decoded still produces the attribute, showing DateTime.MinValue in the
                // current culture's format.
                buf.AppendFormat(" CreationDate=\"{0}\"",
                    DocInfo.GetDateTime(strCreationDate).ToString());
            }
            if (strModDate != null && strModDate.Length > 0)
            {
                buf.AppendFormat(" ModDate=\"{0}\"",
                DocInfo.GetDateTime(strModDate).ToString());
            }
            // Only -1 suppresses the attribute. Any other number is printed as it is, including
            // values outside 0 to 2.
            if (nTrapped != Trapped_NotExist)
            {
                buf.AppendFormat(" Trapped=\"{0}\"", nTrapped);
            }

            buf.Append("></DocInfo>\n");
            return buf.ToString();
        }

        /**
         * A Utility Method To Convert A PDF Date String To DateTime
         * (DateTime.MinValue if the string cannot be decoded)
         * @return DateTime 
         */
        public static DateTime GetDateTime(String strDate)
        {
            // Failure is reported only through the return value. Callers must compare against
            // DateTime.MinValue, because the exception never escapes.
            DateTime date = DateTime.MinValue;
            try
            {
                date = PdfDate.Decode(strDate);
            }
            catch (Exception ex)
            {
                // AutoFlush is a process-wide Trace setting, so turning it on here affects every
                // listener in the application, not just this message.
                System.Diagnostics.Trace.AutoFlush = true;
                System.Diagnostics.Trace.Indent();
                System.Diagnostics.Trace.WriteLine(ex.Message);
                System.Diagnostics.Trace.Unindent();
                date = DateTime.MinValue;
            }
            return date;
        }
    }
}
