/*
 * Escapes text for SQL string literals, and a variant also escapes LIKE wildcards with a
 * caller-chosen escape character.
 */
using System;

namespace ValdeFen.Data
{
    public class SqlString
    {
        public static string Convert(string str) {
            try {
                string sql = str;
                sql = sql.Replace("'", "''");
                sql = sql.Replace("\\", "\\\\");
                return sql;
            }
            catch { return null; }
        }

        public static string ConvertEscape(string str, string esc) {
            try {
                string sql = Convert(str);
                // The escape character is doubled before the prefixes below are inserted, or those
                // inserted escapes would be doubled too.
                sql = sql.Replace(esc, esc + esc);
                sql = sql.Replace("%", esc + "%");
                sql = sql.Replace("_", esc + "_");
                sql = sql.Replace("!", esc + "!");
                sql = sql.Replace("[", esc + "[");
                return sql;
            }
            catch { return null; }
        }
    }

}
