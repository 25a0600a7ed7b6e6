using System.Drawing.Drawing2D;

using iTextSharp.text;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// One face of a sheet carrying two pages, left and right, each with its own transform and
    /// clip.
    /// </summary>
    struct SheetSide
    {
        /// <summary>
        /// 左侧页面序号
        /// </summary>
        public int left;
        /// <summary>
        /// 左侧页面旋转、移动后的矩阵
        /// </summary>
        public Matrix leftmatrix;
        /// <summary>
        /// 左侧页面用于clip的区域
        /// </summary>
        public Rectangle leftcliprect;
        /// <summary>
        /// 右侧页面序号
        /// </summary>
        public int right;
        /// <summary>
        /// 右侧页面旋转、移动后的矩阵
        /// </summary>
        public Matrix rightmatrix;
        /// <summary>
        /// 右侧页面用于clip的区域
        /// </summary>
        public Rectangle rightcliprect;
    }

    /// <summary>
    /// Copying this struct copies the Matrix references, so a copy shares its matrices with the
    /// original.
    /// </summary>
    struct Sheet
    {
        public SheetSide front;
        public SheetSide back;
    }
}
