/*
 * Holds one source image's path with its alignment and rotation, passed through Align.GetAlign and
 * RotateOrient.GetRotateOrient, and an image type that ImageType.GetImageType derives from the
 * path.
 */
namespace Beldevo.DocGenWrapper
{
	/// <summary>
	/// Description of ImageConvert_SrcFile.
	/// 源图片及对应属性
	/// </summary>
	public class ImageConvert_SrcFile
	{
		public int aligntype;
		public int rotate;
		public string path;
		public int imagetype;
		public ImageConvert_SrcFile(int aligntype, int rotate, string path)
		{
			this.aligntype = Align.GetAlign(aligntype);
			this.rotate = RotateOrient.GetRotateOrient(rotate);
			this.path = path;
			this.imagetype = ImageType.GetImageType(path);
			
		}		
	}
}
