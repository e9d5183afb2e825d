using System;

namespace DorviRa
{
    // SKELETON — to be written by the group I helper.
    public class NotificationManager
    {
        public string device_id { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public static string SendPushNotification(string value, string title, string refresh_mst_stock, string refresh_mst_stock_extra) { return null; }
        public static string SendPushNotificationZENVATRAApp(string device_id, string title, string body) { return null; }
        public static string SendPushNotificationByPhone(string phone, string title, string body, string invoice_no) { return null; }
    }
}
