/*
 * Holds a colour as a model code plus two component sets, RGB and CMYK, where the code picks the
 * active set. It moves the colour to and from an XML element with Type, RGB and CMYK attributes.
 * ToXml writes both sets. CreateColorObjFromXML reads back only the set named by Type and leaves
 * the other at its constructor default, so a round trip keeps the active colour but loses edits to
 * the inactive set.
 */
using System;
using System.Xml;
using iTextSharp.text.pdf;
using iTextSharp.text;
namespace Beldevo.DocGenWrapper
{
  public class ColorObj
  {
    protected Int32 m_nType; //0 RGB 1 CMYK
    protected Int32 m_nRed;
    protected Int32 m_nGreen;
    protected Int32 m_nBlue;

    protected Int32 m_nCyan;
    protected Int32 m_nMagenta;
    protected Int32 m_nYellow;
    protected Int32 m_nBlack;
    /// <summary>
    /// The default is RGB black. CMYK is set to 0, 0, 0, 100 so that switching ColorType to 1 also
    /// yields black.
    /// </summary>
    public ColorObj()
    {
      m_nType = 0;
      m_nRed = 0;
      m_nGreen = 0;
      m_nBlue = 0;
      m_nCyan = m_nMagenta = m_nYellow = 0;
      m_nBlack = 100;
    }
    /// <summary>
    /// The CMYK set stays at the black default, 0, 0, 0, 100, whatever RGB values are passed.
    /// </summary>
    public ColorObj(Int32 nRed,Int32 nGreen,Int32 nBlue)
    {
      m_nType = 0;
      m_nRed = nRed;
      m_nGreen = nGreen;
      m_nBlue = nBlue;
      m_nCyan = m_nMagenta = m_nYellow = 0;
      m_nBlack = 100;
    }
    /// <summary>
    /// The inactive RGB set becomes 255, 255, 255.
    /// </summary>
    public ColorObj(Int32 nCyan, Int32 nMagenta, Int32 nYellow, Int32 nBlack)
    {
      m_nType = 1;
      m_nRed = 255;
      m_nGreen = 255;
      m_nBlue = 255;
      m_nCyan = nCyan;
      m_nMagenta = nMagenta;
      m_nYellow = nYellow;
      m_nBlack = nBlack;
    }
    /// <summary>
    /// Copies all eight fields, including the inactive set, so the copy compares equal under
    /// Equals.
    /// </summary>
    public ColorObj(ColorObj colorObj)
    {
      m_nType = colorObj.m_nType;
      m_nRed = colorObj.m_nRed;
      m_nGreen = colorObj.m_nGreen;
      m_nBlue = colorObj.m_nBlue;
      m_nCyan = colorObj.m_nCyan;
      m_nMagenta = colorObj.m_nMagenta;
      m_nYellow = colorObj.m_nYellow;
      m_nBlack = colorObj.m_nBlack;
    }
    public void ToXml(System.Xml.XmlWriter write, string strElementName)
    {
      write.WriteStartElement(strElementName);
      write.WriteAttributeString("Type", m_nType.ToString());
      // Components are joined by single spaces, for example "0 0 0" for the default colour. This
      // matches the space splitting in CreateColorObjFromXML.
      write.WriteAttributeString("RGB", String.Format("{0} {1} {2}", m_nRed, m_nGreen, m_nBlue));
      write.WriteAttributeString("CMYK", String.Format("{0} {1} {2} {3}",
        m_nCyan, m_nMagenta, m_nYellow, m_nBlack));
      write.WriteEndElement();
    }
    public void ToXml(System.Xml.XmlWriter write)
    {
      ToXml(write, "Color");
    }
    /// <summary>
    /// A null node yields null. Otherwise the result starts as the default RGB black and is
    /// replaced only when Type is 0 or 1 and the matching attribute has enough numbers.
    /// </summary>
    public static ColorObj CreateColorObjFromXML(XmlNode root)
    {
      ColorObj colorObj = new ColorObj();
      if (root == null)
      {
        return null;
      }
      // The cast throws InvalidCastException when the node is not an element. Non-numeric Type or
      // component text makes Int32.Parse throw FormatException.
      XmlElement colorElement = (XmlElement)(root);
      char[] blankSeparator = { ' ' };
      if (colorElement.HasAttribute("Type"))
      {
        String strValue = colorElement.GetAttribute("Type");
        Int32 nValue = Int32.Parse(strValue);
        if (nValue == 0)
        {
          strValue = colorElement.GetAttribute("RGB");
          // Repeated spaces are ignored, so "10  20 30 40" reads as 10, 20, 30, and the fourth
          // value is dropped. Fewer than three values leave the default black.
          String[] colorStr = strValue.Split(blankSeparator,StringSplitOptions.RemoveEmptyEntries);
          if (colorStr.Length >= 3)
          {
            Int32 nRed = Int32.Parse(colorStr[0]);
            Int32 nGreen = Int32.Parse(colorStr[1]);
            Int32 nBlue = Int32.Parse(colorStr[2]);
            colorObj = new ColorObj(nRed, nGreen, nBlue);
          }
        }
        else if (nValue == 1)
        {
          strValue = colorElement.GetAttribute("CMYK");
          String[] colorStr = strValue.Split(blankSeparator, StringSplitOptions.RemoveEmptyEntries);
          if (colorStr.Length >= 4)
          {
            Int32 nCyan = Int32.Parse(colorStr[0]);
            Int32 nMagenta = Int32.Parse(colorStr[1]);
            Int32 nYellow = Int32.Parse(colorStr[2]);
            Int32 nBlack = Int32.Parse(colorStr[3]);
            colorObj = new ColorObj(nCyan, nMagenta, nYellow, nBlack);
          }
        }
      }
      return colorObj;
    }
    /// <summary>
    /// Compares the type and all seven components, so two RGB colours that differ only in the
    /// inactive CMYK set are unequal. This overload does not override object.Equals, so calls made
    /// through an object reference still use reference equality.
    /// </summary>
    public virtual bool Equals(ColorObj obj)
    {
      Boolean bRet = true;
      if (obj == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }
      if (this.m_nType != obj.m_nType)
      {
        return false;
      }
      if (m_nRed != obj.m_nRed || m_nGreen != obj.m_nGreen || m_nBlue != obj.m_nBlue)
      {
        return false;
      }
      if (m_nCyan != obj.m_nCyan || m_nMagenta != obj.m_nMagenta || m_nYellow != obj.m_nYellow || m_nBlack != obj.m_nBlack)
      {
        return false;
      }
      return bRet;
    }

    public Boolean IsRGB
    {
      get { return (this.m_nType == 0); }
    }
    public Boolean IsCMYK
    {
      get { return (this.m_nType == 1); }
    }
    /// <summary>
    /// The setter accepts any integer. A value other than 0 or 1 makes both IsRGB and IsCMYK false.
    /// </summary>
    public Int32 ColorType
    {
      get { return m_nType; }
      set { m_nType = value; }
    }
    public Int32 Red
    {
      get { return m_nRed; }
      set { m_nRed = value; }
    }
    public Int32 Green
    {
      get { return m_nGreen; }
      set { m_nGreen = value; }
    }
    public Int32 Blue
    {
      get { return m_nBlue; }
      set { m_nBlue = value; }
    }
    public Int32 Cyan
    {
      get { return m_nCyan; }
      set { m_nCyan = value; }
    }
    public Int32 Magenta
    {
      get { return m_nMagenta; }
      set { m_nMagenta = value; }
    }
    public Int32 Yellow
    {
      get { return m_nYellow; }
      set { m_nYellow = value; }
    }
    public Int32 Black
    {
      get { return m_nBlack; }
      set { m_nBlack = value; }
    }
  }
}
