/*
 * Lays out the pages of an existing PDF as a booklet, two source pages on each side of each
 * printed sheet, in saddle-stitch order. The constructor reads every setting from the FileName
 * element of an XML node, rejecting bad paths and falling back to defaults when sizes or margins
 * are out of range. Booklet opens the source and the destination, calls CaculateBookletLayout to
 * fill the sheets array, then draws each slot by clipping to its rectangle and stamping the
 * imported page through its matrix. CaculateBookletLayout assigns page numbers to slots and asks
 * GetTransformMatrix for each slot's clip and transform; GetTransformMatrix reads the size, margin
 * and binding fields. The sheets array is therefore only filled once Booklet has run.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Beldevo.Win32Wrapper;

namespace Beldevo.DocGenWrapper
{
    public class PDFBooklet
    {
        /// <summary>
        /// Source PDF path; the constructor throws unless it names an existing file.
        /// </summary>
        public String path;
        /// <summary>
        /// Password for opening the source; when it is empty, the file is opened without one.
        /// </summary>
        public String password;
        /// <summary>
        /// Output path; it is required, and Booklet creates or overwrites the file there.
        /// </summary>
        public String dstpath;
        /// <summary>
        /// When non-empty, the output is encrypted with this string as both the user and the owner
        /// password.
        /// </summary>
        public String passwordout;
        /// <summary>
        /// Output sheet size in PDF points; if either dimension is below 30, the constructor resets
        /// both to its defaults.
        /// </summary>
        public float width;
        public float height;
        /// <summary>
        /// Selects which sides Booklet emits: BothSide writes a front and a back page per sheet,
        /// FrontSide only fronts, and BackSide only backs.
        /// </summary>
        public int bookletsubset;
        /// <summary>
        /// Left and Right make GetTransformMatrix turn pages an extra 90 degrees and stack the two
        /// slots vertically; Right and Right_Tall swap the pages between the left and right slots;
        /// other values place the slots side by side.
        /// </summary>
        public int binding;
        /// <summary>
        /// Sheet margins in points, each at most 50; a larger value in any one of them resets all
        /// four to zero.
        /// </summary>
        public float margin_left;
        public float margin_top;
        public float margin_right;
        public float margin_bottom;

        /// <summary>
        /// One entry per physical sheet, built by CaculateBookletLayout. For the front and the back
        /// it holds each slot's 1-based source page number (0 for blank), plus its clip rectangle
        /// and transform.
        /// </summary>
        Sheet[] sheets;

        /// <summary>
        /// Reads settings from the attributes of root's FileName child. A missing node, a
        /// nonexistent source file or an empty dstpath throws, and malformed numbers let the parse
        /// exceptions propagate.
        /// </summary>
        public PDFBooklet(XmlNode root)
        {
            path = "";
            password = "";
            dstpath = "";
            passwordout = "";
            width = 595.45f;
            height = 841.69f;
            bookletsubset = BookletType.BothSide;
            binding = BookletBinding.Left;
            margin_left = 0;
            margin_top = 0;
            margin_right = 0;
            margin_bottom = 0;

            XmlNode node = root["FileName"];
            if (node == null)
            {
                throw (new Exception("PDFBooklet: FileName Node is empty\n"));
            }
            XmlElement element = (XmlElement)node;
            if (element.HasAttribute("path"))
            {
                path = element.GetAttribute("path");
            }
            if (!File.Exists(path))
            {
                throw (new Exception("PDFBooklet: src pdf file is not exist\n"));
            }

            if (element.HasAttribute("password"))
            {
                password = element.GetAttribute("password");
            }

            if (element.HasAttribute("dstpath"))
            {
                dstpath = element.GetAttribute("dstpath");
            }
            if (dstpath.Length == 0)
            {
                throw (new Exception("PDFBooklet: dst pdf file is not exist\n"));
            }

            if (element.HasAttribute("passwordout"))
            {
                passwordout = element.GetAttribute("passwordout");
            }

            if (element.HasAttribute("width"))
            {
                String widthtext = element.GetAttribute("width");
                // Parsed with the invariant culture, so a dot is the decimal separator whatever
                // the machine locale is.
                width = float.Parse(widthtext, CultureInfo.InvariantCulture);
            }
            if (element.HasAttribute("height"))
            {
                String heighttext = element.GetAttribute("height");
                height = float.Parse(heighttext, CultureInfo.InvariantCulture);
            }
            // Both dimensions reset together: width 20 with height 900 yields the default pair
            // rather than keeping 900.
            if ((width < 30) || (height < 30))
            {
                width = 595.45f;
                height = 841.69f;
            }

            if (element.HasAttribute("bookletsubset"))
            {
                String bookletsubsettext = element.GetAttribute("bookletsubset");
                bookletsubset = int.Parse(bookletsubsettext);
                bookletsubset = BookletType.GetBookletType(bookletsubset);
            }
            if (element.HasAttribute("binding"))
            {
                String bindingtext = element.GetAttribute("binding");
                binding = int.Parse(bindingtext);
                binding = BookletBinding.GetBookletBinding(binding);
            }

            if (element.HasAttribute("margin"))
            {
                String margin = element.GetAttribute("margin");
                // Expected as left;top;right;bottom; any other number of parts is ignored and the
                // margins stay zero.
                String[] margins = margin.Split(';');
                if (margins.Length == 4)
                {
                    margin_left = float.Parse(margins[0], CultureInfo.InvariantCulture);
                    margin_top = float.Parse(margins[1], CultureInfo.InvariantCulture);
                    margin_right = float.Parse(margins[2], CultureInfo.InvariantCulture);
                    margin_bottom = float.Parse(margins[3], CultureInfo.InvariantCulture);
                }
            }
            // Any one margin above 50 discards all four, so "10;10;60;10" ends with every margin
            // at 0.
            if ((margin_left > 50) || (margin_top > 50) || (margin_right > 50) || (margin_bottom > 50))
            {
                margin_left = 0;
                margin_top = 0;
                margin_right = 0;
                margin_bottom = 0;
            }
        }

        /// <summary>
        /// Writes the booklet PDF to dstpath and returns 0; failures surface as exceptions rather
        /// than as a return code.
        /// </summary>
        public int Booklet()
        {
            int retcode = 0;
            //Initialize PDFReader
            PdfReader reader = null;
            if (password.Length > 0)
            {
                // The password is handed to PdfReader as UTF-8 bytes.
                reader = new PdfReader(path, Encoding.UTF8.GetBytes(password));
            }
            else
            {
                reader = new PdfReader(path);
            }

            iTextSharp.text.Rectangle pagesize = new iTextSharp.text.Rectangle(width, height);
            Document outdoc = new Document(pagesize);
            // FileMode.Create replaces any existing file at dstpath.
            FileStream outStream = new FileStream(dstpath, FileMode.Create);
            PdfWriter outwriter = PdfWriter.GetInstance(outdoc, outStream);
            if (passwordout.Length > 0)
            {
                // Uses the same string as the user and the owner password, so opening the output
                // requires it.
                outwriter.SetEncryption(1, passwordout, passwordout, -1);
            }
            
            outdoc.AddCreator("EpxService");
            outdoc.AddAuthor("EpxService PDF Output");
                
            // The document must be open before DirectContent is used and before pages are added.
            outdoc.Open();
            PdfContentByte cb = outwriter.DirectContent;

            // Fills sheets from the source page count; the loop below reads sheets, so this call
            // must come first.
            CaculateBookletLayout(reader);

            bool bSurroundLine = false;
            PdfImportedPage img = null;
            int nPageIndex = 0;
            int nSheetCount = sheets.Length;
            Matrix matrix = null;
            iTextSharp.text.Rectangle cliprect;
            // Each sheet yields up to two output pages, front then back, so with BothSide the
            // output alternates the front and back of consecutive sheets.
            for (int sheet = 0; sheet < nSheetCount; sheet++)
            {
                if ((bookletsubset == BookletType.BothSide) || (bookletsubset == BookletType.FrontSide))
                {
                    //Booklet Front
                    outdoc.NewPage();
                    // Slot 1 is the left half of the side (the bottom half in the rotated Left and
                    // Right layouts), and slot 2 is the right half (or the top half).
                    for (int nFrontLeftRight = 1; nFrontLeftRight <= 2; nFrontLeftRight++)
                    {
                        if (nFrontLeftRight == 1)
                        {
                            nPageIndex = sheets[sheet].front.left;
                            cliprect = sheets[sheet].front.leftcliprect;
                            matrix = sheets[sheet].front.leftmatrix;
                        }
                        else
                        {
                            nPageIndex = sheets[sheet].front.right;
                            cliprect = sheets[sheet].front.rightcliprect;
                            matrix = sheets[sheet].front.rightmatrix;
                        }

                        // Page number 0 marks a blank slot past the end of the source; it is
                        // skipped and nothing is drawn there.
                        if (nPageIndex != 0)
                        {
                            try
                            {
                                // If importing fails, the stream and the reader are closed and the
                                // error is rethrown as ExcpetionPDFFullPermission, carrying the
                                // original message.
                                img = outwriter.GetImportedPage(reader, nPageIndex);
                            }
                            catch (Exception ex)
                            {
                                outStream.Close();
                                reader.Close();
                                throw (new ExcpetionPDFFullPermission(ex.Message));
                            }
                            // SaveState and RestoreState limit the clip to this slot; without
                            // them, each later slot would be clipped to its overlap with the
                            // earlier ones.
                            cb.SaveState();
                            cb.Rectangle(cliprect.Left, cliprect.Bottom, cliprect.Width, cliprect.Height);
                            cb.Clip();
                            // NewPath ends the rectangle path, so the clip takes effect without
                            // the rectangle being filled or stroked.
                            cb.NewPath();
                            float[] matrixelements = matrix.Elements;
                            // The elements are m11, m12, m21, m22, dx, dy, which map in order onto
                            // the PDF a to f operands; they place the page at the slot centre with
                            // its rotation and scale.
                            cb.AddTemplate(img, matrixelements[0], matrixelements[1], matrixelements[2], matrixelements[3], matrixelements[4], matrixelements[5]);
                            if (bSurroundLine) //Draw Surrounding Line
                            {
                                cb.Rectangle(cliprect.Left, cliprect.Bottom, cliprect.Width, cliprect.Height);
                                cb.Stroke();
                            }
                            cb.RestoreState();
                        }
                    }
                }

                // Same steps as the front block, using back.left and back.right.
                if ((bookletsubset == BookletType.BothSide) || (bookletsubset == BookletType.BackSide))
                {
                    //Booklet Back
                    outdoc.NewPage();
                    for (int nBackLeftRight = 1; nBackLeftRight <= 2; nBackLeftRight++)
                    {
                        if (nBackLeftRight == 1)
                        {
                            nPageIndex = sheets[sheet].back.left;
                            cliprect = sheets[sheet].back.leftcliprect;
                            matrix = sheets[sheet].back.leftmatrix;
                        }
                        else
                        {
                            nPageIndex = sheets[sheet].back.right;
                            cliprect = sheets[sheet].back.rightcliprect;
                            matrix = sheets[sheet].back.rightmatrix;
                        }

                        if (nPageIndex != 0)
                        {
                            try
                            {
                                img = outwriter.GetImportedPage(reader, nPageIndex);
                            }
                            catch (Exception ex)
                            {
                                outStream.Close();
                                reader.Close();
                                throw (new ExcpetionPDFFullPermission(ex.Message));
                            }
                            cb.SaveState();
                            cb.Rectangle(cliprect.Left, cliprect.Bottom, cliprect.Width, cliprect.Height);
                            cb.Clip();
                            cb.NewPath();
                            float[] matrixelements = matrix.Elements;
                            cb.AddTemplate(img, matrixelements[0], matrixelements[1], matrixelements[2], matrixelements[3], matrixelements[4], matrixelements[5]);

                            if (bSurroundLine) //Draw Surrounding Line
                            {
                                cb.Rectangle(cliprect.Left, cliprect.Bottom, cliprect.Width, cliprect.Height);
                                cb.Stroke();
                            }
                            cb.RestoreState();
                        }
                    }
                }
            }

            // Closing the document finishes the output file; the reader is closed after it, once
            // all pages have been written.
            outdoc.Close();
            reader.Close();
            return (retcode);
        }

        /// <summary>
        /// Builds sheets in three passes: page numbers per slot, a left/right swap for right
        /// binding, then a clip and matrix for each non-blank slot. With 6 pages there are 2
        /// sheets, given as (left, right): sheet 0 has front (0, 1) and back (2, 0), and sheet 1
        /// has front (6, 3) and back (4, 5).
        /// </summary>
        private void CaculateBookletLayout(PdfReader reader)
        {
            int nPageCount = reader.NumberOfPages;
            // Rounds up, so 9 pages need 3 sheets, which is 12 slots with 3 left blank.
            int nSheetCount = nPageCount / 4;
            if ((nPageCount % 4) != 0)
            {
                nSheetCount++;
            }
            sheets = new Sheet[nSheetCount];

            for (int nSheet = 0; nSheet < nSheetCount; nSheet++)
            {
                // Outer pages count down from the padded total 4N while inner ones count up from
                // 1. Sheet i's front holds 4N-2i and 2i+1, and its back holds 2i+2 and 4N-2i-1;
                // any number beyond the real page count becomes 0, meaning blank.
                sheets[nSheet].front.left = nSheetCount * 4 - 2 * nSheet;
                if (sheets[nSheet].front.left > nPageCount)
                {
                    sheets[nSheet].front.left = 0;
                }
                sheets[nSheet].front.right = 2 * nSheet + 1;
                if (sheets[nSheet].front.right > nPageCount)
                {
                    sheets[nSheet].front.right = 0;
                }

                sheets[nSheet].back.left = 2 * (nSheet + 1);
                if (sheets[nSheet].back.left > nPageCount)
                {
                    sheets[nSheet].back.left = 0;
                }
                sheets[nSheet].back.right = nSheetCount * 4 - 2 * nSheet - 1;
                if (sheets[nSheet].back.right > nPageCount)
                {
                    sheets[nSheet].back.right = 0;
                }
            }

            // For Right and Right_Tall, both sides of every sheet swap their left and right page
            // numbers.
            if ((binding == BookletBinding.Right) || (binding == BookletBinding.Right_Tall))
            {
                int nSwap;
                for (int nSheet = 0; nSheet < nSheetCount; nSheet++)
                {
                    nSwap = sheets[nSheet].front.left;
                    sheets[nSheet].front.left = sheets[nSheet].front.right;
                    sheets[nSheet].front.right = nSwap;

                    nSwap = sheets[nSheet].back.left;
                    sheets[nSheet].back.left = sheets[nSheet].back.right;
                    sheets[nSheet].back.right = nSwap;
                }
            }

            // The bLeft flag follows the slot position, not the page, so after a swap the page now
            // on the left gets the left slot's geometry.
            int nPageIndex = 0;
            for (int nSheet = 0; nSheet < nSheetCount; nSheet++)
            {
                nPageIndex = sheets[nSheet].front.left;
                if (nPageIndex != 0)
                {
                    // Starts from the identity because GetTransformMatrix only multiplies into the
                    // matrix it is given; it also fills cliprect in place.
                    Matrix matrix = new Matrix(1, 0, 0, 1, 0, 0);
                    iTextSharp.text.Rectangle cliprect = new iTextSharp.text.Rectangle(0, 0);
                    GetTransformMatrix(matrix, cliprect, nPageIndex, reader, true);
                    sheets[nSheet].front.leftcliprect = cliprect;
                    sheets[nSheet].front.leftmatrix = matrix;
                }

                nPageIndex = sheets[nSheet].front.right;
                if (nPageIndex != 0)
                {
                    Matrix matrix = new Matrix(1, 0, 0, 1, 0, 0);
                    iTextSharp.text.Rectangle cliprect = new iTextSharp.text.Rectangle(0, 0);
                    GetTransformMatrix(matrix, cliprect, nPageIndex, reader, false);
                    sheets[nSheet].front.rightcliprect = cliprect;
                    sheets[nSheet].front.rightmatrix = matrix;
                }

                nPageIndex = sheets[nSheet].back.left;
                if (nPageIndex != 0)
                {
                    Matrix matrix = new Matrix(1, 0, 0, 1, 0, 0);
                    iTextSharp.text.Rectangle cliprect = new iTextSharp.text.Rectangle(0, 0);
                    GetTransformMatrix(matrix, cliprect, nPageIndex, reader, true);
                    sheets[nSheet].back.leftcliprect = cliprect;
                    sheets[nSheet].back.leftmatrix = matrix;
                }

                nPageIndex = sheets[nSheet].back.right;
                if (nPageIndex != 0)
                {
                    Matrix matrix = new Matrix(1, 0, 0, 1, 0, 0);
                    iTextSharp.text.Rectangle cliprect = new iTextSharp.text.Rectangle(0, 0);
                    GetTransformMatrix(matrix, cliprect, nPageIndex, reader, false);
                    sheets[nSheet].back.rightcliprect = cliprect;
                    sheets[nSheet].back.rightmatrix = matrix;
                }
            }
        }

        /// <summary>
        /// Computes in place the clip rectangle of one slot and the matrix that maps source page
        /// nPageIndex into it. The page is scaled to fit the slot with its aspect ratio kept,
        /// centred on the origin, rotated by an angle derived from its rotation entry (plus 90
        /// degrees in the Left and Right layouts), and moved to the slot centre.
        /// </summary>
        private void GetTransformMatrix(Matrix matrix, iTextSharp.text.Rectangle cliprect, int nPageIndex, PdfReader reader, bool bLeft)
        {
            float clipwidth = 0;
            float clipheight = 0;
            float pagewidth = 0;
            float pageheight = 0;

            float xscale = 1;
            float yscale = 1;
            float dx = 0;
            float dy = 0;

            bool bLandscape = false;
            // Only Left and Right count as landscape; other bindings, such as Right_Tall, place
            // the slots side by side without the extra quarter turn.
            if ((binding == BookletBinding.Left) || (binding == BookletBinding.Right))
            {
                bLandscape = true;
            }

            iTextSharp.text.Rectangle pageRectangle = reader.GetPageSize(nPageIndex);
            float leftPage = 0;
            float bottomPage = 0;

            // Converts the page's rotation entry into the angle used below; 0 stays 0 instead of
            // becoming 360.
            int rotate = reader.GetPageRotation(nPageIndex);
            rotate = 360 - rotate;
            if (rotate == 360)
            {
                rotate = 0;
            }
            if (bLandscape)
            {
                // Adds a quarter turn for landscape; a page rotation of 90 gives 270 + 90 = 360,
                // which matches none of the 90, 180 or 270 checks below and so is handled like 0.
                rotate += 90;
            }
            // For quarter turns the page's width and height trade places, so fitting uses the
            // rotated footprint.
            if ((rotate == 90) || (rotate == 270))
            {
                pageheight = pageRectangle.Width;
                pagewidth = pageRectangle.Height;
            }
            else
            {
                pagewidth = pageRectangle.Width;
                pageheight = pageRectangle.Height;
            }

            // Landscape splits the printable area into a bottom half (left slot) and a top half
            // (right slot); otherwise it splits into left and right halves. dx, dy is the slot
            // centre: a 600 by 800 sheet without margins gives 600 by 400 slots centred at (300,
            // 200) and (300, 600).
            if (bLandscape)
            {
                clipwidth = width - margin_left - margin_right;
                clipheight = (height - margin_top - margin_bottom) / 2;
                if (bLeft)
                {
                    dx = (clipwidth / 2 + margin_left);
                    dy = (clipheight / 2 + margin_bottom);
                    cliprect.Left = margin_left;
                    cliprect.Bottom = margin_bottom;
                    cliprect.Right = cliprect.Left + clipwidth;
                    cliprect.Top = cliprect.Bottom + clipheight;
                }
                else
                {
                    dx = (clipwidth / 2 + margin_left);
                    dy = (clipheight + margin_bottom + clipheight / 2);
                    cliprect.Left = margin_left;
                    cliprect.Bottom = margin_bottom + clipheight;
                    cliprect.Right = cliprect.Left + clipwidth;
                    cliprect.Top = cliprect.Bottom + clipheight;
                }
            }
            else
            {
                clipwidth = (width - margin_left - margin_right) / 2;
                clipheight = height - margin_top - margin_bottom;
                if (bLeft)
                {
                    dx = (clipwidth / 2 + margin_left);
                    dy = (clipheight / 2 + margin_bottom);
                    cliprect.Left = margin_left;
                    cliprect.Bottom = margin_bottom;
                    cliprect.Right = cliprect.Left + clipwidth;
                    cliprect.Top = cliprect.Bottom + clipheight;
                }
                else
                {
                    dx = (clipwidth + margin_left + clipwidth / 2);
                    dy = (clipheight / 2 + margin_bottom);
                    cliprect.Left = margin_left + clipwidth;
                    cliprect.Bottom = margin_bottom;
                    cliprect.Right = cliprect.Left + clipwidth;
                    cliprect.Top = cliprect.Bottom + clipheight;
                }
            }

            // Fits the page inside the slot with one scale factor. A 300 by 400 page turned to 400
            // by 300 in a 600 by 400 slot gets min(1.5, 1.333) = 1.333, and clipwidth and
            // clipheight become the scaled page size, 533.3 by 400. cliprect was already set and
            // still covers the full slot.
            if ((rotate == 90) || (rotate == 270))
            {
                xscale = Math.Min(clipwidth / pagewidth, clipheight / pageheight);
                yscale = xscale;
                clipwidth = pagewidth * xscale;
                clipheight = pageheight * yscale;
            }
            else
            {
                xscale = Math.Min(clipwidth / pagewidth, clipheight / pageheight);
                yscale = xscale;
                clipwidth = pagewidth * xscale;
                clipheight = pageheight * yscale;
            }

            // Rotation about the origin combined with the move to the slot centre: 90 turns
            // counterclockwise, 270 clockwise, and 0 or 360 takes the last branch without
            // rotation.
            if (rotate == 90)
            {
                matrix.Multiply(new Matrix(0, 1, -1, 0, dx, dy));
            }
            else if (rotate == 270)
            {
                matrix.Multiply(new Matrix(0, -1, 1, 0, dx, dy));
            }
            else if (rotate == 180)
            {
                matrix.Multiply(new Matrix(-1, 0, 0, -1, dx, dy));
            }
            else
            {
                matrix.Multiply(new Matrix(1, 0, 0, 1, dx, dy));
            }

            // Matrix.Multiply prepends by default, so these later factors act first on a point:
            // scale, then shift by half the scaled page to centre it on the origin, then the
            // rotation and move above. In the rotated case the halves use clipheight and clipwidth
            // swapped back to the unrotated page's own axes.
            if ((rotate == 90) || (rotate == 270))
            {
                if (bLeft)
                {
                    matrix.Multiply(new Matrix(1, 0, 0, 1, -clipheight / 2, -clipwidth / 2));
                    matrix.Multiply(new Matrix(yscale, 0, 0, xscale, 0, 0));
                }
                else
                {
                    matrix.Multiply(new Matrix(1, 0, 0, 1, -clipheight / 2, -clipwidth / 2));
                    matrix.Multiply(new Matrix(yscale, 0, 0, xscale, 0, 0));
                }
            }
            else
            {
                if (bLeft)
                {
                    matrix.Multiply(new Matrix(1, 0, 0, 1, -clipwidth / 2, -clipheight / 2));
                    matrix.Multiply(new Matrix(xscale, 0, 0, yscale, 0, 0));
                }
                else
                {
                    matrix.Multiply(new Matrix(1, 0, 0, 1, -clipwidth / 2, -clipheight / 2));
                    matrix.Multiply(new Matrix(xscale, 0, 0, yscale, 0, 0));
                }
            }

            matrix.Multiply(new Matrix(1, 0, 0, 1, -leftPage, -bottomPage));
        }
    }
}
