/*
 * Reads an imposition layout from XML and exposes it through InxAutoImposeLayout. The layout
 * constructor reads Name and Type, and only a Type of "SimpleNup" leads on to a SimpleNup child.
 * SimpleNupObj parses that child into a base size, lists of X and Y gaps, an optional ImposeMark,
 * the NupType, the duplex type and the stacking settings. Every length read from the XML is passed
 * through UnitConvert.Convert2POUND as a MeasureUnit.UNIT_MM value before it is stored.
 * ImposeType, DuplexType and MarkType map XML strings to integer codes. If the SimpleNup child is
 * missing or fails SimpleNupObj.Validate, the layout falls back to the unknown type with no
 * SimpleNupObj.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
    ///<summary>
    /// <lang = "cn">拼版类型</lang>
    ///</summary>
    public class ImposeType
    {
        /// <summary>
        ///<summary lang="cn">
        /// 按照模板阅读顺序安排页面，可指定间距
        /// </summary>
        ///</summary>
        public static Int32 ImposeType_SimpleNupper = 0;
        /// <summary>
        ///<summary lang="cn">
        /// 非常规拼版类型
        /// </summary>
        ///</summary>
        public static Int32 ImposeType_Unknown = -1;

        /// <summary>
        ///<summary lang="cn">
        ///根据类型字符串返回类型整数索引
        ///</summary>
        ///<param name = "strImposeType">拼版类型</param>
        ///<returns lang="cn">类型整数索引</returns>
        ///</summary>
        public static Int32 GetImposeType(String strImposeType)
        {
            // Only an exact, case-sensitive "SimpleNup" gives ImposeType_SimpleNupper. Any other
            // string, including null, gives ImposeType_Unknown (-1).
            Int32 nImposeType = ImposeType_Unknown;
            if (string.Compare("SimpleNup", strImposeType) == 0)
            {
                //按照模板阅读顺序安排页面，可指定间距
                nImposeType = ImposeType_SimpleNupper;
            }
            else
            {
                nImposeType = ImposeType_Unknown;
            }
            return nImposeType;
        }

    }

    ///<summary>
    /// <lang = "cn">版面双面类型</lang>
    ///</summary>
    public class DuplexType
    {
        /// <summary>
        ///<summary lang="cn">
        /// 未指定
        /// </summary>
        ///</summary>
        public static Int32 DuplexType_Simple = 0;
        /// <summary>
        ///<summary lang="cn">
        /// 水平翻转
        /// </summary>
        ///</summary>
        public static Int32 DuplexType_X = 1;
        /// <summary>
        ///<summary lang="cn">
        /// 垂直翻转
        /// </summary>
        ///</summary>
        public static Int32 DuplexType_Y = 2;

        /// <summary>
        ///<summary lang="cn">
        ///根据类型字符串返回类型整数索引
        ///</summary>
        ///<param name = "strDuplexType">双面类型</param>
        ///<returns lang="cn">类型整数索引</returns>
        ///</summary>
        public static Int32 GetDuplexType(String strDuplexType)
        {
            // Unlike the other mappers, unknown strings fall back to a valid code. Anything other
            // than "Duplex_X" or "Duplex_Y", for example "duplex_x" or null, gives
            // DuplexType_Simple (0), the same as "Simple".
            Int32 nDuplexType = DuplexType_Simple;
            if (string.Compare("Simple", strDuplexType) == 0)
            {
                nDuplexType = DuplexType_Simple;
            }
            else if (string.Compare("Duplex_X", strDuplexType) == 0)
            {
                nDuplexType = DuplexType_X;
            }
            else if (string.Compare("Duplex_Y", strDuplexType) == 0)
            {
                nDuplexType = DuplexType_Y;
            }
            else
            {
                nDuplexType = DuplexType_Simple;
            }
            return nDuplexType;
        }
    }

    /// <summary>
    /// Maps mark type strings to codes: "Cut" gives MarkType_Cut (0) and anything else gives
    /// MarkType_Unknown (-1). An unknown code makes ImposeMark skip reading all its other settings.
    /// </summary>
    public class MarkType
    {
        /// <summary>
        ///<summary lang="cn">
        /// 裁剪标记
        /// </summary>
        ///</summary>
        public static Int32 MarkType_Cut = 0;
        /// <summary>
        ///<summary lang="cn">
        /// 非常规类型
        /// </summary>
        ///</summary>
        public static Int32 MarkType_Unknown = -1;

        /// <summary>
        ///<summary lang="cn">
        ///根据类型字符串返回类型整数索引
        ///</summary>
        ///<param name = "strMarkType">标记类型</param>
        ///<returns lang="cn">类型整数索引</returns>
        ///</summary>
        public static Int32 GetMarkType(String strMarkType)
        {
            Int32 nMarkType = MarkType_Cut;
            if (string.Compare("Cut", strMarkType) == 0)
            {
                nMarkType = MarkType_Cut;
            }
            else
            {
                nMarkType = MarkType_Unknown;
            }
            return nMarkType;
        }

    }

    /// <summary>
    ///<summary lang="cn">
    ///印刷标记
    ///</summary>
    ///</summary>
    public class ImposeMark
    {
        //标记类型
        private Int32 m_nMarkType;
        //线条粗细
        private float m_fMarkLineWidth;
        //标记宽度
        private float m_fMarkWidth;
        //标记高度
        private float m_fMarkHeight;
        //标记横无偏移
        private float m_fMarkOffsetX;
        //纵向偏移
        private float m_fMarkOffsetY;
        //true-印刷标记覆盖在文档内容上，
        //false-印刷标记沉底
        private bool m_bAboveContent;

        /// <summary>
        ///<summary lang="cn">
        ///构造函数
        ///</summary>
        ///<param name = "markNode">XML印刷标记节点</param>
        ///</summary>
        public ImposeMark(XmlNode markNode)
        {
            // These defaults stand when the mark's Type is missing or not recognised: the mark is
            // then unknown, with zero line width, size and offsets, and AboveContent true.
            m_nMarkType = MarkType.MarkType_Unknown;
            m_fMarkLineWidth = 0;   //磅
            m_fMarkWidth = 0;
            m_fMarkHeight = 0;
            m_fMarkOffsetX = 0;
            m_fMarkOffsetY = 0;
            m_bAboveContent = true;
            XmlNode typeNode = markNode.SelectSingleNode("Type");
            if (typeNode != null)
            {
                m_nMarkType = MarkType.GetMarkType(typeNode.InnerText);
            }
            // Every other child is read only for a recognised type, so an unknown mark never
            // throws on missing or malformed children.
            if (m_nMarkType != MarkType.MarkType_Unknown)
            {
                // LineWidth must exist for a recognised mark. Its node isn't null-checked, so a
                // missing element throws NullReferenceException. The value is read as UNIT_MM and
                // stored after Convert2POUND.
                XmlNode lineWidthNode = markNode.SelectSingleNode("LineWidth");
                m_fMarkLineWidth = float.Parse(lineWidthNode.InnerText, CultureInfo.InvariantCulture);
                m_fMarkLineWidth = UnitConvert.Convert2POUND(m_fMarkLineWidth, MeasureUnit.UNIT_MM);

                XmlNode markSizeNode = markNode.SelectSingleNode("Size");
                // Size and Offset are optional, but when present each needs both X and Y
                // attributes; a missing attribute throws when .Value is read.
                if (markSizeNode != null)
                {
                    m_fMarkWidth = float.Parse(markSizeNode.Attributes["X"].Value, CultureInfo.InvariantCulture);
                    m_fMarkHeight = float.Parse(markSizeNode.Attributes["Y"].Value, CultureInfo.InvariantCulture);
                    m_fMarkWidth = UnitConvert.Convert2POUND(m_fMarkWidth, MeasureUnit.UNIT_MM);
                    m_fMarkHeight = UnitConvert.Convert2POUND(m_fMarkHeight, MeasureUnit.UNIT_MM);
                }
                //cuthairOffset
                XmlNode cuthairOffsetNode = markNode.SelectSingleNode("Offset");
                if (cuthairOffsetNode != null)
                {
                    m_fMarkOffsetX = float.Parse(cuthairOffsetNode.Attributes["X"].Value, CultureInfo.InvariantCulture);
                    m_fMarkOffsetY = float.Parse(cuthairOffsetNode.Attributes["Y"].Value, CultureInfo.InvariantCulture);
                    m_fMarkOffsetX = UnitConvert.Convert2POUND(m_fMarkOffsetX, MeasureUnit.UNIT_MM);
                    m_fMarkOffsetY = UnitConvert.Convert2POUND(m_fMarkOffsetY, MeasureUnit.UNIT_MM);
                }
                //印刷标记沉底选项
                XmlNode xAboveContentNode = markNode.SelectSingleNode("AboveContent");
                if (xAboveContentNode != null)
                {
                    // AboveContent holds an integer, not true/false. 0 gives false and any other
                    // number gives true, while text such as "true" throws FormatException.
                    m_bAboveContent = (0 != int.Parse(xAboveContentNode.InnerText));
                }
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记对象属性
        ///</summary>
        ///</summary>
        public Int32 Mark_Type
        {
            get
            {
                return m_nMarkType;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记线条宽度属性
        ///</summary>
        ///</summary>
        public float MarkLineWidth
        {
            get
            {
                return m_fMarkLineWidth;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记宽度属性
        ///</summary>
        ///</summary>
        public float MarkWidth
        {
            get
            {
                return m_fMarkWidth;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记高度属性
        ///</summary>
        ///</summary>
        public float MarkHeight
        {
            get
            {
                return m_fMarkHeight;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记横向偏移属性
        ///</summary>
        ///</summary>
        public float MarkOffsetX
        {
            get
            {
                return m_fMarkOffsetX;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///标记纵向偏移属性
        ///</summary>
        ///</summary>
        public float MarkOffsetY
        {
            get
            {
                return m_fMarkOffsetY;
            }
        }
        /// <summary>
        ///<summary lang="cn">
        ///印刷标记是否覆盖在内容上
        ///</summary>
        ///</summary>
        public bool AboveContent
        {
            get
            {
                return m_bAboveContent;
            }
        }
    }

    /// <summary>
    /// Holds the SimpleNup layout parameters parsed from one XML node. Construct it, then call
    /// Validate before GetDefaultGapX or GetDefaultGapY. Validate is what guarantees that both gap
    /// lists hold at least one value.
    /// </summary>
    public class SimpleNupObj
    {
        private float m_fWidth; //钉口对齐位置所在直线的长度，即版心长度
        private float m_fHeight;//正交于前述直线的方向上，
        //从钉口对齐位置到横向单元交错布局中心线所在直线的距离
        //List矩阵,位置接近书脊定位角度一边
        private List<float> m_GapXList;
        //平行与钉口对齐位置所在直线方向上，每对相邻横向单元间的间距
        //List矩阵,位置接近开口方向一边
        private List<float> m_GapYList;

        private ImposeMark m_ImposeMark;//印刷标记

        private Int32 m_nNupType;//分阅规则类型
        private Int32 m_nDuplexType;//双面类型
        /// <summary>
        /// Stacking is off, with 0 pages per stack, unless Stack/StackEnable and
        /// Stack/PagesPerStack say otherwise.
        /// </summary>
        private bool m_bEnableStack;
        private Int32 m_nPagesPerStack;

        /// <summary>
        ///<summary lang="cn">
        ///构造函数
        ///</summary>
        ///<param name = "simpleNupNode">Xml拼版参数节点</param>
        ///</summary>
        public SimpleNupObj(XmlNode simpleNupNode)
        {
            m_fWidth = 0;
            m_fHeight = 0;
            m_GapXList = new List<float>();
            m_GapYList = new List<float>();
            m_ImposeMark = null;
            // NupType starts at 1, but the constructor either replaces it from the required
            // NupType element or throws.
            m_nNupType = 1;
            m_nDuplexType = DuplexType.DuplexType_Simple;
            m_bEnableStack = false;
            m_nPagesPerStack = 0;

            // BaseSize needs both X and Y attributes when present. If it is absent, width and
            // height stay 0 and Validate later returns -1.
            XmlNode tmpNode = simpleNupNode.SelectSingleNode("BaseSize");
            if (tmpNode != null)
            {
                m_fWidth = float.Parse(tmpNode.Attributes["X"].Value, CultureInfo.InvariantCulture);
                m_fHeight = float.Parse(tmpNode.Attributes["Y"].Value, CultureInfo.InvariantCulture);
                m_fWidth = UnitConvert.Convert2POUND(m_fWidth, MeasureUnit.UNIT_MM);
                m_fHeight = UnitConvert.Convert2POUND(m_fHeight, MeasureUnit.UNIT_MM);
            }
            // Gaps are comma-separated lists kept in order, and each entry is converted like the
            // base size. Empty entries are dropped, so "2,,3," gives two values, 2 and 3 before
            // conversion. Spaces around a number are accepted by float.Parse, but a stray word
            // throws FormatException.
            char[] delimiterChars = { ',' };
            tmpNode = simpleNupNode.SelectSingleNode("GapX");
            if (tmpNode != null)
            {
                String gapsText = tmpNode.InnerText;
                // An empty element leaves the list empty; Validate then adds a single 0.
                if (gapsText.Length > 0)
                {
                    String[] words = gapsText.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    foreach (String s in words)
                    {
                        float fGap = float.Parse(s, CultureInfo.InvariantCulture);
                        fGap = UnitConvert.Convert2POUND(fGap, MeasureUnit.UNIT_MM);
                        m_GapXList.Add(fGap);
                    }
                }
            }

            // GapY is parsed exactly like GapX, into its own list.
            tmpNode = simpleNupNode.SelectSingleNode("GapY");
            if (tmpNode != null)
            {
                String gapsText = tmpNode.InnerText;
                if (gapsText.Length > 0)
                {
                    String[] words = gapsText.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    foreach (String s in words)
                    {
                        float fGap = float.Parse(s, CultureInfo.InvariantCulture);
                        fGap = UnitConvert.Convert2POUND(fGap, MeasureUnit.UNIT_MM);
                        m_GapYList.Add(fGap);
                    }
                }
            }

            // A Mark child always yields an ImposeMark, even one whose type is unknown. Without
            // that child the mark stays null, and callers must check for null.
            tmpNode = simpleNupNode.SelectSingleNode("Mark");
            if (tmpNode != null)
            {
                m_ImposeMark = new ImposeMark(tmpNode);
            }

            // NupType isn't null-checked, so the SimpleNup node must contain it; a missing element
            // throws NullReferenceException.
            tmpNode = simpleNupNode.SelectSingleNode("NupType");
            m_nNupType = int.Parse(tmpNode.InnerText);
            // The Duplex and Stack settings are nested paths. Each is optional and keeps its
            // default when absent.
            tmpNode = simpleNupNode.SelectSingleNode("Duplex/Type");
            if (tmpNode != null)
            {
                m_nDuplexType = DuplexType.GetDuplexType(tmpNode.InnerText);
            }
            tmpNode = simpleNupNode.SelectSingleNode("Stack/StackEnable");
            if (tmpNode != null)
            {
                // A non-zero integer means enabled, the same convention as ImposeMark's
                // AboveContent.
                m_bEnableStack = (0 != int.Parse(tmpNode.InnerText));
            }
            tmpNode = simpleNupNode.SelectSingleNode("Stack/PagesPerStack");
            if (tmpNode != null)
            {
                m_nPagesPerStack = int.Parse(tmpNode.InnerText);
            }

        }

        /// <summary>
        ///<summary lang="cn">参数纠正</summary>
        ///</summary>
        public Int32 Validate()
        {
            Int32 nResult = 0;
            // Width and height are compared after conversion, and the 0.1 threshold rejects zero,
            // negative and missing sizes. The gap lists are padded only when the size passes, so a
            // rejected object can still have empty lists.
            if (m_fWidth < 0.1f || m_fHeight < 0.1f)
            {
                nResult = -1;
            }
            else
            {
                // Adding a single 0 lets GetDefaultGapX and GetDefaultGapY index the last element.
                // For example, GapX "3,5" keeps two entries and the default is the converted 5,
                // while no GapX gives [0] and a default of 0.
                if (m_GapXList.Count == 0)
                {
                    m_GapXList.Add(0);
                }
                
                if (m_GapYList.Count == 0)
                {
                    m_GapYList.Add(0);
                }
            }
            return nResult;
        }
        /// <summary>
        ///<summary lang="cn">获取系统缺省X方向间距</summary>
        ///</summary>
        public float GetDefaultGapX()
        {
            //默认使用配置文件中的最后一个X方向间距
            return m_GapXList[m_GapXList.Count - 1];
        }
        /// <summary>
        ///<summary lang="cn">获取系统缺省Y方向间距</summary>
        ///</summary>
        public float GetDefaultGapY()
        {
            //默认使用配置文件中的最后一个Y方向间距
            return m_GapYList[m_GapYList.Count - 1];
        }
	
        public float Width
        {
            get
            {
                return m_fWidth;
            }
        }
        public float Height
        {
            get
            {
                return m_fHeight;
            }
        }
        /// <summary>
        /// The list itself is returned, so changes made by callers alter this object's gaps and its
        /// default gaps.
        /// </summary>
        public List<float> GapXList
        {
            get
            {
                return m_GapXList;
            }
        }
        public List<float> GapYList
        {
            get
            {
                return m_GapYList;
            }
        }

        public ImposeMark ImposeMark
        {
            get
            {
                return m_ImposeMark;
            }
        }
        public Int32 Nup_Type
        {
            get
            {
                return m_nNupType;
            }
        }

        public Int32 Duplex_Type
        {
            get
            {
                return m_nDuplexType;
            }
        }

        public bool IsEnableStack
        {
            get
            {
                return m_bEnableStack;
            }
        }
        /// <summary>
        /// Writable so callers can replace the value read from Stack/PagesPerStack; no range is
        /// enforced.
        /// </summary>
        public Int32 PagesPerStack
        {
            get
            {
                return m_nPagesPerStack;
            }
            set
            {
                m_nPagesPerStack = value;
            }
        }
    }

    /// <summary>
    /// Top-level imposition layout. After construction, Impose_Type is SimpleNupper only when
    /// SimpleNup is non-null and has passed Validate. Every property checks that type before
    /// touching SimpleNup, so an unknown layout returns neutral values (0, false, or true for
    /// AboveContent) instead of throwing.
    /// </summary>
    public class InxAutoImposeLayout
    {
        private String m_strName;
        private Int32 m_nImposeType;

        private SimpleNupObj m_SimpleNup;

        public InxAutoImposeLayout(System.Xml.XmlNode imposeNode)
        {
            m_strName = ""; 
            m_nImposeType = ImposeType.ImposeType_Unknown;
            m_SimpleNup = null;
            // The cast needs an element node; other node kinds throw InvalidCastException.
            XmlElement imposeElement = (XmlElement)imposeNode;
            
            XmlNode nameNode = imposeElement.SelectSingleNode("Name");
            if (nameNode != null)
            {
                m_strName = nameNode.InnerText;
            }
            XmlNode typeNode = imposeElement.SelectSingleNode("Type");
            if (typeNode != null)
            {
                m_nImposeType = ImposeType.GetImposeType(typeNode.InnerText);
            }
            // Only the SimpleNup type reads further settings. A missing SimpleNup child, or one
            // whose Validate fails, turns the layout back into Unknown, which keeps the type and
            // the null SimpleNup in step.
            if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
            {
                XmlNode nupNode = imposeElement.SelectSingleNode("SimpleNup");
                if (nupNode != null)
                {
                    m_SimpleNup = new SimpleNupObj(nupNode);
                    int result = m_SimpleNup.Validate();
                    if (result != 0)
                    {
                        m_nImposeType = ImposeType.ImposeType_Unknown;
                        m_SimpleNup = null;
                    }
                }
                else
                {
                    m_nImposeType = ImposeType.ImposeType_Unknown;
                }
            }
        }

        public Int32 Validate()
        {
            Int32 nResult = 0;
            // Returns 0 for a usable layout. It returns -1 when Type was missing, was not
            // recognised, or its SimpleNup settings were rejected in the constructor.
            if (m_nImposeType != ImposeType.ImposeType_Unknown)
            {
                nResult = 0;
            }
            else
            {
                nResult = -1;
            }
            return nResult;
        }

        //属性
        public String Name
        {
            get
            {
                return m_strName;
            }
        }
        
        public Int32 Impose_Type
        {
            get
            {
                return m_nImposeType;
            }
        }

        //获取拼版面宽度
        public float Width
        {
            get
            {
                // The type check stands in for a null check, because SimpleNupper implies
                // m_SimpleNup is set.
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    return m_SimpleNup.Width;
                }
                return 0;
            }
        }
        //获取拼版面高度
        public float Height
        {
            get
            {
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    return m_SimpleNup.Height;
                }
                return 0;
            }
        }

        //双面信息
        public bool IsDuplex
        {
            get
            {
                // Both Duplex_X and Duplex_Y count as duplex; IsDuplexInX and IsDuplexInY tell
                // them apart.
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    if (m_SimpleNup.Duplex_Type == DuplexType.DuplexType_X || m_SimpleNup.Duplex_Type == DuplexType.DuplexType_Y)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        public bool IsDuplexInX
        {
            get
            {
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    if (m_SimpleNup.Duplex_Type == DuplexType.DuplexType_X)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        public bool IsDuplexInY
        {
            get
            {
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    if (m_SimpleNup.Duplex_Type == DuplexType.DuplexType_Y)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
        public bool IsStack
        {
            get
            {
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    return m_SimpleNup.IsEnableStack;
                }
                return false;
            }
        }

        public Int32 PagesPerStack
        {
            get
            {
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    return m_SimpleNup.PagesPerStack;
                }
                return 0;
            }
            set
            {
                // When the layout isn't SimpleNup the value is discarded, and the getter keeps
                // returning 0.
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper)
                {
                    m_SimpleNup.PagesPerStack = value;
                }
            }
        }

        // true: 叠压
        // false: 底压
        public bool AboveContent
        {
            get
            {
                // With no Mark the result is true, matching ImposeMark's own default.
                if (m_nImposeType == ImposeType.ImposeType_SimpleNupper && m_SimpleNup.ImposeMark != null)
                {
                    return m_SimpleNup.ImposeMark.AboveContent;
                }
                return true;
            }
        }

        // 分阅规则
        public SimpleNupObj SimpleNup 
        {
            get
            {
                // May be null, so check Impose_Type or Validate before using it.
                return m_SimpleNup;
            }
        }
    }
}
