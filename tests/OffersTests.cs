/*
 * Tests for the offer operations, which return XML elements that the tests read through Val. Offer
 * inserts a header that started ten days ago and ends endDays from today, with fixed attribute
 * values, plus optional detail rows at qty 3 and price 99.5. Tests find their own offers by a
 * description built from Db.Code, so rows from other tests are ignored. A shared theory checks
 * that every header list drops inactive and ended offers and sorts by end date.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DorviRa.Tests
{
    /// <summary>Offer headers, their stock items and the customers' offer list.</summary>
    public class OffersTests
    {
        /// <summary>An offer ending <paramref name="endDays"/> days from today; returns its offer_no.</summary>
        static string Offer(string desc, int endDays, string active = "Y", params string[] stks)
        {
            // The insert and last_insert_id run in one Scalar call, so the value returned is the
            // new offer_no, turned into a string.
            var no = Db.Scalar("insert into tbl_mst_new_offer_hdr (offer_desc,start_dt,end_dt,active,type,brand,stk,cat,cat_det," +
                "selected_stock,offer_spec,item_count,val) values (@p0,curdate()-interval 10 day,curdate()+interval @p1 day,@p2," +
                "'gift','BR1','STK1','08','Phones','STK1,STK2','Buy one, get a cover',2,12.5); select last_insert_id()",
                desc, endDays, active).ToString();
            foreach (var s in stks) Db.Exec("insert into tbl_mst_new_offer_det (offer_no,stk_code,qty,price) values (@p0,@p1,3,99.5)", no, s);
            return no;
        }

        /// <summary>
        /// Single throws when the description is missing from the reply or appears more than once.
        /// </summary>
        static XElement Find(string op, string desc) => Site.Result(op).Elements().Single(e => e.Val("Offer_desc") == desc);

        [Fact]
        public void GetOfferHdr()
        {
            var d = Db.Code("OH");
            var no = Offer(d, 3);
            var h = Find("GetOfferHdr", d);
            Assert.Equal(no, h.Val("Offer_no"));
            // End_dt is written in the "u" pattern: midnight of the end date, followed by "Z".
            Assert.Equal(DateTime.Today.AddDays(3).ToString("u"), h.Val("End_dt"));
            Assert.Equal(("Y", "gift", "BR1", "STK1,STK2", "Buy one, get a cover", "2", "12.5"),
                (h.Val("Active"), h.Val("Type"), h.Val("Brand"), h.Val("Selected_stock"), h.Val("Offer_spec"), h.Val("Item_count"), h.Val("Val")));
        }

        [Fact]
        public void GetOfferHdr2()
        {
            var d = Db.Code("OH2");
            Offer(d, 1);
            var h = Find("GetOfferHdr2", d);
            Assert.Equal(("08", "Phones", "Buy one, get a cover"), (h.Val("Cat"), h.Val("Cat_det"), h.Val("Offer_spec")));
        }

        [Fact]
        public void GetOfferDet()
        {
            var s = Db.Code("S");
            var no = Offer(Db.Code("OD"), 2, "Y", s + "A", s + "B");
            // GetOfferDet lists the details of every offer, so the rows are filtered by offer_no.
            // They are expected in insert order, A before B.
            var rows = Site.Result("GetOfferDet").Elements().Where(e => e.Val("Offer_no") == no).ToList();
            Assert.Equal(new[] { s + "A", s + "B" }, rows.Select(e => e.Val("Stk_code")));
            Assert.Equal(("3", "99.5"), (rows[0].Val("Qty"), rows[0].Val("Price")));
        }

        [Fact]
        public void getoffercodes()
        {
            var s = Db.Code("S");
            Offer(Db.Code("OC"), 2, "Y", s);
            Offer(Db.Code("OC"), 4, "Y", s);
            // The stock code appears in two live offers but must be listed once.
            Assert.Single(Site.Result("getoffercodes").Elements(), e => e.Val("Stk_code") == s);
        }

        [Fact]
        public void GetOffers()
        {
            var d = Db.Code("OF");
            var s = Db.Code("S");
            Offer(d, 2, "Y", s);
            var o = Find("GetOffers", d);
            Assert.Equal("Buy one, get a cover", o.Val("Offer_spec"));
            // GetOffers nests each offer's detail rows inside an "Items" child element.
            Assert.Equal(s, o.Elements().Single(e => e.Name.LocalName == "Items").Elements().Single().Val("Stk_code"));
        }

        [Theory]
        [InlineData("GetOfferHdr")]
        [InlineData("GetOfferHdr2")]
        [InlineData("GetOffers")]
        public void ListsActiveOffersEndingTodayOrLaterByEndDate(string op)
        {
            var d = Db.Code("R");
            // Offers are inserted out of end-date order. Only "0", "+2" and "+5" qualify: ending
            // today counts, while ending yesterday and Active "N" do not. The expected order
            // follows end date.
            Offer(d + "+5", 5);
            Offer(d + "0", 0);
            Offer(d + "-1", -1);
            Offer(d + "off", 3, "N");
            Offer(d + "+2", 2);
            var mine = Site.Result(op).Elements().Select(e => e.Val("Offer_desc")).Where(x => x.StartsWith(d));
            Assert.Equal(new[] { d + "0", d + "+2", d + "+5" }, mine);
        }

        [Fact]
        public void EndedOrInactiveOffersGiveNoItems()
        {
            var s = Db.Code("S");
            Offer(Db.Code("R"), -1, "Y", s + "E");
            Offer(Db.Code("R"), 3, "N", s + "N");
            Offer(Db.Code("R"), 0, "Y", s + "T");
            // getoffercodes follows the same rule for detail items. Only the offer ending today,
            // which is still active, contributes its stock code.
            Assert.Equal(new[] { s + "T" }, Site.Result("getoffercodes").Elements().Select(e => e.Val("Stk_code")).Where(x => x.StartsWith(s)));
        }
    }
}
