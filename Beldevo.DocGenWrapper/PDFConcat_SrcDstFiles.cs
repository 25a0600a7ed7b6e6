/*
 * Reads the XML settings of a PDF concatenation job into plain objects. The destination gets an
 * optional fixed page size, four margins, an output path, an output password and a break signal.
 * The sources come from two kinds of list: one takes every .pdf in named directories, the other
 * takes named files. Alignment, rotation and password cascade from the list element down to each
 * DirPath or FileName child. Each file that is found becomes a PDFConcat_SrcFile holding its own
 * copy of the resolved values, added in the order the children and the directory listing yield
 * them.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Xml;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Holds the output settings. Every field starts at zero or empty, so an absent attribute still
    /// leaves a defined value, and only path is mandatory.
    /// </summary>
    public class PDFConcat_DstFile
    {
        /// <summary>
        /// True only when both width and height are present. With just one of them, both sizes stay
        /// 0 and this stays false.
        /// </summary>
        public bool bFixedPageSize;
        public float width;
        public float height;

        /// <summary>
        /// The four margins are set together from a single margin attribute and never one by one.
        /// </summary>
        public float margin_left;
        public float margin_top;
        public float margin_right;
        public float margin_bottom;


        public string path;
        public string passwordout;
        public string breaksignal;

        /// <summary>
        /// Throws when root is not an XmlElement (the cast), when a number does not parse, or when
        /// path ends up empty. A null root skips all parsing, so it always ends in the empty-path
        /// exception.
        /// </summary>
        public PDFConcat_DstFile(XmlNode root)
        {
            bFixedPageSize = false;
            width = 0;
            height = 0;

            margin_left = 0;
            margin_top = 0;
            margin_right = 0;
            margin_bottom = 0;

            path = "";
            passwordout = "";
            breaksignal = "";

            if (root != null)
            {
                XmlElement element = (XmlElement)(root);
                if (element.HasAttribute("width") && element.HasAttribute("height"))
                {
                    bFixedPageSize = true;
                    string strValue = element.GetAttribute("width");
                    // Parsed with the invariant culture, so "595.5" reads as 595.5 whatever the
                    // machine's culture; the same rule holds for height and the margins.
                    width = float.Parse(strValue, CultureInfo.InvariantCulture);

                    strValue = element.GetAttribute("height");
                    height = float.Parse(strValue, CultureInfo.InvariantCulture);
                }

                if (element.HasAttribute("margin"))
                {
                    string strMargin = element.GetAttribute("margin");
                    // The order is left;top;right;bottom: "10;20;10;20" sets top and bottom to 20.
                    // "10;20;10" or "10;20;10;20;" splits into 3 or 5 parts, which leaves all four
                    // margins at 0 with no error.
                    string[] margins = strMargin.Split(';');
                    if (margins.Length == 4)
                    {
                        margin_left = float.Parse(margins[0], CultureInfo.InvariantCulture);
                        margin_top = float.Parse(margins[1], CultureInfo.InvariantCulture);
                        margin_right = float.Parse(margins[2], CultureInfo.InvariantCulture);
                        margin_bottom = float.Parse(margins[3], CultureInfo.InvariantCulture);
                    }                    
                }


                if (element.HasAttribute("path"))
                {
                    path = element.GetAttribute("path");
                }

                if (element.HasAttribute("passwordout"))
                {
                    passwordout = element.GetAttribute("passwordout");
                }

                if (element.HasAttribute("breaksignal"))
                {
                    breaksignal = element.GetAttribute("breaksignal");
                }
            }

            // Checked after the attributes, so a null root, a missing path attribute and an empty
            // one all end in the same exception.
            if (path.Length == 0)
            {
                throw new Exception("PDFConcat_DstFile:: path attribute is empty\n");
            }
        }
    }

    /// <summary>
    /// Collects the .pdf files of each DirPath child. The list-level aligntype, rotate and password
    /// are defaults that a DirPath may override for its own files only.
    /// </summary>
    public class PDFConcat_SrcDirList
    {
        //每个 SrcDir 都有自己的独立的属性
        public int aligntype;
        public int rotate;
        public string password;

        //每个 SrcDir 都有自己独立的文件List
        public ArrayList pdfConcatFileList;

        public PDFConcat_SrcDirList(XmlNode root)
        {
            pdfConcatFileList = new ArrayList();
            // These defaults apply when the element sets nothing. The integer attributes go
            // through Int32.Parse, so a non-numeric value throws instead of falling back to the
            // default.
            aligntype = Align.CENTER;
            rotate = RotateOrient.NONE;
            password = "";

            if (root != null)
            {
                XmlElement element = (XmlElement)(root);
                string strValue;
                if (element.HasAttribute("aligntype"))
                {
                    strValue = element.GetAttribute("aligntype");
                    aligntype = Int32.Parse(strValue);
                }
                if (element.HasAttribute("rotate"))
                {
                    strValue = element.GetAttribute("rotate");
                    rotate = Int32.Parse(strValue);
                }

                if (element.HasAttribute("password"))
                {
                    password = element.GetAttribute("password");
                }

                // A bare name in SelectNodes matches direct DirPath children only, in document
                // order.
                XmlNodeList nodelist = element.SelectNodes("DirPath");
                foreach (XmlNode node in nodelist)
                {
                    XmlElement elementFile = (XmlElement)(node);
                    // Fresh copies for each child keep one DirPath's overrides from leaking into
                    // the next child or into the list defaults.
                    int loc_aligntype = aligntype;
                    int loc_rotate = rotate;
                    string loc_path = "";
                    string loc_password = password;
                    if (elementFile.HasAttribute("aligntype"))
                    {
                        strValue = elementFile.GetAttribute("aligntype");
                        loc_aligntype = Int32.Parse(strValue);
                    }

                    if (elementFile.HasAttribute("rotate"))
                    {
                        strValue = elementFile.GetAttribute("rotate");
                        loc_rotate = Int32.Parse(strValue);
                    }

                    if (elementFile.HasAttribute("path"))
                    {
                        loc_path = elementFile.GetAttribute("path");
                    }
                    // A missing or empty path, or one naming no directory, is skipped silently.
                    // The password override is read only for a directory that exists.
                    if (Directory.Exists(loc_path))
                    {
                        if (elementFile.HasAttribute("password"))
                        {
                            loc_password = elementFile.GetAttribute("password");
                        }

                        String strSearchPattern = "*.pdf";
                        // Only the top level of the directory is searched, and Directory.GetFiles
                        // does not guarantee the order of the names, so the order within one
                        // directory can vary.
                        string[] pdfFilenames = Directory.GetFiles(loc_path, strSearchPattern);

                        foreach (string pdffilename in pdfFilenames)
                        {
                            // Every file found in this directory shares the same resolved
                            // alignment, rotation and password.
                            pdfConcatFileList.Add(new PDFConcat_SrcFile(loc_password, loc_aligntype, loc_rotate, pdffilename));
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Uses the same cascade of defaults as PDFConcat_SrcDirList, but each FileName child names one
    /// file directly.
    /// </summary>
    public class PDFConcat_SrcFileList
    {
        //每个 SrcFileList 都有自己的独立的属性
        public int aligntype;
        public int rotate;
        public string password;
        
        //每个 SrcFileList 都有自己独立的文件List
        public ArrayList pdfConcatFileList;

        /// <summary>
        /// 保存单个SrcFile xml配置信息
        /// </summary>
        public PDFConcat_SrcFileList(XmlNode root)
        {
            pdfConcatFileList = new ArrayList();
            aligntype = Align.CENTER;
            rotate = RotateOrient.NONE;
            password = "";

            if (root != null)
            {
                XmlElement element = (XmlElement)(root);
                string strValue;
                if (element.HasAttribute("aligntype"))
                {
                    strValue = element.GetAttribute("aligntype");
                    aligntype = Int32.Parse(strValue);
                }
                if (element.HasAttribute("rotate"))
                {
                    strValue = element.GetAttribute("rotate");
                    rotate = Int32.Parse(strValue);
                }

                if (element.HasAttribute("password"))
                {
                    password = element.GetAttribute("password");
                }

                // Direct FileName children are taken in document order, which becomes the order of
                // pdfConcatFileList.
                XmlNodeList nodelist = element.SelectNodes("FileName");
                foreach (XmlNode node in nodelist)
                {
                    XmlElement elementFile = (XmlElement)(node);
                    int loc_aligntype = aligntype;
                    int loc_rotate = rotate;
                    string loc_path = "";
                    string loc_password = password;
                    if (elementFile.HasAttribute("password"))
                    {
                        loc_password = elementFile.GetAttribute("password");
                    }

                    if (elementFile.HasAttribute("aligntype"))
                    {
                        strValue = elementFile.GetAttribute("aligntype");
                        loc_aligntype = Int32.Parse(strValue);
                    }

                    if (elementFile.HasAttribute("rotate"))
                    {
                        strValue = elementFile.GetAttribute("rotate");
                        loc_rotate = Int32.Parse(strValue);
                    }

                    if (elementFile.HasAttribute("path"))
                    {
                        loc_path = elementFile.GetAttribute("path");
                    }
                    // A file that does not exist is dropped without error, so the list can end up
                    // empty even when FileName children are present.
                    if (File.Exists(loc_path))
                    {
                        pdfConcatFileList.Add(new PDFConcat_SrcFile(loc_password, loc_aligntype, loc_rotate, loc_path));
                    }
                }
            }
        }
    }

    /// <summary>
    /// One source file with its resolved settings; both list classes create it, and its fields are
    /// copies, so later changes to a list's fields do not reach it.
    /// </summary>
    public class PDFConcat_SrcFile
    {
        public string password;
        public int aligntype;        
        public int rotate;
        public string path;
        
        public PDFConcat_SrcFile(string password, int aligntype, int rotate, string path)
        {
            this.password = password;
            // The stored alignment and rotation are whatever Align.GetAlign and
            // RotateOrient.GetRotateOrient return for the parsed integers, not necessarily the
            // integers themselves.
            this.aligntype = Align.GetAlign(aligntype);
            this.rotate = RotateOrient.GetRotateOrient(rotate);
            this.path = path;
        }
        
    }
}
