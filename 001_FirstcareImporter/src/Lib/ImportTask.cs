/*
 * Uploads every zip file in the read folder to S3 and asks the server to import each one. It first
 * gets an upload token from the server, then puts each file under a key made from the office id
 * and a timestamp. After each upload it calls StartImport. The first status other than 1 stops the
 * loop and is returned, so files uploaded before that point stay uploaded. An exception returns
 * -1. If every step succeeds, or there are no zip files, it returns 1.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FirstcareImporter.Lib
{
  class ImportTask
  {
    public async Task<int> Exec(ZenraVelRequest client, bool only_master_data = false)
    {
      try
      {
        CreateFileUploadTokenResponse res_token = await client.CreateFileUploadToken();
        if (res_token.status != 1)
        {
          return res_token.status;
        }
        // Only the top level of the folder is searched; subfolders are ignored.
        var files = Directory.EnumerateFiles(DataRepository.GetReadFolder(), "*.zip");
        string care_office_id = DataRepository.GetCareOfficeId();

        foreach (var file in files)
        {
          string filename = Path.GetFileName(file);
          // Keys are prefixed with a 24-hour timestamp to the second, so re-uploads of a name usually
          // differ.
          string path = string.Format("firstcare/{0}/waiting/{1}_{2}", care_office_id, DateTime.Now.ToString("yyyyMMddHHmmss"), filename);


          int resultcode = await AwsAccessor.PushFileToS3(file, res_token.bucket, path,res_token.credentials);

          if (resultcode != 1)
          {
            return resultcode;
          }

          // StartImport runs once per file, so three zip files start three imports.
          StartImportResponse res_start = await client.StartImport(only_master_data);
          if (res_start.status != 1)
          {
            return res_start.status;
          }
        }
      }
      catch (Exception)
      {
        return -1;
      }
      return 1;
    }
  }
}
