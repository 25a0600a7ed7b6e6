using System;
using System.IO;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Summary description for PDFDeletePages.
	/// </summary>
	public class PDFDeletePages
	{
		
		// ----------------------------------------------
		// info about source pdf
        // 
        private string path;

		// the password for open the source pdf file
		private string password;

		// the type of the page range
		public int rangetype;
        // notice:the page range lists the pages to delete.
		// supported specifications:
		// 1. n1-n2 (n1<=n2)
		// 2. n1-n2;n3-n4 (n1<=n2,n3<=n4)
		// 3. n1;n3-n4
	    // notice:the page nubmer begin with 1,the total page is start from 1 too.
		// n1--1 means from n1 to the last page.
		public string pagerange;

		// -----------------------------------------------
		// destination pdf 
        // 
        string dstpath;

		// the password to encrypt the pdf file
		public string passwordout;

        // ---------------------------------------------
        // specify the deleted pages
        // the deleted page are assigned by page range(type and value)
        //
        public bool bCustomPageRange;
        public ArrayList customPageList;
        public bool bEvenOrOddPageRange;
        public bool bEvenPage; // true -> even page;false -> odd page
        public bool bMultipleTimesPageRange;
        public int nMultipleNumber; // the page will be remove according this number for n times

		/// <summary>
		/// Parses the range here, once, so DeletePages only has to read pages. path must name an
		/// existing file and dstpath must be non-empty, or this throws before any PDF is opened.
		/// </summary>
		public PDFDeletePages(XmlNode root)
		{
            this.path = "";
            this.password = "";
            this.dstpath = "";
            // With no pagerange attribute, only the first page is deleted.
            this.rangetype = PageRangeType.PageRangeType_Custom;
            // Notice this pagerange means the deleted pages
            this.pagerange = "1";
            this.passwordout = "";


	        XmlNode file = root["FileName"];
            if(file == null)
			{
                // 还没有打开或创建pdf文件就往外抛出异常
				throw new Exception("PDFDeletePages: FileName Node is empty\n");
			}

            XmlElement elem = (XmlElement)file;

            if(elem.HasAttribute("path"))
            {
                path = elem.GetAttribute("path");
            }
            if(!File.Exists(path))
            {
                throw new Exception("PDFDeletePages: pdf file is not exist\n");
            }

            if(elem.HasAttribute("password"))
            {
                this.password = elem.GetAttribute("password");
            }

            if(elem.HasAttribute("rangetype"))
            {
                string str_rangetype = elem.GetAttribute("rangetype");
                rangetype = int.Parse(str_rangetype);
            }

            if(elem.HasAttribute("pagerange"))
            {
                pagerange = elem.GetAttribute("pagerange");
            }

            // if the rangetype and pagerage is illegal
            // we change it to a legal one
            // rangetype = 0 and pagerange = "1"
            if (false == PageRangeType.IsValidPageRangeType(rangetype)) 
            {
                // this two value is wrong
                rangetype = PageRangeType.PageRangeType_Custom; // set default rangetype , single image
                pagerange = "1"; // set default pagerange , first image
            }

            // 在构造函数中就进行解析
            // 以前是在函数调用过程中进行解析
            ConfigProperty();

			if(elem.HasAttribute("dstpath"))
			{
				dstpath = elem.GetAttribute("dstpath");
			}
			if(dstpath.Length == 0)
			{
				// 还没有打开或创建pdf文件就往外抛出异常
				throw new Exception("PDFDeletePages: dst pdf file is not exist\n");				
			}


			if(elem.HasAttribute("passwordout"))
			{
				passwordout = elem.GetAttribute("passwordout");
			}
		}


		public int DeletePages()
		{
			int nRet = 0;
            
            // if the delete pages parameter is illegal
            // copy the file to destination folder and don't need to delete pages
            // The default return value is succeed
            bool bCopyAll = false;
            
            string filepath = path;
            PdfReader reader;
            try
            {
                // The source is opened even when it will only be copied, so an unreadable file or
                // a wrong password throws ExcpetionPDFReadPermission instead of being copied.
                if(password.Length > 0)
                {
                    reader = new PdfReader(filepath,System.Text.Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(filepath);
                }
            }
            catch(System.Exception e)
            { 
                // permission error.
                throw new ExcpetionPDFReadPermission(e.Message);
            }  
            int totalPage = reader.NumberOfPages;
            // Stays null except for custom ranges; IsDeletedPages accepts null.
            Dictionary<int, int> pageList = null;
			if(this.bCustomPageRange == true)
			{
                // Optimize: Use Dictionary<int,int> replace the ArrayList
                // this occupy more memory                
				// construct the number array from range object array
				pageList = new Dictionary<int,int>();

				// Used as a set keyed by page number, so overlapping ranges delete each page once.
				// With 10 pages, "8-20;0-2;3" deletes 3, 8, 9 and 10: 8-20 is clamped and 0-2 is
				// dropped because it starts at 0.
				foreach(object range in customPageList)
				{
					PageRangePair pagerange = (PageRangePair)range;
					// if the start page is > the total number of pages, we didn't support it
					// if the start page = 0, this is not allowed
					if(pagerange.nStart <= totalPage && pagerange.nStart > 0)
					{
                        if(pagerange.nEnd == -1) // the total page
                        {
                            pagerange.nEnd = totalPage; // 
                        }

						// if the end page is > the total number of page
						// just export the current page to end page
						if(pagerange.nEnd > totalPage)
						{
							pagerange.nEnd = totalPage;
						}

						// if the pagerange is 0-0 then it's not allowed
						
						// if illegal pagerange then just don't export this page
						// if not the first page,if no illeagl pagerange, then the pitch wouldn't be wrong
						if(pagerange.nStart <= pagerange.nEnd)
						{
							if(pagerange.nStart == pagerange.nEnd)
							{
								pageList[pagerange.nStart] = pagerange.nStart ;
							}
							else
							{
								for(int index = pagerange.nStart; index <= pagerange.nEnd; index++)
								{
									pageList[index] = index;
								}
							}
						}
					}
				}
                // Every range fell outside the document, so nothing would be deleted.
                if (0 == pageList.Count)
                {
                    bCopyAll = true;
                }
			}
			else if(bMultipleTimesPageRange == true)
			{
                // if the multiple number exceeds the page count,
                // just keep the file not change and output the same file.
				if(nMultipleNumber > totalPage)
				{
                    // No page number is a multiple of nMultipleNumber, so the output would equal
                    // the input.
                    bCopyAll = true;
				}
			}

            if (bCopyAll == false)
            {
                Document doc = new Document();
                FileStream dstStream = new FileStream(dstpath, FileMode.Create);
                PdfWriter pdfWrite = PdfWriter.GetInstance(doc, dstStream);
                // passwordout serves as both user and owner password; without it the output is not
                // encrypted.
                if (passwordout.Length > 0)
                {
                    pdfWrite.SetEncryption(1, passwordout, passwordout, -1);
                }
                doc.AddCreator("EpxService");
                doc.AddAuthor("EpxService PDF Output");
                doc.Open();

                PdfContentByte cb = pdfWrite.DirectContent;

                // Kept pages stay in their original order, each on a page of its own size.
                for (int i = 1; i <= totalPage; i++)
                {
                    if (IsDeletedPages(i, totalPage, pageList) == false)
                    {
                        PdfImportedPage page;
                        try
                        {
                            page = pdfWrite.GetImportedPage(reader, i);

                        }
                        catch (System.Exception ex)
                        {
                            // permission error.
                            dstStream.Close();
                            reader.Close();
                            throw new ExcpetionPDFFullPermission(ex.Message);
                        }
                        float width = page.Width;
                        float height = page.Height;
                        
                        Rectangle crop = page.BoundingBox;

                        float offx = 0;
                        float offy = 0;

                        // Shifting by 180 maps /Rotate 270 to 90, 90 to -90, 0 to -180 (unchanged)
                        // and 180 or any other value to the last branch. The rotation is drawn
                        // into the content so each page looks as it did.
                        int rotation = reader.GetPageRotation(i);
                        rotation -= 180;
                        if (rotation == 90)
                        {
                            // SetPageSize only affects the next page, so it is set before NewPage.
                            // Width and height swap for quarter turns.
                            doc.SetPageSize(new iTextSharp.text.Rectangle(height, width));
                            doc.NewPage();

                            cb.AddTemplate(page, 0f, 1f, -1f, 0f, height - offx, -offy);
                        }
                        else if (rotation == -90)
                        {
                            doc.SetPageSize(new iTextSharp.text.Rectangle(height, width));
                            doc.NewPage();

                            cb.AddTemplate(page, 0f, -1f, 1f, 0f, -offx, width - offy);
                        }
                        else if (rotation == -180)
                        {
                            doc.SetPageSize(new iTextSharp.text.Rectangle(width, height));
                            doc.NewPage();
                            
                            cb.AddTemplate(page, 1f, 0f, 0f, 1f, -offx, -offy);
                        }
                        else
                        {
                            doc.SetPageSize(new iTextSharp.text.Rectangle(width, height));
                            doc.NewPage();

                            cb.AddTemplate(page, -1f, 0f, 0f, -1f, width - offx, height - offy);
                        }
                    }
                }
                // When every page is deleted nothing has been drawn. Marking the page non-empty
                // lets Close write a blank page instead of throwing because the document has no
                // pages.
                pdfWrite.PageEmpty = false;
                doc.Close();
            }
            else
            {
                // copy the file to dest folder,don't any process
                try
                {
                    // Overwrites dstpath if it already exists.
                    File.Copy(path, dstpath, true);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.AutoFlush = true;
                    System.Diagnostics.Trace.Indent();
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    System.Diagnostics.Trace.Unindent();

                    // Only a failed copy returns -1; read and permission errors throw instead.
                    nRet = -1;
                }
            }
            

            reader.Close();            

			return nRet;
		}



        /// <summary>
        /// Sets exactly one mode flag from rangetype and pagerange. A pagerange that int.Parse
        /// rejects throws out of the constructor.
        /// </summary>
        private void ConfigProperty()
        {
            this.bCustomPageRange = false;
            this.bEvenOrOddPageRange = false;
            this.bMultipleTimesPageRange = false;
            // according to the rangetype of the page range
            // confige the various property of pagerange
            if (this.rangetype == PageRangeType.PageRangeType_Custom) // custom pages
            {
                this.bCustomPageRange = true;

                this.customPageList = new ArrayList();
                int nStart = 0;
                int nEnd = 0;
                string[] rangeArray = this.pagerange.Split(';');
                foreach (string str_single in rangeArray)
                {
                    // Only the first '-' splits the item, so "5--1" gives start 5 and end -1,
                    // which DeletePages reads as the last page.
                    int nIndex = str_single.IndexOf('-');
                    // just one page
                    if (nIndex == -1)
                    {
                        // Every item must be a number or number-number. An empty item, e.g. from a
                        // trailing ';', makes int.Parse throw.
                        nStart = int.Parse(str_single);
                        nEnd = nStart;
                    }
                    else
                    {
                        string str_start = str_single.Substring(0, nIndex);
                        string str_end = str_single.Substring(nIndex + 1);
                        nStart = int.Parse(str_start);
                        nEnd = int.Parse(str_end);
                    }

                    PageRangePair pair = new PageRangePair(nStart, nEnd);
                    this.customPageList.Add(pair);
                }
            }
            else if (this.rangetype == PageRangeType.PageRangeType_EvenOrOdd) // even or odd pages
            {
                this.bEvenOrOddPageRange = true;

                int pageNum = int.Parse(this.pagerange);
                // "1" deletes even pages; any other number deletes odd pages.
                this.bEvenPage = (pageNum == 1) ? true : false;

            }
            else if (this.rangetype == PageRangeType.PageRangeType_MultipleTimes) // multiple time pages
            {
                this.bMultipleTimesPageRange = true;
                int nPage = int.Parse(this.pagerange);
                // Without this floor, 1 would delete every page and 0 would divide by zero in
                // IsDeletedPages.
                if (nPage < 2)
                {
                    this.nMultipleNumber = 2;
                }
                else
                {
                    this.nMultipleNumber = nPage;
                }
            }
        }


        // parameter: pageList is a Dictionary object
        private bool IsDeletedPages(int nPageIndex, int nTotalNum, Dictionary<int,int> pageList)
        { 
            // Only the mode chosen by ConfigProperty is checked; page numbers are 1-based.
            bool bIsDelete = false;
            if (this.bCustomPageRange)
            {
                if (pageList != null && pageList.ContainsKey(nPageIndex))
                {
                    bIsDelete = true;
                }
            }
            else if (this.bEvenOrOddPageRange)
            {
                if (this.bEvenPage)
                {
                    if (nPageIndex % 2 == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if (nPageIndex % 2 != 0)
                    {
                        return true;
                    }
                }
            }
            else if (this.bMultipleTimesPageRange)
            {
                // For example, nMultipleNumber 3 on 10 pages deletes pages 3, 6 and 9.
                if ((nPageIndex % this.nMultipleNumber) == 0)
                {
                    return true;
                }
            }
           
            return bIsDelete;
        }

     }
}
