/*
 * Covers the customer write operations and a few reads. Each test calls an operation, mostly
 * reading its plain text answer through R, and then inspects the rows left behind with Db.Scalar.
 * Phones, locations and tokens come from Db.Code so rows from different tests don't collide.
 * Operations that take a JSON 'value' are sent serialized anonymous objects, and the final theory
 * checks that each of them answers one fixed message on JSON that won't deserialize.
 */
using System.Linq;
using System.Text.Json;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Customers, visits, expenses, device registration, availability requests.</summary>
    public class CustomersTests
    {
        /// <summary>
        /// Reads the answer element's text, for operations that reply with one value instead of a
        /// list.
        /// </summary>
        static string R(string op, params (string, object)[] args) => Site.Result(op, args).Value;

        [Theory]
        [InlineData("AddNewCustomer")]
        [InlineData("AddNewCustomer4Showman")]
        [InlineData("AddNewCustomer4ShowmanNew")]
        public void AddingACustomerGivesItsCodeAndAPhoneThatHasOneKeepsIt(string op)
        {
            string phone = Db.Code("09");
            // Only the New variant takes a whatsapp number, so that variant is sent the same phone
            // in that field too.
            string add(string name) => op.EndsWith("New") ? R(op, ("custm_name", name), ("phone1", phone), ("whatsapp", phone)) : R(op, ("custm_name", name), ("phone1", phone));
            var code = add("Ali");
            Assert.Equal("Ali", Db.Scalar("select custm_name from tbl_mst_customer where custm_code=@p0 and phone1=@p1", code, phone));
            // A second add with the same phone but a different name answers the first code.
            // group_concat over the phone still gives only 'Ali', proving no second row was
            // written and the name was kept.
            Assert.Equal(code, add("Other"));
            Assert.Equal("Ali", Db.Scalar("select group_concat(custm_name) from tbl_mst_customer where phone1=@p0", phone));
            if (op.EndsWith("New")) Assert.Equal(phone, Db.Scalar("select whatsapp from tbl_mst_customer where custm_code=@p0", code));
        }

        [Fact]
        public void AddNewCustomer2KeepsTheDeviceAndCountsShowCustomerAndNotification()
        {
            string phone = Db.Code("09"), other = Db.Code("09"), token = Db.Code("TOK");
            var first = R("AddNewCustomer2", ("ID", token), ("custm_name", "Sara"), ("phone1", phone));
            // The first call answers 'Customer <digits> added'. Repeating it with the same device
            // answers the same text with 'added' replaced by 'already registered'.
            Assert.Matches(@"^Customer \d+ added$", first);
            Assert.Equal(first.Replace("added", "already registered"), R("AddNewCustomer2", ("ID", token), ("custm_name", "Sara"), ("phone1", phone)));
            Assert.Equal(token, Db.Scalar("select reg_id from tbl_mst_customer where phone1=@p0", phone));
            // The answer is two counts, customers then notification registrations, for the phone.
            // A customer added with a device id gives 1,1; one added through AddNewCustomer gives
            // 1,0; an unknown phone gives 0,0.
            Assert.Equal("1,1", R("getCustmAndNotifByPh", ("phone1", phone)));
            R("AddNewCustomer", ("custm_name", "Omar"), ("phone1", other));
            Assert.Equal("1,0", R("getCustmAndNotifByPh", ("phone1", other)));
            Assert.Equal("0,0", R("getCustmAndNotifByPh", ("phone1", Db.Code("09"))));
        }

        [Fact]
        public void GetCustomersByLocationGivesTheLocationsCustomersWithRegion()
        {
            string loc = Db.Code("L"), reg = Db.Code("G"), phone = Db.Code("09");
            var code = R("AddNewCustomer", ("custm_name", "Dealer"), ("phone1", phone));
            Db.Exec("insert into tbl_mst_region (region_code, region_name) values (@p0, 'Homs')", reg);
            Db.Exec("update tbl_mst_customer set region_code=@p0 where custm_code=@p1", reg, code);
            Db.Exec("insert into tbl_customer_location (custm_code, loc_code) values (@p0, @p1)", code, loc);
            // The customer is linked to the location and region by direct writes. It must come
            // back with its region's name, and with ext1 answered as '0' although the test never
            // sets it.
            var c = Site.Result("GetCustomersByLocation", ("loc_code", loc)).Elements().Single();
            Assert.Equal((code, "Dealer", phone, "Homs", "0"), (c.Val("custm_code"), c.Val("custm_name"), c.Val("phone"), c.Val("region_name"), c.Val("ext1")));
            Assert.True(Site.Result("GetCustomersByLocation", ("loc_code", Db.Code("L"))).IsNil());
        }

        [Fact]
        public void AddVisitWritesEachVisitOnceAndAnswersItsCode()
        {
            string loc = Db.Code("L");
            var json = JsonSerializer.Serialize(new[] {
                new { custm_code = 1000000, loc_code = loc, visit_dt = "2026-01-02 10:00:00", visit_duration = 30, created_by = "U1", visit_code = 5, latitude = 33.5, longitude = 36.3 },
                new { custm_code = 1000000, loc_code = loc, visit_dt = "2026-01-03 10:00:00", visit_duration = 20, created_by = "U1", visit_code = 6, latitude = 33.5, longitude = 36.3 } });
            // Collects each answered visit_code. The visits are sent with codes 5 and 6, yet come
            // back as 1 for a newly written visit and 0 for one already stored. The repeat call
            // therefore gives 0,0, and the count below still finds two rows.
            int[] codes(string answer) => JsonDocument.Parse(answer).RootElement.EnumerateArray().Select(v => v.GetProperty("visit_code").GetInt32()).ToArray();
            Assert.Equal(new[] { 1, 1 }, codes(R("AddVisit", ("value", json))));
            Assert.Equal(new[] { 0, 0 }, codes(R("AddVisit", ("value", json))));
            Assert.Equal(2L, Db.Scalar("select count(*) from tbl_sal_visit where loc_code=@p0 and latitude=33.5", loc));
        }

        [Fact]
        public void ExpensesAreFoundStrictlyAfterTheDateWithRExpenseYExactlyWhenPactIsN()
        {
            string loc = Db.Code("L");
            Assert.Equal("Done!", R("AddNewExpens", ("value", JsonSerializer.Serialize(new { loc_code = loc, value = -500, reason = "tea", pact = "N", first = "N" }))));
            var arr = JsonSerializer.Serialize(new[] { new { value = 700, reason = "fuel", pact = "Y", first = "Y" } });
            Assert.Contains("fuel", R("AddExpenses", ("value", arr), ("loc_code", loc)));
            // Each row is read as 'pact,r_expense'. 'tea', sent with pact N, is stored with
            // r_expense Y; 'fuel', sent with pact Y, gets N.
            Assert.Equal("N,Y;Y,N", string.Join(";", new[] { "tea", "fuel" }.Select(r => Db.Scalar("select concat(pact, ',', r_expense) from tbl_gen_expense where loc_code=@p0 and reson=@p1", loc, r))));
            var list = Site.Result("GetGenExpense", ("loc_code", loc), ("date", "2000-01-01")).Elements().ToList();
            Assert.Equal(new[] { "-500", "700" }, list.Select(e => e.Val("value")).OrderBy(v => v));
            // Asking from the latest expense_dt returns nothing, because only rows strictly after
            // the given date are found.
            Assert.Empty(Site.Result("GetGenExpense", ("loc_code", loc), ("date", list.Max(e => e.Val("expense_dt")))).Elements());
            // A location with no expenses still answers a non-nil result.
            Assert.False(Site.Result("GetGenExpense", ("loc_code", Db.Code("L")), ("date", "2000-01-01")).IsNil());
        }

        [Fact]
        public void AddRegRegistersADeviceOnceAndMovesItToTheNewLocation()
        {
            string reg = Db.Code("R");
            string add(string loc) => R("AddReg", ("value", JsonSerializer.Serialize(new { reg_id = reg, IMEI = "356", mac_address = "AA:BB", loc_code = loc })));
            Assert.Contains(reg, add("S1"));
            add("S2");
            // Registering the same reg_id again moves it to S2 instead of adding a row;
            // group_concat would show both locations if a second row existed.
            Assert.Equal("S2", Db.Scalar("select group_concat(loc_code) from tbl_mst_push_notification where reg_id=@p0", reg));
        }

        [Fact]
        public void AddAvailabilityProductsWritesTheRequestWhenItNamesAStock()
        {
            string loc = Db.Code("L");
            string add(string stk) => R("AddAvailabilityProducts", ("value", JsonSerializer.Serialize(new { Stk_code = stk, Rep_Stk_code = "B2", Loc_code = loc, Created_by = "U1", Created_dt = "2026-01-02 10:00:00", Notes = "asked twice" })));
            Assert.Equal("Done!", add("A1"));
            // Without a stock code the operation answers 'Not Done!' and writes nothing, so the
            // location holds only the A1 request and concat yields a single row.
            Assert.Equal("Not Done!", add(null));
            Assert.Equal("A1,B2,2026-01-02 10:00:00", Db.Scalar("select concat(stk_code, ',', rep_stk_code, ',', created_dt) from tbl_availability_products where loc_code=@p0", loc));
        }

        [Theory]
        [InlineData("AddNewExpens")]
        [InlineData("AddExpenses")]
        [InlineData("AddVisit")]
        [InlineData("AddReg")]
        [InlineData("AddAvailabilityProducts")]
        public void JsonThatDoesNotDeserializeGivesTheOperationsAnswer(string op) =>
            Assert.Equal("Unable to deserialize the JSON data.", R(op, ("value", "")));
    }
}
