namespace Beldevo.DocGenWrapper
{
    /**
	 * This is a bunch of constant defination
	 * corresponding to IPDFToolBox.
	 * It contains the TYPE constants.
	 * 
	 * @see IPDFToolBox
	 */
    public class PDFToolBoxTypeConst
    {
        // TYPE constants //////////////////////////////////////////////////////////////
        /***** TYPE START *****/
        public const int ImageConvert_Index = 1;
        /// <summary>
        /// Values are compiled into any assembly that reads them as const, so changing a number
        /// needs those assemblies rebuilt. Each value must stay distinct.
        /// </summary>
        public const int PDFNup_Index = 2;
        public const int PDFReversePage_Index = 3;
        public const int PDFSplit_Index = 4;
        public const int PDFExtract_Index = 5;
        public const int PDFConcat_Index = 6;
        public const int PDFDivide_Index = 7;
        public const int PDFNormalize_Index = 8;
        public const int PDFWatermark_Index = 9;
        public const int PDFBurst_Index = 10;
        public const int PDFInfoReader_Index = 11;
        public const int PDFBooklet_Index = 12;

        public const int PDFInsertPages_Index = 13;
        public const int PDFReplacePages_Index = 14;
        public const int PDFDeletePages_Index = 15;
        public const int PDFCropPages_Index = 16;

        /// <summary>
        /// Numbering skips 17 to 19 and 21, so values here are not contiguous and cannot be used as
        /// an array length.
        /// </summary>
        public const int PDFExtractText_Index = 20;
        public const int PDFDecryptInx_Index = 22;
        public const int PDFInxAutoImpose_Index = 23;

        public const int PDFDocPage_Index = 24;
        /***** TYPE END *****/
    }//of class PDFToolBoxTypeConst
}
