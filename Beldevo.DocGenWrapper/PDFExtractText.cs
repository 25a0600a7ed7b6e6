/*
 * Extracts the text of selected pages of one PDF with iTextSharp and writes it to an XML file. The
 * constructor reads a FileName element for the source path, optional password, range type, range
 * text and destination path. ConfigProperty then turns the range into one of three modes: a custom
 * list of pages and spans, even or odd pages, or every Nth page. ExtractText opens the PDF and
 * resolves custom spans against the real page count. It writes an InfoStore element with TotalPage
 * and one PageN/TextContents element for each page that IsExtractTextPages accepts.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using iTextSharp.text.pdf.parser;
using iTextSharp.text.pdf;

namespace Beldevo.DocGenWrapper
{
	public class PDFExtractText
	{
		private string path;
		private string password;
		public int rangetype;
		public string pagerange;
		private string dstpath;
		
		public bool bCustomPageRange;
		public ArrayList customPageList;
		
		public bool bEvenOrOddPageRange;
		public bool bEvenPage;
		
		public bool bMultipleTimesPageRange;
		public int nMultipleNumber;
	

		public PDFExtractText(XmlNode root)
		{
			path = "";
			password = "";
			rangetype = PageRangeType.PageRangeType_Custom;
			pagerange = "1";
			dstpath = "";

			
			XmlNode nodeFileName = root["FileName"];
			// A missing FileName child, a path to no existing file or an empty dstpath each throw,
			// so a built object has an existing source and a destination.
			if(nodeFileName == null)
			{
				throw new Exception("PDFDeletePages: FileName Node is empty\n");
			}
			XmlElement elmFileName = (XmlElement)nodeFileName;
			if(elmFileName.HasAttribute("path")){
			 	path = elmFileName.GetAttribute("path");	
			}
			if(!File.Exists(path)){	
				throw new Exception("PDFDeletePages: pdf file is not exist\n");
			}
			if(elmFileName.HasAttribute("password")){
				password = elmFileName.GetAttribute("password");
			}
			if(elmFileName.HasAttribute("rangetype")){
				string sRangeType = elmFileName.GetAttribute("rangetype");
				rangetype = int.Parse(sRangeType);
			}
			if(elmFileName.HasAttribute("pagerange")){
				pagerange = elmFileName.GetAttribute("pagerange");
			}
			// An unknown range type falls back to custom range "1", the first page only, and any
			// pagerange attribute is discarded.
			if(!PageRangeType.IsValidPageRangeType(rangetype))
			{
				rangetype = PageRangeType.PageRangeType_Custom;
				pagerange = "1";
			}
			ConfigProperty();

			if(elmFileName.HasAttribute("dstpath")){
						dstpath = elmFileName.GetAttribute("dstpath");
			 				
			}
			if(dstpath.Length == 0){
				 	throw new Exception("PDFDeletePages: dst xml file is not exist\n");
			 	}
		
		}
		
		public int ExtractText()
		{
			int nResult = 0;
			bool bException = false;
			string pdfFile = path;
			PdfReader reader;
			PdfReaderContentParser contentParser;
			ITextExtractionStrategy strategy;
			try
			{
				if(password.Length > 0)
				{
					reader = new PdfReader(pdfFile, System.Text.Encoding.UTF8.GetBytes(password));
				}else{
					reader= new PdfReader(pdfFile);
				}
				contentParser = new PdfReaderContentParser(reader);
			}catch(System.Exception ex){
				// Any failure to open the PDF is rethrown as ExcpetionPDFReadPermission carrying
				// only the original message.
				throw new ExcpetionPDFReadPermission(ex.Message);
			}
		
			int totalPageNum = reader.NumberOfPages;
			Dictionary<int, int> pageList = null;
			if(bCustomPageRange)
			{
				pageList = new Dictionary<int, int>();
				foreach(object o in customPageList)
				{
					PageRangePair pair = (PageRangePair)o;
					// Spans that start before page 1 or after the last page are ignored; an end of
					// -1 means the last page, and larger ends are clamped. Trace on 6 pages with
					// "1-3;2-8;9": 1..3, then 2..6, and 9 is skipped, giving pages 1 to 6 once
					// each because the dictionary keys merge overlaps.
					if(pair.nStart > totalPageNum || pair.nStart <= 0)
					{
						continue;
					}
					
					if(pair.nEnd == -1)
					{
						pair.nEnd = totalPageNum;
					}
					
					if(pair.nEnd > totalPageNum){
						pair.nEnd = totalPageNum;
					}
					
					if(pair.nStart > pair.nEnd)
					{
						continue;
					}else if(pair.nStart == pair.nEnd)
					{
						pageList[pair.nStart] = pair.nStart;
					}else{
						for(int i = pair.nStart; i <= pair.nEnd; ++i){
							pageList[i] = i;
						}
					}
					
				}
				// When no page survives, only TotalPage is written and no page text.
				if(pageList.Count == 0)
				{
					bException = true;
				}
			}else if(bMultipleTimesPageRange && nMultipleNumber > totalPageNum){
				bException = true;
			}
			
			XmlWriterSettings infoStoreSettings = new XmlWriterSettings();
			infoStoreSettings.Indent = true;
			infoStoreSettings.CheckCharacters = false;
			infoStoreSettings.IndentChars = "    ";
			XmlWriter writer = XmlWriter.Create(dstpath, infoStoreSettings);
			writer.WriteStartElement("InfoStore");					
			writer.WriteElementString("TotalPage", totalPageNum.ToString());
			if(!bException)
			{
				for(int i = 1; i <= totalPageNum; ++i)
				{
					if(!IsExtractTextPages(i, totalPageNum, pageList))
					{
						continue;
					}
					
					writer.WriteStartElement(string.Format("Page{0}", i));
					writer.WriteStartElement("TextContents");
					writer.WriteString("\n");
					strategy = contentParser.ProcessContent(i, new SimpleTextExtractionStrategy());
					StringBuilder sbContent = new StringBuilder(strategy.GetResultantText());
					// Characters below 0x20 other than tab, LF and CR are not allowed in XML 1.0,
					// so they are replaced with spaces before writing.
					for (int j = 0; j < sbContent.Length; ++j)
					{
						if (sbContent[j] <= 0x1F                 //低32位控制符
						&& (sbContent[j] != '\t' && sbContent[j] != '\n' && sbContent[j] != '\r'))
						{
							sbContent[j] = ' ';
						}
					}
					writer.WriteString(sbContent.ToString());
					writer.WriteString("\n");
					writer.WriteEndElement();
					writer.WriteEndElement();						
				}
			}
			writer.WriteEndElement();
			writer.Flush();
			writer.Close();
			reader.Close();
			// nResult is never changed, so the method returns 0 whenever it completes; failures
			// surface as exceptions.
			return nResult;
		}
		
		private void ConfigProperty()
		{
			bCustomPageRange = false;
			bEvenOrOddPageRange = false;
			bMultipleTimesPageRange = false;
			if(rangetype == PageRangeType.PageRangeType_Custom)
			{
				bCustomPageRange = true;
				customPageList = new ArrayList();
				int nStart = 0;
				int nEnd = 0;
				// Items are ';'-separated, each a single page such as "5" or a span such as "2-7".
				// An empty item, as from a trailing ';', makes int.Parse throw out of the
				// constructor. Only the first '-' splits, so "3--1" gives start 3 and end -1.
				string[] items = pagerange.Split(';');
				foreach(object o in items)
				{
					string range = (string)o;
					int flag = range.IndexOf('-');
					if(flag == -1)
					{
						nStart = int.Parse(range);
						nEnd = nStart;
					}else{
						string subStart = range.Substring(0, flag);
						string subEnd = range.Substring(flag + 1);
						nStart = int.Parse(subStart);
						nEnd = int.Parse(subEnd);
					}
					PageRangePair pair = new PageRangePair(nStart, nEnd);
					customPageList.Add(pair);
				}
			}else if(rangetype == PageRangeType.PageRangeType_EvenOrOdd)
			{
				bEvenOrOddPageRange = true;
				int flag = int.Parse(pagerange);
				// Only 1 selects even pages; any other integer selects odd ones.
				bEvenPage = (flag == 1);
			}else if(rangetype == PageRangeType.PageRangeType_MultipleTimes){
				bMultipleTimesPageRange = true;
				int flag = int.Parse(pagerange);
				// N below 2 is raised to 2, so "0" or "1" still mean every second page.
				if(flag < 2)
				{
					nMultipleNumber = 2;
				}else{
					nMultipleNumber = flag;
				}
			}
		}
		
		private bool IsExtractTextPages(int nPageIndex, int nTotalNum, Dictionary<int, int> pageList)
		{
			bool ret = false;
			// Custom mode accepts pages present as keys in pageList; a null list accepts nothing.
			if(bCustomPageRange)
			{
				if(pageList != null)
				{
					if(pageList.ContainsKey(nPageIndex))
					{
						ret = true;
					}
				} 
			}else if(bEvenOrOddPageRange)
			{
				if(bEvenPage)
				{
					if(nPageIndex %2 == 0)
					{
						return true;
					}
				}else{
					if(nPageIndex % 2 != 0)
					{
						return true;
					}
				}	
			}else if(bMultipleTimesPageRange)
			{
				// Accepts page numbers divisible by N, e.g. N=3 on 10 pages gives pages 3, 6 and
				// 9.
				if(nPageIndex % nMultipleNumber == 0)
				{
					return true;
				}
			}
			// When no mode flag is set, every page is rejected.
			return ret;
		}
	}
}
