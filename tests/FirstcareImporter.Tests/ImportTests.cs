using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using FirstcareImporter.Lib;
using Xunit;

namespace FirstcareImporter.Tests
{
    // Runs against the ZenraVel stand-in and moto_server that tests/run.sh starts; the office is in the
    // stand-in's appsettings.json.
    public class ImportTests
    {
        private const string OfficeId = "1234567890";
        private const string Password = "firstcare";

        private static async Task<ZenraVelRequest> LoggedIn()
        {
            var client = new ZenraVelRequest();
            Assert.Equal("1", (await client.Login(OfficeId, Password)).status);
            return client;
        }

        /// <summary>
        /// Every call makes a new, empty, GUID-named folder under the temp path and writes one file
        /// per name, with the name as its contents. It then sets the read folder and office id in
        /// DataRepository. Those settings are global, so they stay in place until the next test
        /// changes them.
        /// </summary>
        private static void ReadFolderWith(params string[] names)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var name in names) File.WriteAllText(Path.Combine(dir, name), name);
            DataRepository.SetReadFolder(dir);
            DataRepository.SetCareOfficeId(OfficeId);
        }

        [Fact]
        public async Task LoginWithRightPasswordGivesOfficeName()
        {
            var client = new ZenraVelRequest();
            LoginResponse res = await client.Login(OfficeId, Password);
            Assert.Equal("1", res.status);
            Assert.Equal("ZenraVel テスト事業所", client.OfficeName);
        }

        [Fact]
        public async Task LoginWithWrongPasswordCarriesMessage()
        {
            LoginResponse res = await new ZenraVelRequest().Login(OfficeId, "wrong");
            Assert.NotEqual("1", res.status);
            Assert.False(string.IsNullOrEmpty(res.message));
        }

        [Fact]
        public async Task ImportUploadsOnlyTheZipsAndTheStartMovesThem()
        {
            // The bucket is shared with earlier runs and other tests, so a fresh tag in every file
            // name lets this test find only its own keys.
            string tag = Guid.NewGuid().ToString("N");
            ReadFolderWith(tag + "_a.zip", tag + "_b.zip", tag + "_notes.txt");
            var client = await LoggedIn();

            Assert.Equal(1, await new ImportTask().Exec(client, false));

            CreateFileUploadTokenResponse token = await client.CreateFileUploadToken();
            var creds = token.credentials;
            using (var s3 = new AmazonS3Client(creds.access_key_id, creds.secret_access_key, creds.session_token, RegionEndpoint.APNortheast1))
            {
                var listed = await s3.ListObjectsV2Async(new ListObjectsV2Request { BucketName = token.bucket, Prefix = "firstcare/" });
                // The keys are sorted so that the _a key comes before the _b key. For example,
                // "…/imported/20240101120000_<tag>_a.zip" sorts ahead of the _b key when both
                // stamps are equal.
                var keys = listed.S3Objects.Select(o => o.Key).Where(k => k.Contains(tag)).OrderBy(k => k).ToList();
                Assert.Equal(2, keys.Count);
                string prefix = $"firstcare/{OfficeId}/imported/";
                Assert.Matches($"^{prefix}\\d{{14}}_{tag}_a\\.zip$", keys[0]);
                Assert.Matches($"^{prefix}\\d{{14}}_{tag}_b\\.zip$", keys[1]);
                // The key's timestamp is the local time of the upload, on the 24-hour clock.
                DateTime stamp = DateTime.ParseExact(keys[0].Substring(prefix.Length, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                // The five-minute window allows for the time between the upload and this check. A
                // stamp written in UTC would fail outside UTC: at UTC+9 it would be 540 minutes
                // off.
                Assert.True(Math.Abs((DateTime.Now - stamp).TotalMinutes) < 5, stamp.ToString("s"));
            }
        }

        [Fact]
        public async Task MasterDataImportSucceeds()
        {
            ReadFolderWith(Guid.NewGuid().ToString("N") + "_master.zip");
            Assert.Equal(1, await new ImportTask().Exec(await LoggedIn(), true));
        }

        [Fact]
        public async Task MissingReadFolderGivesMinusOne()
        {
            var client = await LoggedIn();
            // A new GUID path that is never created, so the read folder does not exist.
            DataRepository.SetReadFolder(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            Assert.Equal(-1, await new ImportTask().Exec(client, false));
        }

        [Fact]
        public async Task ClientThatNeverLoggedInGetsTheRefusal()
        {
            ReadFolderWith(Guid.NewGuid().ToString("N") + "_a.zip");
            Assert.Equal(0, await new ImportTask().Exec(new ZenraVelRequest(), false));
        }
    }
}
