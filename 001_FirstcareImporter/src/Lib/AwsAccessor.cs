/*
 * Uploads one local file to an S3 bucket with temporary credentials and reports the outcome as an
 * int instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Amazon.S3.Transfer;

namespace FirstcareImporter.Lib
{
    class AwsAccessor
    {
        /// <summary>
        /// Returns 1 on success and -2 if the upload throws, so callers get no exception detail;
        /// both client objects are disposed on either path.
        /// </summary>
        public static async Task<int> PushFileToS3(String srcFilepath, String bucketName, String dstKeyName, FileUploadCredentials uploadCredentials)
        {
            var s3Client = new AmazonS3Client(uploadCredentials.access_key_id, uploadCredentials.secret_access_key, uploadCredentials.session_token, RegionEndpoint.APNortheast1);
            var transferUtility = new TransferUtility(s3Client);
            // The object is stored as private in the Standard-IA storage class, and any multipart
            // part is 6 × 1024 × 1024 = 6291456 bytes.
            TransferUtilityUploadRequest req = new TransferUtilityUploadRequest
            {
                BucketName = bucketName,
                FilePath = srcFilepath,
                StorageClass = S3StorageClass.StandardInfrequentAccess,
                PartSize = 6291456,
                Key = dstKeyName,
                CannedACL = S3CannedACL.Private
            };
            try
            {
                await transferUtility.UploadAsync(req);
                return 1;
            }
            catch (System.Exception e)
            {
                return -2;
            }
            finally
            {
                transferUtility.Dispose();
                s3Client.Dispose();
            }
        }
    }
}
