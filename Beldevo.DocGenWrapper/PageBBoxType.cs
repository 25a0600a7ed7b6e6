namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// page box defined in pdf 1.5
    /// </summary>
    public class PageBBoxType
    {
        public const int MEDIA_BOXTYPE = 0;/// <summary>from Media,Bleed,Trim,Art to Crop box</summary>
        public const int CROP_BOXTYPE = 1;/// <summary>from Crop,Media to Media,Crop boxs</summary>
        public const int BLEED_BOXTYPE = 2;/// <summary>from Bleed,Media to Media,Bleed boxs</summary>
        public const int ART_BOXTYPE = 3;/// <summary>from Art,Media to Media,Art boxs</summary>
        public const int TRIM_BOXTYPE = 4;/// <summary>from Trim,Media to Media,Trim boxs</summary>

        /// <summary>Get the type of Page bound box in pdf file.</summary>
        /// <param name="nType">The type of page bound box is in:0===>Default;1===>CropBox;2===>BleedBox;
        /// 3===>ArtBox;4===>TrimBox;Other===>Default(MediaBox)</param>
        /// <returns>
        /// result Can be:
        ///     - 0           CMS_MEDIA_BOXTYPE
        ///     - 1           CMS_CROP_BOXTYPE
        ///     - 2           CMS_BLEED_BOXTYPE
        ///     - 3           CMS_ART_BOXTYPE
        ///     - 4           CMS_TRIM_BOXTYPE
        /// </returns>
        public static int GetPageBBoxType(int nType)
        {
            // Any value outside 0–4 falls back to MEDIA_BOXTYPE, so 7 or -1 both yield 0; valid
            // values pass through unchanged.
            int result = nType;
            //  judging of parameters       
            if ((nType != DocGenWrapper.PageBBoxType.MEDIA_BOXTYPE)
             && (nType != DocGenWrapper.PageBBoxType.CROP_BOXTYPE)
             && (nType != DocGenWrapper.PageBBoxType.BLEED_BOXTYPE)
             && (nType != DocGenWrapper.PageBBoxType.ART_BOXTYPE)
             && (nType != DocGenWrapper.PageBBoxType.TRIM_BOXTYPE))
            {
                result = DocGenWrapper.PageBBoxType.MEDIA_BOXTYPE;      // set to default type.
            }
            return result;
        }
        /// <summary>
        /// Maps a box type constant to its lowercase name.
        /// </summary>
        public static string GetPageBBoxTypeStr(int bboxtype)
        {
            string strBBox = "media";

            // Only 1–4 get their own name. 0 and any other value yield "media", even values never
            // passed through GetPageBBoxType.
            if (bboxtype == DocGenWrapper.PageBBoxType.CROP_BOXTYPE)
            {
                strBBox = "crop";
            }
            else if (bboxtype == DocGenWrapper.PageBBoxType.BLEED_BOXTYPE)
            {
                strBBox = "bleed";
            }
            else if (bboxtype == DocGenWrapper.PageBBoxType.ART_BOXTYPE)
            {
                strBBox = "art";
            }
            else if (bboxtype == DocGenWrapper.PageBBoxType.TRIM_BOXTYPE)
            {
                strBBox = "trim";
            }
            else
            {
                strBBox = "media";
            }

            return strBBox;
        }

    }
}
