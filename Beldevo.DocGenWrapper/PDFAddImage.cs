/*
 * Builds a PDF with one page per image file. Create opens the output document and writer. Each
 * AddImage call loads or converts one image, scales it to its physical size from its resolution,
 * adds a page of exactly that size with the image at the origin, and labels the page with the file
 * name. Close then attaches the labels and finishes the file. The calls must run in the order
 * Create, any number of AddImage, then Close, because the later two use the document, writer,
 * content and label objects that Create sets up. Errors are traced and reported as -1 instead of
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Beldevo.Win32Wrapper;
using Rectangle=iTextSharp.text.Rectangle;

namespace Beldevo.DocGenWrapper
{
    public class PDFAddImage
    {
        private string m_strPDFFile;
        /// <summary>
        /// Set by Create to record whether the output was opened.
        /// </summary>
        private bool bCreated;

        private Document pdfdoc;
        private PdfWriter writer;
        private PdfContentByte cb;

        private PdfPageLabels pageLabels;

        /// <summary>
        /// Stays true until an image page is added; Close checks it so it never closes a document
        /// with no pages.
        /// </summary>
        private bool bEmptyDoc = true;

        public PDFAddImage()
        {
        }

        /// <summary>
        /// Returns 0 on success, or -1 after tracing the exception. FileMode.Create overwrites an
        /// existing output file.
        /// </summary>
        public int Create(string strPDFFileName)
        {
            int nRet = 0;
            this.m_strPDFFile = strPDFFileName;

            try
            {
                this.pdfdoc = new Document();
                this.writer
                    = PdfWriter.GetInstance(
                        this.pdfdoc,
                        new System.IO.FileStream(this.m_strPDFFile, FileMode.Create));

                pdfdoc.AddCreator("EpxService");
                pdfdoc.AddAuthor("EpxService PDF Output");

                pdfdoc.Open();

                this.cb = this.writer.DirectContent;
                this.pageLabels = new PdfPageLabels();
                this.bCreated = true;
            }
            catch (Exception e)
            {
                this.bCreated = false;

                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();
                nRet = -1;
            }
            return nRet;
        }


        /// <summary>
        /// Returns 0 when the page was added, and -1 when the TIFF check fails or any step throws.
        /// nTif2jpg, nTiffsizehold and nJpgquality decide when the image is first converted to a
        /// temporary JPEG and at what quality.
        /// </summary>
        public int AddImage(string strImageFile, int nTif2jpg, int nTiffsizehold, int nJpgquality)
        {
            //--new version directly call Win32ImageConverWrapper    
            int nRet = 0;
            int nImageType = ImageType.GetImageType(strImageFile);

            if (ImageType.TIFF == nImageType)
            {
                // A nonzero result rejects the TIFF before any page is created.
                int n = Win32ImageConvertWrapper.IsSupportedTIFFImage(strImageFile);
                if (n != 0)
                {
                    string strMessage = string.Format("The File:  {0} is not invalid\n", strImageFile);

                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine(strMessage);
                    Trace.Unindent();
                    return -1;
                }
            }

            string strMainImageFile = "";
            try
            {
                bool bImageIsGenerated = false;

                string strConveredImageFile = strImageFile;
                strMainImageFile = strImageFile;

                //---for big tif
                int nTiffFileSize = 0;
                if (nImageType == ImageType.TIFF)
                {
                    FileInfo fi = new FileInfo(strConveredImageFile);
                    // The size is counted in whole megabytes, truncated, so a 5.9 MB TIFF counts
                    // as 5. For other types it stays 0.
                    nTiffFileSize = (int) (fi.Length / (1024 * 1024));
                }

                //--nTif2jpg big tiff
                if (nTif2jpg == 1)
                {
                    // With nTif2jpg equal to 1, only a TIFF above the threshold is converted, e.g.
                    // a 12 MB TIFF with a threshold of 10. Other types keep size 0, so with a
                    // threshold of 0 or more they are not converted on this path.
                    if (nTiffFileSize > nTiffsizehold)
                    {
                        string tmpfile = Path.GetTempFileName();
                        bImageIsGenerated = Win32ImageConvertWrapper.ConvertImage2Jpg(strConveredImageFile, tmpfile, nJpgquality);
                        if (bImageIsGenerated)
                            strConveredImageFile = tmpfile;
                    }
                }
                else if (nImageType == ImageType.TIFF ||
                         nImageType == ImageType.GIF ||
                         nImageType == ImageType.BMP ||
                         nImageType == ImageType.PNG ||
                         nImageType == ImageType.EPS)
                {
                    // When nTif2jpg is not 1, TIFF, GIF, BMP, PNG and EPS files are converted to
                    // JPEG, while JPEG and other types load as they are. If the conversion reports
                    // failure, the original file is used.
                    string tmpfile = Path.GetTempFileName();
                    bImageIsGenerated = Win32ImageConvertWrapper.ConvertImage2Jpg(strConveredImageFile, tmpfile, nJpgquality);
                    if (bImageIsGenerated)
                        strConveredImageFile = tmpfile;
                }

                int imageDpiX = 72;
                int imageDpiY = 72;
                //----get image width, height                        
                Image image;

                // Only an unconverted TIFF goes through GetInstance4Tiff; everything else,
                // including a TIFF already converted to JPEG, uses Image.GetInstance.
                if (bImageIsGenerated == false && nImageType == ImageType.TIFF)
                {
                    Win32ImageConvertWrapper.IsBigSizeTIFF(strConveredImageFile);
                    image = Image.GetInstance4Tiff(strConveredImageFile);
                }
                else
                {
                    image = Image.GetInstance(strConveredImageFile);
                }

                imageDpiX = image.DpiX;
                imageDpiY = image.DpiY;

                // nImageType is the type of the original file, so these EPS and JPEG branches
                // follow the input file even when a converted JPEG was loaded.
                if (nImageType == ImageType.EPS)
                {
                    imageDpiX = 72;
                    imageDpiY = 72;
                }

                if (ImageType.JPEG == nImageType)
                {
                    float XDPI = 0;
                    float YDPI = 0;
                    Win32ImageConvertWrapper.GetJpgResolution(
                        strConveredImageFile, ref XDPI, ref YDPI);

                    // For a JPEG, the resolution read through Win32ImageConvertWrapper replaces
                    // the iText value when either axis differs by more than 0.01.
                    if ((Math.Abs(XDPI - imageDpiX) > 0.01) ||
                        (Math.Abs(YDPI - imageDpiY) > 0.01))
                    {
                        imageDpiX = (int) XDPI;
                        imageDpiY = (int) YDPI;
                    }
                }

                // Resolutions of 10 or less are treated as missing: a JPEG gets one more read, and
                // if either axis is still out of range both fall back to 72.
                if (imageDpiX <= 10 || imageDpiY <= 10)
                {
                    if (ImageType.JPEG == nImageType)
                    {
                        float XDPI = 0;
                        float YDPI = 0;
                        Win32ImageConvertWrapper.GetJpgResolution(
                            strConveredImageFile, ref XDPI, ref YDPI);

                        imageDpiX = (int) XDPI;
                        imageDpiY = (int) YDPI;
                    }
                    if (imageDpiX <= 10 || imageDpiY <= 10)
                    {
                        imageDpiX = 72;
                        imageDpiY = 72;
                    }
                }
                else if (imageDpiX > 1200 || imageDpiY > 1200)
                {
                    // Above 1200 only JPEGs are read again; other types keep the high resolution.
                    if (ImageType.JPEG == nImageType)
                    {
                        float XDPI = 0;
                        float YDPI = 0;
                        Win32ImageConvertWrapper.GetJpgResolution(
                            strConveredImageFile, ref XDPI, ref YDPI);

                        imageDpiX = (int) XDPI;
                        imageDpiY = (int) YDPI;
                    }
                }

                // Pixels become points at 72 per inch, so a 2480 pixel wide image at 300 dpi is 72
                // × 2480 / 300 = 595.2 points wide.
                float finalWidth = 72 * image.PlainWidth / imageDpiX;
                float finalHeight = 72 * image.PlainHeight / imageDpiY;

                image.ScaleAbsolute(finalWidth, finalHeight);

                float resX = finalWidth;
                float resY = finalHeight;
								
                if (bImageIsGenerated == false && nImageType == ImageType.TIFF && image.InitialRotation != 0)
                {
                    // InitialRotation is in radians, and its cosine rounds to 0 for 90 or 270
                    // degrees, so the page width and height are swapped to fit the turned image.
                    int rotateType = (int) Math.Round(Math.Cos(image.InitialRotation));
                    //rotateType = 0，旋转90度或者270度，0度或者180度
                    if (rotateType == 0)
                    {
                        float fTemp = resY;
                        resY = resX;
                        resX = fTemp;
                    }
                }

                pdfdoc.SetPageSize(new Rectangle(resX, resY));
                pdfdoc.NewPage();

                // The image sits at the lower-left corner of a page exactly its size, so it fills
                // the page.
                image.SetAbsolutePosition(0, 0);
                cb.AddImage(image);

                // The temporary JPEG is deleted only after the image has been added to the page.
                if (bImageIsGenerated)
                    File.Delete(strConveredImageFile);

                string strLabel = strImageFile;
                // The label is the text after the last backslash. A backslash at position 0 is not
                // stripped, because the check needs an index above 0.
                int nIndex = strLabel.LastIndexOf('\\');
                if (nIndex > 0)
                {
                    strLabel = strLabel.Substring(nIndex + 1);
                }

                // EMPTY gives no numbering, so the file name alone labels the current page.
                pageLabels.AddPageLabel(writer.PageNumber, PdfPageLabels.EMPTY, strLabel);
                this.bEmptyDoc = false;
            }
            catch (Exception e)
            {
                string strMessage = string.Format("The Error File Name: {0}\n", strMainImageFile);

                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.WriteLine(strMessage);
                Trace.Unindent();
                nRet = -1;
            }
            return nRet;
        }

        public int Close()
        {
            int nRet = 0;
            if (this.pdfdoc != null)
            {
                try
                {
                    // A paragraph gives an empty document one page to close with, and page labels
                    // are attached only when images were added.
                    if (this.bEmptyDoc == true)
                    {
                        this.pdfdoc.Add(new Paragraph("No pages in the document!"));
                    }
                    else
                    {
                        writer.PageLabels = this.pageLabels;
                    }

                    this.pdfdoc.Close();
                }
                catch (Exception e)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine(e.Message);
                    Trace.Unindent();
                }

                // Clearing pdfdoc makes a second Close skip the document. Close returns 0 in every
                // case, and failures are only traced.
                this.pdfdoc = null;
            }

            GC.Collect();

            return nRet;
        }
    }
}
