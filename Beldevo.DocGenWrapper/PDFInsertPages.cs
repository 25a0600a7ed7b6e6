/*
 * Builds a new PDF from a main file plus pages taken from other PDF files, as described by an XML
 * node. The constructor reads the main and output paths from a FileName element and turns each
 * SrcFile element into an InsertPagesObj. It files each one under before, middle or last by its
 * insertafterindex. InsertPages then writes the before group, then the main file's pages with
 * middle entries placed after the page they name, then the leftover middle entries and finally the
 * last group. Each source file is opened once and cached by path in insertFileDict, and every page
 * is copied through the same rotation mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    //insert pages from other pdf file
    public class PDFInsertPages
    {
        //src file info
        public string path;
        /// <summary>
        /// Password of the main file at path; an empty string opens the file without one.
        /// </summary>
        public string password;
        //dst file info
        public string dstpath;
        /// <summary>
        /// When non-empty, the output is encrypted with this string passed as both the user and the
        /// owner password.
        /// </summary>
        public string passwordout;
        /// <summary>
        /// Entries with insertafterindex 0, written before the main file's pages.
        /// </summary>
        private ArrayList insertPagesList_Before;
        /// <summary>
        /// Entries naming a page of the main file. The constructor sorts them by insertafterindex,
        /// and GetInsertPageObj removes them one by one while the main pages are written.
        /// </summary>
        private ArrayList insertPagesList_Middle;
        /// <summary>
        /// Entries with insertafterindex -1, written after everything else.
        /// </summary>
        private ArrayList insertPagesList_Last;
        /// <summary>
        /// Readers for every PDF opened during InsertPages, keyed by the exact path text. A path
        /// used more than once, including the main file's own path, shares one reader. Filled
        /// lazily, then closed and cleared at the end of InsertPages.
        /// </summary>
        private Dictionary<string, iTextSharp.text.pdf.PdfReader> insertFileDict;           //all insert pages file dict
        /// <summary>
        /// Reads all settings from root and fails early. It throws when the FileName child is
        /// missing, when its path is absent or names no existing file, when dstpath is empty, or
        /// when no SrcFile entry is kept.
        /// </summary>
        public PDFInsertPages(XmlNode root)
        {
            insertPagesList_Before = new ArrayList();
            insertPagesList_Middle = new ArrayList();
            insertPagesList_Last = new ArrayList();
            path = "";
            password = "";
            dstpath = "";
            passwordout = "";
            XmlNode filenameNode = root["FileName"];
            if (filenameNode == null)
            {
                throw new Exception("PDFInsertPages: FileName Node is empty\n");
            }
            XmlElement filenameElem = (XmlElement)filenameNode;
            if (filenameElem.HasAttribute("path"))
            {
                path = filenameElem.GetAttribute("path");
            }
            // A missing path attribute leaves path empty, which File.Exists reports as absent, so
            // that case also throws here.
            if (!File.Exists(path))
            {
                throw new Exception("PDFInsertPages: pdf file is not exist\n");
            }
            if (filenameElem.HasAttribute("password"))
            {
                password = filenameElem.GetAttribute("password");
            }
            if (filenameElem.HasAttribute("dstpath"))
            {
                dstpath = filenameElem.GetAttribute("dstpath");
            }
            if (filenameElem.HasAttribute("passwordout"))
            {
                passwordout = filenameElem.GetAttribute("passwordout");
            }
            if (dstpath.Length == 0)
            {
                throw new Exception("PDFInsertPages: dst pdf file is not exist\n");
            }
            // The XPath is relative to root, so only direct SrcFile children are matched.
            XmlNodeList list = root.SelectNodes("SrcFile");
            foreach (XmlNode node in list)
            {
                XmlElement elem = (XmlElement)node;
                string srcfile = "";
                // This local shadows the password field: it holds the source file's password, not
                // the main file's.
                string password = "";
                int rangetype = PageRangeType.PageRangeType_Custom;
                // Defaults when attributes are absent: page 1 only, inserted before the main
                // pages.
                string pagerange = "1";
                int insertafterindex = 0;
                string strTemp = "";
                // With no path attribute srcfile stays empty, File.Exists returns false and the
                // element is skipped without error.
                if (elem.HasAttribute("path"))
                {
                    srcfile = elem.GetAttribute("path");
                }
                //if not exist, isn't insert page from this src file
                if (File.Exists(srcfile))
                {
                    if (elem.HasAttribute("password"))
                    {
                        password = elem.GetAttribute("password");
                    }
                    if (elem.HasAttribute("rangetype"))
                    {
                        strTemp = elem.GetAttribute("rangetype");
                        // Non-numeric text makes int.Parse throw FormatException, which aborts the
                        // constructor.
                        rangetype = int.Parse(strTemp);
                    }
                    if (elem.HasAttribute("pagerange"))
                    {
                        pagerange = elem.GetAttribute("pagerange");
                    }
                    // An unknown range type also discards the given pagerange and falls back to
                    // page 1 only.
                    if (!PageRangeType.IsValidPageRangeType(rangetype))
                    {
                        rangetype = PageRangeType.PageRangeType_Custom;
                        pagerange = "1";
                    }
                    if (elem.HasAttribute("insertafterindex"))
                    {
                        strTemp = elem.GetAttribute("insertafterindex");
                        insertafterindex = int.Parse(strTemp);
                    }
                    // Any value other than 0 and -1 goes to the middle list, negative values
                    // included, and is matched against main page numbers.
                    if (0 == insertafterindex)
                    {
                        this.insertPagesList_Before.Add(new InsertPagesObj(srcfile, password, rangetype, pagerange, insertafterindex));
                    }
                    else if (-1 == insertafterindex)
                    {
                        this.insertPagesList_Last.Add(new InsertPagesObj(srcfile, password, rangetype, pagerange, insertafterindex));
                    }
                    else
                    {
                        this.insertPagesList_Middle.Add(new InsertPagesObj(srcfile, password, rangetype, pagerange, insertafterindex));
                    }
                }
            }
            if (0 == insertPagesList_Before.Count && 0 == insertPagesList_Middle.Count && 0 == insertPagesList_Last.Count)
            {
                throw new Exception("PDFInsertPages: No insert pages file Node exist!\n");
            }
            // Sort relies on InsertPagesObj.CompareTo, so entries are ordered by the page they
            // follow.
            this.insertPagesList_Middle.Sort();
        }
        /// <summary>
        /// insert pages
        /// </summary>
        /// <returns></returns>
        public int InsertPages()
        {
            // nRet is never changed, so the method returns 0; failures surface as exceptions
            // thrown from the helpers.
            int nRet = 0;
            //src file
            this.insertFileDict = new Dictionary<string, iTextSharp.text.pdf.PdfReader>();     //all insert pages file dict

            iTextSharp.text.Document pdfdoc = new iTextSharp.text.Document();
            // FileMode.Create creates the output file or truncates an existing one at dstpath.
            iTextSharp.text.pdf.PdfWriter writer =
                iTextSharp.text.pdf.PdfWriter.GetInstance(pdfdoc, new FileStream(dstpath, FileMode.Create));
            if (passwordout.Length > 0)
            {
                // The same passwordout string is given as both user and owner password.
                writer.SetEncryption(1, passwordout, passwordout, -1);
            }
            pdfdoc.AddCreator("EpxService");
            pdfdoc.AddAuthor("EpxService PDF Output");
            // The document must be open before any page is added. All pages are then drawn through
            // the writer's direct content.
            pdfdoc.Open();
            iTextSharp.text.pdf.PdfContentByte cb = writer.DirectContent;

            if (this.insertPagesList_Before.Count >= 0)
            {
                foreach (object o in insertPagesList_Before)
                {
                    InsertPagesObj insertPagesObj = (InsertPagesObj)o;
                    this.InsertPages(pdfdoc, writer, cb, insertPagesObj);
                }
            }
            // Writes the main file's pages, with matching middle entries after them. Each entry
            // this call uses is removed from insertPagesList_Middle.
            this.InsertMiddlePages(pdfdoc, writer, cb, this.path, this.password);           //insert src file pages
            // Entries still here matched no main page, for example an index above the page count
            // or a negative value other than -1. They are written after the main pages, in sorted
            // order.
            if (insertPagesList_Middle.Count > 0)
            {
                foreach (object o in insertPagesList_Middle)
                {
                    InsertPagesObj insertPagesObj = (InsertPagesObj)o;
                    this.InsertPages(pdfdoc, writer, cb, insertPagesObj);
                }
            }

            if (insertPagesList_Last.Count > 0)
            {
                foreach (object o in insertPagesList_Last)
                {
                    InsertPagesObj insertPagesObj = (InsertPagesObj)o;
                    this.InsertPages(pdfdoc, writer, cb, insertPagesObj);
                }
            }
            // Closing the document finishes the output. The readers are closed only afterwards,
            // because the writer copies imported page data from them while the document closes.
            pdfdoc.Close();

            //release resource
            Dictionary<string, iTextSharp.text.pdf.PdfReader>.ValueCollection pdfreaderlist = this.insertFileDict.Values;
            foreach (iTextSharp.text.pdf.PdfReader reader in pdfreaderlist)
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            this.insertFileDict.Clear();
            return nRet;
        }
        //insert page according insertPageobj
        private void InsertPages(iTextSharp.text.Document pdfdoc, iTextSharp.text.pdf.PdfWriter writer, iTextSharp.text.pdf.PdfContentByte cb,
            InsertPagesObj insertPagesObj)
        {
            // Writes the pages that one InsertPagesObj selects from its source file. The reader
            // comes from insertFileDict, or is opened and cached. A failure to open it is rethrown
            // as ExcpetionPDFReadPermission, and a failure to import a page as
            // ExcpetionPDFFullPermission, each keeping the inner message.
            iTextSharp.text.pdf.PdfImportedPage page;
            string fromfile = insertPagesObj.path;
            string frompassword = insertPagesObj.password;
            iTextSharp.text.pdf.PdfReader reader;
            bool bExist = this.insertFileDict.ContainsKey(fromfile);
            if (bExist)
            {
                reader = this.insertFileDict[fromfile];
            }
            else
            {
                try
                {
                    //insert src file 
                    if (frompassword.Length > 0)
                    {
                        // The password is passed to PdfReader as UTF-8 bytes.
                        reader = new iTextSharp.text.pdf.PdfReader(fromfile, Encoding.UTF8.GetBytes(frompassword));
                    }
                    else
                    {
                        reader = new iTextSharp.text.pdf.PdfReader(fromfile);
                    }
                    this.insertFileDict[fromfile] = reader;
                }
                catch (Exception e)
                {
                    throw new ExcpetionPDFReadPermission(e.Message);
                }
            }
            int nTotalPages = reader.NumberOfPages;
            // Only custom ranges get a list here. For the other modes AdjustPageRange returns null
            // and the loop further down filters the pages itself.
            ArrayList pageList = AdjustPageRange(insertPagesObj, reader);

            //custom page range
            if (insertPagesObj.bCustomPageRange)
            {
                if (pageList != null)
                {
                    foreach (object o in pageList)
                    {
                        // k is already limited to 1..page count by AdjustPageRange. A page listed
                        // twice, as in "1-3;2", is written twice.
                        int k = (int)o;
                        {
                            try
                            {
                                //index from 1
                                page = writer.GetImportedPage(reader, k);
                            }
                            catch (Exception e)
                            {
                                throw new ExcpetionPDFFullPermission(e.Message);
                            }

                            float pageWidth = page.Width;
                            float pageHeight = page.Height;

                            iTextSharp.text.Rectangle rect1 = page.BoundingBox;

                            // Both offsets are 0, so the translations in the AddTemplate calls
                            // below reduce to the page width, the page height or zero.
                            float nLeft = 0;
                            float nBottom = 0;


                            //pdf insert page rotation angle
                            float newWidth = 0.0F;
                            float newHeight = 0.0F;

                            //view page
                            int pageRotation = reader.GetPageRotation(k);
                            // Shifting by 180 maps rotation 0 to -180 (drawn as is), 90 to -90,
                            // 180 to 0 (the final else, a half turn) and 270 to 90. Any other
                            // value also lands in the final else.
                            pageRotation -= 180;
                            //swap 90
                            if (pageRotation == 90)
                            {
                                // Source rotation 270: width and height swap. The matrix
                                // (0,1,-1,0) with x offset equal to the page height maps (x,y) to
                                // (height-y, x), so a page 600 wide and 800 high fills an 800 by
                                // 600 output page.
                                newWidth = page.Height;
                                newHeight = page.Width;

                                // SetPageSize applies to the next page, so it has to come before
                                // NewPage for the new size to take effect.
                                pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                                pdfdoc.NewPage();
                                cb.AddTemplate(page, 0, 1, -1, 0, page.Height - nLeft, -nBottom);
                            }
                            //swap 270
                            else if (pageRotation == -90)
                            {
                                // Source rotation 90: the matrix (0,-1,1,0) with y offset equal to
                                // the page width maps (x,y) to (y, width-x), a quarter turn the
                                // other way. The output page is again height by width.
                                newWidth = page.Height;
                                newHeight = page.Width;

                                pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                                pdfdoc.NewPage();
                                cb.AddTemplate(page, 0, -1, 1, 0, -nLeft, page.Width - nBottom);
                            }
                            else if (pageRotation == -180)
                            {
                                //unchanged
                                newWidth = page.Width;
                                // Source rotation 0: identity matrix, page size kept.
                                newHeight = page.Height;

                                pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                                pdfdoc.NewPage();
                                cb.AddTemplate(page, 1, 0, 0, 1, -nLeft, -nBottom);
                            }
                            else
                            {
                                // Source rotation 180, or any unmatched value: (x,y) becomes
                                // (width-x, height-y), a half turn inside a page of the same size.
                                newWidth = page.Width;
                                newHeight = page.Height;

                                pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                                pdfdoc.NewPage();
                                cb.AddTemplate(page, -1, 0, 0, -1, page.Width - nLeft, page.Height - nBottom);
                            }
                        }
                    }
                }
            }
            else
            {
                //Even / Odd / Multiple Time
                for (int i = 1; i <= nTotalPages; i++)
                {
                    //index from 1
                    if ((insertPagesObj.bEvenOrOddPageRange &&
                        ((insertPagesObj.bEvenPage && (i % 2 == 0)) || (!insertPagesObj.bEvenPage && (i % 2 != 0)))) ||
                        (insertPagesObj.bMultipleTimesPageRange && (0 == i % insertPagesObj.nMultipleNumber)))
                    {
                        // Reached only when page i is selected. In even/odd mode its parity must
                        // match bEvenPage; in multiple mode i must be a multiple of
                        // nMultipleNumber. Example: 10 pages with nMultipleNumber 3 give pages 3,
                        // 6 and 9, while odd mode gives 1, 3, 5, 7 and 9.
                        try
                        {
                            //index from 1
                            page = writer.GetImportedPage(reader, i);
                        }
                        catch (Exception e)
                        {
                            throw new ExcpetionPDFFullPermission(e.Message);
                        }
                        float pageWidth = page.Width;
                        float pageHeight = page.Height;

                        iTextSharp.text.Rectangle rect1 = page.BoundingBox;

                        float nLeft = 0;
                        float nBottom = 0;


                        //pdf insert page rotation angle
                        float newWidth = 0.0F;
                        float newHeight = 0.0F;

                        //view page
                        int pageRotation = reader.GetPageRotation(i);
                        // Same rotation mapping as in the custom branch above: 270 and 90 swap
                        // width and height, 180 is turned half way, 0 is copied unchanged.
                        pageRotation -= 180;
                        //swap 90
                        if (pageRotation == 90)
                        {
                            newWidth = page.Height;
                            newHeight = page.Width;

                            pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                            pdfdoc.NewPage();
                            cb.AddTemplate(page, 0, 1, -1, 0, page.Height - nLeft, -nBottom);
                        }
                        //swap 270
                        else if (pageRotation == -90)
                        {
                            newWidth = page.Height;
                            newHeight = page.Width;

                            pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                            pdfdoc.NewPage();
                            cb.AddTemplate(page, 0, -1, 1, 0, -nLeft, page.Width - nBottom);
                        }
                        else if (pageRotation == -180)
                        {
                            //unchanged
                            newWidth = page.Width;
                            newHeight = page.Height;

                            pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                            pdfdoc.NewPage();
                            cb.AddTemplate(page, 1, 0, 0, 1, -nLeft, -nBottom);
                        }
                        else
                        {
                            newWidth = page.Width;
                            newHeight = page.Height;

                            pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                            pdfdoc.NewPage();
                            cb.AddTemplate(page, -1, 0, 0, -1, page.Width - nLeft, page.Height - nBottom);
                        }
                    }
                }
            }
        }
        //insert middle page
        private void InsertMiddlePages(iTextSharp.text.Document pdfdoc, iTextSharp.text.pdf.PdfWriter writer, iTextSharp.text.pdf.PdfContentByte cb, string srcpath, string srcpassword)
        {
            //Src file
            iTextSharp.text.pdf.PdfReader reader;
            // Writes every page of the main file. It uses the same cache and exception wrapping as
            // InsertPages, so a source entry with the same path shares this reader.
            string fromfile = srcpath;
            string frompassword = srcpassword;
            bool bExist = this.insertFileDict.ContainsKey(fromfile);
            if (bExist)
            {
                reader = this.insertFileDict[fromfile];
            }
            else
            {
                try
                {
                    //insert src file 
                    if (frompassword.Length > 0)
                    {
                        reader = new iTextSharp.text.pdf.PdfReader(fromfile, Encoding.UTF8.GetBytes(frompassword));
                    }
                    else
                    {
                        reader = new iTextSharp.text.pdf.PdfReader(fromfile);
                    }
                    this.insertFileDict[fromfile] = reader;
                }
                catch (Exception e)
                {
                    throw new ExcpetionPDFReadPermission(e.Message);
                }
            }
            int nTotalPages = reader.NumberOfPages;

            iTextSharp.text.pdf.PdfImportedPage page;
            // With no middle entries the pages are copied straight through. Otherwise the second
            // loop also checks, after each page, for entries that follow it.
            if (0 == this.insertPagesList_Middle.Count)
            {
                for (int i = 1; i <= nTotalPages; i++)
                {
                    try
                    {
                        //index from 1
                        page = writer.GetImportedPage(reader, i);
                    }
                    catch (Exception e)
                    {
                        throw new ExcpetionPDFFullPermission(e.Message);
                    }
                    float pageWidth = page.Width;
                    float pageHeight = page.Height;

                    iTextSharp.text.Rectangle rect1 = page.BoundingBox;

                    float nLeft = 0;
                    float nBottom = 0;


                    //pdf insert page rotation angle
                    float newWidth = 0.0F;
                    float newHeight = 0.0F;

                    //view page
                    int pageRotation = reader.GetPageRotation(i);
                    // Same rotation mapping as in InsertPages.
                    pageRotation -= 180;
                    //swap 90
                    if (pageRotation == 90)
                    {
                        newWidth = page.Height;
                        newHeight = page.Width;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 0, 1, -1, 0, page.Height - nLeft, -nBottom);
                    }
                    //swap 270
                    else if (pageRotation == -90)
                    {
                        newWidth = page.Height;
                        newHeight = page.Width;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 0, -1, 1, 0, -nLeft, page.Width - nBottom);
                    }
                    else if (pageRotation == -180)
                    {
                        //unchanged
                        newWidth = page.Width;
                        newHeight = page.Height;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 1, 0, 0, 1, -nLeft, -nBottom);
                    }
                    else
                    {
                        newWidth = page.Width;
                        newHeight = page.Height;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, -1, 0, 0, -1, page.Width - nLeft, page.Height - nBottom);
                    }
                }
            }
            else
            {
                for (int i = 1; i <= nTotalPages; i++)
                {
                    try
                    {
                        //index from 1
                        page = writer.GetImportedPage(reader, i);
                    }
                    catch (Exception e)
                    {
                        throw new ExcpetionPDFFullPermission(e.Message);
                    }
                    float pageWidth = page.Width;
                    float pageHeight = page.Height;

                    iTextSharp.text.Rectangle rect1 = page.BoundingBox;

                    float nLeft = 0;
                    float nBottom = 0;


                    //pdf insert page rotation angle
                    float newWidth = 0.0F;
                    float newHeight = 0.0F;

                    //view page
                    int pageRotation = reader.GetPageRotation(i);
                    pageRotation -= 180;
                    //swap 90
                    if (pageRotation == 90)
                    {
                        newWidth = page.Height;
                        newHeight = page.Width;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 0, 1, -1, 0, page.Height - nLeft, -nBottom);
                    }
                    //swap 270
                    else if (pageRotation == -90)
                    {
                        newWidth = page.Height;
                        newHeight = page.Width;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 0, -1, 1, 0, -nLeft, page.Width - nBottom);
                    }
                    else if (pageRotation == -180)
                    {
                        //unchanged
                        newWidth = page.Width;
                        newHeight = page.Height;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, 1, 0, 0, 1, -nLeft, -nBottom);
                    }
                    else
                    {
                        newWidth = page.Width;
                        newHeight = page.Height;

                        pdfdoc.SetPageSize(new iTextSharp.text.Rectangle(newWidth, newHeight));

                        pdfdoc.NewPage();
                        cb.AddTemplate(page, -1, 0, 0, -1, page.Width - nLeft, page.Height - nBottom);
                    }
                    // Several entries may name the same page. Each pass takes and removes one, so
                    // all of them are written after page i, and the loop ends once none remain.
                    while (true)
                    {
                        //insert pages after special page.
                        InsertPagesObj insertPagesObj = this.GetInsertPageObj(i);
                        if (null == insertPagesObj)
                        {
                            break;
                        }
                        this.InsertPages(pdfdoc, writer, cb, insertPagesObj);
                    }
                }
            }
        }
        /// <summary>
        /// Turns the custom pairs into a flat list of 1-based page numbers for this reader, or
        /// returns null for non-custom modes. A pair whose start lies outside 1..N is dropped. An
        /// end of -1 or beyond N becomes N, and a pair whose end is below its start adds nothing.
        /// Example with N = 10 and "3;5-7;8--1;12": 3, 5, 6, 7, 8, 9, 10, and 12 is dropped.
        /// </summary>
        private ArrayList AdjustPageRange(InsertPagesObj insertPagesObj, iTextSharp.text.pdf.PdfReader reader)
        {
            ArrayList AdjustList = null;
            //custom page range
            if (insertPagesObj.bCustomPageRange)
            {
                int totalPages = reader.NumberOfPages;
                AdjustList = new ArrayList();
                foreach (object o in insertPagesObj.customPageList)
                {
                    PageRangePair pageRangePair = (PageRangePair)o;
                    //startpage range [1, N]
                    if (pageRangePair.nStart <= totalPages && pageRangePair.nStart > 0)
                    {
                        if (-1 == pageRangePair.nEnd)
                        {
                            // The clamped end is written back into the pair itself, so the
                            // InsertPagesObj keeps the changed value.
                            pageRangePair.nEnd = totalPages;
                        }
                        if (pageRangePair.nEnd > totalPages)
                        {
                            pageRangePair.nEnd = totalPages;
                        }
                        if (pageRangePair.nStart <= pageRangePair.nEnd)
                        {
                            if (pageRangePair.nStart == pageRangePair.nEnd)
                            {
                                AdjustList.Add(pageRangePair.nStart);
                            }
                            else
                            {
                                for (int nPageIndex = pageRangePair.nStart; nPageIndex <= pageRangePair.nEnd; nPageIndex++)
                                {
                                    AdjustList.Add(nPageIndex);
                                }
                            }
                        }
                    }
                }
            }

            return AdjustList;
        }
        /// <summary>
        /// Returns the first middle entry whose insertafterindex equals nPageIndex and removes it
        /// from the list, or returns null when none matches. Removing null is then a no-op, since
        /// only InsertPagesObj instances are ever added to the list.
        /// </summary>
        private InsertPagesObj GetInsertPageObj(int nPageIndex)
        {
            InsertPagesObj pageObj = null;
            foreach (object o in insertPagesList_Middle)
            {
                InsertPagesObj c = (InsertPagesObj)o;
                if (c.insertafterindex == nPageIndex)
                {
                    pageObj = c;
                    break;
                }
            }
            this.insertPagesList_Middle.Remove(pageObj);
            return pageObj;
        }
    }
}
