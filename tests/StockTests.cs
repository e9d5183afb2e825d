/*
 * Each test inserts stock, location, warranty and on-hand rows through small SQL helpers, calls a
 * lookup operation, and checks the returned items by field value. Items and Find come from
 * MasterDataTests through the static using. Several lists end with an extra item whose stk_code is
 * "Done", so tests read real rows from the front of the list or by code.
 */
using System.Linq;
using Xunit;
using static DorviRa.Tests.MasterDataTests;

namespace DorviRa.Tests;

// Stock, price, warranty and service lookups through Service1.svc.
public class StockTests
{
    /// <summary>
    /// sel_price and shelf_price both take the price, and model_code and brand_code both take the
    /// model argument, so brand lookups find a stock by that value.
    /// </summary>
    static void Stock(string c, string desc, string cat, double price = 0, string model = null) =>
        Db.Exec("insert into tbl_mst_stock (stk_code,stk_desc,cat_code,sel_price,shelf_price,model_code,brand_code) values (@p0,@p1,@p2,@p3,@p3,@p4,@p4)", c, desc, cat, price, model);
    /// <summary>
    /// Arguments bind out of signature order, so Loc(x, 1, "V", "W") sets loc_type to W and
    /// loc_type2 to V.
    /// </summary>
    static void Loc(string c, int group = 1, string type2 = "R", string type = "S") =>
        Db.Exec("insert into tbl_mst_location (loc_code,loc_name,price_group,loc_type,loc_type2) values (@p0,@p0,@p1,@p2,@p3)", c, group, type, type2);
    /// <summary>
    /// start shifts wty_start_dt by that many days from now (default: 30 days ago), updAgo sets
    /// upd_dt that many days back, and every warranty ends on the same fixed date.
    /// </summary>
    static void Wty(string sn, string loc, string stk, string type = "SL", int updAgo = 0, int start = -30) =>
        Db.Exec("insert into tbl_gen_warranty (mobile_slno,loc_code,stk_code,model_code,mobile_type,wty_start_dt,wty_end_dt,upd_dt) values (@p0,@p1,@p2,'M',@p3,now() + interval @p5 day,'2030-01-02',now() - interval @p4 day)", sn, loc, stk, type, updAgo, start);
    /// <summary>
    /// No columns are named, so the values follow the table's column order: location, stock, 'SL',
    /// quantity.
    /// </summary>
    static void OnHand(string loc, string stk, int qty) => Db.Exec("insert into tbl_gen_stock_on_hand values (@p0,@p1,'SL',@p2)", loc, stk, qty);
    static string[] Codes(System.Xml.Linq.XElement[] items) => items.Select(i => i.Val("stk_code")).ToArray();

    [Fact]
    public void MstStockUnionsEndWithDone()
    {
        string c = Db.Code(); Loc(c);
        Stock(c + "A", "A", "01"); Wty(c + "1", c, c + "A");
        Stock(c + "B", "B", "03");
        Stock(c + "D", "D", "05"); Wty(c + "2", c, c + "D", "XX", 0, 1);
        Stock(c + "E", "E", "01"); Wty(c + "3", c, c + "E", "XX", 1);
        Stock(c + "F", "F", "01"); Wty(c + "4", c, c + "F", "XX", 5);
        Stock(c + "G", "G", "03"); Db.Exec("update tbl_mst_stock set active='N' where stk_code=@p0", c + "G");
        // A (normal warranty), B (none), D (warranty starting tomorrow) and E (updated a day ago)
        // are expected; F (type XX, updated five days ago) and the inactive G are not.
        var items = Items("GetMstStock", ("loc_code", c));
        var codes = Codes(items);
        Assert.Equal("Done", codes.Last());
        foreach (var x in "ABDE") Assert.Contains(c + x, codes);
        Assert.DoesNotContain(c + "F", codes);
        Assert.DoesNotContain(c + "G", codes);
        // upd_dt uses a space between date and time and a trailing Z.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ$", Find(items, "stk_code", c + "A").Val("upd_dt"));
    }

