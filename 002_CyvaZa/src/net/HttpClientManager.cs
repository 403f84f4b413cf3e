/*
 * Fetches JSON from caller-supplied URLs using the HttpClient returned by the App's GetHttpClient
 * and deserializes it into entity types. Each result is also stored in a matching public field, so
 * the last value fetched can still be read from the instance. Each HTTP method wraps its client in
 * a using block and disposes it when the call ends. XML question data is either downloaded or
 * passed in, stripped of HTML entities, and deserialized into RWLS_QA. The upload path reads an
 * upload descriptor from a server response, then PUTs each listed local file to its URL with a new
 * HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using CyvaZa.entity;
using Xamarin.Forms;
using static CyvaZa.entity.SchedulingEntity;
using HtmlAgilityPack;
using Newtonsoft.Json.Serialization;
using CyvaZa.helper;
using CyvaZa.Helpers;

namespace CyvaZa.net
{
  public class HttpClientManager
  {
    /// <summary>
    /// Each Temp field holds the most recent result of its download method and is overwritten on
    /// every call. These fields are state shared by all callers of one instance.
    /// </summary>
    public ADEntity TempAd;
    /// <summary>
    /// Holds the last RWLS_QA parsed by ReadXML or ReadXMLFromFile; both assign it inside a
    /// thread-pool task.
    /// </summary>
    public RWLS_QA data = null;
    public AllScheduleEntity TempAllSchedule;
    public AssessmentEntity TempAssessmentEntity;
    public ClassDetailData TempClassDetails;
    public RWLS_Entity TempEntityResponse;

    public QuestionArchiveEntity TempGrades;
    public QuestionArchiveEntity.GradeDetail TempGradeDetail;
    public QuestionArchiveEntity.gradeinfo TempGradeInfo;
    public QuestionArchiveEntity.ReadingListeningGrades TempReadingListeningGrades;
    public MessageingEntity.LastMessage TempLastMessagingEntity;
    public List<MessageingEntity.LastMessage> TempMessage;
    public List<MessageingEntity.MessageThread> TempMessageThread;
    public SchedulingEntity TempSchedule;

    public SysProfileEntity TempSysProfileEntity;

    /// <summary>
    /// Matches the five predefined XML entities and decimal or hex character references, capturing
    /// the text between &amp; and ;.
    /// </summary>
    private const string XmlEscapes = "&(amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);";

    /// <summary>
    /// For example, "&amp;lt;" becomes "&amp;amp;lt;" after the regex, and DeEntitize turns it back
    /// into "&amp;lt;". Meanwhile "&amp;nbsp;", which XML does not define, becomes its character.
    /// Decoding without the regex step would turn "&amp;lt;" into a bare "&lt;" and break the
    /// document.
    /// </summary>
    private static string DeEntitize(string xml) => HtmlEntity.DeEntitize(Regex.Replace(xml, XmlEscapes, "&amp;$1;"));


    public async Task<RWLS_Entity> DownloadFile(string tempString)
    {
      // The App's client is disposed when this block ends, so it cannot be used after the call
      // returns.
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        // The status code is not checked, so an error response body is deserialized the same way
        // as a success body.
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempEntityResponse = JsonConvert.DeserializeObject<RWLS_Entity>(testResult);
        Console.WriteLine(TempEntityResponse);
        return TempEntityResponse;
      }
    }

    /// <summary>
    /// Same fetch, deserialize and cache steps as DownloadFile, storing the result in TempGrades.
    /// </summary>
    public async Task<QuestionArchiveEntity> DownloadGrades(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempGrades = JsonConvert.DeserializeObject<QuestionArchiveEntity>(testResult);

        return TempGrades;
      }
    }

    public async Task<ADEntity> GetAd(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempAd = JsonConvert.DeserializeObject<ADEntity>(testResult);

        return TempAd;
      }
    }

    /// <summary>
    /// Same pattern again; each Download/Get method below differs only in target type and cache
    /// field.
    /// </summary>
    public async Task<QuestionArchiveEntity.GradeDetail> DownloadGradeDetail(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempGradeDetail = JsonConvert.DeserializeObject<QuestionArchiveEntity.GradeDetail>(testResult);

        return TempGradeDetail;
      }
    }

    public async Task<QuestionArchiveEntity.gradeinfo> DownloadGradeInfo(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempGradeInfo = JsonConvert.DeserializeObject<QuestionArchiveEntity.gradeinfo>(testResult);

        return TempGradeInfo;
      }
    }

    public async Task<QuestionArchiveEntity.ReadingListeningGrades> DownloadReadingListeningGrade(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempReadingListeningGrades = JsonConvert.DeserializeObject<QuestionArchiveEntity.ReadingListeningGrades>(testResult);

        return TempReadingListeningGrades;
      }
    }

    public async Task<SchedulingEntity> GetSchedule(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempSchedule = JsonConvert.DeserializeObject<SchedulingEntity>(testResult);
        return TempSchedule;
      }
    }

    public async Task<AllScheduleEntity> GetAllSchedule(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempAllSchedule = JsonConvert.DeserializeObject<AllScheduleEntity>(testResult);
        return TempAllSchedule;
      }
    }

    public async Task<ClassDetailData> GetClassDetail(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempClassDetails = JsonConvert.DeserializeObject<ClassDetailData>(testResult);
        return TempClassDetails;
      }
    }

    public async Task<MessageingEntity.LastMessage> GetLastMessage(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempLastMessagingEntity = JsonConvert.DeserializeObject<MessageingEntity.LastMessage>(testResult);
        return TempLastMessagingEntity;
      }
    }

    public async Task<List<MessageingEntity.MessageThread>> GetMessageThreads(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        // The body must be a JSON array, because it is read as a list of threads.
        TempMessageThread = JsonConvert.DeserializeObject<List<MessageingEntity.MessageThread>>(testResult);
        return TempMessageThread;
      }
    }

    public async Task<List<MessageingEntity.LastMessage>> GetMessages(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempMessage = JsonConvert.DeserializeObject<List<MessageingEntity.LastMessage>>(testResult);
        return TempMessage;
      }
    }

    public async Task<HttpResponseMessage> PostMessages(string tempString, HttpContent message)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        // The response is returned unchecked, and the caller decides what a failed status means.
        return await client.PostAsync(tempString, message);
      }
    }

    public async Task<AssessmentEntity> GetAssessmentsList(string tempString)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempString);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        TempAssessmentEntity = JsonConvert.DeserializeObject<AssessmentEntity>(testResult);
        return TempAssessmentEntity;
      }
    }

    public async Task<RWLS_QA> ReadXML(string tempXMLString)
    {
      // Task.Run moves the blocking WebClient download and the XML parse off the calling thread.
      return await Task.Run(() =>
      {
        using (WebClient client = new WebClient())
        {
          // HTML entities are decoded before parsing so entity references that XML does not define
          // do not stop the reader. XML's own escapes are escaped once more first, so the decoding
          // hands them to the reader unchanged.
          var xmlFile = DeEntitize(client.DownloadString(tempXMLString));
          var stringReader = new StringReader(xmlFile);
          // DTDs are parsed, but with XmlResolver set to null no external DTD or entity is
          // fetched.
          using (var reader = XmlReader.Create(stringReader,
            new XmlReaderSettings {DtdProcessing = DtdProcessing.Parse, XmlResolver = null}))
          {
            // XmlSerializer maps the root element onto RWLS_QA; a document that does not match
            // throws InvalidOperationException.
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(RWLS_QA));
            data = (RWLS_QA) xmlSerializer.Deserialize(reader);
            return data;
          }
        }
      });
    }

    public async Task<RWLS_QA> ReadXMLFromFile(string xmlString)
    {
      return await Task.Run(() =>
      {
        using (WebClient client = new WebClient())
        {
          // Same cleanup and parse as ReadXML, but applied to XML text the caller already has.
          var xmlFile = DeEntitize(xmlString);
          var stringReader = new StringReader(xmlFile);
          using (var reader = XmlReader.Create(stringReader,
            new XmlReaderSettings {DtdProcessing = DtdProcessing.Parse, XmlResolver = null}))
          {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(RWLS_QA));
            data = (RWLS_QA) xmlSerializer.Deserialize(reader);
            return data;
          }
        }
      });
    }

    public async Task<HttpResponseMessage> uploadResponse(HttpContent userData, string tempUrl)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        return await client.PostAsync(tempUrl, userData);
      }
    }

    /// <summary>
    /// serverResponse must be the response whose body lists resources, each with a uuid and a
    /// target url. File paths are built by plain concatenation, so tempFolder must end with a
    /// separator. For example, "/data/tmp/" and uuid "a1" open "/data/tmp/a1.txt".
    /// </summary>
    public async Task<QuestionUploadEntity> uploadS3Resources(
      string tempFolder,
      HttpResponseMessage serverResponse)
    {
      var responseBody = await serverResponse.Content.ReadAsStringAsync();
      // The snake case strategy maps snake_case JSON keys onto the entity's members. Formatting
      // only affects writing JSON, not reading it.
      var uploadEntity = JsonConvert.DeserializeObject<QuestionUploadEntity>(responseBody,
        new JsonSerializerSettings
        {
          // Add Snake Case Contract Resolver
          ContractResolver = new DefaultContractResolver
          {
            NamingStrategy =
              new SnakeCaseNamingStrategy()
          },
          Formatting = Newtonsoft.Json.Formatting.Indented
        });

      // Files are uploaded one at a time in list order. A missing file makes File.Open throw and
      // stops the loop, and files already uploaded stay uploaded.
      foreach (var res in uploadEntity.resources)
      {
        Console.WriteLine("response object");
        Console.WriteLine(JsonConvert.SerializeObject(res));
        Console.WriteLine("check to see what the file path is " + tempFolder);
        using (Stream readstream = File.Open(tempFolder + res.uuid + ".txt", FileMode.Open))
        {
          using (var s3client =
            new HttpClient())
          {
            // The content wraps the stream opened above, which its using block closes after the
            // PUT has finished.
            var content = new StreamContent(readstream);
            // A failed PUT throws, so the caller does not go on as if every file were uploaded.
            var s3Response = await s3client.PutAsync(res.url, content);
            Console.WriteLine("s3 status: " + s3Response.StatusCode.ToString());
            s3Response.EnsureSuccessStatusCode();
          }

          Console.WriteLine("check to see what the url is " + res.url);
          Console.WriteLine("check to see what the file path is " + tempFolder);
        }
      }

      // Reached only after every PUT has returned a success status.
      return uploadEntity;
    }

    public async Task<SysProfileEntity> GetSysProfile(string tempUrl)
    {
      using (var client = ((App) Xamarin.Forms.Application.Current).GetHttpClient())
      {
        var responseMessage = await client.GetAsync(tempUrl);
        string testResult = await responseMessage.Content.ReadAsStringAsync();
        // Same fetch and cache pattern, storing the result in TempSysProfileEntity.
        TempSysProfileEntity = JsonConvert.DeserializeObject<SysProfileEntity>(testResult);
        return TempSysProfileEntity;
      }
    }
  }
}
