using System;
using System.Collections.Generic;
using Amazon.S3;
using Amazon.S3.Model;
using System.IO;
using ValdeFen.Data;

namespace S3BackupLib.Utils
{
    /// <summary>
    /// Thin wrapper over the S3 client; exceptions from the client pass through to the callers.
    /// </summary>
    internal class AmazonS3Utils
    {
        //========================================================================================
        //メンバ変数定義
        //========================================================================================
        /// <summary>AmazonS3.</summary>
        private IAmazonS3 _as3;

        //========================================================================================
        //メソッド定義
        //========================================================================================
        internal AmazonS3Utils(IAmazonS3 amazonS3)
        {
            this._as3 = amazonS3;
        }

        /// <summary>
        /// バケット作成処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        internal void CreateBucket(string bucket)
        {
            // PutBucketRequestのインスタンスを作る
            PutBucketRequest pbRequest = new PutBucketRequest();
            // BucketNameをセットする
            pbRequest.BucketName = bucket;
            // PutBucketメソッドを実行する
            this._as3.PutBucket(pbRequest);
        }

        /// <summary>
        /// Downloads one object to a local file, creating or overwriting the file.
        /// </summary>
        internal void GetObject(string bucket, string key, string fileName)
        {
            // GetObjectRequestのインスタンスを作る
            GetObjectRequest goRequest = new GetObjectRequest();
            // BucketName、Key をセットする
            goRequest.BucketName = bucket;
            goRequest.Key = key;
            // ダウンロードするストリームを作る
            FileStream fs = new FileStream(fileName, FileMode.Create);

            try
            {
                // Download処理
                using (GetObjectResponse response = _as3.GetObject(goRequest))
                {
                    // The object is copied through a buffer of at most 64 KB, so its size is not
                    // limited by an array or the Int32 range.
                    long responseLength = response.ContentLength;
                    Byte[] buffer = new Byte[Math.Min(responseLength, 65536)];

                    while (responseLength > 0)
                    {
                        // Reads may return fewer bytes than asked, so the loop continues until the
                        // expected length is consumed or the stream ends.
                        Int32 readSize = response.ResponseStream.Read(buffer, 0, (Int32)Math.Min(responseLength, buffer.Length));
                        fs.Write(buffer, 0, readSize);
                        // A zero-byte read means the stream ended early; the file keeps only what
                        // arrived.
                        if (readSize == 0)
                        {
                            break;
                        }
                        else
                        {
                            responseLength -= readSize;
                        }
                    }
                }
                // A failed write of the last buffered bytes is thrown here, not lost in Close.
                fs.Flush();
            }
            catch
            {
                throw;
            }
            finally
            {
                // ストリームのクローズ
                try
                {
                    // The file is closed even when the download fails, so a partial file can
                    // remain on disk.
                    fs.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// オブジェクト作成処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="key">キー名</param>
        /// <param name="fileName">ファイル名</param>
        internal void CreateObject(string bucket, string key, string fileName)
        {
            //============================================================================
            // PutObjectRequestのインスタンスを作る
            // BucketName、Key をセットする
            //============================================================================
            PutObjectRequest request = new PutObjectRequest();
            // The body is read from the local file path by the SDK.
            request.BucketName = bucket;
            request.Key = key;
            request.FilePath = fileName;
            // The local S3 replacement cannot read aws-chunked bodies; the body is sent plainly signed.
            request.UseChunkEncoding = false;

            //============================================================================
            // Upload
            //============================================================================
            this._as3.PutObject(request);
        }


        /// <summary>
        /// オブジェクト削除処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <param name="key">キー</param>
        internal void DeleteObject(string bucket, string key)
        {
            //============================================================================
            //DeleteObjectRequestのインスタンスを作る
            //============================================================================
            DeleteObjectRequest request = new DeleteObjectRequest();
            request.BucketName = bucket;
            request.Key = key;

            //============================================================================
            //ファイルの削除
            //============================================================================
            this._as3.DeleteObject(request);
        }

        /// <summary>
        /// オブジェクト一覧取得処理
        /// </summary>
        /// <param name="bucket">バケット名</param>
        /// <returns>オブジェクト一覧</returns>
        internal List<S3Object> ListObject(string bucket)
        {
            // ListObjectsRequestのインスタンスを作る
            ListObjectsRequest loRequest = new ListObjectsRequest();
            // BucketNameを指定する
            loRequest.BucketName = bucket;

            ListObjectsResponse loResponse = this._as3.ListObjects(loRequest);
            List<S3Object> ls3o = loResponse.S3Objects;
            // S3 returns at most 1000 keys a call; a truncated listing goes on after its last key.
            while (loResponse.IsTruncated)
            {
                loRequest.Marker = ls3o[ls3o.Count - 1].Key;
                loResponse = this._as3.ListObjects(loRequest);
                ls3o.AddRange(loResponse.S3Objects);
            }
            return ls3o;
        }
    }
}
