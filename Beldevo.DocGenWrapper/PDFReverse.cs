/*
 * Writes each listed source PDF to a new file with its pages in reverse order, opening the input
 * with an optional password and optionally encrypting the output. The constructor collects source
 * and destination pairs from the FileName children into reverseList and skips unusable ones.
 * Reverse then processes the pairs in list order, with one reader and one PdfCopy per pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text;
namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// An empty password or passwordout means none is applied.
    /// </summary>
    public class ReverseKeyPair
    {
        public string strSrc;
        public string password;
        public string strDst;
        public string passwordout;

        public ReverseKeyPair(string strSrc, string password, string strDst, string passwordout)
        {
            this.strSrc = strSrc;
            this.password = password;
            this.strDst = strDst;
            this.passwordout = passwordout;
        }
    }

    public class PDFReverse
    {
        private System.Collections.ArrayList reverseList;

        public PDFReverse(XmlNode root)
        {
            this.reverseList = new System.Collections.ArrayList();

            // Only direct FileName children are read.
            XmlNodeList list = root.SelectNodes("FileName");
            if (list.Count == 0)
            {
                throw new Exception("PDFReverse: pdf file is not exist\n");
            }
            foreach (XmlNode node in list)
            {
                XmlElement child = (XmlElement)(node);
                string srcpath = "";
                string password = "";
                string dstpath = "";
                string passwordout = "";
                // An entry is kept only when path names an existing file, dstpath is present and
                // the destination folder exists. Any other entry is dropped without error.
                if (child.HasAttribute("path"))
                {
                    srcpath = child.GetAttribute("path");
                    if (!File.Exists(srcpath))
                    {
                        continue;
                    }
                    if (child.HasAttribute("password"))
                    {
                        password = child.GetAttribute("password");
                    }
                    else
                    {
                        password = "";
                    }
                    //dstpath
                    if (child.HasAttribute("dstpath"))
                    {
                        dstpath = child.GetAttribute("dstpath");
                        if (child.HasAttribute("passwordout"))
                        {
                            passwordout = child.GetAttribute("passwordout");
                        }
                        else
                        {
                            passwordout = "";
                        }
                        //校验
                        string dstFileDir = ".";
                        // The folder is everything before the last backslash, so "out\a.pdf"
                        // checks "out". A forward slash is not treated as a separator, so
                        // "out/a.pdf" checks ".".
                        int nSlashIndex = dstpath.LastIndexOf('\\');
                        if (nSlashIndex != -1)
                        {
                            dstFileDir = dstpath.Substring(0, nSlashIndex);
                        }
                        if (!Directory.Exists(dstFileDir))
                        {
                            continue;
                        }
                        ReverseKeyPair keyPair = new ReverseKeyPair(srcpath, password, dstpath, passwordout);
                        reverseList.Add(keyPair);
                    }
                }
            }
            // Throws when no entry survives, which also covers FileName nodes that are all
            // invalid.
            if (reverseList.Count == 0)
            {
                throw new System.Exception("PDFReverse: pdf file is not exist\n");
            }
        }

        /// <summary>
        /// Returns 0. An error on any file stops the loop with an exception, and the outputs
        /// already written stay in place.
        /// </summary>
        public int Reverse()
        {
            int nRet = 0;
            foreach (Object obj in this.reverseList)
            {
                ReverseKeyPair keyPair = (ReverseKeyPair)obj;
                PdfReader reader = null;
                try
                {
                    if (keyPair.password.Length > 0)
                    {
                        reader = new PdfReader(keyPair.strSrc, System.Text.Encoding.UTF8.GetBytes(keyPair.password));
                    }
                    else
                    {
                        reader = new PdfReader(keyPair.strSrc);
                    }
                }
                catch (Exception e)
                {
                    throw new ExcpetionPDFReadPermission(e.Message);
                }
                int maxNum = reader.NumberOfPages;
                List<int> MyList = new List<int>();
                for (Int32 i = maxNum; i > 0; i--)
                {
                    MyList.Add(i);
                }
                // SelectPages renumbers the reader so that page 1 is the original last page. For 3
                // pages the list is 3, 2, 1, and copying pages 1 to 3 in order writes the
                // originals 3, 2, 1.
                reader.SelectPages(MyList);



                // The initial size comes from the new page 1, which is the original last page,
                // with its rotation applied.
                Document doc = new Document(reader.GetPageSizeWithRotation(1));
                FileStream dstStream = new FileStream(keyPair.strDst, FileMode.Create);
                PdfCopy writer = new PdfCopy(doc, dstStream);

                if (keyPair.passwordout.Length > 0)
                {
                    // passwordout serves as both the user and the owner password, with permissions
                    // -1.
                    writer.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, keyPair.passwordout, keyPair.passwordout, -1);
                }

                doc.AddCreator("EpxService");
                doc.AddAuthor("EpxService PDF Output");
                doc.Open();
                Int32 nPageNum = 0;
                while (nPageNum < maxNum)
                {
                    nPageNum++;
                    PdfImportedPage page;
                    try
                    {
                        page = writer.GetImportedPage(reader, nPageNum);
                    }
                    catch (Exception e)
                    {
                        // Closes the output stream and the reader before rethrowing as
                        // ExcpetionPDFFullPermission.
                        dstStream.Close();
                        reader.Close();
                        throw new ExcpetionPDFFullPermission(e.Message);
                    }
                    writer.AddPage(page);
                }
                doc.Close();
                reader.Close();
            }
            return nRet;
        }
    }
}
