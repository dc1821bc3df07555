/*
 * Parses objects into numbers through their string form and returns zero when the object is null,
 * malformed or out of range; it also offers a numeric check.
 */
namespace ValdeFen.Data
{
    /// <summary>
    /// 数字 工具
    /// </summary>
    public class NumberUtils
    {
        /// <summary>
        /// For example, "3.5" or a value above int.MaxValue throws and yields 0, so a stored 0
        /// cannot be told apart from a failed parse.
        /// </summary>
        public static int ParseInt(object obj) {
            try {
                return int.Parse(obj.ToString());
            } catch { }
            return 0;
        }


        public static long ParseLong(object obj) {
            try {
                return long.Parse(obj.ToString());
            } catch { }
            return 0;
        }


        public static decimal ParseDecimal(object obj) {
            try {
                return decimal.Parse(obj.ToString());
            } catch { }
            return 0;
        }


        public static double ParseDouble(object obj) {
            try {
                return double.Parse(obj.ToString());
            } catch { }
            return 0;
        }
        /// <summary>
        /// 判断一个对象是否是数值
        /// </summary>
        public static bool IsNumeric(object obj)
        {
            try
            {
                double result;
                // Parsing uses invariant formatting with NumberStyles.Any, so thousands
                // separators, parentheses and exponents count as numeric, and a null object falls
                // through to false.
                return double.TryParse(obj.ToString(), System.Globalization.NumberStyles.Any,
                    System.Globalization.NumberFormatInfo.InvariantInfo, out result);
            }
            catch { }
            return false;
        }
    }
}
