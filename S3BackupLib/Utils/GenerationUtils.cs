/*
 * Converts a file name plus a time into a generation key and back again. ToKey puts a 17-digit
 * yyyyMMddHHmmssfff stamp before or after the base name, joined by an underscore, and keeps the
 * extension. FromKey reverses this with the same position, splitting at the first underscore for
 * Left or the last for Right. Both report failure through their bool result and fall back to a
 * plain name instead of throwing.
 */
using System;
using ValdeFen.Data;

namespace S3BackupLib.Utils
{
    /// <summary>
    /// 世代変換用クラス
    /// </summary>
    internal class GenerationUtils
    {
        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// Key変換処理
        /// </summary>
        /// <param name="generationPosition">世代位置</param>
        /// <param name="fileName">ファイル名</param>
        /// <param name="makeDate">日付</param>
        /// <param name="key">変換KEY</param>
        /// <returns>結果(true:OK/false:NG)</returns>
        internal static bool ToKey(S3BkupEnum.GenerationPosition generationPosition, string fileName, DateTime makeDate, ref string key)
        {
            string name = null;
            string ext = null;
            try
            {
                // Any directory part is dropped, so the key holds only the file name.
                name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                ext = System.IO.Path.GetExtension(fileName);
                switch (generationPosition)
                {
                    case S3BkupEnum.GenerationPosition.Left:
                        // Left puts the stamp first, so keys sort by time. Right keeps one name's
                        // keys together, e.g. "db.bak" becomes "db_" + stamp + ".bak".
                        key = makeDate.ToString("yyyyMMddHHmmssfff") + "_" + name + ext;
                        break;
                    case S3BkupEnum.GenerationPosition.Right:
                        key = name + "_" + makeDate.ToString("yyyyMMddHHmmssfff") + ext;
                        break;
                    default: throw new Exception();
                }
            }
            catch
            {
                // On failure key still gets the bare name and extension, and false is returned;
                // Create does not read this result.
                key = name + ext;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Key変換処理
        /// </summary>
        /// <param name="generationPosition">世代位置</param>
        /// <param name="key">変換KEY</param>
        /// <param name="name">ファイル名</param>
        /// <param name="makeDate">日付</param>
        /// <returns>結果(true:OK/false:NG)</returns>
        internal static bool FromKey(S3BkupEnum.GenerationPosition generationPosition, string key, ref string name, ref Object makeDate)
        {
            string sDate = null;
            string baseName = null;
            try
            {
                baseName = System.IO.Path.GetFileNameWithoutExtension(key);
                switch (generationPosition)
                {
                    case S3BkupEnum.GenerationPosition.Left:
                        // A base name with no underscore makes IndexOf return -1, so Substring
                        // throws and the catch below handles it.
                        sDate = baseName.Substring(0, baseName.IndexOf("_"));
                        name = baseName.Substring(baseName.IndexOf("_") + 1);
                        break;
                    case S3BkupEnum.GenerationPosition.Right:
                        // Splitting at the last underscore lets Right names contain underscores,
                        // e.g. "db_full_" + stamp gives the name "db_full".
                        sDate = baseName.Substring(baseName.LastIndexOf("_") + 1);
                        name = baseName.Substring(0, baseName.LastIndexOf("_"));
                        break;
                    default: throw new Exception();
                }
                // The stamp needs at least 17 characters that form a valid date. Shorter text or
                // out-of-range parts throw and land in the catch.
                makeDate = new DateTime(
                    NumberUtils.ParseInt(sDate.Substring(0, 4)),
                    NumberUtils.ParseInt(sDate.Substring(4, 2)),
                    NumberUtils.ParseInt(sDate.Substring(6, 2)),
                    NumberUtils.ParseInt(sDate.Substring(8, 2)),
                    NumberUtils.ParseInt(sDate.Substring(10, 2)),
                    NumberUtils.ParseInt(sDate.Substring(12, 2)),
                    NumberUtils.ParseInt(sDate.Substring(14, 3))
                    );
            }
            catch
            {
                // On failure name is the key without its extension and makeDate is DBNull, which
                // S3BkupList stores as is.
                name = baseName;
                makeDate = DBNull.Value;
                return false;
            }
            return true;
        }
    }
}
