/*
 * Holds a table cell's formatting settings as a dictionary of boxed values keyed by name, and
 * converts them to and from an XML element. A new object is filled with defaults, and ToXml writes
 * only the attributes whose values differ from those defaults, plus a nested border when UseBorder
 * is true. CreateTableCellPropertyObjFromXML reads the same attributes back on top of either a
 * copy of a given base object or fresh defaults, so any attribute absent from the XML keeps its
 * base value. Float values are formatted and parsed with the invariant culture, so a value such as
 * 1.5 is written with a period whatever the machine's locale.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace Beldevo.DocGenWrapper
{
	public class TableCellPropertyObj
    {
        /// <summary>
        /// Values are boxed ints (alignments, rotation), floats (sizes, ratios, padding), bools
        /// (flags) and a BorderObj under "Border". ToXml unboxes each one with an exact cast, so
        /// storing a double 2.0 under "PaddingLeft" makes the (float) unbox throw
        /// InvalidCastException.
        /// </summary>
        protected Dictionary<string, object> m_CellAttribute;

        public Dictionary<string, object> CellAttribute
        {
            get { return m_CellAttribute; }
            // Replaces the whole dictionary. A dictionary missing some keys still serializes,
            // because ToXml checks ContainsKey before each read.
            set { m_CellAttribute = value; }
        }

        public TableCellPropertyObj()
        {
            m_CellAttribute = new Dictionary<string, object>();
            // Default uses Add, which throws on duplicate keys, so it can only run on the freshly
            // created empty dictionary.
            Default();
        }

        /// <summary>
        /// Copies only the keys the source holds and does not call Default. The "Border" entry gets
        /// a new BorderObj built from the old one, so the copy and the source hold different border
        /// objects. Every other entry is added as the same object reference.
        /// </summary>
        public TableCellPropertyObj(TableCellPropertyObj tableCellPropertyObj)
        {
            m_CellAttribute = new Dictionary<string, object>();
            foreach(KeyValuePair<string,object> item in tableCellPropertyObj.m_CellAttribute)
            {
                if (item.Key.CompareTo("Border") == 0)
                {
                    // Throws InvalidCastException if the source's "Border" entry is not a
                    // BorderObj.
                    BorderObj bo = new BorderObj((BorderObj)item.Value);
                    m_CellAttribute.Add(item.Key, bo);
                }
                else
                {
                    m_CellAttribute.Add(item.Key, item.Value);
                }
            }
        }

        /**
         * 设置默认属性
         */
        private void Default()
        {
            // These values are the same ones ToXml treats as unchanged and leaves out: 0 for ints
            // and most floats, false for flags, 2.5 for SpaceCharRatio, 2 for each padding side
            // and 1.1 for Leading.
            m_CellAttribute.Add("HAlignment", 0);
            m_CellAttribute.Add("VAlignment", 0);
            m_CellAttribute.Add("MinimumHeight", (float)0.0);
            m_CellAttribute.Add("NoWrap", false);
            m_CellAttribute.Add("FixedHeight", (float)0.0);
            m_CellAttribute.Add("Rotation", 0);
            m_CellAttribute.Add("Indent", (float)0.0);
            m_CellAttribute.Add("FollowingIndent", (float)0.0);
            m_CellAttribute.Add("RightIndent", (float)0.0);
            m_CellAttribute.Add("ExtraParagraphSpace", (float)0.0);
            // Written as (float)2.5 so the stored value equals the (float)2.5 that ToXml compares
            // against.
            m_CellAttribute.Add("SpaceCharRatio", (float)2.5);
            m_CellAttribute.Add("UseAscender", false);
            m_CellAttribute.Add("UseDescender", false);
            m_CellAttribute.Add("PaddingLeft", (float)2.0);
            m_CellAttribute.Add("PaddingRight", (float)2.0);
            m_CellAttribute.Add("PaddingTop", (float)2.0);
            m_CellAttribute.Add("PaddingBottom", (float)2.0);
            m_CellAttribute.Add("UseBorder", false);
            m_CellAttribute.Add("Border", new BorderObj());
            m_CellAttribute.Add("UseBorderPadding", false);
            // Stored as float; ToXml compares it with (float)1.1, so the default compares exactly
            // equal and is omitted.
            m_CellAttribute.Add("Leading", (float)1.1);
        }

        /// <summary>
        /// Opens an element with the given name, writes non-default values as attributes,
        /// optionally writes the border, then closes the element. XmlWriter requires attributes
        /// before any child content, so the border is written last.
        /// </summary>
        public void ToXml(XmlWriter write,string strElementName)
        {
            write.WriteStartElement(strElementName);
            if (m_CellAttribute.ContainsKey("HAlignment"))
            {
                // The unbox needs a boxed int. A value of 0 writes nothing, which the parser reads
                // back as the base value of 0 when it starts from defaults.
                int alignmentType = (int)m_CellAttribute["HAlignment"];
                if (alignmentType != 0)
                {
                    write.WriteAttributeString("HAlignment", alignmentType.ToString());
                }
            }
            if (m_CellAttribute.ContainsKey("VAlignment"))
            {
                int alignmentType = (int)m_CellAttribute["VAlignment"];
                if (alignmentType != 0)
                {
                    write.WriteAttributeString("VAlignment", alignmentType.ToString());
                }
            }
            if (m_CellAttribute.ContainsKey("MinimumHeight"))
            {
                float minimumHeight = (float)m_CellAttribute["MinimumHeight"];
                // This is an exact float comparison against zero. Only a stored value of exactly 0
                // is skipped.
                if (minimumHeight != (float)0.0)
                {
                    write.WriteAttributeString("MinimumHeight", minimumHeight.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("FixedHeight"))
            {
                float fixedHeight = (float)m_CellAttribute["FixedHeight"];
                if (fixedHeight != (float)0.0)
                {
                    write.WriteAttributeString("FixedHeight", fixedHeight.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("NoWrap"))
            {
                bool noWrap = (bool)m_CellAttribute["NoWrap"];
                if (noWrap)
                {
                    // Flags are written as "1" only when true. The parser treats any nonzero
                    // integer as true.
                    write.WriteAttributeString("NoWrap", "1");
                }
            }
            if (m_CellAttribute.ContainsKey("Rotation"))
            {
                int rotation = (int)m_CellAttribute["Rotation"];
                if (rotation != 0)
                {
                    write.WriteAttributeString("Rotation", rotation.ToString());
                }
            }
            if (m_CellAttribute.ContainsKey("Indent"))
            {
                float indent = (float)m_CellAttribute["Indent"];
                if (indent != (float)0.0)
                {
                    write.WriteAttributeString("Indent", indent.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("FollowingIndent"))
            {
                float followingIndent = (float)m_CellAttribute["FollowingIndent"];
                if (followingIndent != (float)0.0)
                {
                    write.WriteAttributeString("FollowingIndent", followingIndent.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("RightIndent"))
            {
                float rightIndent = (float)m_CellAttribute["RightIndent"];
                if (rightIndent != (float)0.0)
                {
                    write.WriteAttributeString("RightIndent", rightIndent.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("ExtraParagraphSpace"))
            {
                float extraParagraphSpace = (float)m_CellAttribute["ExtraParagraphSpace"];
                if (extraParagraphSpace != (float)0.0)
                {
                    write.WriteAttributeString("ExtraParagraphSpace", extraParagraphSpace.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("SpaceCharRatio"))
            {
                float spaceCharRatio = (float)m_CellAttribute["SpaceCharRatio"];
                // The reference value here is 2.5, not 0, matching the default set in Default.
                if (spaceCharRatio != (float)2.5)
                {
                    write.WriteAttributeString("SpaceCharRatio", spaceCharRatio.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (m_CellAttribute.ContainsKey("UseAscender"))
            {
                bool useAscender = (bool)m_CellAttribute["UseAscender"];
                if (useAscender)
                {
                    write.WriteAttributeString("UseAscender", "1");
                }
            }
            if (m_CellAttribute.ContainsKey("UseDescender"))
            {
                bool useDescender = (bool)m_CellAttribute["UseDescender"];
                if (useDescender)
                {
                    write.WriteAttributeString("UseDescender", "1");
                }
            }

            // The four sides are combined into one "Padding" attribute in the order left, right,
            // top, bottom. A missing key falls back to 2. For example, left 5 with the other three
            // sides at 2 writes "5 2 2 2". If all four are 2, the attribute is omitted.
            float paddingLeft = 2;
            float paddingRight = 2;
            float paddingTop = 2;
            float paddingBottom = 2;
            if (m_CellAttribute.ContainsKey("PaddingLeft"))
            {
                paddingLeft = (float)m_CellAttribute["PaddingLeft"];
            }
            if (m_CellAttribute.ContainsKey("PaddingRight"))
            {
                paddingRight = (float)m_CellAttribute["PaddingRight"];
            }

            if (m_CellAttribute.ContainsKey("PaddingTop"))
            {
                paddingTop = (float)m_CellAttribute["PaddingTop"];
            }
            if (m_CellAttribute.ContainsKey("PaddingBottom"))
            {
                paddingBottom = (float)m_CellAttribute["PaddingBottom"];
            }
            // If any single side differs from 2, all four values are written, because the parser
            // only accepts the attribute when it has at least four numbers.
            if (paddingLeft != 2 || paddingRight != 2 || paddingTop != 2 || paddingBottom != 2)
            {
                write.WriteAttributeString("Padding", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", paddingLeft, paddingRight, paddingTop, paddingBottom));
            }

            if (m_CellAttribute.ContainsKey("UseBorderPadding"))
            {
                bool bUseBorderPadding = (bool)m_CellAttribute["UseBorderPadding"];
                if (bUseBorderPadding)
                {
                    write.WriteAttributeString("UseBorderPadding", "1");
                }
            }

            if (m_CellAttribute.ContainsKey("Leading"))
            {
                float leading = (float)m_CellAttribute["Leading"];
                // A value parsed from the text "1.1" also becomes (float)1.1, so it compares equal
                // here and is left out.
                if (leading != (float)1.1)
                {
                    write.WriteAttributeString("Leading", leading.ToString(CultureInfo.InvariantCulture));
                }
            }

            // bUseBorder stays false when the key is missing, and then the border is skipped even
            // if a "Border" entry exists.
            bool bUseBorder = false;
            if (m_CellAttribute.ContainsKey("UseBorder"))
            {
                bUseBorder = (bool)m_CellAttribute["UseBorder"];

                if (bUseBorder)
                {
                    write.WriteAttributeString("UseBorder", "1");
                }
            }

            if (bUseBorder && m_CellAttribute.ContainsKey("Border"))
            {
                BorderObj bo = (BorderObj)m_CellAttribute["Border"];
                // This runs while the cell element is still open, after all attributes have been
                // written.
                bo.ToXml(write);
            }
            write.WriteEndElement();
        }

        public void ToXml(XmlWriter write)
        {
            // Uses "DefaultCellProperty" as the element name when none is given.
            ToXml(write, "DefaultCellProperty");
        }

		/// <summary>
		/// Returns null for a null root. Otherwise it starts from a copy of defaultCellPropertyObj,
		/// or from fresh defaults when that argument is null, and overwrites only the keys whose
		/// attributes are present. Bad numeric text makes int.Parse or float.Parse throw
		/// FormatException, so no object is returned.
		/// </summary>
		public static TableCellPropertyObj CreateTableCellPropertyObjFromXML(XmlNode root, TableCellPropertyObj defaultCellPropertyObj)
        {
            TableCellPropertyObj tp = null;
            Dictionary<string, object> cellAttribute = null;
            string value = "";
            if (root == null)
                return null;

            if (defaultCellPropertyObj != null)
            {
                tp = new TableCellPropertyObj(defaultCellPropertyObj);
                // cellAttribute is the new object's own dictionary, so each assignment below
                // changes tp directly. The base object is not changed.
                cellAttribute = tp.CellAttribute;
            }
            else
            {
                tp = new TableCellPropertyObj();
                cellAttribute = tp.CellAttribute;
            }
            // Throws InvalidCastException when root is not an element node.
            XmlElement xe = (XmlElement)root; 
            if (xe.HasAttribute("HAlignment"))
            {
                value = xe.GetAttribute("HAlignment");
                // Integers are parsed with the current culture. Floats below use the invariant
                // culture to match ToXml.
                int aligntype = int.Parse(value);
                cellAttribute["HAlignment"] = aligntype;
            }

            if (xe.HasAttribute("VAlignment"))
            {
                value = xe.GetAttribute("VAlignment");
                int aligntype = int.Parse(value);
                cellAttribute["VAlignment"] = aligntype;
            }

            if (xe.HasAttribute("MinimumHeight"))
            {
                value = xe.GetAttribute("MinimumHeight");
                float minimumHeight = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["MinimumHeight"] = minimumHeight;
            }

            if (xe.HasAttribute("FixedHeight"))
            {
                value = xe.GetAttribute("FixedHeight");
                float fixedHeight = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["FixedHeight"] = fixedHeight;
            }

            if (xe.HasAttribute("NoWrap"))
            {
                value = xe.GetAttribute("NoWrap");
                // Any nonzero integer, such as "2" or "-1", gives true. Text like "true" is not an
                // integer and throws FormatException.
                bool bNoWrap = int.Parse(value) == 0 ? false : true;
                cellAttribute["NoWrap"] = bNoWrap;
            }

            if (xe.HasAttribute("Rotation"))
            {
                value = xe.GetAttribute("Rotation");
                int rotation = int.Parse(value);
                cellAttribute["Rotation"] = rotation;
            }

            if (xe.HasAttribute("Indent"))
            {
                value = xe.GetAttribute("Indent");
                float indent = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["Indent"] = indent;
            }

            if (xe.HasAttribute("FollowingIndent"))
            {
                value = xe.GetAttribute("FollowingIndent");
                float followingIndent = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["FollowingIndent"] = followingIndent;
            }

            if (xe.HasAttribute("RightIndent"))
            {
                value = xe.GetAttribute("RightIndent");
                float rightIndent = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["RightIndent"] = rightIndent;
            }

            if (xe.HasAttribute("ExtraParagraphSpace"))
            {
                value = xe.GetAttribute("ExtraParagraphSpace");
                float extraParagraphSpace = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["ExtraParagraphSpace"] = extraParagraphSpace;
            }

            if (xe.HasAttribute("SpaceCharRatio"))
            {
                value = xe.GetAttribute("SpaceCharRatio");
                float spaceCharRatio = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["SpaceCharRatio"] = spaceCharRatio;
            }

            if (xe.HasAttribute("UseAscender"))
            {
                value = xe.GetAttribute("UseAscender");
                bool bUseAscender = int.Parse(value) == 0 ? false : true;
                cellAttribute["UseAscender"] = bUseAscender;
            }

            if (xe.HasAttribute("UseDescender"))
            {
                value = xe.GetAttribute("UseDescender");
                bool bUseDecender = int.Parse(value) == 0 ? false : true;
                cellAttribute["UseDescender"] = bUseDecender;
            }

            if (xe.HasAttribute("Padding"))
            {
                value = xe.GetAttribute("Padding");
                char []cs = new char[]{' '};
                // Empty entries are removed, so repeated spaces such as "5  2 2 2" still give four
                // tokens.
                string []sarray = value.Split(cs, StringSplitOptions.RemoveEmptyEntries);
                // With fewer than four tokens, the padding keeps its base values. Tokens after the
                // fourth are ignored.
                if (sarray.Length >= 4)
                {
                    float paddingLeft = float.Parse(sarray[0], CultureInfo.InvariantCulture);
                    float paddingRight = float.Parse(sarray[1], CultureInfo.InvariantCulture);
                    float paddingTop = float.Parse(sarray[2], CultureInfo.InvariantCulture);
                    float paddingBottom = float.Parse(sarray[3], CultureInfo.InvariantCulture);
                    cellAttribute["PaddingLeft"] = paddingLeft;
                    cellAttribute["PaddingRight"] = paddingRight;
                    cellAttribute["PaddingTop"] = paddingTop;
                    cellAttribute["PaddingBottom"] = paddingBottom;
                }
            }

            if (xe.HasAttribute("UseBorder"))
            {
                value = xe.GetAttribute("UseBorder");
                bool bUseBorder = int.Parse(value) == 0 ? false : true;
                cellAttribute["UseBorder"] = bUseBorder;

                // The border is read only when UseBorder is present and nonzero and a child
                // element named Border exists. Otherwise the base border, copied or new, is kept.
                if (bUseBorder && root.SelectSingleNode("Border") != null)
                {
                    XmlNode border = root.SelectSingleNode("Border");
                    BorderObj bo = BorderObj.CreateBorderObjFromXML(border);
                    cellAttribute["Border"] = bo;
                }
            }

            if (xe.HasAttribute("UseBorderPadding"))
            {
                value = xe.GetAttribute("UseBorderPadding");
                bool bUseBorderPadding = int.Parse(value) == 0 ? false : true;
                cellAttribute["UseBorderPadding"] = bUseBorderPadding;
            }

            if (xe.HasAttribute("Leading"))
            {
                value = xe.GetAttribute("Leading");
                float leading = float.Parse(value, CultureInfo.InvariantCulture);
                cellAttribute["Leading"] = leading;
            }
            return tp;
        }

        /// <summary>
        /// Same as the two-argument form, but missing attributes take the values set by Default.
        /// </summary>
        public static TableCellPropertyObj CreateTableCellPropertyObjFromXML(XmlNode root)
        {
            return CreateTableCellPropertyObjFromXML(root,null);
        }
    }
}
