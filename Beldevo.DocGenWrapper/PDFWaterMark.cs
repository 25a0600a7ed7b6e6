/*
 * Reads an XML description of a source PDF, a page selection and a set of text and image
 * watermarks, then writes a copy of that PDF with the watermarks stamped onto the selected pages.
 * The constructor reads the FileName node, calls ConfigProperty to turn rangetype and pagerange
 * into page-selection flags, and collects the String and Image children into two lists. WaterMark
 * opens the PDF, checks the page selection against the real page count, opens the output at
 * dstpath (optionally encrypted) and calls AddPageWaterMark for each chosen page. AddPageWaterMark
 * draws under-page items first and on-top items second, images before text in each layer, and
 * caches image templates in imageMap by path across pages. ConfigProperty runs only inside the
 * constructor, so later changes to the public rangetype or pagerange fields do not change the
 * selection flags.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Beldevo.Win32Wrapper;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Holds one watermark job: input and output settings, the parsed watermark lists and the
    /// page-selection flags that WaterMark reads.
    /// </summary>
    public class PDFWaterMark
    {
        /// <summary>
        /// Source PDF path from the FileName node's path attribute. The constructor throws if no
        /// file exists there.
        /// </summary>
        private string path;
        /// <summary>
        /// Password used to open the source. An empty string opens it without a password.
        /// </summary>
        private string password;
        /// <summary>
        /// Selects how pagerange is read: custom ranges, even or odd pages, or every n-th page. See
        /// ConfigProperty.
        /// </summary>
        public int rangetype;
        public string pagerange;
        /// <summary>
        /// Output path. WaterMark opens it with FileMode.Create, so an existing file there is
        /// overwritten.
        /// </summary>
        private string dstpath;
        /// <summary>
        /// When not empty, the output is encrypted with this value as both user and owner password.
        /// </summary>
        private string passwordout;
        /// <summary>
        /// WaterMark_Str entries in document order. Within a layer they are drawn in this order,
        /// after the images.
        /// </summary>
        private ArrayList strWaterMarkList;
        private ArrayList imageWaterMarkList;
        /// <summary>
        /// Maps an image path to the template built for it. Later uses of the same path on any page
        /// reuse that template instead of decoding the image again.
        /// </summary>
        private Dictionary<string, PdfTemplate> imageMap;
        public bool bCustomPageRange = false;
        /// <summary>
        /// PageRangePair entries built by ConfigProperty in custom mode. WaterMark clamps their end
        /// values in place against the page count.
        /// </summary>
        public ArrayList customPageList = null;
        public bool bEvenOrOddPageRange = false;
        public bool bEvenPage = false;
        public bool bMultipleTimesPageRange = false;
        /// <summary>
        /// Page step for multiple-times mode. ConfigProperty sets it to at least 2.
        /// </summary>
        public int nMultipleNumber = 0;

        /// <summary>
        /// Integer attributes are read with int.Parse in the current culture, and float attributes
        /// with the invariant culture. A malformed value in either case throws FormatException out
        /// of the constructor.
        /// </summary>
        public PDFWaterMark(XmlNode root)
        {
            path = "";
            password = "";
            rangetype = PageRangeType.PageRangeType_Custom;
            pagerange = "1";
            dstpath = "";
            passwordout = "";
            strWaterMarkList = new ArrayList();
            imageWaterMarkList = new ArrayList();

            // The indexer returns the first child element named FileName. A missing node is fatal
            // because it carries the source path.
            XmlNode filenode = root["FileName"];
            if (filenode == null)
            {
                throw new Exception("PDFWaterMark: FileName Node is empty\n");
            }
            XmlElement filenodeele = (XmlElement)filenode;
            if (filenodeele.HasAttribute("path"))
            {
                path = filenodeele.GetAttribute("path");
            }
            // When the path attribute is absent, path stays empty and File.Exists returns false,
            // so this throw also covers a missing attribute.
            if (System.IO.File.Exists(path) == false)
            {
                throw new Exception("PDFWaterMark: pdf file is not exist\n");
            }
            if (filenodeele.HasAttribute("password"))
            {
                password = filenodeele.GetAttribute("password");
            }
            if (filenodeele.HasAttribute("rangetype"))
            {
                string tmpstr = filenodeele.GetAttribute("rangetype");
                rangetype = int.Parse(tmpstr);
            }
            if (filenodeele.HasAttribute("pagerange"))
            {
                pagerange = filenodeele.GetAttribute("pagerange");
            }
            // An unknown range type replaces both the type and any given pagerange with custom
            // mode, page 1.
            if (PageRangeType.IsValidPageRangeType(rangetype) == false)
            {
                rangetype = PageRangeType.PageRangeType_Custom;
                pagerange = "1";
            }
            // Must run after rangetype and pagerange are final, because ConfigProperty reads both
            // to set the flags and customPageList.
            this.ConfigProperty();
            if (filenodeele.HasAttribute("dstpath"))
            {
                dstpath = filenodeele.GetAttribute("dstpath");
            }
            if (filenodeele.HasAttribute("passwordout"))
            {
                passwordout = filenodeele.GetAttribute("passwordout");
            }

            // SelectNodes with a bare name matches only direct children of root, in document
            // order.
            XmlNodeList strlist = root.SelectNodes("String");
            foreach (XmlNode node in strlist)
            {
                XmlElement ele = (XmlElement)node;
                BaseColor strokepaint = BaseColor.Black;
                int strokecolortype = 0;
                bool transparency = false;
                float objectopacity = 1.0f;
                string fontname = "Arial";
                int fontstyle = 0;
                float fontsize = 12;
                float roate = 0.0f;
                float offsetx = 0.0f;
                float offsety = 0.0f;
                bool ontoppage = true;
                string contents = "";
                if (ele.HasAttribute("contents"))
                {
                    contents = ele.GetAttribute("contents");
                }
                // A String element with no contents, or empty contents, is skipped silently and
                // does not count toward the final check that at least one watermark exists.
                if (contents.Length == 0)
                {
                    continue;
                }
                // Text watermarks default to the layer above the page content. Only the value 1
                // keeps them there; any other integer moves them beneath it.
                if (ele.HasAttribute("ontoppage"))
                {
                    string tmpstr = ele.GetAttribute("ontoppage");
                    if (int.Parse(tmpstr) == 1)
                    {
                        ontoppage = true;
                    }
                    else
                    {
                        ontoppage = false;
                    }
                }
                if (ele.HasAttribute("strokecolortype"))
                {
                    string tmpstr = ele.GetAttribute("strokecolortype");
                    strokecolortype = int.Parse(tmpstr);
                }
                // Mode 0 reads strokepaint as RGB "r,g,b" or "r,g,b,a". Any other mode reads four
                // invariant-culture CMYK floats, and other part counts leave the default black.
                if (strokecolortype == 0)
                {
                    if (ele.HasAttribute("strokepaint"))
                    {
                        string tmpstr = ele.GetAttribute("strokepaint");
                        string[] tmparr = tmpstr.Split(',');
                        int r = int.Parse(tmparr[0]);
                        // Each channel keeps only its low 8 bits, so "300,0,0" gives red 44
                        // instead of failing. Fewer than three parts throws
                        // IndexOutOfRangeException.
                        r &= 0xff;
                        int g = int.Parse(tmparr[1]);
                        g &= 0xff;
                        int b = int.Parse(tmparr[2]);
                        b &= 0xff;
                        // Only exactly four parts sets alpha. A fifth or later part is ignored
                        // along with alpha.
                        if (tmparr.Length == 4)
                        {
                            int a = int.Parse(tmparr[3]);
                            a &= 0xff;
                            strokepaint = new BaseColor(r, g, b, a);
                        }
                        else
                        {
                            strokepaint = new BaseColor(r, g, b);
                        }
                    }
                }
                else
                {
                    if (ele.HasAttribute("strokepaint"))
                    {
                        string tmpstr = ele.GetAttribute("strokepaint");
                        string[] tmparr = tmpstr.Split(',');
                        if (tmparr.Length == 4)
                        {
                            float c = float.Parse(tmparr[0], CultureInfo.InvariantCulture);
                            float m = float.Parse(tmparr[1], CultureInfo.InvariantCulture);
                            float y = float.Parse(tmparr[2], CultureInfo.InvariantCulture);
                            float k = float.Parse(tmparr[3], CultureInfo.InvariantCulture);
                            strokepaint = new CmykColor(c, m, y, k);
                        }
                    }
                }

                // objectopacity is read only when transparency is 1. Otherwise it keeps 1.0, and
                // the flag stays false, so no graphics state is applied.
                if (ele.HasAttribute("transparency"))
                {
                    string tmpstr = ele.GetAttribute("transparency");
                    if (int.Parse(tmpstr) == 1)
                    {
                        transparency = true;
                        if (ele.HasAttribute("objectopacity"))
                        {
                            tmpstr = ele.GetAttribute("objectopacity");
                            objectopacity = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                        }
                    }
                }

                // Both attributes are required together. If only one is present, both are ignored
                // and the defaults Arial at 12 are used.
                if (ele.HasAttribute("fontname") && ele.HasAttribute("fontsize"))
                {
                    fontname = ele.GetAttribute("fontname");
                    string tmpstr = ele.GetAttribute("fontsize");
                    fontsize = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }

                // Rotation in degrees. AddPageWaterMark converts it to radians for the text
                // matrix.
                if (ele.HasAttribute("rotate"))
                {
                    string tmpstr = ele.GetAttribute("rotate");
                    roate = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                // Offsets are in PDF units from the page's lower-left corner. AddPageWaterMark
                // adds the page box's left and bottom values to them.
                if (ele.HasAttribute("offsetx"))
                {
                    string tmpstr = ele.GetAttribute("offsetx");
                    offsetx = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                if (ele.HasAttribute("offsety"))
                {
                    string tmpstr = ele.GetAttribute("offsety");
                    offsety = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                WaterMark_Str waterstr = new WaterMark_Str(strokepaint, transparency, objectopacity, fontname,
                    fontstyle, fontsize, roate, offsetx, offsety, ontoppage, contents);
                strWaterMarkList.Add(waterstr);
            }

            XmlNodeList imagelist = root.SelectNodes("Image");
            foreach (XmlNode node in imagelist)
            {
                XmlElement ele = (XmlElement)node;
                float roate = 0.0f;
                bool bmask = false;
                // Default stencil fill when the mask is on and no valid maskcolor is given: CMYK
                // 0,0,0,1.
                CmykColor maskcolor = new CmykColor(0, 0, 0, 1);
                bool transparency = false;
                float objectopacity = 1.0f;
                int blendmode = 0;
                bool overprint = false;
                float offsetx = 0.0f;
                float offsety = 0.0f;
                // Unlike text, images default to the layer beneath the page content.
                bool ontoppage = false;
                string imagepath = "";
                if (ele.HasAttribute("path"))
                {
                    imagepath = ele.GetAttribute("path");
                }
                // An image whose file does not exist is skipped silently, in the same way as empty
                // text.
                if (File.Exists(imagepath) == false)
                {
                    continue;
                }
                if (ele.HasAttribute("ontoppage"))
                {
                    string tmpstr = ele.GetAttribute("ontoppage");
                    if (int.Parse(tmpstr) == 1)
                    {
                        ontoppage = true;
                    }
                    else
                    {
                        ontoppage = false;
                    }
                }
                if (ele.HasAttribute("rotate"))
                {
                    string tmpstr = ele.GetAttribute("rotate");
                    roate = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                if (ele.HasAttribute("mask"))
                {
                    string tmpstr = ele.GetAttribute("mask");
                    if (int.Parse(tmpstr) == 1)
                    {
                        bmask = true;
                    }
                }
                // Only a four-part value replaces the default mask color. Any other count keeps
                // it.
                if (ele.HasAttribute("maskcolor"))
                {
                    string tmpstr = ele.GetAttribute("maskcolor");
                    string[] tmparr = tmpstr.Split(',');
                    if (tmparr.Length == 4)
                    {
                        float c = float.Parse(tmparr[0], CultureInfo.InvariantCulture);
                        float m = float.Parse(tmparr[1], CultureInfo.InvariantCulture);
                        float y = float.Parse(tmparr[2], CultureInfo.InvariantCulture);
                        float k = float.Parse(tmparr[3], CultureInfo.InvariantCulture);
                        maskcolor = new CmykColor(c, m, y, k);
                    }
                }
                if (ele.HasAttribute("transparency"))
                {
                    string tmpstr = ele.GetAttribute("transparency");
                    if (int.Parse(tmpstr) == 1)
                    {
                        transparency = true;
                        if (ele.HasAttribute("objectopacity"))
                        {
                            tmpstr = ele.GetAttribute("objectopacity");
                            objectopacity = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                        }
                        // blendmode is only read inside the transparency branch. Without
                        // transparency it stays 0, which means no blend mode is set.
                        if (ele.HasAttribute("blendmode"))
                        {
                            tmpstr = ele.GetAttribute("blendmode");
                            blendmode = int.Parse(tmpstr);
                        }
                    }
                }
                // overprint is read only when transparency is off, so an image never carries both
                // settings.
                if (transparency == false)
                {
                    if (ele.HasAttribute("overprint"))
                    {
                        string tmpstr = ele.GetAttribute("overprint");
                        if (int.Parse(tmpstr) == 1)
                        {
                            overprint = true;
                        }
                    }
                }
                if (ele.HasAttribute("offsetx"))
                {
                    string tmpstr = ele.GetAttribute("offsetx");
                    offsetx = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                if (ele.HasAttribute("offsety"))
                {
                    string tmpstr = ele.GetAttribute("offsety");
                    offsety = float.Parse(tmpstr, CultureInfo.InvariantCulture);
                }
                WaterMark_Image waterImage = new WaterMark_Image(roate, bmask, maskcolor, transparency, objectopacity, blendmode,
                    overprint, offsetx, offsety, ontoppage, imagepath);
                imageWaterMarkList.Add(waterImage);
            }
            // Thrown only after skipped entries are removed, so a job whose every element was
            // empty or pointed at a missing file fails here.
            if (strWaterMarkList.Count == 0 && imageWaterMarkList.Count == 0)
            {
                throw new Exception("PDFWaterMark: No watermark Node exist!\n");
            }
            imageMap = new Dictionary<string, PdfTemplate>();
        }

        /// <summary>
        /// Returns 0 after writing dstpath, or -1 without creating any output when the selection
        /// matches no page. An open failure, such as a wrong password, is rethrown as
        /// ExcpetionPDFReadPermission with the reader's message.
        /// </summary>
        public int WaterMark()
        {
            int retError = 0;

            string srcpath = path;

            PdfReader reader;
            try
            {
                if (password.Length > 0)
                {
                    // The open password is passed as its UTF-8 bytes.
                    reader = new PdfReader(srcpath, Encoding.UTF8.GetBytes(password));
                }
                else
                {
                    reader = new PdfReader(srcpath);
                }
            }
            catch (Exception excp)
            {
                throw new ExcpetionPDFReadPermission(excp.Message);
            }
            int total = reader.NumberOfPages;
            bool bNoPage = false;
            ArrayList wmList = null;
            // Custom ranges are resolved here because only now is the page count known. With 10
            // pages, "3-20;12;5" gives 3 to 10 clamped, 12 dropped for exceeding the count, then
            // 5. Order is kept and duplicates are not removed, so page 5 is stamped twice.
            if (bCustomPageRange == true)
            {
                wmList = new ArrayList();
                foreach (Object obj in customPageList)
                {
                    PageRangePair prp = (PageRangePair)obj;
                    // A start below 1 or past the last page drops the whole pair, whatever its
                    // end.
                    if (prp.nStart <= total && prp.nStart > 0)
                    {
                        // An end of -1 means through the last page.
                        if (prp.nEnd == -1)
                        {
                            prp.nEnd = total;
                        }
                        if (prp.nEnd > total)
                        {
                            prp.nEnd = total;
                        }
                        // A reversed pair such as 8-3 adds nothing.
                        if (prp.nStart <= prp.nEnd)
                        {
                            if (prp.nStart == prp.nEnd)
                            {
                                wmList.Add(prp.nStart);
                            }
                            else
                            {
                                for (int i = prp.nStart; i <= prp.nEnd; i++)
                                {
                                    wmList.Add(i);
                                }
                            }
                        }
                    }
                }
                if (wmList.Count == 0)
                {
                    bNoPage = true;
                }
            }
            else
            {
                // Every n-th page where n exceeds the page count selects nothing, e.g. n 5 on a
                // 3-page file, so the method returns -1. Even/odd mode has no such check: a 1-page
                // file in even mode still writes an output with no watermark.
                if (bMultipleTimesPageRange == true)
                {
                    if (nMultipleNumber > total)
                    {
                        bNoPage = true;
                    }
                }
            }
            if (bNoPage == true)
            {
                // The early return happens before the stamper exists, so dstpath is not touched.
                reader.Close();
                return -1;
            }
            // The stamper copies the reader's pages into the new file and exposes per-page layers
            // for the added content.
            PdfStamper stamp = new PdfStamper(reader, new FileStream(dstpath, FileMode.Create));
            if (passwordout.Length > 0)
            {
                // 128-bit standard encryption with the same string as user and owner password.
                stamp.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, passwordout, passwordout, -1);//最后一个参数为权限设置        
            }

            // Pages are stamped in wmList order, so a duplicate page is drawn once per occurrence.
            if (bCustomPageRange == true)
            {
                if (wmList != null)
                {
                    foreach (Object obj in wmList)
                    {
                        int pageIndex = (int)obj;
                        AddPageWaterMark(stamp, reader, pageIndex);
                    }
                }
            }
            else
            {
                // Pages are 1-based. Custom mode never reaches this loop, and with no mode flag
                // set every page is stamped.
                for (int i = 1; i <= total; i++)
                {
                    if (bEvenOrOddPageRange == true)
                    {
                        // Even mode keeps 2, 4, 6 and so on. Odd mode keeps 1, 3, 5 and so on.
                        if (bEvenPage == true)
                        {
                            if (i % 2 != 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (i % 2 == 0)
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        if (bMultipleTimesPageRange == true)
                        {
                            // Keeps multiples of the step: with 3 on 10 pages, pages 3, 6 and 9.
                            if (i % nMultipleNumber != 0)
                            {
                                continue;
                            }
                        }
                    }
                    AddPageWaterMark(stamp, reader, i);
                }
            }

            // Closing the stamper writes the output. It is done before the reader is closed,
            // because the stamper still reads from it.
            stamp.Close();
            reader.Close();
            return retError;
        }

        /// <summary>
        /// Clears all three mode flags, then sets the one that matches rangetype. If rangetype
        /// matches none of the three, all stay false and WaterMark stamps every page.
        /// </summary>
        private void ConfigProperty()
        {
            bCustomPageRange = false;
            bEvenOrOddPageRange = false;
            bMultipleTimesPageRange = false;
            if (rangetype == PageRangeType.PageRangeType_Custom)
            {
                bCustomPageRange = true;
                customPageList = new ArrayList();
                int start = 0;
                int end = 0;
                // Custom syntax uses semicolons between entries and a hyphen inside a range:
                // "1;4-6" gives pairs (1,1) and (4,6). An empty entry, e.g. from a trailing
                // semicolon, or an open end like "5-", fails int.Parse and throws.
                string[] pagearry = pagerange.Split(';');
                foreach (string one_strPages in pagearry)
                {
                    int index = one_strPages.IndexOf('-');
                    if (index == -1)
                    {
                        start = int.Parse(one_strPages);
                        end = start;
                    }
                    else
                    {
                        string strBegin = one_strPages.Substring(0, index);
                        string strEnd = one_strPages.Substring(index + 1);
                        start = int.Parse(strBegin);
                        end = int.Parse(strEnd);
                    }
                    PageRangePair prp = new PageRangePair(start, end);
                    customPageList.Add(prp);
                }
            }
            else if (rangetype == PageRangeType.PageRangeType_EvenOrOdd)
            {
                bEvenOrOddPageRange = true;
                // A pagerange of 1 selects even pages. Any other integer selects odd pages.
                int evenvalue = int.Parse(pagerange);
                if (evenvalue == 1)
                {
                    bEvenPage = true;   //偶数
                }
                else
                {
                    bEvenPage = false;    //奇数
                }
            }
            else if (rangetype == PageRangeType.PageRangeType_MultipleTimes)
            {
                bMultipleTimesPageRange = true;
                int multipleValue = int.Parse(pagerange);
                // Steps below 2 are raised to 2, so "0" or "1" gives every second page rather than
                // a zero step.
                if (multipleValue < 2)
                {
                    nMultipleNumber = 2;
                }
                else
                {
                    nMultipleNumber = multipleValue;
                }
            }
        }

        /// <summary>
        /// Called once per selected page. It draws into the two layers the stamper provides: layer
        /// 0 goes beneath the existing page content and layer 1 above it. Each watermark lands only
        /// in the layer that matches its ontoppage.
        /// </summary>
        void AddPageWaterMark(PdfStamper stamp, PdfReader reader, int pageIndex)
        {
            PdfContentByte cb;
            // The page box may not start at the origin, so its left and bottom values are added to
            // every offset.
            Rectangle pagesize = reader.GetPageSize(pageIndex);
            float pageleft = pagesize.Left;
            float pagebottom = pagesize.Bottom;
            bool ontoppage = true;
            for (int layer = 0; layer < 2; layer++)
            {
                if (layer == 0)
                {
                    ontoppage = false;
                    cb = stamp.GetUnderContent(pageIndex);
                }
                else
                {
                    ontoppage = true;
                    cb = stamp.GetOverContent(pageIndex);
                }

                foreach (Object obj in imageWaterMarkList)
                {
                    WaterMark_Image waterimage = (WaterMark_Image)obj;

                    if (ontoppage != waterimage.ontoppage)
                    {
                        continue;
                    }

                    bool bDeleteTmpFile = false;
                    string sImagePath = waterimage.path;//picpath
                    PdfTemplate pt = null;
                    // On a cache hit the stored template is placed and all decoding is skipped.
                    // The template keeps the rotation, opacity and blend of the first entry that
                    // built it for this path, and later entries with the same path only supply
                    // their offsets.
                    bool bFind = imageMap.TryGetValue(sImagePath, out pt);
                    if (bFind == true)
                    {
                        cb.AddTemplate(pt, waterimage.offsetx + pageleft, waterimage.offsety + pagebottom);
                        continue;
                    }
                    int picType = ImageType.GetImageType(sImagePath);
                    // Format conversion applies only to non-mask images. Mask images are loaded as
                    // they are.
                    if (waterimage.bmask == false)
                    {
                        if (picType == ImageType.START_TYPE_EMF_IMAGE)
                        {
                            FileInfo emfInfo = new FileInfo(sImagePath);
                            // The size is a whole number of MiB, so an EMF is converted to a
                            // temporary JPEG at quality 90 only from 5 MiB up. For example, 4.8
                            // MiB rounds down to 4 and stays EMF. A failed conversion keeps the
                            // original file.
                            int filesize = (int)(emfInfo.Length / (1024 * 1024));
                            if (filesize > 4)
                            {
                                string tmpimagepath = Path.GetTempFileName();
                                bool retFlag = Win32ImageConvertWrapper.ConvertImage2Jpg(sImagePath, tmpimagepath, 90);
                                if (retFlag == true)
                                {
                                    sImagePath = tmpimagepath;
                                    bDeleteTmpFile = true;
                                }
                            }
                        }
                        else if (picType == ImageType.START_TYPE_WMF_IMAGE || picType == ImageType.GIF || 
                            picType == ImageType.START_TYPE_JPEGXR_IMAGE)
                        {
                            // WMF goes through GDI+, while GIF and JPEG XR use the generic
                            // converter. A null result means conversion failed, and the original
                            // path is kept.
                            string tmpimagepath;
                            if (picType == ImageType.START_TYPE_WMF_IMAGE)
                            {
                                tmpimagepath = (Win32ImageConvertWrapper.ConvertWmf2JpgByGdiPlus(sImagePath));
                            }
                            else
                            {
                                tmpimagepath = (Win32ImageConvertWrapper.ConvertImage2Jpg(sImagePath, 90));
                            }
                            if (tmpimagepath != null) {
                                sImagePath = tmpimagepath;
                                bDeleteTmpFile = true;
                            }
                        }
                    }

                    int nXres = 72;
                    int nYres = 72;
                    Image image = Image.GetInstance(sImagePath);

                    if (waterimage.bmask == true)
                    {
                        image.MakeMask();
                        image.Inverted = false;
                    }
                    // Resolution drives the physical size below. EMF is fixed at 72. A value of 10
                    // or less is treated as missing, and for JPEG it is then read from the file,
                    // with 72 as the last fallback.
                    nXres = image.DpiX;
                    nYres = image.DpiY;

                    if (picType == ImageType.START_TYPE_EMF_IMAGE)
                    {
                        nXres = 72;
                        nYres = 72;
                    }
                    else if (nXres <= 10 || nYres <= 10)
                    {
                        if (picType == ImageType.JPEG)
                        {
                            float jpgDpiX = 72;
                            float jpgDpiY = 72;
                            Win32ImageConvertWrapper.GetJpgResolution(sImagePath, ref jpgDpiX, ref jpgDpiY);
                            nXres = (int)jpgDpiX;
                            nYres = (int)jpgDpiY;
                        }
                        if (nXres <= 10 || nYres <= 10)
                        {
                            nXres = 72;
                            nYres = 72;
                        }
                    }

                    // Converts pixels to points so the image keeps its physical size: 300 px at
                    // 150 dpi gives 72 × 300 / 150 = 144 pt, i.e. 2 inches.
                    float newwidth = 72.0f * image.PlainWidth / nXres;
                    float newheight = 72.0f * image.PlainHeight / nYres;
                    image.ScaleAbsolute(newwidth, newheight);
                    PdfGState gs = null;
                    if (waterimage.transparency == true)
                    {
                        gs = new PdfGState();
                        gs.FillOpacity = waterimage.objectopacity;
                        // Values 1 to 12 map to the named PDF blend modes, and any other positive
                        // value falls back to Multiply. A value of 0 leaves the blend mode unset.
                        if (waterimage.blendmode > 0)
                        {
                            String strBlendMode = "Multiply";
                            switch (waterimage.blendmode)
                            {
                                case 1:
                                    strBlendMode = "Normal";
                                    break;
                                case 2:
                                    strBlendMode = "Multiply";
                                    break;
                                case 3:
                                    strBlendMode = "Screen";
                                    break;
                                case 4:
                                    strBlendMode = "Overlay";
                                    break;
                                case 5:
                                    strBlendMode = "Darken";
                                    break;
                                case 6:
                                    strBlendMode = "Lighten";
                                    break;
                                case 7:
                                    strBlendMode = "ColorDodge";
                                    break;
                                case 8:
                                    strBlendMode = "ColorBurn";
                                    break;
                                case 9:
                                    strBlendMode = "HardLight";
                                    break;
                                case 10:
                                    strBlendMode = "SoftLight";
                                    break;
                                case 11:
                                    strBlendMode = "Difference";
                                    break;
                                case 12:
                                    strBlendMode = "Exclusion";
                                    break;
                                default:
                                    strBlendMode = "Multiply";
                                    break;
                            }
                            PdfName pdfBlendMode = new PdfName(strBlendMode);
                            gs.BlendMode = pdfBlendMode;
                        }
                    }

                    // A mask image becomes a stencil painted in maskcolor and is drawn inline on
                    // each page without caching. SaveState and RestoreState keep its opacity,
                    // overprint and fill from reaching later drawing.
                    if (waterimage.bmask == true)
                    {
                        image.RotationDegrees = waterimage.roate;
                        image.SetAbsolutePosition(waterimage.offsetx + pageleft, waterimage.offsety + pagebottom);
                        cb.SaveState();
                        if (gs != null)
                        {
                            cb.SetGState(gs);
                        }
                        if (waterimage.overprint == true)
                        {
                            cb.SetOverPrint(true, true);
                        }

                        cb.SetCmykColorFillF(waterimage.maskcolor.Cyan, waterimage.maskcolor.Magenta,
                            waterimage.maskcolor.Yellow, waterimage.maskcolor.Black);
                        cb.AddImage(image, true);
                        cb.RestoreState();
                    }
                    else
                    {
                        // A non-mask image is drawn once into a template the size of the scaled
                        // image, at the template's origin. The template is then cached and placed
                        // at the offset.
                        image.RotationDegrees = waterimage.roate;
                        image.SetAbsolutePosition(0, 0);
                        pt = cb.CreateTemplate(image.ScaledWidth, image.ScaledHeight);
                        if (gs != null)
                        {
                            pt.SetGState(gs);
                        }
                        if (waterimage.overprint == true)
                        {
                            pt.SetOverPrint(true, true);
                        }
                        pt.SetCmykColorFillF(1, 0, 0, 0);
                        pt.AddImage(image);
                        imageMap.Add(waterimage.path, pt);
                        cb.AddTemplate(pt, waterimage.offsetx + pageleft, waterimage.offsety + pagebottom);
                    }

                    // The temporary converted file is deleted once Image.GetInstance has loaded
                    // it. A cache hit never reaches this point, because no conversion happened.
                    if (bDeleteTmpFile == true)
                    {
                        File.Delete(sImagePath);
                    }
                }

				foreach(Object obj in strWaterMarkList)
                {
                    WaterMark_Str waterstr = (WaterMark_Str)obj;
                    if(ontoppage != waterstr.ontoppage)
                    {
                        continue;
                    }

                    bool bEmbed = false;
                    bool bFindInstallFont = true;
                    // When the named font is found among installed fonts, its TrueType file is
                    // used with Identity-H encoding. Otherwise Helvetica with CP1252 is used.
                    string fontpath = SystemFonts.GetTrueTypeFileName(waterstr.fontname);
                    if(fontpath == null)
                    {
                        bFindInstallFont = false;
                    }
                    BaseFont font;
                    if(bEmbed == true)
                    {
                        if(bFindInstallFont == true)
                        {
                            font = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                        }
                        else
                        {
                            font = BaseFont.CreateFont("Helvetica", BaseFont.CP1252, BaseFont.EMBEDDED);
                        }
                    }
                    else
                    {
                        if(bFindInstallFont == true)
                        {
                            font = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
                        }
                        else
                        {
                            font = BaseFont.CreateFont("Helvetica", BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                        }
                    }
                    // Saving the state scopes the opacity and fill color to this one text item.
                    cb.SaveState();
                    if(waterstr.transparency == true)
                    {
                        PdfGState gs = new PdfGState();
                        gs.FillOpacity = waterstr.objectopacity;
                        cb.SetGState(gs);
                    }
                    cb.SetColorFill(waterstr.strokepaint);
                    cb.BeginText();

                    float M_PI = (float)3.141592654;
                    // Converts degrees to radians. For 45° that is about 0.785, so cos and sin are
                    // both about 0.707, and the matrix rotates the text counterclockwise about its
                    // origin at the offset point.
                    float tmpmargin = waterstr.roate / 180 * M_PI;
                    //三角函数只能接受弧度值
                    cb.SetTextMatrix((float)System.Math.Cos(tmpmargin), (float)System.Math.Sin(tmpmargin),
                        -(float)System.Math.Sin(tmpmargin), (float)System.Math.Cos(tmpmargin),
                        waterstr.offsetx + pageleft, waterstr.offsety + pagebottom);

                    cb.SetFontAndSize(font, waterstr.fontsize);
                    // The text starts at the text-matrix origin, so its baseline begins at the
                    // page offset, rotated by the angle.
                    cb.ShowText(waterstr.contents);
                    cb.EndText();
                    cb.RestoreState();
                }
            }
        }
    }
}
