namespace S3BackupLib
{
    /// <summary>
    /// S3バックアップEnum用クラス
    /// </summary>
    public class S3BkupEnum
    {
        /// <summary>
        /// KEY生成位置
        /// </summary>
        public enum GenerationPosition
        {
            /// <summary>
            /// Left puts the timestamp before the name, Right after it.
            /// </summary>
            Left = 1,
            Right = 2
        }

    }
}
