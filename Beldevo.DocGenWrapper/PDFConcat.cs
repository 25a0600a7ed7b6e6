/*
 * Merges the pages of several source PDFs into one output PDF, as set up by an XML element. The
 * constructor reads a DstFile element and SrcDir and/or SrcFile elements into settings objects and
 * builds one ordered list of source entries. Concat then opens the output writer and opens each
 * source at most once through a reader cache. For each page it works out the effective rotation,
 * sizes the output page, groups pre-separated pages, and builds a transform that places the
 * imported page. Concat stops early when a break-signal file appears, and it closes the shared
 * readers only after the document is closed.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using System.Drawing.Drawing2D;

using iTextSharp.text;
using iTextSharp.text.pdf;

/** 
 * Concatenates several PDF documents into one output PDF.
 */
namespace Beldevo.DocGenWrapper
{

    public class PDFConcat
	{
        /// <summary>
        /// Output settings read from the DstFile element. Concat reads its path, output password,
        /// fixed-size flag, page width and height, the four margins and the break-signal path.
        /// </summary>
        private PDFConcat_DstFile dstFile = null;
        /// <summary>
        /// Null when the root has no SrcDir child. Otherwise its file list is placed ahead of the
        /// explicit files in pdffiles.
        /// </summary>
        private PDFConcat_SrcDirList srcDir = null;
        /// <summary>
        /// Null when the root has no SrcFile child.
        /// </summary>
        private PDFConcat_SrcFileList srcFile = null;
        /// <summary>
        /// Sources in output order: directory entries first, then explicit entries. Concat casts
        /// every element to PDFConcat_SrcFile, so both source lists must hold that type.
        /// </summary>
        private System.Collections.ArrayList pdffiles = null;

        /** Constructs a Handler.
		* @param root The root element's node(List).
        * @exception Exception error in constructor
		*/
		public PDFConcat(XmlNode root)
		{
            // The XmlNode string indexer returns the first child element with that name, or null.
            // The null checks below turn a missing element into an exception.
            XmlNode dstFileNode = root["DstFile"];
            XmlNode srcDirNode = root["SrcDir"];
            XmlNode srcFileNode = root["SrcFile"];

            if (dstFileNode == null)
                throw(new Exception("PDFConcat: dstFileNode is empty\n"));
            // At least one source element must be present. Either one alone is enough.
            if (srcDirNode == null && srcFileNode == null)
                throw(new Exception("PDFConcat: srcDirNode and srcFileNode are empty\n"));



            this.dstFile = new PDFConcat_DstFile(dstFileNode);
            this.srcDir = null;
            if (srcDirNode != null)
                this.srcDir = new PDFConcat_SrcDirList(srcDirNode);
            this.srcFile = null;
            if (srcFileNode != null)
                this.srcFile = new PDFConcat_SrcFileList(srcFileNode);



            // The merged list keeps document order. If the same file comes from both sources, it
            // is imported twice but read through one cached reader.
            this.pdffiles = new System.Collections.ArrayList();    
            if (this.srcDir != null)
                this.pdffiles.AddRange(this.srcDir.pdfConcatFileList);
            if (this.srcFile != null)
                this.pdffiles.AddRange(this.srcFile.pdfConcatFileList);
            // Both elements can exist and still contribute nothing, for example a directory with
            // no matching files. That case fails here instead of producing an empty output.
            if (this.pdffiles.Count == 0)
                throw(new Exception("PDFConcat: no file found in directory or specified\n"));

		}


