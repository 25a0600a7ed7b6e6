/*
 * Holds one separation to be drawn: its image file, separation name and four CMYK alternate
 * values.
 */
namespace Beldevo.DocGenWrapper
{
    public class SeparationImage
    {
        private string strImageFile;
        private string strSeparationName;
        private float[] altColors;

        /// <summary>
        /// The alternates default to 0, 0, 0, 1 when the array is null or not exactly four long,
        /// and they are copied, so later changes to the caller's array do not reach this object.
        /// </summary>
        public SeparationImage(string strImageFile, string strSeparationName, float[] altColors)
        {
            this.strImageFile = strImageFile;
            this.strSeparationName = strSeparationName;
            this.altColors = new float[4]{0, 0, 0, 1};

            if(null != altColors && 4 == altColors.Length)
            {
                this.altColors[0] = altColors[0];
                this.altColors[1] = altColors[1];
                this.altColors[2] = altColors[2];
                this.altColors[3] = altColors[3];
            }
        }

        #region properies
        public string ImageFile
        {
            get{ return strImageFile; }
        }

        public string SeparationName
        {
            get { return strSeparationName;  }
        }

        public float[] AltColors
        {
            get { return altColors; }
        }

        #endregion
    }
}
