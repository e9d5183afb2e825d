using System;
using System.Runtime.Serialization;

namespace DorviRa
{
    // SKELETON — to be written by the group C helper.
    [DataContract]
    public class MstStockDollar
    {
        public static string GetDollarPrice() { return null; }
        public static MstStockDollar[] GetMstStockDollar(string loc_code) { return null; }
    }
}
