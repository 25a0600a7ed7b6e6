/*
 * A plain settings holder for printed numbering. Every property reads and writes its own private
 * field, with no checks and no derived values, and nothing here acts on the values. The fields
 * group into the font choices for the number and for the fixed text around it, spacing and style,
 * front and back offsets, the starting value and the page size.
 */
using System;
using iTextSharp.text.pdf;
using iTextSharp.text;
namespace Beldevo.DocGenWrapper
{
  public class CNumberInfo
  {
    /// <summary>
    /// 数值编码使用的字体文件路径
    /// </summary>
    private string strFontFile;   
    /// <summary>
    /// 固定文本编码使用的字体文件路径
    /// </summary>
    private string strFixFontFile;
    /// <summary>
    /// 前缀
    /// </summary>
    private string strPrefix;
    /// <summary>
    /// 后缀
    /// </summary>
    private string strPostfix;
    /// <summary>
    /// 数值编码字体大小
    /// </summary>
    private Int32 nFontSize;
    /// <summary>
    /// 固定编码字体大小
    /// </summary>
    private Int32 nFixFontSize;
    /// <summary>
    /// 字符间距
    /// </summary>
    private float fCharSpace;
    /// <summary>
    /// 偏移信息
    /// </summary>
    private float fXoffFront;
    private float fYoffFront;
    /// <summary>
    /// 反面偏移信息
    /// </summary>
    private bool bBackOffset;
    private float fXoffBack;
    private float fYoffBack;
    /// <summary>
    /// 开始编码数值
    /// </summary>
    private Int32 nStartNumber;
    /// <summary>
    /// 粗体，斜体
    /// </summary>
    private bool bBold;
    private bool bItalic;
    /// <summary>
    /// 页面大小
    /// </summary>
    private float fPageWdith;
    private float fPageHeight;
    /// <summary>
    /// Exposed through PaddingNum and kept exactly as given, with no range check.
    /// </summary>
    private Int32 nPaddingNum;

    public string FontFile
    {
      get { return this.strFontFile; }
      set { this.strFontFile = value; }
    }
    public string FixFontFile
    {
      get { return this.strFixFontFile; }
      set { this.strFixFontFile = value; }
    }
    public string Prefix
    {
      get { return this.strPrefix; }
      set { this.strPrefix = value; }
    }
    public string Postfix
    {
      get { return this.strPostfix; }
      set { this.strPostfix = value; }
    }
    /// <summary>
    /// Both font sizes are whole numbers, while the spacing, offsets and page size are floats. No
    /// setter rounds, clamps or rejects a value.
    /// </summary>
    public Int32 FontSize
    {
      get { return this.nFontSize; }
      set { this.nFontSize = value; }
    }
    public Int32 FixFontSize
    {
      get { return this.nFixFontSize; }
      set { this.nFixFontSize = value; }
    }
    public float CharSpace
    {
      get { return this.fCharSpace; }
      set { this.fCharSpace = value; }
    }
    /// <summary>
    /// 偏移信息
    /// </summary>
    public float XOffFront
    {
      get { return this.fXoffFront; }
      set { this.fXoffFront = value; }
    }
    public float YOffFront
    {
      get { return this.fYoffFront; }
      set { this.fYoffFront = value; }
    }
    /// <summary>
    /// Changing this flag leaves XOffBack and YOffBack untouched, and those two keep their values
    /// whatever the flag says.
    /// </summary>
    public bool IsBackOffset
    {
      get { return this.bBackOffset; }
      set { this.bBackOffset = value; }
    }
    public float XOffBack
    {
      get { return this.fXoffBack; }
      set { this.fXoffBack = value; }
    }
    public float YOffBack
    {
      get { return this.fYoffBack; }
      set { this.fYoffBack = value; }
    }
    public Int32 StartNumber
    {
      get { return this.nStartNumber; }
      set { this.nStartNumber = value; }
    }
    public bool IsBold
    {
      get { return this.bBold; }
      set { this.bBold = value; }
    }
    public bool IsItalic
    {
      get { return this.bItalic; }
      set { this.bItalic = value; }
    }
    public float PageWidth
    {
      get { return this.fPageWdith; }
      set { this.fPageWdith = value; }
    }
    public float PageHeight
    {
      get { return this.fPageHeight; }
      set { this.fPageHeight = value; }
    }

    public Int32 PaddingNum
    {
      get { return this.nPaddingNum; }
      set { this.nPaddingNum = value; }
    }
    /// <summary>
    /// Every field keeps its language default: strings are null, numbers are 0 and flags are false.
    /// For example, reading FontFile or Prefix before any set returns null, and StartNumber returns
    /// 0.
    /// </summary>
    public CNumberInfo()
    {
    }
  }
}
