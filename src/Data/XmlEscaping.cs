/*
 * Provides the text escaping and the boolean text used by the segment classes' XML save and load,
 * pairing each save-side method with a load-side inverse.
 */
namespace FormatDefinition.Data
{
    using System;

    public class XmlEscaping
    {
        public static string Escape(string str)
        {
            // & is replaced first so the & of entities added by later lines is not escaped again:
            // "<" becomes "&lt;" and not "&amp;lt;".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("'", "&apos;");
            str = str.Replace("\"", "&quot;");

            return str;
        }

        public static string Unescape(string str)
        {
            str = str.Replace("&lt;", "<");
            str = str.Replace("&gt;", ">");
            str = str.Replace("&apos;", "'");
            str = str.Replace("&quot;", "\"");
            // "&amp;" is decoded last, so "&amp;lt;" becomes "&lt;" and not "<".
            str = str.Replace("&amp;", "&");

            return str;
        }

        public static string ChangeBoolToXmlBool(bool b)
        {
            if (b)
            {
                return "true";
            }
            else
            {
                return "false";
            }
        }

        public static bool ChangeXmlBoolToBool(string s)
        {
            // The comparison is exact and case-sensitive: only "true" gives true, so "True" or "1"
            // load as false.
            if (s.Equals("true"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
