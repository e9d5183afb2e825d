/*
 * Checks the read-only master-data and settings operations. Each test inserts rows tagged with a
 * fresh Db.Code, reads the list back, and checks which rows appear and which are filtered out.
 * Items turns a nil answer into an empty array and drops nil children, so Find works the same on
 * every list and returns null for a row that was left out. The version and path checks read the
 * stored settings from tbl_mst_ranges instead of inserting their own.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DorviRa.Tests;

// Master data and settings through Service1.svc.
public class MasterDataTests
{
    internal static XElement[] Items(string op, params (string, object)[] a)
    {
        var r = Site.Result(op, a);
        return r.IsNil() ? new XElement[0] : r.Elements().Where(e => !e.IsNil()).ToArray();
    }
    /// <summary>
    /// Returns the first item whose field equals value, or null. Assert.Null on the result shows
    /// that the operation filtered the row out.
    /// </summary>
    internal static XElement Find(XElement[] items, string field, string value) => items.FirstOrDefault(i => i.Val(field) == value);

    [Fact]
    public void BrandsCategoriesWarrantiesAndModels()
    {
        string c = Db.Code();
        Db.Exec("insert into tbl_mst_brand values (@p0,'Nokia','phones')", c);
        Db.Exec("insert into tbl_gen_category values (@p0,'Mobiles')", c);
        // c fills both columns that hold text, so the row can be found by brand_code.
        Db.Exec("insert into tbl_warranty values (@p0,@p0,12)", c);
        // Only N1 has sales_cn and active both 'Y'. N2 has sales_cn 'N' and N3 has active 'N', and
        // both must be missing from GetMstModel.
        Db.Exec("insert into tbl_mst_model (model_code,model_desc,sales_cn,active) values (@p0,'N1','Y','Y'),(@p1,'N2','N','Y'),(@p2,'N3','Y','N')", c, c + "N", c + "I");
        Assert.Equal("Nokia", Find(Items("GetMstBrand"), "brand_code", c).Val("brand_name"));
        Assert.Equal("Mobiles", Find(Items("GetGenCategory"), "cat_code", c).Val("cat_desc"));
        Assert.Equal("12", Find(Items("GetMstWarranty"), "brand_code", c).Val("wty"));
        var models = Items("GetMstModel");
        Assert.Equal("N1", Find(models, "model_code", c).Val("model_desc"));
        Assert.Null(Find(models, "model_code", c + "N"));
        Assert.Null(Find(models, "model_code", c + "I"));
    }

    [Fact]
    public void LocationsAndShowroomNames()
    {
        string c = Db.Code();
        // Only the first row is active with loc_type S and loc_type2 R. The W/X row and the
        // inactive row must both be left out of GetMstLocation.
        Db.Exec(@"insert into tbl_mst_location (loc_code,loc_name,arabic_name,phone,price_group,loc_type,loc_type2,`int2`,active) values
            (@p0,@p0,null,'011',2,'S','R',5,'Y'),(@p1,@p1,null,'012',1,'W','X',0,'Y'),(@p2,@p2,null,'013',1,'S','R',0,'N')", c + "R", c + "W", c + "C");
        var locs = Items("GetMstLocation");
        var r = Find(locs, "loc_code", c + "R");
        // type carries loc_type2, int3 is answered as -1, and a null arabic_name comes back as an
        // empty string.
        Assert.Equal(("2", "R", "5", "-1", ""), (r.Val("price_group"), r.Val("type"), r.Val("int2"), r.Val("int3"), r.Val("arabic_name")));
        Assert.Null(Find(locs, "loc_code", c + "W"));
        Assert.Null(Find(locs, "loc_code", c + "C"));
        var names = Items("GetLocName");
        // The ?. makes the assertion fail on the value instead of throwing if the row is missing.
        Assert.Equal("011", Find(names, "loc_name", c + "R")?.Val("phone"));
        Assert.Null(Find(names, "loc_name", c + "C"));
    }

    [Fact]
    public void AllShowroomsSkipsDashPairs()
    {
        string c = Db.Code();
        // One table row holds four name/phone pairs, and two of them have '-' as the name. Each
        // real pair becomes its own item, and no item is made from a '-' pair.
        Db.Exec("insert into tbl_all_showrooms values (@p0,'P1','-','x',@p1,'P3','-','y')", c + "A", c + "B");
        var items = Items("GetAllShowrooms");
        Assert.Equal("P1", Find(items, "loc_name", c + "A").Val("phone"));
        Assert.Equal("P3", Find(items, "loc_name", c + "B").Val("phone"));
        Assert.DoesNotContain(items, i => i.Val("loc_name") == "-");
    }

    [Fact]
    public void PolicyStatementsAndPolicies()
    {
        string c = Db.Code();
        // Two statements belong to type c and one to another type. Only the two for c must come
        // back, and they are sorted here so the test doesn't depend on their order.
        Db.Exec("insert into tbl_policystatement values (@p0,'01','B1'),(@p0,'02','B2'),('other','03','B3')", c);
        Db.Exec("insert into tbl_mst_policystatement values (@p0,'Y','N','N')", c);
        var st = Items("GetMstPolicyStatement", ("user_type", c));
        Assert.Equal(new[] { "01", "02" }, st.Select(s => s.Val("cat_code")).OrderBy(x => x));
        var p = Items("GetMstpolicy", ("tblName", c)).Single();
        Assert.Equal(("Y", "N"), (p.Val("readPS"), p.Val("writePS")));
        Assert.True(Site.Result("GetMstPolicyStatement", ("user_type", c + "x")).IsNil());
        Assert.True(Site.Result("GetMstpolicy", ("tblName", c + "x")).IsNil());
    }

    [Fact]
    public void RangesMatchTypeAsSubstringAndDescriptionExactly()
    {
        string c = Db.Code();
        // The stored type code wraps c in text on both sides, so finding it by c proves a
        // substring match. The description must match in full, since 'd' finds nothing.
        Db.Exec("insert into tbl_mst_ranges values (@p0,'d1',5,10,2),(@p0,'d2',1,2,null)", "pre" + c + "post");
        var r = Items("GetMstRanges", ("type_code", c), ("description", "d1")).Single();
        Assert.Equal(("5", "10", "2"), (r.Val("range1"), r.Val("range2"), r.Val("given_value")));
        Assert.True(Site.Result("GetMstRanges", ("type_code", c), ("description", "d")).IsNil());
        Assert.True(Site.Result("GetMstRanges", ("type_code", c + "z"), ("description", "d1")).IsNil());
    }

    [Fact]
    public void VersionChecks()
    {
        // The stored app version text answers true. Any other text, here the same text with '.1'
        // appended, answers false.
        string cur = (string)Db.Scalar("select description from tbl_mst_ranges where type_code='mabcoappver'");
        Assert.Equal("true", Site.Result("checkforupdates", ("text", cur)).Value);
        Assert.Equal("false", Site.Result("checkforupdates", ("text", cur + ".1")).Value);
        int ver = (int)Db.Scalar("select range1 from tbl_mst_ranges where type_code='showmanver'");
        // A last_ver below the stored number answers '1' and an equal one answers '0'. A value
        // that is not a number answers an empty string.
        Assert.Equal("1", Site.Result("CheckShowmanVersion", ("last_ver", ver - 1)).Value);
        Assert.Equal("0", Site.Result("CheckShowmanVersion", ("last_ver", ver)).Value);
        Assert.Equal("", Site.Result("CheckShowmanVersion", ("last_ver", "x")).Value);
    }

    [Fact]
    public void SlidesAndShowroomSites()
    {
        string c = Db.Code();
        // Only the active slide may be listed. Title and order come from the test's own values.
        Db.Exec("insert into tbl_slides (slide_image_link,slide_link,active,title,`order`) values (concat('img/',@p0),'l','Y',@p0,3),('i','l','N',@p1,1)", c, c + "N");
        string prefix = (string)Db.Scalar("select description from tbl_mst_ranges where type_code='webserverlocation'");
        var slides = Items("GetSlides");
        var s = Find(slides, "Title", c);
        // The image link is answered with the stored web server location put in front of it.
        Assert.Equal((prefix + "img/" + c, "3"), (s.Val("Slide_Image_link"), s.Val("Order")));
        Assert.Null(Find(slides, "Title", c + "N"));
        // A showroom site takes its name and phone from the location row with the same code, and
        // its city, address and coordinates from tbl_showrooms_sites.
        Db.Exec("insert into tbl_mst_location (loc_code,loc_name,phone,loc_type,loc_type2) values (@p0,'Site','021','S','R')", c);
        Db.Exec("insert into tbl_showrooms_sites values (@p0,'Homs','Main st','9:00','17:00','36.7','34.7','s.png')", c);
        var site = Find(Items("GetShowroomsSites"), "Loc_code", c);
        Assert.Equal(("Homs", "Site", "021", "Main st", "36.7"), (site.Val("City_name"), site.Val("Loc_name"), site.Val("Phone"), site.Val("Address"), site.Val("Longitude")));
    }

    [Fact]
    public void ImagePathOfStock()
    {
        string c = Db.Code();
        Db.Exec("insert into tbl_images (image_link,image_type) values (concat('/small/',@p0),'2'),(concat('/big/',@p0),'1')", c);
        // Links every image whose link ends in '/' + c to stock c, which gives the stock two
        // images. The path of the one with image_type '1' is expected.
        Db.Exec("insert into tbl_stock_image select @p0, image_id from tbl_images where image_link like concat('%/',@p0)", c);
        Assert.Equal("/big/" + c, Site.Result("GetImagePathByStkCode", ("stk_code", c)).Value);
    }

    [Fact]
    public void UsersAndTheirIpList()
    {
        string c = Db.Code();
        // The first user gets an address ending in c and the second an empty one. The IP list must
        // contain the first address and no empty entry.
        Db.Exec("insert into tbl_mst_user values (@p0,'Ali','U018','S1','pw',@p1),(@p2,'Sami','U004','S2','pw','')", c, "10.9." + c, c + "B");
        var u = Find(Items("GetMstUser"), "user_code", c);
        Assert.Equal(("Ali", "U018", "S1"), (u.Val("user_name"), u.Val("user_type"), u.Val("loc_code")));
        var ips = Site.Result("GetIPList").Value.Split(',');
        Assert.Contains("10.9." + c, ips);
        Assert.DoesNotContain("", ips);
    }
}
