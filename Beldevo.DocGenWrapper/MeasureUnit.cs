/*
 * Four length units: millimetres, centimetres, inches and points, numbered 0–3.
 */
namespace Beldevo.DocGenWrapper
{
    public enum MeasureUnit
    {
        UNIT_MM = 0,
        UNIT_CM = 1,
        UNIT_INCH = 2,
        UNIT_POINT = 3
    }
}
