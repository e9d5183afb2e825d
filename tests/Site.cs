using System;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml.Linq;
using MySqlConnector;

namespace DorviRa.Tests
{
    /// <summary>The started site (scripts/start.sh): SOAP calls and page requests over HTTP.</summary>
    public static class Site
    {
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEB_PORT") ?? "8080") + "/";
        public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(3) };
        static readonly XNamespace Tem = "http://tempuri.org/";

        /// <summary>Calls Service1.svc's operation with its parameters in order; returns the response element
        /// (its children are the result and the out parameters).</summary>
        public static XElement Soap(string operation, params (string name, object value)[] args)
        {
            var body = string.Concat(args.Select(a => a.value == null ? "" :
                $"<t:{a.name}>{SecurityElement.Escape(Convert.ToString(a.value, System.Globalization.CultureInfo.InvariantCulture))}</t:{a.name}>"));
            var env = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                      $"<t:{operation} xmlns:t=\"http://tempuri.org/\">{body}</t:{operation}></s:Body></s:Envelope>";
            var req = new HttpRequestMessage(HttpMethod.Post, Url + "Service1.svc") { Content = new StringContent(env, Encoding.UTF8, "text/xml") };
            req.Headers.Add("SOAPAction", $"\"http://tempuri.org/IService1/{operation}\"");
            var resp = Http.Send(req);
            var text = resp.Content.ReadAsStringAsync().Result;
            var doc = XDocument.Parse(text);
            var result = doc.Descendants(Tem + (operation + "Response")).FirstOrDefault();
            if (result == null) throw new Exception("SOAP " + operation + " failed: " + text);
            return result;
        }

        /// <summary>The operation's return value element (…Result).</summary>
        public static XElement Result(string operation, params (string name, object value)[] args)
            => Soap(operation, args).Element(Tem + (operation + "Result"));

        /// <summary>A child of a result element by local name (DataContract members).</summary>
        public static string Val(this XElement e, string name) => e.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;

        public static bool IsNil(this XElement e) => e == null || (string)e.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance")) == "true";

        public static string Get(string path) => Http.GetStringAsync(Url + path).Result;
    }

    /// <summary>MariaDB behind SQL Server's stand-in: tests arrange their own rows here.</summary>
    public static class Db
    {
        static string Cs(string db) => "Server=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("DB_PORT") ?? "3307") +
                                       ";User ID=dorvira;Password=dorvira;Database=" + db + ";TreatTinyAsBoolean=false;AllowUserVariables=true";

        /// <summary>Runs SQL with @p0, @p1, … bound to the values.</summary>
        public static int Exec(string sql, params object[] values) => ExecIn("showman", sql, values);

        public static int ExecIn(string db, string sql, params object[] values)
        {
            using var c = new MySqlConnection(Cs(db)); c.Open();
            using var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] values)
        {
            using var c = new MySqlConnection(Cs("showman")); c.Open();
            using var cmd = new MySqlCommand(sql, c);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd.ExecuteScalar();
        }

        /// <summary>A fresh code for test rows, so tests never meet each other's rows.</summary>
        public static string Code(string prefix = "T") => prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
    }
}
