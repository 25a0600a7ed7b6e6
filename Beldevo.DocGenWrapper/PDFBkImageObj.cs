/*
 * Describes one page of an external PDF file placed as a background image, given by file name,
 * page number, size and centre point, and converts it to and from an XML element. Writing always
 * emits all six attributes, with floats in the invariant culture. Reading fills absent attributes
 * with zero or an empty name. It builds an object only when the page number is not zero and the
 * file exists on disk at parse time. Otherwise it logs a trace message and returns null, so
 * callers must handle a missing result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// 类功能：嵌入PDF
    /// </summary>
    public class PDFBkImageObj : IBaseFlowObj
    {
        /// <summary>
        /// Value returned by Type, distinguishing this entry from other flow objects.
        /// </summary>
        private const int FLOW_TYPE_PDFBKIMAGE = 6;

        private String m_strFileName;       //pdf文件名
        private int m_nPageNum;             //pdf页数
        private float m_fWidth;
        private float m_fHeight;
        private float m_fCenterX;
        private float m_fCenterY;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PDFBkImageObj()
        {
            m_strFileName = "";
            // The parameterless constructor starts at page 1, while the XML reader treats an
            // absent PageNum as 0 and rejects it.
            m_nPageNum = 1;
            m_fWidth = 0;
            m_fHeight = 0;
            m_fCenterX = 0;
            m_fCenterY = 0;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="strFileName">pdf文件名</param>
        /// <param name="nPageNum">pdf页数</param>
        /// <param name="fWidth">宽度</param>
        /// <param name="fHeight">高度</param>
        /// <param name="fCenterX">中心点X坐标</param>
        /// <param name="fCenterY">中心点Y坐标</param>
        public PDFBkImageObj(String strFileName,
            int nPageNum, float fWidth,
            float fHeight, float fCenterX,
            float fCenterY)
        {
            m_strFileName = strFileName;
            m_nPageNum = nPageNum;
            m_fWidth = fWidth;
            m_fHeight = fHeight;
            m_fCenterX = fCenterX;
            m_fCenterY = fCenterY;
        }

        /// <summary>
        /// 转换为xml格式
        /// </summary>
        /// <param name="strElementName">根节点名称</param>
        public void ToXml(XmlWriter write, String strElementName)
        {
            // No value is checked or skipped here, so an object made with the default constructor
            // writes FileName="" and PageNum="1".
            write.WriteStartElement(strElementName);
            write.WriteAttributeString("FileName", m_strFileName);
            write.WriteAttributeString("PageNum", m_nPageNum.ToString());
            // Floats are written with the invariant culture so the reader, which parses with the
            // same culture, gets the same values back.
            write.WriteAttributeString("Width", m_fWidth.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("Height", m_fHeight.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("CenterX", m_fCenterX.ToString(CultureInfo.InvariantCulture));
            write.WriteAttributeString("CenterY", m_fCenterY.ToString(CultureInfo.InvariantCulture));
            write.WriteEndElement();
        }

        /// <summary>
        /// 将对象转换成xml格式
        /// </summary>
        public void ToXml(XmlWriter write)
        {
            // PDFBkImage is the default element name.
            ToXml(write, "PDFBkImage");
        }

        /// <summary>
        /// 从xml格式解析嵌入pdf信息
        /// </summary>
        /// <param name="root">xml的根节点指针</param>
        /// <returns>嵌入pdf对象</returns>
        public static PDFBkImageObj CreatePDFBkImageObjFromXML(XmlNode root)
        {
            PDFBkImageObj PDFBkImageObj = null;
            string strParameter = "";
            // Unlike the list item reader, a null root gives null rather than an empty object.
            if (root == null)
            {
                return null;
            }
            XmlElement element = (XmlElement)root;
            String strFileName = "";
            if (element.HasAttribute("FileName"))
            {
                strFileName = element.GetAttribute("FileName");
            }

            // A missing PageNum stays 0, which the check below turns into a null result;
            // Int32.Parse throws FormatException on non-numeric text rather than returning null.
            int nPageNum = 0;
            if (element.HasAttribute("PageNum"))
            {
                strParameter = element.GetAttribute("PageNum");
                nPageNum = Int32.Parse(strParameter);
            }

            float fWidth = 0;
            if (element.HasAttribute("Width"))
            {
                strParameter = element.GetAttribute("Width");
                // Missing sizes and coordinates default to 0. For example, Width="120.5" parses to
                // 120.5 whatever the machine's decimal separator.
                fWidth = float.Parse(strParameter, CultureInfo.InvariantCulture);
            }
            float fHeight = 0;
            if (element.HasAttribute("Height"))
            {
                strParameter = element.GetAttribute("Height");
                fHeight = float.Parse(strParameter, CultureInfo.InvariantCulture);
            }
            float fCenterX = 0;
            if (element.HasAttribute("CenterX"))
            {
                strParameter = element.GetAttribute("CenterX");
                fCenterX = float.Parse(strParameter, CultureInfo.InvariantCulture);
            }
            float fCenterY = 0;
            if (element.HasAttribute("CenterY"))
            {
                strParameter = element.GetAttribute("CenterY");
                fCenterY = float.Parse(strParameter, CultureInfo.InvariantCulture);
            }            
            // Both failure cases, page 0 and a file not found on disk, produce the same trace line
            // and a null result. File.Exists returns false for an empty name, so an absent
            // FileName is rejected here.
            if (nPageNum == 0 || !File.Exists(strFileName))  
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format("pdf file {0} or page number {1} not exist",strFileName,nPageNum));
                return null;
            }
            // The object is created only at this point, holding the parsed values unchanged.
            PDFBkImageObj = new PDFBkImageObj(strFileName,nPageNum,fWidth,fHeight,fCenterX,fCenterY);
            
            return PDFBkImageObj;
        }

        /// <summary>
        /// pdf文件名
        /// </summary>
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
        /// The setters apply no checks, so any page number or size can be assigned after
        /// construction.
        /// </summary>
        public int PageNum
        {
            get
            {
                return m_nPageNum;
            }
            set
            {
                m_nPageNum = value;
            }
        }
        public float Width
        {
            get
            {
                return m_fWidth;
            }
            set
            {
                m_fWidth = value;
            }
        }
        public float Height
        {
            get
            {
                return m_fHeight;
            }
            set
            {
                m_fHeight = value;
            }
        }
        public float CenterX
        {
            get
            {
                return m_fCenterX;
            }
            set
            {
                m_fCenterX = value;
            }
        }
        public float CenterY
        {
            get
            {
                return m_fCenterY;
            }
            set
            {
                m_fCenterY = value;
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type
        {
            get
            {
                // Reports 6 for this flow object.
                return FLOW_TYPE_PDFBKIMAGE;
            }
        }

    }
}
