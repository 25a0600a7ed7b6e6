/*
 * Models an index XML that records how a document was split into sub-files. InxSplitFile holds one
 * sub-file's name, starting page number and page range. InxImp holds the totals, page size,
 * template, reuse and encryption settings and the list of sub-files. InxImp either loads an
 * existing index through its path constructor or is filled in through setters, IncrementFileNum,
 * IncrementPageNum and AddSplitFile, then written with Save. The layout is a SplitFile root whose
 * FileAttribute element carries the totals as attributes and has children Num1, Num2 and so on,
 * each with Name, PageNum and PageRange; Save writes the same layout the loader reads.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.IO;

using System.Collections.Generic;
using System.Xml;
namespace Beldevo.DocGenWrapper
{
    /**
     * 分割每一个子文件，xml元素值
     * 
     */
	public class InxSplitFile
	{
		public string m_strFileName;	//子文件名称
		public int m_nPageNum;		//子文件起始页码
		public int m_nFromPage;		//子文件起始页
		public int m_nToPage;		//子文件结束页
		
		public InxSplitFile()
		{
			m_strFileName = "";
			m_nPageNum = 0;
			m_nFromPage = 0;
			m_nToPage = 0;
		}
		
		public void Reset()
		{
			m_strFileName = "";
			m_nPageNum = 0;
			m_nFromPage = 0;
			m_nToPage = 0;
		}
		//将分割文件信息写成xml
		public void Write2Xml(XmlWriter writer)
		{
			// Writes only the three child elements, so the caller must already have opened the
			// enclosing NumK element; PageRange is "from to" with one space, e.g. "3 7", matching
			// the space split used on load.
			writer.WriteElementString("Name", m_strFileName);
			writer.WriteElementString("PageNum", m_nPageNum.ToString());			
			string strRange = string.Format("{0} {1}", m_nFromPage, m_nToPage);
			writer.WriteElementString("PageRange", strRange);
		}
	}

    /**
     * 分割后的总的信息
     */
	public class InxImp
	{
		private string m_strInxXmlPath;
		private int m_nFileNum;         //分割后子文件个数
		private int m_nTotalPage;       //分割后总页数
		private float m_fPageWidth;     //分割前pdf标准尺寸宽
		private float m_fPageHeight;    //分割前pdf标准尺寸高
		private int m_nBaseTemplatePage;
		private int m_nFormReuseType;
		private int m_nEncryptType;		
		private string m_strTimeStamp;
		private List<InxSplitFile> m_strSplitFileList;
		
		/// <summary>
		/// Set only by the loading constructor once every step has succeeded; the parameterless
		/// constructor leaves it false.
		/// </summary>
		private bool m_bLoaded;
		
		public bool Loaded
		{
			get{
				return m_bLoaded;
			}
		}
		
        //总的xml文件名文件名
		public string InxXmlPath
		{
			get{
				return m_strInxXmlPath;
			}
			set{
				m_strInxXmlPath = value;
			}
		}
		public int FileNum
		{
			get{
				return m_nFileNum;
			}
			set{
				m_nFileNum = value;
			}
		}
		
		public int TotalPage
		{
			get{
				return m_nTotalPage;
			}
			set{
				m_nTotalPage = value;
			}
		}
		
		public float PageWidth
		{
			get{
				return m_fPageWidth;
			}
			set{
				m_fPageWidth = value;
			}
		}
		
		public float PageHeight
		{
			get{
				return m_fPageHeight;
			}
			set{
				m_fPageHeight = value;
			}
		}
		
		public int BaseTemplatePage
		{
			get{
				return m_nBaseTemplatePage;
			}
			set{
				m_nBaseTemplatePage = value;
			}
		}
		
		
		public int FormReuseType
		{
			get{
				return m_nFormReuseType;
			}
			set{
				m_nFormReuseType = value;
			}
		}
		
		public int EncryptType
		{
			get{
				return m_nEncryptType;
			}
			set{
				m_nEncryptType = value;
			}
		}
		
		public string TimeStamp
		{
			get{
				return m_strTimeStamp;
			}
			set{
				m_strTimeStamp = value;
			}
		}
		
		public List<InxSplitFile> SplitFileList
		{
			get{
				return m_strSplitFileList;
			}
		}
		//job文件目录
		public string JobPath
		{
			get{
				string strJobPath;
				// Everything before the last backslash, e.g. jobs\a\inx.xml gives jobs\a; a path
				// without a backslash gives -1, and Substring then throws
				// ArgumentOutOfRangeException.
				int removeIdx = m_strInxXmlPath.LastIndexOf("\\");
				strJobPath = m_strInxXmlPath.Substring(0, removeIdx);
				return strJobPath;
			}
		}
		
		public InxImp()
		{
			m_strInxXmlPath = "";
			m_nFileNum = 0;
			m_nTotalPage = 0;
			m_strTimeStamp = "";
			m_fPageWidth = 0;
			m_fPageHeight = 0;
			// BaseTemplatePage starts at 1 here and in Reset, while the numeric fields start at 0.
			m_nBaseTemplatePage = 1;
			m_nFormReuseType = 0;
			m_nEncryptType = 0;
			m_strSplitFileList = new List<InxSplitFile>();
		}
		/**
         * 从xml中提取信息
         */
		public InxImp(string strInxFilePath)
		{
			m_strSplitFileList = new List<InxSplitFile>();
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched during
			// Load.
			xmlDoc.XmlResolver = null;
			try{
				xmlDoc.PreserveWhitespace = true;				
				xmlDoc.Load(strInxFilePath);
				m_strInxXmlPath = strInxFilePath;
				XmlElement root = xmlDoc.DocumentElement;
				XmlNode node = root.SelectSingleNode("FileAttribute");
				
				// A missing FileAttribute element or a missing TotalPages, Num, TimeStamp or
				// PageSize attribute causes a null dereference that lands in the catch, so Loaded
				// ends false. Encrypt, BaseTemplatePage and FormReuseType are optional.
				m_nTotalPage = int.Parse(node.Attributes["TotalPages"].Value);
				m_nFileNum = int.Parse(node.Attributes["Num"].Value);
				m_strTimeStamp = node.Attributes["TimeStamp"].Value;
				XmlAttribute xmlAttri = node.Attributes["Encrypt"];
				if(null != xmlAttri){
					m_nEncryptType = int.Parse(xmlAttri.Value);
				}

				string strSize= node.Attributes["PageSize"].Value;
				char[] delimiterChars = {' '};
				// Extra spaces are tolerated, so "595.28  841.89" gives width 595.28 and height
				// 841.89; fewer than two numbers throws, and the load fails.
				string []sizeArr = strSize.Split(delimiterChars,StringSplitOptions.RemoveEmptyEntries); 
				m_fPageWidth = float.Parse(sizeArr[0], CultureInfo.InvariantCulture);
				m_fPageHeight = float.Parse(sizeArr[1], CultureInfo.InvariantCulture);
				
				xmlAttri = node.Attributes["BaseTemplatePage"];
				if(null != xmlAttri){
					m_nBaseTemplatePage = int.Parse(xmlAttri.Value);
				}
				
				xmlAttri = node.Attributes["FormReuseType"];
				if(null != xmlAttri){
					m_nFormReuseType = int.Parse(xmlAttri.Value);
				}			
				
				// Children are looked up by the names Num1..NumN, with N taken from the Num
				// attribute. A missing NumK is skipped, so SplitFileList can hold fewer entries
				// than FileNum.
				for(int i = 0; i < m_nFileNum; ++i)
				{
					string strChildPath = string.Format("Num{0}", i+1);
					XmlNode childNode = node.SelectSingleNode(strChildPath);
					XmlNode eachSplitChildNode = null;
					if(null != childNode)
					{
						InxSplitFile stSplitFile = new InxSplitFile();
						eachSplitChildNode = childNode.SelectSingleNode("Name");
						stSplitFile.m_strFileName = eachSplitChildNode.InnerText;
						
						eachSplitChildNode = childNode.SelectSingleNode("PageNum");
						string strPageNum = eachSplitChildNode.InnerText;
						stSplitFile.m_nPageNum = int.Parse(strPageNum);
						eachSplitChildNode = childNode.SelectSingleNode("PageRange");
						string strPageRange = eachSplitChildNode.InnerText;
						char[] rangeSplitChar = {' '};
						string []rangePageArr = eachSplitChildNode.InnerText.Split(rangeSplitChar,StringSplitOptions.RemoveEmptyEntries);
						// A range without exactly two numbers drops only that entry, whereas a
						// missing Name or PageNum child throws and fails the whole load.
						if(rangePageArr.Length == 2){
							stSplitFile.m_nFromPage = int.Parse(rangePageArr[0]);
							stSplitFile.m_nToPage = int.Parse(rangePageArr[1]);
						
							m_strSplitFileList.Add(stSplitFile);
						}
					}					
				}	
				m_bLoaded = true;	
			}catch(System.Exception ext){
				Trace.WriteLine(ext.Message);
				m_bLoaded = false;
				// Clearing keeps a failed load from exposing a partial list; scalar fields read
				// before the failure keep their values.
				m_strSplitFileList.Clear();
			}
		}
		
		public void IncrementFileNum()
		{
			m_nFileNum++;
		}
		
		public void IncrementPageNum()
		{
			m_nTotalPage++;
		}
		
		public void AddSplitFile(InxSplitFile splitFile)
		{
			// FileNum is not changed here; IncrementFileNum is a separate call, and Save writes
			// both values as they stand.
			m_strSplitFileList.Add(splitFile);
		}
		
		public void Reset()
		{
			m_strInxXmlPath = "";
			m_nFileNum = 0;
			m_nTotalPage = 0;
			m_strTimeStamp = "";
			m_fPageWidth = 0;
			m_fPageHeight = 0;
			m_nBaseTemplatePage = 1;
			m_nFormReuseType = 0;
			m_nEncryptType = 0;
			// The list is cleared rather than replaced, so a reference obtained earlier from
			// SplitFileList also sees it empty.
			m_strSplitFileList.Clear();
		}
		
		public void Save()
		{
			XmlWriterSettings indentSetting = new XmlWriterSettings();
			indentSetting.Indent = true;
			indentSetting.IndentChars = "    ";
			
			// XmlWriter.Create replaces any existing file at the index path.
			using(XmlWriter writer = XmlWriter.Create(m_strInxXmlPath, indentSetting))
			{
				writer.WriteStartElement("SplitFile");
				{
					writer.WriteStartElement("FileAttribute");
					{
						// Num comes from the counter while the NumK children come from the list,
						// so the two can disagree if only one of them was updated.
						writer.WriteAttributeString("Num", m_nFileNum.ToString());
						writer.WriteAttributeString("TotalPages", m_nTotalPage.ToString());
						writer.WriteAttributeString("TimeStamp", m_strTimeStamp);
						writer.WriteAttributeString("PageSize", m_fPageWidth.ToString(CultureInfo.InvariantCulture) + " " + m_fPageHeight.ToString(CultureInfo.InvariantCulture));
						writer.WriteAttributeString("BaseTemplatePage", m_nBaseTemplatePage.ToString());
						writer.WriteAttributeString("FormReuseType", m_nFormReuseType.ToString());
						// Any nonzero EncryptType is stored as "1", so a value of 2 reads back as
						// 1 on the next load.
						writer.WriteAttributeString("Encrypt", m_nEncryptType == 0?"0":"1");
						for(int i = 0; i < m_strSplitFileList.Count; ++i)
						{
							InxSplitFile splitFile = m_strSplitFileList[i];
							// Children are renumbered from 1 by list position, whatever names they
							// had when loaded.
							string strChildNum = string.Format("Num{0}", i+1);
							writer.WriteStartElement(strChildNum);
							splitFile.Write2Xml(writer);
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.Flush();
			}
		}
		
		
	}
}
