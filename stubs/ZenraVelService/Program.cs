// Stand-in for the ZenraVel import service, which cannot be had here: the three routes that
// FirstcareImporter.Lib.ZenraVelRequest calls. Offices, upload credentials and bucket come from appsettings.json;
// S3 is reached through the AWS SDK, which AWS_ENDPOINT_URL_S3 points at moto_server on this machine.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;

var app = WebApplication.CreateBuilder(args).Build();
var offices = app.Configuration.GetSection("Offices").Get<List<Office>>() ?? new List<Office>();
var upload = app.Configuration.GetSection("Upload").Get<UploadSettings>()!;
var s3 = new AmazonS3Client(upload.AccessKeyId, upload.SecretAccessKey, upload.SessionToken, RegionEndpoint.GetBySystemName(upload.Region));
// token -> office id of each session that login issued
var sessions = new ConcurrentDictionary<string, string>();

if (!await AmazonS3Util.DoesS3BucketExistV2Async(s3, upload.Bucket))
    await s3.PutBucketAsync(upload.Bucket);

string? SessionOffice(HttpRequest request)
{
    string officeId = request.Headers["X-CARE-OFFICE-ID"].ToString();
    string token = request.Headers["X-IMPORTER-TOKEN"].ToString();
    return sessions.TryGetValue(token, out var owner) && owner == officeId ? officeId : null;
}

var refused = new { status = 0, message = "ログインしてください" };

app.MapPost("/importer/login", (LoginRequest req) =>
{
    var office = offices.FirstOrDefault(o => o.Id == req.care_office_id && o.Password == req.password);
    if (office == null)
        return Results.Json(new { status = "0", message = "事業所IDまたはパスワードが違います" });
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    sessions[token] = office.Id;
    return Results.Json(new { status = "1", token, office_name = office.Name });
});

app.MapPost("/importer/api/create_file_upload_token", (HttpRequest request) =>
{
    string? officeId = SessionOffice(request);
    if (officeId == null) return Results.Json(refused);
    return Results.Json(new
    {
        status = 1,
        credentials = new { access_key_id = upload.AccessKeyId, secret_access_key = upload.SecretAccessKey, session_token = upload.SessionToken },
        region = upload.Region,
        bucket = upload.Bucket,
        root_path = $"firstcare/{officeId}/"
    });
});

app.MapPost("/importer/start_firstcare_import", async (HttpRequest request, StartImportRequest req) =>
{
    string? officeId = SessionOffice(request);
    if (officeId == null) return Results.Json(refused);
    string waiting = $"firstcare/{officeId}/waiting/", imported = $"firstcare/{officeId}/imported/";
    int moved = 0;
    List<S3Object> page;
    // Each object moved is gone from waiting/, so the first page is listed again until it is empty.
    while ((page = (await s3.ListObjectsV2Async(new ListObjectsV2Request { BucketName = upload.Bucket, Prefix = waiting })).S3Objects ?? new List<S3Object>()).Count > 0)
    {
        foreach (var obj in page)
        {
            await s3.CopyObjectAsync(upload.Bucket, obj.Key, upload.Bucket, imported + obj.Key.Substring(waiting.Length));
            await s3.DeleteObjectAsync(upload.Bucket, obj.Key);
            moved++;
        }
    }
    string kind = req.only_master_data ? "マスタデータのみ" : "全データ";
    return Results.Json(new { status = 1, message = $"{moved}件のファイルを取り込みました（{kind}）" });
});

app.Run();

record Office(string Id, string Password, string Name);
record UploadSettings(string AccessKeyId, string SecretAccessKey, string SessionToken, string Region, string Bucket);
record LoginRequest(string? care_office_id, string? password);
record StartImportRequest(bool only_master_data);
