/*
 * Lays out XML-described or object-described text, lists, tables and imported PDF pages into
 * fixed-size PDF templates, then stamps those templates onto the writer's page. CreateNewFlowArea
 * must run first: it makes a template from the page's direct content, records it in the template
 * list, and points the shared ColumnText and currentPdfTemplate at it. The Add methods turn their
 * input into iText elements through FlowAreaHelper and queue them in the ColumnText. The overloads
 * taking bSimulate, and FlushContents, then call Go to lay the queue out. OutputFlowArea places a
 * finished template on the page, scaled and centered.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Methods return -1 for null input or for a failure that is caught, and 1 when FlowAreaHelper
	/// yields no element. Otherwise they return 0, or the status from ColumnText.Go, which in iText
	/// is 1 when all queued content fit and 2 when the column ran out of room.
	/// </summary>
	public class FlowAreaContainer
	{
		protected PdfWriter writer;
		protected PdfContentByte canvas;
		/// <summary>
		/// One ColumnText is reused for every flow area. It is created without a canvas, so nothing
		/// can be laid out until CreateNewFlowArea assigns one.
		/// </summary>
		protected ColumnText columnText;
		/// <summary>
		/// Every template made by CreateNewFlowArea, in creation order. The property hands out this
		/// same list object.
		/// </summary>
		protected List<PdfTemplate> m_PDFTemplateList;
		/// <summary>
		/// Target of the PDF-page placements. It is null until CreateNewFlowArea runs, so
		/// AddPDF2FlowArea throws a NullReferenceException if a page is found before any flow area
		/// exists.
		/// </summary>
		protected PdfTemplate currentPdfTemplate;
		/// <summary>
		/// The image, reader and page maps are passed to FlowAreaHelper on every XML-based call, so
		/// whatever the helper keeps in them persists across calls on this instance.
		/// </summary>
		protected Dictionary<string, Image> m_ImageMapDict;
		protected Dictionary<string, PdfReader> m_PDFReaderMapDict;
		protected Dictionary<string, PdfTemplate> m_PDFPageNameMapDict;
		public List<PdfTemplate> PDFTemplateList
		{
			get { return m_PDFTemplateList; }
		}
		/// <summary>
		/// Templates are created from writer.DirectContent, and OutputFlowArea draws back onto that
		/// same canvas.
		/// </summary>
		public FlowAreaContainer (PdfWriter writer)
		{
			this.writer = writer;
			canvas = writer.DirectContent;
			columnText = new ColumnText (null);
			m_PDFTemplateList = new List<PdfTemplate> ();
			m_ImageMapDict = new Dictionary<string, Image> ();
			m_PDFReaderMapDict = new Dictionary<string, PdfReader> ();
			m_PDFPageNameMapDict = new Dictionary<string, PdfTemplate> ();
			currentPdfTemplate = null;
		}
		public void CreateNewFlowArea (float fWidth, float fHeight)
		{
			CreateNewFlowArea (fWidth, fHeight, false);
		}
		/// <summary>
		/// Creates a template of the given size and makes it both currentPdfTemplate and the
		/// ColumnText's canvas. The column then covers the whole template, from (0,0) to
		/// (fWidth,fHeight), so content queued afterward flows into this area.
		/// </summary>
		public void CreateNewFlowArea (float fWidth, float fHeight, bool bFillFlowArea)
		{
			PdfTemplate tpl = canvas.CreateTemplate (fWidth, fHeight);
			// The light-gray background is painted first, so text and pages added later are drawn
			// over it.
			if (bFillFlowArea) {
				tpl.SetGrayFill (0.9f);
				tpl.Rectangle (0.0F, 0.0F, fWidth, fHeight);
				tpl.Fill ();
			}
			m_PDFTemplateList.Add (tpl);
			currentPdfTemplate = tpl;
			columnText.Canvas = tpl;
			columnText.SetSimpleColumn (0.0F, 0.0F, fWidth, fHeight);
		}
		/// <summary>
		/// Reads the target box size and center from the element's attributes and fits the imported
		/// page inside that box, keeping its aspect ratio. It then draws the page centered on
		/// (CenterX, CenterY) in the current flow area. Returns -1 for a null node or when no page
		/// is found, else 0.
		/// </summary>
		public int AddPDF2FlowArea (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			PdfTemplate tpl = FlowAreaHelper.GetPdfPage (root, m_PDFReaderMapDict, m_PDFPageNameMapDict, writer);
			if (tpl == null) {
				rc = - 1;
			}
			else {
				float fWidth = 0.0F, fHeight = 0.0F, fAngle = 0.0F, fCenterX = 0.0F, fCenterY = 0.0F;
				string strAttrValue = "";
				// A node that is not an XmlElement throws InvalidCastException here. Values are
				// parsed with the invariant culture, so "12.5" reads the same under any locale,
				// and a malformed number throws FormatException out of this method.
				XmlElement elem = (XmlElement)root;
				// Missing attributes stay 0. A missing Width or Height gives a zero scale on that
				// axis, which the fit below spreads to both, collapsing the box to 0 by 0.
				if (elem.HasAttribute ("Width")) {
					strAttrValue = elem.GetAttribute ("Width");
					fWidth = Single.Parse (strAttrValue, CultureInfo.InvariantCulture);
				}
				if (elem.HasAttribute ("Height")) {
					strAttrValue = elem.GetAttribute ("Height");
					fHeight = Single.Parse (strAttrValue, CultureInfo.InvariantCulture);
				}
				if (elem.HasAttribute ("CenterX")) {
					strAttrValue = elem.GetAttribute ("CenterX");
					fCenterX = Single.Parse (strAttrValue, CultureInfo.InvariantCulture);
				}
				if (elem.HasAttribute ("CenterY")) {
					strAttrValue = elem.GetAttribute ("CenterY");
					fCenterY = Single.Parse (strAttrValue, CultureInfo.InvariantCulture);
				}
				float fSrcWidth = tpl.Width;
				float fSrcHeight = tpl.Height;
				float fWidthScale = fWidth / fSrcWidth;
				float fHeightScale = fHeight / fSrcHeight;
				// Both axes use the smaller of the two scales, and the other side is recomputed
				// from it. Example: a 400x400 page in a 200x100 box gives scales 0.5 and 0.25, so
				// both become 0.25 and fWidth becomes 100, a 100x100 result.
				if (fWidthScale > fHeightScale) {
					fWidthScale = fHeightScale;
					fWidth = fWidthScale * fSrcWidth;
				}
				else {
					fHeightScale = fWidthScale;
					fHeight = fHeightScale * fSrcHeight;
				}
				// The placement is drawn inside a saved graphics state, restored right after
				// AddTemplate.
				currentPdfTemplate.SaveState ();
				Matrix mtx = null;
				if (Math.Abs (fAngle - 360) > 0.0001 && Math.Abs (fAngle) > 0.0001) {
					double rad = (fAngle / 180) * Math.PI;
					mtx = new Matrix ((float)Math.Cos (rad), (float)Math.Sin (rad), (float)(-Math.Sin (rad)), (float)(Math.Cos (rad)), fCenterX, fCenterY);
				}
				else {
					mtx = new Matrix (1.0f, 0.0f, 0.0f, 1.0f, fCenterX, fCenterY);
				}
				// Multiply prepends by default, so a source point is first scaled, then shifted by
				// half the fitted size, then moved to the center. Example: a fitted 100x100 page
				// centered at (300,400) gets its lower-left corner at (250,350).
				mtx.Multiply (new Matrix (1.0f, 0.0f, 0.0f, 1.0f, -fWidth / 2, -fHeight / 2));
				mtx.Multiply (new Matrix (fWidthScale, 0.0f, 0.0f, fHeightScale, 0.0f, 0.0f));
				// Elements yields m11, m12, m21, m22, dx, dy, which line up with the a to f
				// operands AddTemplate expects.
				float[] mtxArray = mtx.Elements;
				currentPdfTemplate.AddTemplate (tpl, mtxArray[0], mtxArray[1], mtxArray[2], mtxArray[3], mtxArray[4], mtxArray[5]);
				currentPdfTemplate.RestoreState ();
			}
			return rc;
		}
		/// <summary>
		/// Uses the same fit-and-center placement as the XML overload, but size and center come
		/// from the object. The page lookup uses the caller's reader map, page map and writer
		/// instead of this instance's.
		/// </summary>
		public int AddPDF2FlowArea (PDFBkImageObj pdfBkImageObj, Dictionary<string, PdfReader> PDFReaderMapDict, Dictionary<string, PdfTemplate> PDFPageNameMapDict, PdfWriter writer)
		{
			int rc = 0;
			if (pdfBkImageObj == null) {
				return - 1;
			}
			PdfTemplate tpl = FlowAreaHelper.GetPdfPage (pdfBkImageObj, PDFReaderMapDict, PDFPageNameMapDict, writer);
			if (tpl == null) {
				rc = - 1;
			}
			else {
				float fWidth = pdfBkImageObj.Width;
				float fHeight = pdfBkImageObj.Height;
				float fAngle = 0.0f;
				float fCenterX = pdfBkImageObj.CenterX;
				float fCenterY = pdfBkImageObj.CenterY;
				float fSrcWidth = tpl.Width;
				float fSrcHeight = tpl.Height;
				float fWidthScale = fWidth / fSrcWidth;
				float fHeightScale = fHeight / fSrcHeight;
				if (fWidthScale > fHeightScale) {
					fWidthScale = fHeightScale;
					fWidth = fWidthScale * fSrcWidth;
				}
				else {
					fHeightScale = fWidthScale;
					fHeight = fHeightScale * fSrcHeight;
				}
				this.currentPdfTemplate.SaveState ();
				Matrix mtx = null;
				if (Math.Abs (fAngle - 360) > 0.0001 && Math.Abs (fAngle) > 0.0001) {
					double rad = (fAngle / 180) * Math.PI;
					mtx = new Matrix ((float)Math.Cos (rad), (float)Math.Sin (rad), (float)(-Math.Sin (rad)), (float)(Math.Cos (rad)), fCenterX, fCenterY);
				}
				else {
					mtx = new Matrix (1.0f, 0.0f, 0.0f, 1.0f, fCenterX, fCenterY);
				}
				mtx.Multiply (new Matrix (1.0f, 0.0f, 0.0f, 1.0f, -fWidth / 2, -fHeight / 2));
				mtx.Multiply (new Matrix (fWidthScale, 0.0f, 0.0f, fHeightScale, 0.0f, 0.0f));
				float[] mtxArray = mtx.Elements;
				this.currentPdfTemplate.AddTemplate (tpl, mtxArray[0], mtxArray[1], mtxArray[2], mtxArray[3], mtxArray[4], mtxArray[5]);
				this.currentPdfTemplate.RestoreState ();
			}
			return rc;
		}
		/// <summary>
		/// Parses the string and hands its root element to the XmlNode overload. Only XML loading
		/// errors are caught and traced; number-parsing errors raised inside the delegate still
		/// propagate.
		/// </summary>
		public int AddPDF2FlowArea (string strPdfImageXml)
		{
			int rc = 0;
			XmlNode root = null;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				// PreserveWhitespace keeps whitespace-only text nodes, and the null resolver stops
				// DTDs and external entities from being fetched.
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strPdfImageXml);
				root = xmldoc.DocumentElement;
			}
			catch (Exception e) {
				// The exception message goes to the Trace listeners with AutoFlush forced on, so
				// it is emitted at once.
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			// root stays null after a load failure, so this early return is what yields -1 in that
			// case.
			if (root == null) {
				return - 1;
			}
			rc = AddPDF2FlowArea (root);
			return rc;
		}
		/// <summary>
		/// Queues the chunk in the ColumnText without laying it out; FlushContents or a Go-running
		/// overload writes it later.
		/// </summary>
		public int AddChunk (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Chunk chunk = FlowAreaHelper.GetChunk (root, m_ImageMapDict);
			if (chunk != null) {
				columnText.AddElement (chunk);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// Queues the chunk, then runs Go over everything pending and returns Go's status. With
		/// bSimulate true, Go lays out without drawing, so a caller can test whether content fits.
		/// </summary>
		public int AddChunk2FlowArea (XmlNode root, bool bSimulate)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Chunk chunk = FlowAreaHelper.GetChunk (root, m_ImageMapDict);
			if (chunk != null) {
				columnText.AddElement (chunk);
				rc = columnText.Go (bSimulate);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// String form of AddChunk: any exception from loading the XML or from the helper is traced
		/// and becomes -1.
		/// </summary>
		public int AddChunk (string strChunkXml)
		{
			int rc = 0;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strChunkXml);
				XmlNode root = xmldoc.DocumentElement;
				Chunk chunk = FlowAreaHelper.GetChunk (root, m_ImageMapDict);
				if (chunk != null) {
					columnText.AddElement (chunk);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// String form of the Go-running overload. Go's status, 1 for a missing chunk, or -1 for a
		/// caught exception replaces the initial rc on every path.
		/// </summary>
		public int AddChunk2FlowArea (string strChunkXml, bool bSimulate)
		{
			int rc = 1;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strChunkXml);
				XmlNode root = xmldoc.DocumentElement;
				Chunk chunk = FlowAreaHelper.GetChunk (root, m_ImageMapDict);
				if (chunk != null) {
					columnText.AddElement (chunk);
					rc = columnText.Go (bSimulate);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// Despite the 2FlowArea name, this overload only queues and never calls Go. The caller's
		/// image map replaces the instance one, and no null check is made here, unlike the list and
		/// table object overloads.
		/// </summary>
		public int AddChunk2FlowArea (ChunkObj chunkObj, Dictionary<string, Image> ImageMapDict)
		{
			int rc = 0;
			Chunk chunk = FlowAreaHelper.GetChunk (chunkObj, ImageMapDict);
			if (chunk != null) {
				columnText.AddElement (chunk);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// Same queue-only pattern as AddChunk, applied to phrases.
		/// </summary>
		public int AddPhrase (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Phrase phrase = FlowAreaHelper.GetPhrase (root, m_ImageMapDict);
			if (phrase != null) {
				columnText.AddElement (phrase);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddPhrase2FlowArea (XmlNode root, bool bSimulate)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Phrase phrase = FlowAreaHelper.GetPhrase (root, m_ImageMapDict);
			if (phrase != null) {
				columnText.AddElement (phrase);
				rc = columnText.Go (bSimulate);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddPhrase (string strPhraseXml)
		{
			int rc = 0;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strPhraseXml);
				XmlNode root = xmldoc.DocumentElement;
				Phrase phrase = FlowAreaHelper.GetPhrase (root, m_ImageMapDict);
				if (phrase != null) {
					columnText.AddElement (phrase);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		public int AddPhrase2FlowArea (string strPhraseXml, bool bSimulate)
		{
			int rc = 1;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strPhraseXml);
				XmlNode root = xmldoc.DocumentElement;
				Phrase phrase = FlowAreaHelper.GetPhrase (root, m_ImageMapDict);
				if (phrase != null) {
					columnText.AddElement (phrase);
					rc = columnText.Go (bSimulate);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// Like the chunk object overload, this queues only and passes phraseObj to the helper
		/// unchecked.
		/// </summary>
		public int AddPhrase2FlowArea (PhraseObj phraseObj, Dictionary<string, Image> ImageMapDict)
		{
			int rc = 0;
			Phrase phrase = FlowAreaHelper.GetPhrase (phraseObj, ImageMapDict);
			if (phrase != null) {
				columnText.AddElement (phrase);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// Same queue-only pattern as AddChunk, applied to paragraphs.
		/// </summary>
		public int AddParagraph (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Paragraph paragraph = FlowAreaHelper.GetParagraph (root, m_ImageMapDict);
			if (paragraph != null) {
				columnText.AddElement (paragraph);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddParagraph2FlowArea (XmlNode root, bool bSimulate)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			Paragraph paragraph = FlowAreaHelper.GetParagraph (root, m_ImageMapDict);
			if (paragraph != null) {
				columnText.AddElement (paragraph);
				rc = columnText.Go (bSimulate);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddParagraph (string strParagraphXml)
		{
			int rc = 0;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strParagraphXml);
				XmlNode root = xmldoc.DocumentElement;
				Paragraph paragraph = FlowAreaHelper.GetParagraph (root, m_ImageMapDict);
				if (paragraph != null) {
					columnText.AddElement (paragraph);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		public int AddParagraph2FlowArea (string strParagraphXml, bool bSimulate)
		{
			int rc = 1;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strParagraphXml);
				XmlNode root = xmldoc.DocumentElement;
				Paragraph paragraph = FlowAreaHelper.GetParagraph (root, m_ImageMapDict);
				if (paragraph != null) {
					columnText.AddElement (paragraph);
					rc = columnText.Go (bSimulate);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// Queue-only, like the other element-object overloads.
		/// </summary>
		public int AddParagraph2FlowArea (ParagraphObj paragraphObj, Dictionary<string, Image> ImageMapDict)
		{
			int rc = 0;
			Paragraph paragraph = FlowAreaHelper.GetParagraph (paragraphObj, ImageMapDict);
			if (paragraph != null) {
				columnText.AddElement (paragraph);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddList (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			List list = FlowAreaHelper.GetList (root, m_ImageMapDict);
			if (list != null) {
				columnText.AddElement (list);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// Despite the AddList name, this overload runs Go after queuing, as the 2FlowArea
		/// overloads of the other element types do.
		/// </summary>
		public int AddList (XmlNode root, bool bSimulate)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			List list = FlowAreaHelper.GetList (root, m_ImageMapDict);
			if (list != null) {
				columnText.AddElement (list);
				rc = columnText.Go (bSimulate);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddList (string strListXml)
		{
			int rc = 0;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strListXml);
				XmlNode root = xmldoc.DocumentElement;
				List list = FlowAreaHelper.GetList (root, m_ImageMapDict);
				if (list != null) {
					columnText.AddElement (list);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		public int AddList2FlowArea (string strListXml, bool bSimulate)
		{
			int rc = 1;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strListXml);
				XmlNode root = xmldoc.DocumentElement;
				List list = FlowAreaHelper.GetList (root, m_ImageMapDict);
				if (list != null) {
					columnText.AddElement (list);
					rc = columnText.Go (bSimulate);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// Queues only. A null listObj returns -1 before the helper is reached.
		/// </summary>
		public int AddList2FlowArea (ListObj listObj, Dictionary<string, Image> ImageMapDict)
		{
			int rc = 0;
			if (listObj == null) {
				return - 1;
			}
			List list = FlowAreaHelper.GetList (listObj, ImageMapDict);
			if (list != null) {
				columnText.AddElement (list);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddTable (XmlNode root)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			PdfPTable table = FlowAreaHelper.GetTable (root, m_ImageMapDict);
			if (table != null) {
				columnText.AddElement (table);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddTable2FlowArea (XmlNode root, bool bSimulate)
		{
			int rc = 0;
			if (root == null) {
				return - 1;
			}
			PdfPTable table = FlowAreaHelper.GetTable (root, m_ImageMapDict);
			if (table != null) {
				columnText.AddElement (table);
				rc = columnText.Go (bSimulate);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		public int AddTable (string strTableXml)
		{
			int rc = 0;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strTableXml);
				XmlNode root = xmldoc.DocumentElement;
				PdfPTable table = FlowAreaHelper.GetTable (root, m_ImageMapDict);
				if (table != null) {
					columnText.AddElement (table);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		public int AddTable2FlowArea (string strTableXml, bool bSimulate)
		{
			int rc = 1;
			try {
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.PreserveWhitespace = true;
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml (strTableXml);
				XmlNode root = xmldoc.DocumentElement;
				PdfPTable table = FlowAreaHelper.GetTable (root, m_ImageMapDict);
				if (table != null) {
					columnText.AddElement (table);
					rc = columnText.Go (bSimulate);
				}
				else {
					rc = 1;
				}
			}
			catch (Exception e) {
				Trace.AutoFlush = true;
				Trace.Indent ();
				Trace.WriteLine (e.Message);
				Trace.Unindent ();
				rc = - 1;
			}
			return rc;
		}
		/// <summary>
		/// Mirrors the list object overload: -1 for null, otherwise queue-only.
		/// </summary>
		public int AddTable2FlowArea (TableObj tableObj, Dictionary<string, Image> ImageMapDict)
		{
			int rc = 0;
			if (tableObj == null) {
				return - 1;
			}
			PdfPTable table = FlowAreaHelper.GetTable (tableObj, ImageMapDict);
			if (table != null) {
				columnText.AddElement (table);
			}
			else {
				rc = 1;
			}
			return rc;
		}
		/// <summary>
		/// Lays out everything queued in the ColumnText into the current flow area, or only
		/// measures it when bSimulate is true. Returns Go's status, for example 2 when the column
		/// filled before the content ran out.
		/// </summary>
		public int FlushContents (bool bSimulate)
		{
			int rc = 1;
			rc = columnText.Go (bSimulate);
			return rc;
		}
		/// <summary>
		/// Places a finished flow-area template on the page's direct content so that it spans
		/// fWidth by fHeight around (fCenterX, fCenterY), rotated by fAngle degrees. Unlike
		/// AddPDF2FlowArea, each axis is scaled on its own, so a mismatched aspect ratio stretches
		/// the content. Always returns 0.
		/// </summary>
		public int OutputFlowArea (PdfTemplate pdfTpl, float fWidth, float fHeight, float fAngle, float fCenterX, float fCenterY)
		{
			int rc = 0;
			float fSrcWidth = pdfTpl.Width;
			float fSrcHeight = pdfTpl.Height;
			// Example: a 200x100 template output at 300x300 gets scales 1.5 and 3.
			float fWidthScale = fWidth / fSrcWidth;
			float fHeightScale = fHeight / fSrcHeight;
			canvas.SaveState ();
			Matrix mtx = null;
			// Angles within 0.0001 of 0 or 360 skip the trigonometry. Other angles build a
			// counterclockwise rotation in PDF's upward-y space, and because it is applied after
			// the half-size shift, the template turns about its own center.
			if (Math.Abs (fAngle - 360) > 0.0001 && Math.Abs (fAngle) > 0.0001) {
				double rad = (fAngle / 180) * Math.PI;
				mtx = new Matrix ((float)Math.Cos (rad), (float)Math.Sin (rad), (float)(-Math.Sin (rad)), (float)(Math.Cos (rad)), fCenterX, fCenterY);
			}
			else {
				mtx = new Matrix (1.0f, 0.0f, 0.0f, 1.0f, fCenterX, fCenterY);
			}
			mtx.Multiply (new Matrix (1.0f, 0.0f, 0.0f, 1.0f, -fWidth / 2, -fHeight / 2));
			mtx.Multiply (new Matrix (fWidthScale, 0.0f, 0.0f, fHeightScale, 0.0f, 0.0f));
			float[] mtxArray = mtx.Elements;
			canvas.AddTemplate (pdfTpl, mtxArray[0], mtxArray[1], mtxArray[2], mtxArray[3], mtxArray[4], mtxArray[5]);
			canvas.RestoreState ();
			return rc;
		}
	}
}
