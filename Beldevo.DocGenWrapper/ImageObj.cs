/*
 * Describes one image to be placed in a flowing document: a file path, optional width and height
 * to scale it to fit, and spacing before and after it. ToXml writes these as attributes of a
 * single element, named "Image" unless the caller gives a name. CreateImageObjFromXML reads such
 * an element back into a new instance through the five-argument constructor. Attributes that ToXml
 * leaves out read back as 0, so a write-then-read round trip keeps every positive scale size and
 * every non-zero spacing.
 */
using System;
using System.Globalization;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    ///<summary lang="cn">
    ///图像
    ///</summary>
    ///</summary>
    public class ImageObj : IBaseFlowObj
    {
        /// <summary>
        ///<summary lang="cn">
        ///文件路径
        ///</summary>
        ///</summary>
        protected String m_strFileName;
        /// <summary>
        ///<summary lang="cn">
        ///缩放
        ///</summary>
        ///</summary>
        protected float m_fScaleFitWidth;
        /// <summary>
        ///<summary lang="cn">
        ///缩放
        ///</summary>
        ///</summary>
        protected float m_fScaleFitHeight;
        /// <summary>
        ///<summary lang="cn">
        ///前边距
        ///</summary>
        ///</summary>
        protected float m_fSpaceBefore;
        /// <summary>
        ///<summary lang="cn">
        ///后边距
        ///</summary>
        ///</summary>
        protected float m_fSpaceAfter;

        /// <summary>
        ///<summary lang="cn">
        ///缺省构造函数
        ///</summary>
        ///</summary>
        public ImageObj()
        {
            // An empty path and zero for every number match what CreateImageObjFromXML assumes
            // when an attribute is absent.
            m_strFileName = "";
            m_fScaleFitWidth = 0;
            m_fScaleFitHeight = 0;
            m_fSpaceBefore = 0;
            m_fSpaceAfter = 0;
        }

        /// <summary>
        ///<summary lang="cn">
        ///拷贝构造函数
        ///</summary>
        ///<param name = "imageObj">对象数据</param>
        ///</summary>
        public ImageObj(ImageObj imageObj)
        {
            // Copies field by field from the given instance; passing null throws
            // NullReferenceException on the first read.
            m_strFileName = imageObj.m_strFileName;
            m_fScaleFitWidth = imageObj.m_fScaleFitWidth;
            m_fScaleFitHeight = imageObj.m_fScaleFitHeight;
            m_fSpaceBefore = imageObj.m_fSpaceBefore;
            m_fSpaceAfter = imageObj.m_fSpaceAfter;
        }

        /// <summary>
        ///<summary lang="cn">
        ///构造函数
        ///</summary>
        ///<param name = "strFileName">文件路径</param>
        ///<param name = "fScaleFitWidth">图片缩放</param>
        ///<param name = "fScaleFitHeight">图片缩放</param>
        ///<param name = "fSpaceBefore">前边距</param>
        ///<param name = "fSpaceAfter">后边距</param>
        ///</summary>
        public ImageObj(String strFileName, float fScaleFitWidth, float fScaleFitHeight, float fSpaceBefore, float fSpaceAfter)
        {
            // Values are stored as given with no range checks; ToXml later decides which of them
            // are written.
            m_strFileName = strFileName;
            m_fScaleFitWidth = fScaleFitWidth;
            m_fScaleFitHeight = fScaleFitHeight;
            m_fSpaceBefore = fSpaceBefore;
            m_fSpaceAfter = fSpaceAfter;
        }

        /// <summary>
        ///<summary lang="cn">
        ///转化为XML格式信息
        ///</summary>
        ///<param name = "write">XML Writer</param>
        ///</summary>
        public void ToXml(System.Xml.XmlWriter write, String strElementName)
        {
            // The caller chooses the element name, and the one-argument overload uses "Image". The
            // element is opened and closed here, so the writer must be at a point where a child
            // element is allowed.
            write.WriteStartElement(strElementName);
            // FileName is written even when empty, so every element this method writes carries it.
            write.WriteAttributeString("FileName", m_strFileName);
            // Scale sizes are written only when strictly positive, so 0 or a negative value is
            // left out and reads back as 0. Invariant culture keeps the decimal point, so 12.5 is
            // written as "12.5" on any locale, and float.Parse with the same culture reads it
            // back.
            if (m_fScaleFitWidth > 0)
            {
                write.WriteAttributeString("ScaleFitWidth", m_fScaleFitWidth.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fScaleFitHeight > 0)
            {
                write.WriteAttributeString("ScaleFitHeight", m_fScaleFitHeight.ToString(CultureInfo.InvariantCulture));
            }
            // Spacing is written for any non-zero value, so a negative spacing such as -3 is kept,
            // unlike the scale sizes.
            if (m_fSpaceBefore != 0)
            {
                write.WriteAttributeString("SpaceBefore", m_fSpaceBefore.ToString(CultureInfo.InvariantCulture));
            }
            if (m_fSpaceAfter != 0)
            {
                write.WriteAttributeString("SpaceAfter", m_fSpaceAfter.ToString(CultureInfo.InvariantCulture));
            }
            write.WriteEndElement();
        }

        /// <summary>
        ///<summary lang="cn">
        ///转化为XML格式信息
        ///</summary>
        ///<param name = "write">XML Writer</param>
        ///</summary>
        public void ToXml(System.Xml.XmlWriter write)
        {
            ToXml(write, "Image");
        }

        /// <summary>
        ///<summary lang="cn">
        ///从XML格式信息载入
        ///</summary>
        ///<param name = "root">XML 根节点</param>
        ///<return lang="cn">ImageObj对象</return>
        ///</summary>
        public static ImageObj CreateImageObjFromXML(System.Xml.XmlNode root)
        {
            ImageObj imageObj = null;
            String strVal = "";
            // A null node gives null rather than an object with defaults.
            if (root == null)
            {
                return null;
            }
            // The cast throws InvalidCastException if the node isn't an element, for example a
            // text node.
            System.Xml.XmlElement imageElement = (System.Xml.XmlElement)root;
            //FileName
            String strPdfFilePath = "";
            if (imageElement.HasAttribute("FileName"))
            {
                strPdfFilePath = imageElement.GetAttribute("FileName");
            }
            //ScaleFitWidth
            float fScaleFitWidth = 0;
            if (imageElement.HasAttribute("ScaleFitWidth"))
            {
                strVal = imageElement.GetAttribute("ScaleFitWidth");
                // Each numeric attribute is parsed with the invariant culture to match ToXml. Text
                // that isn't a number throws FormatException, while an absent attribute leaves 0.
                fScaleFitWidth = float.Parse(strVal, CultureInfo.InvariantCulture);
            }
            //ScaleFitHeight
            float fScaleFitHeight = 0;
            if (imageElement.HasAttribute("ScaleFitHeight"))
            {
                strVal = imageElement.GetAttribute("ScaleFitHeight");
                fScaleFitHeight = float.Parse(strVal, CultureInfo.InvariantCulture);
            }
            //SpaceBefore
            float fSpaceBefore = 0;
            if (imageElement.HasAttribute("SpaceBefore"))
            {
                strVal = imageElement.GetAttribute("SpaceBefore");
                fSpaceBefore = float.Parse(strVal, CultureInfo.InvariantCulture);
            }
            //SpaceAfter
            float fSpaceAfter = 0;
            if (imageElement.HasAttribute("SpaceAfter"))
            {
                strVal = imageElement.GetAttribute("SpaceAfter");
                fSpaceAfter = float.Parse(strVal, CultureInfo.InvariantCulture);
            }
            // An element carrying only FileName gives the same object as the five-argument
            // constructor with zeros for every number.
            imageObj = new ImageObj(strPdfFilePath, fScaleFitWidth, fScaleFitHeight, fSpaceBefore, fSpaceAfter);
            return imageObj;
        }


        /// <summary>
        ///<summary lang="cn">
        ///路径属性
        ///</summary>
        ///</summary>
        public String FileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///横向缩放属性
        ///</summary>
        ///</summary>
        public float ScaleFitWidth
        {
            get
            {
                return m_fScaleFitWidth;
            }
            set
            {
                // Setters store values without checks; a scale of 0 or below set here is dropped
                // by ToXml.
                m_fScaleFitWidth = value;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///纵向缩放属性
        ///</summary>
        ///</summary>
        public float ScaleFitHeight
        {
            get
            {
                return m_fScaleFitHeight;
            }
            set
            {
                m_fScaleFitHeight = value;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///前边距属性
        ///</summary>
        ///</summary>
        public float SpaceBefore
        {
            get
            {
                return m_fSpaceBefore;
            }
            set
            {
                m_fSpaceBefore = value;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///后边距属性
        ///</summary>
        ///</summary>
        public float SpaceAfter
        {
            get
            {
                return m_fSpaceAfter;
            }
            set
            {
                m_fSpaceAfter = value;
            }
        }
        /// <summary>
        /// Returns the same constant for every instance, independent of any field.
        /// </summary>
        public Int32 Type
        {
            get
            {
                return 8;
            }
        }
    }
}
