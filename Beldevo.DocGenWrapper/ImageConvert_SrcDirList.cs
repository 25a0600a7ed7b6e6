/*
 * Collects image files from the directories named by the DirPath children of one XML element,
 * without descending into subdirectories. Each file is wrapped as an ImageConvert_SrcFile in
 * imageConvertFileList. The element's aligntype and rotate attributes are defaults that each
 * DirPath may override for its own files. Each DirPath's ';'-separated filter patterns pick the
 * files, and a directory that does not exist is skipped silently. The list follows DirPath order,
 * then pattern order, then the order Directory.GetFiles returns.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Description of ImageConvert_SrcDIrList.
	/// 源目录及配置文件类,不进行递归搜索
	/// </summary>
	public class ImageConvert_SrcDirList
	{
		//图片默认摆放方向
		public int aligntype;
		//图片默认旋转方向
		public int rotate;
		//源图片列表
		public ArrayList imageConvertFileList;
		public ImageConvert_SrcDirList(XmlNode root)
		{
			imageConvertFileList = new ArrayList();
			aligntype = Align.CENTER;
			rotate = RotateOrient.NONE;
			
			if(root != null){
				XmlElement elem = (XmlElement)root;
				if(elem.HasAttribute("aligntype")){
					string sValue = elem.GetAttribute("aligntype");
					aligntype = int.Parse(sValue);
				}
				if(elem.HasAttribute("rotate")){
					string sValue = elem.GetAttribute("rotate");
					rotate = int.Parse(sValue);
				}																
				XmlNodeList dirNodeList = elem.SelectNodes("DirPath");
				foreach(XmlNode dirNode in dirNodeList)
				{
					XmlElement dir = (XmlElement)dirNode;
					int nAlignType;
					int nRotate;
					string strdir = ""; 
					string filter = "*.*";
					//默认值
					nAlignType = aligntype;
					nRotate = rotate;
					if(dir.HasAttribute("aligntype")){
						string sTemp = dir.GetAttribute("aligntype");
						nAlignType = int.Parse(sTemp);
					}
					if(dir.HasAttribute("rotate")){
						string sTemp = dir.GetAttribute("rotate");
						nRotate = int.Parse(sTemp);
					}
					if(dir.HasAttribute("filter")){
						filter = dir.GetAttribute("filter");
					}
					if(dir.HasAttribute("path")){
						strdir = dir.GetAttribute("path");
					}	
					if(Directory.Exists(strdir))
					{
						// Empty entries are dropped and the rest trimmed, so " *.jpg ; ;*.png"
						// yields two patterns; an all-empty filter adds no files.
						string[] filterArr = filter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						for(int i = 0;i < filterArr.Length; ++i)
						{
							string s = filterArr[i].Trim();
							filterArr[i] = s;
						}
						if(filterArr.Length >= 1)
						{
							foreach(string filterTmp in filterArr)
							{
								// A "*.*" anywhere replaces the whole list with the fixed image
								// patterns, so "*.png;*.*" searches all seven.
								if(filterTmp.CompareTo("*.*") == 0)
								{
									filterArr = new string[]{"*.bmp", "*.tiff", "*.tif", "*.jpeg", "*.jpg", "*.png", "*.gif"};
									break;
								}
							}
						}
						foreach(string filterKey in filterArr)
						{
							string [] filePathArr;
							filePathArr = Directory.GetFiles(strdir, filterKey);
							//直接过滤获取filePathArr结果有问题，需要重新提取后缀用来精确过滤
							string suffix = filterKey.Substring(1).ToLower();
							foreach(string filePath in filePathArr)
							{
								string checkPath = filePath.ToLower();
								int flag = checkPath.LastIndexOf(suffix);
								if(checkPath.Length - flag == suffix.Length)
								{
									// A pattern repeated in the filter adds the same file once per
									// repetition.
									imageConvertFileList.Add(new ImageConvert_SrcFile(nAlignType, nRotate, filePath));
								}
							}
							
						}
					}				
				}			
			}
		}
	}
}
