// Stand-in for Google's GCM push server (HTTP connection server, https://android.googleapis.com/gcm/send), which
// can't be had here. wsSerial.SendNotification posts its plain-text form (registration_id, data.message, ...) to
// http://127.0.0.1:GCM_PORT/gcm/send (web.config: GcmSendUrl, GcmServerApiKey). Answers as GCM answers a plain-text
// request: 401 unless "Authorization: key=" carries GCM_KEY; else "id=0:<message id>" for the registration id, or
// "Error=MissingRegistration" when it is missing or empty. GET /received: every form received, as JSON (field → value).
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

var port = Environment.GetEnvironmentVariable("GCM_PORT") ?? "8081";
var key = "key=" + (Environment.GetEnvironmentVariable("GCM_KEY") ?? "dorvira-gcm-key");
var received = new List<Dictionary<string, string>>();
var http = new HttpListener();
http.Prefixes.Add("http://127.0.0.1:" + port + "/");
http.Start();
while (true)
{
    var c = http.GetContext();
    string answer;
    if (c.Request.HttpMethod == "GET")
        answer = JsonSerializer.Serialize(received);
    else if (c.Request.Headers["Authorization"] != key)
    {
        c.Response.StatusCode = 401;
        answer = "<HTML><HEAD><TITLE>Unauthorized</TITLE></HEAD><BODY><H1>Unauthorized</H1></BODY></HTML>";
    }
    else
    {
        var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd());
        received.Add(form.AllKeys.Where(k => k != null).ToDictionary(k => k!, k => form[k]!));
        answer = string.IsNullOrEmpty(form["registration_id"]) ? "Error=MissingRegistration"
            : "id=0:" + DateTime.UtcNow.Ticks + "%" + received.Count.ToString("x8");
    }
    var bytes = Encoding.UTF8.GetBytes(answer);
    c.Response.ContentType = c.Request.HttpMethod == "GET" ? "application/json; charset=UTF-8" : "text/plain; charset=UTF-8";
    c.Response.OutputStream.Write(bytes);
    c.Response.Close();
}
