/*
 * Looks up a repair order's status code in the database and maps it to an English label, returned
 * as the result, and an Arabic label, returned through an out parameter. It also reads version and
 * link rows into SerOrder objects. SerOrder is a serializable pair of two strings. Both static
 * methods build a two-item SqlParameter array, call SQL_HELLPER with "showman" as the last
 * argument, and turn the result into return values. Neither method keeps any state between calls.
 */
using ZENVATRA_Components;
using System;
using System.Runtime.Serialization;
using System.Web;
using System.Data;
using System.Data.SqlClient;


namespace DorviRa
{
    /// <summary>
    /// Both attributes are applied, so the type can be handled by data-contract serializers and by
    /// serializers that rely on [Serializable]. Only the two DataMember properties are part of the
    /// data contract.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SerOrder
    {
        [DataMember]
        public string ord_no { get; set; }
        [DataMember]
        public string mobile_slno { get; set; }

        public SerOrder()
        {

        }
        /// <summary>
        /// Stores both values exactly as given, so null arguments stay null in the properties.
        /// </summary>
        public SerOrder(string ord_no, string mobile_slno)
        {
            this.ord_no = ord_no;
            this.mobile_slno = mobile_slno;
        }

        /// <summary>
        /// Both arguments go to the procedure unchanged, even if one of them is empty. Ar is always
        /// set before the method returns: it gets a label from the switch, or null when anything
        /// throws, and in that case the return value is also null.
        /// </summary>
        public static String GetStatusBySOorSN(string SO, string SN, out string Ar)
        {
            try
            {
                Ar = null;
                string status = null;
                int error = 0;
                // The inputs are wrapped in a SerOrder only so they can be read back as parameter
                // values on the next lines.
                SerOrder ser = new SerOrder(SO, SN);
                SqlParameter[] parm = new SqlParameter[2];
                parm[0] = new SqlParameter("@ord_no", ser.ord_no);
                parm[1] = new SqlParameter("@mobile_slno", ser.mobile_slno);

                Object obj = SQL_HELLPER.Scalar(ref error, "spr_GetStatusBySOorSN", parm, "showman");
                // A null or DBNull result becomes "0", which no case matches, so it ends in the
                // default branch. For example, DBNull turns into "0" and then into "Invalid Order
                // Number or Serial Number !!".
                status = ((obj == null || obj == DBNull.Value) ? "0" : obj.ToString());
                // Codes are compared as exact strings, so a value such as "07" or " 7" falls to
                // default. Codes 16 and 19, and anything above 22, also end in default.
                switch (status)
                {
                    case "1":
                    case "2":
                    case "3":
                        status = "Recived From Customer";
                        Ar = "مستلم من الزبون";
                        break;
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                    case "9":
                    case "10":
                        status = "Technician Process";
                        Ar = "قيد الصيانة لدى الفني";
                        break;
                    case "8":
                        status = "Waiting Customer Approval";
                        Ar = "طلب الموافقة على الإصلاح";
                        break;
                    case "11":
                    case "12":
                    case "20":
                    case "21":
                        status = "Quality Check";
                        Ar = "تدقيق الصيانة لدى قسم الجودة";
                        break;
                    case "13":
                    case "14":
                        status = "Maintainance Finished";
                        Ar = "انتهاء عملية الصيانة ، الجهاز جاهز للتسليم";
                        break;
                    case "15":
                        status = "Delievered to Customer";
                        Ar = "الزبون استلم الجهاز";
                        break;
                    case "17":
                    case "18":
                        status = "Device Moved to Main Workshop";
                        Ar = "تم تحويل الجهاز إلى المركز الرئيسي";
                        break;
                    case "22":
                        status = "Waiting For Spare Parts";
                        Ar = "بانتظار وصول قطع التبديل";
                        break;

                    default:
                        status = "Invalid Order Number or Serial Number !!";
                        Ar = "يوجد خطأ في البيانات المدخلة";
                        break;
                }

                // Only the English label is returned here; the Arabic text leaves the method only
                // through Ar.
                return status;


            }
            catch
            {
                Ar = null;
                return null;
            }
        }

        /// <summary>
        /// Null arguments are sent as DBNull.Value, so the table function receives SQL NULL. The
        /// method returns null when Control.CheckDataSet rejects the result; otherwise it returns
        /// one SerOrder for each row of the first table.
        /// </summary>
        public static SerOrder[] checkforupdateswithlink(string text, string id)
        {

            int error = 0;

            SerOrder ser = null;

            SerOrder[] ser_lst = null;
            SqlParameter[] parm = new SqlParameter[2];
            parm[0] = new SqlParameter("@text", (object)text ?? DBNull.Value);
            parm[1] = new SqlParameter("@id", (object)id ?? DBNull.Value);
            DataSet ds = SQL_HELLPER.Data_Set(ref error, " SELECT * FROM [udf_get_ver_link] (@text,@id)", parm, "showman");

            if (Control.CheckDataSet(ds))
            {
                ser_lst = new SerOrder[ds.Tables[0].Rows.Count];
                for (int i = 0; i < ser_lst.Length; i++)
                {
                    // The mabcoappver column is stored in ord_no and description in mobile_slno,
                    // so callers read these values under the order-field names. A DBNull column
                    // becomes an empty string through ToString().
                    ser = new SerOrder(ds.Tables[0].Rows[i]["mabcoappver"].ToString(), ds.Tables[0].Rows[i]["description"].ToString());
                    ser_lst[i] = ser;

                }
            }
            return ser_lst;
        }
    }
}