    [Fact]
    public void StockByCodeModelBrandAndDescription()
    {
        string c = Db.Code(); Loc(c);
        // The stock code contains a space, which the brand-and-category lookup returns as "+".
        Stock(c + " A", "Galaxy " + c, "01", 150, c); OnHand(c, c + " A", 2);
        Db.Exec("update tbl_mst_stock set device_title='Title' where stk_code=@p0", c + " A");
        var s = Items("GetStock", ("stk_code", c + " A"));
        Assert.Equal(("150", "Done"), (s[0].Val("sell_price"), s[1].Val("stk_code")));
        Assert.Equal("Galaxy " + c, Items("GetStockByModel", ("model_code", c), ("cat_code", "01")).Single().Val("stk_desc"));
        var b = Items("GetStockByBrandCodeAndCatCode", ("brand_code", c), ("cat_code", "01")).Single();
        Assert.Equal((c + "+A", "Title", "150"), (b.Val("stk_code"), b.Val("device_title"), b.Val("shelf_price")));
        var d = Items("GetStockByBrandAndCat", ("stk_desc", c), ("stk_code", ""), ("model_code", ""));
        Assert.Equal((c + " A", c, "Done"), (d[0].Val("stk_code"), d[0].Val("Loc_code"), d[1].Val("stk_code")));
    }

    [Fact]
    public void StockOnHandQuantitiesAndLocations()
    {
        // c + "W" is a W-type location. CheckQty answers 3 rather than 3 + 4 = 7, location lookups
        // return only c, and the zero-quantity Z row is left out of GetGenStockOnHand.
        string c = Db.Code(); Loc(c); Loc(c + "W", 1, "V", "W");
        Stock(c, "Nokia " + c + " blue", "01"); Stock(c + "Z", "other", "01");
        OnHand(c, c, 3); OnHand(c + "W", c, 4); OnHand(c, c + "Z", 0);
        Assert.Equal(new[] { c }, Codes(Items("GetGenStockOnHand", ("loc_code", c))));
        Assert.Equal("3", Site.Result("CheckQty", ("stk_desc", "Nokia " + c + " blue")).Value);
        // A description with "red" instead of "blue", or the bare code c, still finds location c,
        // so the match is not on the full description.
        Assert.Equal(new[] { c }, Items("GetMstLocationByStkDesc", ("stk_desc", "Nokia " + c + " red")).Select(l => l.Val("loc_code")));
        Assert.Equal(new[] { c }, Items("GetMstLocationByStkDesc", ("stk_desc", c)).Select(l => l.Val("loc_code")));
    }

    [Fact]
    public void GenWarrantyKeepsElevenSrvRowsAndSkipsUnderscoreSrv()
    {
        string c = Db.Code(); Loc(c);
        Stock(c + "P", "Phone", "01"); Stock(c + "S", "Fix (SRV)", "01"); Stock(c + "U", "Fix_(SRV)", "01"); Stock(c + "M", "Fix-(SRV)", "01");
        Wty(c + "P0", c, c + "P"); Db.Exec("insert into tbl_encrypted_serials values (@p0,'enc')", c + "P0");
        // Twelve serials each go to "Fix (SRV)" and "Fix-(SRV)", but only eleven of the first come
        // back while all twelve of the second do; the "Fix_(SRV)" serial is not returned at all.
        for (int i = 0; i < 12; i++) { Wty(c + "S" + i, c, c + "S"); Wty(c + "M" + i, c, c + "M"); }
        Wty(c + "U0", c, c + "U");
        var rows = Items("GetGenWarranty", ("loc_code", c));
        Assert.Equal("enc", Find(rows, "mobile_slno", c + "P0").Val("Encrypted_code"));
        Assert.Equal(11, rows.Count(r => r.Val("stk_code") == c + "S"));
        Assert.Equal(12, rows.Count(r => r.Val("stk_code") == c + "M"));
        Assert.DoesNotContain(rows, r => r.Val("stk_code") == c + "U");
        }

    [Fact]
    public void WarrantyBySerialPricedByGroupAndLocationType()
    {
        // Locations are group 1 with loc_type2 R, group 2 with loc_type2 V, and group 4; their
        // expected prices are sel_price 100, ws_price2 70 and 0.
        string c = Db.Code(); Loc(c + "R"); Loc(c + "V", 2, "V"); Loc(c + "X", 4);
        Stock(c, "Phone", "01", 100);
        Db.Exec("update tbl_mst_stock set ws_price2=70 where stk_code=@p0", c);
        Wty(c + "1", c + "R", c); Wty(c + "2", c + "V", c); Wty(c + "3", c + "X", c);
        Assert.Equal(new[] { "100", "70", "0" }, new[] { "1", "2", "3" }.Select(n => Site.Result("GetGenWarrantyBySerial", ("mobile_slno", c + n), ("loc_code", "")).Val("price")));
        Assert.True(Site.Result("GetGenWarrantyBySerial", ("mobile_slno", c + "9"), ("loc_code", "")).IsNil());
        var v = Items("GetVoidWtyBySerial", ("mobile_slno", c + "1")).Single();
        Assert.Equal(("N", "2030-01-02 00:00:00Z"), (v.Val("void_wty"), v.Val("wty_end_dt")));
    }

