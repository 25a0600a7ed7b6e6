/*
 * Builds a new PDF from selected pages of one or more source PDFs, as set up by an XML element,
 * and can stamp a rotated text mark on each page. PDFExtract_DstFile and PDFExtract_SrcFileList
 * parse the DstFile and SrcFile elements. Each FileName child becomes a PDFExtract_SrcFile that
 * turns its range text into a custom list, an even/odd choice or an every-nth-page rule. Extract
 * opens each source once through a reader cache, resolves the pages to take, and draws each one
 * upright on an output page sized to its rotated box, followed by the optional mark.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Text;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Output settings for Extract: the destination path, an optional password, a preview flag, and
    /// the text, angle and font of the mark. Only path is required.
    /// </summary>
    public class PDFExtract_DstFile
    {
        public string path;
        public string password;
        public bool preview;
        public string stringmark;
        public float rotate;
        public string fontname;

        public PDFExtract_DstFile(XmlNode root)
        {
            path = "";
            password = "";
            preview = false;
            stringmark = "";
            // rotate is the mark angle in degrees, since DrawDemoWaterMark converts it to radians.
            // Unless the XML overrides it, the default gives a 30-degree tilt.
            rotate = 30;
            fontname = "Arial";

            if (root != null)
            {
                XmlElement element = (XmlElement)(root);
                if (element.HasAttribute("path"))
                {
                    path = element.GetAttribute("path");
                }

                if (element.HasAttribute("password"))
                {
                    password = element.GetAttribute("password");
                }

                if (element.HasAttribute("preview"))
                {
                    // preview must be an integer: zero means false and any other value means true.
                    // A non-numeric value makes Int32.Parse throw.
                    preview = Int32.Parse(element.GetAttribute("preview")) == 0 ? false : true;
                }

                if (element.HasAttribute("stringmark"))
                {
                    stringmark = element.GetAttribute("stringmark");
                }

                if (element.HasAttribute("rotate"))
                {
                    // The invariant culture makes "45.5" parse the same way on every machine
                    // locale.
                    rotate = float.Parse(element.GetAttribute("rotate"), CultureInfo.InvariantCulture);
                }

                if (element.HasAttribute("fontname"))
                {
                    fontname = element.GetAttribute("fontname");
                }
            }

            // An empty path is rejected whether the attribute is missing or given as an empty
            // string.
            if (path.Length == 0)
            {
                throw new Exception("PDFExtract_DstFile:: path attribute is empty\n");
            }            
        }
    }

    /// <summary>
    /// Parses the SrcFile element. Its rangetype, pagerange and password attributes act as defaults
    /// for every FileName child.
    /// </summary>
    public class PDFExtract_SrcFileList
    {
        public int rangetype;
        public string pagerange;
        public string password;        
        public ArrayList pdfExtractFileList;

        public PDFExtract_SrcFileList(XmlNode root)
        {
            pdfExtractFileList = new ArrayList();
            rangetype = PageRangeType.PageRangeType_Custom;
            pagerange = "1";
            password = "";
            if (root != null)
            {
                XmlElement element = (XmlElement)(root);
                string strValue;
                if (element.HasAttribute("rangetype"))
                {
                    strValue = element.GetAttribute("rangetype");
                    rangetype = Int32.Parse(strValue);
                }
                if (element.HasAttribute("pagerange"))
                {
                    pagerange = element.GetAttribute("pagerange");
                }
                if (element.HasAttribute("password"))
                {
                    password = element.GetAttribute("password");
                }
                XmlNodeList list = element.SelectNodes("FileName");
                foreach (XmlNode node in list)
                {
                    XmlElement element1 = (XmlElement)(node);
                    // Each FileName starts from the list-level defaults and overrides only the
                    // attributes it carries itself.
                    int loc_rangetype = rangetype;
                    string loc_pagerange = pagerange;
                    string loc_path = "";
                    string loc_password = password;
                    if (element1.HasAttribute("rangetype"))
                    {
                        strValue = element1.GetAttribute("rangetype");
                        loc_rangetype = Int32.Parse(strValue);
                    }
                    if (element1.HasAttribute("pagerange"))
                    {
                        loc_pagerange = element1.GetAttribute("pagerange");
                    }
                    if (element1.HasAttribute("path"))
                    {
                        loc_path = element1.GetAttribute("path");
                    }
                    if (element1.HasAttribute("password"))
                    {
                        loc_password = element1.GetAttribute("password");
                    }
                    // Entries whose path does not exist are dropped without an error. If none
                    // remain, the PDFExtract constructor fails.
                    if (File.Exists(loc_path))
                    {
                        pdfExtractFileList.Add(new PDFExtract_SrcFile(loc_rangetype, loc_pagerange, loc_path, loc_password));
                    }
                }
            }
        }
    }

    /// <summary>
    /// One source file plus its parsed page selection. Exactly one of the three range flags ends up
    /// true, chosen by rangetype.
    /// </summary>
    public class PDFExtract_SrcFile
    {
        public int rangetype;
        public string pagerange;
        public string path;
        public string password;

        public bool bCustomPageRange;
        public ArrayList customPageList;

        public bool bEvenOrOddPageRange;
        public bool bEvenPage;

        public bool bMultipleTimesPageRange;
        public int nMultipleNumber;

        public PDFExtract_SrcFile(int rangetype, string pagerange, string path, string password)
        {
            this.pagerange = pagerange;
            this.path = path;
            this.password = password;

            // An unknown rangetype falls back to Custom with the range "1", so the entry selects
            // only the first page.
            if (!PageRangeType.IsValidPageRangeType(rangetype))
            {
                rangetype = PageRangeType.PageRangeType_Custom;
                this.pagerange = "1";
            }            
            this.rangetype = rangetype;

            ConfigProperty();
        }        
        
        /// <summary>
        /// Turns pagerange into the form Extract uses. It must run after rangetype and pagerange
        /// are final, which the constructor ensures.
        /// </summary>
        void ConfigProperty()
        {
            bCustomPageRange = false;
            bEvenOrOddPageRange = false;
            bMultipleTimesPageRange = false;

            if (rangetype == PageRangeType.PageRangeType_Custom)
            {
                bCustomPageRange = true;

                customPageList = new ArrayList();
                int nStart = 0;
                int nEnd = 0;
                // Ranges are separated by ';', and each item is either "n" or "start-end" split at
                // the first '-'. For example, "1;3-5" gives the pairs (1,1) and (3,5), and "5--1"
                // gives (5,-1), which Extract reads as page 5 to the end. Empty or non-numeric
                // parts make int.Parse throw.
                string[] numbers = this.pagerange.Split(';');

                foreach (string strNum in numbers)
                {
                    int index = strNum.IndexOf('-');
                    if (index == -1)
                    {
                        nStart = int.Parse(strNum);
                        nEnd = nStart;
                    }
                    else
                    {
                        string strStart = strNum.Substring(0, index);
                        string strEnd = strNum.Substring(index + 1);
                        nStart = int.Parse(strStart);
                        nEnd = int.Parse(strEnd);
                    }

                    PageRangePair rangePair = new PageRangePair(nStart, nEnd);
                    customPageList.Add(rangePair);
                }
            }
            else if (rangetype == PageRangeType.PageRangeType_EvenOrOdd)
            {
                bEvenOrOddPageRange = true;

                // "1" selects even pages, and any other integer selects odd pages.
                int nEvenOrOdd = int.Parse(pagerange);
                bEvenPage = (nEvenOrOdd == 1 ? true : false);
            }
            else if (rangetype == PageRangeType.PageRangeType_MultipleTimes)
            {
                bMultipleTimesPageRange = true;

                int nMultiple = int.Parse(pagerange);
                // Values below 2 are raised to 2, so the rule never selects every page. For
                // example, "3" takes pages 3, 6, 9 and so on.
                if (nMultiple < 2)
                {
                    nMultipleNumber = 2;
                }
                else
                {
                    nMultipleNumber = nMultiple;
                }
            }
        }
    }

    /// <summary>
    /// Drives extraction: the constructor validates and collects the sources, and Extract writes
    /// the output.
    /// </summary>
    public class PDFExtract
    {
        PDFExtract_DstFile dstFile;
        PDFExtract_SrcFileList srcFile;
        ArrayList pdffiles;

        /// <summary>
        /// Needs both a DstFile and a SrcFile child element. It throws when they are missing or
        /// when no listed file exists.
        /// </summary>
        public PDFExtract(XmlNode root)
        {
            XmlNode dstFileNode = root["DstFile"];
            XmlNode srcFileNode = root["SrcFile"];

            if (dstFileNode == null)
            {
                throw new Exception("PDFConcat: dstFileNode is empty\n");
            }

            if (srcFileNode == null)
            {
                throw new Exception("PDFConcat: srcFileNode are empty\n");
            }

            dstFile = new PDFExtract_DstFile(dstFileNode);

            srcFile = null;
            if (srcFileNode != null)
            {
                srcFile = new PDFExtract_SrcFileList(srcFileNode);
            }

            pdffiles = new ArrayList();
            if (srcFile != null)
            {
                pdffiles.AddRange(srcFile.pdfExtractFileList);
            }           

            if (pdffiles.Count == 0)
            {
                throw new Exception("PDFExtract: no file found \n");
            }
            
        }

        /// <summary>
        /// Writes the selected pages of each source, in list order, into dstFile.path. It returns 0
        /// on every path that completes; failures surface as exceptions.
        /// </summary>
        public int Extract()
        {
            int ret = 0;            
            
            // Readers are cached by path so that a file listed twice is parsed once. They stay
            // open until after document.Close.
            Dictionary<string, PdfReader> mapFilePdfReader = new Dictionary<string, PdfReader>();            

            int nRotate = 0;

            float f_width = 0, f_height = 0;

            Document document = new Document();

            // The PDF version and encryption are set before Open, because the writer needs them
            // before any output is written.
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(dstFile.path, FileMode.Create));
            writer.PdfVersion = PdfWriter.VERSION_1_7;

            // Preview takes precedence: when it is set, dstFile.password is ignored and the output
            // is encrypted with no passwords and no permissions granted.
            if (dstFile.preview)
            {
                writer.SetEncryption(2, "", "", 0);
            }
            else if (dstFile.password.Length > 0)
            {
                writer.SetEncryption(2, dstFile.password, dstFile.password, -1);
            }

            document.AddCreator("EpxService");
            document.AddAuthor("EpxService PDF Output");
            document.Open();
            PdfContentByte cb = writer.DirectContent;
            
            foreach(object o in pdffiles)
            {
                PDFExtract_SrcFile pdfExtractFile = (PDFExtract_SrcFile)o;
                string loc_path = pdfExtractFile.path;
                string loc_password = pdfExtractFile.password;                

                PdfReader reader = null;

                bool bFound = mapFilePdfReader.ContainsKey(loc_path);

                if (bFound)
                {
                    reader = mapFilePdfReader[loc_path];
                }
                else
                {
                    try
                    {
                        if (loc_password.Length == 0)
                        {
                            reader = new PdfReader(loc_path);
                        }
                        else
                        {
                            reader = new PdfReader(loc_path, Encoding.UTF8.GetBytes(loc_password));
                        }
                        mapFilePdfReader[loc_path] = reader;    
                    } 
                    catch (Exception exception)
                    {
                        // Open failures are rethrown as ExcpetionPDFReadPermission, with the
                        // original message kept.
                        throw new ExcpetionPDFReadPermission(exception.Message);
                    }
                }    
                
                int nPageCount = reader.NumberOfPages;

                // Ranges are clamped to the real page count and expanded in order. With 10 pages,
                // "3-5;8-20;12" yields 3, 4, 5, 8, 9, 10: the end 20 is cut to 10 and the range
                // starting at 12 is skipped. Repeated or overlapping ranges repeat pages.
                ArrayList customPageList = null;
                if (pdfExtractFile.bCustomPageRange)
                {
                    customPageList = new ArrayList();
                    foreach (object pInfo in pdfExtractFile.customPageList)
                    {
                        PageRangePair rangePair = (PageRangePair)pInfo;
                        if (rangePair.nStart > nPageCount) continue;
                        if (rangePair.nStart <= 0) continue;

                        // An end of -1 means "to the last page". It comes from a range such as
                        // "5--1".
                        if (rangePair.nEnd == -1)
                        {
                            rangePair.nEnd = nPageCount;
                        }
                        if (rangePair.nEnd > nPageCount)
                        {
                            rangePair.nEnd = nPageCount;
                        }
                        if (rangePair.nStart > rangePair.nEnd) continue;

                        if (rangePair.nStart == rangePair.nEnd)
                        {
                            customPageList.Add(rangePair.nStart);
                        }
                        else
                        {
                            for (int pp = rangePair.nStart; pp <= rangePair.nEnd; pp++)
                            {
                                customPageList.Add(pp);
                            }
                        }
                    }

                    // A file whose custom ranges all fall outside its pages adds nothing and is
                    // skipped.
                    if (customPageList.Count == 0) continue;
                }
                else if (pdfExtractFile.bMultipleTimesPageRange)
                {
                    // When n exceeds the page count no page number is a multiple of n, so the file
                    // is skipped before any import.
                    if (pdfExtractFile.nMultipleNumber > nPageCount)
                    {//没有页面满足条件，跳过
                        continue;
                    }
                }

                if (pdfExtractFile.bCustomPageRange)
                {
                    if (customPageList != null)
                    {
                        foreach (object obj in customPageList)
                        {
                            int i = (int)obj;              
                            PdfImportedPage page;
                            try
                            {
                                page = writer.GetImportedPage(reader, i);
                            }
                            catch (Exception exception)
                            {
                                throw new ExcpetionPDFFullPermission(exception.Message);
                            }

                            Rectangle rectCropbox = null;
                            rectCropbox = page.BoundingBox;

                            f_width = rectCropbox.Width;
                            f_height = rectCropbox.Height;                            

                            // The page's /Rotate value is reversed into a drawing angle, as in
                            // PDFConcat. For example, /Rotate 90 gives 270 and /Rotate 0 gives 0.
                            nRotate = reader.GetPageRotation(i);
                            nRotate = 360 - nRotate;
                            if (nRotate == 360)
                                nRotate = 0;

                            float sw = 0;
                            float sh = 0;

                            // sw and sh are the upright size of the output page. A 612x792 page
                            // with a quarter turn becomes 792x612.
                            if (nRotate == 0 || nRotate == 180)
                            {
                                sw = rectCropbox.Width;
                                sh = rectCropbox.Height;
                            }
                            else if (nRotate == 90 || nRotate == 270)
                            {
                                sw = rectCropbox.Height;
                                sh = rectCropbox.Width;
                            }                           

                            if (nRotate >= 360)
                            {
                                nRotate = nRotate - 360;
                            }

                            if (nRotate == 90 || nRotate == 270)
                            {
                                float loc_w = f_width;
                                f_width = f_height;
                                f_height = loc_w;
                            }
                                                     
                            // Each output page is sized to its own source page, so sizes can vary
                            // within the output.
                            document.SetPageSize(new Rectangle(sw, sh));
                            document.NewPage();                         

                            float cos;
                            float sin;

                            if (nRotate == 90)
                            {
                                cos = 0;
                                sin = 1;
                            }
                            else if (nRotate == 180)
                            {
                                cos = -1;
                                sin = 0;
                            }
                            else if (nRotate == 270)
                            {
                                cos = 0;
                                sin = -1;
                            }
                            else
                            {
                                cos = 1;
                                sin = 0;
                            }

                            System.Drawing.Drawing2D.Matrix matrix = null;
                            float cX = 0.0f;
                            float cY = 0.0f;

                            matrix = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0);                            
                            cX = f_width / 2;
                            cY = f_height / 2;

                            // Multiply prepends, so points are first moved by half the crop box,
                            // which centres the template on the origin. They are then rotated and
                            // moved to the centre of the new page. For a 612x792 page turned 270,
                            // the centre is (396, 306).
                            matrix.Multiply(new System.Drawing.Drawing2D.Matrix(cos, sin, -sin, cos, cX, cY));
                            matrix.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -rectCropbox.Width / 2, -rectCropbox.Height / 2));

                            float[] pPara = matrix.Elements;                            
                            cb.AddTemplate(page, pPara[0], pPara[1], pPara[2], pPara[3], pPara[4], pPara[5]); 

                            // The mark is drawn after the page content, so it lies on top of it.
                            DrawDemoWaterMark(cb, f_width, f_height); 

                        }
                    }
                }
                else
                {
                    // Without a custom list, every page from 1 is tested against the even/odd or
                    // every-nth rule. When neither applies, every page is taken.
                    for (int i = 1; i <= nPageCount; i++)
                    {                   
                        if (pdfExtractFile.bEvenOrOddPageRange)
                        {
                            if (pdfExtractFile.bEvenPage)
                            {
                                if (i % 2 != 0) continue;
                            }
                            else
                            {
                                if (i % 2 == 0) continue;
                            }
                        }
                        else if (pdfExtractFile.bMultipleTimesPageRange)
                        {
                            // This keeps only page numbers divisible by n. With n = 2 it takes
                            // pages 2, 4, 6 and so on.
                            if (i % (pdfExtractFile.nMultipleNumber) != 0) continue;
                        }

                        PdfImportedPage page;
                        try
                        {
                            page = writer.GetImportedPage(reader, i);
                        }
                        catch (Exception exception)
                        {
                            throw new ExcpetionPDFFullPermission(exception.Message);
                        }

                        Rectangle rectCropbox = null;
                        rectCropbox = page.BoundingBox;
                        
                        f_width = rectCropbox.Width;
                        f_height = rectCropbox.Height;                        

                        nRotate = reader.GetPageRotation(i);
                        nRotate = 360 - nRotate;
                        if (nRotate == 360)
                            nRotate = 0;

                        float sw = 0;
                        float sh = 0;

                        if (nRotate == 0 || nRotate == 180)
                        {
                            sw = rectCropbox.Width;
                            sh = rectCropbox.Height;
                        }
                        else if (nRotate == 90 || nRotate == 270)
                        {
                            sw = rectCropbox.Height;
                            sh = rectCropbox.Width;
                        }

                        
                        if (nRotate >= 360)
                        {
                            nRotate = nRotate - 360;
                        }

                        if (nRotate == 90 || nRotate == 270)
                        {
                            float loc_w = f_width;
                            f_width = f_height;
                            f_height = loc_w;
                        }

                        document.SetPageSize(new Rectangle(sw, sh));
                        document.NewPage();
                        

                        float cos;
                        float sin;

                        if (nRotate == 90)
                        {
                            cos = 0;
                            sin = 1;
                        }
                        else if (nRotate == 180)
                        {
                            cos = -1;
                            sin = 0;
                        }
                        else if (nRotate == 270)
                        {
                            cos = 0;
                            sin = -1;
                        }
                        else
                        {
                            cos = 1;
                            sin = 0;
                        }

                        System.Drawing.Drawing2D.Matrix matrix = null;
                        float cX = 0.0f;
                        float cY = 0.0f;

                        matrix = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0);
                        cX = f_width / 2; ;
                        cY = f_height / 2;
                        
                        matrix.Multiply(new System.Drawing.Drawing2D.Matrix(cos, sin, -sin, cos, cX, cY));
                        matrix.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -rectCropbox.Width / 2, -rectCropbox.Height / 2));

                        float[] pPara = matrix.Elements;
                        
                        cb.AddTemplate(page, pPara[0], pPara[1], pPara[2], pPara[3], pPara[4], pPara[5]);

                        DrawDemoWaterMark(cb, f_width, f_height);
                    }
                }
            }

            // The current page is marked as having content, so Close still writes a page even when
            // every source was skipped.
            writer.PageEmpty = false;
            document.Close();
            // Readers are closed only after document.Close, because the writer reads imported page
            // data from them while finishing the file.
            Dictionary<string, PdfReader>.ValueCollection vals = mapFilePdfReader.Values;
            foreach(PdfReader pp in vals)
            {
                if (pp != null)
                {
                    pp.Close();
                }
            }
            mapFilePdfReader.Clear();


            return ret;
        }

        /// <summary>
        /// Stamps dstFile.stringmark in 50% gray at the centre of a page of the given size, rotated
        /// by dstFile.rotate degrees about the text's own centre. Nothing is drawn when the mark
        /// text is empty.
        /// </summary>
        private void DrawDemoWaterMark(PdfContentByte layer,float fWidth, float fHeight)
        {
            if (dstFile.stringmark.Length > 0)
            {
                bool bUseTheSameFontAsSpire = true;

                //user system fonts
                string ttfName = SystemFonts.GetTrueTypeFileName(dstFile.fontname);
                // A system TrueType file for fontname is embedded with Identity-H encoding. When
                // no file is found, the code falls back to Helvetica with CP1252 encoding.
                if (ttfName == null)
                {
                    bUseTheSameFontAsSpire = false;
                }                
                BaseFont baseFont;
                if (bUseTheSameFontAsSpire)
                {
                    baseFont = BaseFont.CreateFont(ttfName, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                }
                else
                {
                    baseFont = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.EMBEDDED);
                }
                
                float fontSize = 64;
                // Pages narrower than 100 points or shorter than 60 points get 12-point text
                // instead of 64-point text.
                if (fWidth < 100 || fHeight < 60)
                {
                    fontSize = 12;
                }
                float textLength = baseFont.GetWidthPoint(dstFile.stringmark, fontSize);

                float textHeight = fontSize;
                // (x, y) is the start of a text box of the given width and height, centred on the
                // page. On a 612x792 page with a 300-wide mark at size 64, the start is (156,
                // 364).
                float x = (fWidth - textLength) / 2;
                float y = (fHeight - textHeight) / 2 ;

                layer.SaveState();
                layer.SetGrayFill(0.5f);
                layer.SetGrayStroke(0.5f);
                layer.BeginText();
                // 输出显示位置
                layer.MoveText(x, y);
                layer.SetFontAndSize(baseFont, fontSize);

                // Converts degrees to radians. For example, 30 degrees becomes about 0.5236.
                float yy = dstFile.rotate / 180f * 3.1415927f;
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix((float)System.Math.Cos(yy), (float)System.Math.Sin(yy), -(float)System.Math.Sin(yy), (float)System.Math.Cos(yy), x + textLength / 2, y + textHeight / 2);
                // The prepended translation makes the matrix rotate about the text centre (x +
                // textLength/2, y + textHeight/2) and not about the page origin.
                matrix.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -(x + textLength / 2), -(y + textHeight / 2)));
                float[] pPara = matrix.Elements;

                layer.SetTextMatrix(pPara[0], pPara[1], pPara[2], pPara[3], pPara[4], pPara[5]);
                // MoveText is measured through the text matrix just set, so the text starts at (x,
                // y) rotated about the text centre, and the line runs at the mark angle.
                layer.MoveText(x, y);
                layer.ShowText(dstFile.stringmark);

                layer.EndText();
                // RestoreState undoes the gray colours and text settings, so later drawing on the
                // page is unaffected.
                layer.RestoreState();
            }
           
        }
    }
}
