/*
 * Builds a page model, a list of PageObj each holding flow areas of flow objects, either by
 * parsing a DocPage XML document or through BeginPage, BeginFlowArea, Add and End calls. It
 * renders that model to a PDF through iTextSharp and FlowAreaContainer, and Save writes the same
 * model back to DocPage XML. A separate streaming path (InitXml, the Xml-suffixed Begin, Add and
 * End methods, FinishXml, then SaveXml) writes DocPage XML straight from caller-supplied fragments
 * without building the model. Both paths share the default font, which every parsed or newly begun
 * page and flow object receives, so it has to be set before content is created. Methods report 0
 * for success and -1 for failure, with details sent to Trace.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using iTextSharp.text.pdf;
using System.IO;
using iTextSharp.text;
using System.Diagnostics;

namespace Beldevo.DocGenWrapper
{
    public class DocPageHelper
    {
        /// <summary>
        /// Default font handed to every page and flow object built from XML or by BeginPage;
        /// LoadXML replaces it from the root Font element before any page is parsed, and it stays
        /// null until a SetDefaultFont, InitXml or Save call assigns it.
        /// </summary>
        protected FontObj m_DeafultFontObj;
        /// <summary>
        /// Target of the Add methods, set by BeginFlowArea and cleared by EndFlowArea, so Add calls
        /// are only valid between those two.
        /// </summary>
        protected FlowAreaObj m_CurrentFlowAreaObj;
        /// <summary>
        /// Page that BeginFlowArea attaches new areas to; BeginPage sets it and EndPage clears it.
        /// </summary>
        protected PageObj m_CurrentPageObj;
        /// <summary>
        /// Pages in output order; the first one's size and margins are used to open the PDF
        /// document.
        /// </summary>
        protected List<PageObj> m_PageList;
        /// <summary>
        /// Caches passed to FlowAreaContainer on every add, so loaded images, opened PDF readers
        /// and imported page templates live as long as this helper and are shared by all pages and
        /// areas.
        /// </summary>
        protected Dictionary<string, iTextSharp.text.Image> m_ImageMapDict;
        protected Dictionary<string, PdfReader> m_PDFReaderMapDict;
        protected Dictionary<string, PdfTemplate> m_PDFPageNameMapDict;

        protected XmlWriter m_Xmlwriter; //文件流的方式生成Xml
        /// <summary>
        /// Buffer behind m_Xmlwriter on the streaming path; FinishXml decodes it into
        /// m_strXmlBuilder, which SaveXml writes to disk and then clears.
        /// </summary>
        private System.IO.MemoryStream m_InternalStream;
        protected StringBuilder m_strXmlBuilder;

        public DocPageHelper()
        {
            m_PageList = new List<PageObj>();
            m_ImageMapDict = new Dictionary<string, iTextSharp.text.Image>();
            m_PDFReaderMapDict = new Dictionary<string, PdfReader>();
            m_PDFPageNameMapDict = new Dictionary<string, PdfTemplate>();

            m_Xmlwriter = null;
            m_InternalStream = null;
            m_strXmlBuilder = null;
        }
      
        /// <summary>
        /// Reads the whole file as text and hands it to LoadXML; exceptions from opening or reading
        /// the file give -1, while parse and page failures are already turned into -1 inside
        /// LoadXML.
        /// </summary>
        public int Load(string strXmlFile)
        {
            int nRet = 0;

            try
            {
                using (StreamReader reader = new StreamReader(strXmlFile))
                {
                    string strData = reader.ReadToEnd();
                    nRet = LoadXML(strData);
                }
            }                                                    
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("LoadXML failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            }

            return nRet;
        }

        /// <summary>
        /// The parameter holds XML text, not a file path. Pages are appended to m_PageList, so
        /// loading twice accumulates both documents; when a page fails, the pages before it stay
        /// and the ones after it are never parsed.
        /// </summary>
        public int LoadXML(string strXmlFile)
        {
            int nRet = 0;

            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                // A null resolver keeps the document from fetching external DTDs or entities named
                // in the input.
                doc.XmlResolver = null;
                // Whitespace-only text is kept as nodes instead of being dropped, so spaces inside
                // text elements survive parsing.
                doc.PreserveWhitespace = true;
                doc.LoadXml(strXmlFile);
                XmlNode rootNode = doc.DocumentElement;
                // Any other root name rejects the input before the default font or the page list
                // is touched.
                if (rootNode.Name != "DocPage")
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("XML is not the DocPage");
                    Trace.Unindent();
                    return -1;
                }

                // The font is read first because ParsePage passes it to every page; with no Font
                // child, SelectSingleNode yields null and that null goes on to
                // FontObj.CreateFontObjFromXML.
                XmlNode fontNode = rootNode.SelectSingleNode("Font");
                this.SetDefaultFont(fontNode);
                XmlNodeList pageList = rootNode.SelectNodes("Page");
                // Stops at the first page that fails and returns its -1.
                foreach (XmlNode pageNode in pageList)
                {
                    nRet = this.ParsePage(pageNode);
                    if (nRet != 0)
                        break;
                }
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("LoadXML failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            }

            return nRet;
        }

        /// <summary>
        /// Renders every PageObj into one PDF file. Within a page, each flow area gets its own
        /// FlowAreaContainer that lays the area's objects into one or more templates of the area's
        /// size; physical PDF page i then receives template i of every area, so a page yields as
        /// many PDF pages as its longest area has templates. bTraceArea turns on area tracing for
        /// all pages, on top of each page's own IsTraceFlowArea flag.
        /// </summary>
        public int OutputFile(string strFileName, bool bTraceArea)
        {
            int nRet = 0;

            if (m_PageList.Count == 0) return -1;
            PageObj po = m_PageList[0];
            RectangleReadOnly pageSize = new RectangleReadOnly(po.PageWidth, po.PageHeight);
            // Page 0 only seeds the document; every page, the first included, sets its own size
            // and margins again before its NewPage.
            Document doc = new Document(pageSize, po.MarginLeft, po.MarginRight, po.MarginTop, po.MarginBottom);
            PdfWriter pdfWriter = PdfWriter.GetInstance(doc, new FileStream(strFileName, FileMode.Create));

            doc.Open();

            foreach (PageObj page in m_PageList)
            {
                // Set before NewPage so the page opened next takes this page's size and margins.
                doc.SetPageSize(new RectangleReadOnly(page.PageWidth, page.PageHeight));
                doc.SetMargins(page.MarginLeft, page.MarginRight, page.MarginTop, page.MarginBottom);
                doc.NewPage();
                List<FlowAreaContainer> listFlowArea = new List<FlowAreaContainer>();

                bool bTraceFlowArea = page.IsTraceFlowArea;
                //每个FlowArea先创建第一个FlowArea
                foreach (FlowAreaObj flowArea in page.FlowAreaList)
                {
                    // One container per flow area, created in FlowAreaList order, which the output
                    // loop below relies on when pairing them.
                    FlowAreaContainer container = new FlowAreaContainer(pdfWriter);
                    listFlowArea.Add(container);
                    bool traceArea = bTraceArea || bTraceFlowArea;
                    container.CreateNewFlowArea(flowArea.Width, flowArea.Height, traceArea);
                    foreach (IBaseFlowObj flowObj in flowArea.FlowObjList)
                    {
                        // AddFlowObj failures are only traced; the area is still flushed and
                        // output with whatever was added.
                        AddFlowObj(flowObj, container, pdfWriter);
                    }

                    // While FlushContents returns 2, another area of the same size is opened and
                    // flushed; the output loop below treats each entry of
                    // container.PDFTemplateList as one PDF page.
                    int nRetValue = container.FlushContents(false);
                    int nCount = 1; 
                    while (nRetValue == 2)
                    {
                        //再创建下一个FlowArea，累加进去
                        container.CreateNewFlowArea(flowArea.Width, flowArea.Height, traceArea);

                        nRetValue = container.FlushContents(false);
                        nCount++;

                        // nCount counts the first area as 1, so the loop breaks right after the
                        // eleventh area is flushed, and whatever is still pending is not flushed
                        // any further.
                        if (nCount > 10)
                        {
                            Trace.WriteLine("Enter the infinite loop for create new flowarea.");
                            break;
                        }
                    }
                }

                //必须逐页的生成，有些页多，有些页少
                int nMaxPages = 0;
                // nMaxPages is the largest template count of any area: areas with 1 and 3
                // templates give 3 PDF pages, the first area appearing only on the first of them.
                foreach (FlowAreaContainer container in listFlowArea)
                {
                    if (nMaxPages < container.PDFTemplateList.Count)
                        nMaxPages = container.PDFTemplateList.Count;
                }

                for (int page_index = 0; page_index < nMaxPages; ++page_index)
                {
                    int flow_index = 0;
                    foreach (FlowAreaContainer container in listFlowArea)
                    {
                        // flow_index walks FlowAreaList in step with listFlowArea, matching each
                        // container to the area it was built from.
                        FlowAreaObj flowArea = page.FlowAreaList[flow_index];
                        flow_index++;
                        if (page_index < container.PDFTemplateList.Count)
                        {
                            PdfTemplate pdfTemplate = container.PDFTemplateList[page_index];

                            // OutputFlowArea receives the area's centre: PosX 50 with Width 200
                            // gives 150, and PosY 700 with Height 100 gives 750.
                            float pdfPosX = flowArea.PosX + flowArea.Width / 2.0F;
                            float pdfPosY = flowArea.PosY + flowArea.Height / 2.0F;

                            //模板使用的是文档坐标系，不需要再做变换
                            container.OutputFlowArea(pdfTemplate, flowArea.Width, flowArea.Height, 0, pdfPosX, pdfPosY);
                        }
                    }
                    // A new page is started only between this page's template pages; the next
                    // PageObj's own NewPage opens its first page.
                    if (page_index < nMaxPages - 1)
                        doc.NewPage();
                }
            }

            // Close writes the remaining content and finishes the PDF file.
            doc.Close();

            // nRet is never changed, so the result is 0 whenever at least one page exists;
            // exceptions from creating the file or laying out content are not caught and reach the
            // caller.
            return nRet;
        }

        //保存页面定义成Xml
        public int Save(StringBuilder strXmlBuilder)
        {
            int nRet = 0;      

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("    ");
                // UTF8Encoding(false) writes no byte order mark, so the decoded string does not
                // begin with U+FEFF.
                settings.Encoding = new System.Text.UTF8Encoding(false);
                MemoryStream ms = new MemoryStream();
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartElement("DocPage");
                    if (m_DeafultFontObj == null)
                        m_DeafultFontObj = new FontObj();
                    m_DeafultFontObj.ToXml(writer);
                    foreach (PageObj page in m_PageList)
                    {
                        page.ToXml(writer);
                    }
                    writer.WriteEndElement();
                    // The writer buffers its output; without this Flush, the MemoryStream copy
                    // taken next could miss the end of the document.
                    writer.Flush();
                    strXmlBuilder.Append(System.Text.Encoding.UTF8.GetString(ms.ToArray()));
                }
            }                                      
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("Write XML to file failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            }                                       

            return nRet;
        }

        /// <summary>
        /// The XML is built in memory first, so no file is created when serialization fails; a
        /// failed write after that is traced and gives -1.
        /// </summary>
        public int Save(string strXMLFileName)
        {
            int nRet = 0;

            StringBuilder strXmlBuilder = new StringBuilder();
            nRet = Save(strXmlBuilder);
            if (nRet == 0)
            {
                try
                {
                    // StreamWriter with a path overwrites an existing file and writes UTF-8
                    // without a byte order mark, matching the encoding used to build the string.
                    using (StreamWriter sw = new StreamWriter(strXMLFileName))
                    {
                        sw.Write(strXmlBuilder.ToString());
                        sw.Flush();
                    }         
                                                     
                }
                catch (Exception e)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine(string.Format("Write XML to file failed: {0}", e.Message));
                    Trace.Unindent();

                    nRet = -1;
                }
            }   

            return nRet;
        }

        //解析页面
        private int ParsePage(XmlNode pageNode)
        {
            int nRet = 0;      

            PageObj pageObj = PageObj.CreatePageObjFromXML(pageNode, m_DeafultFontObj);
            if (pageObj != null) 
                m_PageList.Add(pageObj);
            else
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine("ParsePage failed");
                Trace.Unindent();

                nRet = -1;
            }  

            return nRet;
        }

        /// <summary>
        /// Sends a flow object to the container method for its Type code and casts it to the class
        /// that code goes with. Every branch passes the shared image cache, and the PDF background
        /// branch also receives the reader and template caches and the writer. A Type code matching
        /// no branch adds nothing and still returns 0.
        /// </summary>
        private int AddFlowObj(IBaseFlowObj flowObj, FlowAreaContainer flowAreaContainer, PdfWriter writer)
        {
            int nRet = 0;

            if (flowObj.Type == BaseFlowType.FLOW_TYPE_CHUNK)
            {
                ChunkObj chunkObj = (ChunkObj)flowObj;
                nRet = flowAreaContainer.AddChunk2FlowArea(chunkObj, m_ImageMapDict);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddChunk2FlowArea failed");
                    Trace.Unindent();
                }
            }
            else if (flowObj.Type == BaseFlowType.FLOW_TYPE_PHRASE)
            {
                PhraseObj pharseObj = (PhraseObj)flowObj;
                nRet = flowAreaContainer.AddPhrase2FlowArea(pharseObj, m_ImageMapDict);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddPhrase2FlowArea failed");
                    Trace.Unindent();
                }
            }
            else if (flowObj.Type == BaseFlowType.FLOW_TYPE_PARAGRAPH)
            {
                ParagraphObj paraObj = (ParagraphObj)flowObj;
                nRet = flowAreaContainer.AddParagraph2FlowArea(paraObj, m_ImageMapDict);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddParagraph2FlowArea failed");
                    Trace.Unindent();
                }
            }
            else if (flowObj.Type == BaseFlowType.FLOW_TYPE_TABLE)
            {
                TableObj tableObj = (TableObj)flowObj;
                nRet = flowAreaContainer.AddTable2FlowArea(tableObj, m_ImageMapDict);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddTable2FlowArea failed");
                    Trace.Unindent();
                }
            }
            else if (flowObj.Type == BaseFlowType.FLOW_TYPE_LIST)
            {
                ListObj listObj = (ListObj)flowObj;
                nRet = flowAreaContainer.AddList2FlowArea(listObj, m_ImageMapDict);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddList2FlowArea failed");
                    Trace.Unindent();
                }
            }
            else if (flowObj.Type == BaseFlowType.FLOW_TYPE_PDFBKIMAGE)
            {
                PDFBkImageObj pdfImageObj = (PDFBkImageObj)flowObj;
                nRet = flowAreaContainer.AddPDF2FlowArea(pdfImageObj, m_PDFReaderMapDict, m_PDFPageNameMapDict, writer);
                if (nRet != 0)
                {
                    Trace.AutoFlush = true;
                    Trace.Indent();
                    Trace.WriteLine("AddPDF2FlowArea failed");
                    Trace.Unindent();
                }
            }

            return nRet;
        }

        /// <summary>
        /// Replaces the default font used by pages and flow objects created after this call.
        /// </summary>
        public void SetDefaultFont(string strFontName, float fFontSize)
        {
            m_DeafultFontObj = new FontObj(strFontName, fFontSize);
        }

        /// <summary>
        /// Builds a new FontObj from the given one rather than storing the caller's reference; null
        /// falls back to a parameterless FontObj.
        /// </summary>
        public void SetDefaultFont(FontObj fontObj)
        {
            if (fontObj != null)
            {
                m_DeafultFontObj = new FontObj(fontObj);
            }
            else
            {
                m_DeafultFontObj = new FontObj();
            }
        }

        /// <summary>
        /// LoadXML calls this with the root's Font element, which can be null.
        /// </summary>
        public void SetDefaultFont(XmlNode fontNode)
        {
            m_DeafultFontObj = FontObj.CreateFontObjFromXML(fontNode);
        }

        /// <summary>
        /// Takes a Font element as XML text; unlike the Add...FromXml methods, parse exceptions are
        /// not caught here.
        /// </summary>
        public void SetDefaultFont(string strFontXml)
        {
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            doc.LoadXml(strFontXml);
            XmlNode fontNode = doc.DocumentElement;
            SetDefaultFont(fontNode);
        }


        /// <summary>
        /// Appends a page with zero margins, the current default font and tracing off, and makes it
        /// the target of BeginFlowArea; nothing checks that a previous page was ended.
        /// </summary>
        public int BeginPage(float fWidth, float fHeight)
        {
            int nRet = 0;

            PageObj pageObj = new PageObj(fWidth, fHeight, 0, 0, 0, 0, m_DeafultFontObj, false);
            m_PageList.Add(pageObj);
            m_CurrentPageObj = pageObj;

            return nRet;
        }

        /// <summary>
        /// Requires a prior BeginPage, since the area is attached to m_CurrentPageObj; the new area
        /// becomes the target of the Add methods.
        /// </summary>
        public int BeginFlowArea(float fWidth, float fHeight, float fPosX, float fPosY)
        {
            int nRet = 0;

            FlowAreaObj flowAreaObj = new FlowAreaObj(fWidth, fHeight, fPosX, fPosY);
            m_CurrentPageObj.AddFlowAreaObj(flowAreaObj);
            m_CurrentFlowAreaObj = flowAreaObj;

            return nRet;
        }

        /// <summary>
        /// Null is ignored and still returns 0; anything else needs an open flow area. AddPhrase,
        /// AddParagraph, AddTable and AddList follow the same rule.
        /// </summary>
        public int AddChunk(ChunkObj chunkObj)
        {
            int nRet = 0;

            if (chunkObj != null)
                m_CurrentFlowAreaObj.FlowObjList.Add(chunkObj);

            return nRet;
        }

        /// <summary>
        /// Parses the fragment, takes its root element and builds a chunk with the default font;
        /// malformed XML is traced and gives -1 with nothing added. The Phrase, Paragraph, Table
        /// and List variants below work the same way.
        /// </summary>
        public int AddChunkFromXml(string strChunkXml)
        {
            int nRet = 0;
            XmlNode chunkNode = null;

            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.LoadXml(strChunkXml);
                chunkNode = doc.DocumentElement;
            }
            catch(Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();
                nRet = -1;
            }

            if(chunkNode != null)
            {
                ChunkObj chunkObj = ChunkObj.CreateChunkObjFromXML(chunkNode, m_DeafultFontObj);
                m_CurrentFlowAreaObj.FlowObjList.Add(chunkObj);
            }
            return nRet;
        }

        public int AddPhrase(PhraseObj phraseObj)
        {
            int nRet = 0;

            if (phraseObj != null)
                m_CurrentFlowAreaObj.FlowObjList.Add(phraseObj);

            return nRet;
        }

        public int AddPhraseFromXml(string strPhraseXml)
        {
            int nRet = 0;
            XmlNode phraseNode = null;
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.LoadXml(strPhraseXml);                
                phraseNode = doc.DocumentElement;
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                nRet = -1;
            }

            if (phraseNode != null)
            {
                PhraseObj phraseObj = PhraseObj.CreatePhraseObjFromXML(phraseNode, m_DeafultFontObj);
                m_CurrentFlowAreaObj.FlowObjList.Add(phraseObj);
            }

            return nRet;
        }

        public int AddParagraph(ParagraphObj paragraphObj)
        {
            int nRet = 0;

            if (paragraphObj != null)
                m_CurrentFlowAreaObj.FlowObjList.Add(paragraphObj);

            return nRet;
        }

        public int AddParagraphFromXml(string strParagraphXml)
        {
            int nRet = 0;

            XmlNode paragraphNode = null;
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.LoadXml(strParagraphXml);
                paragraphNode = doc.DocumentElement;
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                nRet = -1;
            }

            if (paragraphNode != null)
            {
                ParagraphObj paragraphObj = ParagraphObj.CreateParagraphObjFromXML(paragraphNode, m_DeafultFontObj);
                m_CurrentFlowAreaObj.FlowObjList.Add(paragraphObj);
            }

            return nRet;
        }

        public int AddTable(TableObj tableObj)
        {
            int nRet = 0;

            if (tableObj != null)
                m_CurrentFlowAreaObj.FlowObjList.Add(tableObj);

            return nRet;
        }

        public int AddTableFromXml(string strTableXml)
        {
            int nRet = 0;

            XmlNode tableNode = null;
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.LoadXml(strTableXml);
                tableNode = doc.DocumentElement;
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                nRet = -1;
            }
            if(tableNode != null)
            {
                TableObj tableObj = TableObj.CreateTableObjFromXML(tableNode, m_DeafultFontObj);
                m_CurrentFlowAreaObj.FlowObjList.Add(tableObj);
            }

            return nRet;
        }

        public int AddList(ListObj listObj)
        {
            int nRet = 0;

            if (listObj != null)
                m_CurrentFlowAreaObj.FlowObjList.Add(listObj);

            return nRet;
        }

        public int AddListFromXml(string strListXml)
        {
            int nRet = 0;
            XmlNode listNode = null;
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.LoadXml(strListXml);
                listNode = doc.DocumentElement;
            }
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(e.Message);
                Trace.Unindent();

                nRet = -1;
            }
            if( listNode != null)
            {
                ListObj listObj = ListObj.CreateListObjFromXML(listNode, m_DeafultFontObj);
                m_CurrentFlowAreaObj.FlowObjList.Add(listObj);
            }
            return nRet;
        }

        /// <summary>
        /// Records a page of an external PDF file, placed at the given centre and size; the object
        /// reaches AddPDF2FlowArea when OutputFile runs.
        /// </summary>
        public int AddPDFBkImage(string strFileName, int nPageNum, float fWidth, float fHeight, float fCenterX, float fCenterY)
        {
            int nRet = 0;

            PDFBkImageObj pdfBkImageObj = new PDFBkImageObj(strFileName, nPageNum, fWidth, fHeight, fCenterX, fCenterY);
            m_CurrentFlowAreaObj.FlowObjList.Add(pdfBkImageObj);

            return nRet;
        }

        /// <summary>
        /// Only clears the target; the area stays on its page, and further Add calls need a new
        /// BeginFlowArea.
        /// </summary>
        public int EndFlowArea()
        {
            int nRet = 0;

            m_CurrentFlowAreaObj = null;

            return nRet;
        }

        /// <summary>
        /// Only clears the current page; BeginFlowArea needs a new BeginPage after this.
        /// </summary>
        public int EndPage()
        {
            int nRet = 0;

            m_CurrentPageObj = null;

            return nRet;
        }

        /// <summary>
        /// Starts the streaming path by opening the DocPage root on an in-memory writer and writing
        /// the default font, which also becomes the helper's default for the model path. Calls must
        /// then nest as BeginPageXml, BeginFlowAreaXml, fragment adds, EndFlowAreaXml and
        /// EndPageXml, and the sequence ends with FinishXml.
        /// </summary>
        public int InitXml(string strFontName, float fFontSize)
        {
            int nRet = 0;

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("    ");
                settings.Encoding = new System.Text.UTF8Encoding(false);

                m_InternalStream = new MemoryStream();
                m_Xmlwriter = XmlWriter.Create(m_InternalStream, settings);

                m_Xmlwriter.WriteStartElement("DocPage");
                this.SetDefaultFont(strFontName, fFontSize);
                m_DeafultFontObj.ToXml(m_Xmlwriter);
            }                                                    
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("Create XML Stream failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            }        

            return nRet;
        }

        public int BeginPageXml(float fWidth, float fHeight)
        {
            int nRet = 0;

            m_Xmlwriter.WriteStartElement("Page");
            // Width and Height are written only when they differ from 595 and 842 points, the A4
            // portrait size, so A4 pages carry no size attributes.
            if (fWidth != 595f)
            {
                // InvariantCulture keeps '.' as the decimal separator whatever the machine's
                // locale, so 595.5 never becomes 595,5.
                m_Xmlwriter.WriteAttributeString("Width", fWidth.ToString(CultureInfo.InvariantCulture));
            }
            if (fHeight != 842f)
            {
                m_Xmlwriter.WriteAttributeString("Height", fHeight.ToString(CultureInfo.InvariantCulture));
            }

            return nRet;
        }

        public int BeginFlowAreaXml(float fWidth, float fHeight, float fPosX, float fPosY)
        {
            int nRet = 0;

            // The element stays open for the fragments that follow until EndFlowAreaXml closes it.
            m_Xmlwriter.WriteStartElement("FlowArea");
            m_Xmlwriter.WriteAttributeString("Width", fWidth.ToString(CultureInfo.InvariantCulture));
            m_Xmlwriter.WriteAttributeString("Height", fHeight.ToString(CultureInfo.InvariantCulture));
            m_Xmlwriter.WriteAttributeString("PosX", fPosX.ToString(CultureInfo.InvariantCulture));
            m_Xmlwriter.WriteAttributeString("PosY", fPosY.ToString(CultureInfo.InvariantCulture));

            return nRet;
        }

        //作为成员使用，直接使用XMLWriter
        public int AddPDFBkImageXml(string strPDFImageXml)
        {
            // WriteRaw inserts the text as it is, with no escaping or well-formedness check, so
            // the caller must supply complete element markup; the other fragment methods below do
            // the same.
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strPDFImageXml); //写入原始数据，即是包含了数据地内容

            return nRet;
        }

        public int AddChunkXml(string strChunkXml)
        {
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strChunkXml);

            return nRet;
        }

        public int AddPhraseXml(string strPhraseXml)
        {
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strPhraseXml);

            return nRet;
        }

        public int AddParagraphXml(string strParagraphXml)
        {
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strParagraphXml);

            return nRet;
        }

        public int AddTableXml(string strTableXml)
        {
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strTableXml);

            return nRet;
        }

        public int AddListXml(string strListXml)
        {
            int nRet = 0;
            m_Xmlwriter.WriteRaw(strListXml);           

            return nRet;
        }

        public int EndFlowAreaXml()
        {
            int nRet = 0;
            // WriteEndElement closes whichever element is innermost, so the End calls must mirror
            // the Begin calls exactly.
            m_Xmlwriter.WriteEndElement();

            return nRet;
        }

        public int EndPageXml()
        {
            int nRet = 0;
            m_Xmlwriter.WriteEndElement();

            return nRet;
        }

        public int FinishXml()
        {
            // -1 stays the result unless every step below completes.
            int nRet = -1;

            // FinishXml without a prior InitXml, or a second FinishXml, returns -1.
            if (m_Xmlwriter == null)
                return -1;
            try
            {
                // Closes the innermost open element, which is DocPage only when every page and
                // area has already been ended.
                m_Xmlwriter.WriteEndElement();
                // Flushed before the stream is read so the final elements are included.
                m_Xmlwriter.Flush();
                //得到Xml字符串存入m_strXmlBuilder，方便写文件
                m_strXmlBuilder = new StringBuilder();
                m_strXmlBuilder.Append(System.Text.Encoding.UTF8.GetString(m_InternalStream.ToArray()));

                // Writer and stream are released, so another document needs a new InitXml.
                m_Xmlwriter.Close();
                m_Xmlwriter = null;
                m_InternalStream.Close();
                m_InternalStream = null;
                nRet = 0;
            }                                                         
            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("Finish XML Stream failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            }                                 

            return nRet;
        }

        public int SaveXml(string strXMLFileName)
        {
            int nRet = 0;

            // Requires a FinishXml result that has not been saved yet; text shorter than 10
            // characters is rejected.
            if (m_strXmlBuilder == null || m_strXmlBuilder.Length < 10)
                return -1;

            try
            {
                using (StreamWriter sw = new StreamWriter(strXMLFileName))
                {
                    sw.Write(m_strXmlBuilder.ToString());
                    sw.Flush();
                }    

                // Cleared after a successful write, so a second SaveXml returns -1 until FinishXml
                // runs again.
                m_strXmlBuilder = null;                
            }

            catch (Exception e)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(string.Format("Write XML to file failed: {0}", e.Message));
                Trace.Unindent();

                nRet = -1;
            } 

            return nRet;
        }

        /// <summary>
        /// Manual check that loads a sample DocPage file from a fixed local path and renders it
        /// without area tracing.
        /// </summary>
        public static void Test()
        {
            DocPageHelper test = new DocPageHelper();
            test.Load(@"F:\Elecroc\Elecroc5.2\SourceCode\DigitalPrinterJTP\Common\DocGen\DocPageSample\示例\示例单据.xml");
            test.OutputFile(@"F:\out\示例单据.pdf", false);
        }
    }
}
