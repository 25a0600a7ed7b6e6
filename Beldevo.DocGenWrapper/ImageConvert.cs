/*
 * Builds one PDF with a page for each source image. The constructor reads a DstFile node and
 * SrcDir/SrcFile nodes from XML into option objects and merges their file lists into images.
 * Convert drops TIFFs the Win32 wrapper rejects, then creates the PDF. For each image it may
 * re-encode the file to a temporary JPEG, works out the size in points from its DPI, sizes or
 * aligns the page, draws the image and labels the page with the source file name. A failing image
 * is traced and skipped, and the return value reports whether any failed.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;
using Beldevo.Win32Wrapper;
using System.Diagnostics;


namespace Beldevo.DocGenWrapper
{
	public class ImageConvert
	{
		/// <summary>
		/// Output path, encryption, page size, margins and conversion settings read from the
		/// DstFile node; every page reads them.
		/// </summary>
		private ImageConvert_DstFile dstFile;
		private ImageConvert_SrcDirList srcDir;
		private ImageConvert_SrcFileList srcFile;
		/// <summary>
		/// Holds ImageConvert_SrcFile entries, directory entries before file entries; Convert casts
		/// each back, and CheckValidTiff removes rejected TIFFs from it in place.
		/// </summary>
		private ArrayList images;
		
		/// <summary>
		/// Requires a DstFile child and at least one of SrcDir or SrcFile, and throws when either
		/// is missing or when the combined list has no entries, so a new object starts with at
		/// least one image.
		/// </summary>
		public ImageConvert(XmlNode root)
		{
			XmlNode dstFileNode = root["DstFile"];
			XmlNode srcDirNode = root["SrcDir"];
			XmlNode srcFileNode = root["SrcFile"];

			if(dstFileNode == null)
			{
				throw new Exception("PDF_ImageConvert: dstFileNode is empty\n");
			}
			if(srcDirNode == null && srcFileNode == null)
			{
				throw new Exception("PDF_ImageConvert: srcDirNode and srcFileNode are empty\n");
			}

			dstFile = new ImageConvert_DstFile(dstFileNode);

			srcDir = null;
			if(srcDirNode != null)
			{
				srcDir = new ImageConvert_SrcDirList(srcDirNode);
			}

			srcFile = null;
			if(srcFileNode != null)
			{
				srcFile = new ImageConvert_SrcFileList(srcFileNode);
			}

			images = new ArrayList();
			if(srcDir != null)
			{
				images.AddRange(srcDir.imageConvertFileList);
			}
			if(srcFile != null)
			{
				images.AddRange(srcFile.imageConvertFileList);
			}

			if(images.Count == 0)
			{
				throw new Exception("PDF_ImageConvert: no file found in directory or specified\n");
			}
		}

		// return value: >=0,success; <0,failed
		public int Convert()
		{
			// Stays 0 unless some image throws in the loop; the early return below reports -1 on
			// its own.
			int nResult = 0;

			// Runs before the emptiness check because it can remove every entry, for example when
			// all sources are TIFFs the wrapper rejects.
			CheckValidTiff();

			// This return happens before the FileStream is created, so no output file is written.
			if(images.Count == 0)
			{
				Trace.AutoFlush = true;
				Trace.Indent();
				Trace.WriteLine("No invalid image exist, don't execute image convert anymore!!!");
				Trace.Unindent();
				return -1;
			}

			// Start: Create PDF File
			Document document = new Document();
			// FileMode.Create replaces any existing file at dstFile.path.
			PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(dstFile.path, FileMode.Create));
			// elecrocencrypt takes priority: encryption is set with null for both passwords and
			// passwordout is ignored; otherwise a non-empty passwordout is passed as both password
			// arguments.
			if(dstFile.elecrocencrypt)
			{
				writer.SetEncryption(null, null, -1, 4);
			}
			else if(dstFile.passwordout.Length > 0)
			{
				writer.SetEncryption(1, dstFile.passwordout, dstFile.passwordout, -1);
			}
			document.AddCreator("EpxService");
			document.AddAuthor("EpxService PDF Output");
			document.Open();

			PdfContentByte pcb = writer.DirectContent;
			PdfPageLabels pageLabels = new PdfPageLabels();

			// With a fixed size the page size is set once here and every page uses it; otherwise
			// it is set per image inside the loop.
			if(dstFile.bFixedPageSize)
			{
				document.SetPageSize(new Rectangle(dstFile.width, dstFile.height));
			}
			// End: Create PDF File


			bool bFirstImage = true;
			// bFirstImage stays true only if every image threw, which selects the placeholder
			// paragraph after the loop.
			foreach(object image_raw in images)
			{
				// Declared outside the try so the catch block can name the failing file.
				string sFileName = "";
				try
				{
					// Start: Set new document size and Preprocess the new image.
					ImageConvert_SrcFile image = (ImageConvert_SrcFile)image_raw;

					bool bConverted = false;
					string sCurrFile = image.path;
					sFileName = image.path;

					// Holds the TIFF file size in whole MiB (integer division by 1024*1024), e.g.
					// 25,165,824 bytes gives 24; for other types it stays 0. Only the tif2jpg test
					// reads it.
					int nLongFileNameSupport = 0;
					if(image.imagetype == ImageType.TIFF)
					{
						System.IO.FileInfo fileInfo = new System.IO.FileInfo(sCurrFile);
						nLongFileNameSupport = (int)(fileInfo.Length/1048576L);
					}

					
					if(dstFile.tif2jpg)
					{
						if(nLongFileNameSupport > dstFile.tiffsizehold)
						{
							// A TIFF larger than tiffsizehold MiB is re-encoded to a temporary
							// JPEG at jpgquality; if that fails, sCurrFile still points at the
							// original and bConverted stays false.
							string sTargetFile = System.IO.Path.GetTempFileName();
							bConverted = Win32ImageConvertWrapper.ConvertImage2Jpg(sCurrFile, sTargetFile, dstFile.jpgquality);
							if(bConverted)
							{
								sCurrFile = sTargetFile;
							}
						}
					}
					// These three types are re-encoded to a temporary JPEG every time, with no
					// size threshold; TIFF is not in this list, so a TIFF goes through at most one
					// conversion.
					if(image.imagetype == ImageType.JPEG ||
							image.imagetype == ImageType.PNG ||
							image.imagetype == ImageType.TGA)
					{
						string sTargetFile = System.IO.Path.GetTempFileName();
						bConverted = Win32ImageConvertWrapper.ConvertImage2Jpg(sCurrFile, sTargetFile, dstFile.jpgquality);
						if(bConverted)
						{
							sCurrFile = sTargetFile;
						}
					}

					int nImageDpiX = 72;
					int nImageDpiY = 72;

					bool bLongFileName = false;
					// bLongFileName is set for every TIFF that was not converted, regardless of
					// what IsBigSizeTIFF returns, so all such TIFFs load through GetInstance4Tiff.
					if(!bConverted && image.imagetype == ImageType.TIFF)
					{
						Win32ImageConvertWrapper.IsBigSizeTIFF(sCurrFile);
						bLongFileName = true;
					}

					iTextSharp.text.Image itext_image;
					
					if(bLongFileName)
					{
						itext_image = iTextSharp.text.Image.GetInstance4Tiff(sCurrFile);
					}
					else
					{
						itext_image = iTextSharp.text.Image.GetInstance(sCurrFile);
					}

					nImageDpiX = itext_image.DpiX;
					nImageDpiY = itext_image.DpiY;

					// TGA sources always use 72 DPI, whatever iText reports for the converted
					// file.
					if(image.imagetype == ImageType.TGA)
					{
						nImageDpiX = 72;
						nImageDpiY = 72;
					}

					// For JPEG the DPI read by the Win32 wrapper replaces iText's when they differ
					// by more than 0.01 on either axis; it is truncated to int, so 299.7 becomes
					// 299.
					if(image.imagetype == ImageType.JPEG)
					{
						float fDpiX, fDpiY;
						fDpiX = fDpiY = 0;
						Win32ImageConvertWrapper.GetJpgResolution(sCurrFile, ref fDpiX, ref fDpiY);

						if (Math.Abs(fDpiX - nImageDpiX) > 0.01f || Math.Abs(fDpiY - nImageDpiY) > 0.01f)
						{
							nImageDpiX = (int)fDpiX;
							nImageDpiY = (int)fDpiY;
						}
					}

					// At 10 DPI or less on either axis, a JPEG gets a second reading from the
					// wrapper; if either axis is still 10 or below, or the type is not JPEG, both
					// axes fall back to 72.
					if(nImageDpiX <= 10 || nImageDpiY <= 10)
					{
						// some tiff image Dpi is not right.
						if(image.imagetype == ImageType.JPEG)
						{
							float fDpiX, fDpiY;
							fDpiX = fDpiY = 0;
							Win32ImageConvertWrapper.GetJpgResolution(sCurrFile, ref fDpiX, ref fDpiY);
							nImageDpiX = (int)fDpiX;
							nImageDpiY = (int)fDpiY;
						}
						if(nImageDpiX <= 10 || nImageDpiY <= 10)
						{
							nImageDpiX = 72;
							nImageDpiY = 72;
						}
					}
					else if(nImageDpiX > 1200 || nImageDpiY > 1200)
					{
						// some image Dpi is too large.
						if(image.imagetype == ImageType.JPEG)
						{
							float fDpiX, fDpiY;
							fDpiX = fDpiY = 0;
							Win32ImageConvertWrapper.GetJpgResolution(sCurrFile, ref fDpiX, ref fDpiY);
							nImageDpiX = (int)fDpiX;
							nImageDpiY = (int)fDpiY;
						}
					}

					// Converts pixels to points at 72 per inch: a 2550 x 3300 pixel scan at 300
					// DPI becomes 612 x 792 points.
					float fImagePointWidth = 72f*itext_image.PlainWidth/nImageDpiX;
					float fImagePointHeight = 72f*itext_image.PlainHeight/nImageDpiY;

					itext_image.ScaleAbsolute(fImagePointWidth, fImagePointHeight);

					// The page is sized to the image plus margins. SetPageSize only affects the
					// page that NewPage starts next, so it must stay before that call.
					if(!dstFile.bFixedPageSize)
					{
						float fTempWidth = fImagePointWidth;
						float fTempHeight = fImagePointHeight;

						// For TIFFs loaded through GetInstance4Tiff, a rounded cosine of 0 means
						// InitialRotation is a quarter turn (e.g. pi/2 radians), so width and
						// height swap before sizing the page; a half turn gives -1 and no swap.
						if(bLongFileName && itext_image.InitialRotation != 0.0f)
						{
							int nTempHeight = (int)Math.Round(Math.Cos(itext_image.InitialRotation));
							if(nTempHeight == 0)
							{
								float fTemp = fTempHeight;
								fTempHeight = fTempWidth;
								fTempWidth = fTemp; 
							}
						}

						// A 90 or 270 degree rotation swaps the page sides: a 612 x 792 point
						// image with 36-point margins gets an 864 x 684 page instead of 684 x 864.
						if(image.rotate == RotateOrient.ANTICLOCKWISE90 ||
							image.rotate == RotateOrient.ANTICLOCKWISE270)
						{
							document.SetPageSize(new Rectangle(fTempHeight +dstFile.margin_left+dstFile.margin_right, fTempWidth +dstFile.margin_top+dstFile.margin_bottom));
						}
						else
						{
							document.SetPageSize(new Rectangle(fTempWidth +dstFile.margin_left+dstFile.margin_right, fTempHeight +dstFile.margin_top+dstFile.margin_bottom));
						}
					}
					// End: Set new document size and preprocess the new image.


					// Start: add the new image in the document
					document.NewPage();

					// The image's lower-left corner goes at the left and bottom margins; the page
					// was already sized to fit it, so no alignment is computed.
					if(!dstFile.bFixedPageSize)
					{
						if(image.rotate != RotateOrient.NONE)
						{
							if(image.rotate == RotateOrient.ANTICLOCKWISE90)
							{
								itext_image.RotationDegrees = 90;
							}
							else if(image.rotate == RotateOrient.ANTICLOCKWISE180)
							{
								itext_image.RotationDegrees = 180;
							}
							else if(image.rotate == RotateOrient.ANTICLOCKWISE270)
							{
								itext_image.RotationDegrees = 270;
							}
						}

						itext_image.SetAbsolutePosition(dstFile.margin_left, dstFile.margin_bottom);
						pcb.AddImage(itext_image);
					}
					else
					{
						// For quarter turns the point sizes are swapped so the alignment math
						// below uses the rotated footprint; the scale set earlier keeps the
						// unrotated sizes.
						if(image.rotate != RotateOrient.NONE)
						{
							if(image.rotate == RotateOrient.ANTICLOCKWISE90)
							{
								itext_image.RotationDegrees = 90;

								float fTemp = fImagePointWidth;
								fImagePointWidth = fImagePointHeight;
								fImagePointHeight = fTemp;
							}
							else if(image.rotate == RotateOrient.ANTICLOCKWISE180)
							{
								itext_image.RotationDegrees = 180;
							}
							else if(image.rotate == RotateOrient.ANTICLOCKWISE270)
							{
								itext_image.RotationDegrees = 270;

								float fTemp = fImagePointWidth;
								fImagePointWidth = fImagePointHeight;
								fImagePointHeight = fTemp;
							}
						}

						int nAlignType = image.aligntype;
						float x=0;
						float y=0;
						// x and y are offsets inside the content box (page minus margins),
						// measured from its lower-left corner because PDF y grows upward. CENTER
						// example: a 612-point page, 36-point margins and a 400-point image give x
						// = (612-72-400)/2 = 70, so the image starts at 106.
						switch(nAlignType)
						{
							case Align.CENTER:
								x = (dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth)/2;
								y = (dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight)/2;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.TOP:
								x = (dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth)/2;
								y = dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.BOTTOM:
								x = (dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth)/2;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, dstFile.margin_bottom);
								break;
							case Align.LEFT:
								y = (dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight)/2;
								itext_image.SetAbsolutePosition(dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.RIGHT:
								x = dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth;
								y = (dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight)/2;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.TOP_LEFT:
								y = dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight;
								itext_image.SetAbsolutePosition(dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.TOP_RIGHT:
								x = dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth;
								y = dstFile.height-dstFile.margin_top-dstFile.margin_bottom-fImagePointHeight;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							case Align.BOTTOM_LEFT:
								itext_image.SetAbsolutePosition(dstFile.margin_left, dstFile.margin_bottom);
								break;
							case Align.BOTTOM_RIGHT:
								x = dstFile.width-dstFile.margin_left-dstFile.margin_right-fImagePointWidth;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, dstFile.margin_bottom);
								break;
							// Scales to the content width, keeps the aspect ratio and centres
							// vertically; for quarter turns the sizes go back in unrotated order
							// because the point sizes were swapped above. A result taller than the
							// box is cut off by the clip below.
							case Align.FIT_HORIZONTAL:
								float nNewImageWidth1 = dstFile.width-dstFile.margin_left-dstFile.margin_right;
								float tempHeight1 = nNewImageWidth1/fImagePointWidth*fImagePointHeight;
								if(image.rotate == RotateOrient.ANTICLOCKWISE270 ||
									image.rotate == RotateOrient.ANTICLOCKWISE90)
								{
									itext_image.ScaleAbsolute(tempHeight1, nNewImageWidth1);
								}
								else
								{
									itext_image.ScaleAbsolute(nNewImageWidth1, tempHeight1);
								}

								y = (dstFile.height-dstFile.margin_top-dstFile.margin_bottom-tempHeight1)/2;
								itext_image.SetAbsolutePosition(dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							// Mirrors FIT_HORIZONTAL with the axes exchanged: fills the content
							// height and centres horizontally.
							case Align.FIT_VERTICAL:
								float nNewImageHeight2 = dstFile.height-dstFile.margin_top-dstFile.margin_bottom;
								float nNewImageWidth2 = nNewImageHeight2/fImagePointHeight*fImagePointWidth;
								if(image.rotate == RotateOrient.ANTICLOCKWISE270 ||
									image.rotate == RotateOrient.ANTICLOCKWISE90)
								{
									itext_image.ScaleAbsolute(nNewImageHeight2, nNewImageWidth2);
								}
								else
								{
									itext_image.ScaleAbsolute(nNewImageWidth2, nNewImageHeight2);
								}

								x = (dstFile.width-dstFile.margin_left-dstFile.margin_right-nNewImageWidth2)/2;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, dstFile.margin_bottom);
								break;
							// Stretches to fill the whole content box, so the aspect ratio is not
							// kept.
							case Align.FIT:
								float nNewImageHeight3 = dstFile.height-dstFile.margin_top-dstFile.margin_bottom;
								float nNewImageWidth3 = dstFile.width-dstFile.margin_left-dstFile.margin_right;
								if(image.rotate == RotateOrient.ANTICLOCKWISE270 ||
									image.rotate == RotateOrient.ANTICLOCKWISE90)
								{
									itext_image.ScaleAbsolute(nNewImageHeight3, nNewImageWidth3);
								}
								else
								{
									itext_image.ScaleAbsolute(nNewImageWidth3, nNewImageHeight3);
								}

								itext_image.SetAbsolutePosition(dstFile.margin_left, dstFile.margin_bottom);
								break;
							// Scales by the smaller ratio so the whole image fits with its shape
							// kept, then centres it. Example: a 540 x 720 box and a 1080 x 720
							// image give ratios 0.5 and 1.0, so 540 x 360 at y offset (720-360)/2
							// = 180.
							case Align.FIT_AUTO:
								float nNewImageWidth4 = dstFile.width-dstFile.margin_left-dstFile.margin_right;
								float nNewImageHeight4 = dstFile.height-dstFile.margin_top-dstFile.margin_bottom;
								float fRatio = Math.Min(nNewImageWidth4/fImagePointWidth, nNewImageHeight4/fImagePointHeight);
								nNewImageWidth4 = fRatio*fImagePointWidth;
								nNewImageHeight4 = fRatio*fImagePointHeight;

								if(image.rotate == RotateOrient.ANTICLOCKWISE270 ||
									image.rotate == RotateOrient.ANTICLOCKWISE90)
								{
									itext_image.ScaleAbsolute(nNewImageHeight4, nNewImageWidth4);
								}
								else
								{
									itext_image.ScaleAbsolute(nNewImageWidth4, nNewImageHeight4);
								}

								x = (dstFile.width-dstFile.margin_left-dstFile.margin_right-nNewImageWidth4)/2;
								y = (dstFile.height-dstFile.margin_top-dstFile.margin_bottom-nNewImageHeight4)/2;
								itext_image.SetAbsolutePosition(x+dstFile.margin_left, y+dstFile.margin_bottom);
								break;
							default:
								itext_image.SetAbsolutePosition(dstFile.margin_left, dstFile.margin_top);
								break;
						}

						bool bOutputBorder = false;
						if(bOutputBorder)
						{
							pcb.Rectangle(dstFile.margin_left-1, dstFile.margin_bottom-1, 
								dstFile.width-(dstFile.margin_left+dstFile.margin_right)+2, 
								dstFile.height-(dstFile.margin_top+dstFile.margin_bottom)+2);
							pcb.Stroke();
						}

						// add the image in the pdf context only
						pcb.Rectangle(dstFile.margin_left, dstFile.margin_bottom, 
							dstFile.width-(dstFile.margin_left+dstFile.margin_right), 
							dstFile.height-(dstFile.margin_top+dstFile.margin_bottom));
						// The clip rectangle is the content box; NewPath ends the path without
						// painting it, so only the image drawn next is limited to the margins.
						pcb.Clip();
						pcb.NewPath();

						// add the image in the pdf context
						pcb.AddImage(itext_image);
					}
					// End: add the new image in the document

					if(bConverted)
					{
						System.IO.File.Delete(sCurrFile); // if converted, then delete the temp file
					}

					// Start: set the PageLabel for the new page
					string sFileSrcName = image.path;
					// The page label is the source name after the last backslash, e.g. dir\a.tif
					// gives a.tif; a backslash at index 0 is kept because splitPos must be above
					// 0.
					int splitPos = sFileSrcName.LastIndexOf('\\');
					if(splitPos > 0)
					{
						sFileSrcName = sFileSrcName.Substring(splitPos+1);
					}
					pageLabels.AddPageLabel(writer.PageNumber, 
						5, 
						sFileSrcName);
					// End: set the PageLabel for the new page

					bFirstImage = false;
				}
				catch(Exception e)
				{
					// The failing image is traced with its path and skipped; the PDF still gets
					// the remaining pages and the method returns -1.
					string errorString = string.Format("The Error File Name: {0}\n", sFileName);
					Trace.AutoFlush = true;
					Trace.Indent();
					Trace.WriteLine(e.Message);
					Trace.WriteLine(errorString);
					Trace.Unindent();
					nResult = -1;
					continue;
				}
			}

			// Page labels are attached only when at least one image page was written.
			if(bFirstImage)
			{
				// the image array is empty, add some error tip to the new document.
				document.Add(new Paragraph("No invalide image exist!!!"));
			}
			else
			{
				// set the PageLabel for the document
				writer.PageLabels = pageLabels;
			}

			// Close Doc
			document.Close();
			
			return nResult;
		}

		/// <summary>
		/// check the image files in System.Collections.ArrayList
		/// and remove the file which can not be recognized by the Win32.
		/// </summary>
		private void CheckValidTiff()
		{
			// Rejected entries are collected first and removed after the loop, because changing an
			// ArrayList while foreach enumerates it throws.
			System.Collections.ArrayList invalidFiles = new System.Collections.ArrayList();
			foreach(object image_raw in images)
			{
				ImageConvert_SrcFile image = (ImageConvert_SrcFile)image_raw;
				string sCurrFile = image.path;

				if(image.imagetype == ImageType.TIFF)	// only check the TIFF image files
				{
					int nErrorCode = Win32ImageConvertWrapper.IsSupportedTIFFImage(sCurrFile);
					// A TIFF is dropped only when both IsSupportedTIFFImage and IsCIELABTIFFImage
					// return a nonzero code; the CIELAB check runs only after the first one fails.
					if(nErrorCode != 0)
					{
						nErrorCode = Win32ImageConvertWrapper.IsCIELABTIFFImage(sCurrFile);
					}
					if(nErrorCode != 0)
					{
						string errorString = string.Format("The File:  {0} is not invalide\n", sCurrFile);
						Trace.AutoFlush = true;
						Trace.Indent();
						Trace.WriteLine(errorString);
						Trace.Unindent();
						invalidFiles.Add(image_raw);
					}
				}
			}

			foreach(object image_raw in invalidFiles)
			{
				images.Remove(image_raw);
			}
		}
	}
}
