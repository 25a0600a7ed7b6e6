/*
 * Reads an inx XML manifest and the PDF files it lists, and writes unprotected copies into a
 * target folder. The constructor takes settings from a FileName node; DecryptInx then checks each
 * listed name and picks one of three outputs. Split mode bursts every PDF into one file per page
 * with continuous numbering. Encrypted sets get an inx with Encrypt reset and PDFs rewritten with
 * iTextSharp. Plain sets are copied as they are. An optional faint CMYK overlay is painted under
 * and over each page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text.pdf;
using iTextSharp.text;

using System.Xml;
using System.IO;
using System.Diagnostics;

namespace Beldevo.DocGenWrapper
{
    //解析inx格式的加密pdf源文件，解密后在目标目录下生成解密后的正文文件。
    public class PDFDecryptInx
    {
        /// <summary>
        /// Every setting has a default, so a missing FileName node or attribute leaves it in place;
        /// a non-numeric value in overlaymask, singlePage or startnum makes Int32.Parse throw from
        /// here.
        /// </summary>
        public PDFDecryptInx(XmlNode root)
        {
            inxpath = "";
            password = "";
            dstInxpath = "";

            overlaymask = 1;

            singlePage = false;

            // Composite format applied to the running page number in BurstPdf; "_{0:d3}" turns 7
            // into "_007".
            strNumformat = "_{0:d3}";

            XmlNode FileNameNode = root["FileName"];
            if (FileNameNode != null)
            {
                XmlElement elmt = (XmlElement)FileNameNode;
                if (elmt.HasAttribute("inxpath"))
                {
                    inxpath = elmt.GetAttribute("inxpath");
                }
                if (elmt.HasAttribute("password"))
                {
                    password = elmt.GetAttribute("password");
                }
                if (elmt.HasAttribute("dstInxpath"))
                {
                    dstInxpath = elmt.GetAttribute("dstInxpath");
                }
                if (elmt.HasAttribute("overlaymask"))
                {
                    overlaymask = Int32.Parse(elmt.GetAttribute("overlaymask"));
                }
                if (elmt.HasAttribute("singlePage"))
                {
                    string value = elmt.GetAttribute("singlePage");
                    // Any non-zero number turns split mode on, so "2" acts like "1".
                    singlePage = ((Int32.Parse(value) == 0) ? false : true);
                }
                if (elmt.HasAttribute("startnum"))
                {
                    // With no attribute startnum keeps the field default of 0, so page labels
                    // start from 1.
                    startnum = Int32.Parse(elmt.GetAttribute("startnum"));
                }
                if (elmt.HasAttribute("numformat"))
                {
                    strNumformat = elmt.GetAttribute("numformat");
                }
            }

            m_nFileNum = 0;
            m_nEncrypt = 0;

            m_strSplitFileList = new List<string>();
        }

        /// <summary>
        /// Returns 0 on success, 2 if the inx file is missing, 3 if it cannot be parsed or names an
        /// unsafe file, and 4 if a PDF cannot be opened. An exception from BurstPdf or from a file
        /// copy is not caught here.
        /// </summary>
        public int DecryptInx()
        {
            int nResult = 1;

            if (!System.IO.File.Exists(inxpath))
            {
                return 2;
            }

            // Splits only on backslash; a bare file name gives "." as the source folder, so listed
            // PDFs are read relative to the working directory.
            int nIndex = inxpath.LastIndexOf('\\');
            string strPath = nIndex < 0 ? "." : inxpath.Substring(0, nIndex);
            string strFileName = inxpath.Substring(nIndex + 1);

            if (!System.IO.Directory.Exists(dstInxpath))
            {
                System.IO.Directory.CreateDirectory(dstInxpath);
            }

            XmlDocument inxdoc = new XmlDocument();

            XmlElement root;
            XmlNode FileAttrNode;
            XmlAttribute encryptAttr;

            try
            {
                // Keeps the original whitespace so the saved copy of the manifest differs only in
                // the Encrypt attribute.
                inxdoc.PreserveWhitespace = true;

                inxdoc.Load(inxpath);

                root = inxdoc.DocumentElement;

                FileAttrNode = root.SelectSingleNode("FileAttribute");
                // A missing FileAttribute node or Num attribute throws here and is reported as
                // result 3.
                m_nFileNum = Int32.Parse(FileAttrNode.Attributes["Num"].Value);

                encryptAttr = FileAttrNode.Attributes["Encrypt"];
                if (encryptAttr != null)
                {
                    m_nEncrypt = Int32.Parse(encryptAttr.Value);

                    if (m_nEncrypt != 0)
                    {
                        // Clears the flag in memory only; it reaches disk when the encrypted
                        // branch saves the document into dstInxpath.
                        encryptAttr.Value = "0";
                    }
                }

                string strNumLabel;
                XmlNode childnode;
                XmlNode nameNode;

                // Entries are looked up as Num1 to NumN; an absent entry is skipped, but an entry
                // without a Name child throws and yields 3.
                for (int i = 0; i < m_nFileNum; ++i)
                {
                    strNumLabel = System.String.Format("Num{0}", i + 1);
                    childnode = FileAttrNode.SelectSingleNode(strNumLabel);

                    nameNode = null;
                    if (childnode != null)
                    {
                        nameNode = childnode.SelectSingleNode("Name");

                        string strName = nameNode.InnerText;
                        // A name must resolve inside both the source and target folders, because
                        // it is joined to each when reading and writing.
                        if (!IsInsideFolder(strPath, strName) || !IsInsideFolder(dstInxpath, strName))
                        {
                            Trace.WriteLine("Invalid file name in inx: " + strName);
                            return 3;
                        }

                        m_strSplitFileList.Add(strName);
                    }
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine(ee.Message);
                return 3;
            }

            // Split mode ignores the Encrypt flag and writes no manifest, only the per-page files.
            if (singlePage)
            {
                string dstFileName;

                // For "C:\in\book.inx" with dstInxpath "C:\out", the base becomes "C:\out\book",
                // and page files are named from it.
                dstFileName = dstInxpath + "\\";
                int nFind = strFileName.LastIndexOf('.');
                dstFileName += strFileName.Substring(0, nFind);

                // Carries the number of pages already written across files, so the second PDF's
                // pages continue after the first's.
                int nPostpend = 0;
                foreach (string strFile in m_strSplitFileList)
                {
                    string strFilePath = strPath + "\\" + strFile;
                    int result = BurstPdf(strFilePath, password, dstFileName, ref nPostpend);
                    if (result != 0)
                    {
                        return 4;
                    }
                }

                nResult = 0;
            }
            else
            {
                if (m_nEncrypt != 0)
                {
                    string strDstInxPath = dstInxpath + "\\" + strFileName;
                    inxdoc.Save(strDstInxPath);

                    foreach (string strFile in m_strSplitFileList)
                    {
                        string strSrcFile = strPath + "\\" + strFile;
                        string strDstFile = dstInxpath + "\\" + strFile;
                        int result = DecryptPdf(strSrcFile, password, strDstFile);
                        if (result != 0)
                        {
                            return 4;
                        }
                    }

                    nResult = 0;
                }
                else
                {
                    // With no encryption flag the manifest and all listed PDFs are copied byte for
                    // byte, overwriting existing files.
                    string destInxpath = dstInxpath + "\\" + strFileName;
                    System.IO.File.Copy(inxpath, destInxpath, true);

                    foreach (string strFile in m_strSplitFileList)
                    {
                        string strSrcFile = strPath + "\\" + strFile;
                        string strDstFile = dstInxpath + "\\" + strFile;
                        System.IO.File.Copy(strSrcFile, strDstFile, true);
                    }

                    nResult = 0;
                }
            }

            return nResult;
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before the case-insensitive prefix test; base "C:\in"
        /// with name "..\x.pdf" gives "C:\x.pdf", which fails the "C:\in\" prefix and returns
        /// false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string name)
        {
            string basePath = Path.GetFullPath(baseFolder + "\\");
            string fullPath = Path.GetFullPath(baseFolder + "\\" + name);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        //0-succ
        //1-read err
        private int DecryptPdf(string strSrcFile, string strPassword, string strDstFile)
        {
            // Returns 1 only when the reader cannot open the source; the stamper rewrites the file
            // without setting encryption, so the output has no password.
            int result = 0;
            PdfReader reader = null;
            try
            {
                // Reads the password field rather than the strPassword argument; the text is
                // passed to PdfReader as UTF-8 bytes, and an empty value opens the file without
                // one.
                if (password.Length > 0)
                {
                    reader = new PdfReader(strSrcFile, Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(strSrcFile);
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine(ee.Message);
                return 1;
            }

            PdfStamper pdfStamper = new PdfStamper(reader, new FileStream(strDstFile, FileMode.Create));

            // Only the value 1 enables the overlay; any other value produces an untouched copy of
            // each page.
            if (overlaymask == 1)
            {
                int pages = reader.NumberOfPages;
                for (int pgNo = 1; pgNo <= pages; pgNo++)
                {
                    PdfContentByte under = pdfStamper.GetUnderContent(pgNo);
                    PdfContentByte over = pdfStamper.GetOverContent(pgNo);

                    float pageWidth = reader.GetPageSize(pgNo).Width;
                    float pageHeight = reader.GetPageSize(pgNo).Height;

                    // Under content is drawn beneath the page's own content, so this opaque fill
                    // shows only where the page has no paint of its own.
                    under.SaveState();
                    under.SetColorFill(overlayColor);
                    under.Rectangle(0, 0, pageWidth, pageHeight);
                    under.Fill();
                    under.RestoreState();

                    // The over content is drawn on top at opacityLevel, tinting the whole page
                    // slightly; the graphics state is saved and restored so the fill settings stay
                    // local.
                    over.SaveState();
                    PdfGState gstate = new PdfGState();
                    gstate.FillOpacity = opacityLevel;
                    over.SetGState(gstate);
                    over.SetColorFill(overlayColor);
                    over.Rectangle(0, 0, pageWidth, pageHeight);
                    over.Fill();
                    over.RestoreState();
                }
            }

            pdfStamper.Close();
            reader.Close();

            return result;
        }

        //0-succ
        //1-read err
        private int BurstPdf(string strSrcFile, string password, string strBaseDstFileName, ref int nTotalPageCnt)
        {
            // Writes one new PDF per page of the source and advances nTotalPageCnt by the page
            // count; returns 1 only if the reader cannot be opened.
            int result = 0;

            PdfReader reader = null;
            try
            {
                if (password.Length > 0)
                {
                    reader = new PdfReader(strSrcFile, Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(strSrcFile);
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine(ee.Message);
                return 1;
            }

            int pages = reader.NumberOfPages;
            for (int pageIndex = 1; pageIndex <= pages; ++pageIndex)
            {
                string strDstFileName = strBaseDstFileName;
                // With nTotalPageCnt 5, pageIndex 2 and startnum 0, the default format gives
                // "_007"; no file extension is appended unless the format supplies one.
                string strPageLabel = String.Format(strNumformat, nTotalPageCnt + pageIndex + startnum);
                strDstFileName += strPageLabel;

                // Each page gets its own Document, writer and stream, and they are flushed by
                // document.Close at the end of the iteration.
                Document document = new Document(reader.GetPageSizeWithRotation(pageIndex));
                FileStream dstStream = new FileStream(strDstFileName, System.IO.FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, dstStream);
                document.AddCreator("EpxService");
                document.AddAuthor("EpxService PDF Output");

                document.Open();

                PdfContentByte cb = writer.DirectContent;

                PdfImportedPage page;

                try
                {
                    // Importing fails when the reader lacks the needed permissions; both streams
                    // are closed before ExcpetionPDFFullPermission is thrown, and it passes
                    // through DecryptInx uncaught.
                    page = writer.GetImportedPage(reader, pageIndex);
                }
                catch (Exception e)
                {
                    dstStream.Close();
                    reader.Close();
                    throw new ExcpetionPDFFullPermission(e.Message);
                }

                Rectangle boundbox = page.BoundingBox;
                float fLeft = 0;
                float fBottom = 0;

                float pageWidth = 0.0f, pageHeight = 0.0f;

                int nRotate = reader.GetPageRotation(pageIndex);
                // Shifting by 180 maps rotation 270 to 90, rotation 90 to -90, rotation 0 to -180
                // and rotation 180 to 0, which falls through to the last branch.
                nRotate = nRotate - 180;
                if (nRotate == 90)
                {
                    // Rotation 270 swaps the page width and height; the size is set before NewPage
                    // so it applies to the page about to be drawn.
                    document.SetPageSize(new Rectangle(page.Height, page.Width));
                    document.NewPage();

                    pageWidth = page.Height;
                    pageHeight = page.Width;

                    // Painted before AddTemplate so the opaque tint lies beneath the imported
                    // content, as the under layer does in DecryptPdf.
                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }

                    // The matrix (0,1,-1,0) turns the content a quarter turn and shifts it right
                    // by page.Height so it lands in the swapped page box.
                    cb.AddTemplate(page, 0, 1, -1, 0, page.Height - fLeft, -fBottom);

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        PdfGState gstate = new PdfGState();
                        gstate.FillOpacity = opacityLevel;
                        cb.SetGState(gstate);
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }
                }
                else if (nRotate == -90)
                {
                    document.SetPageSize(new Rectangle(page.Height, page.Width));
                    document.NewPage();

                    pageWidth = page.Height;
                    pageHeight = page.Width;

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }

                    // For rotation 90 the opposite quarter turn is used, shifted up by page.Width.
                    cb.AddTemplate(page, 0, -1, 1, 0, -fLeft, page.Width - fBottom);

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        PdfGState gstate = new PdfGState();
                        gstate.FillOpacity = opacityLevel;
                        cb.SetGState(gstate);
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }
                }
                else if (nRotate == -180)
                {
                    document.SetPageSize(new Rectangle(page.Width, page.Height));
                    document.NewPage();

                    pageWidth = page.Width;
                    pageHeight = page.Height;

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }

                    // Rotation 0 needs no transform: the identity matrix places the page as it is.
                    cb.AddTemplate(page, 1, 0, 0, 1, -fLeft, -fBottom);

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        PdfGState gstate = new PdfGState();
                        gstate.FillOpacity = opacityLevel;
                        cb.SetGState(gstate);
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }
                }
                else
                {
                    document.SetPageSize(new Rectangle(page.Width, page.Height));
                    document.NewPage();

                    pageWidth = page.Width;
                    pageHeight = page.Height;

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }

                    // Rotation 180 (and any value not matched above) is drawn turned by half a
                    // turn and shifted by the full width and height so it stays on the page.
                    cb.AddTemplate(page, -1, 0, 0, -1, page.Width - fLeft, page.Height - fBottom);

                    if (overlaymask == 1)
                    {
                        cb.SaveState();
                        PdfGState gstate = new PdfGState();
                        gstate.FillOpacity = opacityLevel;
                        cb.SetGState(gstate);
                        cb.SetColorFill(overlayColor);
                        cb.Rectangle(0, 0, pageWidth, pageHeight);
                        cb.Fill();
                        cb.RestoreState();
                    }
                }

                document.Close();
            }

            reader.Close();

            // Lets the caller's counter continue numbering in the next call.
            nTotalPageCnt += pages;

            return result;
        }

        public string inxpath;
        public string password;
        public string dstInxpath;

        /// <summary>
        /// Only 1 turns the tint overlay on, in both the decrypt and split paths.
        /// </summary>
        public int overlaymask;

        public bool singlePage;

        public int startnum;
        public string strNumformat;

        /// <summary>
        /// Light tint: 5% black in CMYK, used both for the opaque under-fill and for the faint
        /// over-fill.
        /// </summary>
        CmykColor overlayColor = new CmykColor(0.00f, 0.00f, 0.00f, 0.05f);
        /// <summary>
        /// Fill opacity for the top layer, on a 0 to 1 scale.
        /// </summary>
        float opacityLevel = (float)0.05;

        /// <summary>
        /// Count read from the manifest's Num attribute; entries found are collected in
        /// m_strSplitFileList, which is only added to, so a second DecryptInx call on the same
        /// object also handles the first call's files.
        /// </summary>
        private int m_nFileNum;
        private int m_nEncrypt;
        private List<string> m_strSplitFileList;
    }
}
