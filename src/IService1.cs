/*
 * Declares the request-reply SOAP operations that clients of the service call. Each method's name,
 * parameter names and types form the wire contract. Array and object results are serialized from
 * DataContract classes such as MstUser, Offers and Offer_Det. The two out parameters travel back
 * inside the reply next to the return value.
 */
using System.ServiceModel;

namespace DorviRa
{
    /// <summary>The SOAP contract of Service1.svc: every public operation of Service1.</summary>
    [ServiceContract]
    public interface IService1
    {
        /// <summary>
        /// A call blocks the client until the reply arrives. An exception thrown by the
        /// implementation reaches the client as a SOAP fault, not as a returned string.
        /// </summary>
        [OperationContract]
        string Transfer(string value);
        [OperationContract]
        string Transfer2(string loc_code, string SERIAL);
        [OperationContract]
        string GetAppSerial(string value);
        [OperationContract]
        double GetService(string loc_code, string date);
        /// <summary>
        /// Control.CheckShowmanVersion has this signature; it answers "" when last_ver is not an
        /// integer or the database call fails.
        /// </summary>
        [OperationContract]
        string CheckShowmanVersion(string last_ver);
        /// <summary>
        /// Parameter names are element names in the request message, so renaming one such as
        /// loc_code breaks clients built against the current contract even though the C# still
        /// compiles.
        /// </summary>
        [OperationContract]
        string GetAppSerial2(string stk_code, string loc_code, string user_code);
        [OperationContract]
        Showrooms_Sites[] GetShowroomsSites();
        [OperationContract]
        string AddNewCustomer(string custm_name, string phone1);
        [OperationContract]
        string AddNewCustomer4Showman(string custm_name, string phone1);
        /// <summary>
        /// Operation names must be unique within a contract. An overload of AddNewCustomer4Showman
        /// with the added whatsapp parameter would make WCF reject the contract when the host
        /// opens, unless its OperationContract sets a different Name.
        /// </summary>
        [OperationContract]
        string AddNewCustomer4ShowmanNew(string custm_name, string phone1, string whatsapp);
        [OperationContract]
        string AddNewCustomer2(string ID, string custm_name, string phone1);
        [OperationContract]
        GenStock[] GetGenStockOnHand(string loc_code);
        [OperationContract]
        MstTransferReport[] GetTrfInquiryByLocation(string loc_code);
        [OperationContract]
        GenWarranty[] GetGenWarranty(string loc_code);
        /// <summary>
        /// offer_no is sent back as an extra part of the reply message, delivered together with the
        /// string result.
        /// </summary>
        [OperationContract]
        string DiscountOnApp(string phone1, string stk_code, out string offer_no);
        [OperationContract]
        MstLocation[] GetMstLocationByStkDesc(string stk_desc);
        [OperationContract]
        string CheckQty(string stk_desc);
        [OperationContract]
        MstStock[] GetStockByBrandAndCat(string stk_desc, string stk_code, string model_code);
        [OperationContract]
        SerOrder[] checkforupdateswithlink(string text, string id);
        [OperationContract]
        MstPolicyStatement[] GetMstPolicyStatement(string user_type);
        [OperationContract]
        GenExpense[] GetGenExpense(string loc_code, string date);
        [OperationContract]
        Inv_hdr[] GetInvoiceHdrByPhone(string phone);
        [OperationContract]
        Inv_hdr[] GetInvoiceHdrByName(string name);
        [OperationContract]
        Inv_hdr GetInvoiceHdrBySerial(string mobile_slno);
        [OperationContract]
        GenWarranty GetGenWarrantyBySerial(string mobile_slno, string loc_code);
        [OperationContract]
        string GetStatusBySOorSN(string SO, string SN, out string Ar);
        /// <summary>
        /// Array replies grow with their tables. A reply larger than the client binding's
        /// maxReceivedMessageSize, 65536 bytes by default, fails on the client even though the
        /// service produced it.
        /// </summary>
        [OperationContract]
        MstStock[] GetMstStock(string loc_code);
        [OperationContract]
        MstStock[] GetStock(string stk_code);
        [OperationContract]
        MstStock[] GetStockByModel(string model_code, string cat_code);
        [OperationContract]
        MstStock[] GetStockByBrandCodeAndCatCode(string brand_code, string cat_code);
        [OperationContract]
        MstWarranty[] GetMstWarranty();
        [OperationContract]
        Inv_hdr GetMaxOfflineInvoiceHdrNo2(string loc_code, string user_code, string mac_address);
        [OperationContract]
        Inv_hdr GetMaxOfflineInvoiceHdrNo(string loc_code);
        [OperationContract]
        string GetDollarPrice();
        [OperationContract]
        string UseCoupon(string inv_no, string coupon_no);
        [OperationContract]
        MstStockDollar[] GetMstStockDollar(string loc_code);
        [OperationContract]
        MstRanges[] GetMstRanges(string type_code, string description);
        [OperationContract]
        AllShowrooms[] GetAllShowrooms();
        [OperationContract]
        MstModel[] GetMstModel();
        /// <summary>
        /// MstUser.GetMstUser, with the same signature, returns null rather than an empty array
        /// when tbl_mst_user has no rows, and a null array crosses the wire as null.
        /// </summary>
        [OperationContract]
        MstUser[] GetMstUser();
        [OperationContract]
        MstLocation[] GetMstLocation();
        [OperationContract]
        mstcustomer[] GetCustomersByLocation(string loc_code);
        [OperationContract]
        MstBrand[] GetMstBrand();
        [OperationContract]
        GenCategory[] GetGenCategory();
        [OperationContract]
        AllShowrooms[] GetLocName();
        [OperationContract]
        Slides[] GetSlides();
        /// <summary>
        /// MstUser.GetIPList has this shape: one string of distinct addresses in ip_address order,
        /// which a client must split on commas.
        /// </summary>
        [OperationContract]
        string GetIPList();
        [OperationContract]
        Offer_Det[] GetOfferDet();
        /// <summary>
        /// Offer_Det.GetOfferCodes fills only Stk_code. DataMember value types are still written,
        /// so Offer_no, Qty and Price of such items arrive as 0.
        /// </summary>
        [OperationContract]
        Offer_Det[] getoffercodes();
        [OperationContract]
        Offer_Hdr[] GetOfferHdr();
        /// <summary>
        /// An Offers reply nests each offer's Offer_Det items, so Offers.GetOffers sends every
        /// current detail row inside its header.
        /// </summary>
        [OperationContract]
        Offers[] GetOffers();
        [OperationContract]
        SearchProducts[] GetPrices();
        [OperationContract]
        SearchProducts[] GetProductsByPrice(string ID);
        [OperationContract]
        voidwaranty[] GetVoidWtyBySerial(string mobile_slno);
        [OperationContract]
        SocialSoftware[] GetSoftware();
        [OperationContract]
        Offer_Hdr[] GetOfferHdr2();
        [OperationContract]
        string GetImagePathByStkCode(string stk_code);
        [OperationContract]
        Mstpolicy[] GetMstpolicy(string tblName);
        [OperationContract]
        string getCustmAndNotifByPh(string phone1);
        [OperationContract]
        bool checkforupdates(string text);
        [OperationContract]
        GenRequisition[] GetGenRequisitionsByLoc(string loc_code);
        [OperationContract]
        string AddInvoice(string value);
        [OperationContract]
        int UpdateInvoice(string value);
        [OperationContract]
        string AddAvailabilityProducts(string value);
        [OperationContract]
        string AddGenRequisition(string value);
        [OperationContract]
        string AddNewExpens(string value);
        [OperationContract]
        string AddVisit(string value);
        [OperationContract]
        string SendPushNotification(string value, string title, string refresh_mst_stock, string refresh_mst_stock_extra);
        [OperationContract]
        string SendPushNotificationZENVATRAApp(string value);
        [OperationContract]
        string SendPushNotificationByPhone(string phone, string title_msg, string body_msg, string invoice_no);
        [OperationContract]
        string AddExpenses(string value, string loc_code);
        [OperationContract]
        string AddReg(string value);
        [OperationContract]
        string AddInvoices(string value);
        [OperationContract]
        string AddResInvoices(string value);
        [OperationContract]
        string GetPriceByModel(string model_code, string loc_code);
        [OperationContract]
        Inv_hdr[] GetInvoiceHdr(string date, string loc_code);
        [OperationContract]
        Inv_det[] GetInvoiceDet(string date, string loc_code);
        [OperationContract]
        Inv_hdr[] GetResInvoiceHdr(string date, string loc_code);
        [OperationContract]
        Inv_det[] GetResInvoiceDet(string date, string loc_code);
        [OperationContract]
        Inv_return_det[] GetInvoiceReturnDets(string loc_code, string date);
        [OperationContract]
        Inv_det[] GetStocksPrices(string value);
        /// <summary>
        /// These lookups share the endpoint, binding and size limits of the operations above, since
        /// WCF applies one binding to every operation of a contract's endpoint.
        /// </summary>
        [OperationContract]
        CultBook[] GetBooks();
        [OperationContract]
        CultCenter[] GetCenters();
        [OperationContract]
        CultActivity[] GetActivities();
        [OperationContract]
        CultEvent[] GetEvent();
        [OperationContract]
        CultBook[] GetBooksByKey(string key, string type);
        [OperationContract]
        CultActivity[] GetActivitiesByKey(string key, string type);
        [OperationContract]
        CultCenter[] GetCentersByKey(string key, string type);
        [OperationContract]
        InsuranceCompanies[] GetInsuranceCompanies();
        [OperationContract]
        Pharmacies[] GetpharmacybyInsuranceCompany(string company_id);
        [OperationContract]
        Pharmacies[] GetpharmacybyDate(string date);
        [OperationContract]
        NakabaNews[] GetNakabaNews();
        [OperationContract]
        InsuranceCompanies[] GetInsuranceCompaniesByPharmacy(string pharmacy_id);
        [OperationContract]
        Pharmacies[] Getpharmacybyregion(string region);
        [OperationContract]
        Pharmacies[] GetRegion();
    }
}
