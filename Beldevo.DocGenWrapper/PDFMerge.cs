/*
 * Builds one output PDF by placing pages imported from other PDFs onto sheets and drawing vector
 * graphics, text, 1-bit image masks, overlays, tiling patterns and page numbers, with iTextSharp
 * doing the writing. A caller opens the output with Create, Create2 or Create3, starts each sheet
 * with CreateSheet, issues Place and Graphics_ calls, ends the sheet with Finishsheet and finishes
 * with Close. Source PDFs are opened once and cached in internalPdfMap by path; Close either
 * closes them all or keeps only the large ones for the next document. In separated-page mode
 * placements are queued instead of drawn, and Finishsheet emits one sheet per colour name. Most
 * methods return 0 on success and -1 on failure, writing the reason to Trace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Collections;

using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using PdfDocument = iTextSharp.text.pdf.PdfDocument;
using Rectangle = iTextSharp.text.Rectangle;
using iTextSharp.text.xml.xmp;
using System.Drawing.Drawing2D;
using Paragraph = iTextSharp.text.Paragraph;
using Document = iTextSharp.text.Document;
using Image = iTextSharp.text.Image;
using iTextSharp.text;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// Holds one output document at a time: the writer and its direct content, the source-reader
    /// cache, the current sheet mode and the overlay selection are all instance state shared by
    /// every method, so calls must come in the order Create, CreateSheet, drawing, Finishsheet,
    /// Close.
    /// </summary>
    public class PDFMerge
    {

        /// <summary>
        /// Page-count threshold used by Close(true): cached source readers with fewer pages than
        /// this are closed and dropped, while those with this many pages or more stay open for the
        /// next document.
        /// </summary>
        private const int CacheFile_PageNum = 100;
        /// <summary>
        /// Horizontal shear factor put in the c slot of the text matrix for italic page numbers,
        /// slanting glyphs by this much x per unit of height.
        /// </summary>
        private const float ITALIC_ANGLE = 0.21256f;

        /// <summary>
        /// Output path given to a Create method; the file there is created or truncated.
        /// </summary>
        private string strMergePdfFile;
        /// <summary>
        /// Set only after the writer and the document open successfully; the Place methods,
        /// CreateSheet, DefineInternalPdf, GetInternalPdfPageNum and Finishsheet refuse to work
        /// while it is false.
        /// </summary>
        private bool bCreated;
        /// <summary>
        /// Background-erase flag from the most recent Place or PlacePageWithNum call;
        /// PlaceSeparatedPages reads it when it draws the queued placements, so the last call's
        /// value applies to all of them.
        /// </summary>
        private bool bEreaseBk;
        /// <summary>
        /// When nonzero, copied onto every page imported by Place, PlaceWithOverPrint and
        /// PlaceSeparatedPages; PlacePageWithNum does not apply it.
        /// </summary>
        private int nImposePageNum;
        /// <summary>
        /// Mode of the current sheet as set by CreateSheet: when true, Place and PlacePageWithNum
        /// queue SeparationFilePage entries instead of drawing.
        /// </summary>
        private bool bSeparatedPage;
        
        /// <summary>
        /// Queue of separated placements for the current sheet, recreated by CreateSheet and
        /// drained and set to null by Finishsheet.
        /// </summary>
        private ArrayList separationPageFileList;
        
        /// <summary>
        /// Sheet size from CreateSheet, used for the page opened at once and again for every
        /// per-colour page in separated mode.
        /// </summary>
        private Rectangle sheetRect;
        /// <summary>
        /// Stays true until a Place method or PlaceBlankRect marks content; while it is true, Close
        /// adds a placeholder paragraph so the document has at least one page to write.
        /// </summary>
        private bool bEmptyDoc = true;

        private Document pdfdoc;
        private PdfWriter writer;
        /// <summary>
        /// Direct content of the output page; every drawing call not redirected to an overlay goes
        /// here.
        /// </summary>
        private PdfContentByte cb;

        /// <summary>
        /// Open source readers keyed by the exact path string passed in, so the same file named two
        /// different ways is opened twice; entries can outlive one document when Close keeps the
        /// cache.
        /// </summary>
        private Dictionary<string, iTextSharp.text.pdf.PdfReader> internalPdfMap;

        /// <summary>
        /// XMP entries collected before Close, keyed by the value written as the about attribute of
        /// each RDF description.
        /// </summary>
        private Dictionary<string,string> xmlMetaDataMap;

        /// <summary>
        /// Named templates created by DefineOverLay and drawn onto the page later by OutputOverLay.
        /// </summary>
        private Dictionary<string, iTextSharp.text.pdf.PdfTemplate> overLayMap;
        /// <summary>
        /// Template that receives the redirected calls while bInOverLay is true; SelectOverLay and
        /// UnSelectOverLay set and clear both fields together.
        /// </summary>
        private PdfTemplate overLayCb;
        private bool bInOverLay;

        /// <summary>
        /// Named tiling patterns; creating a name that already exists returns early and keeps the
        /// first pattern.
        /// </summary>
        private Dictionary<string, iTextSharp.text.pdf.PdfPatternPainter> patternMap;

        /// <summary>
        /// Starts with no open document; a Create method must run before any drawing call, because
        /// cb stays null until then.
        /// </summary>
        public PDFMerge()
        {
            strMergePdfFile = "";
            bCreated = false;
            
            nImposePageNum = 0;

            pdfdoc = null;
            writer = null;
            cb = null;

            internalPdfMap = new Dictionary<string, iTextSharp.text.pdf.PdfReader>();

            xmlMetaDataMap = new Dictionary<string, string>();

            overLayMap = new Dictionary<string, iTextSharp.text.pdf.PdfTemplate>();
            overLayCb = null;
            bInOverLay = false;

            patternMap = new Dictionary<string, iTextSharp.text.pdf.PdfPatternPainter>();
        }
        /// <summary>
        /// The finalizer closes any cached source readers still held, the same step Close(false)
        /// takes; it does not close the output document.
        /// </summary>
        ~PDFMerge()
        {
            Clean();
        }
        /*
         * create the merged pdf doc file
         */
        public int Create(string strPDFFileName, string strPassword)
        {
            int retval = 0;
            // Uses the one password as both user and owner password and passes permission -1,
            // whose set bits grant every permission; an empty password leaves the file
            // unencrypted.
            retval = Create2(strPDFFileName, strPassword, strPassword, -1);
            return retval;
        }
        /// <summary>
        /// Creates or truncates the output file, opens the document and takes its direct content,
        /// and only then sets bCreated. Any exception, including a null password reaching the
        /// Length check, is caught, traced and turned into -1 with bCreated left false.
        /// </summary>
        public int Create2(string strPDFFileName, string strUserPassword, string strOwnerPassword, int permission)
        {
            int retval = 0;
            strMergePdfFile = strPDFFileName;
            try
            {
                pdfdoc = new Document();
                writer = PdfWriter.GetInstance(pdfdoc, new FileStream(strMergePdfFile, FileMode.Create));
                // Encryption is applied only if at least one password is non-empty, and it is set
                // before Open, as the writer requires.
                if (strUserPassword.Length > 0 || strOwnerPassword.Length > 0)
                {
                    writer.SetEncryption(PdfWriter.STANDARD_ENCRYPTION_128, strUserPassword, strOwnerPassword, permission);
                }

                iTextSharp.text.pdf.PdfDocument.PdfInfo info = (iTextSharp.text.pdf.PdfDocument.PdfInfo)writer.Info;
                info.Put(PdfName.Creator, new PdfString("EpxService"));
                info.Put(PdfName.Author, new PdfString("EpxService PDF Output"));

                pdfdoc.Open();

                // cb is only valid after Open; every Graphics_ and Place method draws through it.
                cb = writer.DirectContent;

                bCreated = true;
                // A new document starts outside any overlay, even if one was still selected on the
                // previous document.
                bInOverLay = false;
            }
            catch (Exception de)
            {
                bCreated = false;
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(de.Message);
                Trace.Unindent();
                retval = -1;
            }
            return retval;
        }
        /// <summary>
        /// Follows the same sequence as Create2, but protection is a single flag: when it is set,
        /// encryption is requested with null passwords, all permissions (-1) and encryption type
        /// value 4.
        /// </summary>
        public int Create3(string strPDFFileName, bool bEnableElecroEncrypt)
        {
            int retval = 0;
            strMergePdfFile = strPDFFileName;
            
            try
            {
                pdfdoc = new Document();
                writer = PdfWriter.GetInstance(pdfdoc, new FileStream(strMergePdfFile, FileMode.Create));
                if (bEnableElecroEncrypt)
                {
                    writer.SetEncryption(null, null, -1, 4);
                }

                iTextSharp.text.pdf.PdfDocument.PdfInfo info = (iTextSharp.text.pdf.PdfDocument.PdfInfo)writer.Info;
                info.Put(PdfName.Creator, new PdfString("EpxService"));
                info.Put(PdfName.Author, new PdfString("EpxService PDF Output"));

                pdfdoc.Open();

                cb = writer.DirectContent;

                bCreated = true;
                bInOverLay = false;
            }
            catch (Exception de)
            {
                bCreated = false;
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(de.Message);
                Trace.Unindent();
                retval = -1;
            }
            return retval;
        }

        /// <summary>
        /// Returns the page count of a cached source, or 0 when no document is open or the path was
        /// never defined; it does not open the file itself, so DefineInternalPdf or a Place method
        /// must come first.
        /// </summary>
        public int GetInternalPdfPageNum(string strFileName)
        {
            int nPageNum = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return 0;
            }

            if (internalPdfMap.ContainsKey(strFileName))
            {
                iTextSharp.text.pdf.PdfReader pdfreader = internalPdfMap[strFileName];
                if (pdfreader == null)
                {
                    Trace.WriteLine("The PDF File: {0} must specifed in DefineInternalPdfList before the Place action!\n", strFileName);
                    return 0;
                }
                nPageNum = pdfreader.NumberOfPages;
            }
            return nPageNum;
        }

        /// <summary>
        /// Opens a source PDF and caches its reader under the given path. A path already cached
        /// returns 0 at once without checking the password again. A password, if given, is passed
        /// as UTF-8 bytes; a null password throws inside the try and is reported as an open
        /// failure.
        /// </summary>
        public int DefineInternalPdf(string strFileName, string strPassword)
        {
            int retval = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }

            if (!(File.Exists(strFileName)))
            {
                Trace.WriteLine("The PDF Source File: {0} not exist!!!\n", strFileName);
                return -1;
            }
            if (internalPdfMap.ContainsKey(strFileName))
            {
                return 0;
            }

            iTextSharp.text.pdf.PdfReader pdfreader ;
            try
            {
                if (strPassword.Length > 0)
                {
                    pdfreader = new iTextSharp.text.pdf.PdfReader(strFileName, System.Text.Encoding.UTF8.GetBytes(strPassword));
                }
                else
                {
                    pdfreader = new iTextSharp.text.pdf.PdfReader(strFileName);
                }
            }
            catch (Exception de)
            {
                Trace.WriteLine(de.Message);
                Trace.WriteLine("The PDF File: {0} can't open without password!\n", strFileName);
                return -1;
            }
            // Import requires full access, meaning the file is unencrypted or was opened with its
            // owner password; a reader opened with only the user password is closed and rejected,
            // nothing is cached, and the next call tries to open the file again.
            if (!pdfreader.IsOpenedWithFullPermissions)
            {
                pdfreader.Close();
                Trace.WriteLine("The PDF File: {0} can't access without full access password!!\n", strFileName);
                return -1;
            }
            internalPdfMap.Add(strFileName, pdfreader);

            return retval;
        }
        private int DefineInternalPdfList(ArrayList fileList, String strPassword)
        {

            int retval = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            if (fileList.Count == 0)
            {
                Trace.WriteLine("None PDF Source File defined yet!!!\n");
                return -1;
            }


            foreach (object o in fileList)
            {
                string strFileName = (string)o;
                if (!(File.Exists(strFileName)))
                {
                    Trace.WriteLine("The PDF Source File: {0} not exist!!!\n", strFileName);
                    return -1;
                }
            }
            foreach (object o in fileList)
            {
                string strFileName =(string) o;
                iTextSharp.text.pdf.PdfReader pdfreader;
                try
                {
                    if (strPassword.Length > 0)
                    {
                        pdfreader = new iTextSharp.text.pdf.PdfReader(strFileName, System.Text.Encoding.UTF8.GetBytes(strPassword));
                    }
                    else
                    {
                        pdfreader = new iTextSharp.text.pdf.PdfReader(strFileName);
                    }
                }
                catch (Exception de)
                {
                    Trace.WriteLine(de.Message);
                    Trace.WriteLine("The PDF File: {0} can't open without password!\n", strFileName);
                    return -1;
                }
                if (!pdfreader.IsOpenedWithFullPermissions)
                {
                    pdfreader.Close();
                    Trace.WriteLine("The PDF File: {0} can't access without full access password!!\n", strFileName);
                    return -1;
                }

                internalPdfMap.Add(strFileName, pdfreader);
            }
            return retval;
        }

        /// <summary>
        /// Starts a sheet of size uw x uh with its lower-left corner at (llx, lly); for example 0,
        /// 0, 595, 842 gives the rectangle (0,0)-(595,842). The mode and a fresh queue are set
        /// before the bCreated check, so they change even when -1 is returned.
        /// </summary>
        public int CreateSheet(float llx, float lly, float uw, float uh, bool bSeparatedPage)
        {
            int retval = 0;
            this.bSeparatedPage = bSeparatedPage;

            sheetRect = new Rectangle(llx,lly, uw+llx,uh+lly);
            separationPageFileList = new ArrayList();
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            // In normal mode the page is started now; in separated mode no page is opened here,
            // and PlaceSeparatedPages opens one page per colour when Finishsheet runs.
            if (!bSeparatedPage)
            {
                pdfdoc.SetPageSize(sheetRect);
                pdfdoc.NewPage();
            }

            return retval;
        }

        /// <summary>
        /// The stored value applies to pages imported afterwards; 0 turns it off.
        /// </summary>
        public int SetImposePageNum(int nImposePageNum)
        {
            int retval = 0;
            this.nImposePageNum = nImposePageNum;
            return retval;
        }
        /// <summary>
        /// Save and restore go to the page content only, never to a selected overlay; each save
        /// needs a matching Graphics_RestoreState on the same page.
        /// </summary>
        public int Graphics_SaveState()
        {
            int retval = 0;
            cb.SaveState();
            return retval;
        }
        public int Graphics_RestoreState()
        {
            int retval = 0;
            cb.RestoreState();
            return retval;
        }
        /// <summary>
        /// Concatenates the PDF matrix [a b c d e f] to the page's current transform until the
        /// enclosing restore; for example (1,0,0,1,10,20) shifts later drawing 10 right and 20 up.
        /// </summary>
        public int Graphics_ConcatCTM(float a,float b,float c,float d,float e,float f)
        {
            int retval = 0;
            cb.ConcatCtm(a, b, c, d, e, f);
            return retval;
        }
        /// <summary>
        /// CMYK components run from 0 to 1; this call follows the overlay selection, while
        /// Graphics_SetStrokeColor below always writes to the page.
        /// </summary>
        public int Graphics_SetFillColor(float cyan,float magenta,float yellow,float black)
        {
            int retval = 0;
            if (bInOverLay)
            {
                overLayCb.SetCmykColorFillF(cyan, magenta, yellow, black);
            }
            else
            {
                cb.SetCmykColorFillF(cyan, magenta, yellow, black);
            }
            return retval;
        }
        public int Graphics_SetStrokeColor(float cyan,float magenta,float yellow,float black)
        {
            int retval = 0;
            cb.SetCmykColorStrokeF(cyan, magenta, yellow, black);
            return retval;
        }
        /// <summary>
        /// type picks the colour space: 0 reads color[0] as gray, 1 reads three RGB values and 2
        /// reads four CMYK values, all in 0..1; any other type sets nothing and still returns 0.
        /// bFill chooses fill or stroke, and the target is the overlay when one is selected. color
        /// must hold at least as many entries as the type reads.
        /// </summary>
        public int Graphics_SetColor(float [] color,int len,int type,bool bFill)
        {
            int retval = 0;
            PdfContentByte pdfCb = null;
            if (bInOverLay)
            {
                pdfCb = overLayCb;
            }
            else
            {
                pdfCb = cb;
            }

            if(bFill)
            {
                if (type == 0)
                {
                    pdfCb.SetGrayFill(color[0]);

                }
                else if(type == 1)
                {
                    pdfCb.SetRgbColorFillF(color[0], color[1], color[2]);

                }
                else if(type == 2)
                {
                    pdfCb.SetCmykColorFillF(color[0], color[1], color[2], color[3]);
                }
            }
            else
            {
                if (type == 0)
                {
                    pdfCb.SetGrayStroke(color[0]);

                }
                else if(type == 1)
                {
                    pdfCb.SetRgbColorStrokeF(color[0], color[1], color[2]);

                }
                else if(type == 2)
                {
                    pdfCb.SetCmykColorStrokeF(color[0], color[1], color[2], color[3]);
                }
            }

            return retval;
        }
        /// <summary>
        /// Line width, fill opacity, lines, rectangles, ellipses, text and the path calls further
        /// down all draw on the page content, not on a selected overlay.
        /// </summary>
        public int Graphics_SetLineWidth(float value)
        {
            int retval = 0;
            cb.SetLineWidth(value);
            return retval;
        }
        /// <summary>
        /// Each call adds a new graphics state with only the fill alpha set (0 transparent, 1
        /// opaque); it lasts until the enclosing restore.
        /// </summary>
        public int Graphics_SetFillOpacity(float value)
        {
            int retval = 0;
            PdfGState gs = new PdfGState();
            gs.FillOpacity = value;
            cb.SetGState(gs);
            return retval;
        }
        /// <summary>
        /// blendMode is used as a raw PDF name such as Multiply or Screen, without validation; like
        /// the fill colour, it follows the overlay selection.
        /// </summary>
        public int Graphics_SetBM(string blendMode)
        {
            int retval = 0;
            PdfGState gs = new PdfGState();
            gs.BlendMode = new PdfName(blendMode);
            if (bInOverLay)
            {
                overLayCb.SetGState(gs);
            }
            else
            {
                cb.SetGState(gs);
            }
            return retval;
        }
        public int Graphics_DrawLine(float starX,float startY,float endX,float endY)
        {
            int retval = 0;
            cb.MoveTo(starX, startY);
            cb.LineTo(endX, endY);
            cb.Stroke();
            return retval;
        }
        /// <summary>
        /// The rectangle is drawn inside its own save/restore, so it uses the current colour and
        /// line width but leaves no path or state change behind.
        /// </summary>
        public int Graphics_DrawRect(float llx,float lly,float w ,float h,bool bFill)
        {
            int retval = 0;
            cb.SaveState();
            cb.NewPath();
            cb.Rectangle(llx, lly, w, h);
            if (bFill)
            {
                cb.Fill();
            }
            else
            {
                cb.Stroke();
            }
            cb.RestoreState();
            return retval;
        }
        /// <summary>
        /// iText's Ellipse takes two opposite corners of the bounding box, so width and height are
        /// turned into the upper-right corner; for example llx 10, lly 20, w 100, h 50 inscribes
        /// the ellipse in (10,20)-(110,70).
        /// </summary>
        public int Graphics_DrawEllipse(float llx, float lly, float w, float h, bool bFill)
        {
            int retval = 0;
            cb.SaveState();
            cb.NewPath();
            cb.Ellipse(llx, lly, llx + w, lly + h);

            if (bFill)
            {
                cb.Fill();
            }
            else
            {
                cb.Stroke();
            }
            cb.RestoreState();
            return retval;
        }
        /// <summary>
        /// Draws one line of text clipped to the box (fPosX, fPosY, fWidth, fHeight); the final
        /// RestoreState removes the clip. The font file is loaded with Identity-H encoding and
        /// embedded on every call.
        /// </summary>
        public int Graphics_DrawText( string strFontFileName,string strContents,float fFontSize,float fPosX, float fPosY,float fWidth, float fHeight)
        {
            int retval = 0;
            cb.SaveState();
            Graphics_Rectclip(fPosX, fPosY, fWidth, fHeight);
            BaseFont bf = BaseFont.CreateFont(strFontFileName, BaseFont.IDENTITY_H, true);

            float textWidth = (float)bf.GetWidthPoint(strContents, fFontSize);
            float textHeight = fFontSize;
            float yOffset = 0;
            float startX = 0;
            float startY = 0;


            // With alignment 0 the text starts at the left edge of the box; case 1 centres it and
            // case 2 right-aligns it using the measured text width.
            int alignment = 0;
            switch (alignment)
            {
                case 0:
                    startX = fPosX;
                    break;
                case 1:
                    startX = fPosX + (fWidth - textWidth) / 2;
                    break;
                case 2:
                    startX = fPosX + fWidth - textWidth;
                    break;
            }

            // valign 1 centres the font size vertically in the box by putting the baseline at
            // fPosY + (fHeight - fFontSize) / 2; for example fPosY 100, fHeight 30 and size 10
            // give a baseline at 110.
            int valign = 1;
            switch (valign)
            {
                case 0:
                    startY = fPosY + fHeight - textHeight + yOffset;
                    break;
                case 1:
                    startY = fPosY + (fHeight - textHeight) / 2 + yOffset;
                    break;
                case 2:
                    startY = fPosY + yOffset;
                    break;

            }


            cb.BeginText();
            cb.MoveText(startX, startY);
            cb.SetFontAndSize(bf, fFontSize);

            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);
            
            cb.ShowText(strContents);
            cb.EndText();
            cb.RestoreState();
            return retval;
        }
        /// <summary>
        /// Measures text drawn with character spacing fSpan: the glyph widths plus one span per gap
        /// between characters. For example, three characters whose glyphs total 20 wide, with span
        /// 1, give 20 + 2 = 22. An empty string returns -fSpan.
        /// </summary>
        public  float  GetTextWidth(string strFontFileName,string strContents,float fFontSize,float fSpan)
        {
            
            BaseFont bf = BaseFont.CreateFont(strFontFileName, BaseFont.IDENTITY_H, true);
           
            float textWidth = bf.GetWidthPoint(strContents, fFontSize)+(strContents.Length-1)*fSpan;
            return textWidth;
        }
        /// <summary>
        /// Draws text with its baseline origin at (fXPos, fYPos), rotated counter-clockwise about
        /// that point by fAngle degrees; angles within 0.0001 of 0 or 360 skip the rotation. No
        /// clip is applied.
        /// </summary>
        public int Graphics_DrawText_RefOffset(string strFontFileName, string strContents, float fFontSize,float fSpan, float fXPos, float fYPos, float fAngle)
        {
            int retval = 0;
            cb.SaveState();


            BaseFont bf = BaseFont.CreateFont(strFontFileName, BaseFont.IDENTITY_H, true);

            cb.BeginText();
            if (Math.Abs(fAngle - 360) > 0.0001 && Math.Abs(fAngle) > 0.0001)
            {
                //以弧度为单位的弧度f
                float theta = (float)(fAngle / 180f * Math.PI);

                float cosTheta = (float)Math.Cos(theta);
                float sinTheta = (float)Math.Sin(theta);
                // The text matrix [cos sin -sin cos x y] rotates text space and puts its origin at
                // the given point; for example 90 degrees gives (0,1,-1,0,x,y), so the text runs
                // upward.
                cb.SetTextMatrix(cosTheta, sinTheta, -sinTheta, cosTheta, fXPos, fYPos);
            }
            else
            {
                cb.MoveText(fXPos, fYPos);
            }
            
            cb.SetFontAndSize(bf, fFontSize);
            // Character spacing fSpan is added after each glyph, while GetTextWidth counts it only
            // between glyphs, up to the last glyph's edge.
            cb.SetCharacterSpacing(fSpan);
            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);

            cb.ShowText(strContents);
            cb.EndText();
            cb.RestoreState();
            return retval;

        }
        
        /// <summary>
        /// Clips to the rectangle. The leading NewPath drops any pending path so it cannot join the
        /// clip, and the trailing one ends the clip without painting. The clip stays until the next
        /// RestoreState, so callers bracket it with a save.
        /// </summary>
        public int Graphics_Rectclip(float x,float y,float w,float h)
        {
            int retval = 0;
            cb.NewPath();
            cb.Rectangle(x, y, w, h);
            cb.Clip();
            cb.NewPath();
            return retval;
        }
        /// <summary>
        /// These path calls paint or build the current path formed by Graphics_MoveTo,
        /// Graphics_LineTo and Graphics_ClosePath on the page content.
        /// </summary>
        public int Graphics_Fill()
        {
            int retval = 0;
            cb.Fill();
            return retval;
        }
        public int Graphics_Stroke()
        {
            int retval = 0;
            cb.Stroke();
            return retval;
        }
        public int Graphics_FillStroke()
        {
            int retval = 0;
            cb.FillStroke();
            return retval;
        }
        public int Graphics_NewPath()
        {
            int retval = 0;
            cb.NewPath();
            return retval;
        }
        public int Graphics_MoveTo(float x,float y)
        {
            int retval = 0;
            cb.MoveTo(x, y);
            return retval;
        }
        public int Graphics_LineTo(float x, float y)
        {
            int retval = 0;
            cb.LineTo(x, y);
            return retval;
        }
        public int Graphics_ClosePath()
        {
            int retval = 0;
            cb.ClosePath();
            return retval;
        }
        /// <summary>
        /// Forwards to Graphics_ImageMask2 with bBlackIs1 false, so the mask is inverted.
        /// </summary>
        public int  Graphics_ImageMask(byte[] data,int len,int w,int h,
            float fWidth,float fHeight,float fAngle,float fCenterX,float fCenterY,bool bInline)
        {
            int retval = 0;
            retval = Graphics_ImageMask2(data, len, w,h, fWidth, fHeight, fAngle, fCenterX, fCenterY, false, bInline);

            return retval;
        }
        /// <summary>
        /// Paints a stencil of w x h pixels at one bit per pixel from data in the current fill
        /// colour, scaled to fWidth x fHeight points and centred on (fCenterX, fCenterY). bBlackIs1
        /// selects which bit value paints: true leaves the mask as it is, false inverts it. bInline
        /// chooses whether the image is written inline in the content or as a separate object.
        /// </summary>
        public int  Graphics_ImageMask2(byte[] data,int len,int w,int h,
            float fWidth,float fHeight,float fAngle,float fCenterX,float fCenterY,
            bool bBlackIs1,bool bInline)
        {
            int retval = 0;
            Image image = Image.GetInstance(w, h, 1, 1, data);
            image.MakeMask();
            if (bBlackIs1)
            {
                image.Inverted = false;
            }
            else
            {
                image.Inverted = true;

            }
            
            // For a real rotation, the position is the lower-left corner of the rotated image's
            // bounding box, whose half-extents come from the rotated corners; for example 100 x 50
            // at 90 degrees gives half-extents 25 and 50, so the corner is (fCenterX - 25,
            // fCenterY - 50).
            if (Math.Abs(fAngle - 360) > 0.0001 && Math.Abs(fAngle) > 0.0001)
            {
                float fPI = (float)Math.PI;
                float theta = fAngle / 180f * fPI;

                float newFWidth = (float)(fWidth * Math.Abs(Math.Cos(theta)) + fHeight * Math.Abs(Math.Sin(theta))) / 2f;
                float newFHeight = (float)(fWidth * Math.Abs(Math.Sin(theta)) + fHeight * Math.Abs(Math.Cos(theta))) / 2f;

                image.RotationDegrees = fAngle;
                image.ScaleAbsolute(fWidth, fHeight);
                image.SetAbsolutePosition(fCenterX - newFWidth, fCenterY - newFHeight);

                (bInOverLay ? overLayCb : cb).AddImage(image,bInline);
            }
            else
            {
                // Without rotation the lower-left corner is the centre minus half the size.
                image.ScaleAbsolute(fWidth, fHeight);
                image.SetAbsolutePosition(fCenterX - fWidth / 2f, fCenterY - fHeight / 2f);
                if (bInOverLay)
                {
                    overLayCb.AddImage(image, bInline);
                }
                else
                {
                    cb.AddImage(image, bInline);
                }
            }
            return retval;
        }

        /// <summary>
        /// Imports page nPageNum of strPdfName and draws it clipped to the given rectangle and
        /// transformed by matrix. The source is opened or reused through DefineInternalPdf, and
        /// this.bEreaseBk is updated first, even when the call later fails. In separated mode the
        /// placement is queued instead of drawn. An empty name places nothing but counts as content
        /// for Close. A failure while importing the page is rethrown as ExcpetionPDFFullPermission.
        /// </summary>
        public int Place(string strPdfName, string strPassword,int nPageNum, float fClipRectx, float fClipRecty, float fClipRectW, float fClipRectH,
            Matrix matrix,bool bEreaseBk)
        {
            int retval = 0;
            this.bEreaseBk = bEreaseBk;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            if (strPdfName.Length > 0)
            {
                retval = DefineInternalPdf(strPdfName, strPassword);
                if (retval != 0)
                {
                    return retval;
                }

                if (bEmptyDoc)
                {
                    bEmptyDoc = false;
                }
                iTextSharp.text.pdf.PdfReader pdfreader = internalPdfMap[strPdfName];
                if (pdfreader == null)
                {
                    Trace.WriteLine("The PDF File: {0} must specifed in DefineInternalPdfList before the Place action!\n", strPdfName);
                    return -1;
                }

                if (bSeparatedPage)
                {
                    return CacheSeparatedPage(pdfreader,strPdfName, nPageNum, fClipRectx, fClipRecty, fClipRectW, fClipRectH, matrix);
                }

                // The outer save holds the clip; the matching restore after AddTemplate removes
                // it, so later placements are not clipped by this one.
                cb.SaveState();

                cb.Rectangle(fClipRectx, fClipRecty, fClipRectW, fClipRectH);

                cb.Clip();
                cb.NewPath();

                // Erasing fills the clip rectangle with CMYK 0,0,0,0, that is no ink, before the
                // page is drawn, so anything already under it is covered.
                if (bEreaseBk)
                {
                    cb.SaveState();

                    cb.Rectangle(fClipRectx, fClipRecty, fClipRectW, fClipRectH);

                    cb.SetCmykColorFill(0, 0, 0, 0);
                    cb.Fill();

                    cb.RestoreState();

                }
                
                PdfImportedPage page=null;
                Rectangle realRect = null;
                Rectangle imageRect = null;
                try
                {
                    page = writer.GetImportedPage(pdfreader, nPageNum);
                    if (nImposePageNum != 0)
                    {
                        page.ImposePageNum = nImposePageNum;
                    }
                    imageRect =page.BoundingBox;  
                    // boxType 0 takes the default branch, so realRect is the imported page's
                    // bounding box and the media offsets below are 0.
                    int boxType = 0;
                    switch (boxType)
                    {
                        case 1:
                            realRect = pdfreader.GetBoxSize(nPageNum, "crop");
                            break;
                        case 2:
                            realRect = pdfreader.GetBoxSize(nPageNum, "bleed");
                            break;
                        case 3:
                            realRect = pdfreader.GetBoxSize(nPageNum, "art");
                            break;
                        case 4:
                            realRect = pdfreader.GetBoxSize(nPageNum, "trim");
                            break;
                        default:
                            realRect = page.BoundingBox;
                            break;

                    }
                }
                catch (Exception de)
                {
                    throw new ExcpetionPDFFullPermission(de.Message);
                }


                // A PDF /Rotate value turns the page clockwise, while the matrix below rotates
                // counter-clockwise, so the value is converted to 360 minus itself, with 360
                // folded to 0; for example /Rotate 90 becomes 270, giving cos 0 and sin -1. Any
                // converted value other than 90, 180 or 270 falls to the unrotated case.
                int pageRotation = pdfreader.GetPageRotation(nPageNum);
                pageRotation = 360 - pageRotation;//pdfreader.GetPageRotation(nPageNum) issue comes from here: wrong page rotation 
                if (pageRotation == 360)
                {
                    pageRotation = 0;
                }
                float rotationCos, rotationSin;
                if (pageRotation == 90)
                {
                    rotationCos = 0;
                    rotationSin = 1;
                }
                else if (pageRotation == 180)
                {
                    rotationCos = -1;
                    rotationSin = 0;
                }
                else if (pageRotation == 270)
                {
                    rotationCos = 0;
                    rotationSin = -1;
                }
                else
                {
                    rotationCos = 1;
                    rotationSin = 0;
                }

                // For quarter turns the displayed width and height swap, so the centre is taken
                // from the rotated size.
                float pageWidth = page.Width;
                float pageHeight = page.Height;
                if(pageRotation == 90 || pageRotation == 270)
                {
                    pageWidth = page.Height;
                    pageHeight = page.Width;
                }
                float pageCenterX = pageWidth / 2f;
                float pageCenterY = pageHeight / 2f;
                
                Rectangle pageRect = page.BoundingBox;
                float mediaOffsetLeft = 0;
                float mediaOffsetBottom = 0;

                mediaOffsetLeft = realRect.Left - imageRect.Left;
                mediaOffsetBottom = realRect.Bottom - imageRect.Bottom;
                
                // System.Drawing's Matrix.Multiply prepends by default, so the last factor acts
                // first on points: the box is shifted so its centre sits at the origin, then
                // rotated and moved to the rotated page's centre, and then the caller's matrix
                // applies. For example, with a 600 x 800 page and /Rotate 90, corner (0,0) goes to
                // (-300,-400), rotates to (-400,300) and shifts by (400,300) to (0,600); corner
                // (600,800) ends at (800,0).
                Matrix refOffsetMatrix = new Matrix(1, 0, 0, 1, 0, 0);

                refOffsetMatrix.Multiply(matrix);

                refOffsetMatrix.Multiply(new Matrix(rotationCos, rotationSin, -rotationSin, rotationCos, pageCenterX, pageCenterY));
                refOffsetMatrix.Multiply(new Matrix(1, 0, 0, 1, -(realRect.Width / 2) - mediaOffsetLeft, -(realRect.Height / 2) - mediaOffsetBottom));

                // Elements returns m11, m12, m21, m22, dx and dy, which are the PDF a b c d e f in
                // the same order.
                float[] m = refOffsetMatrix.Elements;
                cb.AddTemplate(page, m[0], m[1], m[2], m[3], m[4], m[5]);

                cb.RestoreState();
            }
            else
            {
                //空白页
                if (bEmptyDoc)
                {
                    // An empty name places a blank: it only marks the document as having content.
                    bEmptyDoc = false;
                }
                cb.SaveState();
                cb.RestoreState();
            }


            return retval;
        }
        /// <summary>
        /// Imports and places the page the same way as Place, but with overprint turned on for the
        /// drawn page and no background erase. It does not touch this.bEreaseBk, and in separated
        /// mode it returns -1 without queueing anything.
        /// </summary>
        public int PlaceWithOverPrint(string strPdfName, string strPassword, int nPageNum, float fClipRectx, float fClipRecty, float fClipRectW, float fClipRectH,
            Matrix matrix)
        {
            int retval = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            if (strPdfName.Length > 0)
            {
                retval = DefineInternalPdf(strPdfName, strPassword);
                if (retval != 0)
                {
                    return retval;
                }

                if (bEmptyDoc)
                {
                    bEmptyDoc = false;
                }
                iTextSharp.text.pdf.PdfReader pdfreader = internalPdfMap[strPdfName];
                if (pdfreader == null)
                {
                    Trace.WriteLine("The PDF File: {0} must specifed in DefineInternalPdfList before the Place action!\n", strPdfName);
                    return -1;
                }

                if (bSeparatedPage)
                {
                    return -1;
                }

                cb.SaveState();

                cb.Rectangle(fClipRectx, fClipRecty, fClipRectW, fClipRectH);
                cb.Clip();
                cb.NewPath();

                PdfImportedPage page = null;
                Rectangle realRect = null;
                Rectangle imageRect = null;
                try
                {
                    page = writer.GetImportedPage(pdfreader, nPageNum);
                    if (nImposePageNum != 0)
                    {
                        page.ImposePageNum = nImposePageNum;
                    }
                    imageRect = page.BoundingBox;
                    int boxType = 0;
                    switch (boxType)
                    {
                        case 1:
                            realRect = pdfreader.GetBoxSize(nPageNum, "crop");
                            break;
                        case 2:
                            realRect = pdfreader.GetBoxSize(nPageNum, "bleed");
                            break;
                        case 3:
                            realRect = pdfreader.GetBoxSize(nPageNum, "art");
                            break;
                        case 4:
                            realRect = pdfreader.GetBoxSize(nPageNum, "trim");
                            break;
                        default:
                            realRect = page.BoundingBox;
                            break;

                    }
                }
                catch (Exception de)
                {
                    throw new ExcpetionPDFFullPermission(de.Message);
                }


                int pageRotation = pdfreader.GetPageRotation(nPageNum);
                pageRotation = 360 - pageRotation;//pdfreader.GetPageRotation(nPageNum) issue comes from here: wrong page rotation 
                if (pageRotation == 360)
                {
                    pageRotation = 0;
                }
                float rotationCos, rotationSin;
                if (pageRotation == 90)
                {
                    rotationCos = 0;
                    rotationSin = 1;
                }
                else if (pageRotation == 180)
                {
                    rotationCos = -1;
                    rotationSin = 0;
                }
                else if (pageRotation == 270)
                {
                    rotationCos = 0;
                    rotationSin = -1;
                }
                else
                {
                    rotationCos = 1;
                    rotationSin = 0;
                }

                float pageWidth = page.Width;
                float pageHeight = page.Height;
                if (pageRotation == 90 || pageRotation == 270)
                {
                    pageWidth = page.Height;
                    pageHeight = page.Width;
                }
                float pageCenterX = pageWidth / 2f;
                float pageCenterY = pageHeight / 2f;

                Rectangle pageRect = page.BoundingBox;
                float mediaOffsetLeft = 0;
                float mediaOffsetBottom = 0;

                mediaOffsetLeft = realRect.Left - imageRect.Left;
                mediaOffsetBottom = realRect.Bottom - imageRect.Bottom;

                Matrix refOffsetMatrix = new Matrix(1, 0, 0, 1, 0, 0);

                refOffsetMatrix.Multiply(matrix);

                refOffsetMatrix.Multiply(new Matrix(rotationCos, rotationSin, -rotationSin, rotationCos, pageCenterX, pageCenterY));
                refOffsetMatrix.Multiply(new Matrix(1, 0, 0, 1, -(realRect.Width / 2) - mediaOffsetLeft, -(realRect.Height / 2) - mediaOffsetBottom));

                // Overprint is enabled for stroke and fill with mode 1, so zero-valued CMYK
                // components of the placed page leave the inks underneath unchanged; the
                // RestoreState that ends the placement drops the state again.
                PdfGState gs = new PdfGState();
                gs.OverPrintStroking = true;
                gs.OverPrintNonStroking = true;
                gs.OverPrintMode = 1;
                cb.SetGState(gs);


                float[] m = refOffsetMatrix.Elements;
                cb.AddTemplate(page, m[0], m[1], m[2], m[3], m[4], m[5]);

                cb.RestoreState();
            }
            else
            {
                //空白页
                if (bEmptyDoc)
                {
                    bEmptyDoc = false;
                }
                cb.SaveState();
                cb.RestoreState();
            }


            return retval;
        }
        /// <summary>
        /// Fills an fW x fH rectangle with CMYK 0,0,0,0, rotated fRotate degrees about its own
        /// centre. The matrix operations prepend, so points are shifted by -fW/2 and -fH/2,
        /// rotated, and then moved to the centre; for example fX 10, fY 20, fW 100, fH 50 turn
        /// about (60, 45).
        /// </summary>
        public int PlaceBlankRect(float fX,float fY,float fW,float fH,float fRotate)
        {
            int retval = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            cb.SaveState();
           
            Matrix matrix = new Matrix(1, 0, 0, 1, fX + fW / 2f, fY + fH / 2f);
            matrix.Rotate(fRotate);
            matrix.Translate(-fW / 2, -fH / 2);
           
            float[] elements = matrix.Elements;
            cb.ConcatCtm(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);

            cb.Rectangle(0, 0, fW, fH);
            
            cb.SetCmykColorFill(0, 0, 0, 0);
            cb.Fill();
            cb.RestoreState();
            if (bEmptyDoc)
            {
                bEmptyDoc = false;
            }

            return retval;
        }

        /// <summary>
        /// Only page 1 of a pre-separated file can be queued; the placement is stored as a
        /// SeparationFilePage with its clip and matrix, and PlaceSeparatedPages draws it later.
        /// </summary>
        private int CacheSeparatedPage(PdfReader reader,string strPdfName, int nPageNum, float fClipRectx, float fClipRecty, float fClipRectW, float fClipRectH,
            Matrix matrix)
        {
            int retval = 0;
            if (nPageNum != 1)
            {
                Trace.WriteLine("The PreSeparated PDF File can not support more than one logic page!\n");
                return -1;
            }
            SeparationFilePage pSPfile = new SeparationFilePage(reader,strPdfName, nPageNum, fClipRectx, fClipRecty, fClipRectW, fClipRectH, matrix);


            separationPageFileList.Add(pSPfile);
            
            return retval;
        }
        /// <summary>
        /// Groups the queued placements by colour name, because each SeparationFilePage lists names
        /// and maps each one to a page number in its file. It then opens one sheet-sized page per
        /// colour and draws every placement for that colour with the same clip, erase and transform
        /// steps as Place. For example, two queued files that both list Cyan and Black give two
        /// pages, each with two placements. With nothing queued it returns -1.
        /// </summary>
        private int PlaceSeparatedPages()
        {
            int retval = 0;
            if(separationPageFileList.Count == 0)
            {
                Trace.WriteLine("The PreSeparated PDF File not specified yet!\n");
                return -1;
            }

            Dictionary<string, ArrayList> separationMap = new Dictionary<string, ArrayList>();
            foreach (object spPageObj in separationPageFileList)
            {
                SeparationFilePage page = (SeparationFilePage)spPageObj;
                foreach(string colorName in page.nameList)
                {
                    // Both branches build the same pair; the first placement for a colour also
                    // creates that colour's list.
                    if (separationMap.ContainsKey(colorName))
                    {
                        ArrayList sepPageList = separationMap[colorName];
                        SeparationPair pair = new SeparationPair();
                        pair.nPageNum = page.name2pageMap[colorName];
                        pair.fClipRectx = page.fClipRectx;
                        pair.fClipRecty = page.fClipRecty;
                        pair.fClipRectW = page.fClipRectW;
                        pair.fClipRectH = page.fClipRectH;
                        pair.mat = page.mat;
                        pair.reader = page.reader;
                        sepPageList.Add(pair);
                    }
                    else
                    {
                        ArrayList sepPageList = new ArrayList();
                        SeparationPair pair = new SeparationPair();
                        pair.nPageNum = page.name2pageMap[colorName];
                        pair.fClipRectx = page.fClipRectx;
                        pair.fClipRecty = page.fClipRecty;
                        pair.fClipRectW = page.fClipRectW;
                        pair.fClipRectH = page.fClipRectH;
                        pair.mat = page.mat;
                        pair.reader = page.reader;
                        sepPageList.Add(pair);
                        separationMap.Add(colorName, sepPageList);

                    }
                }
            }

            
            PdfPageLabels pageLabels = new PdfPageLabels();
            PdfDocument docWrapper = writer.PdfDocument;
            // The per-colour pages are bracketed by BeginPreSeparatedPage and EndPreSeparatedPage
            // on the writer's PdfDocument, and SetSeparationInfo tags each page with its colour
            // name.
            docWrapper.BeginPreSeparatedPage();
            
            foreach (KeyValuePair<string,ArrayList> kv in separationMap)
            {
                pdfdoc.SetPageSize(sheetRect);
                pdfdoc.NewPage();

                string colorName = kv.Key;
                ArrayList sepPageList = kv.Value;

                docWrapper.SetSeparationInfo(new PdfString(kv.Key));
                
                foreach (SeparationPair sepPage in sepPageList)
                {
                    cb.SaveState();

                    cb.Rectangle(sepPage.fClipRectx, sepPage.fClipRecty, sepPage.fClipRectW, sepPage.fClipRectH);

                    cb.Clip();
                    cb.NewPath();

                    // Uses the bEreaseBk value left by the last Place or PlacePageWithNum call,
                    // and erases with gray 1, which is white.
                    if (bEreaseBk)
                    {
                        cb.SaveState();

                        cb.Rectangle(sepPage.fClipRectx, sepPage.fClipRecty, sepPage.fClipRectW, sepPage.fClipRectH);
                        cb.SetGrayFill(1);
                        cb.Fill();

                        cb.RestoreState();

                    }
                    
                    PdfImportedPage page=null;
                    Rectangle realRect = null;
                    Rectangle imageRect = null;
                    try
                    {
                        page = writer.GetImportedPage(sepPage.reader, sepPage.nPageNum);
                        if (nImposePageNum != 0)
                        {
                            page.ImposePageNum = nImposePageNum;
                        }
                        imageRect =page.BoundingBox;

                        int boxType = 0;
                        switch (boxType)
                        {
                            case 1:
                                realRect = sepPage.reader.GetBoxSize(sepPage.nPageNum, "crop");
                                break;
                            case 2:
                                realRect = sepPage.reader.GetBoxSize(sepPage.nPageNum, "bleed");
                                break;
                            case 3:
                                realRect = sepPage.reader.GetBoxSize(sepPage.nPageNum, "art");
                                break;
                            case 4:
                                realRect = sepPage.reader.GetBoxSize(sepPage.nPageNum, "trim");
                                break;
                            default:
                                realRect = page.BoundingBox;
                                break;

                        }
                    }
                    catch (Exception de)
                    {
                        throw new ExcpetionPDFFullPermission(de.Message);
                    }
                    
                    int pageRotation = sepPage.reader.GetPageRotation(sepPage.nPageNum);
                    pageRotation = 360 - pageRotation;//pdfreader.GetPageRotation(nPageNum) issue comes from here: wrong page rotation 
                    if (pageRotation == 360)
                    {
                        pageRotation = 0;
                    }


                    float rotationCos, rotationSin;
                    if (pageRotation == 90)
                    {
                        rotationCos = 0;
                        rotationSin = 1;
                    }
                    else if (pageRotation == 180)
                    {
                        rotationCos = -1;
                        rotationSin = 0;
                    }
                    else if (pageRotation == 270)
                    {
                        rotationCos = 0;
                        rotationSin = -1;
                    }
                    else
                    {
                        rotationCos = 1;
                        rotationSin = 0;
                    }
                    
                    float pageWidth = page.Width;
                    float pageHeight = page.Height;
                    if (pageRotation == 90 || pageRotation == 270)
                    {
                        pageWidth = page.Height;
                        pageHeight = page.Width;
                    }
                    float pageCenterX = pageWidth / 2f;
                    float pageCenterY = pageHeight / 2f;
                    
                    Rectangle pageRect = page.BoundingBox;
                    float mediaOffsetLeft = 0;
                    float mediaOffsetBottom = 0;
                    mediaOffsetLeft = realRect.Left - imageRect.Left;
                    mediaOffsetBottom = realRect.Bottom - imageRect.Bottom;
                    
                    Matrix refOffsetMatrix = new Matrix(1, 0, 0, 1, 0, 0);
                    refOffsetMatrix.Multiply(sepPage.mat);
                    refOffsetMatrix.Multiply(new Matrix(rotationCos, rotationSin, -rotationSin, rotationCos, pageCenterX, pageCenterY));
                    refOffsetMatrix.Multiply(new Matrix(1, 0, 0, 1, -(realRect.Width / 2) - mediaOffsetLeft, -(realRect.Height / 2) - mediaOffsetBottom));


                    float[] m = refOffsetMatrix.Elements;
                    cb.AddTemplate(page, m[0], m[1], m[2], m[3], m[4], m[5]);
                    
                    cb.RestoreState();
                    
                }
                string pageLabel = colorName;
                // PdfPageLabels.EMPTY gives a label with no numeral, so the page is labelled with
                // the colour name alone; writer.PageNumber is the page being filled.
                pageLabels.AddPageLabel(writer.PageNumber, PdfPageLabels.EMPTY, pageLabel);
            }

            docWrapper.EndPreSeparatedPage();
            writer.PageLabels = pageLabels;

            return retval;
        }
        /// <summary>
        /// Places the page like Place, without imposition, and then draws a page number through
        /// AddInternalPageNumber. The number's origin is the translation part of matrix (elements 4
        /// and 5), and rotation is always 0 here. In separated mode the method returns after
        /// queueing, so no number is drawn; with an empty name the number is still drawn. An
        /// nNumber2Print of -1 draws no number.
        /// </summary>
        public int PlacePageWithNum(string strPdfName,string strPassword,int nPageNum, float fClipRectx, float fClipRecty, float fClipRectW, float fClipRectH,
            Matrix matrix,bool bEreaseBk,int nNumber2Print,CNumberInfo numberInfo)
        {
            int retval = 0;
            this.bEreaseBk = bEreaseBk;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }
            int rotation = 0;
            float fLeft = 0f;
            float fBottom = 0f;
            if (strPdfName.Length > 0)
            {
                retval = DefineInternalPdf(strPdfName, strPassword);
                if (retval != 0)
                {
                    return retval;
                }
                if (bEmptyDoc)
                {
                    bEmptyDoc = false;
                }
                iTextSharp.text.pdf.PdfReader pdfreader = internalPdfMap[strPdfName];
                if (pdfreader == null)
                {
                    Trace.WriteLine("The PDF File: {0} must specifed in DefineInternalPdfList before the Place action!\n", strPdfName);
                    return -1;
                }

                if (bSeparatedPage)
                {
                    return CacheSeparatedPage(pdfreader, strPdfName,nPageNum, fClipRectx, fClipRecty, fClipRectW, fClipRectH, matrix);
                }

                cb.SaveState();

                cb.Rectangle(fClipRectx, fClipRecty, fClipRectW, fClipRectH);
                
                cb.Clip();
                cb.NewPath();
                if (bEreaseBk)
                {
                    cb.SaveState();
                    cb.Rectangle(fClipRectx, fClipRecty, fClipRectW, fClipRectH);
                    cb.SetCmykColorFill(0, 0, 0, 0);
                    cb.Fill();
                    cb.RestoreState();
                }

                PdfImportedPage page = null;
                Rectangle realRect = null;
                Rectangle imageRect = null;
                try
                {
                    page = writer.GetImportedPage(pdfreader, nPageNum);

                    imageRect = page.BoundingBox;
                    
                    int boxType = 0;
                    switch (boxType)
                    {
                        case 1:
                            realRect = pdfreader.GetBoxSize(nPageNum, "crop");
                            break;
                        case 2:
                            realRect = pdfreader.GetBoxSize(nPageNum, "bleed");
                            break;
                        case 3:
                            realRect = pdfreader.GetBoxSize(nPageNum, "art");
                            break;
                        case 4:
                            realRect = pdfreader.GetBoxSize(nPageNum, "trim");
                            break;
                        default:
                            realRect = page.BoundingBox;
                            break;

                    }
                }
                catch (Exception de)
                {
                    throw new ExcpetionPDFFullPermission(de.Message);
                }


                int pageRotation = pdfreader.GetPageRotation(nPageNum);
                pageRotation = 360 - pageRotation;//pdfreader.GetPageRotation(nPageNum) issue comes from here: wrong page rotation 
                if (pageRotation == 360)
                {
                    pageRotation = 0;
                }
                float rotationCos, rotationSin;
                if (pageRotation == 90)
                {
                    rotationCos = 0;
                    rotationSin = 1;
                }
                else if (pageRotation == 180)
                {
                    rotationCos = -1;
                    rotationSin = 0;
                }
                else if (pageRotation == 270)
                {
                    rotationCos = 0;
                    rotationSin = -1;
                }
                else
                {
                    rotationCos = 1;
                    rotationSin = 0;
                }

                float pageWidth = page.Width;
                float pageHeight = page.Height;
                if (pageRotation == 90 || pageRotation == 270)
                {
                    pageWidth = page.Height;
                    pageHeight = page.Width;
                }
                float pageCenterX = pageWidth / 2f;
                float pageCenterY = pageHeight / 2f;

                Rectangle pageRect = page.BoundingBox;
                float mediaOffsetLeft = 0;
                float mediaOffsetBottom = 0;

                mediaOffsetLeft = realRect.Left - imageRect.Left;
                mediaOffsetBottom = realRect.Bottom - imageRect.Bottom;

                Matrix refOffsetMatrix = new Matrix(1, 0, 0, 1, 0, 0);

                refOffsetMatrix.Multiply(matrix);

                refOffsetMatrix.Multiply(new Matrix(rotationCos, rotationSin, -rotationSin, rotationCos, pageCenterX, pageCenterY));
                refOffsetMatrix.Multiply(new Matrix(1, 0, 0, 1, -(realRect.Width / 2) - mediaOffsetLeft, -(realRect.Height / 2) - mediaOffsetBottom));

                float[] m = refOffsetMatrix.Elements;
                cb.AddTemplate(page, m[0], m[1], m[2], m[3], m[4], m[5]);

                cb.RestoreState();
            }
            else
            {
                //空白页
                if (bEmptyDoc)
                {
                    bEmptyDoc = false;
                }
            }
            rotation = 0;
            
            float[] elements = matrix.Elements;
            fLeft = elements[4];
            fBottom = elements[5];


            AddInternalPageNumber(rotation, fLeft, fBottom, nNumber2Print, numberInfo);

            return retval;
        }
        /// <summary>
        /// Draws the prefix, the number and the postfix as three runs from left to right in CMYK
        /// black. The prefix and postfix use the fixed font and size, and the number uses its own.
        /// The start point is the front offset, or the back offset for even numbers when
        /// IsBackOffset is set, plus fLeft and fBottom; each run advances fPosX by its width plus
        /// CharSpace per character.
        /// </summary>
        private void AddInternalPageNumber(int rotation,float fLeft,float fBottom,
            int nNumber2Print, CNumberInfo numberInfo)
        {
            cb.SaveState();
            if (nNumber2Print != -1)
            {
                BaseFont pagebf = BaseFont.CreateFont(numberInfo.FixFontFile , BaseFont.IDENTITY_H, true);
                string strPageFixString = numberInfo.Prefix + numberInfo.Postfix;
                // Ascent plus descent, with the descent negative below the baseline, is twice the
                // height of the glyphs' vertical middle; comparing these sums lets the smaller
                // text be raised so that both middles line up.
                float pagebfAscent = pagebf.GetAscentPoint(strPageFixString, numberInfo.FixFontSize);
                float pagebfDescent = pagebf.GetDescentPoint(strPageFixString, numberInfo.FixFontSize);
                //for pageno
                BaseFont pageNobf = BaseFont.CreateFont(numberInfo.FontFile , BaseFont.IDENTITY_H, true);

                string strPageNo = nNumber2Print.ToString();            
                float pageNobfAscent = pageNobf.GetAscentPoint(strPageNo, numberInfo.FontSize);
                float pageNobfDescent =  pageNobf.GetDescentPoint(strPageNo, numberInfo.FontSize);

                float fPosX = 0;
                float fPosY = 0;
                string strPageSeq = "";
                bool bNeedPadding = false;
                float fPadding = 0f;
                // Pass 0 draws the prefix, pass 1 the number and pass 2 the postfix.
                for (int i = 0; i < 3; i++)
                {
                    cb.SaveState();

                    float widthOfStr = 0f;
                    if (i == 0 || i == 2)
                    {
                        cb.SetFontAndSize(pagebf, numberInfo.FixFontSize);
                        // Bold is simulated by fill-and-stroke with a line width of size/30, for
                        // example 0.4 at size 12.
                        if (numberInfo.IsBold)
                        {
                            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE);
                            cb.SetLineWidth(numberInfo.FixFontSize / 30f);
                        }
                        else
                        {
                            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);
                            cb.SetLineWidth(1f);
                        }
                        
                        if (i == 0)
                        {
                            strPageSeq = numberInfo.Prefix;
                        }
                        else
                        {
                            strPageSeq = numberInfo.Postfix;

                        }

                        widthOfStr = pagebf.GetWidthPoint(strPageSeq, numberInfo.FixFontSize);

                       
                    }
                    else if (i == 1)
                    {
                        cb.SetFontAndSize(pageNobf, numberInfo.FontSize);

                        if (numberInfo.IsBold)
                        {
                            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE);
                            cb.SetLineWidth(numberInfo.FontSize / 30f);
                        }
                        else
                        {
                            cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_FILL);
                            cb.SetLineWidth(1f);
                        }

                        strPageSeq = strPageNo;
                        
                        // Padding reserves the width of PaddingNum eights and centres the number
                        // in it. For example, with PaddingNum 3, number 7 and digits 5.56 wide,
                        // the reserve is 16.68 and the number 5.56, so 5.56 is added before and
                        // after the number. Padding applies only when PaddingNum is at least the
                        // digit count.
                        int padNum = strPageSeq.Length;
                        if (numberInfo.PaddingNum >= padNum)
                        {
                            StringBuilder sb = new StringBuilder();

                            for (int i1 = 0; i1 < numberInfo.PaddingNum; i1++)
                            {
                                sb.Append("8");
                            }

                            string strPaddingStr = sb.ToString();
                            float widthOfPaddingString = pageNobf.GetWidthPoint(strPaddingStr, numberInfo.FontSize);
                            widthOfStr = pageNobf.GetWidthPoint(strPageSeq, numberInfo.FontSize);

                            int nLenPaddingStr = strPaddingStr.Length;
                            if (numberInfo.CharSpace > 0.01)
                            {
                                widthOfPaddingString += nLenPaddingStr * numberInfo.CharSpace;
                            }

                            int nLenPageNum = strPageSeq.Length;
                            if (numberInfo.CharSpace > 0.01)
                            {
                                widthOfStr += nLenPageNum * numberInfo.CharSpace;
                            }

                            if (widthOfPaddingString > widthOfStr)
                            {
                                bNeedPadding = true;
                                fPadding = (widthOfPaddingString - widthOfStr) / 2f;
                                fPosX += fPadding;
                            }
                        }
                       
                        // The width is measured again here, so the CharSpace added inside the
                        // padding block does not carry over; it is added once below.
                        widthOfStr = pageNobf.GetWidthPoint(strPageSeq, numberInfo.FontSize);

                        
                    }
                    int nLenPageStr = strPageSeq.Length;
                    if (numberInfo.CharSpace > 0.01)
                    {
                        widthOfStr += nLenPageStr * numberInfo.CharSpace;
                    }
                    
                    // The start position is set during the prefix pass only; later passes continue
                    // from where the previous run ended.
                    if (i == 0)
                    {
                        if (numberInfo.IsBackOffset && nNumber2Print % 2 == 0)
                        {
                            fPosX = numberInfo.XOffBack;
                            fPosY = numberInfo.YOffBack;
                        }
                        else
                        {
                            fPosX = numberInfo.XOffFront;
                            fPosY = numberInfo.YOffFront;
                        }

                        // With rotation 0, which PlacePageWithNum always passes, both offsets from
                        // the placement are added; 90 and 270 add only one of them.
                        if (rotation == 0)
                        {
                            fPosX += fLeft;
                            fPosY += fBottom;
                        }
                        else if (rotation == 90)
                        {
                            fPosX += fLeft;
                        }
                        else if (rotation == 270)
                        {
                            fPosY += fBottom;
                        }
                    }
                    
                    cb.SetCmykColorFillF(0f, 0f, 0f, 1f);
                    cb.BeginText();
                    
                    // The prefix and postfix are raised when their font is smaller than the
                    // number's, and the number when it is the smaller one, in each case by half
                    // the difference of the ascent+descent sums.
                    float fOffY = fPosY;
                    if (i == 0 || i == 2)
                    {
                        if (numberInfo.FixFontSize < numberInfo.FontSize)
                        {
                            fOffY += (pageNobfAscent + pageNobfDescent - (pagebfAscent + pagebfDescent)) / 2f;
                        }
                    }
                    else
                    {
                        if (numberInfo.FixFontSize > numberInfo.FontSize)
                        {
                            fOffY += (pagebfAscent + pagebfDescent - (pageNobfAscent + pageNobfDescent)) / 2f;
                        }
                    }
                    cb.MoveText(fPosX, fOffY);

                    // SetTextMatrix replaces the matrix set by MoveText, keeping the same origin
                    // and adding the ITALIC_ANGLE shear.
                    if (numberInfo.IsItalic)
                    {
                        cb.SetTextMatrix(1, 0, ITALIC_ANGLE, 1, fPosX, fOffY);
                    }
                    if (numberInfo.CharSpace > 0.01)
                    {
                        cb.SetCharacterSpacing(numberInfo.CharSpace);
                    }
                    cb.ShowText(strPageSeq);
                    cb.EndText();
                    // Advances to the next run; after the number, the trailing half of the padding
                    // is added too.
                    fPosX += widthOfStr;
                    if (i == 1)
                    {
                        if (bNeedPadding)
                        {
                            fPosX += fPadding;
                        }
                    }
                    cb.RestoreState();
                  
                }
                 
            }
            cb.RestoreState();
        }
        /// <summary>
        /// In separated mode, draws all queued placements as one page per colour and then drops the
        /// queue; the list is null afterwards, so CreateSheet must run before the next separated
        /// placement. In normal mode nothing happens, because the page was already drawn directly.
        /// </summary>
        public int Finishsheet()
        {
            int retval = 0;
            if (!bCreated)
            {
                Trace.WriteLine("The PDF File not created yet!\n");
                return -1;
            }

            if (bSeparatedPage)
            {
                retval =PlaceSeparatedPages();

                separationPageFileList.Clear();
                separationPageFileList = null;
            }


            return retval;
        }
        /// <summary>
        /// Key and value must both be non-empty, and a repeated key replaces the earlier value.
        /// Entries are written only at Close.
        /// </summary>
        public int AddXmlMetaData(string strkey,string strValue)
        {
            int retval = 0;
            if (strkey.Length > 0 && strValue.Length > 0)
            {
                xmlMetaDataMap[strkey] = strValue; 
            }
            return retval;
        }

        /// <summary>
        /// Reads the whole file as the value, with a newline before and after it; a missing file or
        /// empty key is ignored and the method still returns 0.
        /// </summary>
        public int AddXmlMetaDataFromFile(string strkey, string strFileName)
        {
            int retval = 0;
            if (strkey.Length > 0 && File.Exists(strFileName))
            {
                string strValue = File.ReadAllText(strFileName);
                StringBuilder sb = new StringBuilder();
                sb.Append('\n').Append(strValue).Append('\n');
                xmlMetaDataMap[strkey] = sb.ToString();
            }
            return retval;
        }
        
        /// <summary>
        /// Finishes the document and releases the sources. A document with nothing placed gets a
        /// placeholder paragraph so that it has a page. Each metadata entry becomes an RDF
        /// description whose about value is the key and whose content is the value, and the
        /// resulting XMP goes to the writer before closing. Overlays and patterns are cleared. With
        /// bKeepCache, readers for sources under CacheFile_PageNum pages are closed and removed and
        /// larger ones stay cached; otherwise every reader is closed.
        /// </summary>
        public int Close(bool bKeepCache)
        {
            int retval = 0;
            if (pdfdoc != null)
            {
                try
                {
                    if (bEmptyDoc)
                    {
                        pdfdoc.Add(new Paragraph("No pages in the document!"));
                    }
                    MemoryStream baos = new MemoryStream();
                    try
                    {
                        XmpWriter xmp = new XmpWriter(baos);

                        foreach (KeyValuePair<string, string> kv in xmlMetaDataMap)
                        {
                            string strkey = kv.Key;
                            string strValue = kv.Value;

                            string key = "";

                            xmp.About = strkey;
                            xmp.AddRdfDescription(key, strValue);
                           
                        }
                        // An IOException while the XMP is built is ignored, and whatever bytes
                        // were written are still used if there are any.
                        xmp.Close();
                    }
                    catch (IOException)
                    {
                    }
                    byte[] buff = baos.ToArray();
                    if (buff != null && buff.Length > 0)
                    {
                        writer.XmpMetadata = buff;
                    }
                    xmlMetaDataMap.Clear();
                    overLayMap.Clear();
                    patternMap.Clear();

                    pdfdoc.Close();
                }
                catch (Exception de)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine(de.Message);
                    Trace.Unindent();
                    retval = -1;
                }
                // pdfdoc is cleared even when closing failed, so a second Close skips the document
                // and only handles the cache.
                pdfdoc = null;
            }

            if (bKeepCache)
            {
                ArrayList li = new ArrayList();
                // Keys are collected first and removed afterwards because a Dictionary cannot be
                // changed while it is being enumerated.
                if (internalPdfMap.Count > 0)
                {
                    foreach (KeyValuePair<string, iTextSharp.text.pdf.PdfReader> kv in internalPdfMap)
                    {
                        iTextSharp.text.pdf.PdfReader pdf =  kv.Value;
                        if (pdf != null)
                        {
                            int pagenum = pdf.NumberOfPages;
                            if (pagenum < CacheFile_PageNum)
                            {
                                li.Add(kv.Key);
                            }
                        }

                    }

                    if (li.Count > 0)
                    {
                        foreach (object o in li)
                        {
                            string key = (string)o;
                            var objclass = internalPdfMap[key];
                            if (objclass != null)
                            {
                                objclass.Close();
                            }
                            internalPdfMap.Remove(key);
                        }
                    }
                }
            }
            else
            {
                Clean();
            }
            GC.Collect();
            return retval;
        }

        /// <summary>
        /// Closes every cached reader and empties the cache; Close(false) and the finalizer both
        /// use it.
        /// </summary>
        private void Clean()
        {
            if (internalPdfMap.Count > 0)
            {
                ICollection<iTextSharp.text.pdf.PdfReader> reader_col = internalPdfMap.Values;
                foreach (iTextSharp.text.pdf.PdfReader r in reader_col)
                {

                    if (r != null)
                    {
                        r.Close();
                    }
                }

                internalPdfMap.Clear();
            }
        }

        /// <summary>
        /// Creates an fWidth x fHeight template under strMapName; a name that is already defined
        /// makes Dictionary.Add throw. The template is drawn only when OutputOverLay places it.
        /// </summary>
        public int  DefineOverLay(string strMapName,float fWidth,float fHeight)
        {
            int retval = 0;
            PdfTemplate pTemp = cb.CreateTemplate(fWidth, fHeight);
            overLayMap.Add(strMapName, pTemp);
            return retval;
        }
        /// <summary>
        /// While an overlay is selected, the calls that check bInOverLay (fill colour,
        /// Graphics_SetColor, blend mode, image masks and uncoloured pattern colour) write into the
        /// template instead of the page. An unknown name returns -1 and leaves the current
        /// selection as it was.
        /// </summary>
        public int  SelectOverLay(string strMapName)
        {
            int retval = 0;
            PdfTemplate pTemp = null;
            bool bOK= overLayMap.TryGetValue(strMapName, out pTemp);
            if (bOK)
            {
                overLayCb = pTemp;
                bInOverLay = true;
            }
            else
            {
                retval = -1;
            }
            return retval;
        }
        public int  UnSelectOverLay()
        {
            int retval = 0;
            bInOverLay = false;
            overLayCb = null;
            return retval;
        }
        /// <summary>
        /// Draws a template scaled to fWidth x fHeight, centred on (fCenterX, fCenterY) and rotated
        /// fAngle degrees about that point. Because Multiply prepends, points are first scaled by
        /// fx and fy, then shifted so the box centre sits at the origin, then rotated and moved to
        /// the centre. For example, a 200 x 100 template output as 100 x 50 at centre (300, 400)
        /// without rotation gives scale 0.5 and offset (250, 375). An unknown name returns -1.
        /// </summary>
        public int  OutputOverLay(string strMapName,float fWidth,float fHeight,float fAngle,float fCenterX,float fCenterY)
        {
            int retval = 0;
            PdfTemplate pTemp = null;
            bool bOK = overLayMap.TryGetValue(strMapName, out pTemp);
            if (bOK)
            {
                float width = pTemp.Width;
                float height = pTemp.Height;
                float fx = fWidth / width;
                float fy = fHeight / height;
                cb.SaveState();
                Matrix matrix = null;
                if (Math.Abs(fAngle - 360) > 0.0001 && Math.Abs(fAngle) > 0.0001)
                {
                    //以弧度为单位的弧度f
                    float theta = (float)(fAngle / 180f * Math.PI);
                    matrix = new Matrix((float)Math.Cos(theta), (float)Math.Sin(theta),-(float)Math.Sin(theta),(float)Math.Cos(theta),fCenterX,fCenterY);
                }
                else
                {
                    matrix = new Matrix(1, 0 , 0, 1 , fCenterX , fCenterY );
                }
                
                matrix.Multiply(new Matrix(1, 0, 0, 1, -fWidth / 2, -fHeight / 2));
                
                matrix.Multiply(new Matrix(fx, 0, 0, fy, 0, 0));

                float[] elements = matrix.Elements;
                cb.AddTemplate(pTemp, elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
                cb.RestoreState();
            }
            else
            {
                retval = -1;
            }
            return retval;
        }
        /// <summary>
        /// Creates an uncoloured tiling pattern whose fWidth x fHeight cell holds the given raw PDF
        /// content operators; the colour is supplied later when the pattern is used. An existing
        /// name returns 0 and keeps the old pattern.
        /// </summary>
        public int  CreateLiteralUncoloredPattern( string strLiteralPdf,string strMapName,float fWidth,float fHeight)
        {
            int retval = 0;
            PdfPatternPainter pPatternTemp = null;
            bool bOK = patternMap.TryGetValue(strMapName, out pPatternTemp);
            if (bOK)
            {
                return retval;
            }
            BaseColor color = null;
            color = new CmykColor(0, 0, 0, 1);
            pPatternTemp = cb.CreatePattern(fWidth, fHeight, fWidth, fHeight, color);
            if (pPatternTemp != null)
            {
                pPatternTemp.SetLiteral(strLiteralPdf);
                patternMap.Add(strMapName, pPatternTemp);
            }
            else
            {
                retval = -1;
            }
            return retval;

        }
        /// <summary>
        /// Builds an uncoloured pattern from a 1-bit mask. Its cell is the image size in points at
        /// resolution fRes, w / fRes * 72, so 300 pixels at 300 give 72 points. The mask is always
        /// inverted, centred in the cell and rotated as in Graphics_ImageMask2, inside a template
        /// that fills one cell. An existing name returns 0 without rebuilding.
        /// </summary>
        public int CreateImageUncoloredPattern(byte[] data, int len, int w, int h, float fAngle, float fRes,bool bInline, string strMapName)
        {
            int retval = 0;
            PdfPatternPainter pPatternTemp = null;
            bool bOK = patternMap.TryGetValue(strMapName, out pPatternTemp);
            if (bOK)
            {
                return retval;
            }

            float fWidth = (float)(w / fRes * 72.0);
            float fHeight = (float)(h / fRes * 72.0);

            float fCenterX = (float)(fWidth / 2.0);
            float fCenterY = (float)(fHeight / 2.0);

            Image image = Image.GetInstance(w, h, 1, 1, data);
            image.MakeMask();
            image.Inverted = true;
            if (Math.Abs(fAngle - 360) > 0.0001 && Math.Abs(fAngle) > 0.0001)
            {
                float fPI = (float)Math.PI;
                float theta = fAngle / 180f * fPI;

                float newFWidth = (float)(fWidth * Math.Abs(Math.Cos(theta)) + fHeight * Math.Abs(Math.Sin(theta))) / 2f;
                float newFHeight = (float)(fWidth * Math.Abs(Math.Sin(theta)) + fHeight * Math.Abs(Math.Cos(theta))) / 2f;

                image.RotationDegrees = fAngle;
                image.ScaleAbsolute(fWidth, fHeight);
                image.SetAbsolutePosition(fCenterX - newFWidth, fCenterY - newFHeight);
            }
            else
            {
                image.ScaleAbsolute(fWidth, fHeight);
                image.SetAbsolutePosition(fCenterX - fWidth / 2f, fCenterY - fHeight / 2f);
            }

            PdfTemplate myTemp = cb.CreateTemplate(fWidth, fHeight);
            myTemp.ReusableForm = false;
            
            myTemp.AddImage(image,bInline);

            BaseColor color = null;
            color = new GrayColor(0.4f);
            pPatternTemp = cb.CreatePattern(fWidth, fHeight, fWidth, fHeight, color);
            
            if (pPatternTemp != null)
            {
                pPatternTemp.AddTemplate(myTemp, 1, 0, 0, 1, 0, 0);
                patternMap.Add(strMapName, pPatternTemp);
            }
            else
            {
                retval = -1;
            }

            return retval;
                
        }
        /// <summary>
        /// Sets the fill or stroke to a cached uncoloured pattern painted in the given colour (type
        /// 0 gray, 1 RGB, 2 CMYK), following the overlay selection. The pattern matrix from fCtm's
        /// six values is set on the cached painter itself, not per use. An unknown name returns -1,
        /// and an unknown type leaves the colour null.
        /// </summary>
        public int  SetPatternColor_Uncolored(string strPatternMapName, float [] color,int len, int type,bool bFill,float[] fCtm)
        {
            int retval = 0;
            BaseColor c = null;
            PdfContentByte pdfCb = null;
            if (bInOverLay)
            {
                pdfCb = overLayCb;
            }
            else
            {
                pdfCb = cb;
            }
            if (type == 0)
            {
                c = new GrayColor(color[0]);
            }
            else if (type == 1)
            {
                c = new BaseColor(color[0], color[1],color[2]);
            }
            else if (type == 2)
            {
                c = new CmykColor(color[0], color[1], color[2], color[3]);
            }

            PdfPatternPainter pPatternTemp = null;
            patternMap.TryGetValue(strPatternMapName, out pPatternTemp);

            if (pPatternTemp != null)
            {
                pPatternTemp.SetPatternMatrix(fCtm[0], fCtm[1], fCtm[2], fCtm[3], fCtm[4], fCtm[5]);
                if (bFill)
                {
                    pdfCb.SetPatternFill(pPatternTemp,c);
                }
                else
                {
                    pdfCb.SetPatternStroke(pPatternTemp, c);
                }
            }
            else
            {
                retval = -1;
            }
            return retval;
        }
        
    }
}
