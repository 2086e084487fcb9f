/*
 * Client for the importer's HTTP API. Login stores the office id, token and office name on the
 * instance. AddSessionToken sends the id and token as headers on the other calls, so Login must
 * finish before CreateFileUploadToken or StartImport. Each call makes and disposes its own
 * HttpClient, posts a JSON body and parses the reply into a response type. Response status fields
 * are left for callers to check.
 */
using System.Text;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace FirstcareImporter.Lib
{
  class ZenraVelRequest
  {
    private string care_office_id;
    private string session_token;
    private string office_name;

    public string OfficeName
    {
      get { return this.office_name; }
    }
    /// <summary>
    /// Returns the given client unchanged; callers ignore the return value.
    /// </summary>
    private HttpClient AddCommonWebClientSetting(HttpClient webClient)
    {
      return webClient;
    }
    /// <summary>
    /// Adds the stored id and token to the request. Both fields are set only by Login.
    /// </summary>
    private HttpRequestMessage AddSessionToken(HttpRequestMessage request)
    {
      request.Headers.Add("X-CARE-OFFICE-ID", this.care_office_id);
      request.Headers.Add("X-IMPORTER-TOKEN", this.session_token);

      return request;
    }

    public async Task<LoginResponse> Login(string officeID, string password)
    {
      using (HttpClient webClient = new HttpClient())
      {
        var json = JsonSerializer.Serialize(new LoginRequestParams()
        {
          care_office_id = officeID,
          password = password
        });
        AddCommonWebClientSetting(webClient);
        HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
        // The HTTP status code is not checked, and any body that comes back is parsed.
        LoginResponse res = JsonSerializer.Deserialize<LoginResponse>(await (await webClient.PostAsync(Const.URL_LOGIN, content)).Content.ReadAsStringAsync());
        // These fields are overwritten after every Login, whatever the response's status, so a
        // failed login replaces an earlier token with whatever the reply held.
        this.care_office_id = officeID;
        this.session_token = res.token;
        this.office_name = res.office_name;
        return res;
      }

    }

    public async Task<CreateFileUploadTokenResponse> CreateFileUploadToken()
    {
      using (HttpClient webClient = new HttpClient())
      {
        var json = JsonSerializer.Serialize(new CreateFileUploadTokenRequestParams()
        {
          care_system = "first_care"
        });
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Const.URL_CREATE_FILE_UPLOAD_TOKEN);

        AddCommonWebClientSetting(webClient);
        AddSessionToken(request);
        HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
        request.Content = content;

        return JsonSerializer.Deserialize<CreateFileUploadTokenResponse>(await (await webClient.SendAsync(request)).Content.ReadAsStringAsync());
      }
    }

    public async Task<StartImportResponse> StartImport(bool only_master_data = false)
    {
      using (HttpClient webClient = new HttpClient())
      {
        var json = JsonSerializer.Serialize(new StartImportRequestParams()
        {
          only_master_data = only_master_data
        });
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Const.URL_START_IMPORT);
        HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
        request.Content = content;
        AddCommonWebClientSetting(webClient);
        AddSessionToken(request);
        // only_master_data is sent as given, defaulting to false.
        return JsonSerializer.Deserialize<StartImportResponse>(await (await webClient.SendAsync(request)).Content.ReadAsStringAsync());
      }
    }
  }
}
