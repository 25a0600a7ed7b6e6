/*
 * Holds the settings for an image watermark and adjusts two of them on construction. Overprint is
 * dropped whenever transparency is on. The mask flag survives only for a TIFF file whose
 * Win32ImageConvertWrapper.Check1BitTIFF call returns 0; for any other image type, or a nonzero
 * result, bmask ends false.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Beldevo.Win32Wrapper;

namespace Beldevo.DocGenWrapper
{
    public class WaterMark_Image
    {
        public float roate;

        public bool bmask;
        public CmykColor maskcolor;

        public bool transparency;
        public float objectopacity;
        public int blendmode;

        public bool overprint;

        public float offsetx;
        public float offsety;

        public bool ontoppage;

        public String path;

        public WaterMark_Image(float roate,
            bool bmask, CmykColor maskcolor,
            bool transparency, float objectopacity, int blendmode, bool overprint,
            float offsetx, float offsety,
            bool ontoppage,
            String path)
        {
            this.roate = roate;

            this.bmask = bmask;
            this.maskcolor = maskcolor;

            this.transparency = transparency;
            this.objectopacity = objectopacity;
            this.blendmode = blendmode;

            // Transparency takes precedence: with transparency true, overprint is stored as false
            // whatever was passed in.
            if (transparency == true)
            {
                this.overprint = false;
            }
            else
            {
                this.overprint = overprint;
            }

            this.offsetx = offsetx;
            this.offsety = offsety;

            this.ontoppage = ontoppage;

            this.path = path;

            // The image type is taken from path. Only the return code of the TIFF check is used,
            // and its four ref outputs are discarded.
            int imagetype = ImageType.GetImageType(path);
            if (imagetype == ImageType.TIFF)
            {
                int Compression = 0;
                int ncmprssRatioIndex = 0;
                float cmprssRatio = 0;
                float clsCmprssRatio = 0;
                int nRetCode = Win32ImageConvertWrapper.Check1BitTIFF(path, ref Compression, ref ncmprssRatioIndex, ref cmprssRatio, ref clsCmprssRatio);
                if (nRetCode != 0)
                {
                    this.bmask = false;
                    return;
                }
            }
            else
            {
                this.bmask = false;
            }
        }
    }
}
