/*
 * Implements IService1 as a thin facade: most operations pass their arguments to a static method
 * on a data class and return its result unchanged. Operations that take a JSON string deserialize
 * it with JavaScriptSerializer, call the matching static writer, and serialize the updated object
 * back. Failures come back in different shapes depending on the operation: the exception message,
 * the literal "0", the int 0, or null. No state is kept between calls, and each operation creates
 * its own serializer.
 */
using ZENVATRA_Components;
using System;
using System.Web;
using System.ServiceModel;
using System.Web.Script.Serialization;
using Microsoft.Web.Administration;
using System.Resources;
using System.Reflection;
using System.Web.UI;
using System.Data.SqlClient;


namespace DorviRa
{
    /// <summary>
    /// The class has no fields, so every call works only from its own arguments and the static data
    /// classes.
    /// </summary>
    public class Service1 : IService1
    {

        /// <summary>
        /// Expects JSON whose properties map onto wsSerial; only serialNo and Loc_code are used,
        /// and the MstStock result is returned as JSON. A body of "null" produces the "Unable to
        /// deserialize" text. Malformed JSON makes Deserialize throw, so the caller gets the
        /// exception message as plain text instead of JSON.
        /// </summary>
        public string Transfer(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                wsSerial g = jss.Deserialize<wsSerial>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    MstStock g1 = wsSerial.Transfer(g.serialNo, g.Loc_code);

                    return jss.Serialize(g1);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        /// <summary>
        /// Does the same work as Transfer without the JSON envelope. The service takes loc_code
        /// first, but wsSerial.Transfer receives the serial first and the location second.
        /// </summary>
        public string Transfer2(string loc_code, string SERIAL)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                MstStock g1 = wsSerial.Transfer(SERIAL, loc_code);

                return jss.Serialize(g1);

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs three steps in order, all with the fixed code "S222": Generate_ReceiptNo, then
        /// GetSerial for the given value, then Transfer of that serial to "S222". There is no
        /// try/catch here, so an exception from any step goes to the service host. The result of
        /// Transfer is discarded, and only the serial is returned.
        /// </summary>
        public string GetAppSerial(string value)
        {

            wsSerial.Generate_ReceiptNo("S222");
            string SERIAL = wsSerial.GetSerial(value);
            wsSerial.Transfer(SERIAL, "S222");

            return SERIAL;

        }
        /// <summary>
        /// The date string is passed on as given and is not parsed here; the double comes straight
        /// from AllShowrooms.GetService.
        /// </summary>
        public double GetService(string loc_code, string date)
        {
            return AllShowrooms.GetService(loc_code, date);
        }
        public string CheckShowmanVersion(string last_ver)
        {
            return Control.CheckShowmanVersion(last_ver);
        }
        /// <summary>
        /// Unlike GetAppSerial, this goes through wsSerial.GetAppSerial with stock, location and
        /// user codes supplied by the caller, and it adds no fixed location.
        /// </summary>
        public string GetAppSerial2(string stk_code, string loc_code, string user_code)
        {
            return wsSerial.GetAppSerial(stk_code, loc_code, user_code);
        }
        public Showrooms_Sites[] GetShowroomsSites()
        {
            return Showrooms_Sites.Get_Showrooms_Sites();
        }
        public string AddNewCustomer(string custm_name, string phone1)
        {
            return mstcustomer.AddNewCustomer(custm_name, phone1);
        }

        public string AddNewCustomer4Showman(string custm_name, string phone1)
        {
            return mstcustomer.AddNewCustomer4Showman(custm_name, phone1);
        }
        public string AddNewCustomer4ShowmanNew(string custm_name, string phone1, string whatsapp)
        {
            return mstcustomer.AddNewCustomer4ShowmanNew(custm_name, phone1, whatsapp);
        }
        public string AddNewCustomer2(string ID, string custm_name, string phone1)
        {
            return mstcustomer.AddNewCustomer2(ID, custm_name, phone1);
        }

        public GenStock[] GetGenStockOnHand(string loc_code)
        {
            return GenStock.GetgenStockOnHand(loc_code);
        }
        public MstTransferReport[] GetTrfInquiryByLocation(string loc_code)
        {
            return MstTransferReport.GetTrfInquiryByLocation(loc_code);
        }
        public GenWarranty[] GetGenWarranty(string loc_code)
        {
            return GenWarranty.GetGenWarranty(loc_code);
        }
        /// <summary>
        /// offer_no is passed straight through as an out parameter, so whatever
        /// MstRanges.DiscountOnApp assigns reaches the caller.
        /// </summary>
        public string DiscountOnApp(string phone1, string stk_code, out string offer_no)
        {
            return MstRanges.DiscountOnApp(phone1, stk_code, out offer_no);
        }
        public MstLocation[] GetMstLocationByStkDesc(string stk_desc)
        {
            return MstLocation.GetMstLocationByStkDesc(stk_desc);
        }
        public string CheckQty(string stk_desc)
        {
            return GenWarranty.CheckQty(stk_desc);
        }
        /// <summary>
        /// Forwards stk_desc, stk_code and model_code, in that order, to
        /// MstStock.GetMstStocksByDesc.
        /// </summary>
        public MstStock[] GetStockByBrandAndCat(string stk_desc, string stk_code, string model_code)
        {
            return MstStock.GetMstStocksByDesc(stk_desc, stk_code, model_code);
        }
        /// <summary>
        /// Exposes SerOrder.checkforupdateswithlink. Each result carries the version in ord_no and
        /// the description in mobile_slno.
        /// </summary>
        public SerOrder[] checkforupdateswithlink(string text, string id)
        {
            return SerOrder.checkforupdateswithlink(text, id);
        }
        public MstPolicyStatement[] GetMstPolicyStatement(string user_type)
        {
            return MstPolicyStatement.GetMstPolicyStatement(user_type);
        }
        public GenExpense[] GetGenExpense(string loc_code, string date)
        {
            return GenExpense.GetGenExpense(loc_code, date);
        }
        public Inv_hdr[] GetInvoiceHdrByPhone(string phone)
        {
            return Inv_hdr.GetInvoiceHdrByPhone(phone);
        }
        public Inv_hdr[] GetInvoiceHdrByName(string name)
        {
            return Inv_hdr.GetInvoiceHdrByName(name);
        }
        public Inv_hdr GetInvoiceHdrBySerial(string mobile_slno)
        {
            return Inv_hdr.GetInvoiceHdrBySerial(mobile_slno);
        }
        public GenWarranty GetGenWarrantyBySerial(string mobile_slno, string loc_code)
        {
            return GenWarranty.GetGenWarrantyBySerial(mobile_slno, loc_code);
        }
        /// <summary>
        /// Returns the English status label; the Arabic label comes back in Ar.
        /// </summary>
        public string GetStatusBySOorSN(string SO, string SN, out string Ar)
        {
            return SerOrder.GetStatusBySOorSN(SO, SN, out Ar);
        }
        public MstStock[] GetMstStock(string loc_code)
        {
            return MstStock.GetMstStock(loc_code);
        }
        public MstStock[] GetStock(string stk_code)
        {
            return MstStock.GetStock(stk_code);
        }
        public MstStock[] GetStockByModel(string model_code, string cat_code)
        {
            return MstStock.GetStockByModel(model_code, cat_code);
        }
        /// <summary>
        /// brand_code and cat_code go, in that order, to MstStock.GetMstStockByBrandAndCat.
        /// </summary>
        public MstStock[] GetStockByBrandCodeAndCatCode(string brand_code, string cat_code)
        {
            return MstStock.GetMstStockByBrandAndCat(brand_code, cat_code);
        }
        public MstWarranty[] GetMstWarranty()
        {
            return MstWarranty.GetMstWarranty();
        }
        public Inv_hdr GetMaxOfflineInvoiceHdrNo2(string loc_code, string user_code, string mac_address)
        {
            return Inv_hdr.GetMaxOfflineInvoiceHdrNo(loc_code, user_code, mac_address);
        }
        /// <summary>
        /// Fills user_code and mac_address with the fixed values "11" and "22", so this
        /// one-argument form reaches the same lookup as GetMaxOfflineInvoiceHdrNo2.
        /// </summary>
        public Inv_hdr GetMaxOfflineInvoiceHdrNo(string loc_code)
        {
            return Inv_hdr.GetMaxOfflineInvoiceHdrNo(loc_code, "11", "22");
        }
        public string GetDollarPrice()
        {
            return MstStockDollar.GetDollarPrice();
        }
        public string UseCoupon(string inv_no, string coupon_no)
        {
            return Inv_hdr.UseCoupon(inv_no, coupon_no);
        }

        public MstStockDollar[] GetMstStockDollar(string loc_code)
        {
            return MstStockDollar.GetMstStockDollar(loc_code);
        }
        public MstRanges[] GetMstRanges(string type_code, string description)
        {
            return MstRanges.GetMstRanges(type_code, description);
        }
        public AllShowrooms[] GetAllShowrooms()
        {
            return AllShowrooms.GetAllShowrooms();
        }

        public MstModel[] GetMstModel()
        {
            return MstModel.GetMstModel();
        }
        public MstUser[] GetMstUser()
        {
            return MstUser.GetMstUser();
        }

        public MstLocation[] GetMstLocation()
        {
            return MstLocation.GetMstLocation();
        }
        public mstcustomer[] GetCustomersByLocation(string loc_code)
        {
            return mstcustomer.GetCustomersByLocation(loc_code);
        }

        public MstBrand[] GetMstBrand()
        {
            return MstBrand.GetMstBrand();
        }
        public GenCategory[] GetGenCategory()
        {
            return GenCategory.GetGenCategory();
        }
        public AllShowrooms[] GetLocName()
        {
            return AllShowrooms.GetLocName();
        }
        public Slides[] GetSlides()
        {
            return Slides.GetSlides();
        }
        public string GetIPList()
        {
            return MstUser.GetIPList();
        }
        public Offer_Det[] GetOfferDet()
        {
            return Offer_Det.GetOfferDets();
        }
        public Offer_Det[] getoffercodes()
        {
            return Offer_Det.GetOfferCodes();
        }
        public Offer_Hdr[] GetOfferHdr()
        {
            return Offer_Hdr.GetOfferHdrs();
        }
        public Offers[] GetOffers()
        {
            return Offers.GetOffers();
        }
        public SearchProducts[] GetPrices()
        {
            return SearchProducts.GetPrices();
        }
        public SearchProducts[] GetProductsByPrice(string ID)
        {
            return SearchProducts.GetProductsByPrice(ID);
        }
        public voidwaranty[] GetVoidWtyBySerial(string mobile_slno)
        {
            return voidwaranty.GetVoidWtyBySerial(mobile_slno);
        }
        public SocialSoftware[] GetSoftware()
        {
            return SocialSoftware.GetSoftware();
        }
        public Offer_Hdr[] GetOfferHdr2()
        {
            return Offer_Hdr.GetOfferHdrs2();
        }
        public string GetImagePathByStkCode(string stk_code)
        {
            return MstStock.GetImagePathByStkCode(stk_code);
        }
        public Mstpolicy[] GetMstpolicy(string tblName)
        {
            return Mstpolicy.GetMstpolicy(tblName);
        }
        public string getCustmAndNotifByPh(string phone1)
        {
            return mstcustomer.getCustmAndNotifByPh(phone1);
        }
        /// <summary>
        /// Returns the bool from MstStock.checkforupdates for the given text.
        /// </summary>
        public bool checkforupdates(string text)
        {
            return MstStock.checkforupdates(text);
        }
        public GenRequisition[] GetGenRequisitionsByLoc(string loc_code)
        {
            return GenRequisition.GetGenRequisitionsByLoc(loc_code);
        }
        /// <summary>
        /// Inserts one invoice from JSON and returns that invoice, now carrying its server invoice
        /// number, transaction date and detail lines. Any exception returns the literal "0" rather
        /// than the message, so callers can detect failure only by that value.
        /// </summary>
        public string AddInvoice(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                Inv_hdr g = jss.Deserialize<Inv_hdr>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    // pa starts as null and is passed by ref. AddInvoice may assign it, but it is
                    // not read afterwards.
                    SqlParameter[] pa = null;

                    Inv_hdr.AddInvoice(g, ref pa);
                    // A Remarks value of exactly "reserve" (case-sensitive) makes the read-back
                    // use the Res_Inv lookups. Any other value, including null, reads from Inv_hdr
                    // and Inv_det. Both branches look the invoice up by Offline_inv_no, so the
                    // stored row must be found by the client's offline number.
                    if (g.Remarks == "reserve")
                    {
                        g.Inv_no = Res_Inv.GetResInvoiceHdrNoByOfflineNo(g.Offline_inv_no);
                        g.Trn_dt = Res_Inv.GetResInvoiceHdrTrnDtByOfflineNo(g.Offline_inv_no);
                        // Det is looked up by the Inv_no assigned two lines above, so this line
                        // must stay after that assignment.
                        g.Det = Res_Inv.GetResInvoiceDetByInvNo(g.Inv_no);

                    }
                    else
                    {
                        g.Inv_no = Inv_hdr.GetInvoiceHdrNoByOfflineNo(g.Offline_inv_no);
                        g.Trn_dt = Inv_hdr.GetInvoiceHdrTrnDtByOfflineNo(g.Offline_inv_no);
                        // As in the reserve branch, the details depend on the Inv_no just read, so
                        // the order of these three lines matters.
                        g.Det = Inv_det.GetInvoiceDetByInvNo(g.Inv_no);

                    }
                    
                    return jss.Serialize(g);


                }
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns whatever int Inv_hdr.UpdateInvoice gives. A value of 0 also stands for null JSON
        /// or any exception, so 0 cannot tell these cases apart.
        /// </summary>
        public int UpdateInvoice(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                Inv_hdr g = jss.Deserialize<Inv_hdr>(value);

                // validate data
                if (g == null)
                {
                    return 0;
                }
                else
                {


                    return Inv_hdr.UpdateInvoice(g);

                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Turns the bool from AddAvailabilityProducts into "Done!" or "Not Done!". Six fields of
        /// the request are passed in order, and deserialization failures return the exception text.
        /// </summary>
        public string AddAvailabilityProducts(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                AvailabilityProducts g = jss.Deserialize<AvailabilityProducts>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    bool b = AvailabilityProducts.AddAvailabilityProducts(g.Stk_code, g.Rep_Stk_code, g.Loc_code, g.Created_by, g.Created_dt, g.Notes);

                    if (b == true)
                        return "Done!";
                    else
                        return "Not Done!";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        /// <summary>
        /// Inserts the requisition only after CheckSerialReqAcc returns "0" for the old serial. Any
        /// other value is echoed back in the refusal text. For example, if the check returns "X",
        /// the reply is "this serial is already requisition by X previously !" and nothing is
        /// inserted.
        /// </summary>
        public string AddGenRequisition(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                GenRequisition g = jss.Deserialize<GenRequisition>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    string b = GenRequisition.CheckSerialReqAcc(g.Old_serial);

                    if (b != "0")

                        return "this serial is already requisition by " + b + " previously !";
                    else
                    {
                        string b2 = GenRequisition.AddGenRequisition(g);
                        // An empty-string result from AddGenRequisition is reported as "Not
                        // Done!"; any other string is reported as "Done!".
                        if (b2 != "")
                            return "Done!";
                        else
                            return "Not Done!";
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        /// <summary>
        /// Same pattern as AddAvailabilityProducts: it passes loc_code, value, reason, pact and
        /// first, and maps the bool result to "Done!" or "Not Done!".
        /// </summary>
        public string AddNewExpens(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                GenExpense g = jss.Deserialize<GenExpense>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    bool b = GenExpense.AddNewExpens(g.loc_code, g.value, g.reason, g.pact, g.first);

                    if (b == true)
                        return "Done!";
                    else
                        return "Not Done!";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// Expects a JSON array. Each MstVisit is inserted in array order, and the whole array,
        /// including any changes made during insertion, is serialized back. A null array throws
        /// inside the try, so the caller gets the message text. If an insert throws partway
        /// through, the earlier elements have already been passed to InsertVisit, and the reply is
        /// only the message.
        /// </summary>
        public string AddVisit(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                MstVisit[] g = jss.Deserialize<MstVisit[]>(value);

                // validate data
                if (g == null)
                {
                    throw new Exception("Unable to deserialize the JSON data.");
                }
                else
                {
                    for (int i = 0; i < g.Length; i++)
                    {
                        // Passing the array element by ref lets InsertVisit change or replace the
                        // element stored in g, and that change shows in the JSON returned.
                        MstVisit.InsertVisit(ref g[i]);
                    }
                    return jss.Serialize(g);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        public string SendPushNotification(string value, string title, string refresh_mst_stock, string refresh_mst_stock_extra)
        {
            return NotificationManager.SendPushNotification(value, title, refresh_mst_stock, refresh_mst_stock_extra);

        }

        /// <summary>
        /// Deserializes the body into NotificationManager itself and uses only its device_id, title
        /// and body.
        /// </summary>
        public string SendPushNotificationZENVATRAApp(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                NotificationManager g = jss.Deserialize<NotificationManager>(value);

                // validate data
                if (g == null)
                {
                    return "Unable to deserialize the JSON data.";
                }
                else
                {
                    return NotificationManager.SendPushNotificationZENVATRAApp(g.device_id, g.title, g.body);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public string SendPushNotificationByPhone(string phone, string title_msg, string body_msg, string invoice_no)
        {
            return NotificationManager.SendPushNotificationByPhone(phone, title_msg, body_msg, invoice_no);
        }

        /// <summary>
        /// The loc_code argument overwrites each element's loc_code before AddExpense is called, so
        /// any location sent inside the JSON is ignored. For example, an element with loc_code "A",
        /// sent with loc_code "B", is stored and returned with "B".
        /// </summary>
        public string AddExpenses(string value, string loc_code)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                GenExpense[] g = jss.Deserialize<GenExpense[]>(value);

                // validate data
                if (g == null)
                {
                    throw new Exception("Unable to deserialize the JSON data.");
                }
                else
                {
                    for (int i = 0; i < g.Length; i++)
                    {
                        g[i].loc_code = loc_code;
                        GenExpense.AddExpense(ref g[i]);
                    }

                    return jss.Serialize(g);


                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// InsertReg receives the object by ref, so the returned JSON reflects whatever it sets on
        /// g.
        /// </summary>
        public string AddReg(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                MstReg g = jss.Deserialize<MstReg>(value);

                // validate data
                if (g == null)
                {
                    throw new Exception("Unable to deserialize the JSON data.");
                }
                else
                {

                    MstReg.InsertReg(ref g);
                    return jss.Serialize(g);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Adds each invoice in array order and replies "Done!" once every call has returned; the
        /// reply carries no invoice numbers. An exception stops the loop and returns its message,
        /// and the invoices before it have already been passed to AddInvoice.
        /// </summary>
        public string AddInvoices(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();


                // De-serialize json
                Inv_hdr[] g = jss.Deserialize<Inv_hdr[]>(value);
                SqlParameter[] pa = null;
                for (int i = 0; i < g.Length; i++)
                {
                    // pa is reset on each pass, so the parameter array left by one invoice is
                    // never handed to the next call.
                    pa = null;
                    Inv_hdr.AddInvoice(g[i], ref pa);

                }
                return "Done!";

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Works like AddVisit: each Res_Inv is added by ref in order, and the possibly updated
        /// array is returned as JSON.
        /// </summary>
        public string AddResInvoices(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                Res_Inv[] g = jss.Deserialize<Res_Inv[]>(value);

                // validate data
                if (g == null)
                {
                    throw new Exception("Unable to deserialize the JSON data.");
                }
                else
                {
                    for (int i = 0; i < g.Length; i++)
                    {
                        Res_Inv.AddResInvoice(ref g[i]);

                    }

                    return jss.Serialize(g);


                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string GetPriceByModel(string model_code, string loc_code)
        {
            return Res_Inv.GetPriceByModel(model_code, loc_code);
        }

        public Inv_hdr[] GetInvoiceHdr(string date, string loc_code)
        {
            return Inv_hdr.GetInvoiceHdrs(date, loc_code);
        }

        public Inv_det[] GetInvoiceDet(string date, string loc_code)
        {
            return Inv_det.GetInvoiceDets(date, loc_code);
        }

        public Inv_hdr[] GetResInvoiceHdr(string date, string loc_code)
        {
            return Inv_hdr.GetResInvoiceHdrs(date, loc_code);
        }

        public Inv_det[] GetResInvoiceDet(string date, string loc_code)
        {
            return Inv_det.GetResInvoiceDets(date, loc_code);
        }

        /// <summary>
        /// Takes loc_code before date, the reverse of the invoice queries above it, and passes them
        /// on in that order.
        /// </summary>
        public Inv_return_det[] GetInvoiceReturnDets(string loc_code, string date)
        {
            return Inv_return_det.GetInvoiceReturnDets(loc_code, date);
        }

        /// <summary>
        /// Fills prices into each submitted detail line in place through GetMstStockPrices and
        /// returns the same array. Null JSON or any exception returns null, so a null reply does
        /// not say which of the two happened.
        /// </summary>
        public Inv_det[] GetStocksPrices(string value)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();

                // De-serialize json
                Inv_det[] g = jss.Deserialize<Inv_det[]>(value);

                if (g == null)
                {
                    return null;
                }
                else
                {
                    for (int i = 0; i < g.Length; i++)
                    {
                        Inv_det.GetMstStockPrices(ref g[i]);
                    }
                    return g;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #region MSC

        public CultBook[] GetBooks()
        {
            return CultBook.GetBooks();
        }
        public CultCenter[] GetCenters()
        {
            return CultCenter.GetCenters();
        }
        public CultActivity[] GetActivities()
        {
            return CultActivity.GetActivities();
        }
        public CultEvent[] GetEvent()
        {
            return CultEvent.GetEvent();
        }
        public CultBook[] GetBooksByKey(string key, string type)
        {
            return CultBook.GetBooksByKey(key, type);
        }
        public CultActivity[] GetActivitiesByKey(string key, string type)
        {
            return CultActivity.GetActivitiesByKey(key, type);
        }
        public CultCenter[] GetCentersByKey(string key, string type)
        {
            return CultCenter.GetCentersByKey(key, type);
        }
        #endregion

        #region Nakaba
        public InsuranceCompanies[] GetInsuranceCompanies()
        {
            return InsuranceCompanies.GetInsuranceCompanies();
        }
        /// <summary>
        /// company_id is passed through unchanged to the pharmacy lookup.
        /// </summary>
        public Pharmacies[] GetpharmacybyInsuranceCompany(string company_id)
        {
            return Pharmacies.GetpharmacybyInsuranceCompany(company_id);
        }
        public Pharmacies[] GetpharmacybyDate(string date)
        {
            return Pharmacies.GetpharmacybyDate(date);
        }
        public NakabaNews[] GetNakabaNews()
        {
            return NakabaNews.GetNakabaNews();
        }
        public InsuranceCompanies[] GetInsuranceCompaniesByPharmacy(string pharmacy_id)
        {
            return InsuranceCompanies.GetInsuranceCompaniesByPharmacies(pharmacy_id);
        }


        public Pharmacies[] Getpharmacybyregion(string region)
        {
            return Pharmacies.Getpharmacybyregion(region);
        }
        /// <summary>
        /// Returns Pharmacies objects built by Pharmacies.GetRegion; no mapping happens here.
        /// </summary>
        public Pharmacies[] GetRegion()

        {
            return Pharmacies.GetRegion();
        } 
        #endregion

    }
}
