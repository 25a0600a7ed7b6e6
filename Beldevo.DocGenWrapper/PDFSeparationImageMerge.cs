/*
 * Builds a PDF in which each placed page is made of one or more 1-bit TIFF images, each painted as
 * its own spot-color separation with a CMYK alternate and overprinted onto the others. A caller
 * runs Create once, then for each page CreatePage, DefineInternalImage for each separation, Place
 * and FinishPage, and finally Close. The separations of the current page live in
 * SeparationImageMap, which CreatePage clears. Place checks them through CheckValidImageList,
 * sizes the page from the first image's pixel size and resolution, and draws them with PlaceImage.
 * Page labels collect in pageLabels and are attached to the writer in Close, once a page has been
 * placed.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;

using iTextSharp.text;
using iTextSharp.text.pdf;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;
using Beldevo.Win32Wrapper;

namespace Beldevo.DocGenWrapper
{
    // Merge some separation tiff images to one PDF with Spot Color
    public class PDFSeparationImageMerge
    {
        private string strMergePdfFile;             // the merged pdf file name
        /// <summary>
        /// Set only when Create finishes without an exception; while it is false, CreatePage,
        /// DefineInternalImage and FinishPage return -1.
        /// </summary>
        private bool bCreated;                      // flag for if the pdf file are created

        // for pageLabel
        private string strPageLabel;
        /// <summary>
        /// Counts CreatePage calls and is appended to the label prefix, so the third page with
        /// prefix "P" is labeled "P3".
        /// </summary>
        private int nTotalPage;

        // for pdf file
        private float fPageWidth;
        /// <summary>
        /// Page size in points for the current page, set by Place and used by PlaceImage to stretch
        /// every image over the whole page.
        /// </summary>
        private float fPageHeight;
        private Document pdfdoc;
        private PdfWriter writer;
        private PdfContentByte cb;
        private PdfPageLabels pageLabels;
        /// <summary>
        /// Stays true until a Place call succeeds; Close uses it to choose between a placeholder
        /// paragraph and attaching the page labels.
        /// </summary>
        private bool bEmptyDoc = true;

        /// <summary>
        /// Separations of the current page keyed by image file path, so a file can be queued only
        /// once per page.
        /// </summary>
        private Dictionary<string, SeparationImage> SeparationImageMap;


        public PDFSeparationImageMerge()
        {
            strMergePdfFile = "";
            bCreated = false;

            strPageLabel = "";
            nTotalPage = 0;

            pdfdoc = null;
            writer = null;
            cb = null;
            pageLabels = null;
            fPageWidth = 0.0f;
            fPageHeight = 0.0f;

            SeparationImageMap = new Dictionary<string, SeparationImage>();
        }

        /// <summary>
        /// Opens the output file, overwriting any existing one, and opens the document for writing;
        /// returns 0 on success or -1 after tracing the exception. An empty password skips
        /// encryption, and a null one throws inside the try and is reported as -1.
        /// </summary>
        public int Create(string strPDFFileName, String strPassword)
        {
            int nResult = 0;

            strMergePdfFile = strPDFFileName;

            // init pdf
            try
            {
                pdfdoc = new Document();  
                writer = PdfWriter.GetInstance(pdfdoc, new FileStream(strMergePdfFile, FileMode.Create));

                // 加密
                if (strPassword.Length > 0)
                {
                    // The same string serves as both the user and the owner password.
                    writer.SetEncryption(1, strPassword, strPassword, -1);
                }

                pdfdoc.AddCreator("EpxService");
                pdfdoc.AddAuthor("EpxService PDF Output");

                pdfdoc.Open();

                writer.PdfVersion = PdfWriter.VERSION_1_7;
                // All later drawing goes straight onto this direct content rather than through the
                // document's layout flow.
                cb = writer.DirectContent;
                pageLabels = new PdfPageLabels();

                bCreated = true;
            }
            catch (Exception e)
            {
                bCreated = false;
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                nResult = -1;
            }

            return nResult;
        }

        /// <summary>
        /// Starts collecting a new page: the label becomes the prefix plus the running page count,
        /// and the previous page's separations are dropped. The PDF page itself is only added
        /// later, by Place.
        /// </summary>
        public int CreatePage(string pageLabel)
        {
            int nResult = 0;

            nTotalPage++;

            strPageLabel = pageLabel;
            strPageLabel += nTotalPage;

            SeparationImageMap.Clear();

            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }

            return nResult;
        }

        /// <summary>
        /// Queues one separation for the current page, with the four values as the spot color's
        /// CMYK alternate. Returns -1 if Create has not succeeded or the file is missing; an
        /// already queued path is ignored with 0 even if its name or alternates differ, so the
        /// first definition wins.
        /// </summary>
        public int DefineInternalImage(string strImageFile, string strSeparationName, float fAlterC, float fAlterM, float fAlterY, float fAlterK)
        {
            int nResult = 0;

            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }

            if (!System.IO.File.Exists(strImageFile))
            {
                Trace.WriteLine("The PDF Source File: {0} not exist!!!\n", strImageFile);
                return -1;
            }

            if (SeparationImageMap.ContainsKey(strImageFile))
            {
                // already exists, do not add
                return 0;
            }

            float[] altColors = new float[4]{fAlterC, fAlterM, fAlterY, fAlterK};
            SeparationImage newSeparationImage = new SeparationImage(strImageFile, strSeparationName, altColors);
            SeparationImageMap.Add(strImageFile, newSeparationImage);

            return nResult;
        }

        /// <summary>
        /// Turns the queued separations into one PDF page; any non-zero result from the checks or
        /// the drawing is passed back unchanged.
        /// </summary>
        public int Place()
        {
            int nResult = 0;

            fPageWidth = 0.0f;
            fPageHeight = 0.0f;

            float imgWidth = 0.0f;
            float imgHeight = 0.0f;
            float fResX = 0.0f;
            float fResY = 0.0f;

            nResult = CheckValidImageList(ref imgWidth, ref imgHeight, ref fResX, ref fResY);
            if (nResult != 0)
            {
                return nResult;
            }

            // Pixels divided by resolution gives inches, and times 72 gives points: 2480 pixels at
            // 300 per inch gives 72 × 2480 / 300 = 595.2 points. The size is set before NewPage so
            // that it applies to the new page.
            fPageWidth = 72.0F * imgWidth / fResX;
            fPageHeight = 72.0F * imgHeight / fResY;
            pdfdoc.SetPageSize(new Rectangle(fPageWidth, fPageHeight));

            pdfdoc.NewPage();

            nResult = PlaceImage();
            if (bEmptyDoc && nResult == 0)
            {
                // the document is no longer empty once PlaceImage succeeds
                bEmptyDoc = false;
            }

            return nResult;
        }

        // End of page
        public int FinishPage()
        {
            int nResult = 0;

            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }

            // Registers the current label for the page the writer is on now, so this call must
            // follow Place for the same page.
            pageLabels.AddPageLabel(writer.PageNumber, 5, strPageLabel);

            return nResult;
        }

        /// <summary>
        /// Finishes the file and returns 0, or -1 after tracing an exception from closing. pdfdoc
        /// is set to null whether or not closing succeeds, so a second Close only runs the garbage
        /// collection.
        /// </summary>
        public int Close()
        {
            int nResult = 0;

            if (pdfdoc != null)
            {
                try
                {
                    if (bEmptyDoc)
                    {
                        // alleviate the "No pages in the document!" exception
                        pdfdoc.Add(new Paragraph("No pages in the document!"));
                    }   
                    else
                    {
                        // Labels are attached only after at least one page was placed; the empty
                        // branch has just the placeholder page.
                        writer.PageLabels = pageLabels;
                    }
                    
                        
                    pdfdoc.Close();
                }
                catch (Exception e)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine(e.Message);
                    Trace.Unindent();
                    nResult = -1;
                }

                pdfdoc = null;
            }

            // release memory, prevent out of memory
            GC.Collect();

            return nResult;
        }

        #region private functions
        /// <summary>
        /// Checks that every queued file passes the 1-bit TIFF check and shares the first file's
        /// pixel size and resolution, then returns those values through the ref arguments. An empty
        /// map, a null entry or a mismatch gives -1, and a failed TIFF check passes on its own
        /// non-zero code. The ref arguments are written only when all files pass.
        /// </summary>
        private int CheckValidImageList(ref float imgWidth, ref float imgHeight, ref float fResX, ref float fResY)
        {
            int nResult = 0;

            int nMapSize = SeparationImageMap.Count;
            if (0 == nMapSize)
            {
                // error
                return -1;
            }

            bool bFirst = true;

            // used to compare against the other images
            int nImgWidth = 0;
            int nImgHeight = 0;
            float fMaskResX = 0.0f;
            float fMaskResY = 0.0f;

            foreach (KeyValuePair<string, SeparationImage> pair in SeparationImageMap)
            {
                // used to compare against other masks
                int nTmpWidth = 0;
                int nTmpHeight = 0;
                float fTmpMaskResX = 0.0f;
                float fTmpMaskResY = 0.0f;

                SeparationImage newImage = pair.Value;
                if (null != newImage)
                {
                    // To check if it is a recognized TIFF file.
                    nResult = Win32ImageConvertWrapper.Check1BitTIFF(newImage.ImageFile, ref nTmpWidth, ref nTmpHeight, ref fTmpMaskResX, ref fTmpMaskResY);
                    if (0 != nResult)
                    {
                        Trace.AutoFlush = true;
                        Trace.Indent();
                        string sMessage = String.Format("The File: {0} is not valid 1 bit tiff", newImage.ImageFile);
                        Trace.WriteLine(sMessage);
                        Trace.Unindent();

                        return nResult;
                    }
                }
                else
                {
                    return -1;
                }

                // The first image is the reference. Resolutions within 0.001 count as equal, so
                // 300 and 300.0005 pass while 300 and 301 fail; widths and heights must match
                // exactly.
                if (bFirst)
                {
                    // Record the first mask information. 
                    nImgWidth = nTmpWidth;
                    nImgHeight = nTmpHeight;
                    fMaskResX = fTmpMaskResX;
                    fMaskResY = fTmpMaskResY;
                }
                else
                {
                    // To check if the masks in the list is the same size.
                    if (nImgWidth != nTmpWidth ||
                        nImgHeight != nTmpHeight ||
                        Math.Abs((fMaskResX - fTmpMaskResX)) > 0.001F ||
                        Math.Abs((fMaskResY - fTmpMaskResY)) > 0.001F)
                    {
                        Trace.AutoFlush = true;
                        Trace.Indent();
                        string sMessage = String.Format("The Image Files Properties are not same");
                        Trace.WriteLine(sMessage);
                        Trace.Unindent();

                        return -1;
                    }
                }

                bFirst = false;
            }

            // prepare the return values
            imgWidth = nImgWidth;
            imgHeight = nImgHeight;
            fResX = fMaskResX;
            fResY = fMaskResY;
            
            return nResult;
        }

        // PlaceImage
        private int PlaceImage()
        {
            // Draws each queued separation at full page size. Returns -1 on a null entry or any
            // exception, which can leave earlier separations already drawn.
            int nResult = 0;

            try
            {
                foreach (KeyValuePair<string, SeparationImage> pair in SeparationImageMap)
                {
                    SeparationImage curImage = pair.Value;
                    if (null != curImage)
                    {
                        // The fill reference returned for the spot color, named after the
                        // separation, is tied to the image below, so the 1-bit image is painted in
                        // that spot color.
                        CmykColor altColor = new CmykColor(curImage.AltColors[0], curImage.AltColors[1], curImage.AltColors[2], curImage.AltColors[3]);
                        PdfSpotColor cs = new PdfSpotColor(curImage.SeparationName, 1f, altColor);

                        PdfIndirectReference irFill = cb.SetColorFillWithRef(cs, 1.0f);

                        // With overprint on, each separation is laid over the ones drawn before it
                        // instead of knocking them out.
                        PdfGState gstate = new PdfGState();
                        gstate.OverPrintStroking =  true;
                        gstate.OverPrintNonStroking = true; 
                        gstate.OverPrintMode = 1;

                        cb.SetGState(gstate);

                        Image image = Image.GetInstance4Tiff(curImage.ImageFile);
                        image.InDirectRefSeparation = irFill;

                        // All images share the page size from Place and the bottom-left origin, so
                        // the separations line up exactly.
                        image.ScaleAbsolute(fPageWidth, fPageHeight);
                        image.SetAbsolutePosition(0, 0);
                        cb.AddImage(image);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                return -1;
            }

            return nResult;
        }
        #endregion
    }
}
