/*
 * Reads a PDF with iTextSharp's PdfReader and turns what it finds into XML-style text: the
 * version, the page count, the document info entries, the XMP metadata, and per-page size,
 * rotation, boxes and pre-separation data. PDFInfoReader fills one PageInfo per physical page into
 * a PageInfoCollection, keyed by 1-based page number. It also maps each page's original indirect
 * reference string back to that number, so that ParseLogicPage and GetSeparatedLogicPage can turn
 * a separation page array into page numbers and group those pages into LogicPage objects. The
 * path, reader and Create entry points gather everything through GetPdfPageInfo, while the XmlNode
 * constructor gathers only what the FileName attributes request. The Get methods then read the
 * fields those paths left behind.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Xml;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// 单页信息对象
    /// </summary>
    public class PageInfo
    {
        public int nPageIndex;		// 页面编号
        public int nRotation;		// 页面旋转信息
        public float fWidth;			// 页面宽度信息
        public float fHeight;			// 页面高度信息
        

        /// <summary>
        /// These four values are copied from reader.GetPageSize, not from mediabox_rect. The five
        /// Rectangle fields below hold the GetBoxSize results, and ToString leaves out any box that
        /// is still null.
        /// </summary>
        public float fTop;			// mediabox等盒子边框信息
        public float fLeft;
        public float fBottom;
        public float fRight;

        public bool bPreseparated; //是否为分色页面
        public string strDeviceColorant; //分色名称
        public Rectangle mediabox_rect; // mediabox(媒体信息)等盒子信息,类型是Rectangle
        public Rectangle cropbox_rect;  // 裁切盒信息
        public Rectangle trimbox_rect;  // 页面盒子信息
        public Rectangle artbox_rect;   // 艺术盒信息
        public Rectangle bleedbox_rect; // 出血盒信息 

        /// <summary>
        /// Leaves all five box rectangles null, so ToString writes no box elements until a caller
        /// assigns them.
        /// </summary>
        public PageInfo()
        {
            nPageIndex = 0;
            nRotation = 0;
            fWidth = 0; 
            fHeight = 0; 
            fTop = 0; 
            fLeft = 0;
            fBottom = 0; 
            fRight = 0;
            bPreseparated = false;
            strDeviceColorant = "";
        }

        /// <summary>
        /// Writes a Page start tag carrying every scalar field, then one child element for each box
        /// that is not null, then the closing tag. For example, a page with only a media box and
        /// bPreseparated true gives preseparated="1", one mediabox element and then &lt;/Page&gt;.
        /// Field values are inserted exactly as they are formatted.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            buf.Append("<Page");
            buf.AppendFormat(" index=\"{0}\"", this.nPageIndex);
            buf.AppendFormat(" rotation=\"{0}\"", this.nRotation);
            buf.AppendFormat(" width=\"{0}\"", this.fWidth);
            buf.AppendFormat(" height=\"{0}\"", this.fHeight);
            buf.AppendFormat(" top=\"{0}\"", this.fTop);
            buf.AppendFormat(" left=\"{0}\"", this.fLeft);
            buf.AppendFormat(" bottom=\"{0}\"", this.fBottom);
            buf.AppendFormat(" right=\"{0}\"", this.fRight);
            buf.AppendFormat(" preseparated=\"{0}\"", (this.bPreseparated ? 1 : 0));
            buf.AppendFormat(" devicecolorant=\"{0}\"", this.strDeviceColorant);
            buf.AppendFormat(">\n");
            String strTemp;

            int nMediaValue = 0;
            int nCropValue = 0;
            int nTrimValue = 0;
            int nArtValue = 0;
            int nBleedValue = 0;

            // Each flag becomes 1 only for a present box, and the blocks below test these flags to
            // decide which elements to emit.
            if (mediabox_rect != null)
                nMediaValue = 1;
            if (cropbox_rect != null)
                nCropValue = 1;
            if (trimbox_rect != null)
                nTrimValue = 1;
            if (artbox_rect != null)
                nArtValue = 1;
            if (bleedbox_rect != null)
                nBleedValue = 1;

            if (nMediaValue==1)
            {	// MediaBox
                strTemp = string.Format("<mediabox top=\"{0}\" left=\"{1}\" bottom=\"{2}\" right=\"{3}\"></mediabox>\n", mediabox_rect.Top, mediabox_rect.Left, mediabox_rect.Bottom, mediabox_rect.Right);
                buf.Append(strTemp);
            }

            if (nCropValue == 1)
            {	// CropBox
                strTemp = string.Format("<cropbox top=\"{0}\" left=\"{1}\" bottom=\"{2}\" right=\"{3}\"></cropbox>\n", cropbox_rect.Top, cropbox_rect.Left, cropbox_rect.Bottom, cropbox_rect.Right);
                buf.Append(strTemp);
            }

            if (nTrimValue == 1)
            {   // TrimBox
                strTemp = string.Format("<trimbox top=\"{0}\" left=\"{1}\" bottom=\"{2}\" right=\"{3}\"></trimbox>\n", trimbox_rect.Top, trimbox_rect.Left, trimbox_rect.Bottom, trimbox_rect.Right);
                buf.Append(strTemp);
            }

            if (nArtValue == 1)
            {	// ArtBox
                strTemp = string.Format("<artbox top=\"{0}\" left=\"{1}\" bottom=\"{2}\" right=\"{3}\"></artbox>\n", artbox_rect.Top, artbox_rect.Left, artbox_rect.Bottom, artbox_rect.Right);
                buf.Append(strTemp);
            }

            if (nBleedValue == 1)
            {	// BleedBox
                strTemp = string.Format("<bleedbox top=\"{0}\" left=\"{1}\" bottom=\"{2}\" right=\"{3}\"></bleedbox>\n", bleedbox_rect.Top, bleedbox_rect.Left, bleedbox_rect.Bottom, bleedbox_rect.Right);
                buf.Append(strTemp);
            }

            buf.Append("</Page>\n");

            return buf.ToString();
        }
    }

    /// <summary>
    /// PDF文档页面信息集合
    /// </summary>
    public class PageInfoCollection
    {
        /// <summary>
        /// PageInfoCollection.ToString emits the pages in this dictionary's enumeration order.
        /// Dictionary.Add throws ArgumentException if the same page number is added twice.
        /// </summary>
        public Dictionary<int,PageInfo> dict;//键编号，值：页面信息做。页数从1开始
        /// <summary>
        /// The key is PrIndirectReference.ToString() of the page's original reference. A second
        /// page with the same string would make Add throw ArgumentException.
        /// </summary>
        public Dictionary<string,int> pageInRefDict; //将重复间接引用的索引，作为键；页数(从1开始为值)
        
        public PageInfoCollection()
        {
            dict = new Dictionary<int, PageInfo>();
		    pageInRefDict = new Dictionary<string, int>();
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("<PageInfo>\n");
            foreach (KeyValuePair<int, PageInfo> kvPair in dict)
            {
                buf.Append(kvPair.Value.ToString());
            }
            buf.Append("</PageInfo>\n");

            return buf.ToString();
        }
    }


    /// <summary>
    /// 逻辑上页面信息,includes composite page or separation pages
    /// </summary>
    public class LogicPage
    {
        /// <summary>
        /// LogicPage groups either one ordinary page or a set of pre-separated physical pages under
        /// one logical number that starts at 1.
        /// </summary>
        private int nLogicPageIndex;    //页面编号
		private bool bSeparated;	//是否分色
        
        private PageInfo comPage; //常规物理页

		/// <summary>
		/// As filled by GetSeparatedLogicPage, the keys are the physical page numbers of the
		/// separation pages, and the values are those pages' PageInfo objects from
		/// PageInfoCollection.dict.
		/// </summary>
		private Dictionary<int,PageInfo> sepPagesDict; //分色物理页,其键为分色后页面编号(从1开始)，值为分色物理页面
        
        /// <summary>
        /// Leaves the index at 0, the separated flag false, and both the page and the dictionary
        /// null. Callers set them through the properties.
        /// </summary>
        public LogicPage()
        {
        }

        /// <summary>
        /// The seppagenum attribute counts separation pages only when the page is separated, and is
        /// 0 otherwise. An unseparated LogicPage needs ComPageInfo set, because comPage.ToString()
        /// is called on it directly.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            
            int nTempPageNum = 0;
            if (bSeparated)
                nTempPageNum = SepPageInfoDict.Count;
            else
                nTempPageNum = 0;
		
            string strTemp = string.Format("<LogicPage logicpageindex=\"{0}\" seppagenum=\"{1}\">\n", this.nLogicPageIndex, nTempPageNum);
            buf.Append(strTemp);
            
            if (bSeparated)
            {
                foreach (KeyValuePair<int, PageInfo> kvPair in SepPageInfoDict)
                {
                    buf.Append(kvPair.Value.ToString());
                }
            }
            else
            {
                buf.Append(comPage.ToString());
            }

            buf.Append("</LogicPage>\n");

            return buf.ToString();
        }

        public int LogicPageIndex
        {
            get { return this.nLogicPageIndex; }
            set { this.nLogicPageIndex = value; }
        }

        public bool IsSeparated
        {
            get {return this.bSeparated; }
            set { this.bSeparated = value; }
        }

        public PageInfo ComPageInfo
        {
            get { return this.comPage; }
            set { this.comPage = value; }
        }

        /// <summary>
        /// Returns 0 when the dictionary is null, which is how GetLogicPage builds pages for
        /// documents without separations.
        /// </summary>
        public int SepPageNum
        {
            get {
                if (SepPageInfoDict == null)
                    return 0;
                
                return SepPageInfoDict.Count; 
            }
        }

        public Dictionary<int,PageInfo> SepPageInfoDict
        {
            get { return this.sepPagesDict; }
            set { this.sepPagesDict = value; }
        }
        
    }

    /// <summary>
    /// Holds one document's extracted data in private fields. A constructor or Create fills the
    /// fields, and the query methods read them afterwards.
    /// </summary>
    public class PDFInfoReader
    {
		// PDF文档路径
		private string strPDFFilePath;
		// PDF文档打开密码
		private string strPassword;
        // 输出文件路径
		private string dstpath;
        // pdf minor版本号
		private int minorversion;
        // PDF文档总页数
		private int nTotalPage;

        // 是否查询文档属性,true:查询, false:不查询
		private bool bQueryDocInfo;
		/// <summary>
		/// Stays null in the XmlNode path unless docinfo="1" is requested, and GetInfoXml skips it
		/// when it is null.
		/// </summary>
		private DocInfo docInfo;
		

		// 是否查询文档Metadata,true:查询, false:不查询
		private bool bQueryMetaData;
		/// <summary>
		/// In the XmlNode path this starts as "", but the other paths leave it null until the
		/// reader returns a metadata stream.
		/// </summary>
		private string xmlMetaData;

		// 查询单页信息，单页编号
		private bool bQuerySinglePage;
		/// <summary>
		/// Is only set when the requested page number does not exceed nTotalPage.
		/// </summary>
		private int nSinglePageIndex;


		// 查询所有页信息
		private bool bQueryAllPage;
		/// <summary>
		/// Is null until page data is gathered. GetAllPageInfo, GetPageSize and GetPageInfo
		/// dereference it without checking.
		/// </summary>
		private PageInfoCollection pageInfoCollect;

        //是否存在合成页，true：存在
        private bool bCompositePageExist;	
        //是否存在分色页，true：存在
		private bool bPresparatedPageExist;

		// 将间接引用，整理为逻辑页。数字为逻辑页的索引，而且是为逻辑页建立索引，从1开始
		private Dictionary<int,LogicPage> logicPageCollect;

		/// <summary>
		/// Leaves every field at its default, so Create must run before any query method.
		/// </summary>
		public PDFInfoReader()
		{
		}

		/// <summary>
		/// 最初的使用： 指明PDF文档路径，查询以下数据
		/// 1）PDF版本、
		/// 2）PDF总页数
		/// 3）PDF文档属性（docinfo）
		/// 4）每一页信息(mediabox属性)，可自动以查询除mediabox属性之外的信息
		/// </summary>
		/// <param name="strPDFFile"> PDF文档路径</param>
		/// <param name="strPassword">PDF文档打开密码</param>
		public PDFInfoReader(string strPDFFile,string strPassword)
		{
		    // The password argument is only used to open the document here. It is not stored.
		    strPDFFilePath = strPDFFile;

		    PdfReader reader=null;
            try
            {
                // A null password makes this Length call throw inside the try block, so the caller
                // sees it as ExcpetionPDFReadPermission. The password is UTF-8 encoded and passed
                // as the owner password.
                if (strPassword.Length > 0)
                {
                    //ownerPassworld传值
                    reader = new PdfReader(strPDFFilePath, Encoding.UTF8.GetBytes(strPassword));
                }
                else
                {
                    reader = new PdfReader(strPDFFilePath);
                }
            }
            catch (Exception e)
            {
                // Any opening failure, including a missing file, is rethrown with only the
                // original message.
                throw new ExcpetionPDFReadPermission(e.Message);
            }           

		    // Must run before Close, because it reads the info, the metadata and every page from
		    // the open reader.
		    GetPdfPageInfo(reader);

		    reader.Close();
		}

        /// <summary>
        /// 结构化查询PDF文档
        /// </summary>
        /// <param name="reader"></param>
        public PDFInfoReader(PdfReader reader)
        {
	        // This constructor never closes the reader, so the caller keeps ownership of it.
	        GetPdfPageInfo(reader);
        }

		/// <summary>
		/// 作为插件，实现相应的插件功能. 在Server工作的时候，需要调用
		/// </summary>
		/// <param name="root"></param>
		/// 程序输入参数
		/// <FileName path="input/path.pdf" password="111111" dstpath="output.xml" docinfo="1" metainfo="1" selectedpageinfo="2" allpageinfo="0"/>
		public PDFInfoReader(XmlNode root)
		{
			// Resets every field before parsing, so a flag that is missing from the XML leaves its
			// query switched off.
			strPDFFilePath = "";
			strPassword = "";
			dstpath = "";
			minorversion = 0;
			nTotalPage = 0;

			bQueryDocInfo = false;
			docInfo = null;

			bQueryMetaData = false;
			xmlMetaData = "";

			bQuerySinglePage = false;
			nSinglePageIndex = 0;

			bQueryAllPage = false;
			pageInfoCollect = null;

            bCompositePageExist = false;
            bPresparatedPageExist = false;

			// 解析XML. root为gs的input xml格式，不是输出格式
			// 文件信息
			XmlNode fileNode = root["FileName"];
			// root["FileName"] returns the first child element with that name, or null when there
			// is none.
			if(fileNode == null){
				throw (new Exception("PDFInfoReader: FileName Node is empty\n"));
			}
			XmlElement fileAttr = (XmlElement)fileNode;
			if(fileAttr.HasAttribute("path"))
				strPDFFilePath = fileAttr.GetAttribute("path");

			// When no path attribute is present, strPDFFilePath stays "", and File.Exists returns
			// false for it, so this throws.
			if(!System.IO.File.Exists(strPDFFilePath)){
				throw (new Exception("PDFInfoReader: pdf file is not exist\n"));
			}

			if(fileAttr.HasAttribute("password"))
				strPassword = fileAttr.GetAttribute("password");

			if(fileAttr.HasAttribute("dstpath"))
				dstpath = fileAttr.GetAttribute("dstpath");

			// 加载PDF文档
			//看strPassword是否为null.PdfReader 可能是不支持为null的密码实参
			PdfReader reader=null;
			try
            {
				// Same opening rule as the path constructor: a non-empty password is UTF-8 encoded
				// and passed as the owner password, and failures are wrapped in
				// ExcpetionPDFReadPermission.
				if (strPassword.Length > 0)
				{
					//ownerPassworld传值
					reader = new PdfReader(strPDFFilePath, Encoding.UTF8.GetBytes(strPassword));
				}
				else
				{
					reader = new PdfReader(strPDFFilePath);
				}
            }
			catch (Exception e)
            {
                throw new ExcpetionPDFReadPermission(e.Message);
            }

			// 查询PDFMinor版本信息
			string strVersion = new string(reader.PdfVersion, 1);
			// PdfVersion is a single character. For example, '4' becomes the string "4" and then
			// 4, and GetPDFVersion later rebuilds "1.4".
			minorversion = int.Parse(strVersion);
			
			// 查询PDF总页数
			nTotalPage = reader.NumberOfPages;

			// 查询PDF文档属性
			if(fileAttr.HasAttribute("docinfo"))
			{
				string strTemp = fileAttr.GetAttribute("docinfo");
				// int.Parse throws FormatException for non-numeric text. Any number other than 1
				// leaves the query off.
				int nTemp = int.Parse(strTemp);
				bQueryDocInfo = (nTemp == 1) ? true:false;
			}

			// 查询PDF文档的Metadata信息
			if(fileAttr.HasAttribute("metainfo"))
			{
				string strTemp = fileAttr.GetAttribute("metainfo");
				int nTemp = int.Parse(strTemp);
				bQueryMetaData = (nTemp == 1) ? true:false;
			}

			// 查询PDF文档的单页信息
			if(fileAttr.HasAttribute("selectedpageinfo"))
			{
				// A value above the page count disables the single-page query. For example, with 3
				// pages, "5" gives false and "2" selects page 2. No lower bound is checked here.
				string strTemp = fileAttr.GetAttribute("selectedpageinfo");
				int nTemp = int.Parse(strTemp);
				if (nTemp > nTotalPage)
					bQuerySinglePage = false;
				else
				{
					nSinglePageIndex = nTemp;
					bQuerySinglePage = true;
				}
			}

			// 查询PDF文档的所有页面信息
			if(fileAttr.HasAttribute("allpageinfo")){
				string strTemp = fileAttr.GetAttribute("allpageinfo");
				int nTemp = int.Parse(strTemp);
				bQueryAllPage = (nTemp == 1) ? true:false;

				// allpageinfo="1" takes precedence over selectedpageinfo, so at most one of the
				// two page branches below runs.
				if(bQueryAllPage){
					bQuerySinglePage = false;
				}
			}
			
			int i;

			// 提取PDF文档属性
			if(bQueryDocInfo)
			{
				// Each entry defaults to "" so that a missing key still yields an empty value in
				// DocInfo.
				string strTitle = "";
				string strAuthor = "";
				string strSubject = "";
				string strKeywords = "";
				string strCreator = "";
				string strProducer = "";
				string strCreationDate = "";
				string strModDate = "";
				string strTrapped = "";

				// Each key is read in its own try block, so a failure on one entry does not lose
				// the others. Exceptions are swallowed and that entry keeps "".
				try
				{
					if (reader.Info.ContainsKey("Title") == true)
					{
						strTitle = reader.Info["Title"];
					}
				}
				catch(Exception expTitle)
				{
					string exception = expTitle.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("Author") == true)
					{
						strAuthor = reader.Info["Author"];
					}
				}
				catch(Exception expAuthor)
				{
					string exception = expAuthor.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("Subject") == true)
					{
						strSubject = reader.Info["Subject"];
					}
				}
				catch(Exception expSubject)
				{
					string exception = expSubject.Message; 
				}
				
				try
				{
					if (reader.Info.ContainsKey("Keywords") == true)
					{
						strKeywords = reader.Info["Keywords"];
					}
				}
				catch(Exception expKeywords)
				{
					string exception = expKeywords.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("Creator") == true)
					{
						strCreator = reader.Info["Creator"];
					}
				}
				catch(Exception expCreator)
				{
					string exception = expCreator.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("Producer") == true)
					{
						strProducer = reader.Info["Producer"];
					}
				}
				catch(Exception expProducer)
				{
					string exception = expProducer.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("CreationDate") == true)
					{
						strCreationDate = reader.Info["CreationDate"];
					}
				}
				catch(Exception expCreationDate)
				{
					string exception = expCreationDate.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("ModDate") == true)
					{
						strModDate = reader.Info["ModDate"];
					}
				}
				catch(Exception expModDate)
				{
					string exception = expModDate.Message; 
				}

				try
				{
					if (reader.Info.ContainsKey("Trapped") == true)
					{
						strTrapped = reader.Info["Trapped"];
					}
					// A missing or empty Trapped entry becomes "NotExist". The chain below does
					// not match it, so it ends up as DocInfo.Trapped_NotExist.
					if (strTrapped == null || strTrapped.Length < 1) 
					{
						strTrapped = "NotExist";
					}
				}
				catch(Exception expTrapped)
				{
					string exception = expTrapped.Message; 
				}

				docInfo = new DocInfo();
				docInfo.strTitle = strTitle;
				docInfo.strAuthor = strAuthor;
				docInfo.strSubject = strSubject;
				docInfo.strKeywords = strKeywords;
				docInfo.strCreator = strCreator;
				docInfo.strProducer = strProducer;
				docInfo.strCreationDate = strCreationDate;
				docInfo.strModDate = strModDate;
				string tempTrapped = strTrapped;
				// Only exact, case-sensitive "False", "True" or "Unknown" map to their constants.
				// Any other string of two or more characters maps to Trapped_NotExist.
				if (null != tempTrapped && tempTrapped.Length > 1)
				{
					if (tempTrapped.CompareTo("False") == 0)
					{
						// 0 False
						docInfo.nTrapped = DocInfo.Trapped_False;
					}
					else if (tempTrapped.CompareTo("True") == 0)
					{
						// 1 True
						docInfo.nTrapped = DocInfo.Trapped_True;
					}
					else if (tempTrapped.CompareTo("Unknown") == 0)
					{
						// 2 Unknown
						docInfo.nTrapped = DocInfo.Trapped_Unknown;
					}
					else
					{
						// -1 : Not Exist
						docInfo.nTrapped = DocInfo.Trapped_NotExist;
					}
				}

			}

			// 提取metadata的信息
			if(bQueryMetaData)
			{
				// Metadata is null when the reader returns no metadata stream, and xmlMetaData
				// then stays "".
				byte[] temp = reader.Metadata;
				if(temp != null)
				{
					xmlMetaData = System.Text.Encoding.UTF8.GetString(temp);
				}
			}

			// 提取单页信息
			if (bQuerySinglePage)
			{
				// The single-page branch creates a collection that holds just one PageInfo and one
				// reference entry.
				pageInfoCollect = new PageInfoCollection();

				int nRotation = reader.GetPageRotation(nSinglePageIndex);
				
                bool bSeparatedPage = reader.GetPagePreSeparation(nSinglePageIndex);
                string strDeviceColorant = reader.GetPagePreSeparationName(nSinglePageIndex);
				

				// GetPageSize here ignores rotation. The public GetPageSize and GetLogicPageSize
				// swap width and height later for 90 and 270.
				Rectangle rect = reader.GetPageSize(nSinglePageIndex);
				PageInfo pageinfo = new PageInfo();
				pageinfo.nPageIndex = nSinglePageIndex;
				pageinfo.nRotation = nRotation;
				pageinfo.fWidth = rect.Width;
				pageinfo.fHeight = rect.Height;
				pageinfo.fTop = rect.Top;
				pageinfo.fLeft = rect.Left;
				pageinfo.fBottom = rect.Bottom;
				pageinfo.fRight = rect.Right;
				pageinfo.bPreseparated = bSeparatedPage;
				pageinfo.strDeviceColorant = strDeviceColorant;

				
                // The box kind is passed as a name string to GetBoxSize, and the result is stored
                // as returned.
                pageinfo.mediabox_rect = reader.GetBoxSize(nSinglePageIndex, "media");
                pageinfo.cropbox_rect = reader.GetBoxSize(nSinglePageIndex, "crop");
                pageinfo.trimbox_rect = reader.GetBoxSize(nSinglePageIndex, "trim");
                pageinfo.artbox_rect = reader.GetBoxSize(nSinglePageIndex, "art");
                pageinfo.bleedbox_rect = reader.GetBoxSize(nSinglePageIndex, "bleed");

                // Each page sets exactly one of the two document-wide flags, so a mixed document
                // ends with both true.
                if(bSeparatedPage)
                    bPresparatedPageExist = true;
                else
                    bCompositePageExist = true;

				pageInfoCollect.dict.Add(nSinglePageIndex, pageinfo);

				// 收集Page的间接引用
				PrIndirectReference pageInRef = reader.GetPageOrigRef(nSinglePageIndex);
				
				// This branch stops without calling ParseLogicPage, so logicPageCollect stays null
				// even when this page is pre-separated.
				pageInfoCollect.pageInRefDict.Add(pageInRef.ToString(), nSinglePageIndex);
			}
			else if(bQueryAllPage)
			{
				pageInfoCollect = new PageInfoCollection();

				// Physical pages are numbered from 1 to nTotalPage inclusive, which matches
				// PdfReader's page numbering.
				for(i=1; i <= nTotalPage; i++)
				{
				    int nRotation = reader.GetPageRotation(i);

                    bool bSeparatedPage = reader.GetPagePreSeparation(i);
                    string strDeviceColorant = reader.GetPagePreSeparationName(i);
					

					Rectangle rect = reader.GetPageSize(i);

					PageInfo pageinfo = new PageInfo();
					pageinfo.nPageIndex = i;
					pageinfo.nRotation = nRotation;
					pageinfo.fWidth = rect.Width;
					pageinfo.fHeight = rect.Height;
					pageinfo.fTop = rect.Top;
					pageinfo.fLeft = rect.Left;
					pageinfo.fBottom = rect.Bottom;
					pageinfo.fRight = rect.Right;
					pageinfo.bPreseparated = bSeparatedPage;
					pageinfo.strDeviceColorant = strDeviceColorant;

	    
                    pageinfo.mediabox_rect = reader.GetBoxSize(i, "media");
                    pageinfo.cropbox_rect = reader.GetBoxSize(i, "crop");
                    pageinfo.trimbox_rect = reader.GetBoxSize(i, "trim");
                    pageinfo.artbox_rect = reader.GetBoxSize(i, "art");
                    pageinfo.bleedbox_rect = reader.GetBoxSize(i, "bleed");

                    if (bSeparatedPage)
                        bPresparatedPageExist = true;
                    else
                        bCompositePageExist = true;

                    if (bSeparatedPage)
                        bPresparatedPageExist = true;
                    else
                        bCompositePageExist = true;

					pageInfoCollect.dict.Add(i, pageinfo);

					// 收集Page的间接引用
					PrIndirectReference pageInRef = reader.GetPageOrigRef(i);
				
					pageInfoCollect.pageInRefDict.Add(pageInRef.ToString(), i);
				}

				// Runs after the loop because GetSeparatedLogicPage resolves references through
				// pageInRefDict, which must contain every page by then.
				if (bPresparatedPageExist)
				{
					ParseLogicPage(reader);
				}
			}
			

			// 关闭PDF文档
			reader.Close();
		}

		// PDF文档创建操作
		public int Create(string strPDFFile,string strPassword)
		{
			// Unlike the constructors, Create reports an opening failure by returning -1 instead
			// of throwing. Failures inside GetPdfPageInfo still propagate.
			int nRetCode = 0;
			PdfReader reader = null;
			
			try
			{
				if (strPassword.Length > 0)
                {
                    //ownerPassworld传值
                    reader = new PdfReader(strPDFFile, Encoding.UTF8.GetBytes(strPassword));
                }
                else
                {
                    reader = new PdfReader(strPDFFile);
                }

			}
			catch (Exception e)
			{
				// AutoFlush makes the traced message reach the listeners immediately.
				System.Diagnostics.Trace.AutoFlush=true;
				System.Diagnostics.Trace.Indent();
				System.Diagnostics.Trace.WriteLine(e.Message);
				System.Diagnostics.Trace.Unindent();
				return -1;
			}
			GetPdfPageInfo(reader);

			reader.Close();
			return nRetCode;
		}

		// PDF文档关闭操作
		public int Close()
		{
			// Returns 0 and does nothing else. Every path that opens a reader has already closed
			// it.
			int nRetCode = 0;
			return nRetCode;
		}

      	/// <summary>
      	/// Gathers everything with no request flags: version, page count, document info, metadata,
      	/// every page, and the logical pages when separations exist.
      	/// </summary>
      	public void GetPdfPageInfo(PdfReader reader)
		{
            // 默认设置不存在合成页以及分色页
		    bCompositePageExist = false;
		    // The flags are reset here so that the page loop alone decides them for this reader.
		    bPresparatedPageExist = false;

			// 查询PDFMinor版本信息
			string strVersion = new string(reader.PdfVersion, 1);
			minorversion = int.Parse(strVersion);

			// 查询PDF总页数
			nTotalPage = reader.NumberOfPages;

			// 初始化PDF的文档属性
			docInfo = new DocInfo();
		    
			// 提取PDF文档属性
				try
				{
					if (reader.Info.ContainsKey("Title") == true)
					{
						docInfo.strTitle = reader.Info["Title"];
					}
				}
				catch(Exception expTitle)
				{
					string exception = expTitle.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Title not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("Author") == true)
					{
						docInfo.strAuthor = reader.Info["Author"];
					}
				}
				catch(Exception expAuthor)
				{
					string exception = expAuthor.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Author not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("Subject") == true)
					{
						docInfo.strSubject = reader.Info["Subject"];
					}
				}
				catch(Exception expSubject)
				{
					string exception = expSubject.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Subject not exist");
				}
				
				try
				{
					if (reader.Info.ContainsKey("Keywords") == true)
					{
						docInfo.strKeywords = reader.Info["Keywords"];
					}
				}
				catch(Exception expKeywords)
				{
					string exception = expKeywords.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Keywords not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("Creator") == true)
					{
						docInfo.strCreator = reader.Info["Creator"];
					}
				}
				catch(Exception expCreator)
				{
					string exception = expCreator.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Creator not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("Producer") == true)
					{
						docInfo.strProducer = reader.Info["Producer"];
					}
				}
				catch(Exception expProducer)
				{
					string exception = expProducer.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Producer not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("CreationDate") == true)
					{
						docInfo.strCreationDate = reader.Info["CreationDate"];
					}
				}
				catch(Exception expCreationDate)
				{
					string exception = expCreationDate.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::CreationDate not exist");
				}

				try
				{
					if (reader.Info.ContainsKey("ModDate") == true)
					{
						docInfo.strModDate = reader.Info["ModDate"];
					}
				}
				catch(Exception expModDate)
				{
					string exception = expModDate.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::ModDate not exist");
				}
				
				string strTrapped = "";
				try
				{
					if (reader.Info.ContainsKey("Trapped") == true)
					{
						strTrapped = reader.Info["Trapped"];
					}
				}
				catch(Exception expTrapped)
				{
					string exception = expTrapped.Message; 
					System.Diagnostics.Trace.WriteLine("DocInfo::Trapped not exist");
				}

				// Unlike the XmlNode path, a missing or empty Trapped entry skips this block
				// entirely, so nTrapped keeps whatever value the new DocInfo started with.
				if (null != strTrapped && strTrapped.Length > 1)
				{
					if (strTrapped.CompareTo("False") == 0)
					{
						// 0 False
						docInfo.nTrapped = DocInfo.Trapped_False;
					}
					else if (strTrapped.CompareTo("True") == 0)
					{
						// 1 True
						docInfo.nTrapped = DocInfo.Trapped_True;
					}
					else if (strTrapped.CompareTo("Unknown") == 0)
					{
						// 2 Unknown
						docInfo.nTrapped = DocInfo.Trapped_Unknown;
					}
					else
					{
						// -1 : Not Exist
						docInfo.nTrapped = DocInfo.Trapped_NotExist;
					}
				}

				// xmlMetaData is only overwritten when a stream exists. Otherwise it keeps its
				// previous value, which is null on a reader built by the path or PdfReader
				// constructor.
				byte[] temp = reader.Metadata;
				if(temp != null)
				{
					xmlMetaData = Encoding.UTF8.GetString(temp);
				}


				// 查询每一页的信息
				pageInfoCollect = new PageInfoCollection();
				// Same per-page extraction as the allpageinfo branch of the XmlNode constructor,
				// for every physical page.
				for(int i=1; i <= nTotalPage; i++)
				{
				    int nRotation = reader.GetPageRotation(i);

                    bool bSeparatedPage = reader.GetPagePreSeparation(i);
                    string strDeviceColorant = reader.GetPagePreSeparationName(i);
			
					Rectangle rect = reader.GetPageSize(i);

					PageInfo pageinfo = new PageInfo();
					pageinfo.nPageIndex = i;
					pageinfo.nRotation = nRotation;
					pageinfo.fWidth = rect.Width;
					pageinfo.fHeight = rect.Height;
					pageinfo.fTop = rect.Top;
					pageinfo.fLeft = rect.Left;
					pageinfo.fBottom = rect.Bottom;
					pageinfo.fRight = rect.Right;
					pageinfo.bPreseparated = bSeparatedPage;
					pageinfo.strDeviceColorant = strDeviceColorant;

                    pageinfo.mediabox_rect = reader.GetBoxSize(i, "media");
                    pageinfo.cropbox_rect = reader.GetBoxSize(i, "crop");
                    pageinfo.trimbox_rect = reader.GetBoxSize(i, "trim");
                    pageinfo.artbox_rect = reader.GetBoxSize(i, "art");
                    pageinfo.bleedbox_rect = reader.GetBoxSize(i, "bleed");

                    if (bSeparatedPage)
                        bPresparatedPageExist = true;
                    else
                        bCompositePageExist = true;

					// 添加页面
					pageInfoCollect.dict.Add(i, pageinfo);

					// 收集Page的间接引用
					PrIndirectReference pageInRef = reader.GetPageOrigRef(i);
				
					// Registering every page here lets ParseLogicPage find any page named in a
					// separation array.
					pageInfoCollect.pageInRefDict.Add(pageInRef.ToString(), i);
				}


                // 将所有的页面的分色页页面，分类为逻辑页
                if (bPresparatedPageExist)
                {
                    // ParseLogicPage only builds logicPageCollect while it is still null.
                    ParseLogicPage(reader);
                }
		}

		// 返回PDF的文档信息，形态为XML。 按照GS的约定，格式统一。
		public string GetInfoXml()
		{
			// Emits Info_PDF with Basic first, then DocInfo, PageInfo and the raw metadata text,
			// skipping whichever is null. The metadata is appended unchanged, not escaped or
			// re-parsed.
			StringBuilder buf = new StringBuilder();
            
            buf.Append("<Info_PDF>\n");

			// majorversion is always written as 1, and only the minor digit comes from the
			// document.
			buf.AppendFormat("<Basic majorversion=\"1\" minorversion=\"{0}\" pages=\"{1}\"></Basic>\n", minorversion, nTotalPage);
            
			if(docInfo != null){
				buf.Append(docInfo.ToString());
			}

			if(pageInfoCollect != null){
				buf.Append(pageInfoCollect.ToString());
			}

			if(xmlMetaData != null){
				buf.Append(xmlMetaData);
				buf.Append("\n");
			}

            buf.Append("</Info_PDF>\n");
			
			// 是否输出到文件, 便于调试：
            if (!string.IsNullOrEmpty(dstpath))
            {
                string fileName = dstpath;
                // Only the XmlNode constructor sets dstpath, so the other paths never write a
                // file. WriteAllText replaces any existing file.
                System.IO.File.WriteAllText(fileName, buf.ToString());
            }


			return buf.ToString();
		}

		// 返回PDF的Minor版本号
		public string GetPDFVersion()
		{
			// For example, a minorversion of 7 gives "1.7".
			string strVersion = string.Format("1.{0}", minorversion);
			return strVersion;
		}

		// 返回所有页面信息
		public Dictionary<int, PageInfo> GetAllPageInfo()
		{
			// Returns the live dictionary itself, so a caller's changes affect later queries and
			// GetInfoXml.
			return pageInfoCollect.dict;
		}

		// 返回文档信息
		public string GetDocInfo()
		{
			// Requires docInfo to have been built. In the XmlNode path that needs docinfo="1".
			return docInfo.ToString();
		}

		// 返回文档的Metadata
		public string GetMetaData()
		{
			return xmlMetaData;
		}

		/// <summary>
		/// Finds an rdf:Description by text search, not XML parsing. For strKey "k", it locates
		/// `&lt;rdf:Description rdf:about="k"`, moves past the next '&gt;', and returns the text up
		/// to the next `&lt;/rdf:Description&gt;`. An empty key returns "". If no closing tag
		/// follows, nEnd is -1 and Substring throws.
		/// </summary>
		public string GetXmlMetaData(string strKey)
		{
			string strXmpMetaValue = "";
			
			if(strKey.Length > 0)
			{
				string match1 = string.Format("<rdf:Description rdf:about=\"{0}\"", strKey);

				int nTemp = xmlMetaData.IndexOf(match1);
				if(nTemp != -1){
					nTemp += match1.Length;
					nTemp = xmlMetaData.IndexOf('>', nTemp);
					if(nTemp != -1){
						int nStart = nTemp + 1;
						int nEnd = xmlMetaData.IndexOf("</rdf:Description>", nTemp);
						strXmpMetaValue = xmlMetaData.Substring(nStart, nEnd - nStart);
					}
				}
			}

			return strXmpMetaValue;
		}

		// 作为程序接口， 返回PDF总页数. 必需的的(处理分色的数量变化问题)
		public int GetPageNum()
		{
			// Counts physical pages, so every separation page counts once. GetLogicPageNum gives
			// the grouped count.
			return nTotalPage;
		}

		// 作为程序接口， 返回页面宽度和高度. 注意Rotation发生变化时候的情况
		public int GetPageSize(int nPageNum, ref float fWidth, ref float fHeight, ref bool bPreseparatedPage)
		{
			int nRetCode = -1;
			// The dictionary indexer throws KeyNotFoundException for a page number that was not
			// gathered, rather than returning -1.
			PageInfo pageinfo = pageInfoCollect.dict[nPageNum];

			if(pageinfo != null){
				bPreseparatedPage = pageinfo.bPreseparated;
				fWidth = pageinfo.fWidth;
				fHeight = pageinfo.fHeight;
			
                // 修正：将rotation为90或者-90对应页面大小也进行修正判断
				// Rotation发生变化时候的情况
				if(pageinfo.nRotation == 90 || pageinfo.nRotation == 270){
					float fTemp = fWidth;
					fWidth = fHeight;
					fHeight = fTemp;
				}
				nRetCode = 0;
			}
			return nRetCode;
		}

		// 返回单页信息. xml， 如果不调整单页信息，单页信息直接取从文档信息中提取的属性
		public string GetPageInfo(int nPageNum)
		{
			return pageInfoCollect.dict[nPageNum].ToString();
		}

        // 获取逻辑PDF页数(因为分色文档，每个合成页会有分色页)，如果存在不存在分色那么页数和逻辑页相等。
        public int GetLogicPageNum()
        {
            // Example: page 1 is composite and pages 2 to 5 are separations listing each other.
            // ParseLogicPage then yields 2 logical pages, while nTotalPage is 5.
            if (!bPresparatedPageExist)
                return nTotalPage;

            return logicPageCollect.Count;
        }

        /// <summary>
        /// With separations, an index above the count returns null, and an index below 1 throws
        /// from the indexer. Without separations, a new LogicPage wrapping the physical page is
        /// built on each call.
        /// </summary>
        public LogicPage GetLogicPage(int nPageIndex)
        {
            if (bPresparatedPageExist)
            {
                if (nPageIndex > logicPageCollect.Count)
                    return null;
                return logicPageCollect[nPageIndex];
            }

            LogicPage logicPage = new LogicPage();
            logicPage.IsSeparated = false;
            logicPage.SepPageInfoDict = null;
            logicPage.LogicPageIndex = nPageIndex;
            logicPage.ComPageInfo = pageInfoCollect.dict[nPageIndex];

            return logicPage;
        }

        /// <summary>
        /// Same outputs and return codes as GetPageSize, but addressed by logical page. For a
        /// separated logical page, the size comes from the first entry of its separation
        /// dictionary, and the loop stops there.
        /// </summary>
        public int GetLogicPageSize(int nLogicPageNum, ref float fWidth, ref float fHeight, ref bool bPreseparatedPage)
        {
            int nRetCode = -1;

            if (bPresparatedPageExist)
            {
                if (nLogicPageNum > logicPageCollect.Count)
                    return -1;

                LogicPage logicPage = logicPageCollect[nLogicPageNum];
                if (logicPage == null)
                    return -1;

                foreach (KeyValuePair<int, PageInfo> kvPair in logicPage.SepPageInfoDict)
                {
                    PageInfo pageinfo = kvPair.Value;
                    if (pageinfo == null)
                        return -1;

                    if (pageinfo != null)
                    {
                        bPreseparatedPage = pageinfo.bPreseparated;
                        fWidth = pageinfo.fWidth;
                        fHeight = pageinfo.fHeight;

                        // 修正：将rotation为90或者-90对应页面大小也进行修正判断
                        // Rotation发生变化时候的情况
                        if (pageinfo.nRotation == 90 || pageinfo.nRotation == 270)
                        {
                            float fTemp = fWidth;
                            fWidth = fHeight;
                            fHeight = fTemp;
                        }
                        nRetCode = 0;
                        break;
                    }
                }
            }
            else
            {
                // Without separations, logical numbers equal physical numbers, so the page is read
                // directly.
                PageInfo pageinfo = pageInfoCollect.dict[nLogicPageNum];
                if (pageinfo != null)
                {
                    bPreseparatedPage = pageinfo.bPreseparated;
                    fWidth = pageinfo.fWidth;
                    fHeight = pageinfo.fHeight;

                    // 修正：将rotation为90或者-90对应页面大小也进行修正判断
                    // Rotation发生变化时候的情况
                    if (pageinfo.nRotation == 90 || pageinfo.nRotation == 270)
                    {
                        float fTemp = fWidth;
                        fWidth = fHeight;
                        fHeight = fTemp;
                    }
                    nRetCode = 0;
                }
             
            }

            return nRetCode;
        }

        /// <summary>
        /// GetLogicPage returns null for an index past the count, so the ToString call then throws.
        /// </summary>
        public string GetLogicPageInfo(int nPageIndex)
        {
            LogicPage logicPage = GetLogicPage(nPageIndex);
            return logicPage.ToString();
        }

        // 增加： 判断文档是否存在分色页
        public bool IsPreseparatedPageExist()
        {
            return bPresparatedPageExist;
        }

        // 增加： 判断文档是否存在合成页
        public bool IsCompositePageExist()
        {
            return bCompositePageExist;
        }

		// 将所有的页面信息解析为逻辑页面信息。
		private void ParseLogicPage(PdfReader reader)
		{
            // Walks the physical pages and numbers the logical pages consecutively from 1. A
            // composite page becomes its own logical page. The first unclaimed separated page
            // starts a new logical page that takes in every page listed in its separation array.
            if(logicPageCollect == null)
            {
                int nLogicPageNum = 1;
                logicPageCollect = new Dictionary<int, LogicPage>();
				
                // Only the keys are used. The value is always 1.
                Dictionary<int, int> sepPageIndexDict = new Dictionary<int, int>();	//key为分色页面编号，值默认为1；收集已经形成逻辑页的物理页面，避免重复

				foreach (KeyValuePair<int, PageInfo> kvPair in pageInfoCollect.dict)
				{
					PageInfo pageinfo = kvPair.Value;
					if(pageinfo.bPreseparated)
					{
						int nCurPageNum = pageinfo.nPageIndex;
						if(!sepPageIndexDict.ContainsKey(nCurPageNum))
						{
							LogicPage logicPage   = new LogicPage();
							logicPage.LogicPageIndex = nLogicPageNum;
							logicPage.IsSeparated = true;
							logicPage.ComPageInfo = null;
							// GetSeparatedLogicPage adds the group's pages to sepPageIndexDict, so
							// later members of the same group are skipped above.
							GetSeparatedLogicPage(reader, logicPage, nCurPageNum, sepPageIndexDict);
							logicPageCollect.Add(nLogicPageNum, logicPage);
							nLogicPageNum += 1;
						}
					}
					else
					{
						LogicPage logicPage = new LogicPage();
						logicPage.LogicPageIndex = nLogicPageNum;
						logicPage.ComPageInfo = pageinfo;
						logicPageCollect.Add(nLogicPageNum, logicPage);
						nLogicPageNum += 1;
					}
				}
            }

		}

		/// <summary>
		/// Turns the pre-separation page array of nFirstPageIndex into physical page numbers
		/// through pageInRefDict, then stores those pages in the logical page's dictionary in array
		/// order. An unknown reference throws KeyNotFoundException. A page already claimed by an
		/// earlier group makes sepPageDict.Add throw ArgumentException.
		/// </summary>
		private void GetSeparatedLogicPage(PdfReader reader, LogicPage logicPage, int nFirstPageIndex, Dictionary<int, int> sepPageDict) {
			Dictionary<int,PageInfo>  sepPageInfoDict = new Dictionary<int,PageInfo>();

			PdfArray pageArrary = reader.GetPagePreSeparationPageArray(nFirstPageIndex);
			System.Collections.ArrayList pageIndexArray = new System.Collections.ArrayList();

            PrIndirectReference obj;
			foreach(object pdfObject in pageArrary.ArrayList)
			{
				// Each array element is cast to PrIndirectReference. Any other object type throws
				// InvalidCastException.
				obj = (PrIndirectReference)pdfObject;

				int nPageIndex = pageInfoCollect.pageInRefDict[obj.ToString()];
				pageIndexArray.Add(nPageIndex);
			}

			// All references are resolved first, so a missing reference fails before anything is
			// added to sepPageDict.
			foreach(int nTempIndex in pageIndexArray)
			{
				PageInfo pageinfo = pageInfoCollect.dict[nTempIndex];
				sepPageDict.Add(nTempIndex, 1);
				sepPageInfoDict.Add(nTempIndex, pageinfo);
			}
			logicPage.SepPageInfoDict = sepPageInfoDict;
		}



	}
}
