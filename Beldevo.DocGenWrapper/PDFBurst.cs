/*
 * Splits one PDF into one output file per page. The constructor reads the FileName element's
 * attributes, checks that the source file and the destination folder exist, and derives the stem
 * from the source name. Burst then opens the source and builds each page's file name from the
 * number, prefix, stem, suffix and extension. It draws the page into a new document of its own,
 * using a template matrix that reproduces the page's rotation. A failure to open the source is
 * rethrown as ExcpetionPDFReadPermission, and a failure to import a page as
 * ExcpetionPDFFullPermission.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing.Drawing2D;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
	public class PDFBurst
	{
		private string strSrcPath;
		private string password;
		private string strDstPath;
		private string passwordout;

		private string strPrefix;
		private string strSuffix;
		private int nNumPosition;
		private string strNumformat;
		private bool keepstem;
		private string strStem;
		private string strExtension;

		public PDFBurst( XmlNode root )
		{
			strSrcPath = "";
			password = "";
			strDstPath = "";
			passwordout = "";

			strPrefix = "";
			strSuffix = "";
			// Defaults place the page number last, after the suffix, formatted as "_{0:d3}"; page
			// 7 becomes "_007".
			nNumPosition = 3;
			strNumformat = "_{0:d3}";
			keepstem = true;			
			strStem = "";
			strExtension = "pdf";

			XmlNode nodeFileName = root["FileName"];
			if ( null == nodeFileName )
			{
				throw new Exception( "PDFBurst: FileName Node is empty\n" );
			}

			XmlElement eleFileName = (XmlElement)nodeFileName;
			if ( eleFileName.HasAttribute( "path" ) )
			{
				strSrcPath = eleFileName.GetAttribute( "path" );
			}
			// A missing path attribute leaves "", which fails File.Exists, so a real source path
			// is effectively required; dstpath is checked the same way below.
			if ( !File.Exists( strSrcPath ) )
			{
				throw new Exception( "PDFBurst: pdf file is not exist\n" );
			}
			if ( eleFileName.HasAttribute( "password" ) )
			{
				password = eleFileName.GetAttribute( "password" );
			}
			if ( eleFileName.HasAttribute( "dstpath" ) )
			{
				strDstPath = eleFileName.GetAttribute( "dstpath" );
			}
			if( !Directory.Exists( strDstPath ) )
			{
				throw new Exception( "PDFBurst: destination path is not exist\n" );
			}
			if ( eleFileName.HasAttribute( "passwordout" ) )
			{
				passwordout = eleFileName.GetAttribute( "passwordout" );
			}			

			if ( eleFileName.HasAttribute( "prefix" ) )
			{
				strPrefix = eleFileName.GetAttribute( "prefix" );
			}
			if ( eleFileName.HasAttribute( "suffix" ) )
			{
				strSuffix = eleFileName.GetAttribute( "suffix" );
			}
			if ( eleFileName.HasAttribute( "numposition" ) )
			{
				string strPos = eleFileName.GetAttribute( "numposition" );
				this.nNumPosition = int.Parse( strPos );
				// The parsed value is mapped by FileStemType.GetStemType. Burst inserts the number
				// only for results 0 to 3, so any other result leaves the number out of the names.
				nNumPosition = FileStemType.GetStemType( nNumPosition );
			}
			if ( eleFileName.HasAttribute( "numformat" ) )
			{
				strNumformat = eleFileName.GetAttribute( "numformat" );
			}
			if ( eleFileName.HasAttribute( "keepstem" ) )
			{
				string strKeep = eleFileName.GetAttribute( "keepstem" );
				int nKeepStem = int.Parse( strKeep );
				// Only the value 1 keeps the stem; any other integer drops it, and non-numeric
				// text throws FormatException.
				keepstem = ( nKeepStem == 1 )?true:false;
			}
			if ( keepstem )
			{
				// Takes the text after the last slash or backslash and drops its last extension:
				// "C:\in\report.v2.pdf" gives "report.v2", and a name without a dot is kept whole.
				int index = strSrcPath.LastIndexOfAny( new char[] { '\\', '/' } );
				strStem = strSrcPath.Substring( index + 1 );
				index = strStem.LastIndexOf( '.' );
				if ( index != -1 )
				{
					strStem = strStem.Substring( 0, index );
				}
			}
			if ( eleFileName.HasAttribute( "extension" ) )
			{
				strExtension = eleFileName.GetAttribute( "extension" );
			}
		}

		public int Burst()
		{
			int nRet = 0;

			PdfReader reader = null;
			try
			{				
				if ( password.Length > 0 )
				{
					// The input password is passed to PdfReader as UTF-8 bytes.
					reader = new PdfReader( strSrcPath, System.Text.Encoding.UTF8.GetBytes( password ) );
				}
				else
				{
					reader = new PdfReader( strSrcPath );
				}
			}
			catch( Exception e )
			{
				throw new ExcpetionPDFReadPermission( e.Message );
			}
			int npages = reader.NumberOfPages;

			string tempDstFilePath = strDstPath;
			// A backslash is always appended as the separator before the generated file name.
			tempDstFilePath += "\\";
			
			for ( int i = 1; i <= npages; i++ )
			{
				string strpath = tempDstFilePath;

				// Parts are appended in the order number(0), prefix, number(1), stem, number(2),
				// suffix, number(3), extension. With defaults, dstpath "C:\out" and source
				// "report.pdf", page 7 is written to "C:\out\report_007.pdf".
				string strNum = String.Format( strNumformat, i );
				if ( nNumPosition == 0 )
				{
					strpath += strNum;
				}
				if ( null != strPrefix && strPrefix.Length > 0 )
				{
					strpath += strPrefix;
				}
				if ( nNumPosition == 1 )
				{
					strpath += strNum;
				}
				if ( keepstem )
				{
					strpath += strStem;
				}
				if ( nNumPosition == 2 )
				{
					strpath += strNum;
				}
				if( null != strSuffix && strSuffix.Length > 0 )
				{
					strpath += strSuffix;
				}
				if ( nNumPosition == 3 )
				{
					strpath += strNum;
				}
				if ( null != strExtension && strExtension.Length > 0 )
				{
					strpath += ".";
					strpath += strExtension;
				}

				Document document = new Document( reader.GetPageSizeWithRotation( i ) );
				// FileMode.Create overwrites any existing file of the same name.
				PdfWriter writer = PdfWriter.GetInstance( document, new FileStream( strpath, FileMode.Create ) );
				
				if ( passwordout.Length > 0 )
				{
					// The same passwordout serves as both user and owner password; permissions -1
					// has every bit set.
					writer.SetEncryption( 1, passwordout, passwordout, -1 );
				}

				document.AddCreator( "EpxService" );
				document.AddAuthor( "EpxService PDF Output" );
				document.Open();

				PdfContentByte cb = writer.DirectContent;
				PdfImportedPage page;
				try
				{
					page = writer.GetImportedPage( reader, i );
				}
				catch (Exception e)
				{
					throw new ExcpetionPDFFullPermission( e.Message );
				}

				Rectangle rectpage = page.BoundingBox;
				float templateleft = 0;
				float templatebottom = 0;
				int nRotation = reader.GetPageRotation( i );

				// Subtracting 180 shifts the page's rotation so that 0 becomes -180, 90 becomes
				// -90, 270 becomes 90, and 180 becomes 0, which falls to the final else branch.
				nRotation = nRotation - RotateOrient.ANTICLOCKWISE180 * 90;

				// A 270 rotation swaps the page size and maps (x, y) to (H - y, x), so the page's
				// (W, H) corner lands at (0, W) inside the H by W page.
				if ( nRotation == RotateOrient.ANTICLOCKWISE90 * 90 )
				{
					document.SetPageSize( new Rectangle( page.Height, page.Width ) );  
					// SetPageSize applies to the next page, so NewPage must follow it before the
					// template is drawn.
					document.NewPage();
					cb.AddTemplate( page, 0, 1, -1, 0, page.Height - templateleft, -templatebottom );
				}
				else if ( nRotation == -RotateOrient.ANTICLOCKWISE90 * 90 )
				{
					document.SetPageSize( new Rectangle( page.Height, page.Width ) );  
					document.NewPage();
					cb.AddTemplate( page, 0, -1, 1, 0, -templateleft, page.Width - templatebottom );
				}
				else if ( nRotation == -RotateOrient.ANTICLOCKWISE180 * 90 )
				{					
					document.SetPageSize( new Rectangle( page.Width, page.Height ) );
					document.NewPage();
					cb.AddTemplate( page, 1, 0, 0, 1, -templateleft, -templatebottom );
				}
				else
				{					
					document.SetPageSize( new Rectangle( page.Width, page.Height ) );
					document.NewPage();
					cb.AddTemplate( page, -1, 0, 0, -1, page.Width - templateleft, page.Height - templatebottom );
				}
				// Each page gets its own Document and PdfWriter, closed here before the next page
				// starts; the reader stays open for all pages.
				document.Close();
			}
			reader.Close();

			// Always 0; failures surface only as exceptions.
			return nRet;
		}
	}
}
