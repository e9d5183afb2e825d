using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Xml.Linq;
using Encryption;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Restart.aspx opened as an admin tool opens it; the effect read from the file of the IIS and
    /// Windows-service stand-ins (APPHOST_CONFIG).</summary>
    public class RestartTests : IClassFixture<RestartTests.Heal>
    {
        static readonly string Config = Environment.GetEnvironmentVariable("APPHOST_CONFIG") ??
                                        Path.Combine(AppContext.BaseDirectory, "../../../../.run/applicationHost.config");
        // No session cookie: on Mono a request whose session outlives the domain it unloads ends in 500.
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

        // While the host comes back after a restart (shared/DESIGN.md's Mono fault) a request may fail: a short,
        // bounded retry.
        static T Retry<T>(Func<T> f)
        {
            for (int i = 0; ; i++)
                try { return f(); }
                catch when (i < 20) { Thread.Sleep(500); }
        }

        static HttpResponseMessage Open(string query)
        {
            var resp = Retry(() =>
            {
                var req = new HttpRequestMessage(HttpMethod.Get, Site.Url + "Restart.aspx?" + query);
                req.Headers.Referrer = new Uri("http://127.0.0.1/admin/tools.aspx");
                var r = Http.Send(req);
                // A request that meets the unload of an earlier one ends with no answer: the user opens it again.
                if ((int)r.StatusCode >= 500 || (r.StatusCode == HttpStatusCode.OK && r.Content.Headers.ContentLength == 0))
                    throw new Exception(r.StatusCode.ToString());
                return r;
            });
            // With a user the page unloads the application domain; a request sent while it goes is lost.
            if (query.StartsWith("user_code")) Thread.Sleep(2000);
            return resp;
        }

        static string Text(HttpResponseMessage resp) => resp.Content.ReadAsStringAsync().Result;

        // A user of the type; its code encrypted as the admin tool hands it over.
        static string User(string type, string code = null)
        {
            code ??= Db.Code("U");
            Db.Exec("delete from tbl_mst_user where user_code = @p0", code);
            Db.Exec("insert into tbl_mst_user (user_code, user_name, user_type, loc_code, password, ip_address) values (@p0, 'Admin', @p1, 'L1', 'x', '127.0.0.1')", code, type);
            return "user_code=" + Uri.EscapeDataString(new ClsEncrypter().Encrypt(code));
        }

        static string Get(string section, string name, string attribute) =>
            (string)XDocument.Load(Config).Root.Element(section).Elements().First(e => (string)e.Attribute("name") == name).Attribute(attribute);

        static void Set(string section, string name, string attribute, string value)
        {
            var doc = XDocument.Load(Config);
            doc.Root.Element(section).Elements().First(e => (string)e.Attribute("name") == name).SetAttributeValue(attribute, value);
            doc.Save(Config);
        }

        static int Recycles(string pool) => int.Parse(Get("applicationPools", pool, "recycles"));

        [Fact]
        public void EpaymentIsRecycledStartedAndRedirected()
        {
            Set("sites", "Epayment", "state", "Stopped");
            var recycles = Recycles("Epayment");
            var resp = Open(User("U018") + "&Website=Epayment");
            Assert.Equal(HttpStatusCode.Found, resp.StatusCode);
            Assert.Equal("https://pos.example/Showroom/shw_show_sales_units_requests.aspx?restart=true", resp.Headers.Location.ToString());
            Assert.True(Recycles("Epayment") > recycles);
            Assert.Equal("Started", Get("sites", "Epayment", "state"));
        }

        [Fact]
        public void JdoeRestartsAnotherSiteAndSeesItBackOnline()
        {
            var recycles = Recycles("Showroom");
            Assert.Contains("Showroom has restarted and back online successfully", Text(Open(User("U046", "jdoe") + "&Website=Showroom")));
            Assert.True(Recycles("Showroom") > recycles);
            Assert.Equal("Started", Get("sites", "Showroom", "state"));
        }

        [Fact]
        public void RefusedUnlessTypeAndSiteAllowIt()
        {
            var recycles = Recycles("Showroom");
            Assert.Contains("You don't have permission to Restart!!", Text(Open(User("U001") + "&Website=Showroom")));
            var other = Text(Open(User("U002") + "&Website=Showroom"));
            Assert.DoesNotContain("<span", other);
            Assert.Equal(recycles, Recycles("Showroom"));
        }

        [Fact]
        public void WebMailRestartsApacheAndRedirects()
        {
            Set("services", "Apache2.4", "status", "Stopped");
            Assert.Contains("You don't have permission to Restart!!", Text(Open("Website=WebMail")));
            Assert.Contains("You don't have permission to Restart!!", Text(Open(User("U002") + "&Website=WebMail")));
            Assert.Equal("Stopped", Get("services", "Apache2.4", "status"));
            var resp = Open(User("U018") + "&Website=WebMail");
            Assert.Equal("https://task.example:444/task/scp/file_maneger.php", resp.Headers.Location.ToString());
            Assert.Equal("Running", Get("services", "Apache2.4", "status"));
        }

        [Fact]
        public void SoapAndPagesAnswerAfterARestart()
        {
            Open(User("U018") + "&Website=Epayment");
            Assert.Contains("permission", Retry(() => Site.Get("Restart.aspx?Website=Other")));
            Assert.NotNull(Retry(() => Site.Soap("GetMstBrand")));
            Assert.Contains("permission", Retry(() => Site.Get("Restart.aspx?Website=Other")));
        }

        /// <summary>Leaves the host past the fault for the test classes that follow.</summary>
        public class Heal : IDisposable
        {
            public void Dispose() => Retry(() => Site.Soap("GetMstBrand"));
        }
    }
}
