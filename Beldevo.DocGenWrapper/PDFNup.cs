/*
 * Imposes several pages of one PDF onto each sheet of a new PDF in a grid. The constructor reads
 * the page size, grid size, fill order and border flag from the FileName element, replacing
 * out-of-range values with defaults. Nup then walks the source pages and computes each page's cell
 * from its index and the fill order. It scales the page to fit the cell, keeps the aspect ratio,
 * and centers and rotates it with one combined matrix before drawing it as a template. A new sheet
 * starts every nupx × nupy pages.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing.Drawing2D;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
	public class PDFNup
	{
		/// <summary>
		/// Fill orders: Horizontal runs rows left to right from the top; Vertical runs columns top
		/// to bottom from the left; each Reverse variant mirrors the column order right to left.
		/// </summary>
		public const int Nup_Horizontal = 0;
		public const int Nup_Horizontal_Reverse = 1;	//mirror flip
		public const int Nup_Vertical = 2;
		public const int Nup_Vertical_Reverse = 3;		//mirror flip

		private string strSrcPath;
		private string password;
		private string strDstPath;
		private string passwordout;

		private float width;
		private float height;
		private int nupx;
		private int nupy;
		private int nuptype;
		private bool nupborder;

		public PDFNup( XmlNode root )
		{
			strSrcPath = "";
			password = "";
			strDstPath = "";
			passwordout = "";

			// Output sheet size in points; if either given dimension is below 30, both revert to
			// these defaults.
			width = 595.45f;
			height = 841.69f;
			nupx = 2;
			nupy = 2;
			nuptype = Nup_Horizontal;
			nupborder = false;


			XmlNode nodeFileName = root["FileName"];
			if ( null == nodeFileName )
			{
				throw new Exception( "PDFNup: FileName Node is empty\n" );
			}

			XmlElement eleFileName = (XmlElement)nodeFileName;
			if ( eleFileName.HasAttribute( "path" ) )
			{
				strSrcPath = eleFileName.GetAttribute( "path" );
			}
			if ( !File.Exists( strSrcPath ) )
			{
				throw new Exception( "PDFNup: pdf file is not exist\n" );
			}
			if ( eleFileName.HasAttribute( "password" ) )
			{
				password = eleFileName.GetAttribute( "password" );
			}
			if ( eleFileName.HasAttribute( "dstpath" ) )
			{
				strDstPath = eleFileName.GetAttribute( "dstpath" );
			}
			if ( eleFileName.HasAttribute( "passwordout" ) )
			{
				passwordout = eleFileName.GetAttribute( "passwordout" );
			}

			if ( eleFileName.HasAttribute( "width" ) )
			{
				string strWidth = eleFileName.GetAttribute( "width" );
				width = float.Parse( strWidth , CultureInfo.InvariantCulture);
			}
			if ( eleFileName.HasAttribute( "height" ) )
			{
				string strHeight = eleFileName.GetAttribute( "height" );
				height = float.Parse( strHeight , CultureInfo.InvariantCulture);
			}
			if ( width < 30 || height < 30 )
			{
				width = 595.45f;
				height = 841.69f;
			}
			if ( eleFileName.HasAttribute( "nupx" ) )
			{
				string strNupX = eleFileName.GetAttribute( "nupx" );
				nupx = int.Parse( strNupX );
				// Zero falls back to 2, and if the grid holds more than 64 cells, both dimensions
				// reset to 2 × 2.
				if ( nupx == 0 )
				{
					nupx = 2;
				}
			}
			if ( eleFileName.HasAttribute( "nupy" ) )
			{
				string strNupY = eleFileName.GetAttribute( "nupy" );
				nupy = int.Parse( strNupY );
				if ( nupy == 0 )
				{
					nupy = 2;
				}
			}
			if ( nupx * nupy > 64 )
			{
				nupx = 2;
				nupy = 2;
			}
			if ( eleFileName.HasAttribute( "nuptype" ) )
			{
				string strNupType = eleFileName.GetAttribute( "nuptype" );
				nuptype = int.Parse( strNupType );
				// Any value other than the four fill-order constants falls back to Horizontal.
				if ( nuptype != Nup_Horizontal && nuptype != Nup_Horizontal_Reverse && nuptype != Nup_Vertical && nuptype != Nup_Vertical_Reverse )
				{
					nuptype = Nup_Horizontal;
				}
			}
			if ( eleFileName.HasAttribute( "nupborder" ) )
			{
				string strNupBorder = eleFileName.GetAttribute( "nupborder" );
				int nBorder = int.Parse( strNupBorder );
				nupborder = ( nBorder == 0 )?false:true;
			}
		}

		public int Nup()
		{
			int nRet = 0;

			PdfReader reader = null;
			try
			{
				if ( password.Length > 0 )
				{
					reader = new PdfReader( strSrcPath, System.Text.Encoding.UTF8.GetBytes( password ) );
				}
				else
				{
					reader = new PdfReader( strSrcPath );
				}
			}
			catch (Exception e)
			{
				throw new ExcpetionPDFReadPermission( e.Message );
			}
			
			Rectangle destPageSize = new Rectangle( this.width, this.height );
			Rectangle srcPageSize = null;
			Document document = new Document( destPageSize );
			// Here dstpath is the full output file path, not a folder; it is created or
			// overwritten.
			FileStream dstStream = new FileStream( strDstPath, FileMode.Create );
			PdfWriter writer = PdfWriter.GetInstance( document, dstStream );

			if ( passwordout.Length > 0 )
			{
				writer.SetEncryption( 1, passwordout, passwordout, -1 );
			}

			document.AddCreator( "EpxService" );
			document.AddAuthor( "EpxService PDF Output" );
			document.Open();
			PdfContentByte cb = writer.DirectContent;

			int npages;
			npages = reader.NumberOfPages;

			int pagenupsize;
			pagenupsize = nupx * nupy;
			float destPageSizeInNupWidth;
			float destPageSizeInNupHeight;
			// nupy sets the number of columns and nupx the number of rows: a 2 × 2 grid on 595.45
			// × 841.69 gives cells of 297.725 × 420.845.
			destPageSizeInNupWidth = destPageSize.Width / nupy;
			destPageSizeInNupHeight = destPageSize.Height / nupx;
			float pageinnerposx = 0;
			float pageinnerposy = 0;
			float templatepageleft = 0;
			float templatepagebottom = 0;
			float scale = 1;
			PdfImportedPage page = null;
			for ( int i = 0; i < npages; i++ )
			{
				//new page
				if ( i % pagenupsize == 0 )
				{
					document.NewPage();
				}

				if ( nuptype == Nup_Horizontal )
				{
					// slot % nupy is the column and slot / nupy the row, counted from the top. In
					// a 2 × 2 grid, slot 3 is column 1, row 1: x = 297.725, y = 841.69 - 841.69 =
					// 0.
					pageinnerposx = destPageSizeInNupWidth * ( ( ( i % pagenupsize ) % nupy ) % nupy );
					pageinnerposy = destPageSize.Height - destPageSizeInNupHeight * ( ( ( i % pagenupsize ) / nupy ) + 1 ); 					
				}
				else if ( nuptype == Nup_Horizontal_Reverse )
				{
					pageinnerposx = destPageSize.Width - destPageSizeInNupWidth * ( ( ( i % pagenupsize ) % nupy ) + 1 );
					pageinnerposy = destPageSize.Height - destPageSizeInNupHeight * ( ( ( i % pagenupsize ) / nupy ) + 1 ); 					
				}
				else if ( nuptype == Nup_Vertical )
				{
					// Column-major: slot / nupx is the column and slot % nupx the row from the
					// top, so with 3 rows slot 4 sits in column 1, row 1.
					pageinnerposx = destPageSizeInNupWidth * ( ( i % pagenupsize ) / nupx );
					pageinnerposy = destPageSize.Height - destPageSizeInNupHeight * ( ( ( i % pagenupsize ) % nupx ) + 1 ); 					
				}
				else if ( nuptype == Nup_Vertical_Reverse )
				{
					pageinnerposx = destPageSize.Width - destPageSizeInNupWidth * ( ( ( i % pagenupsize ) / nupx ) + 1 );
					pageinnerposy = destPageSize.Height - destPageSizeInNupHeight * ( ( ( i % pagenupsize ) % nupx ) + 1 ); 					
				}
				templatepageleft = pageinnerposx;
				templatepagebottom = pageinnerposy;
				
				srcPageSize = reader.GetPageSize( i + 1 );
				float srcPageSizeWidth = srcPageSize.Width;
				float srcPageSizeHeight = srcPageSize.Height;

				// The same shift as in PDFBurst: 90 and 270 become -90 and 90, and for these the
				// displayed width and height are swapped before fitting.
				int nRotation = reader.GetPageRotation( i + 1 );
				nRotation = nRotation - RotateOrient.ANTICLOCKWISE180 * 90;
				if ( nRotation == RotateOrient.ANTICLOCKWISE90 * 90 || nRotation == -RotateOrient.ANTICLOCKWISE90 * 90 )
				{
					srcPageSizeWidth = srcPageSize.Height;
					srcPageSizeHeight = srcPageSize.Width;
				}
				// Fits the displayed page into the cell without distortion: an A4 page in a 2 × 2
				// A4 grid gives min(297.725/595.45, 420.845/841.69) = 0.5.
				scale = (float)Math.Min( destPageSizeInNupWidth / srcPageSizeWidth, destPageSizeInNupHeight / srcPageSizeHeight );
				srcPageSizeWidth = srcPageSizeWidth * scale;
				srcPageSizeHeight = srcPageSizeHeight * scale;
				
				try
				{
					page = writer.GetImportedPage( reader, i + 1 );
				}
				catch (Exception e)
				{
					// The output stream and reader are closed before the exception leaves.
					dstStream.Close();
					reader.Close();
					throw new ExcpetionPDFFullPermission( e.Message );
				}

				Rectangle rectpage =page.BoundingBox;
				float templateleft = 0;
				float templatebottom = 0;


				// Multiply prepends by default, so the result is T1·S2·T3·R and a point passes
				// through T1, then S2, then T3, then R. It is scaled, moved so the scaled page's
				// center sits at the origin, then rotated and moved to the cell center (newtx,
				// newty).
				Matrix martixT1, martixS2, martixT3, martixR;
				float newtx = 0;
				float newty = 0;
				float input_width = srcPageSizeWidth;
				float input_heigth = srcPageSizeHeight;
				newtx = pageinnerposx + destPageSizeInNupWidth / 2;
				newty = pageinnerposy + destPageSizeInNupHeight / 2;
				Matrix martixSRT0 = new Matrix( 1, 0, 0, 1, 0, 0 );
				if ( nRotation == RotateOrient.ANTICLOCKWISE90 * 90 )
				{
					martixR = new Matrix( 0, 1, -1, 0, newtx, newty );
					// input_width and input_heigth are already swapped for quarter turns, so
					// halving them in reverse order centers the unrotated scaled page.
					martixT3 = new Matrix( 1, 0, 0, 1, -input_heigth / 2, -input_width / 2 );
					martixS2 = new Matrix( scale, 0, 0, scale, 0, 0 );
					martixT1 = new Matrix( 1, 0, 0, 1, -templateleft, -templatebottom );

					martixSRT0.Multiply( martixR );
					martixSRT0.Multiply( martixT3 );
					martixSRT0.Multiply( martixS2 );
					martixSRT0.Multiply( martixT1 );
				}
				else if ( nRotation == -RotateOrient.ANTICLOCKWISE90 * 90 )
				{
					martixR = new Matrix( 0, -1, 1, 0, newtx, newty );
					martixT3 = new Matrix( 1, 0, 0, 1, -input_heigth / 2, -input_width / 2 );
					martixS2 = new Matrix( scale, 0, 0, scale, 0, 0 );
					martixT1 = new Matrix( 1, 0, 0, 1, -templateleft, -templatebottom );

					martixSRT0.Multiply( martixR );
					martixSRT0.Multiply( martixT3 );
					martixSRT0.Multiply( martixS2 );
					martixSRT0.Multiply( martixT1 );
				}
				else if ( nRotation == -RotateOrient.ANTICLOCKWISE180 * 90 )
				{
					// Rotation 0 lands in this branch, with R a pure translation; rotation 180
					// falls to the else branch, which flips both axes.
					martixR = new Matrix( 1, 0, 0, 1, newtx, newty );
					martixT3 = new Matrix( 1, 0, 0, 1, -input_width / 2, -input_heigth / 2 );
					martixS2 = new Matrix( scale, 0, 0, scale, 0, 0 );
					martixT1 = new Matrix( 1, 0, 0, 1, -templateleft, -templatebottom );

					martixSRT0.Multiply( martixR );
					martixSRT0.Multiply( martixT3 );
					martixSRT0.Multiply( martixS2 );
					martixSRT0.Multiply( martixT1 );
				}
				else
				{
					martixR = new Matrix( -1, 0, 0, -1, newtx, newty );
					martixT3 = new Matrix( 1, 0, 0, 1, -input_width / 2, -input_heigth / 2 );
					martixS2 = new Matrix( scale, 0, 0, scale, 0, 0 );
					martixT1 = new Matrix( 1, 0, 0, 1, -templateleft, -templatebottom );

					martixSRT0.Multiply( martixR );
					martixSRT0.Multiply( martixT3 );
					martixSRT0.Multiply( martixS2 );
					martixSRT0.Multiply( martixT1 );
				}
				// Elements are ordered m11, m12, m21, m22, dx, dy, which matches the a, b, c, d,
				// e, f parameters of AddTemplate.
				float[] elements = martixSRT0.Elements;
				cb.AddTemplate( page, elements[0], elements[1], elements[2], elements[3], elements[4], elements[5] );

				if ( nupborder )
				{
					float pageposx = destPageSizeInNupWidth;
					float pageposy = destPageSizeInNupHeight;
					// Outlines the whole cell, not the scaled page inside it.
					cb.Rectangle( templatepageleft, templatepagebottom, pageposx, pageposy );
					cb.Stroke();
				}
			}

			document.Close();
			reader.Close();

			// Always 0; errors are reported only by exceptions.
			return nRet;
		}
	}	
}
