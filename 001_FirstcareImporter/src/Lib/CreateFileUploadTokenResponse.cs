/*
 * Response shape with an int status, temporary upload credentials, and the region, bucket and root
 * path strings.
 */
using System;

namespace FirstcareImporter.Lib
{
    class CreateFileUploadTokenResponse
    {
        public int status { get; set; }

        public FileUploadCredentials credentials { get; set; }

        public String region { get; set; }

        public String bucket { get; set; }

        public String root_path { get; set; }
    }
}
