/*
 * Splits each selected logic page of a source PDF into overlapping tiles and writes every tile as
 * its own output page of a fixed size. The constructor reads all settings from the FileName child
 * of the given node and resets out-of-range values to defaults. ConfigProperty then turns the
 * page-range text into mode flags. Divide opens the source and destination, picks logic pages from
 * those flags and calls DivideSubPage for each page. DivideSubPage computes the tile grid from the
 * page as displayed and draws the page once per tile, clipped to the area inside the margins. A
 * separated logic page is drawn once per physical page for every tile.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Drawing;
using System.Drawing.Drawing2D;
using Rectangle = iTextSharp.text.Rectangle;
namespace Beldevo.DocGenWrapper
{
  public class PDFDivide
  {
    private String path;
    private String password;

    public int rangetype;
    public String pagerange;

    private String dstpath;
    private String passwordout;

    private float width;
    private float height;
    /// <summary>
    /// The amount each tile repeats from its neighbour, in the same units as width and height. The
    /// constructor resets both values to 56.69 when either exceeds 283.46.
    /// </summary>
    private float overlapx;
    private float overlapy;

    /// <summary>
    /// The tile is clipped to the page area inside these margins. The fields are public and read
    /// only during Divide, so a later change is used without the constructor's overlap check.
    /// </summary>
    public float margin_left;
    public float margin_top;
    public float margin_right;
    public float margin_bottom;

    /// <summary>
    /// ConfigProperty clears all three mode flags and then sets at most one of them. customPageList
    /// is filled only in the custom mode.
    /// </summary>
    public bool bCustomPageRange;
    public ArrayList customPageList;

    public bool bEvenOrOddPageRange;
    public bool bEvenPage;

    public bool bMultipleTimesPageRange;
    public Int32 nMultipleNumber;

    /// <summary>
    /// Throws when FileName is absent, when path is missing or names no existing file, or when the
    /// overlap does not fit inside the tile area. Malformed numbers make the parse calls throw
    /// FormatException. Values that are out of range are reset without error.
    /// </summary>
    public PDFDivide(XmlNode root)
    {
      this.path = "";
      this.password = "";

      this.rangetype = PageRangeType.PageRangeType_Custom;
      this.pagerange = "1";

      this.dstpath = "";
      this.passwordout = "";

      this.width = 595.45f;
      this.height = 841.69f;
      this.overlapx = 56.69f;
      this.overlapy = 56.69f;

      this.margin_left = 0;
      this.margin_top = 0;
      this.margin_right = 0;
      this.margin_bottom = 0;

      //FileName
      XmlNode node = root["FileName"];
      if (node == null)
      {
        throw new Exception("PDFDivide: FileName Node is empty\n");
      }
      XmlElement element = (XmlElement)(node);
      if (element.HasAttribute("path"))
      {
        path = element.GetAttribute("path");
      }
      // When the path attribute is missing, path stays "" and File.Exists("") is false, so this
      // throws as well.
      if (!File.Exists(path))
      {
        throw new Exception("PDFNup: pdf file is not exist\n");
      }
      if (element.HasAttribute("password"))
      {
        password = element.GetAttribute("password");
      }
      //PageRange
      if (element.HasAttribute("rangetype"))
      {
        string strRangeType = element.GetAttribute("rangetype");
        rangetype = int.Parse(strRangeType);
      }
      if (element.HasAttribute("pagerange"))
      {
        pagerange = element.GetAttribute("pagerange");
      }
      //校验参数
      if (!PageRangeType.IsValidPageRangeType(rangetype))
      {
        rangetype = PageRangeType.PageRangeType_Custom;
        pagerange = "1";
      }
      // Must run after rangetype and pagerange are final, because it parses pagerange according to
      // rangetype. A malformed range therefore throws from the constructor.
      ConfigProperty();
      //OutputFileName
      if (element.HasAttribute("dstpath"))
      {
        dstpath = element.GetAttribute("dstpath");
      }
      if (element.HasAttribute("passwordout"))
      {
        passwordout = element.GetAttribute("passwordout");
      }

      //PageSetting
      if (element.HasAttribute("width"))
      {
        string sWidth = element.GetAttribute("width");
        // The invariant culture makes "595.5" parse the same way under any locale.
        width = float.Parse(sWidth, CultureInfo.InvariantCulture);
      }
      if (element.HasAttribute("height"))
      {
        string sHeight = element.GetAttribute("height");
        height = float.Parse(sHeight, CultureInfo.InvariantCulture);
      }
      //校验
      if (width < 150 || height < 150)
      {
        width = 595.45f;
        height = 841.69f;
      }
      if (element.HasAttribute("overlapx"))
      {
        string sOverlapx = element.GetAttribute("overlapx");
        overlapx = float.Parse(sOverlapx, CultureInfo.InvariantCulture);
      }
      if (element.HasAttribute("overlapy"))
      {
        string sOverlapy = element.GetAttribute("overlapy");
        overlapy = float.Parse(sOverlapy, CultureInfo.InvariantCulture);
      }
      if (overlapx > 283.46f || overlapy > 283.46f)
      {
        overlapx = 56.69f;
        overlapy = 56.69f;
      }
      if (element.HasAttribute("margin"))
      {
        string sMargin = element.GetAttribute("margin");
        // Expects exactly four values in the order left;top;right;bottom, for example
        // "10;20;10;20". Any other count leaves all four margins at 0.
        string[] strs = sMargin.Split(';');
        if (strs.Length == 4)
        {
          margin_left = float.Parse(strs[0], CultureInfo.InvariantCulture);
          margin_top = float.Parse(strs[1], CultureInfo.InvariantCulture);
          margin_right = float.Parse(strs[2], CultureInfo.InvariantCulture);
          margin_bottom = float.Parse(strs[3], CultureInfo.InvariantCulture);
        }
      }
      // A single margin above 50 zeroes all four margins.
      if (margin_left > 50 || margin_top > 50 || margin_right > 50 || margin_bottom > 50)
      {
        margin_left = 0;
        margin_top = 0;
        margin_right = 0;
        margin_bottom = 0;
      }
      // Tiles advance by the tile area minus the overlap. Requiring the overlap to be smaller
      // keeps that step positive, so the tiling loop in DivideSubPage ends. For example, width
      // 595.45 with left and right margins of 10 leaves 575.45, so overlapx must stay below that.
      if (overlapx >= width - margin_left - margin_right || overlapy >= height - margin_top - margin_bottom)
      {
        throw new Exception("PDFDivide: overlap is not smaller than the sub page\n");
      }
    }

    /// <summary>
    /// Opens the destination with FileMode.Create, replacing any existing file, then reads the
    /// source. Returns 0; failures surface as exceptions.
    /// </summary>
    public int Divide()
    {
      int nRet = 0;
      Document writeDoc = new Document();
      PdfWriter writer = PdfWriter.GetInstance(writeDoc, new FileStream(dstpath, FileMode.Create));
      if (passwordout.Length > 0)
      {
        // passwordout serves as both the user and the owner password, with permissions -1.
        writer.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, passwordout, passwordout, -1);
      }
      writeDoc.AddCreator("EpxService");
      writeDoc.AddAuthor("EpxService PDF Output");
      writeDoc.Open();
      PdfContentByte cb = writer.DirectContent;
      bool bEmptyPage = false;

      PdfReader reader;
      try
      {
        if (password.Length > 0)
        {
          reader = new PdfReader(path, System.Text.Encoding.UTF8.GetBytes(password));
        }
        else
        {
          reader = new PdfReader(path);
        }
      }
      catch (Exception e)
      {
        // Any open failure, such as a wrong password, is rethrown as ExcpetionPDFReadPermission
        // with the original message.
        throw new ExcpetionPDFReadPermission(e.Message);
      }

      PDFInfoReader infoReader = new PDFInfoReader(reader);
      // Pages are addressed as logic pages from PDFInfoReader. DivideSubPage maps each logic page
      // back to one or more physical pages.
      int logicPageNum = infoReader.GetLogicPageNum();

      ArrayList rangeArr = null;
      // Expands the pairs into page numbers in the given order, and duplicates are kept. For
      // example, with 10 logic pages, "0-3;8-20;12;5-4" yields 8, 9, 10: 0-3 is dropped for its
      // zero start, 8-20 is cut to 8-10, 12 is past the end and 5-4 is reversed.
      if (bCustomPageRange)
      {
        rangeArr = new ArrayList();
        foreach (Object obj in this.customPageList)
        {
          PageRangePair pair = (PageRangePair)obj;
          if (pair.nStart > logicPageNum)
          {
            continue;
          }
          if (pair.nStart <= 0)
          {
            continue;
          }
          // An end of -1 means up to the last logic page.
          if (pair.nEnd == -1 || pair.nEnd > logicPageNum)
          {
            pair.nEnd = logicPageNum;
          }
          if (pair.nStart > pair.nEnd)
          {
            continue;
          }
          if (pair.nStart == pair.nEnd)
          {
            rangeArr.Add(pair.nStart);
          }
          else
          {
            for (int nPage = pair.nStart; nPage <= pair.nEnd; nPage++)
            {
              rangeArr.Add(nPage);
            }
          }
        }
        if (rangeArr.Count == 0)
        {
          bEmptyPage = true;
        }
      }
      else if (bMultipleTimesPageRange)
      {
        // A multiple larger than the page count matches no page, so it is treated the same as an
        // empty custom range.
        if (this.nMultipleNumber > logicPageNum)
        {
          bEmptyPage = true;
        }
      }

      if (!bEmptyPage)
      {
        // The size is set before the first NewPage, so the first output page also gets the tile
        // size.
        writeDoc.SetPageSize(new Rectangle(width, height));
        if (bCustomPageRange)
        {
          if (rangeArr != null)
          {
            foreach (Object obj in rangeArr)
            {
              int logicPageIndex = (int)(obj);
              DivideSubPage(reader, logicPageIndex, writeDoc, writer, infoReader);
            }
          }
        }
        else if (this.bEvenOrOddPageRange)
        {
          if (bEvenPage)
          {
            for (int nLogicPage = 2; nLogicPage <= logicPageNum; nLogicPage += 2)
            {
              DivideSubPage(reader, nLogicPage, writeDoc, writer, infoReader);
            }
          }
          else
          {
            for (int nLogicPage = 1; nLogicPage <= logicPageNum; nLogicPage += 2)
            {
              DivideSubPage(reader, nLogicPage, writeDoc, writer, infoReader);
            }
          }
        }
        else if (this.bMultipleTimesPageRange)
        {
          for (int nLogicPage = 1; nLogicPage <= logicPageNum; nLogicPage++)
          {
            // Keeps only exact multiples. For example, nMultipleNumber 3 over 10 logic pages
            // divides pages 3, 6 and 9.
            if (nLogicPage % this.nMultipleNumber != 0)
            {
              continue;
            }
            DivideSubPage(reader, nLogicPage, writeDoc, writer, infoReader);
          }
        }
        else
        {
          for (int nLogicPage = 1; nLogicPage <= logicPageNum; nLogicPage++)
          {
            DivideSubPage(reader, nLogicPage, writeDoc, writer, infoReader);
          }
        }
      }
      else
      {
        // No page is divided. Marking the current page as not empty lets Close finish the document
        // with one blank page instead of a document with no pages.
        writer.PageEmpty = false;
      }
      writeDoc.Close();
      reader.Close();
      return nRet;
    }
    /// <summary>
    /// rangetype:此参数用来指定不同类型页码编号下的编码规则
    /// 0 自定义页码范围
    /// 1 奇偶页码范围
    /// 2 倍数页码范围
    /// </summary>
    private void ConfigProperty()
    {
      this.bCustomPageRange = false;
      this.bEvenOrOddPageRange = false;
      this.bMultipleTimesPageRange = false;
      // Each entry is one page or a start-end pair separated by ';'. For example, "1;3-5" becomes
      // (1,1) and (3,5). The text splits at the first '-', so "5--1" gives (5,-1), meaning page 5
      // to the end. An empty entry, such as one left by a trailing ';', makes int.Parse throw.
      if (rangetype == PageRangeType.PageRangeType_Custom)
      {
        bCustomPageRange = true;
        customPageList = new ArrayList();
        Int32 nStart = 0;
        Int32 nEnd = 0;
        String fulls = pagerange;
        String[] subs = fulls.Split(';');
        foreach (Object sub in subs)
        {
          string str = (String)(sub);
          Int32 nSub = str.IndexOf('-');
          if (nSub == -1)
          {
            nStart = int.Parse(str);
            nEnd = nStart;
          }
          else
          {
            String s1 = str.Substring(0, nSub);
            String s2 = str.Substring(nSub + 1);
            nStart = int.Parse(s1);
            nEnd = int.Parse(s2);
          }
          PageRangePair pair = new PageRangePair(nStart, nEnd);
          this.customPageList.Add(pair);
        }
      }
      else if (rangetype == PageRangeType.PageRangeType_EvenOrOdd)
      {
        bEvenOrOddPageRange = true;
        Int32 nSub = int.Parse(pagerange);
        // Only the value 1 selects even pages; any other number selects odd pages.
        bEvenPage = (nSub == 1 ? true : false);
      }
      else if (rangetype == PageRangeType.PageRangeType_MultipleTimes)
      {
        bMultipleTimesPageRange = true;
        Int32 nmultiple = int.Parse(pagerange);
        // Values below 2 become 2. A zero divisor therefore never reaches the modulo in Divide,
        // and 1 cannot select every page.
        if (nmultiple < 2)
        {
          this.nMultipleNumber = 2;
        }
        else
        {
          this.nMultipleNumber = nmultiple;
        }
      }
    }

    private void DivideSubPage(PdfReader reader, int logicPageIndex, Document pdfdoc, PdfWriter writer, PDFInfoReader  infoReader)
    {
        PdfDocument pdfDoc = writer.PdfDocument;
        LogicPage logicPage = infoReader.GetLogicPage(logicPageIndex);
        ArrayList realPageArr = new ArrayList();
        // A separated logic page stands for several physical pages, one per key of SepPageInfoDict
        // in enumeration order. All of them share the same tile grid.
        if (logicPage.IsSeparated)
        {
          foreach (KeyValuePair<int, PageInfo> kvPair in logicPage.SepPageInfoDict)
          {
            realPageArr.Add(kvPair.Key);
          }
        }
        else
        {
          realPageArr.Add(logicPageIndex);
        }

        // Size, rotation and the tile grid come from the first physical page only, and every other
        // physical page is placed with the same transform.
        Int32 subIndex = (int)(realPageArr[0]);
        PdfImportedPage subpage;
        try
        {
          subpage = writer.GetImportedPage(reader, subIndex);
        }
        catch (Exception e)
        {
          throw new ExcpetionPDFFullPermission(e.Message);
        }
        Rectangle subRect = subpage.BoundingBox;
        float subLeft = subRect.Left;
        float subBottom = subRect.Bottom;

        PdfContentByte cb = writer.DirectContent;

        float subWidth = subpage.Width;
        float subHeight = subpage.Height;

        int subRotation = reader.GetPageRotation(subIndex);
        // Converts the page's /Rotate value into the counter-clockwise angle the matrix uses, so
        // tiles follow the page as a viewer shows it. For example, /Rotate 90 becomes 270, and
        // /Rotate 0 gives 360, which is reset to 0.
        subRotation = 360 - subRotation;
        if (subRotation == 360)
        {
          subRotation = 0;
        }

        // For a quarter turn, the displayed width is the imported page's height.
        if (subRotation == 90 || subRotation == 270)
        {
          subWidth = subpage.Height;
          subHeight = subpage.Width;
        }
        float cos = 0;
        float sin = 0;
        if (subRotation == 90)
        {
          cos = 0;
          sin = 1;
        }
        else if (subRotation == 180)
        {
          cos = -1;
          sin = 0;
        }
        else if (subRotation == 270)
        {
          cos = 0;
          sin = -1;
        }
        else
        {
          cos = 1;
          sin = 0;
        }

        // Tracks the top-left corner of the current tile in the displayed page, starting at the
        // page's top-left corner (0, subHeight).
        float viewer_x = 0;
        float viewer_y = subHeight;

        float sub_page_width = this.width - this.margin_left - this.margin_right;
        float sub_page_height = this.height - this.margin_top - this.margin_bottom;
        ArrayList sheetPointArr = new ArrayList();
        Single y = subHeight;
        Single x = subWidth;
        // A tolerance, so a leftover below 0.01 from float subtraction does not produce an extra
        // sliver tile.
        float valid_distance = 0.01f;
        // Points are collected row by row from the top, left to right. For example, a 1000 x 800
        // page with a 400 x 300 tile area and overlaps of 50 gives columns starting at 0, 350 and
        // 700 and rows with bottoms at 500, 250 and 0. That makes nine tiles, and the last column
        // runs past the page edge.
        while ((y - valid_distance) >= 0.0f)
        {
          // Stores the tile's lower-left corner.
          sheetPointArr.Add(new PointF(viewer_x, viewer_y - sub_page_height));

          x -= (sub_page_width);
          if (x - valid_distance < 0.0f)
          {
            x = subWidth;
            viewer_x = 0;
            y -= (sub_page_height);
            if (y - valid_distance < 0.0f)
            {
              break;
            }
            else
            {
              // Steps back by the overlap, so the next row repeats overlapy of this one.
              y += overlapy;
              viewer_y = y;
            }
          }
          else
          {
            x += overlapx;
            // subWidth - x is the distance covered so far minus the overlap, which gives the next
            // column's left edge.
            viewer_x = (subWidth - x);
          }
        }

        // Tiles form the outer loop, so the physical pages of one separated tile are written next
        // to each other, between BeginPreSeparatedPage and EndPreSeparatedPage.
        foreach (Object point in sheetPointArr)
        {
          if (logicPage.IsSeparated)
          {
            pdfDoc.BeginPreSeparatedPage();
          }
          foreach (Int32 logicSubIndex in realPageArr)
          {
            try
            {
              subpage = writer.GetImportedPage(reader, logicSubIndex);
            }
            catch (Exception e)
            {
              throw new ExcpetionPDFFullPermission(e.Message);
            }
            PointF p = (PointF)(point);
            pdfdoc.SetPageSize(new Rectangle(width, height));
            pdfdoc.NewPage();
            if (logicPage.IsSeparated)
            {
              PageInfo resInfo = logicPage.SepPageInfoDict[logicSubIndex];
              String colorant = resInfo.strDeviceColorant;
              pdfDoc.SetSeparationInfo(new PdfString(colorant));
            }
            //画裁剪框
            cb.Rectangle(margin_left, margin_bottom, sub_page_width, sub_page_height);
            cb.Clip();
            cb.NewPath();

            float new_x = sub_page_width / 2 + this.margin_left;
            float new_y = sub_page_height / 2 + this.margin_bottom;
            // Matrix.Multiply prepends by default, so the steps take effect in reverse order of
            // the calls. The page is first shifted by the offset, then its bounding-box centre is
            // moved to the origin, and finally it is rotated and placed at the centre of the tile
            // area.
            Matrix moveMatrix = new Matrix(1, 0, 0, 1, 0, 0);
            moveMatrix.Multiply(new Matrix(cos, sin, -sin, cos, new_x, new_y));
            moveMatrix.Multiply(new Matrix(1, 0, 0, 1, -subRect.Width / 2, -subRect.Height / 2));

            float offset_x = 0;
            float offset_y = 0;
            // The tile's centre is offset from the page's centre, so shifting by this amount lands
            // the tile centre on the area centre. For example, subWidth 1000, sub_page_width 400
            // and p.X 350 give 500 - 200 - 350 = -50. That moves x 550, the tile's centre, onto
            // the centre.
            offset_x = subWidth / 2 - sub_page_width / 2 - p.X;
            offset_y = subHeight / 2 - sub_page_height / 2 - p.Y;

            // The offset is measured on the displayed page but applied before the rotation, so it
            // is turned into the page's own axes.
            if (subRotation == 90)
            {
              float temp = offset_y;
              offset_y = -offset_x;
              offset_x = temp;
            }
            else if (subRotation == 270)
            {
              float temp = offset_y;
              offset_y = offset_x;
              offset_x = -temp;
            }
            else if (subRotation == 180)
            {
              offset_x = -offset_x;
              offset_y = -offset_y;
            }

            moveMatrix.Multiply(new Matrix(1, 0, 0, 1, offset_x, offset_y));


            // Elements returns m11, m12, m21, m22, dx, dy, which is the a, b, c, d, e, f order
            // that AddTemplate takes.
            float[] matrixElements = moveMatrix.Elements;
            cb.AddTemplate(subpage, matrixElements[0], matrixElements[1], matrixElements[2], matrixElements[3], matrixElements[4], matrixElements[5]);
          }
          if (logicPage.IsSeparated)
          {
            pdfDoc.EndPreSeparatedPage();
          }
        }
    }
  }
}
