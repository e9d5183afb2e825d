/*
 * Each test triggers a push through a service operation, reads back every form posted to the
 * /received endpoint, and keeps those addressed to one registration id. Assertions look inside
 * each form's data.message JSON, so a test proves both the delivery target and the payload.
 */
using System.Linq;
using System.Text.Json;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Pushes through Service1.svc, read back from what GCM's stand-in (stubs/Gcm) received.</summary>
    public class PushTests
    {
        /// <summary>
        /// The port comes from GCM_PORT and falls back to 8081; the endpoint answers with a JSON
        /// array of the forms posted so far.
        /// </summary>
        static readonly string Gcm = "http://127.0.0.1:" + (System.Environment.GetEnvironmentVariable("GCM_PORT") ?? "8081") + "/received";

        // The forms the stand-in received for a registration id, oldest first.
        static JsonElement[] Received(string device) =>
            JsonDocument.Parse(Site.Http.GetStringAsync(Gcm).Result).RootElement.EnumerateArray()
                .Where(f => f.TryGetProperty("registration_id", out var r) && r.GetString() == device).ToArray();

        /// <summary>
        /// The "data.message" property holds a JSON document as a string, so it is parsed a second
        /// time to read one field; GetProperty throws KeyNotFoundException when that field is
        /// missing.
        /// </summary>
        static string Field(JsonElement form, string name) =>
            JsonDocument.Parse(form.GetProperty("data.message").GetString()).RootElement.GetProperty(name).GetString();

        [Fact]
        public void SendPushNotificationReachesEveryRegisteredDevice()
        {
            string reg = Db.Code("REG"), reg2 = Db.Code("REG");
            Db.Exec("insert into tbl_mst_push_notification (reg_id, IMEI, mac_address, loc_code) values (@p0, '3569', 'AA:BB', 'L1'), (@p1, '3570', 'AA:BC', 'L2')", reg, reg2);
            var answer = Site.Result("SendPushNotification", ("value", "New prices"), ("title", "Prices & offers"),
                ("refresh_mst_stock", "1"), ("refresh_mst_stock_extra", "0")).Value;
            // Rows are deleted before any assertion runs, so a failing assertion still leaves the
            // device table as it was.
            Db.Exec("delete from tbl_mst_push_notification where reg_id in (@p0, @p1)", reg, reg2);
            // Single on both ids means the one call sent exactly one form to each registered
            // device.
            var form = Received(reg).Single();
            Assert.Single(Received(reg2));
            Assert.StartsWith("id=", answer);
            Assert.Equal("Prices & offers", Field(form, "title"));
            Assert.Equal("New prices", Field(form, "value"));
            Assert.Equal("1", Field(form, "refresh_mst_stock"));
            Assert.Equal("0", Field(form, "refresh_mst_stock_extra"));
        }

        [Fact]
        public void SendPushNotificationZENVATRAAppReachesTheGivenDevice()
        {
            // The '+' in the id, and the '+' and '%' in the body, must come back unchanged, so the
            // posted form has to keep these characters intact.
            var device = Db.Code("DEV") + "+1";
            var answer = Site.Result("SendPushNotificationZENVATRAApp",
                ("value", "{\"device_id\":\"" + device + "\",\"title\":\"Hello\",\"body\":\"مرحبا + 50%\"}")).Value;
            var form = Received(device).Single();
            Assert.StartsWith("id=", answer);
            Assert.Equal("Hello", Field(form, "title"));
            Assert.Equal("مرحبا + 50%", Field(form, "body"));
        }

        [Fact]
        public void SendPushNotificationByPhoneReachesTheCustomersDevice()
        {
            string phone = Db.Code("09"), token = Db.Code("TOK"), invoice = Db.Code("INV");
            // The customer row ties the phone to a token, and the push is expected under that
            // token, not under the phone.
            Db.Exec("insert into tbl_mst_customer (custm_name, phone1, reg_id) values ('Rami', @p0, @p1)", phone, token);
            var answer = Site.Result("SendPushNotificationByPhone", ("phone", phone), ("title_msg", "Invoice"),
                ("body_msg", "Your invoice is ready"), ("invoice_no", invoice)).Value;
            var form = Received(token).Single();
            Assert.StartsWith("id=", answer);
            Assert.Equal("Invoice", Field(form, "title"));
            Assert.Equal("Your invoice is ready", Field(form, "body"));
            Assert.Equal(invoice, Field(form, "invoice_no"));
        }

        [Fact]
        public void BadJsonSendsNothing()
        {
            // Counting every form before and after shows the bad call posted nothing to any
            // device.
            var count = JsonDocument.Parse(Site.Http.GetStringAsync(Gcm).Result).RootElement.GetArrayLength();
            Assert.DoesNotContain("id=", Site.Result("SendPushNotificationZENVATRAApp", ("value", "not json")).Value);
            Assert.Equal(count, JsonDocument.Parse(Site.Http.GetStringAsync(Gcm).Result).RootElement.GetArrayLength());
        }
    }
}
