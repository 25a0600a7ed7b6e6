/*
 * Splits one PDF into several files, each holding a consecutive range of pages. The constructor
 * fills defaults, then reads settings from the attributes of a FileName element and checks that
 * the source file and destination directory exist. Split opens the source with one PdfReader,
 * works out the page ranges, and has each range written by CreateSubPDFWithPageNumber (or, by
 * size, CreateSubPDFWithFileSize) under a name from GetFormatFileName. It then closes the reader.
 * FileStemType holds the codes that choose where the range number goes in that name.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Diagnostics;

using iTextSharp.text;
using iTextSharp.text.pdf;


namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// An inclusive, 1-based page range for one output file.
	/// </summary>
	internal struct Split_PagePair
	{
		public int nStart;
		public int nEnd;
		
		public Split_PagePair(int nStart, int nEnd)
		{
			this.nStart = nStart;
			this.nEnd = nEnd;
		}
	}

	public class PDFSplit
	{
		public const int SplitType_PageNumber = 0;
		public const int SplitType_FileSize = 1;

		/// <summary>
		/// Limits for splitsize, in KB as measured by CreateSubPDFWithFileSize.
		/// </summary>
		public const int SplitFileSize_Min = 100;
		public const int SplitFileSize_Default = 1024;
		public const int SplitFileSize_Max = 40960;

		private string strSrcPath;
		private string password;
		private string strDstPath;

		private int splittype;
		private int splitnum;
		private int splitsize;

		private string strPrefix;
		private string strSuffix;
		private int nNumPosition;
		private string strNumformat;

		private bool keepstem;
		private string strStem;

		private string strExtension;

		private string passwordout;

		
		/// <summary>
		/// Defaults are set before any attribute is read, so a missing optional attribute keeps its
		/// default. A missing path or dstpath leaves an empty string, which fails the existence
		/// check and throws, so both are required; int.Parse throws on non-numeric values.
		/// </summary>
		public PDFSplit(XmlNode root)
		{
			strSrcPath = "";
			password = "";
			strDstPath = "";

			splittype = SplitType_PageNumber;
			splitnum = 1;
			splitsize = SplitFileSize_Default;

			strPrefix = "";
			strSuffix = "";
			nNumPosition = FileStemType.AfterSuffix;
			strNumformat = "_{0:d3}-{1:d3}";

			keepstem = true;
			strStem = "";

			strExtension = "pdf";

			passwordout = "";

			XmlNode fileNode = root["FileName"];
			if(fileNode == null)
			{
				throw new Exception("PDFSplit: FileName Node is empty\n");
			}

			XmlElement fileElement = (XmlElement)fileNode;
			if(fileElement.HasAttribute("path"))
			{
				strSrcPath = fileElement.GetAttribute("path");
			}
			if(!File.Exists(strSrcPath))
			{
				throw new Exception("PDFSplit: pdf file is not exist\n");
			}

			if(fileElement.HasAttribute("password"))
			{
				password = fileElement.GetAttribute("password");
			}

			if(fileElement.HasAttribute("dstpath"))
			{
				strDstPath = fileElement.GetAttribute("dstpath");
			}
			if(!Directory.Exists(strDstPath))
			{
				throw new Exception("PDFSplit: destination path is not exist\n");
			}

			if(fileElement.HasAttribute("splittype"))
			{
				string value = fileElement.GetAttribute("splittype");
				splittype = int.Parse(value);
				if(splittype != SplitType_PageNumber &&
			       splittype != SplitType_FileSize)
				{
					splittype = SplitType_PageNumber;
				}
					// notes: for making sure the function is right,
					// we will split the pdf with page number only now.
				splittype = SplitType_PageNumber;
			}
			if(fileElement.HasAttribute("splitnum"))
			{
				string value = fileElement.GetAttribute("splitnum");
				splitnum = int.Parse(value);
				// A splitnum of 0 would divide by zero in Split, so it becomes 1.
				if(splitnum == 0)
				{
					splitnum = 1;
				}
			}
			if(fileElement.HasAttribute("splitsize"))
			{
				string value = fileElement.GetAttribute("splitsize");
				splitsize = int.Parse(value);
				// The bounds themselves are rejected: 100 or 40960 becomes 1024, while 101 is
				// kept.
				if(splitsize <= SplitFileSize_Min || 
					splitsize >= SplitFileSize_Max)
				{
					splitsize = SplitFileSize_Default;
				}
			}

			if(fileElement.HasAttribute("prefix"))
			{
				strPrefix = fileElement.GetAttribute("prefix");
			}
			if(fileElement.HasAttribute("suffix"))
			{
				strSuffix = fileElement.GetAttribute("suffix");
			}
			if(fileElement.HasAttribute("numposition"))
			{
				string value = fileElement.GetAttribute("numposition");
				nNumPosition = int.Parse(value);
				// Unknown codes fall back to AfterPrefix, while the default without this attribute
				// is AfterSuffix.
				nNumPosition = FileStemType.GetStemType(nNumPosition);
			}
			if(fileElement.HasAttribute("numformat"))
			{
				strNumformat = fileElement.GetAttribute("numformat");
			}
			if(fileElement.HasAttribute("keepstem"))
			{
				string value = fileElement.GetAttribute("keepstem");
				int nKeepStem = int.Parse(value);
				keepstem = ((nKeepStem==1)?true:false);
				// strStem is filled only when keepstem is given as 1 and the path contains a
				// backslash: dir\report.v2.pdf gives report.v2. Without the attribute keepstem
				// stays true but strStem stays empty, so no stem is added.
				if(keepstem)
				{
					int splitPos = strSrcPath.LastIndexOf('\\');
					if(splitPos != -1)
					{
						strStem = strSrcPath.Substring(splitPos+1);
						splitPos = strStem.LastIndexOf('.');
						if(splitPos != -1)
						{
							strStem = strStem.Substring(0, splitPos);
						}
					}
				}
			}
			if(fileElement.HasAttribute("extension"))
			{
				strExtension = fileElement.GetAttribute("extension");
			}

			if(fileElement.HasAttribute("passwordout"))
			{
				passwordout = fileElement.GetAttribute("passwordout");
			}
		}

		public int Split()
		{
			int nResult = 0;

			// open the template pdf file, and get the total page number.
			iTextSharp.text.pdf.PdfReader reader = null;

			try
			{
				// A non-empty password is passed to PdfReader as UTF-8 bytes; any failure to open
				// is rethrown as ExcpetionPDFReadPermission with the original message.
				if(password.Length > 0)
				{
					reader = new iTextSharp.text.pdf.PdfReader(
						strSrcPath, 
						System.Text.Encoding.UTF8.GetBytes(password));
				}
				else
				{
					reader = new iTextSharp.text.pdf.PdfReader(strSrcPath);
				}
			}
			catch(Exception e)
			{
				throw new ExcpetionPDFReadPermission(e.Message);
			}
			int nTotalPages = reader.NumberOfPages;

			string sPath = strDstPath;
			// GetFormatFileName appends straight onto this string, so the trailing backslash
			// separates directory and file name.
			sPath += "\\";

			if(splittype == SplitType_FileSize) // by size
			{
				nResult = CreateSubPDFWithFileSize(sPath, reader, nTotalPages);
			}
			else // by page number
			{
				// Ceiling division into ranges of splitnum pages, with a shorter last one: 10
				// pages and splitnum 3 give 1-3, 4-6, 7-9 and 10-10.
				int nFileCount = nTotalPages / splitnum;
				int nLeftPageCount = nTotalPages % splitnum;
				if(nLeftPageCount != 0)
				{
					nFileCount ++;
				}
				ArrayList pageList = new ArrayList();
				for(int i=0; i<nFileCount; i++)
				{
					int nStartPage = i*splitnum+1;
					int nEndPage = (i+1)*splitnum;
					if(i == nFileCount - 1 && nLeftPageCount != 0)
					{
						nEndPage = nStartPage + nLeftPageCount - 1;
					}

					Split_PagePair pagePair = new Split_PagePair(nStartPage, nEndPage);
					pageList.Add(pagePair);
				}

				foreach(object page_pair in pageList)
				{
					Split_PagePair pagePair = (Split_PagePair)page_pair;
					string sFileName = GetFormatFileName(sPath,
								pagePair.nStart, pagePair.nEnd);
					// An exception from this call leaves Split at once, so later ranges are not
					// written.
					CreateSubPDFWithPageNumber(sFileName, reader,
								pagePair.nStart, pagePair.nEnd);
				}
			}
			reader.Close();
			return nResult;
		}

		// create the pdf file with specified page
		public int CreateSubPDFWithPageNumber(string strFileName, 
										 iTextSharp.text.pdf.PdfReader reader, 
										 int nStart, int nEnd)
		{
			int nResult = 0;

			// Each call writes one new file, replacing any existing one and encrypted with
			// passwordout as both passwords when it is non-empty.
			Document document = new Document();
			PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(strFileName, FileMode.Create));
			if(passwordout.Length > 0)
			{
				writer.SetEncryption(1, passwordout, passwordout, -1);
			}
			document.AddCreator("EpxService");
			document.AddAuthor("EpxService PDF Output");
			document.Open();

			PdfContentByte pcb = writer.DirectContent;

			for(int i = nStart; i <= nEnd; i ++)
			{
				PdfImportedPage page;
				try
				{
					page = writer.GetImportedPage(reader, i);
				}
				catch(Exception e)
				{
					throw new ExcpetionPDFFullPermission(e.Message);
				}

				Rectangle pageRect = page.BoundingBox;				
				// These offsets stay 0, so the translations reduce to the page width or height.
				float nXOffset = 0;
				float nYOffset = 0;

				// Subtracting 180 maps the source rotation to a branch: 270 gives 90, 90 gives
				// -90, 0 gives -180, and 180 or any other value takes the last branch. Each branch
				// turns the page by its rotation through the matrix and sizes the new page to
				// match, swapping sides for quarter turns, so the output shows the page as the
				// source displays it.
				int nRotateFlag = reader.GetPageRotation(i);
				nRotateFlag = nRotateFlag - 180;
				if(nRotateFlag == 90)
				{
					document.SetPageSize(new Rectangle(page.Height, page.Width));
					document.NewPage();
					
					pcb.AddTemplate(page,  
						0, 1,-1, 0,  
						page.Height -nXOffset , 
						-nYOffset);
				}
				else if(nRotateFlag == -90)
				{
					document.SetPageSize(new Rectangle(page.Height, page.Width));
					document.NewPage();
					
					pcb.AddTemplate(page,  
						0, -1, 1, 0,  
						-nXOffset , 
						page.Width - nYOffset);
				}
				else if(nRotateFlag == -180)
				{
					document.SetPageSize(new Rectangle(page.Width, page.Height));
					document.NewPage();
					
					pcb.AddTemplate(page,  
						1, 0, 0, 1,  
						-nXOffset , 
						-nYOffset);
				}
				else
				{
					document.SetPageSize(new Rectangle(page.Width, page.Height));
					document.NewPage();
					
					pcb.AddTemplate(page,  
						-1, 0, 0, -1,  
						page.Width - nXOffset, 
						page.Height -nYOffset);
				}
			}

			document.Close();
			return nResult;
		}

		// create the pdf file not bigger than 'splitsize' KB
		public int CreateSubPDFWithFileSize(string strBaseDstFileName, 
										   iTextSharp.text.pdf.PdfReader reader, 
										   int nTotalPages)
		{
			// Pages go into temp.split in the destination directory; after each page the file size
			// is checked in whole KB, and once it exceeds splitsize the chunk is closed and
			// renamed to its range. Each chunk except the last therefore includes the page that
			// crossed the limit.
			int nResult = 0;

			bool bNeedCreateDoc = true;
			Document document = null;
			PdfWriter writer = null;
			PdfContentByte pcb = null;

			int nStartPage = 0;
			int nEndPage = 0;
			string strTempFileName = "";

			for(int i = 1; i <= nTotalPages; i ++)
			{
				try
				{
					if(bNeedCreateDoc)
					{
						strTempFileName = strBaseDstFileName;
						strTempFileName += "temp.split";
						File.Delete(strTempFileName); // delete if exist

						nStartPage = i;
						// Each chunk takes its page size from the rotated size of its first page.
						document = new Document(reader.GetPageSizeWithRotation(i));
						writer = PdfWriter.GetInstance(document, new FileStream(strTempFileName, FileMode.Create));
						if(passwordout.Length > 0)
						{
							writer.SetEncryption(1, passwordout, passwordout, -1);
						}
						document.AddCreator("EpxService");
						document.AddAuthor("EpxService PDF Output");
						document.Open();

						pcb = writer.DirectContent;
						bNeedCreateDoc = false;
					}
					
					PdfImportedPage page;
					try
					{
						page = writer.GetImportedPage(reader, i);
					}
					catch(Exception e)
					{
						throw new ExcpetionPDFFullPermission(e.Message);
					}
					int nPageRotate = reader.GetPageRotation(i);
					// Pages with rotation 90 or 270 are drawn a quarter turn around and shifted up
					// by the rotated height; all others are drawn unchanged.
					if(nPageRotate == 90 || nPageRotate == 270)
					{
						pcb.AddTemplate(page, 
							0, -1, 1, 0, 
							0, 
							reader.GetPageSizeWithRotation(i).Height);
					}
					else
					{
						pcb.AddTemplate(page, 1, 0, 0, 1, 0, 0);
					}

					document.NewPage();

					FileInfo finfo = new FileInfo(strTempFileName);
					int nFileSize = (int)(finfo.Length/1024); // by KB
					if(nFileSize > splitsize)
					{
						// rename
						document.Close();
						document = null;

						nEndPage = i;
						string strFileName = GetFormatFileName(strBaseDstFileName, nStartPage, nEndPage);
						File.Move(strTempFileName, strFileName);

						bNeedCreateDoc = true;
					}
				}
				catch (Exception e)
				{
					// The failure is traced, the current chunk is closed, and the next page starts
					// a new chunk; the result becomes -1 but the loop goes on.
					Trace.AutoFlush = true;
					Trace.Indent();
					Trace.WriteLine(e.Message);
					Trace.Unindent();
					if(document != null)
					{
						document.Close();
					}
					bNeedCreateDoc = true;
					nResult = -1;
				}
			}
			
			// Pages after the last split go into a final file whose range ends at nTotalPages.
			if(document != null)
			{
				document.Close();
				File.Move(strTempFileName, GetFormatFileName(strBaseDstFileName, nStartPage, nTotalPages));
			}
			return nResult;
		}

		/// <summary>
		/// Appends to the base path, in order, the number if BeforePrefix, the prefix, the number
		/// if AfterPrefix, the stem, the number if BeforeSuffix, the suffix, the number if
		/// AfterSuffix, then a dot and the extension. With the default format, prefix p, stem
		/// report and AfterSuffix, pages 4 to 6 give preport_004-006.pdf.
		/// </summary>
		public string GetFormatFileName(string strBaseDstFileName, int nStart, int nEnd)
		{
			string strFileName = strBaseDstFileName;
			// The range start fills {0} and the end fills {1}; an invalid numformat throws
			// FormatException.
			string strNumber = string.Format(strNumformat, nStart, nEnd);
			if(nNumPosition == FileStemType.BeforePrefix)
			{
				strFileName += strNumber;
			}

			if(strPrefix != null && strPrefix.Length > 0)
			{
				strFileName += strPrefix;
			}
			if(nNumPosition == FileStemType.AfterPrefix)
			{
				strFileName += strNumber;
			}

			if(keepstem)
			{
				strFileName += strStem;
			}
			if(nNumPosition == FileStemType.BeforeSuffix)
			{
				strFileName += strNumber;
			}

			if(strSuffix != null && strSuffix.Length > 0)
			{
				strFileName += strSuffix; 
			}
			if(nNumPosition == FileStemType.AfterSuffix)
			{
				strFileName += strNumber;
			}

			if(strExtension != null && strExtension.Length > 0)
			{
				strFileName += ".";
				strFileName += strExtension;
			}

			return strFileName;
		}
	}
	
	public class FileStemType
	{
		public const int BeforePrefix	= 0;
		public const int AfterPrefix	= 1;
		public const int BeforeSuffix	= 2;
		public const int AfterSuffix	= 3;

		/// <summary>
		/// Returns the code unchanged when it is 0 to 3 and AfterPrefix otherwise, e.g. 7 gives 1.
		/// </summary>
		public static int	GetStemType(int nType)
		{
			int nStemSize = nType;
			if(nType != FileStemType.BeforePrefix &&
				nType != FileStemType.AfterPrefix &&
				nType != FileStemType.BeforeSuffix &&
				nType != FileStemType.AfterSuffix)
			{
				nStemSize = FileStemType.AfterPrefix;
			}
			return nStemSize;
		}
	}
}
