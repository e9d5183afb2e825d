using System;
using System.Linq;
using System.Web.Script.Serialization;

namespace DorviRa
{
    /// <summary>
    /// Push notifications through GCM (wsSerial.SendNotification). The message is the JSON of the notification's
    /// fields. Each send returns GCM's answer.
    /// </summary>
    public class NotificationManager
    {
        public string device_id { get; set; }
        public string title { get; set; }
        public string body { get; set; }

        static string Send(string device_id, object message)
        {
            return wsSerial.SendNotification(device_id, new JavaScriptSerializer().Serialize(message));
        }

        /// <summary>To the registered devices (MstReg.GetMstReg): their answers, one a line; "" when none.</summary>
        public static string SendPushNotification(string value, string title, string refresh_mst_stock, string refresh_mst_stock_extra)
        {
            var message = new { title, value, refresh_mst_stock, refresh_mst_stock_extra };
            return string.Join("\n", (MstReg.GetMstReg() ?? new MstReg[0]).Select(r => Send(r.reg_id, message)));
        }

        public static string SendPushNotificationZENVATRAApp(string device_id, string title, string body)
        {
            return Send(device_id, new { title, body });
        }

        /// <summary>To the device of the customer's phone (spr_get_token_by_phone); GCM refuses an empty one.</summary>
        public static string SendPushNotificationByPhone(string phone, string title, string body, string invoice_no)
        {
            return Send(mstcustomer.GetTokenByPhone(phone), new { title, body, invoice_no });
        }
    }
}
