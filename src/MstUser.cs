using System;
using System.Runtime.Serialization;

namespace DorviRa
{
    // SKELETON — to be written by the group B helper.
    [DataContract]
    public class MstUser
    {
        public static MstUser[] GetMstUser() { return null; }
        public static string GetIPList() { return null; }
        public static string GetUsernameByUsercode(string user_code) { return null; }
        public string GetUserType(string user_code) { return null; }
    }
}
