using System;


namespace ValdeFen.Data
{

    /// <summary>
    /// 日期 工具
    /// </summary>
    public class DateUtils
    {
        /// <summary>
        /// 强制转换一个对象为一个空日期。
        /// </summary>
        /// <param name="obj">待转换的对象。</param>
        /// <returns>转换后的日期。</returns>
        public static DateTime? Parse(object obj) {
            // Null or unparsable input gives null rather than throwing; parsing follows the
            // current culture.
            try {
                return DateTime.Parse(obj.ToString());
            } catch { return null; }
        }
        /// <summary>
        /// 强制转换一个对象为短日期字符串。
        /// </summary>
        /// <param name="obj">待转换的对象。</param>
        /// <returns>转换后的短日期字符串。</returns>
        public static String ToShortDateString(object obj)
        {
            try
            {
                // Returns null on failure, unlike StringUtils.Parse which returns an empty string.
                return DateTime.Parse(obj.ToString()).ToShortDateString();
            }
            catch { return null; }
        }
        /// <summary>
        /// 根据当前的 CultureInfo 获取日期的字符串表示形式
        /// </summary>
        /// <param name="obj">待转换的对象。</param>
        /// <returns>转换后的字符串</returns>
        public static String ToCultureShortDatetime(object obj)
        {
            try
            {
                // Parse returning null makes .Value throw, which the catch turns into null.
                return Parse(obj).Value.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            }
            catch { return null; }
        }
    }
}
