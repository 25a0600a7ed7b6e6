using System;
using System.IO;
using System.Drawing.Drawing2D;

using System.Collections;
using System.Xml;

using iTextSharp.text;
using iTextSharp.text.pdf;
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Summary description for PDFNormalize.
	/// </summary>
	public class PDFNormalize
	{
		
		// original path of pdf file
		private string path;

        private string password; // password for opening the source pdf file
		
		// the type of pdf box, for example,media,clop,bleed,trim and art
		private int bboxtype;

        // destination path, output pdf file saved in dstpath
		private string dstpath;

        // password for secure pdf file, used to ouput the pdf file with encrypt
		public string passwordout;

        private string breaksignal;

        // commend Bleed.xml, 将Bleed.xml中的信息交给Bleed对象
		Bleed bleed;

		public PDFNormalize(XmlNode root)
        {

            this.path = "";
            this.password = "";
            this.dstpath = "";
            this.passwordout = "";
            this.bboxtype = PageBBoxType.MEDIA_BOXTYPE;
            this.breaksignal = "";

            // 解析 Preprocess.xml的内容到对象

     		XmlNode file = root["FileName"];
            if (file == null)
            {
                // 还没有打开或创建pdf文件就往外抛出异常
                throw new Exception("PDFNormalize: FileName Node is empty\n");
            }
            XmlElement elem = (XmlElement)file;
      
            if(elem.HasAttribute("path"))
            {
                path = elem.GetAttribute("path"); // get path of pdf file
            }
    
            // A missing path attribute leaves path empty, and that also fails this check.
            if(!File.Exists(path))
            {
                throw new Exception("PDFNormalize: pdf file is not exist\n");
            }

            if(elem.HasAttribute("password"))
            {
                password = elem.GetAttribute("password"); // get password of pdf file
            }

			if(elem.HasAttribute("dstpath"))
			{
				dstpath = elem.GetAttribute("dstpath");
			}
			// The output path is required. Leaving it out is an error rather than an in-place
			// overwrite.
			if(dstpath.Length == 0)
			{
				// 还没有打开或创建pdf文件就往外抛出异常
				throw new Exception("PDFNormalize: dst pdf file is not exist\n");				
			}


			if(elem.HasAttribute("passwordout"))
			{
                passwordout = elem.GetAttribute("passwordout");
			}

            if(elem.HasAttribute("bboxtype"))
            {
                string str_type;
                str_type = elem.GetAttribute("bboxtype");
                // int.Parse throws on non-numeric text. Values other than the PageBBoxType
                // constants fall back to the crop box.
                bboxtype = int.Parse(str_type);
            }

            if(elem.HasAttribute("breaksignal"))
            {
                breaksignal = elem.GetAttribute("breaksignal");
            }
   
			// Without a Bleed node, Normalize only copies the file unless a password is set.
			XmlNode bleednode = elem.SelectSingleNode("Bleed");
			if(bleednode != null)
			{
                bleed = new Bleed(bleednode);
            }

		}


		
        /// <summary>
        /// Returns 0 on success and -1 only when the plain copy fails. Read and import errors are
        /// thrown as exceptions.
        /// </summary>
        public int Normalize()
        {
            int nRet = 0; // succeed by default

            // With no passwords and no Bleed node, the file is copied byte for byte. A password of
            // either kind forces a rewrite with default Bleed settings, so the file can be
            // decrypted or encrypted.
            if (this.password.Length > 0 || this.passwordout.Length > 0)
            {
                // construct a Bleed object with default parameter
                if (null == this.bleed)
                {
                    this.bleed = new Bleed();
                }
            }
            else
            {
                // copy the file to dest folder,don't any process
                if (null == this.bleed)
                {
                    try
                    {
                        File.Copy(this.path, this.dstpath, true);
                    }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Trace.AutoFlush = true;
                        System.Diagnostics.Trace.Indent();
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                        System.Diagnostics.Trace.Unindent();

                        // A copy failure is reported through the return value and the trace, not
                        // by an exception.
                        nRet = -1;
                    }
                    return nRet;
                }
            }

            Document pdfDoc = new Document();
            // FileMode.Create truncates any existing file at dstpath before the source is even
            // opened.
            FileStream dstStream = new FileStream(this.dstpath, FileMode.Create);
            PdfWriter pdfWrite = PdfWriter.GetInstance(pdfDoc, dstStream);
            if(passwordout.Length > 0)
            {
                // The same value is used as both the user and the owner password.
                pdfWrite.SetEncryption(1, passwordout, passwordout, -1);
            }
            pdfDoc.AddCreator("EpxService");
            pdfDoc.AddAuthor("EpxService PDF Output");
            pdfDoc.Open();

            PdfContentByte cb = pdfWrite.DirectContent;       

            PdfReader reader;
			// catch the exception when the pdf file is encrypt
            try
            {
                if(password.Length > 0)
                {
                    // The password is passed to the reader as UTF-8 bytes.
                    reader = new PdfReader(this.path,System.Text.Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(this.path);
                }
            }
            catch(System.Exception e)
            { 
                // permission error
                dstStream.Close();
                // The output stream is closed before rethrowing, so the half-created destination
                // file is not left open.
                throw new ExcpetionPDFReadPermission(e.Message);
            }
            int totalPage = reader.NumberOfPages;

            // parse the pagerage script to page list
            ArrayList pageList = new ArrayList();
            ArrayList rangeList = null;

            if (this.bleed.bCustomPageRange)
            {
                rangeList = this.bleed.customPageList;
            }
            else if (this.bleed.bEvenOddPageRange)
            {
                rangeList = this.bleed.evenOddPageList;
            }


            foreach (object range in rangeList)
            {
                PageRangePair pagerange = (PageRangePair)range;
                // if the start page is > the total number of pages, we didn't support it
                // if the start page = 0, this is not allowed for bleed
                if (pagerange.nStart <= totalPage && pagerange.nStart > 0)
                {
                    if (pagerange.nEnd == -1) // the total page
                    {
                        pagerange.nEnd = totalPage; // 
                    }

                    // if the end page is > the total number of page
                    // just export the current page to end page
                    if (pagerange.nEnd > totalPage)
                    {
                        pagerange.nEnd = totalPage;
                    }

                    // if the pagerange is 0-0 then it's not allowed

                    // if illegal pagerange then just don't export this page
                    // if not the first page,if no illeagl pagerange, then the pitch wouldn't be wrong
                    if (pagerange.nStart <= pagerange.nEnd)
                    {
                        if (pagerange.nStart == pagerange.nEnd)
                        {
                            pageList.Add(pagerange.nStart);
                        }
                        else
                        {
                            for (int index = pagerange.nStart; index <= pagerange.nEnd; index++)
                            {
                                pageList.Add(index);
                            }
                        }
                    }
                }
            }

            // if the result page list is empty, just throw a exception
            if (pageList.Count == 0)
            {
                throw new System.Exception("No legal page range specified!\n");
            }


            int nTotalMarkNum = 0;
            PdfDocument pdfDocument = pdfWrite.PdfDocument;
            PdfArray parray2 = null; // pdfarray use for pre-separation
            pdfDocument.EndPreSeparatedPage();
            bool bPresDocBegin = false; // Is the Separation document is been created
            // get the page number from the result array
            // and copy the page to new document
            foreach (object o in pageList)
            {
                int pageNumber = (int)o;
                nTotalMarkNum += 1;

                int userunit = reader.GetPageUserUnit(pageNumber);

                // iTextSharp.text Rectangle
                Rectangle orignCrop = null;
                Rectangle orignTemplateCrop = null;

                PdfImportedPage page;
                try
                {
				    page = pdfWrite.GetImportedPage(reader, pageNumber);
                    orignTemplateCrop = page.BoundingBox;

                    if (this.bboxtype == PageBBoxType.MEDIA_BOXTYPE) // media box
                    {
                        orignCrop = reader.GetBoxSize(pageNumber, "media");
                    }
                    else if (this.bboxtype == PageBBoxType.CROP_BOXTYPE) // crop box
                    {
                        orignCrop = reader.GetBoxSize(pageNumber, "crop");
                    }
                    else if (this.bboxtype == PageBBoxType.BLEED_BOXTYPE) // bleed box
                    {
                        orignCrop = reader.GetBoxSize(pageNumber, "bleed");
                    }
                    else if (this.bboxtype == PageBBoxType.ART_BOXTYPE) // art box
                    {
                        orignCrop = reader.GetBoxSize(pageNumber, "art");
                    }
                    else if (this.bboxtype == PageBBoxType.TRIM_BOXTYPE) // trim box
                    {
                        orignCrop = reader.GetBoxSize(pageNumber, "trim");
                    }

                    // Normally return a crop box
                    if (orignCrop == null)
                    {
                        // Unknown bboxtype values and pages without the requested box fall back to
                        // the crop box, then to the media box.
                        orignCrop = reader.GetBoxSize(pageNumber, "crop");
                        if (orignCrop == null)
                        {
                            orignCrop = reader.GetBoxSize(pageNumber, "media");
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // permission error
                    dstStream.Close();
                    reader.Close();
                    // A page that cannot be imported closes both the output and the reader before
                    // rethrowing.
                    throw new ExcpetionPDFFullPermission(ex.Message);
                }

                // the new bleed distance
                float newBleedLeft = 0;
                float newBleedRight = 0;
                float newBleedTop = 0;
                float newBleedBottom = 0;

                if (this.bleed.bCustomPageRange)
                {
                    newBleedLeft = this.bleed.bleed1_left;
                    newBleedRight = this.bleed.bleed1_right;
                    newBleedTop = this.bleed.bleed1_top;
                    newBleedBottom = this.bleed.bleed1_bottom;
                }
                else if (this.bleed.bEvenOddPageRange)
                {
                    // Even and odd are counted by position in the output list, not by source page
                    // number. For example, with the list 3,4,5, source page 4 is second and gets
                    // bleed2.
                    if (nTotalMarkNum % 2 == 0) // even numbers of page
                    {
                        newBleedLeft = this.bleed.bleed2_left;
                        newBleedRight = this.bleed.bleed2_right;
                        newBleedTop = this.bleed.bleed2_top;
                        newBleedBottom = this.bleed.bleed2_bottom;
                    }
                    else
                    {
                        newBleedLeft = this.bleed.bleed1_left;
                        newBleedRight = this.bleed.bleed1_right;
                        newBleedTop = this.bleed.bleed1_top;
                        newBleedBottom = this.bleed.bleed1_bottom;
                    }

                }

                // UserUnit is a parameter information in PDF which describes spaces
     		    // In fact pdf page size is UserUnit * PdfPageSize.So we should calculate the true size of pdf page:
                // the true size of pdf page is UserUnit * original pdf page size.
                if(userunit > 1)
                   orignCrop = new Rectangle (orignCrop.Left * userunit,orignCrop.Bottom *userunit,orignCrop.Right * userunit,orignCrop.Top * userunit);

                // 计算最后页面大的宽度和高度 
                // what's the origin page size
                float orignWidth = orignCrop.Width;
                float orignHeight = orignCrop.Height;
				
    			int pageRotation = reader.GetPageRotation(pageNumber);
                // 将方向调顺时针正确方向
                pageRotation = 360 - pageRotation;
                if(pageRotation == 360) // make 360 -> 0
                {
                    pageRotation = 0;
                }


                float newPageWidth = 0f;
                float newPageHeight = 0f;
                if ((pageRotation == 0) || (pageRotation == 180))
                {
                    newPageWidth = orignCrop.Width;
                    newPageHeight = orignCrop.Height; 
                    newPageWidth += (newBleedLeft + newBleedRight);
                    newPageHeight += (newBleedTop + newBleedBottom);
                }
                else if ((pageRotation == 90) || (pageRotation == 270))
                    {
                        newPageWidth = orignCrop.Height;
                        newPageHeight = orignCrop.Width;                      
		                newPageWidth += (newBleedLeft + newBleedRight);
		                newPageHeight += (newBleedTop + newBleedBottom);               
                    }
                // indicate the new rotation of page
                int newRotation = 0;
                // Codes 1 to 3 always add a turn. Codes 4 and 5 add 90 only when the page has the
                // wrong orientation. Any other value leaves the orientation unchanged.
                if(this.bleed.rotate == 2) // rotate 180
                {
                    pageRotation += 180;
                    newRotation = 180;
                }
                else if(this.bleed.rotate == 1) // rotate 90
                {
                    pageRotation += 90;
                    newRotation = 90;
                }
                else if(this.bleed.rotate == 3) // rotate 270
                {
                    pageRotation += 270;
                    newRotation = 270;
                }
                else if(this.bleed.rotate == 4) // auto horizontal
                {
                    // 页面高宽 求后高大于宽
                    if(newPageWidth > newPageHeight)
                    {
                        pageRotation += 90;
                        newRotation = 90;
                    }
                }
                else if(this.bleed.rotate == 5) // auto vertical
                {
                    // 页面高宽 求后为宽大于高
                    if (newPageHeight > newPageWidth)
                    {
                        pageRotation += 90;
                        newRotation = 90;
                    }
                }

                // A single subtraction is enough because at most 270 was added to a value below
                // 360. For example, 270 + 90 gives 0.
                if(pageRotation >= 360)
                {
                    pageRotation -= 360;
                }


                // if pdf rotate ,scale width and height
                if (pageRotation == 90 || pageRotation == 270)
                {
                    float tmpHeight = orignWidth;
                    orignWidth = orignHeight;
                    orignHeight = tmpHeight;
                }
                if (newRotation == 90 || newRotation == 270)
                {
                    float tmpHeight = newPageWidth;
                    newPageWidth = newPageHeight;
                    newPageHeight = tmpHeight;
                }

                pdfDoc.SetPageSize(new iTextSharp.text.Rectangle(newPageWidth, newPageHeight));
                pdfDoc.NewPage();
 

                #region handle preSeparation
                // Consecutive pages whose page is found in parray2 share one pre-separated block.
                // A page outside it starts a new block, and a page without a name ends the open
                // block.
                string prefixName = reader.GetPagePreSeparationName(pageNumber);
				if(prefixName.Length != 0)
				{         
					if(bPresDocBegin ==false)
					{
						bPresDocBegin = true;
						pdfDocument.BeginPreSeparatedPage();
						parray2 = reader.GetPagePreSeparationPageArray(pageNumber);              
					}
					else
					{
						PrIndirectReference refPage = reader.GetPageOrigRef(pageNumber);
						if(false == PDFToolBox.IsInDirectObjExist(refPage,parray2))
						{
							pdfDocument.EndPreSeparatedPage();
							pdfDocument.BeginPreSeparatedPage();
							parray2 = reader.GetPagePreSeparationPageArray(pageNumber);
						}
					}            
                
					pdfDocument.SetSeparationInfo(new PdfString(prefixName));            
				}
				else
				{
					if(bPresDocBegin == true)
					{
						bPresDocBegin = false;
						pdfDocument.EndPreSeparatedPage();
					}
				}

				#endregion
					  
                #region calculate matrix for page template
				// NOTE: The matrix's y axis is contrary with we called must card, 
				// because the unit of the matrix coordinate in pdf standard is 1 point in screen.
				// In short, in matrix, right is x axis, down is y axis.
                
            
				// 对已经上下翻转后的原始页面内容旋转后使其平放（方向调正）
				float a = 0;
                float b = 0;
                if (pageRotation == 90)
                {
                    a = 0;
                    b = 1;
                }
                else if (pageRotation == 180)
                {
                    a = -1;
                    b = 0;
                }
                else if (pageRotation == 270)
                {
                    a = 0;
                    b = -1;
                }
                else
                {
                    a = 1;
                    b = 0;
                }

                // notice : System.Drawing.Drawing2D.Matrix's coordinate use the left-top of image as [0;1;1;0].
                // NOT helpful to pdf template.
                // you can use viriable "tmp" to see what will be display
                Matrix tmp  = null;
                float tmpLeft = 0f;
                float tmpTop = 0f;

                tmp = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
                
                // 求旋转后位置 A页面的左上角坐标在新坐标系中的位置
                float bleedOffX = 0f;
                float bleedOffY = 0f;  //出血偏移距离
                if (newRotation == 90)
                {
                    // For each added rotation, this picks the source bleed side that becomes the x
                    // and y offset of the content.
                    bleedOffX = newBleedTop;
                    bleedOffY = newBleedLeft;
                }
                else if (newRotation == 180)
                {
                    bleedOffX = newBleedRight;
                    bleedOffY = newBleedTop;
                }
                else if (newRotation == 270)
                {
                    bleedOffX = newBleedBottom;
                    bleedOffY = newBleedRight;
                }
                else
                {
                    bleedOffX = newBleedLeft;
                    bleedOffY = newBleedBottom;
                }
                
				// This is the centre of the clipped area on the new page. The rotation in the
				// matrix is done around it.
				tmpLeft = orignWidth / 2 + bleedOffX;// offset point to up for movedown
				tmpTop = orignHeight / 2 + bleedOffY;// offset point to right for move left

				float offsetx = 0;
				float offsety = 0;

				//计算文档左上角点偏离attributebox区域左上角点的位置（得到x和y的偏移量）
				offsetx = orignCrop.Left - orignTemplateCrop.Left ; // In fact , just offset the left of media box and crop box
                
				offsety = orignCrop.Bottom - orignTemplateCrop.Bottom;//
				

				// Matrix.Multiply prepends by default, so points pass through these steps from the
				// last one back: scale by userunit, move the chosen box's centre to the origin,
				// turn by (a, b), then move to tmpLeft/tmpTop. For example, with no rotation, a
				// 600x800 box whose corner matches the template's, and bleed left 10 and bottom
				// 20, the net result is a shift of (10, 20).
				tmp.Multiply(new Matrix(a, b, -b, a, tmpLeft, tmpTop));
                
				// 使用坐标平移方式 讲该文档左上角点移到和pageattributebox左上点对齐
				tmp.Multiply(new Matrix(1f, 0f, 0f, 1f,
					-orignCrop.Width / 2 - offsetx,
					-orignCrop.Height / 2 - offsety));

				if(userunit > 1)
				    tmp.Multiply(new Matrix(userunit, 0f, 0f, userunit, 0f, 0f));

				float[] vals = tmp.Elements;
                #endregion
				cb.SaveState();

				// The clip is the chosen box's size placed at the bleed offset. Template content
				// outside that box is hidden, and the bleed margins stay blank.
				cb.Rectangle(bleedOffX,bleedOffY, orignWidth, orignHeight);
  				cb.Clip();
				cb.NewPath();
                
				cb.AddTemplate(page, vals[0], vals[1], vals[2], vals[3], vals[4], vals[5]);
				cb.RestoreState();
                // The signal file is checked after each page is written. Creating it stops the
                // loop, and the document is still closed with the pages written so far.
                if(this.breaksignal.Length > 0 && File.Exists(this.breaksignal))
                {
                    // break now
                    break;
                }
            }
            pdfDoc.Close();

            // Release Resource
            reader.Close();

            return nRet;
        }
	}

}
