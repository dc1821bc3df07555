using Amazon;
using Amazon.S3;

namespace S3BackupLib
{
    /// <summary>
    /// S3認証用クラス
    /// </summary>
    public class S3BkupAuth
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>S3クライアント.</summary>
        private IAmazonS3 _s3Client;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="accessKeyId">アクセスキーID</param>
        /// <param name="secretAccessKey">シークレットアクセスキー</param>
        public S3BkupAuth(string accessKeyId, string secretAccessKey)
        {
            // us-east-1 is the region the first SDK used by default; the endpoint comes from the
            // SDK's own setting AWS_ENDPOINT_URL_S3 when it is set.
            this._s3Client = new AmazonS3Client(accessKeyId, secretAccessKey, RegionEndpoint.USEast1);
        }

        ///<summary>
        ///S3クライアント取得処理
        ///</summary>
        public IAmazonS3 S3Client
        {
            get { return _s3Client; }
        }
    }
}
