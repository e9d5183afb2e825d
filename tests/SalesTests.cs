/*
 * Each test writes sales data through the AddInvoice family of operations or straight into tables,
 * then checks the service's answers and the rows left behind. Json builds one invoice payload with
 * a single comma-separated Det line ending in '|', and Add posts it and parses the JSON answer.
 * Remarks of "reserve" send an invoice to the tbl_sal_resinvoice tables instead, and the date
 * lists, lookups and offline-number queries read back what these payloads wrote.
 */
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Sales invoices, reserved invoices, coupons and returns.</summary>
    public class SalesTests
    {
        /// <summary>
        /// Only the first six characters of a Db.Code value are kept before the suffix; with an
        /// empty suffix the result is a prefix that the test extends itself.
        /// </summary>
        static string Off(string suffix = "41") => Db.Code("").Substring(0, 6) + suffix;

        /// <summary>
        /// Inv_no falls back to the offline number, and Cust_name is "N" plus the phone, which the
        /// name lookup relies on; Det starts with "SN" plus the offline number, which the serial
        /// lookup searches for.
        /// </summary>
        static string Json(string loc, string off, string remarks = "", string phone = null, string inv = null) => JsonSerializer.Serialize(new
        {
            Inv_no = inv ?? off, Offline_inv_no = off, Loc_code = loc, User_code = "U1", Cust_name = "N" + phone, Cust_phone = phone,
            Total_price = 1000, Total_disc = 100, Total_final_price = 900, Pmt_amt = 900, Remarks = remarks, Invoice_No = 7,
            Det = "SN" + off + ", STK1, 1, 100, 900, 0,M1,C1|"
        });

        /// <summary>Adds an invoice by SOAP (remarks "reserve": a reserved one); returns the answer's JSON.</summary>
        static JsonElement Add(string loc, string off, string remarks = "", string phone = null, string inv = null) =>
            JsonDocument.Parse(Site.Result("AddInvoice", ("value", Json(loc, off, remarks, phone ?? Db.Code("09"), inv))).Value).RootElement;

        static string S(JsonElement e, string name) => e.GetProperty(name).GetString();

        [Fact]
        public void AddInvoiceAnswersWithTheServersNumberDateAndLines()
        {
            string loc = Db.Code("L"), off = Off();
            // Sending Inv_no "0" lets the server number the invoice; the first one for a location
            // comes back as the location code plus "-1".
            var inv = Add(loc, off, inv: "0");
            Assert.Equal(loc + "-1", S(inv, "Inv_no"));
            Assert.EndsWith("Z", S(inv, "Trn_dt"));
            // The answer's Det keeps only the stock code and the 900 from the line, each followed
            // by ", ".
            Assert.Equal("STK1, 900, ", S(inv, "Det"));
            Assert.Equal(1L, Db.Scalar("select count(*) from tbl_sal_invoice_det where inv_no=@p0", loc + "-1"));
        }

        [Fact]
        public void AddInvoiceWithRemarksReserveLandsInTheResinvoiceTables()
        {
            string loc = Db.Code("L"), off = Off();
            // A reserved invoice is numbered with "-R1", its Det answer carries M1 where a sale
            // carries the stock code, and no header lands in tbl_sal_invoice_hdr.
            var inv = Add(loc, off, "reserve", inv: "0");
            Assert.Equal(loc + "-R1", S(inv, "Inv_no"));
            Assert.Equal("M1, 900, ", S(inv, "Det"));
            Assert.Equal(0L, Db.Scalar("select count(*) from tbl_sal_invoice_hdr where loc_code=@p0", loc));
        }

        [Fact]
        public void AddInvoiceGivesZeroForInvalidJson() => Assert.Equal("0", Site.Result("AddInvoice", ("value", "abc")).Value);

        [Fact]
        public void AddInvoicesWritesEachOfflineInvoiceOnceEvenWhenSentAgain()
        {
            // The same two-invoice array is posted twice; both calls answer "Done!" yet only two
            // headers exist, so a repeated offline invoice is not written again.
            string loc = Db.Code("L"), arr = "[" + Json(loc, Off()) + "," + Json(loc, Off()) + "]";
            Assert.Equal("Done!", Site.Result("AddInvoices", ("value", arr)).Value);
            Assert.Equal("Done!", Site.Result("AddInvoices", ("value", arr)).Value);
            Assert.Equal(2L, Db.Scalar("select count(*) from tbl_sal_invoice_hdr where loc_code=@p0", loc));
        }

        [Fact]
        public void AddResInvoicesWritesReservedInvoices()
        {
            string loc = Db.Code("L"), off = Off();
            Site.Result("AddResInvoices", ("value", "[" + Json(loc, off, inv: "0") + "]"));
            Assert.Equal(off, Db.Scalar("select offline_inv_no from tbl_sal_resinvoice_hdr where loc_code=@p0", loc));
            Assert.Equal(1L, Db.Scalar("select count(*) from tbl_sal_resinvoice_det d join tbl_sal_resinvoice_hdr h on h.inv_no=d.inv_no where loc_code=@p0", loc));
        }

        [Fact]
        public void UpdateInvoiceChangesTotalsAndLinesOfAKnownInvoiceOnly()
        {
            string loc = Db.Code("L");
            var no = S(Add(loc, Off()), "Inv_no");
            string upd(string n) => JsonSerializer.Serialize(new { Inv_no = n, Total_final_price = 800, Total_disc = 200, Remarks = "fix", Invoice_No = 9, Det = "S9, STK9, 1, 200, 800, 0,M9,C9|" });
            Assert.Equal("1", Site.Result("UpdateInvoice", ("value", upd(no))).Value);
            // An Inv_no that matches no invoice answers "0"; the checks below show that only the
            // first update was applied.
            Assert.Equal("0", Site.Result("UpdateInvoice", ("value", upd(no + "X"))).Value);
            var det = Site.Result("GetInvoiceDet", ("date", "2000-01-01"), ("loc_code", loc)).Elements().Single();
            Assert.Equal(("STK9", "800", "1000"), (det.Val("Stk_code"), det.Val("Final_price"), det.Val("Price")));
            Assert.Equal(800.0, Db.Scalar("select total_final_price from tbl_sal_invoice_hdr where inv_no=@p0", no));
        }

        [Theory]
        [InlineData("GetInvoiceHdr", "")]
        [InlineData("GetInvoiceDet", "")]
        [InlineData("GetResInvoiceHdr", "reserve")]
        [InlineData("GetResInvoiceDet", "reserve")]
        public void DateListsTakeRowsStrictlyAfterTheDateAndOnlyThatLocation(string op, string remarks)
        {
            string loc = Db.Code("L");
            var inv = Add(loc, Off(), remarks);
            XElement list(string date, string l) => Site.Result(op, ("date", date), ("loc_code", l));
            Assert.Equal(S(inv, "Inv_no"), list("2000-01-01", loc).Elements().Single().Val("Inv_no"));
            // Asking with the invoice's own Trn_dt returns nothing, so the date bound is
            // exclusive; another location code returns nothing as well.
            Assert.Empty(list(S(inv, "Trn_dt"), loc).Elements());
            Assert.Empty(list("2000-01-01", Db.Code("L")).Elements());
        }

        [Theory]
        [InlineData("GetInvoiceHdrByPhone", "phone")]
        [InlineData("GetInvoiceHdrByName", "name")]
        [InlineData("GetInvoiceHdrBySerial", "mobile_slno")]
        public void LookupsFindTheSaleWithItsLines(string op, string param)
        {
            string off = Off(), phone = Db.Code("09");
            var no = S(Add(Db.Code("L"), off, "", phone), "Inv_no");
            var key = param == "phone" ? phone : param == "name" ? "N" + phone : "SN" + off;
            var r = Site.Result(op, (param, key));
            // GetInvoiceHdrBySerial answers with one invoice element directly, while the phone and
            // name lookups wrap their matches in a list.
            var h = param == "mobile_slno" ? r : r.Elements().Single();
            Assert.Equal((no, phone), (h.Val("Inv_no"), h.Val("Cust_phone")));
            Assert.Equal("SN" + off + ", STK1, 1, 100, 900, 0,M1,C1|", h.Val("Det"));
        }

        [Fact]
        public void MaxOfflineNumberTakesTheLargerSuffixAndFlagsAnUnknownDevice()
        {
            // p is only a prefix, so p + "41", p + "57" and p + "100" share it and differ in their
            // numeric suffix.
            string loc = Db.Code("L"), user = Db.Code("U"), p = Off("");
            Add(loc, p + "41");
            Add(loc, p + "57", "reserve");
            var r = Site.Result("GetMaxOfflineInvoiceHdrNo", ("loc_code", loc));
            // 57 from the reserved invoice beats 41 from the sale, so both table families are
            // searched; this operation takes no MAC and answers Remarks "NL".
            Assert.Equal(("57", "NL"), (r.Val("Offline_inv_no"), r.Val("Remarks")));
            Add(loc, p + "100");
            Db.Exec("insert into tbl_mst_push_notification (reg_id, IMEI, mac_address, loc_code) values (@p0, '', 'AA:BB', @p1)", user, loc);
            // The request writes the MAC with ';' and the stored row uses ':', yet they are
            // expected to match, so Remarks comes back nil; AA;CC below gives "NL".
            r = Site.Result("GetMaxOfflineInvoiceHdrNo2", ("loc_code", loc), ("user_code", user), ("mac_address", "AA;BB"));
            // 100 beating 57 shows the suffixes compare as numbers; compared as strings, "100"
            // would sort below "57".
            Assert.Equal("100", r.Val("Offline_inv_no"));
            Assert.True(r.Elements().Single(e => e.Name.LocalName == "Remarks").IsNil());
            r = Site.Result("GetMaxOfflineInvoiceHdrNo2", ("loc_code", loc), ("user_code", user), ("mac_address", "AA;CC"));
            Assert.Equal("NL", r.Val("Remarks"));
        }

        [Fact]
        public void UseCouponUsesASoldValidCouponOnce()
        {
            string c = Db.Code("C"), old = Db.Code("C");
            // Both coupons are sold, but one stays valid until tomorrow and the other expired
            // yesterday.
            Db.Exec("insert into tbl_sal_coupon (coupon_slno, coupon_amount, status, valid_end_dt) values (@p0, 5000, 'sold', now() + interval 1 day), (@p1, 5000, 'sold', now() - interval 1 day)", c, old);
            string use(string no) => Site.Result("UseCoupon", ("inv_no", "I1"), ("coupon_no", no)).Value;
            Assert.Equal("Use Coupon Done Successfully...Coupon Amount : 5000", use(c));
            // A second use of the same coupon fails, as do the expired coupon and a code that was
            // never inserted.
            Assert.Equal("Use Coupon Failed", use(c));
            Assert.Equal("Use Coupon Failed", use(old));
            Assert.Equal("Use Coupon Failed", use(Db.Code("C")));
        }

        [Fact]
        public void GetInvoiceReturnDetsGivesReturnedLinesOfTheLocation()
        {
            string loc = Db.Code("L"), stk = Db.Code("K"), ret = Db.Code("R");
            var no = S(Add(loc, Off()), "Inv_no");
            Db.Exec("insert into tbl_mst_stock (stk_code, stk_desc) values (@p0, 'Phone X')", stk);
            Db.Exec("insert into tbl_sal_return_hdr (ret_no, trn_dt, loc_code, inv_no) values (@p0, now(), @p1, @p2)", ret, loc, no);
            // The return line copies line_no from the invoice's own detail row, so the return
            // points at a real invoice line.
            Db.Exec("insert into tbl_sal_return_det (ret_no, ret_line_no, inv_line_no, stk_code, cat_code, inv_qty, rev_amt) select @p0, 1, line_no, @p1, 'C1', 1, 900 from tbl_sal_invoice_det where inv_no=@p2", ret, stk, no);
            var d = Site.Result("GetInvoiceReturnDets", ("loc_code", loc), ("date", "2000-01-01")).Elements().Single();
            Assert.Equal(("Phone X", "900", "1"), (d.Val("Stk_desc"), d.Val("Rev_Amt"), d.Val("Inv_Qty")));
        }
    }
}
