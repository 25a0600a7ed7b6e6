/*
 * Rewrites a source PDF into a destination PDF through iTextSharp's PdfStamper, optionally with
 * encryption or in append mode, and passes a version number and a time string to the stamper. Init
 * opens the source, with a password if one was given, and reads any existing values from the
 * catalog dictionary under PdfName.EI, keys V and T, into SrcRipVersion and SrcRipEmbedTime. The
 * caller can then set RipVersion and RipEmbedTime, and Process writes the output and closes the
 * reader; Finish closes the reader when Process is not run. Methods return 0 for success and 1 for
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text.pdf;
using System.IO;
using System.Diagnostics;

namespace Beldevo.DocGenWrapper
{
    public class PDFEmbedInfo
    {
        private String m_strSrcPWD = "";
        private String m_strDstUserPWD = "";
        private String m_strDstOwnerPWD = "";
        /// <summary>
        /// Permission flags for the output; together with the passwords they decide below whether
        /// encryption is applied.
        /// </summary>
        private int m_nPermission = -1;
        /// <summary>
        /// Passed straight to SetEncryption; the value 4 turns encryption on even with empty
        /// passwords and -1 permissions.
        /// </summary>
        private int m_nEncryptType = 0;

        private bool m_bAppendMode = false;

        private int m_nRipVersion = 0;
        private String m_strRipEmbedTime = null;
        /// <summary>
        /// Holds the V and T entries for the stamper; as a field, entries added by one Process call
        /// remain for the next.
        /// </summary>
        private Dictionary<String, Object> m_ripVersionDict = new Dictionary<string, object>();
        private int m_nSrcRipVersion = 0;
        private String m_strSrcRipEmbedTime = "";

        private iTextSharp.text.pdf.PdfReader m_reader = null;
        private String m_strSrcPdfFile = "";
        private String m_strDstPdfFile = "";

        public PDFEmbedInfo(String strSrcPdfFile, String strDstPdfFile)
        {
            m_strSrcPdfFile = strSrcPdfFile;
            m_strDstPdfFile = strDstPdfFile;
        }

        public PDFEmbedInfo(String strSrcPdfFile, String strDstPdfFile, bool bAppendMode)
        {
            m_strSrcPdfFile = strSrcPdfFile;
            m_strDstPdfFile = strDstPdfFile;
            m_bAppendMode = bAppendMode;
        }

        public PDFEmbedInfo(String strSrcPdfFile, String strSrcPassword, String strDstPdfFile, String strDstUserPassword, String strDstOwnerPassword, int nPermission, int nEncryptType)
        {
            m_strSrcPdfFile = strSrcPdfFile;
            m_strSrcPWD = strSrcPassword;
            m_strDstPdfFile = strDstPdfFile;
            m_strDstUserPWD = strDstUserPassword;
            m_strDstOwnerPWD = strDstOwnerPassword;
            m_nPermission = nPermission;
            m_nEncryptType = nEncryptType;
        }
        
        /// <summary>
        /// 0 and "" until Init finds the entries in the source catalog.
        /// </summary>
        public int SrcRipVersion
        {
            get { return m_nSrcRipVersion; }
        }
        public String SrcRipEmbedTime
        {
            get { return m_strSrcRipEmbedTime; }
        }
        /// <summary>
        /// Write-only; 0 and null mean Process adds no V or T entry.
        /// </summary>
        public int RipVersion
        {
            set {m_nRipVersion = value; } 
        }
        public String RipEmbedTime
        {
            set {m_strRipEmbedTime = value; }
        }

        /// <summary>
        /// Closes any reader from an earlier Init before opening the source again; the password
        /// reaches PdfReader as UTF-8 bytes, and any open or read failure is traced and gives 1.
        /// </summary>
        public int Init()
        {
            int nRet = 0;

            if (m_reader != null)
                m_reader.Close();

            try
            {
                if (m_strSrcPWD.Length > 0)
                    m_reader = new iTextSharp.text.pdf.PdfReader(m_strSrcPdfFile, System.Text.UTF8Encoding.UTF8.GetBytes(m_strSrcPWD));
                else
                    m_reader = new iTextSharp.text.pdf.PdfReader(m_strSrcPdfFile);
                PdfDictionary catalog = m_reader.Catalog;
                // Both the dictionary and its keys are optional; anything absent leaves the 0 and
                // "" defaults.
                PdfDictionary ripVersion = catalog.GetAsDict(PdfName.EI);
                if (ripVersion != null)
                {
                    PdfNumber ver = ripVersion.GetAsNumber(new PdfName("V"));
                    if (ver != null)
                        m_nSrcRipVersion = ver.IntValue;
                    PdfString embedTime = ripVersion.GetAsString(new PdfName("T"));
                    if (embedTime != null)
                        m_strSrcRipEmbedTime = embedTime.ToString();
                }
                
            }
            catch (Exception e)
            {
                nRet = 1;
                String strMsg = String.Format("\r\n ---------{0}-------------", e.Message);
                Trace.WriteLine(strMsg);
            }

            return nRet;
        }

        public int Process()
        {
            int nRet = 0;
            String strMsg;

            if (m_reader == null)
            {
                strMsg = String.Format("\r\n ---------{0}-------------", "Source pdf not open yet!!!");
                Trace.WriteLine(strMsg);
                return 1;
            }

            PdfStamper stamper = null;
            FileStream dstStream = null;
            bool bIsModifySourceFile = false;
            String strDstPdfFile = m_strDstPdfFile;
            try
            {
                // Compared ignoring case, so "A.pdf" and "a.pdf" count as the same file; output
                // then goes to "a.pdf.new" and replaces the source only after success.
                bIsModifySourceFile = String.Compare(m_strSrcPdfFile, m_strDstPdfFile, true) == 0;

                if (bIsModifySourceFile)
                {
                    strDstPdfFile += ".new";
                }
                dstStream = new FileStream(strDstPdfFile, FileMode.Create);
                if (m_bAppendMode)
                {
                    // '\0' keeps the source's PDF version and true requests an incremental update;
                    // no encryption settings are applied in this branch.
                    stamper = new PdfStamper(m_reader, dstStream, '\0', true);
                }
                else
                {
                    stamper = new PdfStamper(m_reader, dstStream);
                    // Type 4 always encrypts; other types encrypt only when a password or a
                    // permission restriction was given.
                    if (m_nEncryptType == 4)
                        stamper.SetEncryption(m_nEncryptType, m_strDstUserPWD, m_strDstOwnerPWD, m_nPermission);
                    else if (m_strDstUserPWD.Length > 0 || m_strDstOwnerPWD.Length > 0 || m_nPermission != -1)//-1默认打开所有权限
                        stamper.SetEncryption(m_nEncryptType, m_strDstUserPWD, m_strDstOwnerPWD, m_nPermission);
                }

                if (m_nRipVersion != 0)
                    m_ripVersionDict["V"] = m_nRipVersion;
                if (m_strRipEmbedTime != null)
                    m_ripVersionDict["T"] = m_strRipEmbedTime;
                // With neither value set, the dictionary stays empty and RipVersionCatalog is not
                // assigned.
                if (m_ripVersionDict.Count > 0)
                    stamper.RipVersionCatalog = m_ripVersionDict;
            }
            catch (Exception e)
            {
                nRet = 1;
                strMsg = String.Format("\r\n ---------{0}-------------", e.Message);
                Trace.WriteLine(strMsg);
            }
            // Closing the stamper writes the output and closes dstStream; if the stamper was never
            // created, the stream is closed directly.
            if (stamper != null)
                stamper.Close();
            else if (dstStream != null)
                dstStream.Close();
            // The reader is always released, so running Process again needs a new Init.
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }

            // On failure any partial output is deleted; on success with the source as destination,
            // the source is deleted and the .new file renamed into its place.
            if (nRet != 0)
            {
                if (File.Exists(strDstPdfFile))
                    File.Delete(strDstPdfFile);
            }
            else if (bIsModifySourceFile)
            {
                File.Delete(m_strSrcPdfFile);
                File.Move(strDstPdfFile, m_strSrcPdfFile);
            }
            return nRet;
        }

        /// <summary>
        /// Releases the reader when Process was not called; always returns 0.
        /// </summary>
        public int Finish()
        {
            int nRet = 0;

            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }

            return nRet;
        }
    }
}
