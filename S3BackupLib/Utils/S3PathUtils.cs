/*
 * Splits a slash-separated S3 path, with outer slashes trimmed, either into all its segments or
 * into a bucket part and a final key part.
 */
using System;

namespace S3BackupLib.Utils
{
    /// <summary>
    /// AmazonS3用各種Path変換用クラス
    /// </summary>
    internal class S3PathUtils
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>S3 Path.</summary>
        private string _path;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">S3 Path</param>
        internal S3PathUtils(string path)
        {
            // A null path throws here; "/a/b/" is stored as "a/b".
            this._path = path.Trim('/');
        }

        /// <summary>
        /// S3用Path分割処理
        /// </summary>
        /// <returns>分割文字列配列</returns>
        internal string[] SeparatePath()
        {
            // Empty segments are dropped, so "a//b" yields two entries.
            return this._path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// S3用Path Bucket取得処理
        /// </summary>
        /// <returns>Bucket</returns>
        internal string GetBucket()
        {
            // Takes everything before the last slash, e.g. "a/b" from "a/b/c". With no slash,
            // LastIndexOf gives -1 and Substring throws.
            return this._path.Substring(0, this._path.LastIndexOf("/"));
        }

        /// <summary>
        /// S3用Path Key取得処理
        /// </summary>
        /// <returns>Key</returns>
        internal string GetKey()
        {
            // Takes the text after the last slash; with no slash the whole path is returned.
            return this._path.Substring(this._path.LastIndexOf("/") + 1);
        }
    }
}
