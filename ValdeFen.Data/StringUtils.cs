/*
 * Trims objects to strings, and splits text on separator characters while quote characters switch
 * on a mode where separators stay literal.
 */
using System;
using System.Collections;
using System.Text;

namespace ValdeFen.Data
{
    /// <summary>
    /// String 工具
    /// </summary>
    public class StringUtils
    {

        /// <summary>
        /// 强制转换对象为表示该对象的字符串。
        /// </summary>
        /// <param name="obj">待转换的对象。</param>
        /// <returns>转换后的字符串。</returns>
        public static string Parse(object obj) {
            // A null object throws here and yields "" rather than null.
            try {
                return obj.ToString().Trim();
            } catch {}
            return "";
        }


        /// <summary>
        /// 以任意分隔符和任意转义标签分割字符串。
        /// </summary>
        /// <param name="str">待分割的字符串。</param>
        /// <param name="separators">分隔符数组，即包含任意分隔符的字符数组。</param>
        /// <param name="quotations">转义标签数组，即包含任意转义标签的字符数组。</param>
        /// <returns>分割后的字符串数组。</returns>
        public static string[] Split(string str, char[] separators, char[] quotations) {
            int i = 0;
            // Any quote character flips this flag, so a section opened by one quote character
            // closes at another.
            bool inQuotation = false;
            StringBuilder sb = new StringBuilder();
            ArrayList res = new ArrayList();
            while (i < str.Length) {
                char c = str[i];
                bool isQuotation = false;
                foreach (char quotation in quotations) {
                    if (c == quotation) { //是转义标签
                        inQuotation = !inQuotation;
                        isQuotation = true;
                        break;
                    }
                }
                if (!isQuotation) { //不是转义标签
                    bool isSeparator = false;
                    if (!inQuotation) { //不处于转义标签之中
                        foreach (char separator in separators) {
                            if (c == separator) {  //是分隔符
                                isSeparator = true;
                                // Empty builders are skipped, so "a,,b" gives ["a","b"], but
                                // length is checked before trimming, so a whitespace-only token
                                // becomes "".
                                if (sb.Length > 0)
                                    res.Add(sb.ToString().Trim());
                                sb = new StringBuilder();
                                break;
                            }
                        }
                    }
                    // Quote characters are dropped, so 'a,b',c with separator ',' and quote '\''
                    // gives ["a,b","c"].
                    if (!isSeparator)
                        sb.Append(c);
                }
                i++;
            }
            // Flushes the last token, even inside an unclosed quote.
            if (sb.Length > 0)
                res.Add(sb.ToString().Trim());
            return (string[])res.ToArray(typeof(string));
        }
        
    }
}
