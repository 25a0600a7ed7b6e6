/*
 * Holds the settings for a text watermark: stroke colour, transparency and opacity, font name,
 * style and size, the roate value, offsets, the ontoppage flag and the text itself.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Beldevo.Win32Wrapper;

namespace Beldevo.DocGenWrapper
{
    public class WaterMark_Str
    {
        public BaseColor strokepaint;

        public bool transparency;
        public float objectopacity;

        public String fontname;
        public int fontstyle;
        public float fontsize;

        public float roate;
        public float offsetx;
        public float offsety;

        public bool ontoppage;

        public String contents;

        /// <summary>
        /// Copies every argument into its field unchanged; unlike WaterMark_Image nothing is
        /// checked or adjusted, and fontstyle is not passed through FontStyle.GetFontStyle.
        /// </summary>
        public WaterMark_Str(BaseColor strokepaint, bool transparency, float objectopacity, String fontname, int fontstyle, float fontsize, float roate, float offsetx, float offsety, bool ontoppage, String contents)
        {
            this.strokepaint = strokepaint;
            this.transparency = transparency;
            this.objectopacity = objectopacity;
            this.fontname = fontname;
            this.fontstyle = fontstyle;
            this.fontsize = fontsize;
            this.roate = roate;
            this.offsetx = offsetx;
            this.offsety = offsety;
            this.ontoppage = ontoppage;
            this.contents = contents;
        }
    }
}
