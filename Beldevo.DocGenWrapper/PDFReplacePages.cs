/*
 * Builds a new PDF at a configured destination by copying the pages of a source PDF in order,
 * swapping chosen pages for pages taken from other PDFs. PDFReplacePages reads the source path,
 * the passwords and the replacement files from an XML node in its constructor. It opens one
 * PdfReader per replacement file and fills a map from source page number to ReplacePagesObj, which
 * names a replacement file and a page in it. ReplacePages then walks the source pages, imports
 * each one from the source or from its mapped replacement, draws it on a new page with a transform
 * chosen by the page's rotation, and closes the readers. ReplacePagePair is a pair of page numbers
 * ordered by its source page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Xml;
using System.IO;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// 替换页面
    /// </summary>
    public class ReplacePagePair : IComparable
    {
        /// <summary>
        /// 原始PDF文档的页码
        /// </summary>
        public int srcPageindex = 0;
        /// <summary>
        /// 替换过后生成新的文档的页码
        /// </summary>
        public int dstPageindex = 0;
        public ReplacePagePair(int srcPageindex, int dstPageindex)
        {
            this.srcPageindex = srcPageindex;
            this.dstPageindex = dstPageindex;
        }

        #region IComparable 成员
        /// <summary>
        /// 排序时会执行，按原始页码比较
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Any argument that is not a ReplacePagePair, null included, throws ArgumentException;
            // only srcPageindex is compared, so two pairs with the same source page sort as equal
            // whatever their dstPageindex.
            if (obj is ReplacePagePair)
            {
                ReplacePagePair page2 = (ReplacePagePair)obj;
                return srcPageindex.CompareTo(page2.srcPageindex);
            }
            else
                throw new ArgumentException("object is not a ReplacePagePair");
        }
        #endregion
    }

    /// <summary>
    /// A替换B并且从指定的位置开始,A替换B 
    /// path="A文件的路径" dstPageindex="用A文件替换B文件出现的起始页码"
    /// </summary>
    public class ReplacePagesObj
    {
        /// <summary>
        /// Used as the key into replaceFileDict, so it must be exactly the string given as the
        /// SrcFile path for the reader lookup in ReplacePages to find it.
        /// </summary>
        public string path = "";
        /// <summary>
        /// 1-based page number in the replacement file; -1 makes ReplacePages take that file's last
        /// page.
        /// </summary>
        public int dstPageindex = 0;

        public ReplacePagesObj(string path, int dstPageindex)
        {
            this.path = path;
            this.dstPageindex = dstPageindex;
        }
    }

    /// <summary>
    /// C#的PDFReader是无法读取Acrobat 6.0之后创建的使用AES加密方式加密的PDF文件。
    /// 故使用3.85的DocGen dll来做PDFReader。   2013.3
    /// </summary>
    public class PDFReplacePages
    {
        /// <summary>
        /// Source PDF; the constructor throws unless this names an existing file.
        /// </summary>
        public string path = "";
        /// <summary>
        /// Passed to PdfReader as UTF-8 bytes; when empty, the source is opened without a password.
        /// </summary>
        public string password = "";
        public string dstpath = "";
        /// <summary>
        /// When non-empty, ReplacePages encrypts the output using this value as both the user and
        /// the owner password.
        /// </summary>
        public string passwordout = "";

        //待替换的页面从第几页替换，替换的是那些页面，以及从哪一页开始替换；replacePageDict用于存放所有替换页面
        private Dictionary<int, ReplacePagesObj> replacePageDict;
        //保存已经打开的替换文件Pdfreader对象；
        private Dictionary<string, PdfReader> replaceFileDict;
        /// <summary>
        /// 初始化数据，在map中保存了所有要替换的文件信息
        /// </summary>
        /// <param name="root"></param>
        public PDFReplacePages(XmlNode root)
        {
            replacePageDict = new Dictionary<int, ReplacePagesObj>();
            replaceFileDict = new Dictionary<string, PdfReader>();
            path = "";
            password = "";
            dstpath = "";
            passwordout = "";


            // The FileName element is required; a missing path attribute leaves path empty, which
            // then fails the File.Exists check.
            XmlNode pathnode = root["FileName"];
            if (pathnode == null)
            {
                throw new Exception("PDFReplacePages: FileName Node is empty\n");
            }
            XmlElement pathelement = (XmlElement)pathnode;

            if (pathelement.HasAttribute("path"))
            {
                path = pathelement.GetAttribute("path");
            }

            if (!File.Exists(path))
            {
                throw new Exception("PDFReplacePages: pdf file is not exist\n");
            }
            if (pathelement.HasAttribute("password"))
            {
                password = pathelement.GetAttribute("password");
            }

            if (pathelement.HasAttribute("dstpath"))
            {
                dstpath = pathelement.GetAttribute("dstpath");
            }
            if (pathelement.HasAttribute("passwordout"))
            {
                passwordout = pathelement.GetAttribute("passwordout");
            }

            // dstpath is only checked for being non-empty here; ReplacePages creates that file or
            // overwrites it.
            if (dstpath.Length == 0)
            {
                throw new Exception("PDFReplacePages: dst pdf file is not exist\n");
            }

            //找出所有SrcFile的元素
            XmlNodeList srcFileNodeList = root.SelectNodes("SrcFile");
            // Each SrcFile is opened right away, so a missing or unreadable replacement file stops
            // construction even when it has no pagepair.
            foreach (XmlNode node in srcFileNodeList)
            {
                XmlElement element = (XmlElement)node;
                string subpath = "";
                string pagepair = "";
                string subpassword = "";

                //依次得到FileName的属性
                if (element.HasAttribute("path"))
                {
                    subpath = element.GetAttribute("path");
                }

                if (!File.Exists(subpath))
                {
                    throw new Exception("PDFReplacePages: replace pdf file is not exist\n");
                }

                if (element.HasAttribute("password"))
                {
                    subpassword = element.GetAttribute("password");
                }
                PdfReader reader;
                try
                {
                    // Any read failure, a wrong password included, is rethrown as
                    // ExcpetionPDFReadPermission carrying the original message.
                    if (subpassword.Length > 0)
                        reader = new PdfReader(subpath, Encoding.UTF8.GetBytes(subpassword));//由于可能含中文，故把原来的字符编码改为utf8编码
                    else
                        reader = new PdfReader(subpath);
                }
                catch (Exception ex)
                {
                    throw new ExcpetionPDFReadPermission(ex.Message);
                }

                // Keyed by the path exactly as written; if two SrcFile elements share a path, the
                // map keeps only the later reader.
                replaceFileDict[subpath] = reader;
                if (element.HasAttribute("pagepair"))
                {
                    pagepair = element.GetAttribute("pagepair");
                }
                // Without a pagepair the file is opened and kept, but no source page is mapped to
                // it.
                if (pagepair.Length != 0)
                {
                    ParsePagepair(pagepair, subpath);
                }
            }
        }

        /// <summary>
        /// Parses a value such as "3,1;-1,2": source page 3 gets page 1 of filepath, and key -1,
        /// which ReplacePages uses for the last source page, gets page 2. Each segment needs two
        /// comma-separated integers, otherwise int.Parse or the index throws; an empty segment,
        /// such as one after a trailing semicolon, throws as well. A source page that is already
        /// mapped, by this or an earlier SrcFile, is overwritten.
        /// </summary>
        private void ParsePagepair(string pagepair, string filepath)
        {
            //开始解析pagepair
            foreach (string srcpagestr in pagepair.Split(';'))
            {
                var page = srcpagestr.Split(',');

                int srcpageindex = int.Parse(page[0]);
                int dstpageindex = int.Parse(page[1]);
                replacePageDict[srcpageindex] = new ReplacePagesObj(filepath, dstpageindex);
            }
        }

        /// <summary>
        /// 按标记替换PDF页面
        /// </summary>
        /// <returns></returns>
        public int ReplacePages()
        {
            int nTotalpage = 0;
            // 创建新合成的文件
            Document document = new Document();
            PdfWriter writer;//使用DocGen的writer
            // FileMode.Create truncates an existing destination file.
            FileStream dstStream = new FileStream(dstpath, FileMode.Create);
            writer = PdfWriter.GetInstance(document, dstStream);
            // Encryption is set before document.Open(); the same password serves as both user and
            // owner password.
            if (passwordout.Length > 0) writer.SetEncryption(1, passwordout, passwordout, -1);


            document.AddCreator("EpxService");
            document.AddAuthor("EpxService PDF Output");

            document.Open();
            PdfContentByte cb = writer.DirectContent; //这里要使用PdfContentByte类型，否则后面的GetImportedPage的函数会出假false的错误。
            string srcPdfFile = path;
            string passwordstr = password;
            PdfReader someReader; // 待合成的PDF文件
            try
            {
                // 判断是否有密码
                if (passwordstr.Length > 0)
                    someReader = new PdfReader(srcPdfFile, Encoding.UTF8.GetBytes(passwordstr));//添加了密码
                else
                    someReader = new PdfReader(srcPdfFile);
            }
            catch (Exception ex)
            {
                // Closes the output stream before rethrowing, so the destination file handle is
                // released.
                dstStream.Close();
                throw new ExcpetionPDFReadPermission(ex.Message);
            }
            int nPageCount = someReader.NumberOfPages;  //原始PDF文档页面个数

            // One output page is written for each source page, so the result keeps the source's
            // page count and order.
            for (int i = 1; i <= nPageCount; i++)
            {
                int nSrcPageIndex = i;//初始化待替换的PDF文档的页码
                // On the last page, if it has no entry of its own, key -1 is tried instead. With
                // 10 pages, "-1,2" replaces page 10, but an explicit entry for 10 takes
                // precedence.
                if (nSrcPageIndex == nPageCount && !replacePageDict.ContainsKey(nSrcPageIndex))
                    nSrcPageIndex = -1;
                if (replacePageDict.ContainsKey(nSrcPageIndex))
                {
                    var dstpagestr = replacePageDict[nSrcPageIndex];
                    PdfReader replaceReader = replaceFileDict[dstpagestr.path];
                    int nDstPageIndex = dstpagestr.dstPageindex;
                    // -1 selects the replacement file's last page, for example 4 for a four-page
                    // file.
                    if (nDstPageIndex == -1)
                    {
                        nDstPageIndex = replaceReader.NumberOfPages;
                    }

                    //替换这一页
                    PdfImportedPage page = null;
                    try
                    {
                        page = writer.GetImportedPage(replaceReader, nDstPageIndex);
                    }
                    catch (Exception ex)
                    {
                        //有实例发现无report标记的文档写入新PDF时失败，进入full permission读取流程
                        throw new ExcpetionPDFFullPermission(ex.Message);
                    }
                    float width = page.Width;//获取页面尺寸
                    float height = page.Height;//获取页面尺寸
                    Rectangle rect = page.BoundingBox;
                    float fx = 0;
                    float fy = 0;

                    // GetPageRotation normally returns 0, 90, 180 or 270, and subtracting 180
                    // gives -180, -90, 0 and 90. So the branches below handle source rotations 270
                    // (case 90), 90 (case -90), 0 (case -180), and 180 or any other value (the
                    // else case).
                    int nrotate = replaceReader.GetPageRotation(nDstPageIndex);

                    //错开90度，因为DocGen上面有个BUG
                    nrotate = nrotate - 180;
                    // Rotation 270: width and height are swapped, and x'=-y+h, y'=x maps (0,0) to
                    // (h,0) and (w,h) to (0,w), a counterclockwise quarter turn into the swapped
                    // box.
                    if (nrotate == 90)//90度时的旋转矩阵[0 1 -1 0]
                    {

                        document.SetPageSize(new Rectangle(page.Height, page.Width));
                        document.NewPage();
                        cb.AddTemplate(page, 0f, 1f, -1f, 0f, page.Height - fx, 0 - fy);
                    }
                    else if (nrotate == -90)//-90度时的旋转矩阵[0 -1 1 0]
                    {

                        // Rotation 90: x'=y, y'=-x+w maps (0,0) to (0,w) and (w,h) to (h,0), a
                        // clockwise quarter turn into the swapped height-by-width box.
                        document.SetPageSize(new Rectangle(page.Height, page.Width));
                        document.NewPage();
                        cb.AddTemplate(page, 0f, -1f, 1f, 0f, -fx, page.Width - fy);
                    }
                    else if (nrotate == -180)//180度时的旋转矩阵[1 0 0 1]?
                    {
                        // Rotation 0: the identity transform copies the page at its own size.
                        document.SetPageSize(new Rectangle(page.Width, page.Height));
                        document.NewPage();
                        cb.AddTemplate(page, 1f, 0f, 0f, 1f, -fx, -fy);
                    }
                    else
                    {

                        // Rotation 180 or any unexpected value: x'=-x+w, y'=-y+h turns the page
                        // half around within its own width-by-height box.
                        document.SetPageSize(new Rectangle(page.Width, page.Height));
                        document.NewPage();
                        cb.AddTemplate(page, -1f, 0f, 0f, -1f, page.Width - fx, page.Height - fy);
                    }


                }
                else
                {
                    // Unmapped pages come from the source itself, with its page number i and its
                    // own rotation, and go through the same four transforms as replacement pages.
                    PdfImportedPage page = null;
                    try
                    {
                        page = writer.GetImportedPage(someReader, i);
                    }
                    catch (Exception ex)
                    {
                        //有实例发现无report标记的文档写入新PDF时失败，进入full permission读取流程
                        throw new ExcpetionPDFFullPermission(ex.Message);
                    }
                    float width = page.Width;//获取页面尺寸
                    float height = page.Height;//获取页面尺寸
                    Rectangle rect = page.BoundingBox;
                    float fx = 0;
                    float fy = 0;

                    // Read from the source page, not from a replacement, since this page is copied
                    // unchanged.
                    int nrotate = someReader.GetPageRotation(i);
                    //错开90度，因为DocGen上面有个BUG
                    nrotate = nrotate - 180;
                    if (nrotate == 90)//90度时的旋转矩阵[0 1 -1 0]
                    {

                        document.SetPageSize(new Rectangle(page.Height, page.Width));
                        document.NewPage();
                        cb.AddTemplate(page, 0f, 1f, -1f, 0f, page.Height - fx, 0 - fy);
                    }
                    else if (nrotate == -90)//-90度时的旋转矩阵[0 -1 1 0]
                    {

                        document.SetPageSize(new Rectangle(page.Height, page.Width));
                        document.NewPage();
                        cb.AddTemplate(page, 0f, -1f, 1f, 0f, -fx, page.Width - fy);
                    }
                    else if (nrotate == -180)//180度时的旋转矩阵[1 0 0 1]?
                    {
                        document.SetPageSize(new Rectangle(page.Width, page.Height));
                        document.NewPage();
                        cb.AddTemplate(page, 1f, 0f, 0f, 1f, -fx, -fy);
                    }
                    else
                    {

                        document.SetPageSize(new Rectangle(page.Width, page.Height));
                        document.NewPage();
                        cb.AddTemplate(page, -1f, 0f, 0f, -1f, page.Width - fx, page.Height - fy);
                    }
                }
            }

            //Close
            document.Close();
            // Readers are closed only after document.Close() has written the imported pages out.
            // Clearing this map while replacePageDict keeps its entries makes ReplacePages
            // single-use: a second call throws KeyNotFoundException at the first mapped page it
            // reaches.
            Dictionary<string, PdfReader>.ValueCollection valueCol = replaceFileDict.Values;//释放PDFReader据释放掉
            foreach (PdfReader each in valueCol)
            {
                if (each != null)
                    each.Close();
            }
            replaceFileDict.Clear();
            someReader.Close();
            return nTotalpage;
        }

    }
}
