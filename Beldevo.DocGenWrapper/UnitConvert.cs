namespace Beldevo.DocGenWrapper
{
    /// <summary>
    /// convert between pounds,millimeters and pixels
    /// </summary>
    public class UnitConvert
    {
        /// <summary>
        /// convert to POUND
        /// </summary>
        /// <param name="values">size value</param>
        /// <param name="unit">size unit</param>
        /// <returns>pound</returns>
        public static float Convert2POUND(float values, MeasureUnit unit)
        {
            float fPound = values;
            // Units other than MM, CM and INCH return the value unchanged, so it is taken as
            // already being in this unit.
            if (unit == MeasureUnit.UNIT_MM)
            {
                fPound = MM2POUND(values);
            }
            else if (unit == MeasureUnit.UNIT_CM)
            {
                fPound = CM2POUND(values);
            }
            else if (unit == MeasureUnit.UNIT_INCH)
            {
                fPound = INCH2POUND(values);
            }
            return fPound;
        }

        /// <summary>
        /// convert POUND to millimeter
        /// </summary>
        /// <param name="pound">POUND</param>
        /// <returns>MM</returns>
        public static float POUND2MM(float pound)
        {
            // Uses 72 units and 25.4 mm per inch, so 72 gives 25.4 mm.
            return pound * 25.4f/72;
        }

        /// <summary>
        /// convert POUND to pixel
        /// </summary>
        /// <param name="pound">POUND</param>
        /// <param name="dRes">resolution</param>
        /// <returns>pixel</returns>
        public static int POUND2PIXEL(float pound, float dRes)
        {
            // Adding 0.5 before the int cast rounds to nearest for non-negative results, e.g. 100
            // at 300 dpi is 416.67, which gives 417. Negative results truncate toward zero
            // instead.
            return (int)(pound * dRes/72 + 0.5f);
        }
        public static double PIXEL2POUND(int pixel, float dRes)
        {
            // There is no rounding here, so a round trip through POUND2PIXEL can be off by up to
            // half a pixel. A zero dRes yields infinity, or NaN when pixel is also zero.
            return pixel * 72f / dRes;
        }

        #region private function
        /// <summary>
        /// convert millimeter to POUND
        /// </summary>
        /// <param name="mm">millimeter</param>
        /// <returns>POUND</returns>
        private static float MM2POUND(float mm)
        {
            return mm*72/25.4f;
        }
        /// <summary>
        /// convert centimeter to POUND
        /// </summary>
        /// <param name="cm">centimeter</param>
        /// <returns>POUND</returns>
        private static float CM2POUND(float cm)
        {
            // 1 cm is 10 mm, so 2.54 cm gives 72.
            return cm * 72*10/25.4f;
        }
        /// <summary>
        /// convert inch to pounds
        /// </summary>
        /// <param name="inch">inch</param>
        /// <returns>POUND</returns>
        private static float INCH2POUND(float inch)
        {
            return inch * 72;
        }
        #endregion
    }
}
