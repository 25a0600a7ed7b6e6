/*
 * Exposes PDF operations as static entry points that each take an XML string, parse it, hand the
 * root element to a matching operation class and turn the outcome into an integer status. Most int
 * entry points return the operation's result, 1 when an ExcpetionPDFReadPermission escapes, 2 for
 * ExcpetionPDFFullPermission and -1 for any other exception, logging the message through Trace.
 * PDF_ImageConvert and PDF_DocPage map every exception to -1. The info reader returns XML text,
 * with null for every failure, and its second overload saves that text to a file. Smaller helpers
 * locate the executing assembly on disk and test whether a PDF array holds a given indirect
 * reference.
 */
using System;
using System.util;
using System.Text;
using iTextSharp.text.pdf;
using System.Drawing.Printing;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Has no instance state, so the public constructor creates an empty object and callers use the
    /// static members directly.
    /// </summary>
    public class PDFToolBox
    {
        public PDFToolBox()
        {
        }

        /// <summary>
        /// Walks the array in order and returns true at the first indirect entry whose object
        /// number and generation both equal those of inDirectRef. Direct entries such as inline
        /// numbers or dictionaries are skipped, and an empty array or one with no match yields
        /// false. Both numbers must agree, so object 12 generation 0 does not match object 12
        /// generation 1.
        /// </summary>
        public static bool IsInDirectObjExist(PrIndirectReference inDirectRef, PdfArray arrays)
        {
            bool ret = false;
            ListIterator<PdfObject> i = arrays.GetListIterator();
            while (i.HasNext())
            {
                PdfObject po = i.Next();
                if (!po.IsIndirect())
                {
                    continue;
                }
                else
                {
                    // IsIndirect has just returned true, so the entry is cast to a reference to
                    // read its number and generation.
                    PdfIndirectReference ind = (PdfIndirectReference)po;
                    if (ind.Number == inDirectRef.Number && ind.Generation == inDirectRef.Generation)
                    {
                        return true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Cuts the assembly path at the last forward or back slash, so C:\lib\Tools.dll becomes
        /// C:\lib with no trailing separator. If the path held neither separator, LastIndexOfAny
        /// would return -1 and Substring would throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetCurrentDLLPath()
        {
            string strPath = PDFToolBox.GetCurrentDLLPathWithName();
            int pathIndex = strPath.LastIndexOfAny(new char[] { '/', '\\' });
            strPath = strPath.Substring(0, pathIndex);

            return strPath;
        }

        public static string GetCurrentDLLPathWithName()
        {
            string strPath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            return strPath;
        }

		/// <summary>
		/// Has no separate permission catches, so every failure, including a malformed XML string,
		/// returns -1. On success the converter's own return value is passed through unchanged.
		/// </summary>
		public static int PDF_ImageConvert(string strXmlSegment)
		{
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// PreserveWhitespace keeps whitespace-only text nodes, so the operation class sees
				// the segment's text as given rather than normalized.
				xmlDoc.PreserveWhitespace = true;
				// With XmlResolver set to null, LoadXml does not fetch external DTDs or entities
				// the segment refers to. The same three-step parse is repeated in each entry point
				// below.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				// The operation class receives the root element and everything beneath it, and
				// this method reads nothing from it.
				XmlNode xmlNode = xmlDoc.DocumentElement;

				ImageConvert imageB = new ImageConvert(xmlNode);
				nRetVal = imageB.Convert();

				// Forces a full garbage collection before returning. When Convert throws, control
				// jumps to the catch and this step does not run.
				GC.Collect();

			}

			catch (Exception e)
			{
				// AutoFlush is a process-wide Trace setting, so after the first logged failure
				// every later Trace write is flushed immediately. Indent and Unindent wrap the
				// message so it appears one level in.
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

			return nRetVal;
		}

        /// <summary>
        /// Follows the shared pattern but ignores whatever Nup produces. The status is 0 whenever
        /// Nup returns without throwing, and no GC.Collect runs afterwards.
        /// </summary>
        public static int PDF_Nup(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFNup nup = new PDFNup(xmlNode);
				nup.Nup();
				nRetVal = 0;
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				// The two permission exception types sit before the general Exception clause,
				// which C# requires for derived types. A read-permission failure gives 1, while
				// the full-permission case below gives 2.
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				// Any other exception ends here with -1, such as an XmlException raised by LoadXml
				// for a malformed segment.
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Returns whatever PDFReverse.Reverse reports on success, so a caller may see codes
        /// besides 0, 1, 2 and -1 if Reverse returns them.
        /// </summary>
        public static int PDF_ReversePage(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFReverse nup = new PDFReverse(xmlNode);
				nRetVal = nup.Reverse();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// The status comes straight from Split. A value of 1 or 2 returned by Split itself
        /// therefore cannot be told apart from the permission codes set in the catch clauses.
        /// </summary>
        public static int PDF_Split(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFSplit nup = new PDFSplit(xmlNode);
				nRetVal = nup.Split();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Parses the segment, runs PDFExtract.Extract on its root element and returns that result.
        /// A permission failure returns 1 or 2, and anything else returns -1.
        /// </summary>
        public static int PDF_Extract(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFExtract nup = new PDFExtract(xmlNode);
				nRetVal = nup.Extract();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Delegates to PDFConcat.Concat. The job description reaches the operation only through
        /// the root element, and this method checks nothing about the inputs itself.
        /// </summary>
        public static int PDF_Concat(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFConcat nup = new PDFConcat(xmlNode);
				nRetVal = nup.Concat();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// The initial 0 in nRetVal is always overwritten, either by Divide's result or by one of
        /// the catch clauses. This holds even when LoadXml throws before Divide is reached.
        /// </summary>
        public static int PDF_Divide(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFDivide nup = new PDFDivide(xmlNode);
				nRetVal = nup.Divide();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();
				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Returns PDFNormalize.Normalize's result, and GC.Collect follows only on that success
        /// path.
        /// </summary>
        public static int PDF_Normalize(string strXmlSegment)
        {
            int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFNormalize nup = new PDFNormalize(xmlNode);
				nRetVal = nup.Normalize();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Wraps PDFWaterMark.WaterMark. Only the exception message is logged, so stack traces and
        /// inner exceptions do not reach Trace.
        /// </summary>
        public static int PDF_WaterMark(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFWaterMark nup = new PDFWaterMark(xmlNode);
				nRetVal = nup.WaterMark();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Runs PDFBurst.Burst on the parsed root element. Its result becomes the status unless an
        /// exception selects 1, 2 or -1 instead.
        /// </summary>
        public static int PDF_Burst(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFBurst nup = new PDFBurst(xmlNode);
				nRetVal = nup.Burst();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Returns the text built by PDFInfoReader.GetInfoXml, or null on any exception, so the
        /// three catch clauses differ only in what they log. Callers cannot tell from the result
        /// which failure occurred, and a null from GetInfoXml itself looks the same as a failure.
        /// </summary>
        public static string PDF_PDFInfoReader(string strXmlSegment)
        {
            string retXml = null;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(strXmlSegment);

                XmlNode xmlNode = xmlDoc.DocumentElement;

                PDFInfoReader reader = new PDFInfoReader(xmlNode);
                retXml = reader.GetInfoXml();

                GC.Collect();
            }

            catch (ExcpetionPDFReadPermission ePDFRP)
            {

                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(ePDFRP.Message);
                Trace.Unindent();

                retXml = null;
            }

            catch (ExcpetionPDFFullPermission ePDFFP)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(ePDFFP.Message);
                Trace.Unindent();

                retXml = null;
            }

            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                retXml = null;
            }

            return retXml;
        }

        /// <summary>
        /// Runs the string overload and writes its result to strRetXmlFile. It returns 0 on success
        /// and -1 both when no XML came back and when writing fails. On a null result no file is
        /// touched. File.WriteAllText creates the file or replaces an existing one, writing UTF-8
        /// text.
        /// </summary>
        public static int PDF_PDFInfoReader(string strXmlSegment, string strRetXmlFile)
        {
			int nRetVal = 0;

            string strRetXml = PDF_PDFInfoReader(strXmlSegment);
            if (strRetXml == null)
            {
                nRetVal = -1;
            }
            else
            {
				try
				{
					System.IO.File.WriteAllText(strRetXmlFile, strRetXml);                
				}

				catch (Exception e)
				{
					// Only a failure to write the file reaches this catch, because the string
					// overload already absorbs its own exceptions.
					Trace.AutoFlush = true;
					Trace.Indent();
					Trace.WriteLine(e.Message);
					Trace.Unindent();

					nRetVal = -1;  
				}              
            }

            return nRetVal;
        }

        /// <summary>
        /// Hands the parsed root element to PDFBooklet and returns Booklet's result, with the usual
        /// 1, 2 and -1 mapping for exceptions.
        /// </summary>
        public static int PDF_Booklet(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFBooklet nup = new PDFBooklet(xmlNode);
				nRetVal = nup.Booklet();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Returns PDFInsertPages.InsertPages's result. A failure while parsing or inserting is
        /// caught below, and GC.Collect is then skipped.
        /// </summary>
        public static int PDF_InsertPages(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFInsertPages nup = new PDFInsertPages(xmlNode);
				nRetVal = nup.InsertPages();

				GC.Collect();
            }

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Same sequence with PDFReplacePages. Its ReplacePages result is returned on success.
        /// </summary>
        public static int PDF_ReplacePages(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFReplacePages nup = new PDFReplacePages(xmlNode);
				nRetVal = nup.ReplacePages();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Runs PDFDeletePages.DeletePages on the parsed segment and returns its status, with
        /// exceptions mapped as in the other entry points.
        /// </summary>
        public static int PDF_DeletePages(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFDeletePages nup = new PDFDeletePages(xmlNode);
				nRetVal = nup.DeletePages();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Wraps PDFCropPages.CropPages. The catch order decides the code, so a permission
        /// exception yields 1 or 2 rather than the generic -1.
        /// </summary>
        public static int PDF_CropPages(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFCropPages nup = new PDFCropPages(xmlNode);
				nRetVal = nup.CropPages();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Returns PDFExtractText.ExtractText's result. Exceptions are logged and mapped to 1, 2 or
        /// -1 before the single return below.
        /// </summary>
        public static int PDF_ExtractText(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFExtractText nup = new PDFExtractText(xmlNode);
				nRetVal = nup.ExtractText();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

           
            return nRetVal;
        }

        /// <summary>
        /// Delegates to PDFDecryptInx.DecryptInx and returns its status unchanged on success.
        /// </summary>
        public static int PDF_DecryptInx(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PDFDecryptInx nup = new PDFDecryptInx(xmlNode);
				nRetVal = nup.DecryptInx();

				GC.Collect();
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

            return nRetVal;
        }

        /// <summary>
        /// Runs PdfInxAutoImpose.AutoImpose, whose method name differs from the entry point's. Its
        /// result is returned on success, and exceptions map to 1, 2 or -1.
        /// </summary>
        public static int PDF_InxAutoImpose(string strXmlSegment)
        {
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				PdfInxAutoImpose nup = new PdfInxAutoImpose(xmlNode);
				nRetVal = nup.AutoImpose();

				GC.Collect();                
			}

			catch (ExcpetionPDFReadPermission ePDFRP)
			{

				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFRP.Message);
				Trace.Unindent();

				nRetVal = 1;
			}

			catch (ExcpetionPDFFullPermission ePDFFP)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(ePDFFP.Message);
				Trace.Unindent();

				nRetVal = 2;
			}

			catch (Exception e)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;  
			}

			return nRetVal;
        }

		/// <summary>
		/// Reads two attributes from the FileName child of the root element: docpagexml is given to
		/// DocPageHelper.Load and docpagepdf to OutputFile. A missing attribute logs a message and
		/// returns -1 before any DocPageHelper exists. A missing FileName element leaves
		/// nodeFileName null, so HasAttribute throws and the catch returns -1.
		/// </summary>
		public static int PDF_DocPage(string strXmlSegment)
		{
			int nRetVal = 0;

			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.PreserveWhitespace = true;
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(strXmlSegment);

				XmlNode xmlNode = xmlDoc.DocumentElement;

				XmlElement nodeFileName = xmlNode["FileName"];
				string strXml = "";
				string strPDFOut = "";

				// HasAttribute separates an absent attribute from one that is present but empty.
				// An empty value passes this check and goes on to Load.
				if (nodeFileName.HasAttribute("docpagexml"))
				{
					strXml = nodeFileName.GetAttribute("docpagexml");
				}
				else
				{
					// This early return leaves from inside the try, so GC.Collect is skipped. The
					// message is written without the indent and AutoFlush setup used in the catch.
					Trace.WriteLine("PDF_DocPage: docpagexml is empty\n");
					return -1;
				}

				if (nodeFileName.HasAttribute("docpagepdf"))
				{
					strPDFOut = nodeFileName.GetAttribute("docpagepdf");
				}
				else
				{
					Trace.WriteLine("PDF_DocPage: docpagepdf is empty\n");
					return -1;
				}

				DocPageHelper docpage = new DocPageHelper();
				// Load must return 0 before OutputFile runs. Any nonzero Load result is returned
				// unchanged, and OutputFile is not called.
				nRetVal = docpage.Load(strXml);
				if (nRetVal == 0)
					nRetVal = docpage.OutputFile(strPDFOut, false);

				GC.Collect();                
			}

			catch (Exception e)
			{
				// There are no permission-specific catches here, so every exception, whether from
				// parsing, Load or OutputFile, yields -1.
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine(e.Message);
				Trace.Unindent();

				nRetVal = -1;
			}

			return nRetVal;
		}
    }
}
