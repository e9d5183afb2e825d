using System;
using System.Runtime.Serialization;

namespace DorviRa
{
    // SKELETON — to be written by the group E helper.
    public class AvailabilityProducts
    {
        public string Stk_code { get; set; }
        public string Rep_Stk_code { get; set; }
        public string Loc_code { get; set; }
        public string Created_by { get; set; }
        public string Created_dt { get; set; }
        public string Notes { get; set; }
        public static bool AddAvailabilityProducts(string stk_code, string rep_stk_code, string loc_code, string created_by, string created_dt, string notes) { return false; }
    }
}
