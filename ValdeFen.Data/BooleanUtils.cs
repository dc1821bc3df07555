/*
 * Converts arbitrary objects to booleans, turning any conversion error into false.
 */
using System;

namespace ValdeFen.Data
{
    public class BooleanUtils
    {

        /// <summary>
        /// 强制转换一个对象为一个Boolean值。在转换失败时，返回 false。
        /// </summary>
        /// <param name="obj">待转换的对象。</param>
        /// <returns>转换后的Boolean值。</returns>
        public static bool Parse(object obj) {
            try {
                return Convert.ToBoolean(obj);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Unlike Parse, a null object yields true, while anything else, such as the string "yes",
        /// goes through Parse and fails to false.
        /// </summary>
        public static bool ParseNullIgnore(object obj) {
            if (obj == null)
                return true;
            else
                return Parse(obj);
        }
    }
}
