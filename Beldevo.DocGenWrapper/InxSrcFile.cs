/*
 * Holds the settings for one inx source file, read from the attributes of an XML node, and after
 * ParseInx it holds what an InxImp reads from that file. The constructor fills the path, password,
 * overwrite and destination options and a page count per split, with a default for each missing
 * attribute. ParseInx checks that the file exists and, when the source isn't overwritten, that a
 * destination directory is named. It then loads the file into InxImp and accepts it only if
 * loading succeeded and FormReuseType isn't 2. The page, size, split-list and encryption
 * properties read from that InxImp, so ParseInx must run first. SubPagePosObj holds a transform
 * matrix for a sub page.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    ///<summary lang="cn">
    /// <lang = "cn">inx源文件类</lang>
    ///</summary>
    public class InxSrcFile
    {
        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">inx文件路径</lang>
        ///</summary>
        ///</summary>
        private String inxpath;

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">inx文件的口令</lang>
        ///</summary>
        ///</summary>
        private String password;

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">是否覆盖源文件</lang>
        ///</summary>
        ///</summary>
        private bool overridesource;

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">目的inx文件路径,overridesource为false时起作用</lang>
        ///</summary>
        ///</summary>
        private String dstInxpath;

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">目的inx文件是否使用原来的密码,overridesource为false时起作用</lang>
        ///</summary>
        ///</summary>
        private bool dstkeeppassword;

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">split成一个文件的最大页数</lang>
        ///</summary>
        ///</summary>
        private Int32 splitpagenum;
        
        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">排版引擎需要的inx读类</lang>
        ///</summary>
        ///</summary>
        private InxImp m_InxSrcImp; 
        
        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">Inx源文件类的构造函数</lang>
        ///</summary>
        ///</summary>
        public InxSrcFile(XmlNode fileNode)
        {
            //初始化参数
            inxpath = "";
            // Defaults: no password, write to a separate destination, keep the password there, and
            // 5000 pages per split. A null node leaves all of them in place.
            password = "";
            overridesource = false;
            dstInxpath ="";
            dstkeeppassword = true;
            splitpagenum = 5000;
            //从XML文件获取参数            
            if (fileNode != null)
            {
                XmlElement fileElement = (XmlElement)fileNode;   
                //获取inx文件路径参数                     
                if (fileElement.HasAttribute("inxpath"))
                {
                    inxpath = fileElement.GetAttribute("inxpath");
                }
                //获取inx文件口令参数
                if (fileElement.HasAttribute("password"))
                {
                    password = fileElement.GetAttribute("password");
                }
                //是否覆盖
                if (fileElement.HasAttribute("overridesource"))
                {
                    String str = fileElement.GetAttribute("overridesource");
                    // The flag is a number: 0 gives false and any other short gives true.
                    // Non-numeric text, or a value outside the short range, throws.
                    overridesource = (0 == short.Parse(str)) ? false : true;
                }
                //目的文件路径
                if (!overridesource)
                {
                    // dstInxpath is read only after overridesource, so when the source is
                    // overwritten any destination attribute is ignored and the path stays empty.
                    if (fileElement.HasAttribute("dstInxpath"))
                    {
                        dstInxpath = fileElement.GetAttribute("dstInxpath");
                    }
                }
                //是否保存口令
                if (fileElement.HasAttribute("dstkeeppassword"))
                {
                    String str = fileElement.GetAttribute("dstkeeppassword");
                    dstkeeppassword = (0 == short.Parse(str)) ? false : true;
                }
                //获取分割页数参数
                if (fileElement.HasAttribute("splitpagenum"))
                {
                    String str = fileElement.GetAttribute("splitpagenum");
                    Int32 val = int.Parse(str);
                    // The split size is clamped to 500..50000, so 200 becomes 500, 60000 becomes
                    // 50000 and 8000 stays. Without the attribute it stays 5000, and the
                    // SplitPageNum setter assigns values as given.
                    if (val < 500)
                    {
                        val = 500;
                    }
                    else if (val > 50000)
                    {
                        val = 50000;
                    }
                    splitpagenum = val;
                }
            }
        }

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">解析inx文件，把pdf文件划分成文件块，存储在m_InxSrcImp对象中</lang>
        ///</summary>
        ///</summary>
        public Int32 ParseInx()
        {
            Int32 rlt = 0;           
            // Each failure returns -1 with no further detail. A missing source file stops before
            // m_InxSrcImp is created, so the properties that read from it can't be used after that
            // result.
            if (!System.IO.File.Exists(inxpath))
            {
                return -1;
            }
            // The path is split at the last backslash, and a bare file name gives "." as its
            // folder.
            Int32 first = inxpath.LastIndexOf('\\');            
            String srcfilepath = first < 0 ? "." : inxpath.Substring(0, first);
            String srcfilename = inxpath.Substring(first+1);
            if (!overridesource)
            {
                if (dstInxpath.Length == 0)
                {
                    return -1;
                }
                // dstInxpath is treated as a directory and is created when missing, before the
                // source is loaded.
                if (!System.IO.Directory.Exists(dstInxpath))
                {
                    System.IO.Directory.CreateDirectory(dstInxpath);
                }                
            }
            
            // Each call creates a new InxImp and replaces any earlier one. Loaded decides success,
            // and then a FormReuseType of 2 is rejected while other values are accepted.
            m_InxSrcImp = new InxImp(inxpath);
            if (m_InxSrcImp.Loaded)
            {
                //单版（5.0样式）版的文件是1,输出1文件版是2
                if (m_InxSrcImp.FormReuseType == 2)
                {
                    rlt = -1;
                }
                else
                {
                    rlt = 0;
                }
            }
            else
            {
                rlt = -1;
            }
            
            return rlt;
        }

        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">获得inx文件路径</lang>
        ///</summary>
        ///</summary>
        public String InxSrcPath
        {
            get
            {
                return inxpath;
            }
        }

        public String InxPassword
        {
            get
            {
                return password;
            }
        }
        public Boolean OverrideSource
        {
            get
            {
                return overridesource;
            }
        }
        public String DstInxpath
        {
            get
            {
                return dstInxpath;
            }
        }
        public Boolean KeepDstInxPassword
        {
            get
            {
                return dstkeeppassword;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">获得inx文件被切分的文件块.分割页数</lang>
        ///</summary>
        ///</summary>
        public Int32 SplitPageNum
        {
            get
            {
                return splitpagenum;
            }
            set
            {
                splitpagenum = value;
            }
        }
        
        /// <summary>
        ///<summary lang="cn">
        /// <lang = "cn">获得inx文件被切分的文件块.文件块信息数组</lang>
        ///</summary>
        ///</summary>
        public List<InxSplitFile> InxPdfFileList
        {
            // Returns InxImp's list directly. Until ParseInx creates m_InxSrcImp, this property
            // and the others that read from it throw NullReferenceException.
            get
            {
                return m_InxSrcImp.SplitFileList;
            }
        }

        public Int32 TotalPage
        {
            get
            {
                return m_InxSrcImp.TotalPage;
            }
        }

        public Int32 FileNum
        {
            get
            {
                return m_InxSrcImp.FileNum;
            }
        }

        public String TimeStamp
        {
            get
            {
                return m_InxSrcImp.TimeStamp;
            }
        }

        public Int32 BaseTemplatePage
        {
            get
            {
                return m_InxSrcImp.BaseTemplatePage;
            }
        }

        public Int32 FormReuseType
        {
            get
            {
                return m_InxSrcImp.FormReuseType;
            }
        }

        public bool IsEncrypt
        {
            get
            {
                // Any non-zero EncryptType counts as encrypted.
                if (m_InxSrcImp.EncryptType != 0)
                {
                    return true;
                }
                return false;
            }
        }
        public float Width
        {
            get
            {
                return m_InxSrcImp.PageWidth;
            }
        }
        public float Height
        {
            get
            {
                return m_InxSrcImp.PageHeight;
            }
        }
    }

    ///<summary>
    /// <lang = "cn">单版（5.0样式）中，reading order区域中一个子页相对于页面的定位信息</lang>
    ///</summary>
    public class SubPagePosObj
    {
        //内容产生偏移量
        private System.Drawing.Drawing2D.Matrix m_ContentMatrix;
        ///<summary>
        /// <lang = "cn">构造函数</lang>
        ///<returns>无返回值</returns>
        ///</summary>
        public SubPagePosObj()
        {
            // A new Matrix is the identity transform, so a sub page has no offset until a matrix
            // is assigned.
            m_ContentMatrix = new System.Drawing.Drawing2D.Matrix();
        }

        //对象属性
        public System.Drawing.Drawing2D.Matrix ContentMatrix
        {
            get
            {
                return m_ContentMatrix;
            }
            set
            {
                m_ContentMatrix = value;
            }
        }
    }
}
