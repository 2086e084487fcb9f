/*
 * Plain holder for an access key id, secret access key and session token.
 */
using System.Text.Json;

namespace FirstcareImporter.Lib
{
  class FileUploadCredentials
  {
    public string access_key_id { get; set; }
    public string secret_access_key { get; set; }
    public string session_token { get; set; }
  }
}
