/*
 * Crops pages of an existing PDF into a new PDF, driven by an XML description. The PDFCropPages
 * constructor reads the source path, the passwords, the destination path and a list of Crop
 * elements into CropPagesObj records. CropPages then opens the source and resolves each record's
 * page through PDFInfoReader into one composite page or several separation pages. It places each
 * of these as an imported template on a new output page of the requested size, clipped to the area
 * inside the margins and turned to undo the source page's rotation. The constructor's checks
 * guarantee the paths and the non-empty list that CropPages relies on.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// One crop request: the logic page index, the output page size, an offset into the displayed
    /// source page and four margins, all in PDF points as CropPages uses them.
    /// </summary>
    public class CropPagesObj : IComparable
    {
        public int pageindex;
        public float width;
        public float height;
        public float offsetx;
        public float offsety;
        public float margin_left;
        public float margin_top;
        public float margin_right;
        public float margin_bottom;

        public CropPagesObj(int pageindex, float width, float height,
                            float offsetx, float offsety,
                            float margin_left, float margin_top,
                            float margin_right, float margin_bottom)
        {
            this.pageindex = pageindex;
            this.width = width;
            this.height = height;
            this.offsetx = offsetx;
            this.offsety = offsety;
            this.margin_left = margin_left;
            this.margin_top = margin_top;
            this.margin_right = margin_right;
            this.margin_bottom = margin_bottom;
        }

        #region IComparable Members

        /// <summary>
        /// Orders records by page index, so sorting a list of them follows source page order. Any
        /// other argument type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is CropPagesObj)
            {
                CropPagesObj rect = (CropPagesObj) obj;
                return pageindex.CompareTo(rect.pageindex);
            }
            throw new ArgumentException("object is not a CropPagesObj");
        }

        #endregion
    }

    public class PDFCropPages
    {
        public string path, password;
        public string dstpath, passwordout;

        private ArrayList cropPagesList;

        /// <summary>
        /// Expects root to have a FileName child carrying the path, password, dstpath and
        /// passwordout attributes. The Crop elements must be nested under FileName itself, not
        /// directly under root.
        /// </summary>
        public PDFCropPages(XmlNode root)
        {
            cropPagesList = new ArrayList();
            path = "";
            password = "";
            dstpath = "";
            passwordout = "";

            XmlNode xmlFilename = root["FileName"];
            if (xmlFilename == null)
                throw (new Exception("PDFCropPages: FileName Node is empty\n"));
            XmlElement filenameElement = (XmlElement) xmlFilename;

            if (filenameElement.HasAttribute("path"))
                path = filenameElement.GetAttribute("path");

            // A missing path attribute leaves path empty, which File.Exists rejects, so an
            // existing source file is mandatory.
            if (!System.IO.File.Exists(path))
                throw (new Exception("PDFCropPages: pdf file is not exist\n"));

            if (filenameElement.HasAttribute("password"))
                password = filenameElement.GetAttribute("password");

            if (filenameElement.HasAttribute("dstpath"))
                dstpath = filenameElement.GetAttribute("dstpath");

            if (filenameElement.HasAttribute("passwordout"))
                passwordout = filenameElement.GetAttribute("passwordout");

            if (dstpath.Length == 0)
                throw (new Exception("PDFCropPages: dst pdf file is not exist\n"));

            XmlNodeList cropNodeArray = filenameElement.SelectNodes("Crop");

            foreach (XmlNode fileNode in cropNodeArray)
            {
                XmlElement cropElement = (XmlElement) fileNode;

                // Defaults for each attribute a Crop element omits: page 1, a 300 by 300 point
                // page, no offset and no margins.
                int pageindex = 1; //pdf page index start from 1
                float width = 300;
                float height = 300;
                float offsetx = 0;
                float offsety = 0;
                float margin_left = 0; //margin distance
                float margin_top = 0; //margin distance
                float margin_right = 0; //margin distance
                float margin_bottom = 0; //margin distance

                string strText = "";
                if (cropElement.HasAttribute("pageindex"))
                {
                    strText = cropElement.GetAttribute("pageindex");
                    pageindex = int.Parse(strText);
                }

                if (cropElement.HasAttribute("width"))
                {
                    strText = cropElement.GetAttribute("width");
                    width = float.Parse(strText, CultureInfo.InvariantCulture);
                }

                if (cropElement.HasAttribute("height"))
                {
                    strText = cropElement.GetAttribute("height");
                    height = float.Parse(strText, CultureInfo.InvariantCulture);
                }

                if (cropElement.HasAttribute("offsetx"))
                {
                    strText = cropElement.GetAttribute("offsetx");
                    offsetx = float.Parse(strText, CultureInfo.InvariantCulture);
                }

                if (cropElement.HasAttribute("offsety"))
                {
                    strText = cropElement.GetAttribute("offsety");
                    offsety = float.Parse(strText, CultureInfo.InvariantCulture);
                }
                if (cropElement.HasAttribute("margin"))
                {
                    strText = cropElement.GetAttribute("margin");
                    // Margins are given as "left;top;right;bottom", e.g. "10;20;10;20". Any other
                    // number of parts leaves all four at 0, while a part that is not a number
                    // throws FormatException.
                    string[] sarr = strText.Split(';');
                    if (sarr.Length == 4)
                    {
                        margin_left = float.Parse(sarr[0], CultureInfo.InvariantCulture);
                        margin_top = float.Parse(sarr[1], CultureInfo.InvariantCulture);
                        margin_right = float.Parse(sarr[2], CultureInfo.InvariantCulture);
                        margin_bottom = float.Parse(sarr[3], CultureInfo.InvariantCulture);
                    }
                }


                //--check margin
                if (margin_left > 50 || margin_top > 50 ||
                    margin_right > 50 || margin_bottom > 50)
                {
                    // A single margin over 50 discards all four, so "60;5;5;5" becomes no margins
                    // at all. Negative margins are not checked.
                    margin_left = 0;
                    margin_top = 0;
                    margin_right = 0;
                    margin_bottom = 0;
                }

                cropPagesList.Add(new CropPagesObj
                    (
                        pageindex, width, height,
                        offsetx, offsety,
                        margin_left, margin_top, margin_right, margin_bottom
                    )
                    );
            }

            // Input with no Crop elements is rejected here, so CropPages always has at least one
            // request.
            if (cropPagesList.Count == 0)
                throw (new Exception("PDFCropPages: No crop pages Node exist!\n"));
        }

        /// <summary>
        /// Returns 0 when it completes; failures surface as exceptions rather than as return codes.
        /// </summary>
        public int CropPages()
        {
            //---return value
            int nRet = 0;

            //----new source doc           
            Document sDoc = new Document();
            // FileMode.Create overwrites an existing destination file.
            System.IO.FileStream dstStream = new System.IO.FileStream(this.dstpath, System.IO.FileMode.Create);
            PdfWriter sWriter = PdfWriter.GetInstance(
              sDoc, dstStream);

            if (passwordout.Length > 0)
            {
                // The same passwordout is given as both passwords of the encrypted output.
                sWriter.SetEncryption(1, passwordout, passwordout, -1);
            }

            sDoc.AddCreator("EpxService");
            sDoc.AddAuthor("EpxService PDF Output");

            // The document must be opened before DirectContent is used and before pages are added.
            sDoc.Open();

            PdfContentByte sCb = sWriter.DirectContent;


            //----PDF File is encrypted, use password to create reader
            PdfReader reader;
            try
            {
                if (password.Length > 0)
                {
                    reader = new PdfReader(this.path, System.Text.Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(this.path);
                }

            }
            catch (Exception e)
            {
                // The destination stream is closed before the error is rethrown as
                // ExcpetionPDFReadPermission, which carries only the original message.
                dstStream.Close();
                throw (new ExcpetionPDFReadPermission(e.Message));
            }

            PDFInfoReader readerp = new PDFInfoReader(reader);
            // Page indexes in the crop list count logic pages as PDFInfoReader reports them, not
            // physical page numbers.
            int nLogicPagesNum = readerp.GetLogicPageNum();

            //---for spotcolor            
            PdfDocument sPdfDoc = sWriter.PdfDocument;

            foreach (object obj in cropPagesList)
            {
                CropPagesObj cropObj = (CropPagesObj) obj;
                int pageindex = cropObj.pageindex;

                //--check page index
                if (pageindex > nLogicPagesNum)
                    continue;

                LogicPage aLogicPage = readerp.GetLogicPage(pageindex);

                ArrayList pageIndexArr = new ArrayList();

                // A separated logic page contributes one physical page per key of its separation
                // dictionary, and each one is cropped onto its own output page. Otherwise the
                // single composite page is used.
                if (aLogicPage.IsSeparated)
                {
                    foreach (System.Collections.Generic.KeyValuePair<int, PageInfo> kvp in aLogicPage.SepPageInfoDict)
                    {
                        pageIndexArr.Add(kvp.Key);
                    }
                }
                else
                {
                    pageIndexArr.Add(aLogicPage.ComPageInfo.nPageIndex);
                }

                //---for spot color
                if (aLogicPage.IsSeparated)
                    sPdfDoc.BeginPreSeparatedPage();


                // The separation pages of one logic page are written between BeginPreSeparatedPage
                // and EndPreSeparatedPage, so they stay grouped as one separated page in the
                // output.
                foreach (int seppageindex in pageIndexArr)
                {
                    //---for pdf password read permission
                    PdfImportedPage page;

                    try
                    {
                        // A failed import closes both the destination stream and the reader, and
                        // the error is rethrown as ExcpetionPDFFullPermission.
                        page = sWriter.GetImportedPage(reader, seppageindex);
                    }
                    catch (Exception e)
                    {
                        dstStream.Close();
                        reader.Close();
                        throw (new ExcpetionPDFFullPermission(e.Message));
                    }

                    Rectangle rec = page.BoundingBox;

                    float psx = page.Width;
                    float psy = page.Height;

                    int rotate = reader.GetPageRotation(seppageindex);

                    // Turns the page's rotation into the angle that undoes it: 90 gives 270, 270
                    // gives 90, 180 stays 180, and 0 becomes 360 and then 0.
                    rotate = 360 - rotate;
                    if (rotate == 360)
                        rotate = 0;

                    // For quarter turns the displayed page is the stored page turned sideways, so
                    // psx and psy hold the width and height as seen after rotation.
                    if (rotate == 90 || rotate == 270)
                    {
                        psx = page.Height;
                        psy = page.Width;
                    }

                    float newAx;
                    float newAy;
                    // newAx and newAy are the cosine and sine of the undo angle. Any angle other
                    // than 90, 180 or 270 is treated as 0.
                    if (rotate == 90)
                    {
                        newAx = 0;
                        newAy = 1;
                    }
                    else if (rotate == 180)
                    {
                        newAx = -1;
                        newAy = 0;
                    }
                    else if (rotate == 270)
                    {
                        newAx = 0;
                        newAy = -1;
                    }
                    else
                    {
                        newAx = 1;
                        newAy = 0;
                    }

                    //-----crop page
                    float offsetx = cropObj.offsetx;
                    float offsety = cropObj.offsety;

                    float margin_left = cropObj.margin_left;
                    float margin_top = cropObj.margin_top;
                    float margin_right = cropObj.margin_right;
                    float margin_bottom = cropObj.margin_bottom;

                    // The output page takes the full crop size, while width and height here are
                    // the inner area. For example, a 300 by 300 crop with margins 10;20;10;20
                    // gives a 280 by 260 area starting at (10, 20).
                    float width = cropObj.width - margin_left - margin_right; //contain margin
                    float height = cropObj.height - margin_top - margin_bottom;

                    //--new source page size
                    sDoc.SetPageSize(new Rectangle(cropObj.width, cropObj.height));
                    // A new page size only takes effect on the next page, so SetPageSize must come
                    // before NewPage. Separation info is set afterwards so that it belongs to this
                    // new page.
                    sDoc.NewPage();
                    if (aLogicPage.IsSeparated)
                    {
                        PageInfo rpageinfo = aLogicPage.SepPageInfoDict[seppageindex];
                        string strSpotColor = rpageinfo.strDeviceColorant;
                        sPdfDoc.SetSeparationInfo(new PdfString(strSpotColor));
                    }

                    //---for PDFbox normal
                    sCb.Rectangle(margin_left, margin_bottom, width, height);
                    // Clipping to the inner rectangle before the template is placed hides
                    // everything outside the margins. NewPath ends the clip path without painting
                    // its outline.
                    sCb.Clip();
                    sCb.NewPath();
                    float centerx = (width / 2) + margin_left;
                    float centery = (height / 2) + margin_bottom;

                    // System.Drawing's Multiply prepends, so the matrix added last acts first on a
                    // point. The page is shifted by the offset, then moved so its bounding-box
                    // center sits at the origin, then rotated by the undo angle and moved to the
                    // center of the clip area.
                    System.Drawing.Drawing2D.Matrix om = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0);
                    om.Multiply(new System.Drawing.Drawing2D.Matrix(newAx, newAy, -newAy, newAx, centerx, centery));
                    om.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -rec.Width / 2, -rec.Height / 2));

                    float offsetxt = 0;
                    float offsetyt = 0;
                    // Take an unrotated page whose bounding box is 600 by 800, a 300 by 300 crop
                    // with no margins and an offset of 50,100. This gives offsetxt 100 and
                    // offsetyt 150, so page point (200, 250) lands on the center (150, 150) and
                    // page point (50, 100) lands on the corner (0, 0).
                    offsetxt = psx / 2 - (width / 2) - offsetx;
                    offsetyt = psy / 2 - (height / 2) - offsety;
                    // The offset is measured in the displayed orientation but applied before the
                    // rotation, so it is turned back by the undo angle. For 90, (x, y) becomes (y,
                    // -x); for 270 it becomes (-y, x); for 180 both parts are negated.
                    if (rotate == 90) ////---PDFBOX rotate setting
                    {
                        float newoffsetxt = offsetyt;
                        offsetyt = -offsetxt;
                        offsetxt = newoffsetxt;
                    }
                    else if (rotate == 270)
                    {
                        float newoffsetxt = offsetyt;
                        offsetyt = offsetxt;
                        offsetxt = -newoffsetxt;
                    }
                    else if (rotate == 180)
                    {
                        offsetxt = -offsetxt;
                        offsetyt = -offsetyt;
                    }

                    om.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, offsetxt, offsetyt));
                    // Elements come in the order m11, m12, m21, m22, dx, dy, which matches the a,
                    // b, c, d, e, f order AddTemplate takes, since both treat points as row
                    // vectors.
                    float[] ctm = om.Elements;
                    sCb.AddTemplate(page, ctm[0], ctm[1], ctm[2], ctm[3], ctm[4], ctm[5]);
                }//---for loop spot pageinfo


                //---spot color
                if (aLogicPage.IsSeparated)
                    sPdfDoc.EndPreSeparatedPage();
            }//--foreach


            //---close pdf output
            sDoc.Close();

            //---close pdf input
            reader.Close();


            // The output document is closed above before the reader, since the imported pages are
            // copied from the reader while the writer finishes.
            return nRet;
        }
    }
}
