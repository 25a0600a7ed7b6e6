/*
 * Reads the output settings for an image conversion from the attributes of one XML element into
 * public fields: page size, image margins, JPEG quality, the TIFF-to-JPEG switch and its
 * threshold, target path, output password and an encryption flag. All parsing happens in the
 * constructor. Each field starts at a default and is overwritten only when its attribute is
 * present. Floats are parsed with the invariant culture, so "595.5" reads the same on any locale,
 * and a malformed number throws its parse exception out of the constructor. A missing or empty
 * path ends in an exception, so a constructed object always has a non-empty path.
 */
using System;
using System.Globalization;
using System.Xml;
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Description of ImageConvert_DStFile.
	/// 目标文件配置类
	/// </summary>
	public class ImageConvert_DstFile
	{
		/// <summary>
		/// True only when both width and height attributes are given; otherwise width and height
		/// stay 0.
		/// </summary>
		public bool bFixedPageSize;		
		//页面尺寸
		public float width;
		public float height;
		//图片距离页面距离
		public float margin_left;
		public float margin_top;
		public float margin_right;
		public float margin_bottom;
		public int jpgquality;
		//是否将tiff转换成jpg
		public bool tif2jpg;
		//tiff转jpg后图像尺寸临界点
		public int tiffsizehold;
		//目标文件路径
		public string path;			
		//pdfencrypt
		public string passwordout;
		public bool elecrocencrypt;
		
		public ImageConvert_DstFile(XmlNode root)
		{
			// A null root skips all parsing and leaves path empty, so it always reaches the
			// exception at the end.
			bFixedPageSize =false;
			width = 0.0f;
			height = 0.0f;
			margin_left = 0.0f;
			margin_top = 0.0f;
			margin_right = 0.0f;
			margin_bottom = 0.0f;
			tif2jpg = false;
			tiffsizehold = 4;
			path = "";
			passwordout = "";
			elecrocencrypt = false;
			
			if(root != null){
				XmlElement  pageSizeElem = (XmlElement)root;
				//解析页面尺寸
				if(pageSizeElem.HasAttribute("width") && pageSizeElem.HasAttribute("height")){
					bFixedPageSize = true;
					string sWidth = pageSizeElem.GetAttribute("width");
					width = float.Parse(sWidth, CultureInfo.InvariantCulture);
					string sHeight = pageSizeElem.GetAttribute("height");
					height = float.Parse(sHeight, CultureInfo.InvariantCulture);
				}
				//解析图片距离页面边距
				if(pageSizeElem.HasAttribute("margin")){					
					string margin = pageSizeElem.GetAttribute("margin");
					string[] arr = margin.Split(';');
					// Exactly four ';'-separated values in left;top;right;bottom order are
					// accepted, e.g. "10;20;10;20". Any other count keeps all four margins at 0.
					if(arr.Length == 4){
						margin_left = float.Parse(arr[0], CultureInfo.InvariantCulture);
						margin_top = float.Parse(arr[1], CultureInfo.InvariantCulture);
						margin_right = float.Parse(arr[2], CultureInfo.InvariantCulture);
						margin_bottom = float.Parse(arr[3], CultureInfo.InvariantCulture);						
					}
				}
				//jpg质量
				if(pageSizeElem.HasAttribute("jpgquality")){
					string  sValue = pageSizeElem.GetAttribute("jpgquality");
					jpgquality = int.Parse(sValue);
				}else{
					// The default of 90 applies only when the element exists but lacks the
					// attribute.
					jpgquality = 90;
				}																		
				//tiff是否转jpg
				if(pageSizeElem.HasAttribute("tif2jpg")){
					string sValue = pageSizeElem.GetAttribute("tif2jpg");
					// Only the integer 1 turns the flag on; "0" or "2" leave it off, and a
					// non-integer such as "true" throws.
					int nFlag = int.Parse(sValue);
					tif2jpg = (nFlag == 1);
				}
				//tiff转jpg后的图像临界尺寸
				if(pageSizeElem.HasAttribute("tiffsizehold")){
					string sValue = pageSizeElem.GetAttribute("tiffsizehold");
					tiffsizehold = int.Parse(sValue);
					// Values below 4 are raised to 4, so "2" becomes 4, which is also the default.
					if(tiffsizehold < 4){
						tiffsizehold = 4;
					}
				}
				if(pageSizeElem.HasAttribute("path")){
					path = pageSizeElem.GetAttribute("path");					
				}
				if(pageSizeElem.HasAttribute("passwordout")){
					passwordout = pageSizeElem.GetAttribute("passwordout");
				}
				//是否需要加密
				if(pageSizeElem.HasAttribute("elecrocencrypt")){
					string sFlag = pageSizeElem.GetAttribute("elecrocencrypt");
					int nFlag = int.Parse(sFlag);
					elecrocencrypt = (nFlag == 1);
				}
							
			}
			// The check sits outside the root test so that a null root fails here too.
			if(path.Length == 0){
				throw new Exception("ImageConvert_DstFile:: path attribute is empty\n");
			}
					
		}		
	}
}