		/// <summary>
		/// Writes every page of every source into dstFile.path, one output page per source page, in
		/// list order. It returns 0 on every path that completes; failures surface as the
		/// exceptions thrown inside.
		/// </summary>
		public int Concat()
        {
            int iRet = 0;
            // Readers are keyed by source path, so a file listed more than once is parsed once.
            // Every reader stays open until the document has been closed.
            Dictionary<string, PdfReader> pdfReaders = new Dictionary<string, PdfReader>();//所有要处理文件的读入支持对象


            Document document = new Document();

            
            // FileMode.Create truncates an existing output file, so a failed run leaves a partial
            // or empty file at that path.
            FileStream dstStream = new FileStream(dstFile.path, FileMode.Create);
            PdfWriter writer = PdfWriter.GetInstance(document, dstStream);
            // Encryption is set before document.Open because the writer needs it before output
            // starts. The same string serves as both the user password and the owner password.
            if (dstFile.passwordout.Length > 0)
                writer.SetEncryption(1, dstFile.passwordout, dstFile.passwordout, -1);



            document.AddCreator("EpxService");
            document.AddAuthor("EpxService PDF Output");
            document.Open();
            PdfContentByte cb = writer.DirectContent;
            

            // In fixed mode this single size applies to every page; iText uses it from the next
            // NewPage onward. In flexible mode the size is reset per page below.
            if (dstFile.bFixedPageSize)
            {
                document.SetPageSize(new Rectangle(dstFile.width, dstFile.height));
            }

            // The writer's PdfDocument carries the pre-separation calls used for grouping pages
            // inside the loop.
            PdfDocument pdfDocument = writer.PdfDocument;//for separation
            foreach (object obj in pdffiles)
            {
                PDFConcat_SrcFile concatSrcFile = (PDFConcat_SrcFile)obj;

                String srcPdfFile = concatSrcFile.path;
                string password = concatSrcFile.password;
                PdfReader reader = null;
                // This is a cache hit for a path already opened by an earlier list entry.
                if (pdfReaders.ContainsKey(srcPdfFile))
                {
                    reader = pdfReaders[srcPdfFile];
                }
                else
                {
                    try
                    {
                        // A non-empty password is passed to PdfReader as UTF-8 bytes. An empty one
                        // opens the file without a password.
                        if (password.Length > 0)
                            reader = new PdfReader(srcPdfFile, Encoding.UTF8.GetBytes(password));
                        else
                            reader = new PdfReader(srcPdfFile);
                        pdfReaders[srcPdfFile] = reader;
                    }
                    catch (Exception e)
                    {
                        // If opening fails, the output stream and every reader opened so far are
                        // closed before the error is rethrown as ExcpetionPDFReadPermission. The
                        // document itself is not closed on this path.
                        dstStream.Close();
                        foreach (PdfReader openReader in pdfReaders.Values)
                            openReader.Close();
                        throw new ExcpetionPDFReadPermission(e.Message);
                    }
                }

                int PageNums = reader.NumberOfPages;
                PdfArray PreSeparationPageArray = null;
                // Any pre-separated group still open from the previous source file ends here.
                // Groups therefore never span two source files.
                pdfDocument.EndPreSeparatedPage();
                bool bPreSeparatedPageFlag = false;
                // The loop counter is advanced inside the body, so page runs 1..PageNums, the
                // 1-based numbering that iText readers expect.
                for (int page = 0; page < PageNums; )
                {
                    PdfImportedPage Page = null;
                    ++page;
                     try
                     {
                         Page = writer.GetImportedPage(reader, page);
                     }
                    catch (Exception ex)
                     {
                         dstStream.Close();
                         foreach (PdfReader openReader in pdfReaders.Values)
                             openReader.Close();
                         // Importing can fail when the source forbids it. This path does the same
                         // cleanup as the read failure but throws ExcpetionPDFFullPermission.
                         throw new ExcpetionPDFFullPermission(ex.Message);
                     }
                     float pw = Page.Width;
                     float ph = Page.Height;
                     // The page's /Rotate value is turned into the opposite direction. For
                     // example, /Rotate 90 gives pr = 270, and /Rotate 0 gives 360, which is
                     // folded back to 0.
                     int pr = reader.GetPageRotation(page);
                     pr = 360 - pr;//Concat_SrcFile中描述的是相反的旋转方向
                     if (pr == 360) pr = 0;

                     // rotate codes add an extra turn on top of the page's own rotation: 0 adds
                     // none, 1 adds 90, 4 adds 270 and 2 adds 180. Any other code is treated like
                     // 0.
                     if (concatSrcFile.rotate == 0)//保持原样
                     {
                     }
                     else if(concatSrcFile.rotate == 1)//顺90度
                     {
                         pr += 90;
                     }
                     else if (concatSrcFile.rotate == 4)//逆90度
                     {
                         pr += 270;
                     }
                     else if (concatSrcFile.rotate == 2)//180度
                     {
                         pr += 180;
                     }
                     // This keeps pr within 0..270. For example, /Rotate 90 gives 270, and code 1
                     // adds 90 to make 360, which wraps to 0 so the page is drawn upright.
                     if (pr >= 360) pr -= 360;
                     // A quarter turn swaps the footprint. After this, pw and ph are the width and
                     // height the page occupies on the output page, not the template's own size.
                     if (pr == 90 || pr == 270)
                     {
                         pw = Page.Height;
                         ph = Page.Width;
                     }

                     //换页
                     if (!dstFile.bFixedPageSize)
                     {
                         // In flexible mode the output page is the rotated footprint plus the
                         // margins. A 612x792 page with 20-point margins all round gives 652x832.
                         document.SetPageSize(new Rectangle(pw + dstFile.margin_left + dstFile.margin_right, ph + dstFile.margin_top + dstFile.margin_bottom));
                     }
                     // NewPage starts the page with the size just set. It must come after
                     // SetPageSize and before any drawing.
                     document.NewPage();
                    
                     // Consecutive pages with a non-empty pre-separation name are grouped. The
                     // first such page opens a group and records the page array it belongs to.
                     string preSeparationName = reader.GetPagePreSeparationName(page);
                     if (preSeparationName.Length != 0)
                     {
                         if (!bPreSeparatedPageFlag)
                         {
                             bPreSeparatedPageFlag = true;
                             pdfDocument.BeginPreSeparatedPage();
                             PreSeparationPageArray = reader.GetPagePreSeparationPageArray(page);
                         }
                         else
                         {
                             PrIndirectReference OrigRef = reader.GetPageOrigRef(page);
                             // A later named page starts a new group only when its original object
                             // reference is not in the current group's page array. Otherwise it
                             // stays in the open group.
                             if (!PDFToolBox.IsInDirectObjExist(OrigRef, PreSeparationPageArray))
                             {
                                 pdfDocument.EndPreSeparatedPage();
                                 pdfDocument.BeginPreSeparatedPage();
                                 PreSeparationPageArray = reader.GetPagePreSeparationPageArray(page);
                             }
                         }
                         pdfDocument.SetSeparationInfo(new PdfString(preSeparationName));
                     }
                     else
                     {
                        // An unnamed page ends any open group, so groups cover only unbroken runs
                        // of named pages.
                        if(bPreSeparatedPageFlag)
                        {
                            bPreSeparatedPageFlag = false;
                            pdfDocument.EndPreSeparatedPage();
                        }
                     }
                     float deltaX = 0;
                     float deltaY = 0;
                     // Flexible placement puts the page's centre at the centre of the area inside
                     // the margins, then rotates it there; no scaling is applied.
                     if (!dstFile.bFixedPageSize)//弹性页面大小
                     {
                         deltaX = 0;
                         deltaY = 0;
                         float width = pw;
                         float height = ph;
                         Matrix Mat = new Matrix(1, 0, 0, 1, 0, 0);
                         Rectangle BBox = Page.BoundingBox;
                         float offsetx = 0;
                         float offsety = 0;
                         // deltaX and deltaY are the centre of the area inside the margins on the
                         // output page, measured from its bottom-left corner. For pw 612 and a
                         // 20-point left margin, deltaX = 326.
                         deltaX = pw / 2 + dstFile.margin_left;
                         deltaY = ph / 2 + dstFile.margin_bottom;
                         if(pr==90)
                         {
                            // Multiply prepends by default, so the translation added second is
                            // applied to points first. The template is centred on the origin, then
                            // rotated and moved to (deltaX, deltaY). For pr 90 or 270, height and
                            // width hold the template's own width and height, because pw and ph
                            // were swapped earlier.
                            Mat.Multiply(new Matrix(0, 1, -1, 0, deltaX, deltaY));
                            Mat.Multiply(new Matrix(1, 0, 0, 1, -(height) / 2 - offsetx, -(width) / 2 - offsety));
                         }
                         else if(pr==270)
                         {
                            Mat.Multiply(new Matrix(0, -1, 1, 0, deltaX, deltaY));
                            Mat.Multiply(new Matrix(1, 0, 0, 1, -(height) / 2 - offsetx, -(width) / 2 - offsety));
                         }
                         else if(pr==180)
                         {
                            // A half turn keeps the footprint unswapped, so the centring uses
                            // width and height in their normal order.
                            Mat.Multiply(new Matrix(-1, 0, 0, -1, deltaX, deltaY));
                            Mat.Multiply(new Matrix(1, 0, 0, 1, -(width) / 2 - offsetx, -(height) / 2 - offsety));
                         } 
                         else
                         {
                            Mat.Multiply(new Matrix(1, 0, 0, 1, deltaX, deltaY));
                            Mat.Multiply(new Matrix(1, 0, 0, 1, -(width) / 2 - offsetx, -(height) / 2 - offsety));
                         }



                         // Elements returns m11, m12, m21, m22, dx, dy in that order. This matches
                         // the a, b, c, d, e, f parameters of AddTemplate.
                         float[] elements = Mat.Elements;
                         cb.AddTemplate(Page, elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);

                     }
                     else
                     {
                         // Fixed placement positions the page inside the content box of the
                         // constant output page according to the entry's aligntype. Most modes
                         // keep the page's natural size; the FIT modes scale it.
                         deltaX = 0;
                         deltaY = 0;
                         float shiftX = 0;
                         float shiftY = 0;

                         float X = 0;
                         float Y = 0;

                         float Width = 0;
                         float Height = 0;
                         float width = dstFile.width;
                         float left = dstFile.margin_left;
                         float right = dstFile.margin_right;
                         float height = dstFile.height;
                         float top = dstFile.margin_top;
                         float bottom = dstFile.margin_bottom;

                         // Cosine and sine of pr, limited to the four right angles. They build the
                         // same rotation matrices as the flexible branch.
                         float COS = 0;
                         float SIN = 0;
                         if (pr == 90)
                         {
                             COS = 0; SIN = 1;
                         }
                         else if (pr == 270)
                         {
                             COS = 0; SIN = -1;
                         }
                         else if (pr == 180)
                         {
                             COS = -1; SIN = 0;
                         }
                         else
                         {
                             COS = 1; SIN = 0;
                         }

                         Matrix Mat = new Matrix(1, 0, 0, 1, 0, 0);
                         Rectangle BBox = Page.BoundingBox;
                         float offsetx = 0;
                         float offsety = 0;
                         Width = pw;
                         Height = ph;
                         // Swapping again gives the template's own width and height. The centring
                         // translation works in template space, before rotation.
                         if (pr == 270 || pr == 90)
                         {
                             Width = ph;
                             Height = pw;
                         }
                         // deltaX and deltaY are the centre of the content box. On a 595x842 page
                         // with 20-point margins, deltaX = (595 - 40) / 2 + 20 = 297.5 and deltaY
                         // = (842 - 40) / 2 + 20 = 421.
                         deltaX = (width - left - right) / 2 + left;
                         deltaY = (height - top - bottom) / 2 + bottom;

                         int aligntype = concatSrcFile.aligntype;

                         switch (aligntype)
                         {
                             // The page is centred in the content box. Anything larger than the
                             // box is cut by the clip below.
                             case Align.CENTER:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2 - offsetx, -(Height) / 2 - offsety));
                                 break;
                             // Each edge mode first centres the page, then prepends a shift in
                             // template axes. Under 90 and 270 a vertical move on the output page
                             // becomes an x shift. Under 180, and for the negative axis under 270,
                             // the sign flips.
                             case Align.TOP:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     // This is the gap between the centred page's top and the top
                                     // margin. On an 842-high page with 20-point margins and a
                                     // 600-high page, shiftY = 842 - 421 - 300 - 20 = 101, which
                                     // puts the top edge at 822.
                                     shiftY = dstFile.height - deltaY - Height / 2 - dstFile.margin_top;
                                 }
                                 else if (pr == 90)
                                 {
                                     shiftX = dstFile.height - deltaY - Width / 2 - dstFile.margin_top;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftY = dstFile.height - deltaY - Height / 2 - dstFile.margin_top;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftX = dstFile.height - deltaY - Width / 2 - dstFile.margin_top;
                                     shiftX = -shiftX;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             // This mirrors TOP against the bottom margin. The upright case shifts
                             // down by the gap between the page's lower edge and margin_bottom.
                             case Align.BOTTOM:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                     shiftY = -shiftY;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                     shiftX = -shiftX;
                                 }
                                 else if(pr == 180)
                                 {
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             // This moves the page left by the gap between its left edge and
                             // margin_left. Under 90 and 270 the move goes into shiftY, because
                             // the template's y axis lies horizontally on the output page.
                             case Align.LEFT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                     shiftX = -shiftX;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                     shiftY = -shiftY;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             // This moves the page right until its edge meets the right margin.
                             // (width - deltaX) is the distance from the box centre to the page's
                             // right edge.
                             case Align.RIGHT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                     shiftX = -shiftX;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             // The corner modes apply both edge shifts from the matching TOP,
                             // BOTTOM, LEFT and RIGHT cases together, with the same per-rotation
                             // axis swaps and sign flips.
                             case Align.TOP_LEFT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                     shiftX = -shiftX;
                                     shiftY = height - deltaY - Height / 2 - top;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftX = height - deltaY - Width / 2 - top;
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                     shiftY = height - deltaY - Height / 2 - top;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftX = height - deltaY - Width / 2 - top;
                                     shiftX = -shiftX;
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                     shiftY = -shiftY;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             case Align.TOP_RIGHT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                     shiftY = height - deltaY - Height / 2 - top;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftX = height - deltaY - Width / 2 - top;
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                     shiftX = -shiftX;
                                     shiftY = height - deltaY - Height / 2 - top;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                     shiftX = height - deltaY - Width / 2 - top;
                                     shiftX = -shiftX;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             case Align.BOTTOM_LEFT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                     shiftX = -shiftX;
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                     shiftY = -shiftY;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                     shiftX = -shiftX;
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = deltaX - Width / 2 - dstFile.margin_left;
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                     shiftY = deltaX - Height / 2 - dstFile.margin_left;
                                     shiftY = -shiftY;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             case Align.BOTTOM_RIGHT:
                                 Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                 shiftX = 0; shiftY = 0;
                                 if (pr == 0)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                     shiftY = -shiftY;
                                 }
                                 if (pr == 90)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                     shiftX = -shiftX;
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                     shiftY = -shiftY;
                                 }
                                 else if (pr == 180)
                                 {
                                     shiftX = (width - deltaX) - Width / 2 - right;
                                     shiftX = -shiftX;
                                     shiftY = deltaY - Height / 2 - dstFile.margin_bottom;
                                 }
                                 else if (pr == 270)
                                 {
                                     shiftX = deltaY - Width / 2 - dstFile.margin_bottom;
                                     shiftY = (width - deltaX) - Height / 2 - right;
                                 }
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                 break;
                             // The page is scaled uniformly so that its rotated footprint fills
                             // the content width. With a 555-wide box and pw 612, the scale is
                             // about 0.907 and Height becomes about 718 for ph 792. The rotated
                             // and upright branches compute the same values.
                             case Align.FIT_HORIZONTAL://full width
                                 {
                                     float fXScale = 1;
                                     float fYScale = 1;
                                     if (pr == 90 || pr == 270)
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         fYScale = fXScale;
                                         Height = ph * fYScale;
                                     }
                                     else
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         fYScale = fXScale;
                                         Height = ph * fYScale;
                                     }
                                     Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                     if (pr == 90 || pr == 270)
                                     {
                                         // For a quarter turn, the scaled template's x extent is
                                         // Height, so Height comes first in the centring
                                         // translation. The scale is prepended after it and so
                                         // applies to points first.
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Height) / 2, -(Width) / 2));
                                         Mat.Multiply(new Matrix(fYScale, 0, 0, fXScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                     else
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                         Mat.Multiply(new Matrix(fXScale, 0, 0, fYScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                 }
                                 break;
                             // This is the vertical counterpart of FIT_HORIZONTAL: the uniform
                             // scale makes the rotated footprint fill the content height, and the
                             // width follows.
                             case Align.FIT_VERTICAL://full height
                                 {
                                     float fXScale = 1;
                                     float fYScale = 1;
                                     if (pr == 90 || pr == 270)
                                     {
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                         fXScale = fYScale;
                                         Width = pw * fXScale;
                                     }
                                     else
                                     {
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                         fXScale = fYScale;
                                         Width = pw * fXScale;
                                     }
                                     Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                     if (pr == 90 || pr == 270)
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Height) / 2, -(Width) / 2));
                                         Mat.Multiply(new Matrix(fYScale, 0, 0, fXScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                     else
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                         Mat.Multiply(new Matrix(fXScale, 0, 0, fYScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                 }
                                 break;
                             // Width and height are scaled separately to fill the whole content
                             // box, so the aspect ratio changes unless it already matches the box.
                             case Align.FIT://full width and height
                                 {
                                     float fXScale = 1;
                                     float fYScale = 1;
                                     if (pr == 90 || pr == 270)
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                     }
                                     else
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                     }
                                     Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                     if (pr == 90 || pr == 270)
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Height) / 2, -(Width) / 2));
                                         // Under a quarter turn the template's x axis lies
                                         // vertically on the output page. The vertical factor
                                         // therefore goes in the x slot of the scale matrix.
                                         Mat.Multiply(new Matrix(fYScale, 0, 0, fXScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                     else
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                         Mat.Multiply(new Matrix(fXScale, 0, 0, fYScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                 }
                                 break;
                             // The smaller of the two scales fits the page inside the content box
                             // with its aspect ratio kept. For a 555x802 box and a 612x792
                             // footprint, the scales are 0.907 and 1.013, so 0.907 is used.
                             case Align.FIT_AUTO://constraint width and height
                                 {
                                     float fXScale = 1;
                                     float fYScale = 1;
                                     float fScale = 1;
                                     if (pr == 90 || pr == 270)
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                         fScale = System.Math.Min(fXScale, fYScale);
                                         Width = pw * fScale;
                                         Height = ph * fScale;
                                     }
                                     else
                                     {
                                         Width = (float)(width - left - right);
                                         fXScale = ((float)Width) / pw;
                                         Height = (float)(height - top - bottom);
                                         fYScale = ((float)Height) / ph;
                                         fScale = System.Math.Min(fXScale, fYScale);
                                         Width = pw * fScale;
                                         Height = ph * fScale;
                                     }
                                     Mat = new Matrix(COS, SIN, -SIN, COS, deltaX, deltaY);
                                     if (pr == 90 || pr == 270)
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Height) / 2, -(Width) / 2));
                                         Mat.Multiply(new Matrix(fScale, 0, 0, fScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                     else
                                     {
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, -(Width) / 2, -(Height) / 2));
                                         Mat.Multiply(new Matrix(fScale, 0, 0, fScale, 0, 0));
                                         shiftX = 0; shiftY = 0;
                                         Mat.Multiply(new Matrix(1, 0, 0, 1, shiftX - offsetx, shiftY - offsety));
                                     }
                                 }
                                 break;
                             // An unlisted aligntype leaves the identity matrix plus a margin
                             // offset, so the page is drawn unrotated and unscaled.
                             default:
                                 Mat.Multiply(new Matrix(1, 0, 0, 1, dstFile.margin_left, dstFile.margin_top));
                                 break;
                         }

                         // The clip limits drawing to the content box, so pages that overflow it,
                         // as in CENTER with a large page, are cut at the margins. NewPath ends
                         // the clip path without painting it.
                         cb.Rectangle(dstFile.margin_left, dstFile.margin_bottom, dstFile.width - (dstFile.margin_left + dstFile.margin_right), dstFile.height - (dstFile.margin_top + dstFile.margin_bottom));
                         cb.Clip();
                         cb.NewPath();
                         float[] elements = Mat.Elements;
                         cb.AddTemplate(Page, elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);

                    }

                     // When a break-signal path is set and that file exists, importing stops after
                     // the current page. The outer check below then stops the remaining files.
                     if (dstFile.breaksignal.Length > 0)
                     {
                         if (File.Exists(dstFile.breaksignal))
                         {
                             break;
                         }
                     }
                }

                // This check also runs for files with no pages, so an existing signal file ends
                // the whole run. The document is still closed normally with the pages written so
                // far.
                if (dstFile.breaksignal.Length > 0)
                {
                    if (File.Exists(dstFile.breaksignal))
                    {
                        break;
                    }
                }
            }
			// The document is closed before the readers, because the writer copies imported page
			// data from them while finishing the file.
			document.Close();


            //释放所有对读入文件的支持
            Dictionary<string, PdfReader>.ValueCollection valueColl = pdfReaders.Values;
            // Each path was opened once, so closing the dictionary's values closes each reader
            // exactly once.
            foreach (PdfReader reader in valueColl)
            {
                if(reader!=null)
                reader.Close();
            }
            pdfReaders.Clear();

            return iRet;
		}

    }


}