    [Fact]
    public void PricesByRangeLocationAndModel()
    {
        string c = Db.Code(); Loc(c, 2);
        Stock(c + "A", "A", "01", 1500, c); Stock(c + "B", "B", "01", 900, c);
        Db.Exec("update tbl_mst_stock set shw_price2=sel_price+1.5 where model_code=@p0", c);
        Db.Exec("insert into tbl_mst_ranges (type_code,description,range1,range2) values ('searchprice',@p0,1000,2000)", c);
        Assert.Equal("2000", Find(Items("GetPrices"), "Description", c).Val("range2"));
        // The range row named c spans 1000 to 2000, so A at 1500 is in and B at 900 is out; the
        // show prices become 1501.5 and 901.5.
        var p = Items("GetProductsByPrice", ("ID", c));
        Assert.Equal("1500", Find(p, "Stk_code", c + "A").Val("Shelf_price"));
        Assert.Null(Find(p, "Stk_code", c + "B"));
        var lines = Items("GetStocksPrices", ("value", $"[{{\"Stk_code\":\"{c}A\",\"Loc_code\":\"{c}\"}},{{\"Stk_code\":\"{c}Q\",\"Loc_code\":\"{c}\"}}]"));
        // The unknown stock Q gets -1 instead of being dropped, so the answer keeps one line per
        // requested item, in order.
        Assert.Equal(new[] { "1501.5", "-1" }, lines.Select(l => l.Val("Price")));
        // 901.5 is B's group-2 show price, the lower of the two for this model.
        Assert.Equal("901.5", Site.Result("GetPriceByModel", ("model_code", c), ("loc_code", c)).Value);
    }

    [Fact]
    public void DollarPriceAndStockInDollars()
    {
        string c = Db.Code(); Loc(c); Stock(c, "Phone", "01", 2500); OnHand(c, c, 2);
        // This changes the dollarprice row for every test; with range1 at 1000, a 2500 price
        // converts to 2500 / 1000 = 2.5.
        Db.Exec("update tbl_mst_ranges set range1=1000 where type_code='dollarprice'");
        Assert.Equal("1000", Site.Result("GetDollarPrice").Value);
        var d = Items("GetMstStockDollar", ("loc_code", c)).Single();
        Assert.Equal((c, "2", "2500", "2.5"), (d.Val("stk_code"), d.Val("qty"), d.Val("price"), d.Val("dollar_price")));
    }

    [Fact]
    public void DiscountOnAppOutcomes()
    {
        string c = Db.Code(), phone = "09" + c;
        Stock(c + "O", "Other", "01", 1000); Stock(c + "H", "High", "08", 5000); Stock(c, "App", "08", 1000);
        Db.Exec("insert into tbl_mst_stock (stk_code,cat_code,sel_price) values (@p0,'08',null)", c + "N");
        Db.Exec("insert into tbl_mst_customer (custm_name,phone1) values ('C',@p0)", phone);
        Db.Exec("insert into tbl_mst_ranges (type_code,description) values ('appofferstk',@p0)", c + "O");
        // Two statements in one batch set appofferrange to 500..2000 and appdisconoffer to 7; H at
        // 5000 lies outside that range and c at 1000 inside it.
        Db.Exec("update tbl_mst_ranges set range1=500, range2=2000 where type_code='appofferrange'; update tbl_mst_ranges set range1=7 where type_code='appdisconoffer'");
        (string, string) Ask(string stk) { var r = Site.Soap("DiscountOnApp", ("phone1", phone), ("stk_code", stk)); return (r.Elements().First().IsNil() ? null : r.Val("DiscountOnAppResult"), r.Val("offer_no")); }
        // O is listed as an appofferstk item and H is priced above the range, so both give ""; c
        // with no purchases gives "0".
        Assert.Equal(("", "-1"), Ask(c + "O"));
        Assert.Equal(("", "-1"), Ask(c + "H"));
        Assert.Equal(("0", "-1"), Ask(c));
        // A purchase of O 100 days ago still gives "0"; moved to 10 days ago, it yields discount 7
        // with offer_no 1, and a null sel_price gives a nil result.
        Db.Exec("insert into tbl_sal_invoice_hdr (inv_no,custm_code,trn_dt) select @p0,custm_code,now() - interval 100 day from tbl_mst_customer where phone1=@p1", c, phone);
        Db.Exec("insert into tbl_sal_invoice_det (inv_no,stk_code) values (@p0,@p1)", c, c + "O");
        Assert.Equal(("0", "-1"), Ask(c));
        Db.Exec("update tbl_sal_invoice_hdr set trn_dt=now() - interval 10 day where inv_no=@p0", c);
        Assert.Equal(("7", "1"), Ask(c));
        Assert.Equal((null, "-1"), Ask(c + "N"));
    }

