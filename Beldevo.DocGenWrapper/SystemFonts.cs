/*
 * Builds a static map from font family name to TrueType file name, once per AppDomain, from
 * font2file.ini in the directory returned by PDFToolBox.GetCurrentDLLPath, and answers lookups
 * against it. If the ini file is missing, Win32TrueTypeInI.AutoExec is called first, and the same
 * path is parsed either way. Only key=value lines under the [TTFont2FileMap] section enter the
 * map. After the static constructor, the lookup methods only read the Hashtable.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Diagnostics;
using Beldevo.Win32Wrapper;


namespace Beldevo.DocGenWrapper
{
	/**
	 * SystemFonts is a Utility Class
	 * It contains a FontName-TTFileName Map, to help to load the related ttf file.
	 */
    public class SystemFonts
    {
        /// <summary>
        /// Maps family name to file name. Each key is the exact text before the first '=' of an ini
        /// line, with case and spaces kept, because the Hashtable uses its default case-sensitive
        /// comparer.
        /// </summary>
        private static Hashtable m_ttFonMap;

        static SystemFonts()
        {
            m_ttFonMap = new Hashtable();

            String path = PDFToolBox.GetCurrentDLLPath();
            path += "\\font2file.ini";
            if (!File.Exists(path))
            {
                InitTrueTypeMap();
            }
            // This runs even right after InitTrueTypeMap. If the file still does not exist, the
            // StreamReader throws inside ParseFontMap, the message is traced, and the map stays
            // empty.
            ParseFontMap(path, m_ttFonMap);
        }

        private static void InitTrueTypeMap()
        {
            Win32TrueTypeInI.AutoExec();
        }
        private static void ParseFontMap(String strStartPath, Hashtable m_ttFonMap)
        {
            // This starts false, so pairs that appear before any section header are ignored.
            bool inTttf = false;

            try
            {
                StreamReader sr = new StreamReader(strStartPath, System.Text.Encoding.Default);
                String line = sr.ReadLine();
                while (line != null)
                {
                    if (line.Length != 0)
                    {
                        if (line[0] == '[')
                        {
                            int rightpos = line.IndexOf(']');
                            // A line that starts with '[' but has no ']' is skipped and leaves the
                            // current section unchanged.
                            if (rightpos == -1)
                            {
                                line = sr.ReadLine();
                                continue;
                            }
                            String className = line.Substring(1, rightpos - 1);  //[1,rightpos-1]
                            if (className.Equals("TTFont2FileMap"))
                            {
                                inTttf = true;
                            }
                            else
                            {
                                inTttf = false;
                            }
                        }
                        else if (inTttf == true && line.IndexOf('=') > 0)
                        {
                            // The IndexOf('=') > 0 test above rules out lines that begin with '='.
                            // Only the first '=' splits the line, so "A=b=c" maps "A" to "b=c".
                            int j = line.IndexOf('=');
                            String sName = line.Substring(0, j);
                            String fName = line.Substring(j + 1);
                            // Indexer assignment means a repeated family name keeps the last value
                            // in the file.
                            m_ttFonMap[sName] = fName;
                        }
                    }// end if
                    line = sr.ReadLine();
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                // A read error ends parsing, and entries added before the error stay in the map.
                Trace.WriteLine(ex.Message);
            }

        }

        //
        // trueTypeMap operations
        //

        /**
         * Get True Type File (<tt>*.ttf</tt>) Name
         * @param strFamilylName The Font Family lName
         * @return The Related ttf FileName
         */
        public static String GetTrueTypeFileName(String strFamilylName)
        {
            try
            {
                // A missing name gives null from the Hashtable. Only a null name throws
                // ArgumentNullException, which lands in the catch and returns the "Arial" entry;
                // that entry is null too if the ini has none.
                return (String)m_ttFonMap[strFamilylName];
            }
            catch (Exception ex)
            {
                Trace.AutoFlush = true;
                Trace.Indent();
                Trace.WriteLine(ex.Message);
                Trace.Unindent();
                return (String)m_ttFonMap["Arial"];
            }
        }

        //the structure has to be FamilyName=FileName
        /**
         * Check if the True Type File exist
         * @param strFamilylName
         * @return true for exist, false for not exist
         */
        public static bool IsTrueTypeFontExist(string strFamilylName)
        {
            bool isExist = false;
            // A null name is not caught here, because ContainsKey throws ArgumentNullException.
            if (m_ttFonMap.ContainsKey(strFamilylName))
            {
                isExist = true;
            }
            return isExist;
        }
    }
}
