using System;
using System.Text.RegularExpressions;

namespace FormatDefinition.Data
{
    /// <summary>
    /// 对正则表达式中容易引起歧义的特殊字符进行转义操作
    /// </summary>
    public class RegexEscaping
    {
        /// <summary>
        /// 进行转义操作
        /// </summary>
        /// <param name="str">需要进行转义的字符串</param>
        /// <returns>完成转义的字符串</returns>
        public static string Escape(string str)
        {
            // Backslash is not escaped: the texts hold the symbols \r, \n, \t and \\ as regex
            // escapes (see CountOfSpecialChar), and a lone backslash is refused as input.
            str = str.Replace("|", "\\|");
            str = str.Replace(".", "\\.");
            str = str.Replace("$", "\\$");

            str = str.Replace("^", "\\^");
            str = str.Replace("*", "\\*");

            str = str.Replace("?", "\\?");
            str = str.Replace("+", "\\+");

            str = str.Replace("(", "\\(");
            str = str.Replace(")", "\\)");
            str = str.Replace("[", "\\[");
            str = str.Replace("]", "\\]");
            str = str.Replace("{", "\\{");
            str = str.Replace("}", "\\}");

            return str;
        }

        /// <summary>
        /// 获得一个字符串中特殊字符的数量
        /// </summary>
        /// <param name="str">需要检查的字符串</param>
        /// <returns>字符串中的特殊字符的个数</returns>
        public static int CountOfSpecialChar(string str)
        {
            // The result is the number of single backslashes minus the number of backslash pairs;
            // for example, "a\.b" gives 1 and "a\\b" gives 1.
            int num = 0;

            //首次匹配
            Regex r = new Regex(@"\\");
            num += r.Matches(str).Count;

            //二次匹配
            r = new Regex(@"\\\\");
            num -= r.Matches(str).Count;

            return num;
        }
    }
}
