/*
 * End-to-end tests that drive the site's pages over HTTP. WebForm acts like a browser: it keeps
 * the last HTML, and each Post rebuilds the form fields from that HTML, applies overrides, sends
 * them and replaces the HTML with the response. Chained Posts therefore walk a page through its
 * postbacks with hidden state carried along. PagesTests opens pages with encrypted loc_code and
 * user_code values, seeds rows and asserts on label text, tag attributes and the rows written.
 * Tests that change shared settings rows put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using NumberToWord;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>A page as a browser holds it: GET, then its form posted back with its inputs and selects.</summary>
    class WebForm
    {
        /// <summary>
        /// Holds the latest response. Tag and Text read it, and Post both reads it and replaces it.
        /// </summary>
        public string Html;
        readonly string path;

        /// <summary>
        /// Issues one GET. Every later Post goes to the same path, query string included.
        /// </summary>
        public WebForm(string path) { this.path = path; Html = Site.Get(path); }

        /// <summary>(name, value) overrides a field; null drops it (an unchecked box).</summary>
        public WebForm Post(params (string name, string value)[] set)
        {
            // Collects form field name → value, starting from what the current HTML renders.
            var f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input [^>]*>"))
            {
                // Reads attribute n from the matched tag, HTML-decoded, giving "" when the
                // attribute is missing. The leading space in the pattern stops "name" from
                // matching inside a longer attribute name.
                string a(string n) => WebUtility.HtmlDecode(Regex.Match(m.Value, " " + n + "=\"([^\"]*)\"").Groups[1].Value);
                var type = a("type");
                // Skips fields a browser would not send: nameless, disabled, submit buttons and
                // unchecked boxes. A clicked button is sent only when passed in set.
                if (a("name") == "" || m.Value.Contains("disabled=") || type == "submit" || (type == "checkbox" && !m.Value.Contains("checked="))) continue;
                // A checked box sends "on", the browser default when it has no value.
                f[a("name")] = type == "checkbox" ? "on" : a("value");
            }
            // Matches only selects whose name is the first attribute. Singleline lets the option
            // list span lines.
            foreach (Match m in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // Uses the selected option, falling back to the first option as a browser would. A
                // select with no options sends nothing.
                var o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option value=\"([^\"]*)\"");
                if (o.Success) f[m.Groups[1].Value] = WebUtility.HtmlDecode(o.Groups[1].Value);
            }
            // Overrides are applied last, so they win over rendered values.
            foreach (var (n, v) in set) if (v == null) f.Remove(n); else f[n] = v;
            // Blocks on the async calls. The response body becomes Html whatever the status code.
            Html = Site.Http.PostAsync(Site.Url + path, new FormUrlEncodedContent(f)).Result.Content.ReadAsStringAsync().Result;
            return this;
        }

        /// <summary>
        /// Returns the first opening tag whose id matches, or "" when there is none.
        /// </summary>
        public string Tag(string id) => Regex.Match(Html, "<[a-z]+ [^>]*id=\"" + id + "\"[^>]*>").Value;

        /// <summary>A label's text; null when not rendered.</summary>
        public string Text(string id)
        {
            // The lazy match stops at the first closing span.
            var m = Regex.Match(Html, "<span id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    public class PagesTests
    {
        /// <summary>
        /// Encrypts codes into the form the pages expect in their query string.
        /// </summary>
        static readonly Encryption.ClsEncrypter Enc = new();
        /// <summary>
        /// The encrypted text is escaped so it travels through the query string unchanged.
        /// </summary>
        static string Open(string page, string loc, string user) =>
            page + "?loc_code=" + Uri.EscapeDataString(Enc.Encrypt(loc)) + "&user_code=" + Uri.EscapeDataString(Enc.Encrypt(user));
        /// <summary>
        /// Gives "09" followed by eight digits, a ten-digit phone number.
        /// </summary>
        static string Phone() => "09" + Random.Shared.Next(10000000, 99999999);
        /// <summary>
        /// Returns the new customer's custm_code from LAST_INSERT_ID.
        /// </summary>
        static object NewCustomer(string phone) => Db.Scalar("INSERT INTO tbl_mst_customer (custm_name, phone1) VALUES ('Sami', @p0); SELECT LAST_INSERT_ID()", phone);

        [Theory]
        [InlineData("CentralEPayment.aspx", "يوجد خطأ بيوزر الصالة ولوكيشن الصالة", "txt_cstm_phone ddl_stk_unit txt_qty cb_urgent cb_feed btn_confirm btn_clear")]
        [InlineData("CouponInvoice.aspx?loc_code=x", "Invalid Location Code Or User Code !!!", "txt_co_sl txt_co_am txt_co_cstname txt_co_cstphone cb_co_gift btn_submit btn_clear")]
        [InlineData("Warranty24Customers.aspx?user_code=x", "Invalid Location Code Or User Code !!!", "txt_serial ddl_warranty_type btn_submit")]
        public void PageWithoutLocOrUserShowsErrorAndDisablesInputs(string page, string error, string inputs)
        {
            // Each row opens a page missing one or both codes. The page must show the error and
            // render every listed input as disabled.
            var p = new WebForm(page);
            Assert.Equal(error, p.Text("lbl_Error"));
            // Mono marks a disabled select with the class only
            foreach (var id in inputs.Split(' '))
                Assert.Matches("disabled=\"disabled\"|aspNetDisabled", p.Tag(id));
        }

        // ---- CentralEPayment, CentralEPaymentPrint ----

        static string Words(int amount) => new ToWord(amount, new CurrencyInfo(CurrencyInfo.Currencies.Syria)).ConvertToArabic();
        /// <summary>
        /// Looks up the fee that tbl_mst_ranges gives for this amount under 'SYR3ABBILI1'. The
        /// page's total is the amount plus that fee.
        /// </summary>
        static int Fee(int amount) => Convert.ToInt32(Db.Scalar("SELECT range2 FROM tbl_mst_ranges WHERE type_code = 'SYR3ABBILI1' AND range1 = @p0", amount));

        static string Unit()
        {
            var unit = Db.Code("U");
            // INSERT IGNORE keeps the shared 'SYR3ABBILI1' row from failing once an earlier test
            // has added it. Only the new unit code is returned.
            Db.Exec("INSERT IGNORE INTO tbl_mst_units_stock VALUES (@p0, 'رصيد', 'Y'), ('SYR3ABBILI1', 'عبيلي سيريتل', 'Y')", unit);
            return unit;
        }

        /// <summary>Opens the page, types the phone; Confirm picks the unit and confirms the typed amount.</summary>
        static WebForm Epay(string loc, string phone, string user = "U1") =>
            new WebForm(Open("CentralEPayment.aspx", loc, user)).Post(("__EVENTTARGET", "txt_cstm_phone"), ("txt_cstm_phone", phone));
        /// <summary>
        /// Picks the unit through its postback, then posts the typed amount together with the
        /// confirm button.
        /// </summary>
        static WebForm Confirm(string loc, string phone, string unit, string qty) =>
            Epay(loc, phone).Post(("__EVENTTARGET", "ddl_stk_unit"), ("ddl_stk_unit", unit)).Post(("txt_qty", qty), ("btn_confirm", "تأكيد"));

        [Fact]
        public void CentralEPaymentSendsTheChosenAbbiliAmount()
        {
            string loc = Db.Code("L"), user = Db.Code("U"), phone = Phone();
            int total = 1000 + Fee(1000);
            Unit();
            // For this unit the amount comes from ddl_qty. Its postback fills txt_total_qty with
            // the amount plus the fee.
            var p = Epay(loc, phone, user).Post(("__EVENTTARGET", "ddl_stk_unit"), ("ddl_stk_unit", "SYR3ABBILI1"));
            p.Post(("__EVENTTARGET", "ddl_qty"), ("ddl_qty", "1000"));
            Assert.Contains("value=\"" + total + "\"", p.Tag("txt_total_qty"));
            p.Post(("btn_confirm", "تأكيد"));
            // The confirmation line spells out the total in Arabic words and quotes the phone.
            Assert.Equal("تسديد لاشتراك (عبيلي سيريتل) مبلغ وقدره " + Words(total) + " إلى الرقم (" + phone + ")", p.Text("lbl_result"));
            p.Post(("btn_submit", "إرسال"));
            Assert.Equal("تمت عملية ارسال الطلب بنجاح...حظاً أوفر في المرات القادمة", p.Text("lbl_Success"));
            // The stored row keeps the chosen amount of 1000, not the total, and N for urgent and
            // feed.
            var row = (string)Db.Scalar("SELECT concat_ws(' ', r.req_id, r.stk_code, r.qty, r.is_urgent, r.is_feed, r.created_by, c.phone1) " +
                "FROM tbl_sal_units_request r JOIN tbl_mst_customer c ON c.custm_code = r.custm_code WHERE r.loc_code = @p0", loc);
            Assert.Matches("^\\d+ SYR3ABBILI1 1000 N N " + user + " " + phone + "$", row);
            // The reply's script opens the print page for the new req_id.
            Assert.Contains("window.open('CentralEPaymentPrint.aspx?pid=" + row.Split(' ')[0] + "'", p.Html);
        }

        [Fact]
        public void CentralEPaymentPrintShowsTheReceiptAndTheShowrooms()
        {
            string loc = Db.Code("L"), phone = Phone(), showroom = Db.Code("R");
            int total = 1000 + Fee(1000);
            Unit();
            // Seeds the location's name and a showroom row. The print page lists showrooms in
            // table cells.
            Db.Exec("INSERT INTO tbl_mst_location (loc_code, loc_name) VALUES (@p0, 'Mazzeh'); INSERT INTO tbl_all_showrooms (Loc1, Phone1) VALUES (@p1, '011')", loc, showroom);
            var id = Db.Scalar("INSERT INTO tbl_sal_units_request (custm_code, stk_code, qty, loc_code, created_dt) " +
                "VALUES (@p0, 'SYR3ABBILI1', 1000, @p1, '2026-01-02 13:04:05'); SELECT LAST_INSERT_ID()", NewCustomer(phone), loc);
            var p = new WebForm("CentralEPaymentPrint.aspx?pid=" + id);
            // Labels are compared in order. The date shows the time first, then day-month-year.
            Assert.Equal(new[] { "Mazzeh", "تم قبض مبلغ وقدره " + total + " ل.س", Words(total), "عن الاشتراك: عبيلي سيريتل",
                "برقم هاتف: " + phone, "رقم العملية: " + id, "تاريخ العملية: 13:04:05 02-01-2026" },
                "lbl_location_name lbl_qty_value lbl_qty_text lbl_stk_desc lbl_phone lbl_process_id lbl_process_date".Split(' ').Select(p.Text));
            Assert.Contains("<td>" + showroom + "</td>", p.Html);
            // Receipts opened at the same time each show their own request.
            var phones = Enumerable.Range(0, 16).Select(_ => Phone()).ToList();
            var ids = phones.Select(ph => Db.Scalar("INSERT INTO tbl_sal_units_request (custm_code, stk_code, qty, loc_code, created_dt) " +
                "VALUES (@p0, 'SYR3ABBILI1', 1000, @p1, now()); SELECT LAST_INSERT_ID()", NewCustomer(ph), loc)).ToList();
            var shown = ids.AsParallel().AsOrdered().WithDegreeOfParallelism(16).Select(i => new WebForm("CentralEPaymentPrint.aspx?pid=" + i).Text("lbl_phone"));
            Assert.Equal(phones.Select(ph => "برقم هاتف: " + ph), shown);
        }

        [Theory]
        [InlineData("912345678", "5000", "يوجد خطأ برقم الهاتف")]
        [InlineData("0912345678", "", "يجب ادخال القيمة")]
        public void CentralEPaymentConfirmNeedsAGoodPhoneAndAnAmount(string phone, string qty, string error)
        {
            // A nine-digit phone or an empty amount each give their error, and no submit button is
            // rendered.
            var p = Confirm(Db.Code("L"), phone, Unit(), qty);
            Assert.Equal(error, p.Text("lbl_Error"));
            Assert.DoesNotContain("id=\"btn_submit\"", p.Html);
        }

        [Fact]
        public void CentralEPaymentOffersLastRequestAndTakesOneADay()
        {
            string loc = Db.Code("L"), unit = Unit(), phone = Phone();
            // Seeds a request made now for this phone, amount 3000.
            Db.Exec("INSERT INTO tbl_sal_units_request (custm_code, stk_code, qty, loc_code, created_dt) VALUES (@p0, @p1, 3000, @p2, NOW())", NewCustomer(phone), unit, loc);
            // Typing the phone prefills the unit and amount from the last request, under a
            // warning-styled label.
            var p = Epay(loc, phone);
            Assert.Equal("آخر عملية دفع...", p.Text("lbl_Error"));
            Assert.Contains("alert-warning", p.Tag("lbl_Error"));
            Assert.Contains("<option selected=\"selected\" value=\"" + unit + "\">", p.Html);
            Assert.Contains("value=\"3000\"", p.Tag("txt_qty"));
            // Confirming a second request for the same customer on the same day is refused.
            p.Post(("btn_confirm", "تأكيد"));
            Assert.StartsWith("هذا الزبون قام بتقديم طلب اليوم", p.Text("lbl_Error"));
            Assert.DoesNotContain("id=\"btn_submit\"", p.Html);
        }

        [Fact]
        public void CentralEPaymentWinnerIsPaidByUsAndClearEmptiesForm()
        {
            string loc = Db.Code("L"), unit = Unit();
            WebForm p;
            // With this 'adsloffer' row and range1 = 1, the submitted request is expected to win.
            // The row is removed in finally so other tests never see it.
            Db.Exec("INSERT INTO tbl_mst_ranges (type_code, description, range1) VALUES ('adsloffer', 'every Nth request paid by us', 1)");
            try { p = Confirm(loc, Phone(), unit, "7000").Post(("cb_urgent", "on"), ("cb_feed", "on"), ("btn_submit", "إرسال")); }
            finally { Db.Exec("DELETE FROM tbl_mst_ranges WHERE type_code = 'adsloffer'"); }
            Assert.Equal("تمت عملية ارسال الطلب بنجاح...مبروك فاتورتك هالمرة علينا", p.Text("lbl_Success"));
            Assert.Equal(unit + " 7000 Y Y", Db.Scalar("SELECT concat_ws(' ', stk_code, qty, is_urgent, is_feed) FROM tbl_sal_units_request WHERE loc_code = @p0", loc));
            // A fresh confirm renders the submit button. Clear must remove it and empty the phone
            // and amount.
            p = Confirm(loc, Phone(), unit, "7000");
            Assert.Contains("id=\"btn_submit\"", p.Html);
            p.Post(("btn_clear", "مسح"));
            Assert.DoesNotContain("id=\"btn_submit\"", p.Html);
            Assert.DoesNotContain("value=", p.Tag("txt_cstm_phone") + p.Tag("txt_qty"));
        }

        [Fact]
        public void CentralEPaymentTakesNoRequestsFromTheOffTime()
        {
            // Saves the 'adslofftime' description, sets it to '0' for the page load, and restores
            // it in finally.
            var hour = Db.Scalar("SELECT description FROM tbl_mst_ranges WHERE type_code = 'adslofftime'");
            Db.Exec("UPDATE tbl_mst_ranges SET description = '0' WHERE type_code = 'adslofftime'");
            WebForm p;
            try { p = new WebForm(Open("CentralEPayment.aspx", "L1", "U1")); }
            finally { Db.Exec("UPDATE tbl_mst_ranges SET description = @p0 WHERE type_code = 'adslofftime'", hour); }
            Assert.Equal("لا تستطيع ارسال الطلبات الآن", p.Text("lbl_Error"));
            Assert.DoesNotContain("<option", p.Html);
        }

        // ---- CouponInvoice ----

        static WebForm SellCoupon(string serial, string amount, string loc = "L1") => new WebForm(Open("CouponInvoice.aspx", loc, "U7")).Post(("txt_co_sl", serial),
            ("txt_co_am", amount), ("txt_co_cstname", "Sami"), ("txt_co_cstphone", "0933000000"), ("cb_co_gift", "on"), ("btn_submit", "Submit"));

        [Fact]
        public void CouponInvoiceSellsABlankCouponForAMonthAsAGift()
        {
            string serial = Db.Code("C"), loc = Db.Code("L");
            // Inserts the coupon with only its serial. A successful sale must leave status 'sold'.
            Db.Exec("INSERT INTO tbl_sal_coupon (coupon_slno) VALUES (@p0)", serial);
            Assert.Equal("Coupon Sale Done Successfuly", SellCoupon(serial, "5000", loc).Text("lbl_Success"));
            // The last value is 1 only when valid_end_dt is exactly one month after sold_dt. Gift
            // is Y because the gift box is ticked.
            Assert.Equal("sold 5000 Sami 0933000000 U7 " + loc + " Y 1", Db.Scalar("SELECT concat_ws(' ', status, coupon_amount, sold_custm_name, sold_custm_phone, " +
                "sold_by, sold_loc_code, Gift, valid_end_dt = sold_dt + INTERVAL 1 MONTH) FROM tbl_sal_coupon WHERE coupon_slno = @p0", serial));
        }

        [Theory]
        [InlineData(null, "5000", "coupon serial number does not exist !!!")]
        [InlineData("sold", "5000", "coupon is already sold !!!")]
        [InlineData("blanc", "100001", "Maximum Amount is 100000 sp !!!")]
        [InlineData("blanc", "999", "Minimum Amount is 1000 sp !!!")]
        public void CouponInvoiceRefusesUnknownSoldOrBadAmount(string status, string amount, string error)
        {
            var serial = Db.Code("C");
            // A null status inserts no coupon, giving the unknown-serial case. The amounts 100001
            // and 999 fall just outside the limits the messages name.
            if (status != null) Db.Exec("INSERT INTO tbl_sal_coupon (coupon_slno, status) VALUES (@p0, @p1)", serial, status);
            Assert.Equal(error, SellCoupon(serial, amount).Text("lbl_Error"));
            // A refused sale leaves the status as it was, which is null when no row was made.
            Assert.Equal(status, (string)Db.Scalar("SELECT status FROM tbl_sal_coupon WHERE coupon_slno = @p0", serial));
        }

        // ---- DailySync ----

        static WebForm Sync(string user, string password, string text) => new WebForm("DailySync.aspx").Post(("txt_user_code", user),
            ("txt_password", password), ("txt_sync_text", text), ("btn_DailySync", "Sync"));

        static string User()
        {
            var user = Db.Code("U");
            // Stores the password encrypted with Enc, the same encrypter used to open pages.
            Db.Exec("INSERT INTO tbl_mst_user (user_code, user_name, password) VALUES (@p0, 'rep', @p1)", user, Enc.Encrypt("secret"));
            return user;
        }

        [Fact]
        public void DailySyncWritesTheVisitsAndInvoicesOfTheText()
        {
            string user = User(), loc = Db.Code("L"), off = Db.Code("O");
            var c = NewCustomer(Phone());
            // The sync text is a JSON array of visits, then "%%%", then a JSON array of invoices.
            // Each invoice's Det is a pipe-terminated, comma-separated line.
            var p = Sync(user, "secret", $"[{{\"custm_code\":{c},\"loc_code\":\"{loc}\",\"visit_dt\":\"2026-01-02 10:00:00\",\"visit_duration\":15,\"created_by\":\"{user}\"}}]%%%" +
                $"[{{\"Inv_no\":\"{off}\",\"Offline_inv_no\":\"{off}\",\"Loc_code\":\"{loc}\",\"User_code\":\"{user}\",\"Cust_name\":\"Sami\",\"Cust_phone\":\"{Phone()}\",\"Remarks\":\"\"," +
                $"\"Total_price\":1000,\"Total_final_price\":1000,\"Det\":\"S{off},STK1,1,0,1000,0,M1,01|\"}}]");
            Assert.Equal("Sync Visits Done Successfully :-)", p.Text("lbl_visits"));
            Assert.Equal("Sync Invoices Done Successfully :-)", p.Text("lbl_invoices"));
            Assert.Equal("15 1000", Db.Scalar("SELECT concat_ws(' ', (SELECT visit_duration FROM tbl_sal_visit WHERE loc_code = @p0), " +
                "(SELECT total_final_price FROM tbl_sal_invoice_hdr WHERE offline_inv_no = @p1 AND loc_code = @p0))", loc, off));
        }

        /// <summary>
        /// Rows: a blank user code leaves every label unrendered; a wrong password shows the login
        /// error; text without "%%%" shows a deserialize error and both sync failures.
        /// </summary>
        [Theory]
        [InlineData(" ", "x", "[]%%%[]", null, null, null)] // empty user code: nothing happens
        [InlineData(null, "wrong", "[]%%%[]", "User Code Or Password is not Correct !!!", null, null)]
        [InlineData(null, "secret", "[]", "Unable to deserialize the JSON data.", "Sync Visits is not Done :-(", "Sync Invoices is not Done :-(")]
        public void DailySyncNeedsUserPasswordAndSeparator(string user, string password, string text, string error, string visits, string invoices)
        {
            // A null user means a real user is made, so only the password or the text can fail.
            var p = Sync(user ?? User(), password, text);
            // The sync button stays on the page in every case.
            Assert.Contains("id=\"btn_DailySync\"", p.Html);
            Assert.Equal(new[] { error, visits, invoices }, new[] { "lbl_Error", "lbl_visits", "lbl_invoices" }.Select(p.Text));
        }

        // ---- Warranty24Customers ----

        /// <summary>A serial (SO sold, SL not) of a new model with one warranty product, invoiced days ago.</summary>
        static (string serial, string wty) Serial(string type, int days)
        {
            // Inserts a warranty stock item priced 15000 and links it to a new model. It then adds
            // a serial of that model starting its warranty days ago, invoiced on the same day.
            string serial = Db.Code("S"), model = Db.Code("M"), wty = Db.Code("W"), inv = Db.Code("I");
            Db.Exec("INSERT INTO tbl_mst_stock (stk_code, stk_desc, sel_price) VALUES (@p0, 'Warranty 24', 15000); INSERT INTO tbl_rel_warranty24_model VALUES (@p1, @p0); " +
                "INSERT INTO tbl_gen_warranty (mobile_slno, model_code, mobile_type, wty_start_dt) VALUES (@p2, @p1, @p3, CURDATE() - INTERVAL @p4 DAY); " +
                "INSERT INTO tbl_sal_invoice_hdr (inv_no, trn_dt, custm_code) VALUES (@p5, CURDATE() - INTERVAL @p4 DAY, 1000000); " +
                "INSERT INTO tbl_sal_invoice_det (inv_no, mobile_slno) VALUES (@p5, @p2)", wty, model, serial, type, days, inv);
            return (serial, wty);
        }

        /// <summary>
        /// Typing the serial posts back to fill the warranty types. The chosen type is then
        /// submitted.
        /// </summary>
        static WebForm Apply(string loc, string serial, string wty) => new WebForm(Open("Warranty24Customers.aspx", loc, "U9"))
            .Post(("__EVENTTARGET", "txt_serial"), ("txt_serial", serial)).Post(("ddl_warranty_type", wty), ("btn_submit", "Submit"));

        [Fact]
        public void Warranty24GivesSerialSold4DaysAgoTheWarrantyAndExpense()
        {
            var (loc, (serial, wty)) = (Db.Code("L"), Serial("SO", 4));
            // The expense is the negative of the warranty item's sel_price.
            Assert.Equal("Operation Done Successfully !!! Expence Value = -15000", Apply(loc, serial, wty).Text("lbl_Success"));
            // The warranty end date must become exactly 24 months after its start.
            Assert.Equal(wty + " U9 1", Db.Scalar("SELECT concat_ws(' ', c.warranty_stk_code, c.created_by, w.wty_end_dt = w.wty_start_dt + INTERVAL 24 MONTH) " +
                "FROM tbl_warranty24_customers c JOIN tbl_gen_warranty w ON w.mobile_slno = c.mobile_slno WHERE c.mobile_slno = @p0", serial));
            Assert.Equal("-15000 Warranty 24 " + serial + " N N Y", Db.Scalar("SELECT concat_ws(' ', expense_value, reson, pact, `first`, r_expense) FROM tbl_gen_expense WHERE loc_code = @p0", loc));
        }

        [Theory]
        [InlineData("SL", 0, "Serial Not Sold !!!")]
        [InlineData("SO", 5, "Can't Apply Warranty !!!")]
        public void Warranty24RefusesSerialNotSoldOrSoldLongAgo(string type, int days, string error)
        {
            var (loc, (serial, wty)) = (Db.Code("L"), Serial(type, days));
            Assert.Equal(error, Apply(loc, serial, wty).Text("lbl_Error"));
            // A refused request writes no expense row for the location.
            Assert.Null(Db.Scalar("SELECT expense_value FROM tbl_gen_expense WHERE loc_code = @p0", loc));
        }
    }
}
