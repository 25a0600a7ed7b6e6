/*
 * Wraps a PdfReader that holds pages From..To of a larger page numbering. IsPageExist tests
 * whether an overall page number falls in that range, and GetPdfPage imports a page by its overall
 * number into an iTextSharp PdfWriter.
 */
using System;
using System.Diagnostics;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    ///<summary lang="cn">
    /// <lang = "cn">生成范围对应的pdf</lang>
    ///</summary>
    ///</summary>
    public class PageRange2Pdf
    {
        private Int32 m_nFrom;          //起始页
        private Int32 m_nTo;            //结束页
        private PdfReader m_reader;     //Pdf文件

        ///<summary>
        /// <lang = "cn">构造函数</lang>
        ///<returns>无返回值</returns>
        ///</summary>
        public PageRange2Pdf(Int32 nFrom, Int32 nTo, PdfReader reader)
        {
            m_nFrom = nFrom;
            m_nTo = nTo;
            m_reader = reader;
        }

        ///<summary>
        /// <lang = "cn">判断页面是否处于Pdf文件范围内</lang>
        ///<returns>true-存在,false-不存在</returns>
        ///</summary>
        public bool IsPageExist(Int32 nPageNum)
        {
            bool bRet = false;
            // Both bounds are inclusive: with From 101 and To 200, pages 101 and 200 exist while
            // 100 and 201 don't.
            if (nPageNum >= m_nFrom && nPageNum <= m_nTo)
            {
                bRet = true;
            }
            return bRet;
        }

        ///<summary>
        /// <lang = "cn">
        /// 获取Pdf文件中的页面.
        /// </lang>
        ///<returns>Page-获取成功,null-获取失败</returns>
        ///</summary>
        public PdfImportedPage GetPdfPage(Int32 nPageNum, PdfWriter writer)
        {
            PdfImportedPage page = null;
            // Converts the overall number to the reader's 1-based number, so page 150 with From
            // 101 becomes 50. A page below From gives 0 or less and returns null without calling
            // the writer. A page past the reader's end throws inside GetImportedPage, which is
            // caught here, and it also gives null.
            nPageNum = nPageNum - m_nFrom + 1;
            if (nPageNum > 0)
            {
                try
                {
                    //info: GetImportedPage的页面号从1开始,若页面号越界会触发异常
                    page = writer.GetImportedPage(m_reader, nPageNum);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    page = null;
                }
            }
            return page;
        }

        //
        // 属性
        // 
        public Int32 FromNum
        {
            get
            {
                return m_nFrom;
            }
        }
        public Int32 ToNum
        {
            get
            {
                return m_nTo;
            }
        }

        public PdfReader Reader
        {
            get
            {
                return m_reader;
            }
        }


    }
}
