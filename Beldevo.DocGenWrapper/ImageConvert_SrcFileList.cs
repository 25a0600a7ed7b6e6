/*
 * Builds imageConvertFileList from the FileName children of one XML element, one
 * ImageConvert_SrcFile per path. The element's aligntype and rotate attributes act as defaults
 * that each FileName may override. Entries whose path is missing or names no existing file are
 * skipped. The list keeps document order, including repeated paths.
 */
using System.Collections;
using System.Xml;
using System.IO;
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Description of ImageConvert_SrcFIleList.
	/// 源文件列表及配置文件类
	/// </summary>
	public class ImageConvert_SrcFileList
	{
		//图片默认摆放方向
		public int aligntype;
		//图片默认旋转方向
		public int rotate;
		//源图片列表
		public ArrayList imageConvertFileList;
		public ImageConvert_SrcFileList(XmlNode root)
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
				XmlNodeList fileNodeList = elem.SelectNodes("FileName");
				foreach(XmlNode dirNode in fileNodeList)
				{
					XmlElement file = (XmlElement)dirNode;
					int nAlignType;
					int nRotate;
					string strfile = ""; 

					//默认值
					nAlignType = aligntype;
					nRotate = rotate;
					if(file.HasAttribute("aligntype")){
						string sTemp = file.GetAttribute("aligntype");
						nAlignType = int.Parse(sTemp);
					}
					if(file.HasAttribute("rotate")){
						string sTemp = file.GetAttribute("rotate");
						nRotate = int.Parse(sTemp);
					}
					if(file.HasAttribute("path")){
						strfile = file.GetAttribute("path");
					}
					// File.Exists returns false for the empty string, so a FileName without a path
					// attribute is dropped; a relative path resolves against the process's current
					// directory.
					if(File.Exists(strfile)){
						imageConvertFileList.Add(new ImageConvert_SrcFile(nAlignType, nRotate, strfile));
					}			
				}			
			}
		}
	}
}