    [Fact]
    public void ServiceTotalOfTheDayOverLocationAndChildren()
    {
        string c = Db.Code();
        Db.Exec("insert into tbl_rel_loc values (@p0,@p1),(@p0,@p2)", c, c + "K", c + "L");
        // c has children K and L; only their 2020-03-04 invoices count: (100+20+30-10-5) + 50 + 20
        // = 205, without c's next-day 1000 or the unrelated Z's 1000.
        Db.Exec(@"insert into tbl_ser_invoice_hdr (inv_no,loc_code,trn_dt,spare_charge_total,wksp_charge,labour_charge,maintenance_disc,shw_disc) values
            (@p0,@p1,'2020-03-04 09:00',100,20,30,10,5),(@p2,@p3,'2020-03-04 18:00',50,0,0,0,0),(@p7,@p8,'2020-03-04 10:00',20,0,0,0,0),
            (@p4,@p1,'2020-03-05 09:00',1000,0,0,0,0),(@p5,@p6,'2020-03-04 09:00',1000,0,0,0,0)", c + "1", c, c + "2", c + "K", c + "3", c + "4", c + "Z", c + "5", c + "L");
        Assert.Equal("205", Site.Result("GetService", ("loc_code", c), ("date", "2020-03-04")).Value);
        Assert.Equal("0", Site.Result("GetService", ("loc_code", c), ("date", "2020-03-06")).Value);
    }

    [Fact]
    public void ServiceOrderStatusTexts()
    {
        string c = Db.Code();
        Db.Exec("insert into tbl_ser_order_hdr (ord_no,mobile_slno,status) values (@p0,@p1,8),(@p2,@p3,15)", c + "1", c + "S1", c + "2", c + "S2");
        // This blank-serial order must not match a lookup with an empty SN, which is why c + "3"
        // still answers with the invalid message.
        Db.Exec("insert into tbl_ser_order_hdr (ord_no,mobile_slno,status,trn_dt) values (@p0,'',13,now() + interval 1 day)", c + "E");
        (string, string) Ask(string so, string sn) { var r = Site.Soap("GetStatusBySOorSN", ("SO", so), ("SN", sn)); return (r.Val("GetStatusBySOorSNResult"), r.Val("Ar")); }
        Assert.Equal(("Waiting Customer Approval", "طلب الموافقة على الإصلاح"), Ask(c + "1", ""));
        Assert.Equal(("Delievered to Customer", "الزبون استلم الجهاز"), Ask("", c + "S2"));
        Assert.Equal(("Invalid Order Number or Serial Number !!", "يوجد خطأ في البيانات المدخلة"), Ask(c + "3", ""));
    }

    [Fact]
    public void UpdateLinkOnlyForAnotherVersion()
    {
        string c = Db.Code();
        Db.Exec("insert into tbl_mst_ver_link values (@p0,'2.1','http://apps/x.apk')", c);
        // Reporting 2.0 returns the stored 2.1 in ord_no and its link in mobile_slno; reporting
        // 2.1 returns nothing.
        var r = Items("checkforupdateswithlink", ("text", "2.0"), ("id", c)).Single();
        Assert.Equal(("2.1", "http://apps/x.apk"), (r.Val("ord_no"), r.Val("mobile_slno")));
        Assert.Empty(Items("checkforupdateswithlink", ("text", "2.1"), ("id", c)));
    }
}
