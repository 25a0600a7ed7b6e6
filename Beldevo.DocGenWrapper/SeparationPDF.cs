/*
 * Holds the data for clipping a region from a page of a master PDF and placing it with a
 * transform. SeparationPair and SeparationFilePage each carry a page number, the clip rectangle's
 * lower-left corner and size, a System.Drawing Matrix and the master file's PdfReader.
 * SeparationFilePage also keeps the file name and indexes each page of its reader by the
 * separation name the reader reports for it.
 */
using System.Collections.Generic;
using System.Collections;
using iTextSharp.text.pdf;
using System.Drawing.Drawing2D;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// 保存(母版面页码,剪切方式)对
    /// </summary>
    public class SeparationPair
    {
        /// <summary>
        /// 母版面页码
        /// </summary>
        public int nPageNum;
        /// <summary>
        /// 剪切区域的左下坐标
        /// </summary>
        public float fClipRectx;
        public float fClipRecty;
        /// <summary>
        /// 剪切大小的长和宽
        /// </summary>
        public float fClipRectW;
        public float fClipRectH;
        /// <summary>
        /// 剪切的方式 例如顺时针旋转90°
        /// </summary>
        public System.Drawing.Drawing2D.Matrix mat;
        /// <summary>
        /// 母版页的PdfReader
        /// </summary>
        public PdfReader reader;

        public SeparationPair()
        {
            this.nPageNum = 0;
            this.fClipRectx = 0;
            this.fClipRecty = 0;
            this.fClipRectW = 0;
            this.fClipRectH = 0;
            this.mat = null;
            this.reader = null;
        }
    }
    /// <summary>
    /// 保存(版名,(母版面页码,剪切方式)对)对
    /// </summary>
    public class SeparationFilePage
    {
        /// <summary>
        /// 文件全名
        /// </summary>
        public string strSeparationFile;
        /// <summary>
        /// 母版面页码
        /// </summary>
        public int nPageNum;
        /// <summary>
        /// 剪切区域的左下坐标
        /// </summary>
        public float fClipRectx;
        public float fClipRecty;
        /// <summary>
        /// 剪切大小的长和宽
        /// </summary>
        public float fClipRectW;
        public float fClipRectH;
        /// <summary>
        /// 剪切的方式 例如顺时针旋转90°
        /// </summary>
        public System.Drawing.Drawing2D.Matrix mat;
        /// <summary>
        /// 母版页的PdfReader
        /// </summary>
        public PdfReader reader;
        public ArrayList nameList;
        public Dictionary<string, int> name2pageMap;

        public SeparationFilePage(PdfReader reader, string strSeparationFile, int nPageNum, float fClipRectx, float fClipRecty, float fClipRectW, float fClipRectH, Matrix matrix)
        {
            this.reader = reader;
            this.strSeparationFile = strSeparationFile;
            this.nPageNum = nPageNum;
            this.fClipRectx = fClipRectx;
            this.fClipRecty = fClipRecty;
            this.fClipRectW = fClipRectW;
            this.fClipRectH = fClipRectH;


            // mat gets its own Matrix, because multiplying the identity by matrix yields the same
            // six elements; later changes to the caller's Matrix do not affect it.
            mat = new Matrix(1.0f, 0f, 0f, 1.0f, 0f, 0f);
            mat.Multiply(matrix);

            this.name2pageMap = new Dictionary<string, int>();
            this.nameList = new ArrayList();
            int pages = reader.NumberOfPages;
            // Pages are 1-based. nameList keeps the names in page order, while name2pageMap maps
            // each name to its page. Dictionary.Add throws if two pages report the same name or a
            // name is null.
            for (int i = 1; i <= pages; i++)
            {
                string separationName = reader.GetPagePreSeparationName(i);
                this.name2pageMap.Add(separationName, i);
                this.nameList.Add(separationName);
            }
        }

    }
}
