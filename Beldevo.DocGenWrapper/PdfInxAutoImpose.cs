/*
 * Imposes the pages of one or more source documents described by INX XML onto larger sheets with
 * iTextSharp, writing the sheets as split PDF files plus a new INX descriptor. The constructor
 * reads the layout and the source file list. AutoImpose then runs CaculateBasicLayout for each
 * source to fit a grid of cells on the sheet, and DrawSubPage to count sheets, plan the split
 * files, open source readers and draw every sheet. For each sheet, CacluateSubPageNumInSheet and
 * AdjustStandardToNup choose the source page for each cell, DrawSubPageContent places those pages
 * through the cell matrices, and DrawSubPageMark strokes crop marks. The grid, sheet counts,
 * running sheet counter, reader list and open writer are instance fields shared by these steps, so
 * the calls must run in this order.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
    public class PdfInxAutoImpose
    {
        /// <summary>
        /// Parsed imposition settings. This is set to null when validation fails, which makes
        /// AutoImpose return -1 at once.
        /// </summary>
        private InxAutoImposeLayout m_InxAutoImposeLayout;
        /// <summary>
        /// Source files whose INX parsed without error; the constructor drops any file that fails
        /// to parse without reporting it.
        /// </summary>
        private List<InxSrcFile> m_InxFileList;
        /// <summary>
        /// Open readers for the current source, each tied to the page range of the whole document
        /// that it holds. DefineInternalPdfList fills this list and Clean closes and empties it.
        /// </summary>
        private List<PageRange2Pdf> m_PageRange2PdfList = new List<PageRange2Pdf>();

        /// <summary>
        /// Size of one source page, copied from the current INX file in CaculateBasicLayout and
        /// reused as the cell size for crop marks.
        /// </summary>
        private float m_fSubPageWidth;
        private float m_fSubPageHeight;

        /// <summary>
        /// Placement of each cell, indexed [row, column]; row 0 is the lowest on the sheet and
        /// column 0 the leftmost.
        /// </summary>
        private SubPagePosObj[,] m_SubPagePosObj;
        /// <summary>
        /// Holds the row count, which is the first grid index; CaculateBasicLayout sets it from the
        /// vertical fit.
        /// </summary>
        private int m_nNumX;
        /// <summary>
        /// Holds the column count, which is the second grid index; CaculateBasicLayout sets it from
        /// the horizontal fit.
        /// </summary>
        private int m_nNumY;

        /// <summary>
        /// Number of pages in the current source; a cell whose page number exceeds it stays empty.
        /// </summary>
        private int m_nTotalSubPages;
        /// <summary>
        /// Number of output sheet pages for the current file, counting each duplex side as one
        /// page, as worked out by GetAutoImposeTotalPage.
        /// </summary>
        private int m_nTotalPages;

        /// <summary>
        /// Sheet pages whose cells are all filled.
        /// </summary>
        private int m_nFullSheetPages;

        /// <summary>
        /// 1-based number of the sheet page being drawn. It runs across all split output files of
        /// one source and drives the page numbering in CacluateSubPageNumInSheet.
        /// </summary>
        private int m_nCurSheetCounter;

        /// <summary>
        /// Count of complete stacks. When it is 0, every stack is numbered as complete; in the
        /// one-stack case, 1 marks a stack that is filled exactly.
        /// </summary>
        private int m_nFullStackNumber;
        /// <summary>
        /// Sheet pages in the last stack; this is the page step used when numbering the cells of a
        /// partial last stack.
        /// </summary>
        private int m_nPageOfLastStack;
        /// <summary>
        /// PagesPerStack as configured. It is kept here because GetAutoImposeTotalPage overwrites
        /// the layout value for each file and must restore it first.
        /// </summary>
        private int m_nPagesPerStack;

        /// <summary>
        /// Number of split output PDFs for the current file.
        /// </summary>
        private int m_nPdfSplitFileNum;

        /// <summary>
        /// Writer state for the sheet PDF that is open; OpenSheetPDF sets these fields and
        /// CloseSheetPDF clears them.
        /// </summary>
        private Document pdfdoc;
        private PdfWriter writer;
        private PdfContentByte cb;

        /// <summary>
        /// Reads the Impose layout node and every FileName node under root. The layout is validated
        /// before any file is read, and the split size of each parsed file is rounded up to whole
        /// sheets or stacks.
        /// </summary>
        public PdfInxAutoImpose(XmlNode root)
        {
            int nRet = 0;

            m_InxFileList = new List<InxSrcFile>();

            XmlElement el = (XmlElement)root;
            XmlNode layoutNode = el.SelectSingleNode("Impose");
            m_InxAutoImposeLayout = new InxAutoImposeLayout(layoutNode);
            // A non-zero result discards the layout, so no files are read and AutoImpose fails.
            nRet = m_InxAutoImposeLayout.Validate();
            if (nRet != 0)
                m_InxAutoImposeLayout = null;
            else
                m_nPagesPerStack = m_InxAutoImposeLayout.PagesPerStack;

            if (nRet == 0)
            {
                XmlNodeList fileNodeList = el.SelectNodes(@"FileName");
                foreach (XmlNode fileNode in fileNodeList)
                {
                    InxSrcFile inxFile = new InxSrcFile(fileNode);
                    // A file whose INX fails to parse is left out and the loop moves on; the
                    // result for the last file has no further effect.
                    nRet = inxFile.ParseInx();
                    if (nRet == 0)
                    {
                        // Alignment unit in sheet pages: one stack, doubled for duplex, or a
                        // single sheet page (two for duplex) when not stacking. This keeps a split
                        // file from ending inside a stack or between the front and back of a
                        // sheet.
                        int nAlignPage = 1;

                        if (m_InxAutoImposeLayout.IsStack && m_InxAutoImposeLayout.PagesPerStack > 0)
                        {
                            int nStack = m_InxAutoImposeLayout.PagesPerStack;
                            if (m_InxAutoImposeLayout.IsDuplex)
                                nAlignPage = nStack * 2;
                            else
                                nAlignPage = nStack;
                        }
                        else
                        {
                            if (m_InxAutoImposeLayout.IsDuplex)
                                nAlignPage = 2;
                            else
                                nAlignPage = 1;
                        }

                        int nSplitPageNum = inxFile.SplitPageNum;
                        // Round up to a multiple of nAlignPage: 7 with nAlignPage 4 gives (7 + 3)
                        // / 4 * 4 = 8, while 8 stays 8 and 0 stays 0.
                        nSplitPageNum = (nSplitPageNum + (nAlignPage - 1)) / nAlignPage * nAlignPage;
                        inxFile.SplitPageNum = nSplitPageNum;

                        m_InxFileList.Add(inxFile);
                    }
                }
            }
        }

        /// <summary>
        /// Processes each source in list order, computing its grid and then drawing it. It stops at
        /// the first failure and returns that code, otherwise 0; it returns -1 when there is no
        /// valid layout or no file.
        /// </summary>
        public int AutoImpose()
        {
            int nRet = 0;

            if (m_InxAutoImposeLayout == null || m_InxFileList.Count == 0)
                return -1;

            // Grid state is cleared before, between and after files, so one file's grid is never
            // reused for the next.
            m_SubPagePosObj = null;
            m_nNumX = 0;
            m_nNumY = 0;

            foreach (InxSrcFile inxFile in m_InxFileList)
            {
                nRet = CaculateBasicLayout(inxFile);
                if (nRet != 0)
                    break;

                nRet = DrawSubPage(inxFile);
                if (nRet != 0)
                    break;

                m_SubPagePosObj = null;
                m_nNumX = 0;
                m_nNumY = 0;
            }

            m_SubPagePosObj = null;
            m_nNumX = 0;
            m_nNumY = 0;

            GC.Collect();
            return nRet;
        }

        /// <summary>
        /// Fits as many source-size cells as possible into the sheet area left after the crop-mark
        /// margins, centres the grid and stores a translation for each cell. Only SimpleNupper
        /// builds a grid; any other known type returns 0 with no grid, and ImposeType_Unknown
        /// returns -1. The result is also -1 when even one cell does not fit.
        /// </summary>
        private int CaculateBasicLayout(InxSrcFile inxFile)
        {
            int nRet = 0;

            if (m_InxAutoImposeLayout.Impose_Type == ImposeType.ImposeType_Unknown)
                nRet = -1;

            if (m_InxAutoImposeLayout.Impose_Type == ImposeType.ImposeType_SimpleNupper)
            {
                SimpleNupObj simpleNup = m_InxAutoImposeLayout.SimpleNup;

                float fPageWidth = simpleNup.Width;
                float fPageHeight = simpleNup.Height;
                List<float> GapXList = simpleNup.GapXList;
                List<float> GapYList = simpleNup.GapYList;
                int nGapXCount = GapXList.Count;
                int nGapYCount = GapYList.Count;
                float fDefaultGapX = simpleNup.GetDefaultGapX();
                float fDefaultGapY = simpleNup.GetDefaultGapY();

                float fMarkWidth = simpleNup.ImposeMark.MarkWidth;
                float fMarkHeight = simpleNup.ImposeMark.MarkHeight;
                float fMarkOffsetX = simpleNup.ImposeMark.MarkOffsetX;
                float fMarkOffsetY = simpleNup.ImposeMark.MarkOffsetY;
                float fMarkLineWidth = simpleNup.ImposeMark.MarkLineWidth;

				m_fSubPageWidth = inxFile.Width;
				m_fSubPageHeight = inxFile.Height;

				// Each side loses the part of a mark that reaches past its offset, markWidth -
				// markOffsetX. A 600 pt sheet with markWidth 20 and offset 5 leaves 600 - 15 * 2 =
				// 570 for cells.
				float fActualWidth = fPageWidth - (fMarkWidth - fMarkOffsetX) * 2.0f;
				float fActualHeight = fPageHeight - (fMarkHeight - fMarkOffsetY) * 2.0f;

                int nLeafNumX = 0;
                int nLeafNumY = 0;

                float fRemWidth = fActualWidth;
                float fRemHeight = fActualHeight;

                // If a single cell cannot fit, there is no layout.
                if (fRemWidth < m_fSubPageWidth || fRemHeight < m_fSubPageHeight)
                    return -1;

                float fRemWidthX = 0.0f;
                float fRemHeightY = 0.0f;

                // Counts columns. The first is always taken; later ones are taken only while the
                // remaining width still holds a cell, with 0.001 of tolerance for float error. The
                // gap after each counted column is also subtracted: 600 wide, cells 200, gap 10
                // leaves 390 after one column and 180 after two, and 180 < 199.999 stops at two.
                // With gap 0 the width reaches 0 after three columns and the loop ends.
                while (fRemWidth > 0)
                {
                    float fGapX = 0.0f;
                    // Gap i follows column i; columns beyond the configured list use the default
                    // gap.
                    if(nGapXCount > nLeafNumX)
                        fGapX = GapXList[nLeafNumX];
                    else
                        fGapX = fDefaultGapX;

                    if (nLeafNumX == 0)
                        fRemWidth = fRemWidth - m_fSubPageWidth - fGapX;
                    else
                    {
                        if (fRemWidth > (m_fSubPageWidth - 0.001f))
                            fRemWidth = fRemWidth - m_fSubPageWidth - fGapX;
                        else
                            break;
                    }
                    nLeafNumX++;
                }
                
                // Leftover width is the area minus the counted cells and the n - 1 gaps between
                // them, without the trailing gap; for example 600 - 2 * 200 - 10 = 190.
                fRemWidthX = fActualWidth - m_fSubPageWidth * nLeafNumX;
                for (int i = 0; i < nLeafNumX - 1; i++)
                {
                    float fGapX = 0.0f;
                    if (nGapXCount > i)
                        fGapX = GapXList[i];
                    else
                        fGapX = fDefaultGapX;
                    fRemWidthX -= fGapX;
                }

                // Same fitting for rows, using heights and vertical gaps.
                while (fRemHeight > 0)
                {
                    float fGapY = 0.0f;
                    if (nGapYCount > nLeafNumY)
                        fGapY = GapYList[nLeafNumY];
                    else
                        fGapY = fDefaultGapY;

                    if (nLeafNumY == 0)
                        fRemHeight = fRemHeight - m_fSubPageHeight - fGapY;
                    else
                    {
                        if (fRemHeight > (m_fSubPageHeight - 0.001f))
                            fRemHeight = fRemHeight - m_fSubPageHeight - fGapY;
                        else
                            break;
                    }

                    nLeafNumY++;
                }

                fRemHeightY = fActualHeight - m_fSubPageHeight * nLeafNumY;
                for (int i = 0; i < nLeafNumY - 1; i++)
                {
                    float fGapY = 0.0f;
                    if (nGapYCount > i)
                        fGapY = GapYList[i];
                    else
                        fGapY = fDefaultGapY;

                    fRemHeightY -= fGapY;
                }

                // The row count goes to m_nNumX and the column count to m_nNumY, so every grid
                // array below is indexed [row, column].
                m_nNumX = nLeafNumY;
                m_nNumY = nLeafNumX;

				// Guards against an empty grid, which occurs when the area and the cell size are
				// both zero and neither loop runs.
				if (m_nNumX * m_nNumY == 0)
					return -1;
				
				m_SubPagePosObj = new SubPagePosObj[m_nNumX , m_nNumY];

				// The grid is centred: the first cell starts after the mark margin plus half the
				// leftover. With the numbers above that is 15 + 190 / 2 = 110.
				float fLlx = fMarkWidth - fMarkOffsetX + fRemWidthX / 2;
				float fLly = fMarkHeight - fMarkOffsetY + fRemHeightY / 2;
				
				#region Calculate the transform for every pagepos to imposesheet.
				//first loop is vertical,second loop is horizontal.
				for (int nVertIndex = 0; nVertIndex < m_nNumX; nVertIndex++)
                {
                    // Each row restarts at the left, so column j lands at the start plus j cell
                    // widths plus gaps 0 to j-1.
                    fLlx = fMarkWidth - fMarkOffsetX + fRemWidthX / 2;
                    for (int nHoriIndex = 0; nHoriIndex < m_nNumY; nHoriIndex++)
                    {
						SubPagePosObj subPagePosObj = new SubPagePosObj();

						if(nHoriIndex > 0)
							fLlx += m_fSubPageWidth;
						// The cell's matrix gets a translation to (fLlx, fLly), the cell's
						// lower-left corner on the sheet.
						subPagePosObj.ContentMatrix.Translate(fLlx, fLly);

						m_SubPagePosObj[nVertIndex,nHoriIndex] = subPagePosObj;
						
						float fGapX = 0.0f;
						if(nGapXCount > nHoriIndex)
							fGapX = GapXList[nHoriIndex];
						else
							fGapX = fDefaultGapX;

						fLlx += fGapX;
                    }
					
					// Rows are stacked upward, since PDF y grows upward, so row 0 is the lowest.
					fLly += m_fSubPageHeight;
					
					float fGapY = 0.0f;
					if(nGapYCount > nVertIndex)
						fGapY = GapYList[nVertIndex];
					else
						fGapY = fDefaultGapY;
					
					fLly += fGapY;
                }
				#endregion
            }

            return nRet;
        }

        /// <summary>
        /// Works out how many sheet pages the current file needs and, when stacking, how those
        /// pages divide into stacks. In duplex, counts are sheet sides and always come in
        /// front/back pairs.
        /// </summary>
        private void GetAutoImposeTotalPage(InxSrcFile inxFile)
        {
            m_nTotalSubPages = inxFile.TotalPage;

            m_nTotalPages = 0;
            m_nFullSheetPages = 0;
            m_nFullStackNumber = 0;
            m_nPageOfLastStack = 0;

            int nSubPagesPerSheet = m_nNumX * m_nNumY;
            // Restore the configured stack size, because the one-stack branches below overwrite
            // PagesPerStack with this file's sheet count.
            m_InxAutoImposeLayout.PagesPerStack = m_nPagesPerStack;
            int nStack = m_InxAutoImposeLayout.PagesPerStack;

            if (m_InxAutoImposeLayout.IsStack && nStack != 0)
            {
                int nRem;
                if (m_InxAutoImposeLayout.IsDuplex)
                {
                    // nStack of -1, or one stack big enough for all pages, means a single stack.
                    // For example, 4 cells and 10 pages give 10 / 8 = 1 pair, which is 2 sides,
                    // plus 2 sides for the remainder, so 4 sides and a stack of 2 sheets.
                    if (nStack == -1 || nSubPagesPerSheet * nStack * 2 >= inxFile.TotalPage)
                    {
                        m_nTotalPages = inxFile.TotalPage / (nSubPagesPerSheet * 2);
                        m_nTotalPages *= 2;
                        m_nFullSheetPages = m_nTotalPages;
                        m_nFullStackNumber = 0;
                        nRem = inxFile.TotalPage % (nSubPagesPerSheet * 2);
                        if(nRem != 0)
                            m_nTotalPages += 2;
                        else
                            m_nFullStackNumber = 1;

                        m_InxAutoImposeLayout.PagesPerStack = m_nTotalPages / 2;
                        m_nPageOfLastStack = m_nTotalPages / 2;
                    }
                    else
                    {
                        // Several stacks: whole stacks first, then the remainder. For example, 4
                        // cells, stacks of 2 and 40 pages give 40 / 16 = 2 stacks, or 8 sides. The
                        // 8 pages left fill one more pair, making 10 sides, and the last stack
                        // holds 2.
                        m_nTotalPages = inxFile.TotalPage / (nSubPagesPerSheet * nStack * 2);
                        m_nFullStackNumber = m_nTotalPages;
                        m_nTotalPages = m_nTotalPages * nStack * 2;
                        m_nFullSheetPages = m_nTotalPages;

                        nRem = inxFile.TotalPage % (nSubPagesPerSheet * nStack * 2);
                        if (nRem != 0)
                        {
                            int nTemp = nRem / (nSubPagesPerSheet * 2);
                            nTemp *= 2;
                            m_nFullSheetPages += nTemp;

                            int nRem1 = nRem % (nSubPagesPerSheet * 2);
                            if (nRem1 != 0)
                                nTemp += 2;

                            m_nTotalPages += nTemp;
                            m_nPageOfLastStack = nTemp;
                        }
                        else
                        {
                            // An exact fit leaves a last stack of full size.
                            m_nPageOfLastStack = nStack;
                        }
                    }
                }
                else
                {
                    // Simplex single stack rounds the sheet count up: 4 cells and 10 pages give 3
                    // sheets, 2 of them full. FullStackNumber becomes 1 only when every sheet is
                    // full.
                    if (nStack == -1 || nSubPagesPerSheet * nStack >= inxFile.TotalPage)
                    {
                        m_nFullSheetPages = inxFile.TotalPage / nSubPagesPerSheet;
                        m_nFullStackNumber = 0;

                        m_nTotalPages = (inxFile.TotalPage + (nSubPagesPerSheet - 1)) / nSubPagesPerSheet;
                        if (m_nTotalPages == m_nFullSheetPages)
                            m_nFullStackNumber = 1;

                        m_InxAutoImposeLayout.PagesPerStack = m_nTotalPages;
                        m_nPageOfLastStack = m_nTotalPages;
                    }
                    else
                    {
                        // Simplex with several stacks: 4 cells, stacks of 3 and 30 pages give 30 /
                        // 12 = 2 stacks, or 6 sheets. The remaining 6 pages need 2 more sheets, 1
                        // of them full, so there are 8 sheets and a last stack of 2.
                        m_nTotalPages = inxFile.TotalPage / (nSubPagesPerSheet * nStack);
                        m_nFullStackNumber = m_nTotalPages;
                        m_nTotalPages *= nStack;
                        m_nFullSheetPages = m_nTotalPages;

                        nRem = inxFile.TotalPage % (nSubPagesPerSheet * nStack);
                        if (nRem != 0)
                        {
                            m_nFullSheetPages += nRem / nSubPagesPerSheet;
                            m_nTotalPages += (nRem + (nSubPagesPerSheet - 1)) / nSubPagesPerSheet;
                            m_nPageOfLastStack = (nRem + (nSubPagesPerSheet - 1)) / nSubPagesPerSheet;
                        }
                        else
                        {
                            m_nPageOfLastStack = nStack;
                        }
                    }
                }
            }
            else
            {
                // Without stacking, duplex rounds up to whole front/back pairs and simplex to
                // whole sheets; the stack fields stay 0.
                if (m_InxAutoImposeLayout.IsDuplex)
                {
                    m_nTotalPages = inxFile.TotalPage / (nSubPagesPerSheet * 2);
                    m_nTotalPages *= 2;
                    m_nFullSheetPages = m_nTotalPages;

                    int nRem = inxFile.TotalPage % (nSubPagesPerSheet * 2);
                    if (nRem != 0)
                        m_nTotalPages += 2;
                }
                else
                {
                    m_nFullSheetPages = inxFile.TotalPage / nSubPagesPerSheet;
                    m_nTotalPages = (inxFile.TotalPage + (nSubPagesPerSheet - 1)) / nSubPagesPerSheet;
                }
            }
        }

        /// <summary>
        /// Builds the destination INX descriptor: page size, encryption choice, INX path and one
        /// entry per split PDF with its page range and name. It needs m_nTotalPages from
        /// GetAutoImposeTotalPage and uses the SplitPageNum rounded in the constructor.
        /// </summary>
        private InxImp GeAutoImposeInxImp(InxSrcFile inxFile)
        {
            InxImp inxImp = null;

            string strInxSrcPath = inxFile.InxSrcPath;
            // Paths are split at the last backslash; a bare file name gets '.' as its folder.
            int nSlashPos = strInxSrcPath.LastIndexOf('\\');
            string strInxSrcFilename = strInxSrcPath.Substring(nSlashPos + 1);
            string strInxSrcBasePath = nSlashPos < 0 ? "." : strInxSrcPath.Substring(0, nSlashPos);

            bool bForceDst = inxFile.OverrideSource;
            string strDstInxPath = inxFile.DstInxpath;
            string strDstInxFilename = strInxSrcFilename;

            this.m_nPdfSplitFileNum = 0;
            int nPdfPageNumPerFile = inxFile.SplitPageNum;
            // Ceiling division: 10 sheet pages at 4 per file make 3 files.
            m_nPdfSplitFileNum = (m_nTotalPages + (nPdfPageNumPerFile-1)) / nPdfPageNumPerFile;

            inxImp = new InxImp();
            // The output is encrypted with the source password only when the source was encrypted
            // and the password is to be kept.
            if(inxFile.KeepDstInxPassword)
                inxImp.EncryptType = inxFile.IsEncrypt ? (int)EncryptType.EncryptType_SrcPdf : (int)EncryptType.EncryptType_None;
            else
                inxImp.EncryptType = (int)EncryptType.EncryptType_None;

            inxImp.FileNum = m_nPdfSplitFileNum;
            inxImp.TotalPage = m_nTotalPages;
            inxImp.BaseTemplatePage = inxFile.BaseTemplatePage;
            inxImp.FormReuseType = inxFile.FormReuseType;
            inxImp.TimeStamp = inxFile.TimeStamp;
            inxImp.PageWidth = m_InxAutoImposeLayout.Width;
            inxImp.PageHeight = m_InxAutoImposeLayout.Height;

            // In override mode the new INX goes next to the source, named with the source's full
            // file name plus '_dst.inx', so job.inx becomes job.inx_dst.inx; DrawSubPage later
            // moves it over the source. Otherwise it keeps the source name inside DstInxpath.
            if (bForceDst)
            {
                strDstInxPath = strInxSrcBasePath;
                strDstInxFilename += "_dst.inx";
                string strDstInxXmlPath = strDstInxPath + "\\" + strDstInxFilename;
                inxImp.InxXmlPath = strDstInxXmlPath;
            }
            else
            {
                string strDstInxXmlPath = strDstInxPath + "\\" + strDstInxFilename;
                inxImp.InxXmlPath = strDstInxXmlPath;
            }

            // Takes the text between the last two '$' signs of the first source PDF name, so
            // 'a$core$0001.pdf' gives 'core', and reuses it in every output name. The name is
            // expected to contain a '$'.
            string strSrcPdffileName = inxFile.InxPdfFileList[0].m_strFileName;
            strSrcPdffileName = strSrcPdffileName.Substring(0, strSrcPdffileName.LastIndexOf('$'));
            strSrcPdffileName = strSrcPdffileName.Substring(strSrcPdffileName.LastIndexOf('$') + 1);

            int nPageNum = m_nTotalPages;
            // Every file except the last holds exactly nPdfPageNumPerFile sheet pages, and the
            // last takes what remains up to m_nTotalPages. For 10 pages at 4 per file that is 1-4,
            // 5-8, then 9-10 with 2 pages.
            for (int index = 0; index < m_nPdfSplitFileNum; index++)
            {
                InxSplitFile splitFileInfo = new InxSplitFile();
                if (index == m_nPdfSplitFileNum - 1)
                {
                    splitFileInfo.m_nPageNum = nPageNum;
                    splitFileInfo.m_nFromPage = index * nPdfPageNumPerFile + 1;
                    splitFileInfo.m_nToPage = m_nTotalPages;

                    StringBuilder strBuilder = new StringBuilder();
                    // The name is the source INX name without its last four characters, then '_',
                    // a millisecond timestamp, '$', the source PDF core, '$', the four-digit index
                    // and '.pdf'.
                    strBuilder.Append(strInxSrcFilename.Substring(0, strInxSrcFilename.Length - 4)).Append("_");
                    strBuilder.Append(GetTimeStamp(true));
                    // Waiting 20 ms makes the next name's millisecond timestamp later than this
                    // one.
                    Thread.Sleep(20);
                    strBuilder.Append("$").Append(strSrcPdffileName).Append("$");
                    strBuilder.Append(string.Format("{0:d4}", index)).Append(".pdf");
                    splitFileInfo.m_strFileName = strBuilder.ToString();
                }
                else
                {
                    splitFileInfo.m_nPageNum = nPdfPageNumPerFile;
                    splitFileInfo.m_nFromPage = index * nPdfPageNumPerFile + 1;
                    splitFileInfo.m_nToPage = splitFileInfo.m_nFromPage + splitFileInfo.m_nPageNum - 1;

                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append(strInxSrcFilename.Substring(0, strInxSrcFilename.Length - 4)).Append("_");
                    strBuilder.Append(GetTimeStamp(true));
                    Thread.Sleep(20);
                    strBuilder.Append("$").Append(strSrcPdffileName).Append("$");
                    strBuilder.Append(string.Format("{0:d4}", index)).Append(".pdf");
                    splitFileInfo.m_strFileName = strBuilder.ToString();
                    nPageNum -= nPdfPageNumPerFile;
                }

                inxImp.SplitFileList.Add(splitFileInfo);
            }

            return inxImp;
        }

        /// <summary>
        /// Draws all sheets of one source: counts sheets, plans split files, opens source readers,
        /// then writes each split PDF one sheet at a time. The new INX is saved, and in override
        /// mode the source INX and its PDFs are replaced, only when every sheet succeeds.
        /// </summary>
        private int DrawSubPage(InxSrcFile inxFile)
        {
            int nRet = 0;

            if (m_InxAutoImposeLayout.Impose_Type == ImposeType.ImposeType_Unknown)
                nRet = -1;

            // This must run before GeAutoImposeInxImp, which reads m_nTotalPages.
            GetAutoImposeTotalPage(inxFile);

            string strInxSrcPath = inxFile.InxSrcPath;
            int nSlashPos = strInxSrcPath.LastIndexOf('\\');
            string strInxSrcBasePath = nSlashPos < 0 ? "." : strInxSrcPath.Substring(0, nSlashPos);
            string strInxPassword = inxFile.InxPassword;
            bool bForceDst = inxFile.OverrideSource;
            // Sheet PDFs go to the same folder that GeAutoImposeInxImp chose for the INX.
            string strDstInxPath = bForceDst ? strInxSrcBasePath : inxFile.DstInxpath;

            InxImp inxImp = GeAutoImposeInxImp(inxFile);

            // Source readers stay open until Clean, because imported pages are read from them
            // while sheets are written.
            nRet = DefineInternalPdfList(strInxSrcBasePath, inxFile.InxPdfFileList, strInxPassword);
            if (nRet == 0)
            {
                // The counter starts at 1 once per source and is not reset between split files, so
                // page numbering continues across them.
                m_nCurSheetCounter = 1;

                foreach (InxSplitFile splitFileInfo in inxImp.SplitFileList)
                {
                    string strSheetPdfName = strDstInxPath + "\\" + splitFileInfo.m_strFileName;
                    string strPassword = "";
                    // The sheet password is the source INX password only when it is kept and the
                    // source was encrypted; an empty password leaves the PDF unencrypted.
                    if (inxFile.KeepDstInxPassword)
                    {
                        if (inxFile.IsEncrypt)
                            strPassword = strInxPassword;
                    }
                    // -1 has every bit set, which is passed as the permission flags for an
                    // encrypted output.
                    int nPermission = -1;

                    nRet = OpenSheetPDF(strSheetPdfName, strPassword, nPermission);
                    if (nRet == 0)
                    {
                        for (int i = 0; i < splitFileInfo.m_nPageNum && nRet == 0; i++)
                        {
                            // The size is set before NewPage because iText applies it to the next
                            // page it starts.
                            Rectangle pageSize = new Rectangle(0.0f, 0.0f, inxImp.PageWidth, inxImp.PageHeight);
                            pdfdoc.SetPageSize(pageSize);
                            pdfdoc.NewPage();

                            // With AboveContent the marks are drawn after the pages so they print
                            // over them; otherwise the pages cover the marks.
                            if (m_InxAutoImposeLayout.AboveContent)
                            {
                                nRet = DrawSubPageContent();
                                if (nRet == 0)
                                    nRet = DrawSubPageMark();
                            }
                            else
                            {
                                nRet = DrawSubPageMark();
                                if (nRet == 0)
                                    nRet = DrawSubPageContent();
                            }

                            // Advances for each sheet page drawn, which sets the numbering for the
                            // next one.
                            m_nCurSheetCounter++;
                        }
                    }

                    // Each split file is closed even after a failure, and then the loop stops.
                    CloseSheetPDF();
                    if (nRet != 0)
                        break;
                }
            }

            // Readers are closed whether or not drawing succeeded, including any opened before
            // DefineInternalPdfList failed.
            Clean();

            if (nRet == 0)
            {
                inxImp.Save();

                // Override mode deletes the source INX and every source PDF, then moves the new
                // INX to the source INX path; the sheet PDFs were already written into the source
                // folder.
                if (bForceDst)
                {
                    string strSrcInxPath = inxFile.InxSrcPath;
                    File.Delete(strSrcInxPath);

                    List<InxSplitFile> splitFileList = inxFile.InxPdfFileList;
                    foreach (InxSplitFile inxSplitFile in splitFileList)
                    {
                        File.Delete(strInxSrcBasePath + "\\" + inxSplitFile.m_strFileName);
                    }

                    File.Move(inxImp.InxXmlPath, strSrcInxPath);
                }
            }

            return nRet;
        }

        /// <summary>
        /// Strokes black corner crop marks around every cell of the current sheet. It returns 0
        /// without drawing when the type is not SimpleNupper, there is no mark, the line width is
        /// below 0.001, or both mark sizes are below 0.001.
        /// </summary>
        private int DrawSubPageMark()
        {
            int nRet = 0;

            if (m_InxAutoImposeLayout.Impose_Type == ImposeType.ImposeType_SimpleNupper)
            {
                SimpleNupObj simpleNup = m_InxAutoImposeLayout.SimpleNup;
                ImposeMark imposeMark = simpleNup.ImposeMark;
                if (imposeMark == null)
                    return 0;

                float fMarkWidth = imposeMark.MarkWidth;
                float fMarkHeight = imposeMark.MarkHeight;
                float fMarkOffsetX = imposeMark.MarkOffsetX;
                float fMarkOffsetY = imposeMark.MarkOffsetY;
                float fMarkLineWidth = imposeMark.MarkLineWidth;

                float fPageWidth = m_fSubPageWidth;
                float fPageHeight = m_fSubPageHeight;

                if (fMarkLineWidth < 0.001f)
                    return 0;

                if (fMarkWidth < 0.001f && fMarkHeight < 0.001f)
                    return 0;

                cb.SetLineWidth(fMarkLineWidth);
                // Pure black ink: CMYK 0, 0, 0, 1.
                cb.SetCmykColorStrokeF(0.0f, 0.0f, 0.0f, 1.0f);

				// The outer loop walks columns and the inner loop rows, matching the [row, column]
				// indexing used below.
				for (int nVertIndex = 0; nVertIndex < m_nNumY; nVertIndex++)
                {
					for(int nHoriIndex = 0;nHoriIndex < m_nNumX;nHoriIndex++)
					{
						// Saving and restoring state keeps each cell's translation from adding
						// onto the next.
						cb.SaveState();
						
						SubPagePosObj subPageObj = m_SubPagePosObj[nHoriIndex,nVertIndex];

						Matrix mat = subPageObj.ContentMatrix;
						// Matrix.Elements yields m11, m12, m21, m22, dx, dy, which map in order
						// onto the a to f operands of ConcatCtm. Drawing below is therefore in
						// cell coordinates, with (0,0) at the cell's lower-left corner.
						float[] fElements = mat.Elements;
						cb.ConcatCtm(fElements[0],fElements[1],fElements[2],fElements[3],fElements[4],fElements[5]);

						// Each corner is an L: a horizontal stroke markWidth long and a vertical
						// stroke markHeight long meeting at a point inset by the offsets and
						// reaching outward. The leftmost stroke starts at markOffsetX - markWidth,
						// exactly the margin CaculateBasicLayout reserved, so with 20 and 5 it
						// starts 15 left of the cell.
						float fLeftX = 0.0f;
						float fBottomY = 0.0f;

						// make mark just to cut,so should modify the position.
						fBottomY = fBottomY + fMarkOffsetY;
                    
						// bottom left
						cb.MoveTo(fLeftX + fMarkOffsetX - fMarkWidth , fBottomY);
						cb.LineTo(fLeftX + fMarkOffsetX , fBottomY);
						cb.LineTo(fLeftX + fMarkOffsetX , fBottomY - fMarkHeight);

						// top left
						cb.MoveTo(fLeftX + fMarkOffsetX - fMarkWidth , fPageHeight - fBottomY);
						// Top marks mirror the bottom ones about the cell height and extend upward
						// by markHeight.
						cb.LineTo(fLeftX + fMarkOffsetX , fPageHeight - fBottomY);
						cb.LineTo(fLeftX + fMarkOffsetX , fPageHeight - (fBottomY - fMarkHeight) );

						// top right
						cb.MoveTo(fLeftX - fMarkOffsetX + fMarkWidth + fPageWidth , fPageHeight - fBottomY);
						// Right marks mirror the left ones about the cell width.
						cb.LineTo(fLeftX - fMarkOffsetX + fPageWidth , fPageHeight - fBottomY);
						cb.LineTo(fLeftX - fMarkOffsetX + fPageWidth , fPageHeight - ( fBottomY - fMarkHeight));

						// bottom right
						cb.MoveTo(fLeftX - fMarkOffsetX + fMarkWidth + fPageWidth , fBottomY);
						cb.LineTo(fLeftX - fMarkOffsetX + fPageWidth , fBottomY);
						cb.LineTo(fLeftX - fMarkOffsetX + fPageWidth , fBottomY - fMarkHeight );

						// All four L-shapes of the cell are stroked in one operation.
						cb.Stroke();
						cb.RestoreState();
					}
                }
            }
            else
            {
                return 0;
            }

            return nRet;
        }

        /// <summary>
        /// Places the source pages chosen for the current sheet into their cells. Cells holding -1,
        /// and pages that no reader covers, are left blank.
        /// </summary>
        private int DrawSubPageContent()
        {
            int nRet = 0;

            cb.SaveState();

            // -1 marks an empty cell; CacluateSubPageNumInSheet overwrites only the cells it
            // fills.
            int[,] subpageArray = new int[m_nNumX, m_nNumY];
            {
                for (int i = 0; i < m_nNumX; i++)
                {
                    for (int j = 0; j < m_nNumY; j++)
                    {
                        subpageArray[i, j] = -1;
                    }
                }
            }

            CacluateSubPageNumInSheet(subpageArray);

            for (int i = 0; i < m_nNumX; i++)
            {
                for (int j = 0; j < m_nNumY; j++)
                {
                    if (subpageArray[i, j] != -1)
                    {
                        cb.SaveState();
                        PdfImportedPage page = GetSubPage(subpageArray[i, j]);
                        if (page != null)
                        {
                            SubPagePosObj subPosObj = m_SubPagePosObj[i, j];

                            Matrix mat = subPosObj.ContentMatrix;
                            float[] fElements = mat.Elements;
                            // The cell matrix is passed as the template transform, which places
                            // the imported page at the cell's corner.
                            cb.AddTemplate(page, fElements[0], fElements[1], fElements[2], fElements[3], fElements[4], fElements[5]);
                        }
                        cb.RestoreState();
                    }
                }
            }

            cb.RestoreState();

            return nRet;
        }

        /// <summary>
        /// Local time as year_month_day_hour_minute_second, with milliseconds appended when
        /// bUseMills is true.
        /// </summary>
        public static string GetTimeStamp(bool bUseMills)
        {
            string sTimeStamp = "";
            DateTime dt = DateTime.Now;

            if (bUseMills)
            {
                sTimeStamp = dt.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            }
            else
            {
                sTimeStamp = dt.ToString("yyyy_MM_dd_HH_mm_ss");
            }

            return sTimeStamp;
        }

        /// <summary>
        /// Creates the output file, replacing any existing one, and optionally sets 128-bit
        /// standard encryption with the password as both user and owner password. It then opens the
        /// document and exposes its direct content as cb. If any step throws, it traces the message
        /// and returns -1.
        /// </summary>
        private int OpenSheetPDF(string strSheetPdfName, string strPassword, int nPermission)
        {
            int nRet = 0;

            try
            {
                pdfdoc = new Document();
                writer = PdfWriter.GetInstance(pdfdoc, new FileStream(strSheetPdfName, FileMode.Create));

                // Encryption is set before Open, as iText requires.
                if (strPassword.Length > 0)
                    writer.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, strPassword, strPassword, nPermission);

                pdfdoc.AddCreator("EpxService");
                pdfdoc.AddAuthor("EpxService PDF Output");
                pdfdoc.Open();

                cb = writer.DirectContent;
            }
            catch (Exception ex)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(ex.Message);
                Trace.Unindent();

                nRet = -1;
            }

            return nRet;
        }

        /// <summary>
        /// Opens a reader for each source PDF and records the page range it covers. Every file's
        /// existence is checked before any reader is opened, so a missing file fails before readers
        /// are created.
        /// </summary>
        private int DefineInternalPdfList(string strInxBasePath, List<InxSplitFile> fileList, string strPassword)
        {
            int nRet = 0;

            m_PageRange2PdfList.Clear();

            if (fileList.Count == 0)
            {
                System.Diagnostics.Trace.WriteLine("None PDF Source File defined yet!!!\n");
                return -1;
            }

            foreach (InxSplitFile splitFile in fileList)
            {
                string strPdfPath = strInxBasePath + "\\" + splitFile.m_strFileName;
                if (!System.IO.File.Exists(strPdfPath))
                {
                    System.Diagnostics.Trace.WriteLine("The PDF Source File: {0} not exist!!!\n", strPdfPath);
                    return -1;
                }
            }

            foreach (InxSplitFile splitFile in fileList)
            {
                string strPdfPath = strInxBasePath + "\\" + splitFile.m_strFileName;

                PdfReader reader = null;
                try
                {
                    // The password is passed as UTF-8 bytes; an empty password opens the file
                    // without one.
                    if (strPassword.Length > 0)
                        reader = new PdfReader(strPdfPath, Encoding.UTF8.GetBytes(strPassword));
                    else
                        reader = new PdfReader(strPdfPath);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    Trace.WriteLine("The PDF File: {0} can't open without password!\n", strPdfPath);
                    return -1;
                }

                // A reader without full permissions is closed and the whole call fails; readers
                // added earlier stay in the list for Clean.
                if (!reader.IsOpenedWithFullPermissions)
                {
                    reader.Close();
                    Trace.WriteLine("The PDF File: {0} can't access without full access password!!\n", strPdfPath);
                    return -1;
                }

                // From and to pages are numbers within the whole source document, and GetSubPage
                // matches against them.
                PageRange2Pdf pageRangeFile = new PageRange2Pdf(splitFile.m_nFromPage, splitFile.m_nToPage, reader);
                m_PageRange2PdfList.Add(pageRangeFile);
            }

            return nRet;
        }

        /// <summary>
        /// Closes every open source reader and empties the list; it does nothing when the list is
        /// already empty.
        /// </summary>
        private void Clean()
        {
            if (m_PageRange2PdfList.Count > 0)
            {
                foreach (PageRange2Pdf pdpRange2Pdf in m_PageRange2PdfList)
                {
                    PdfReader reader = pdpRange2Pdf.Reader;
                    if (reader != null)
                        reader.Close();
                }

                m_PageRange2PdfList.Clear();
            }

        }

        /// <summary>
        /// Closing the document finishes and writes the sheet PDF. The fields are cleared so the
        /// next split file starts with a new writer. It always returns 0.
        /// </summary>
        private int CloseSheetPDF()
        {
            int nRet = 0;

            if (pdfdoc != null)
            {
                pdfdoc.Close();
                pdfdoc = null;
                cb = null;
                writer = null;
            }

            GC.Collect();

            return nRet;
        }

        /// <summary>
        /// Fills subPageNumArray with the 1-based source page for each cell of sheet
        /// m_nCurSheetCounter. Pages are first laid out in row order in pageNumArray following the
        /// stacking and duplex rules, then reordered by AdjustStandardToNup for the n-up type, then
        /// mirrored on duplex back sides. Types other than SimpleNupper leave every cell at -1.
        /// </summary>
        private void CacluateSubPageNumInSheet(int[,] subPageNumArray)
        {
            if (m_InxAutoImposeLayout.Impose_Type != ImposeType.ImposeType_SimpleNupper)
                return;

            int[,] pageNumArray = new int[m_nNumX, m_nNumY];
            {
                for (int i = 0; i < m_nNumX; i++)
                {
                    for (int j = 0; j < m_nNumY; j++)
                    {
                        pageNumArray[i, j] = -1;
                    }
                }
            }

            int nNupType = m_InxAutoImposeLayout.SimpleNup.Nup_Type;

            int nSubPageNum = m_nNumX * m_nNumY;
            // Stacking numbers cells so that, once the sheets are cut, each cell position forms a
            // pile of consecutive pages: within a stack, cell k of side s holds page s + k * S,
            // where S is the number of sides in the stack.
            if (m_InxAutoImposeLayout.IsStack && m_InxAutoImposeLayout.PagesPerStack != 0)
            {
                if (m_InxAutoImposeLayout.IsDuplex)
                {
                    // With 4 cells and stacks of 2 sheets, S = 4: side 1 holds 1, 5, 9, 13 and
                    // side 2 holds 2, 6, 10, 14. Side 5 begins the second stack at 1 * 4 * 4 + 1 =
                    // 17.
                    int nStackSubPageNum = m_InxAutoImposeLayout.PagesPerStack * 2;
                    int nStackID = (m_nCurSheetCounter - 1) / (nStackSubPageNum);
                    int nStackCurPage = (m_nCurSheetCounter - 1) % (nStackSubPageNum) + 1;
                    int nFirstSubPageNumInSheet = nStackID * nStackSubPageNum * nSubPageNum + nStackCurPage;

                    // Complete stacks, or all stacks when m_nFullStackNumber is 0, step by the
                    // full stack size; a partial last stack steps by m_nPageOfLastStack instead.
                    if (m_nFullStackNumber == 0 || nStackID < m_nFullStackNumber)
                    {
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                // A page past the end leaves the cell at -1 but still advances the
                                // number.
                                if (nFirstSubPageNumInSheet > m_nTotalSubPages)
                                {
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + nStackSubPageNum;
                                }
                                else
                                {
                                    pageNumArray[i, j] = nFirstSubPageNumInSheet;
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + nStackSubPageNum;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                if (nFirstSubPageNumInSheet > m_nTotalSubPages)
                                {
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + m_nPageOfLastStack;
                                }
                                else
                                {
                                    pageNumArray[i, j] = nFirstSubPageNumInSheet;
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + m_nPageOfLastStack;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Simplex stacking works the same way with one side per sheet, so the step is
                    // PagesPerStack.
                    int nStackPageNumPerSheet = m_InxAutoImposeLayout.PagesPerStack;
                    int nStackID = (m_nCurSheetCounter - 1) / nStackPageNumPerSheet;
                    int nStackCurPage = (m_nCurSheetCounter - 1) % nStackPageNumPerSheet + 1;
                    int nFirstSubPageNumInSheet = nStackID * nStackPageNumPerSheet * nSubPageNum + nStackCurPage;

                    if (m_nFullStackNumber == 0 || nStackID < m_nFullStackNumber)
                    {
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                if (nFirstSubPageNumInSheet > m_nTotalSubPages)
                                {
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + nStackPageNumPerSheet;
                                }
                                else
                                {
                                    pageNumArray[i, j] = nFirstSubPageNumInSheet;
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + nStackPageNumPerSheet;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                if (nFirstSubPageNumInSheet > m_nTotalSubPages)
                                {
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + m_nPageOfLastStack;
                                }
                                else
                                {
                                    pageNumArray[i, j] = nFirstSubPageNumInSheet;
                                    nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + m_nPageOfLastStack;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without stacking, a duplex front/back pair shares 2 * cells consecutive pages,
                // with fronts taking the odd pages and backs the even ones. With 4 cells, sheet 1
                // holds 1, 3, 5, 7, sheet 2 holds 2, 4, 6, 8, and sheet 3 starts at 9.
                if (m_InxAutoImposeLayout.IsDuplex)
                {
                    int nFirstSubPageNumInSheet = 0;

                    if (m_nCurSheetCounter % 2 == 0)
                    {
                        nFirstSubPageNumInSheet = (m_nCurSheetCounter - 2) * nSubPageNum + 2;
                    }
                    else
                    {
                        nFirstSubPageNumInSheet = (m_nCurSheetCounter - 1) * nSubPageNum + 1;
                    }

                    for (int i = 0; i < m_nNumX; i++)
                    {
                        for (int j = 0; j < m_nNumY; j++)
                        {
                            if (nFirstSubPageNumInSheet <= m_nTotalSubPages)
                                pageNumArray[i, j] = nFirstSubPageNumInSheet;

                            nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + 2;
                        }
                    }
                }
                else
                {
                    // Simplex without stacking fills cells with consecutive pages; sheet 2 of a
                    // 4-cell grid holds 5 to 8.
                    int nFirstSubPageNumInSheet = (m_nCurSheetCounter - 1) * nSubPageNum + 1;

                    for (int i = 0; i < m_nNumX; i++)
                    {
                        for (int j = 0; j < m_nNumY; j++)
                        {
							if(nFirstSubPageNumInSheet <= m_nTotalSubPages)
								pageNumArray[i,j] = nFirstSubPageNumInSheet;

                            nFirstSubPageNumInSheet = nFirstSubPageNumInSheet + 1;
                        }
                    }
                }
            }

            // pageNumArray now runs left to right along row 0, then row 1 and so on; this call
            // reorders it for the n-up type.
            AdjustStandardToNup(nNupType,
                                m_nNumX,
                                m_nNumY,
                                pageNumArray,
                                subPageNumArray);

            // On the back side, where the sheet counter is even, the cell order is mirrored so
            // backs line up with fronts: IsDuplexInX reverses the columns in each row, otherwise
            // the rows are reversed.
            if (m_InxAutoImposeLayout.IsDuplex)
            {
                if (m_nCurSheetCounter % 2 == 0)
                {
                    if (m_InxAutoImposeLayout.IsDuplexInX)
                    {
                        int[,] tempPageArray = new int[m_nNumX, m_nNumY];
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                tempPageArray[i, j] = subPageNumArray[i, m_nNumY - 1 - j];
                            }
                        }
                        for (int j = 0; j < m_nNumY; j++)
                        {
                            for (int i = 0; i < m_nNumX; i++)
                            {
                                subPageNumArray[i, j] = tempPageArray[i, j];
                            }
                        }
                    }
                    else
                    {
                        int[,] tempPageArray = new int[m_nNumX, m_nNumY];
                        for (int i = 0; i < m_nNumX; i++)
                        {
                            for (int j = 0; j < m_nNumY; j++)
                            {
                                tempPageArray[i, j] = subPageNumArray[m_nNumX - 1 - i, j];
                            }
                        }
                        for (int j = 0; j < m_nNumY; j++)
                        {
                            for (int i = 0; i < m_nNumX; i++)
                            {
                                subPageNumArray[i, j] = tempPageArray[i, j];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies page numbers from pageNumArray, which runs in plain row order from row 0, into
        /// subPageNumArray by mirroring rows (first index), columns (second index) or both, and can
        /// reverse every odd row or column. Row 0 is the lowest on the sheet as laid out by
        /// CaculateBasicLayout. An nNupType outside the listed cases leaves subPageNumArray
        /// untouched.
        /// </summary>
        private static void AdjustStandardToNup(int nNupType,
                                                int nNumX,
                                                int nNumY,
                                                int[,] pageNumArray,
                                                int[,] subPageNumArray)
        {
            switch (nNupType)
            {
                // Rows mirrored: the sequence starts on the top row and runs left to right, going
                // down.
                case (int)SimpleNupType.NupType_LR_TB:
                    {
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                subPageNumArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                            }
                        }
                    }
                    break;

                // Columns mirrored: each row runs right to left, starting from row 0.
                case (int)SimpleNupType.NupType_RL_TB:
                    {
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                subPageNumArray[i, j] = pageNumArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // Rows and columns both mirrored, which turns the grid half a turn.
                case (int)SimpleNupType.NupType_LR_DT:
                    {
                        int[,] tempPageArray = new int[nNumX, nNumY];
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                            }
                        }
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                subPageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // Plain copy: row 0 first, left to right.
                case (int)SimpleNupType.NupType_BT:
                    {
                        for (int j = 0; j < nNumY; j++)
                        {
                            for (int i = 0; i < nNumX; i++)
                            {
                                subPageNumArray[i, j] = pageNumArray[i, j];
                            }
                        }
                    }
                    break;

                // Rows mirrored, then every odd row reversed, so the sequence snakes back and
                // forth across the rows.
                case (int)SimpleNupType.NupType_LR_BT_Between:
                    {
                        int[,] tempPageArray = new int[nNumX, nNumY];
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                            }
                        }

                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                if (i % 2 == 0)
                                    subPageNumArray[i, j] = tempPageArray[i, j];
                                else
                                    subPageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // Columns mirrored, then odd rows reversed back, so only even rows keep the
                // right-to-left run.
                case (int)SimpleNupType.NupType_RL_BT_Between:
                    {
                        int[,] tempPageArray = new int[nNumX, nNumY];
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                tempPageArray[i, j] = pageNumArray[i, nNumY - 1 - j];
                            }
                        }

                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                if (i % 2 == 0)
                                    subPageNumArray[i, j] = tempPageArray[i, j];
                                else
                                    subPageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // Half turn as in NupType_LR_DT, written back into pageNumArray, then odd rows
                // reversed.
                case (int)SimpleNupType.NupType_LR_DT_Between:
                    {
                        int[,] tempPageArray = new int[nNumX, nNumY];
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                            }
                        }
                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                pageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                            }
                        }

                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                if (i % 2 == 0)
                                    subPageNumArray[i, j] = pageNumArray[i, j];
                                else
                                    subPageNumArray[i, j] = pageNumArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // Plain copy with odd rows reversed.
                case (int)SimpleNupType.NupType_BT_Between:
                    {
                        int[,] tempPageArray = new int[nNumX, nNumY];

                        for (int i = 0; i < nNumY; i++)
                        {
                            for (int j = 0; j < nNumX; j++)
                            {
                                tempPageArray[j, i] = pageNumArray[j, i];
                            }
                        }

                        for (int i = 0; i < nNumX; i++)
                        {
                            for (int j = 0; j < nNumY; j++)
                            {
                                if (i % 2 == 0)
                                    subPageNumArray[i, j] = tempPageArray[i, j];
                                else
                                    subPageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                            }
                        }
                    }
                    break;

                // For the column-based types, TransfromHorizonToVertical first makes the sequence
                // run up each column. The same flips then apply, with the alternating reversal on
                // odd columns instead of odd rows.
                case (int)SimpleNupType.NupType_TB_LR:
                case (int)SimpleNupType.NupType_TB_RL:
                case (int)SimpleNupType.NupType_TB_BT:
                case (int)SimpleNupType.NupType_TB_LR_Between:
                case (int)SimpleNupType.NupType_TB_RL_Between:
                case (int)SimpleNupType.NupType_TB_LR_DT:
                case (int)SimpleNupType.NupType_TB_BT_Between:
                case (int)SimpleNupType.NupType_TB_LR_DT_Between:
                    {
                        TransfromHorizonToVertical(nNumX, nNumY, pageNumArray);
                        switch (nNupType)
                        {
                            case (int)SimpleNupType.NupType_TB_LR:
                                {
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            subPageNumArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_RL:
                                {
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            subPageNumArray[i, j] = pageNumArray[i, nNumY - 1 - j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_LR_DT:
                                {
                                    int[,] tempPageArray = new int[nNumX, nNumY];
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                                        }
                                    }
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            subPageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_BT:
                                {
                                    for (int j = 0; j < nNumY; j++)
                                    {
                                        for (int i = 0; i < nNumX; i++)
                                        {
                                            subPageNumArray[i, j] = pageNumArray[i, j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_LR_Between:
                                {
                                    int[,] tempPageArray = new int[nNumX, nNumY];
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                                        }
                                    }

                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            // Odd columns run in the opposite vertical direction.
                                            if (j % 2 == 0)
                                                subPageNumArray[i, j] = tempPageArray[i, j];
                                            else
                                                subPageNumArray[i, j] = tempPageArray[nNumX - 1 - i, j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_RL_Between:
                                {
                                    int[,] tempPageArray = new int[nNumX, nNumY];
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            tempPageArray[i, j] = pageNumArray[i, nNumY - 1 - j];
                                        }
                                    }

                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            if (j % 2 == 0)
                                                subPageNumArray[i, j] = tempPageArray[i, j];
                                            else
                                                subPageNumArray[i, j] = tempPageArray[nNumX - 1 - i, j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_LR_DT_Between:
                                {
                                    int[,] tempPageArray = new int[nNumX, nNumY];
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            tempPageArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                                        }
                                    }
                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            pageNumArray[i, j] = tempPageArray[i, nNumY - 1 - j];
                                        }
                                    }

                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            if (j % 2 == 0)
                                                subPageNumArray[i, j] = pageNumArray[i, j];
                                            else
                                                subPageNumArray[i, j] = pageNumArray[nNumX - 1 - i, j];
                                        }
                                    }
                                }
                                break;

                            case (int)SimpleNupType.NupType_TB_BT_Between:
                                {
                                    int[,] tempPageArray = new int[nNumX, nNumY];

                                    for (int i = 0; i < nNumY; i++)
                                    {
                                        for (int j = 0; j < nNumX; j++)
                                        {
                                            tempPageArray[j, i] = pageNumArray[j, i];
                                        }
                                    }

                                    for (int i = 0; i < nNumX; i++)
                                    {
                                        for (int j = 0; j < nNumY; j++)
                                        {
                                            if (j % 2 == 0)
                                                subPageNumArray[i, j] = tempPageArray[i, j];
                                            else
                                                subPageNumArray[i, j] = tempPageArray[nNumX - 1 - i, j];
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Rewrites pageNumArray in place so the values, read in row order, are laid out in column
        /// order instead. For example, 2 rows by 3 columns holding 1 2 3 / 4 5 6 become rows 1 3 5
        /// / 2 4 6. Empty -1 cells keep their place at the end of the sequence.
        /// </summary>
        private static void TransfromHorizonToVertical(int nNumX,
                                                       int nNumY,
                                                       int[,] pageNumArray)
        {
            int[] tempArray = new int[nNumY * nNumX];
            for (int i = 0; i < nNumX; i++)
            for (int j = 0; j < nNumY; j++)
            {
                tempArray[i * nNumY + j] = pageNumArray[i, j];
            }

            for (int j = 0; j < nNumY; j++)
            for (int i = 0; i < nNumX; i++)
            {
                pageNumArray[i, j] = tempArray[j * nNumX + i];
            }
        }

        /// <summary>
        /// Finds the first reader whose range holds the page and imports that page into the current
        /// writer. It returns null when no range covers the page or the list is empty.
        /// </summary>
        private PdfImportedPage GetSubPage(int nSubPageNum)
        {
            PdfImportedPage pdfImportedPage = null;

            if (m_PageRange2PdfList.Count > 0)
            {
                foreach (PageRange2Pdf pageObj in m_PageRange2PdfList)
                {
                    bool bPageExist = pageObj.IsPageExist(nSubPageNum);
                    if (bPageExist)
                    {
                        pdfImportedPage = pageObj.GetPdfPage(nSubPageNum, writer);
                        break;
                    }
                }
            }

            return pdfImportedPage;
        }
    }
}
