/*
 * Code-behind for a page that restarts a web site or a Windows service on request and reports the
 * outcome in two labels. Page_Load reads the target name and an encrypted user code from the query
 * string, decrypts the code and looks up its user type through MstUser. Only three listed type
 * codes may restart anything. For web sites, it recycles the IIS application pool and restarts the
 * site of the same name through ServerManager. For WebMail, it stops and restarts a named Windows
 * service through ServiceController, and any failure not caught further in is shown as its
 * exception message in lbl_Error.
 */
using Encryption;
using ZENVATRA_Components;
using Microsoft.Web.Administration;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Web;
using System.Web.UI;

namespace DorviRa
{
    public partial class RestartWebsites : System.Web.UI.Page
    {
        string loc_code;
        /// <summary>
        /// Holds the decrypted user code of the current request; the non-WebMail branch sets it and
        /// then uses it in the site-restart check.
        /// </summary>
        string user_code;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Request.QueryString["user_code"] != null && Request.QueryString["Website"] != null && Request.QueryString["Website"] != "WebMail")
                {
                    if (!IsPostBack)
                    {
                        // The referring address is saved only on the first load so it survives
                        // postbacks; the null-conditional operator stores null when no referrer
                        // was sent.
                        ViewState["RefUrl"] = Request.UrlReferrer?.ToString();

                    }

                    ClsEncrypter en = new ClsEncrypter();
                    ClsEncryption en2 = new ClsEncryption();

                    // The query-string value arrives already URL-decoded, which has turned any '+'
                    // into a space. Re-encoding it and then restoring '=' and '/' gives back the
                    // sent text; for example, "ab cd=" becomes "ab+cd%3d" and then "ab+cd=".
                    string user_code1 = Server.UrlEncode(Request.QueryString["user_code"]).Replace("%3d", "=").Replace("%2f", "/");
                    string user_typ = "";
                    user_code = en2.Decrypt(user_code1);
                    MstUser user = new MstUser();
                    user_typ = user.GetUserType(user_code);
                    // Only these three user-type codes may go on; any other code reaches the bare
                    // return below, which ends the request with both labels unchanged.
                    if(user_typ == "U018" || user_typ == "U046" || user_typ == "U001")
                    {
                        ServerManager obj = new ServerManager();
                        HttpRuntime.UnloadAppDomain();
                        ServerManager manager = new ServerManager();
                        ApplicationPoolCollection appPools = manager.ApplicationPools;

                        // Even an allowed user type restarts a site here only when the target is
                        // Epayment or the user code equals the one hard-coded value; every other
                        // case gets the permission message.
                        if (Request.QueryString["Website"] == "Epayment" || user_code == "jdoe")
                        {
                            // The pool and the site are both looked up by the Website value. If
                            // either is absent, FirstOrDefault returns null, the next call throws,
                            // and the outer catch shows the message.
                            ApplicationPool apppool = appPools.FirstOrDefault(ap => ap.Name.Equals(Request.QueryString["Website"]));

                            Site mysite = obj.Sites.FirstOrDefault(s => s.Name == Request.QueryString["Website"]);
                            apppool.Recycle();
                            mysite.Stop();
                          
                            // Start keeps being called for as long as the site reports Stopped, so
                            // control leaves the loop only once State has moved to some other
                            // value.
                            while (mysite.State == ObjectState.Stopped)
                            {
                                 mysite.Start();
                               
                            }
                            
                                if (mysite.State == ObjectState.Started) //now its started
                                {
                                    if (Request.QueryString["Website"] == "Epayment")
                                    {
                                        Response.Redirect("https://pos.example/Showroom/shw_show_sales_units_requests.aspx?restart=true");
                                    }
                                    else
                                    {
                                        lbl_success.Text = Request.QueryString["Website"] + " has restarted and back online successfully";
                                        lbl_success.Visible = true;
                                        lbl_Error.Visible = false;
                                    }
                                }
                                else
                                {
                                    // A site that left Stopped without reaching Started gets one
                                    // more Start call, and the same success output follows without
                                    // its state being checked again.
                                    mysite.Start();
                                    if (Request.QueryString["Website"] == "Epayment")
                                    {
                                        Response.Redirect("https://pos.example/Showroom/shw_show_sales_units_requests.aspx?restart=true");
                                    }
                                else
                                {
                                    lbl_success.Text = Request.QueryString["Website"] + " has restarted and back online successfully";
                                    lbl_success.Visible = true;
                                    lbl_Error.Visible = false;
                                }
                                }
                            
                            
                        }
                       else
                        {
                            lbl_success.Visible = false;
                            lbl_Error.Visible = true;
                            lbl_Error.Text = "You don't have permission to Restart!!";
                            return;
                        }
                    }
                  
                    else
                    {
                        return;
                    }

                }
                else if (Request.QueryString["Website"].ToString() == "WebMail" && Request.QueryString["user_code"] != null &&
                         new[] { "U018", "U046", "U001" }.Contains(new MstUser().GetUserType(new ClsEncryption().Decrypt(Server.UrlEncode(Request.QueryString["user_code"]).Replace("%3d", "=").Replace("%2f", "/")))))
                {
                    
                        // Reached only when Website is WebMail, a user code is present and its
                        // decrypted type is one of the same three codes. If Website is missing,
                        // the ToString call in the condition throws and the outer catch shows the
                        // message. The using statement disposes the controller after the try-catch
                        // that forms its body.
                        using (ServiceController service = new ServiceController("Apache2.4"))
                        try
                        {
                            // Stop only requests the stop, so the status may still be StopPending
                            // afterwards. Refresh makes Status reflect the service's current state
                            // instead of a cached value.
                            if (service.Status == ServiceControllerStatus.Running)
                            {
                                service.Stop();
                            }
                            service.Refresh();
                            // Start is retried until the service leaves both Stopped and
                            // StopPending. A Start that throws, for example while the stop is
                            // still pending, is tried again unless the service already reports
                            // Running.
                            while (true)
                            {
                                try
                                {
                                    service.Start();
                                    service.Refresh();
                                }
                                catch (Exception ex)
                                {
                                    if (service.Status == ServiceControllerStatus.Running)
                                    {
                                        break;
                                    }
                                }
                                if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                                {
                                    break;
                                }

                                if (service.Status == ServiceControllerStatus.Running)
                                {
                                    break;
                                }
                            }

                            service.Refresh();
                            // Any status other than Stopped, including StartPending, counts as
                            // success and leads to the redirect.
                            if (service.Status != ServiceControllerStatus.Stopped)
                            {
                              
                            lbl_success.Text = Request.QueryString["Website"] + " has restarted and back online successfully" + service.Status.ToString();
                            lbl_success.Visible = true;
                            lbl_Error.Visible = false;
                            Response.Redirect("https://task.example:444/task/scp/file_maneger.php");
                        }
                        else
                        {
                        
                            lbl_success.Visible = false;
                            lbl_Error.Visible = true;
                            lbl_Error.Text = "Something went wrong please contact IT!" + service.Status.ToString();
                            return;
                        }
                    }
                        catch (Exception ex)
                        {
                            lbl_success.Visible = false;
                            lbl_Error.Visible = true;
                            lbl_Error.Text = "Something went wrong please contact IT! " + service.Status.ToString() + " " + ex.Message;
                        
                            return;
                        }
                }
                else
                {
                    // Reached when neither branch applies, for example a WebMail request whose
                    // user type is not allowed or that has no user_code.
                    lbl_success.Visible = false;
                    lbl_Error.Visible = true;
                    lbl_Error.Text = "You don't have permission to Restart!!";
                }


            }
            catch (Exception ex)
            {
                lbl_success.Visible = false;
                lbl_Error.Visible = true;

                // Shows the raw exception message of any failure not handled earlier, such as a
                // missing site or pool.
                lbl_Error.Text = ex.Message;
            }
        }


    }
}
