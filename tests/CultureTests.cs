/*
 * Tests the culture-centre and pharmacists' syndicate operations end to end. Each test writes rows
 * straight into the database, calls an operation through Site.Result and checks the XML it
 * answers. Rows carry a fresh Db.Code value in their text fields, so One can pick out a test's own
 * row even when other rows already exist. The by-key and single-result checks also rely on that
 * code matching nothing else. Culture tables are written through Cult, which targets the culture
 * database, while syndicate tables go through Db.Exec and Db.Scalar directly.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>The culture centre (database culture) and the pharmacists' syndicate (showman).</summary>
    public class CultureTests
    {
        static void Cult(string sql, params object[] v) => Db.ExecIn("culture", sql, v);

        /// <summary>
        /// Single throws when no child or more than one child has that value, so a missing row or a
        /// repeated code fails the test instead of passing on the wrong row.
        /// </summary>
        static XElement One(XElement result, string member, string value) => result.Elements().Single(e => e.Val(member) == value);

        /// <summary>
        /// Matches on the local name only, ignoring any namespace. It is used to reach the centre
        /// nested inside an activity.
        /// </summary>
        static XElement Sub(XElement e, string name) => e.Elements().Single(x => x.Name.LocalName == name);

        /// <summary>A centre and an activity in it, a book: every text field is its field name, '-' and the code.</summary>
        static void Arrange(string c)
        {
            // The three inserts run as one batch so that last_insert_id() hands the new centre's
            // id to the activity; run apart or in another order, the activity would point at some
            // other centre. With code c, every text field holds its column name followed by '-'
            // and c, for example 'location-' + c.
            Cult("insert into center (center_name,location,tel,image) values (@p0,@p1,'011-222','c.png'); " +
                 "insert into activity (center_id,activity_name,Date,Instructor,activity_type) values (last_insert_id(),@p2,'2030-05-06 18:00',@p3,@p4); " +
                 "insert into book (Book_name,Author,Date,image) values (@p5,@p6,'2029-01-02','b.png')",
                 "center_name-" + c, "location-" + c, "activity_name-" + c, "Instructor-" + c, "activity_type-" + c, "Book_name-" + c, "Author-" + c);
        }

        [Fact]
        public void GetBooks()
        {
            var c = Db.Code(); Arrange(c);
            var b = One(Site.Result("GetBooks"), "Book_name", "Book_name-" + c);
            // Author comes back under the member Aurthor. The date-only column comes back as
            // midnight in ISO form, with a T and seconds added.
            Assert.Equal(("Author-" + c, "2029-01-02T00:00:00", "b.png"), (b.Val("Aurthor"), b.Val("Date"), b.Val("image")));
        }

        [Fact]
        public void GetCenters()
        {
            var c = Db.Code(); Arrange(c);
            var x = One(Site.Result("GetCenters"), "center_name", "center_name-" + c);
            Assert.Equal(("location-" + c, "011-222", "c.png"), (x.Val("location"), x.Val("tel"), x.Val("image")));
        }

        [Fact]
        public void GetActivities()
        {
            var c = Db.Code(); Arrange(c);
            var a = One(Site.Result("GetActivities"), "activity_name", "activity_name-" + c);
            // A date given with hours and minutes is answered with a T before the time and with
            // seconds appended.
            Assert.Equal(("Instructor-" + c, "activity_type-" + c, "2030-05-06T18:00:00"), (a.Val("Instructor"), a.Val("activity_type"), a.Val("Date")));
            // The activity carries its centre as a nested center element, whose center_id must
            // agree with the activity's own center_id.
            Assert.Equal(("center_name-" + c, a.Val("center_id")), (Sub(a, "center").Val("center_name"), Sub(a, "center").Val("center_id")));
        }

        [Fact]
        public void GetEvent()
        {
            var n = Db.Code("E");
            Cult("insert into event (event_name,location,Date,image) values (@p0,'Hall 2','2031-02-03 19:30','e.png')", n);
            var e = One(Site.Result("GetEvent"), "event_name", n);
            Assert.Equal(("Hall 2", "2031-02-03T19:30:00", "e.png"), (e.Val("location"), e.Val("Date"), e.Val("image")));
        }

        [Fact]
        public void GetSoftware()
        {
            var n = Db.Code("APP");
            Cult("insert into tbl_zenvatra_mobile_software (app_name,app_path,app_desc) values (@p0,'http://x/app.apk','Reader')", n);
            var s = One(Site.Result("GetSoftware"), "app_name", n);
            Assert.Equal(("http://x/app.apk", "Reader"), (s.Val("app_path"), s.Val("app_desc")));
        }

        // GetBooksByKey, GetCentersByKey, GetActivitiesByKey: the text (SOAP "key") is looked for inside the field named by "type".
        [Theory]
        [InlineData("GetBooksByKey", "Author", "Book_name")]
        [InlineData("GetCentersByKey", "location", "center_name")]
        [InlineData("GetActivitiesByKey", "center_name", "activity_name")]
        public void ByKeyFindsTextInsideTheNamedField(string op, string field, string nameField)
        {
            var c = Db.Code(); Arrange(c);
            // The key lies inside the field's text but at neither end. For Author and code c it is
            // 'thor-' plus the first six characters of c, while the stored value is 'Author-' + c.
            // A match therefore proves a substring search, and Single demands exactly one row.
            var r = Site.Result(op, ("key", field.Substring(2) + "-" + c.Substring(0, 6)), ("type", field)).Elements().Single();
            Assert.Equal(nameField + "-" + c, r.Val(nameField));
            // Only activities embed their centre, so only that operation is checked for it.
            if (op == "GetActivitiesByKey") Assert.Equal("center_name-" + c, Sub(r, "center").Val("center_name"));
        }

        [Theory]
        [InlineData("GetBooksByKey", "Author", "Book_name-")]
        [InlineData("GetCentersByKey", "tel", "011-222")]
        [InlineData("GetActivitiesByKey", "activity_name", "nothing-")]
        public void ByKeyWithoutMatchGivesNull(string op, string field, string text)
        {
            var c = Db.Code(); Arrange(c);
            // No text matches its field. 'Book_name-' + c is a book's name, not an author;
            // '011-222' + c is longer than the stored phone, so no tel contains it; 'nothing-' + c
            // appears nowhere. The answer must then be nil, not an empty list.
            Assert.True(Site.Result(op, ("key", text + c), ("type", field)).IsNil());
        }

        [Fact]
        public void ActivityWithoutItsCentreIsLeftOut()
        {
            var n = Db.Code("ORPH");
            // center_id -1 names no centre, so this activity has nothing to join to. The full list
            // must leave it out, and the key search must answer nil.
            Cult("insert into activity (center_id,activity_name,Date) values (-1,@p0,'2030-01-01')", n);
            Assert.DoesNotContain(Site.Result("GetActivities").Elements(), e => e.Val("activity_name") == n);
            Assert.True(Site.Result("GetActivitiesByKey", ("key", n), ("type", "activity_name")).IsNil());
        }

        // Syndicate: an insurance company and a pharmacy accepting it, on duty on a date, in a region.
        static (string id, string pid, string name, string reg) Pharmacy(string company = null)
        {
            // The helper creates a company, a region whose code is the first nine characters of c,
            // and a pharmacy with id c that accepts the company. It returns the company id,
            // pharmacy id, pharmacy name and region code. The company is named 'Ins ' + c unless
            // one is given, and the tests expect that text back as Company_Name.
            var c = Db.Code();
            // The insert and last_insert_id() share one batch, so the scalar is this company's id.
            // It is turned into a string to compare with XML text.
            var id = Db.Scalar("insert into ph_Insurance_companies (company_name,icon) values (@p0,'i.png'); select last_insert_id()", company ?? "Ins " + c).ToString();
            Db.Exec("insert into tbl_mst_region (region_code,region_name) values (@p0,@p1)", c.Substring(0, 9), "Region " + c);
            Db.Exec("insert into ph_Pharmacies (pharmacy_id,company_id,Name,Address,Phone,From_Time,To_Time,Date,region_code,region_name,ph) " +
                    "values (@p0,@p1,@p2,'Main St 1','011-333','08:00','22:00','2031-03-07',@p3,@p4,'Dr. Rana')", c, id, "Ph " + c, c.Substring(0, 9), "Region " + c);
            return (id, c, "Ph " + c, c.Substring(0, 9));
        }

        [Fact]
        public void GetInsuranceCompanies()
        {
            var p = Pharmacy();
            var x = One(Site.Result("GetInsuranceCompanies"), "Company_ID", p.id);
            Assert.Equal(("Ins " + p.pid, "i.png"), (x.Val("Company_Name"), x.Val("Icon")));
        }

        [Fact]
        public void GetpharmacybyInsuranceCompany()
        {
            var p = Pharmacy();
            // The company is new, so exactly one pharmacy accepts it and Single holds.
            var x = Site.Result("GetpharmacybyInsuranceCompany", ("company_id", p.id)).Elements().Single();
            Assert.Equal((p.name, "Main St 1", "011-333"), (x.Val("Name"), x.Val("Address"), x.Val("Phone")));
        }

        [Fact]
        public void GetpharmacybyDate()
        {
            var p = Pharmacy();
            var x = One(Site.Result("GetpharmacybyDate", ("date", "2031-03-07")), "Pharmacy_ID", p.pid);
            Assert.Equal((p.name, "Ins " + p.pid, "08:00", "22:00"), (x.Val("Name"), x.Val("Company_Name"), x.Val("From_Time"), x.Val("To_Time")));
        }

        [Fact]
        public void GetNakabaNews()
        {
            var n = Db.Code("N");
            Db.Exec("insert into news (news_address,news) values (@p0,'Text')", n);
            // Only the first news item is read, so the test relies on the answer putting the item
            // just inserted first.
            var x = Site.Result("GetNakabaNews").Elements().First();
            Assert.Equal((n, "Text"), (x.Val("News_Address"), x.Val("News")));
        }

        [Fact]
        public void GetInsuranceCompaniesByPharmacy()
        {
            var p = Pharmacy("B" + Db.Code());
            // A second company, 'A' + pid, is tied to the same pharmacy id through another
            // ph_Pharmacies row, so the pharmacy accepts two companies. The first company's name
            // starts with 'B', so the 'A' company is expected first in the answer.
            var a = Db.Scalar("insert into ph_Insurance_companies (company_name) values (@p0); select last_insert_id()", "A" + p.pid);
            Db.Exec("insert into ph_Pharmacies (pharmacy_id,company_id,Name) values (@p0,@p1,@p2)", p.pid, a, p.name);
            var names = Site.Result("GetInsuranceCompaniesByPharmacy", ("pharmacy_id", p.pid)).Elements().Select(e => e.Val("Company_Name")).ToList();
            Assert.Equal(2, names.Count);
            Assert.Equal("A" + p.pid, names[0]);
        }

        [Fact]
        public void Getpharmacybyregion()
        {
            var p = Pharmacy();
            var x = Site.Result("Getpharmacybyregion", ("region", p.reg)).Elements().Single();
            Assert.Equal((p.pid, p.name, "Ins " + p.pid, "Dr. Rana"), (x.Val("Pharmacy_ID"), x.Val("Name"), x.Val("Company_Name"), x.Val("PH")));
        }

        [Fact]
        public void GetRegion()
        {
            var p = Pharmacy();
            // A second pharmacy in the same region repeats the region among pharmacy rows. One
            // then requires the region to be answered only once.
            Db.Exec("insert into ph_Pharmacies (pharmacy_id,company_id,Name,region_code,region_name) values (@p0,@p1,'Ph 2',@p2,@p3)", p.pid + "2", p.id, p.reg, "Region " + p.pid);
            Assert.Equal("Region " + p.pid, One(Site.Result("GetRegion"), "Region_Code", p.reg).Val("Region_Name"));
        }
    }
}
