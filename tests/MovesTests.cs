/*
 * xUnit tests that run the site's stock-movement operations through Site.Result and then check
 * both the reply and the rows left in the database. Small helpers insert a location, a stock item
 * or an unsold serial together with its stock-on-hand count. Other helpers read back where a
 * serial sits, how many units a location holds and the chain of transfer destinations. Expected
 * transfer paths include intermediate stores, so tests read those store codes from tbl_mst_ranges
 * first. Each fact builds its own rows with codes from Db.Code and checks only those rows.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Transfers, new serials, receipts, the day's transfer inquiry and accessory swaps.</summary>
    public class MovesTests
    {

        /// <summary>
        /// Reads the description column of the tbl_mst_ranges row with this type_code. These tests
        /// use that value as a location code, for example the store a transfer must pass through.
        /// </summary>
        static string Setting(string type) => (string)Db.Scalar("select description from tbl_mst_ranges where type_code=@p0", type);

        /// <summary>
        /// Inserts a location of loc_type 'S' whose name equals its code. The caller picks
        /// loc_type2, and the transfer tests choose 'R' or 'V' to select the route.
        /// </summary>
        static string Loc(string type2)
        {
            var code = Db.Code("L");
            Db.Exec("insert into tbl_mst_location (loc_code, loc_name, loc_type, loc_type2) values (@p0, @p0, 'S', @p1)", code, type2);
            return code;
        }

        /// <summary>
        /// Inserts a stock item of the given category with model 'M1'. GetAppSerial2 handles
        /// category "08" differently from "01", so the category matters to the test.
        /// </summary>
        static string Stock(string cat)
        {
            var stk = Db.Code("K");
            Db.Exec("insert into tbl_mst_stock (stk_code, stk_desc, cat_code, model_code) values (@p0, @p0, @p1, 'M1')", stk, cat);
            return stk;
        }

        /// <summary>
        /// Registers an unsold ('SL') serial at a location and adds one to that location's stock on
        /// hand, so the warranty row and the count agree from the start.
        /// </summary>
        static string Serial(string stk, string loc, int daysOld = 0)
        {
            var sl = Db.Code("N");
            // created_dt is set daysOld days in the past. GetAppSerial2 relies on this to pick the
            // oldest held serial, for example 3 days old over 1 day old.
            Db.Exec("insert into tbl_gen_warranty (mobile_slno, loc_code, stk_code, mobile_type, created_dt) values (@p0, @p1, @p2, 'SL', now() - interval @p3 day)", sl, loc, stk, daysOld);
            // The upsert means a second serial of the same stock at the same location raises qty
            // to 2 instead of failing on the key.
            Db.Exec("insert into tbl_gen_stock_on_hand (loc_code, stk_code, mobile_type, qty) values (@p0, @p1, 'SL', 1) on duplicate key update qty = qty + 1", loc, stk);
            return sl;
        }

        static string LocOf(string sl) => (string)Db.Scalar("select loc_code from tbl_gen_warranty where mobile_slno=@p0", sl);

        /// <summary>
        /// ifnull turns "no row" into 0, so a location that has given away its only unit compares
        /// equal to 0L.
        /// </summary>
        static long Qty(string loc, string stk) => Convert.ToInt64(Db.Scalar("select ifnull(sum(qty),0) from tbl_gen_stock_on_hand where loc_code=@p0 and stk_code=@p1 and mobile_type='SL'", loc, stk));

        /// <summary>The locations the serial was moved to, in order.</summary>
        static string Path(string sl) => (string)Db.Scalar("select group_concat(to_loc_code order by id) from tbl_str_transfer_det where mobile_slno=@p0", sl);

        static JsonElement Json(string s) => JsonDocument.Parse(s).RootElement;

        [Fact]
        public void Transfer_RoutesToVLocationThroughWholesaleStore_UnknownSerialGivesNull()
        {
            var store = Setting("secondary_wholesale");
            var from = Loc("R"); var to = Loc("V"); var stk = Stock("01"); var sl = Serial(stk, from);

            // Transfer takes a single "value" argument holding JSON with serialNo and Loc_code.
            // Its JSON reply echoes the serial's stk_code and the destination.
            var r = Json(Site.Result("Transfer", ("value", JsonSerializer.Serialize(new { serialNo = sl, Loc_code = to }))).Value);
            Assert.Equal(stk, r.GetProperty("stk_code").GetString());
            Assert.Equal(to, r.GetProperty("Loc_code").GetString());
            Assert.Equal(to, LocOf(sl));
            // A move to a 'V' location writes two detail rows in id order: first to the
            // secondary_wholesale store, then to the destination.
            Assert.Equal(store + "," + to, Path(sl));
            // The single unit leaves the source and lands at the destination, so the counts are 0
            // and 1.
            Assert.Equal((0L, 1L), (Qty(from, stk), Qty(to, stk)));

            // An unknown serial does not throw. The reply carries the marker "NULL!!" in stk_code.
            var none = Site.Result("Transfer", ("value", JsonSerializer.Serialize(new { serialNo = Db.Code("X"), Loc_code = to }))).Value;
            Assert.Equal("NULL!!", Json(none).GetProperty("stk_code").GetString());
        }

        [Fact]
        public void Transfer2_RoutesRToRThroughSecondaryShowroom_SoldSerialStays()
        {
            var secondary = Setting("secondary_showroom");
            var from = Loc("R"); var to = Loc("R"); var stk = Stock("01"); var sl = Serial(stk, from);

            // Transfer2 takes loc_code and SERIAL as separate arguments. A move from 'R' to 'R'
            // goes through the secondary_showroom location before reaching the target.
            var r = Json(Site.Result("Transfer2", ("loc_code", to), ("SERIAL", sl)).Value);
            Assert.Equal(to, r.GetProperty("Loc_code").GetString());
            Assert.Equal(to, LocOf(sl));
            Assert.Equal(secondary + "," + to, Path(sl));

            var sold = Serial(stk, from);
            // Marks the second serial as sold ('SO'). Transfer2 must then answer "NULL!!" and
            // leave the serial at its source.
            Db.Exec("update tbl_gen_warranty set mobile_type='SO' where mobile_slno=@p0", sold);
            Assert.Equal("NULL!!", Json(Site.Result("Transfer2", ("loc_code", to), ("SERIAL", sold)).Value).GetProperty("stk_code").GetString());
            Assert.Equal(from, LocOf(sold));
        }

        [Fact]
        public void GetAppSerial_GivesNewSerialsEachFollowedByASeparator()
        {
            // Asking for "2" returns the serials joined by commas with a trailing comma. Split
            // therefore gives three parts, and the last one is empty.
            var s = Site.Result("GetAppSerial", ("value", "2")).Value;
            var parts = s.Split(',');
            Assert.Equal(3, parts.Length);
            Assert.Equal("", parts[2]);
            Assert.NotEqual(parts[0], parts[1]);
            // The returned serials must not exist yet in tbl_gen_warranty.
            Assert.All(parts.Take(2), p => Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from tbl_gen_warranty where mobile_slno=@p0", p))));
            // A count that is not a number makes the operation throw with a message containing
            // "format".
            Assert.Contains("format", Assert.Throws<Exception>(() => Site.Result("GetAppSerial", ("value", "two"))).Message);
        }

        [Fact]
        public void GetAppSerial2_NewSerialForApps_OldestHeldSerialOtherwise_NoneGivesEmpty()
        {
            var main = Setting("general");
            var loc = Loc("R"); var user = Db.Code("U");

            // For a category "08" item, a fresh serial starting "APP" is made and receipted into
            // the general store. It is then transferred straight to loc, so the store ends at 0
            // and loc at 1.
            var app = Stock("08");
            var sl = Site.Result("GetAppSerial2", ("stk_code", app), ("loc_code", loc), ("user_code", user)).Value;
            Assert.StartsWith("APP", sl);
            Assert.Equal(loc, LocOf(sl));
            Assert.Equal(loc, Path(sl));
            Assert.Equal(main, Db.Scalar("select h.loc_code from tbl_str_receipt_hdr h join tbl_str_receipt_det d on d.receipt_no=h.receipt_no where d.mobile_slno=@p0", sl));
            Assert.Equal((0L, 1L), (Qty(main, app), Qty(loc, app)));

            var phone = Stock("01"); var holder = Loc("R");
            // For other categories no serial is made. The older of two held serials (3 days
            // against 1) moves from its holder through the general store to loc. The holder keeps
            // the other serial, so both counts are 1.
            var older = Serial(phone, holder, 3); Serial(phone, holder, 1);
            Assert.Equal(older, Site.Result("GetAppSerial2", ("stk_code", phone), ("loc_code", loc), ("user_code", user)).Value);
            Assert.Equal(loc, LocOf(older));
            Assert.Equal(main + "," + loc, Path(older));
            Assert.Equal((1L, 1L), (Qty(holder, phone), Qty(loc, phone)));

            // When no location holds a serial of the item, the reply is an empty string.
            Assert.Equal("", Site.Result("GetAppSerial2", ("stk_code", Stock("01")), ("loc_code", loc), ("user_code", user)).Value);
            // A category "08" request for a location code that was never inserted throws.
            Assert.Throws<Exception>(() => Site.Result("GetAppSerial2", ("stk_code", Stock("08")), ("loc_code", Db.Code("L")), ("user_code", user)));
        }

        [Fact]
        public void GetTrfInquiryByLocation_ListsTodaysTransfersToAndFromTheLocation()
        {
            var loc = Loc("R"); var other = Loc("R"); var stk = Stock("01");
            // Writes one transfer header and one detail row, reusing trf_no as the serial. The
            // date is now plus 8 hours plus the given days.
            void Trf(string from, string to, double days)
            {
                var no = Db.Code("T").Substring(0, 9);
                Db.Exec("insert into tbl_str_transfer_hdr (trf_no, trn_dt, loc_code, remarks) values (@p0, @p1, @p2, 'r')", no, DateTime.Now.AddHours(8).AddDays(days), from);
                Db.Exec("insert into tbl_str_transfer_det (trf_no, mobile_slno, stk_code, qty, from_loc_code, to_loc_code) values (@p0, @p0, @p1, 1, @p2, @p3)", no, stk, from, to);
            }
            // Adds one transfer into loc and one out of loc today, and one two days back that the
            // inquiry must leave out.
            Trf(other, loc, 0); Trf(loc, other, 0); Trf(other, loc, -2);

            var r = Site.Result("GetTrfInquiryByLocation", ("loc_code", loc)).Elements().ToList();
            // Expects exactly one "From", one "To" and one "Done" row. The ordering puts "Done"
            // last and sorts the rest, so the comparison ignores the order of the reply.
            Assert.Equal(new[] { "From", "To", "Done" }, r.Select(e => e.Val("type")).OrderBy(t => t == "Done").ThenBy(t => t));
            // In the reply itself the "Done" row comes last, with trf_no "0".
            Assert.Equal("0", r.Last().Val("trf_no"));
            // A location with no transfers yields no elements at all, not even the "Done" row.
            Assert.Empty(Site.Result("GetTrfInquiryByLocation", ("loc_code", Db.Code("L"))).Elements());
        }

        [Fact]
        public void AddGenRequisition_SendsNewSerialFromMainStore_OncePerOldSerial()
        {
            var main = Setting("general");
            var shw = Loc("R"); var stk = Stock("02"); var user = Db.Code("U"); var old = Db.Code("O");
            // The inserted user name is the one the duplicate-request message quotes back.
            Db.Exec("insert into tbl_mst_user (user_code, user_name) values (@p0, 'Rami')", user);
            // Posts one swap as JSON: the old and new serials, plus the showroom and user it comes
            // from.
            string Add(string oldSl, string newSl) => Site.Result("AddGenRequisition", ("value", JsonSerializer.Serialize(
                new { Old_serial = oldSl, New_serial = newSl, From_loc_code = shw, From_user_code = user }))).Value;

            var sl = Serial(stk, main);
            // A new serial held in the general store is moved to the showroom as one unit.
            Assert.Equal("Done!", Add(old, sl));
            Assert.Equal(shw, LocOf(sl));
            Assert.Equal((0L, 1L), (Qty(main, stk), Qty(shw, stk)));

            // Reusing an old serial is refused, and the message names the user who requested it
            // first.
            Assert.Equal("this serial is already requisition by Rami previously !", Add(old, Serial(stk, main)));
            // A new serial held outside the general store gives "Not Done!".
            Assert.Equal("Not Done!", Add(Db.Code("O"), Serial(stk, Loc("R"))));
        }

        [Fact]
        public void GetGenRequisitionsByLoc_ListsTheLocationsSwaps()
        {
            var loc = Db.Code("L");
            Db.Exec("insert into tbl_str_requisition_acc (old_serial, new_serial, loc_code, trn_dt) values ('O1', 'N1', @p0, '2026-03-04 05:06:07')", loc);
            var r = Site.Result("GetGenRequisitionsByLoc", ("loc_code", loc)).Elements().Single();
            // Trn_dt comes back as date and time with a trailing "Z".
            Assert.Equal(("O1", "N1", "2026-03-04 05:06:07Z"), (r.Val("Old_serial"), r.Val("New_serial"), r.Val("Trn_dt")));
            // A location with no swaps gives an empty list.
            Assert.Empty(Site.Result("GetGenRequisitionsByLoc", ("loc_code", Db.Code("L"))).Elements());
        }
    }
}
