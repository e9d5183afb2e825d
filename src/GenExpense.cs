/*
 * Maps rows of tbl_gen_expense to GenExpense objects and inserts new expenses through the
 * spr_insert_expense procedure. GetGenExpense reads one location's rows after a given date through
 * SQL_HELLPER.Data_Set and passes each row to the six-argument constructor. AddNewExpens and
 * AddExpense build the same six parameters and hand them to SQL_HELLPER.Non_Query. AddNewExpens
 * takes the values as separate arguments, while AddExpense takes them from an existing object. The
 * three data methods are static and share no state between calls.
 */
using System;
using System.Web;
using System.Data;
using System.Runtime.Serialization;
using System.Data.SqlClient;

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class GenExpense
    {
        [DataMember]
        public double value { get; set; }
        [DataMember]
        public string expense_dt { get; set; }
        [DataMember]
        public string loc_code { get; set; }
        [DataMember]
        public string reason { get; set; }
        [DataMember]
        public string pact { get; set; }
        [DataMember]
        public string first { get; set; }

        public GenExpense() { }

        /// <summary>
        /// Leaves pact and first null; GetGenExpense uses the six-argument form instead, so rows it
        /// loads always carry all six values.
        /// </summary>
        public GenExpense(double value, string expense_dt, string loc_code, string reason)
        {
            this.value = value;
            this.expense_dt = expense_dt;
            this.loc_code = loc_code;
            this.reason = reason;

        }

        public GenExpense(double value, string expense_dt, string loc_code, string reason, string pact, string first)
        {
            this.value = value;
            this.expense_dt = expense_dt;
            this.loc_code = loc_code;
            this.reason = reason;
            this.pact = pact;
            this.first = first;
        }




        /// <summary>
        /// Both arguments are embedded as quoted SQL literals with every single quote doubled, so
        /// O'Brien becomes 'O''Brien', and a null argument becomes an empty literal. The date test
        /// is strict, so a row dated exactly at date is left out, and the database decides how the
        /// text is read as a date.
        /// </summary>
        public static GenExpense[] GetGenExpense(string loc_code,string date)
        {
            GenExpense[] output = null;
            int rowAffected = 0;

            try{
                DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, "SELECT [expense_value],[expense_dt],[loc_code],[reson],[pact],[first] FROM [tbl_gen_expense] where loc_code='" + (loc_code ?? "").Replace("'", "''") + "' and expense_dt > '" + (date ?? "").Replace("'", "''") + "'", null, "showman");
                if (Control.CheckDataSet(dsInvoice) == true)
                {
                    output = new GenExpense[dsInvoice.Tables[0].Rows.Count];

                    for (int i = 0; i < output.Length; i++)
                    {
                        // The reson column fills reason. expense_dt is rewritten with the "u"
                        // pattern, giving text shaped like yyyy-MM-dd HH:mm:ssZ; the Z is appended
                        // without converting the time to UTC.
                        GenExpense temp = new GenExpense(Convert.ToDouble(dsInvoice.Tables[0].Rows[i]["expense_value"].ToString()),
                                                          Convert.ToDateTime(dsInvoice.Tables[0].Rows[i]["expense_dt"]).ToString("u"),
                                                          dsInvoice.Tables[0].Rows[i]["loc_code"].ToString(),
                                                          dsInvoice.Tables[0].Rows[i]["reson"].ToString(),
                                                          dsInvoice.Tables[0].Rows[i]["pact"].ToString(),
                                                          dsInvoice.Tables[0].Rows[i]["first"].ToString()                                               
                                                    );
                        output[i] = temp;
                    }
                }
                else
                {
                    // When Control.CheckDataSet rejects the result, an empty array is returned
                    // rather than null, so every path of this method gives an array.
                    output = new GenExpense[0];
                }
                return output;

            }catch{
                // Any failure inside the try, including the query itself, a non-numeric
                // expense_value or an unreadable expense_dt, also gives an empty array. A failure
                // therefore cannot be told apart from having no matching rows.
                return new GenExpense[0];
            }

        }


        /// <summary>
        /// Returns true only when Non_Query reports a positive result; zero or less gives false,
        /// while exceptions propagate.
        /// </summary>
        public static bool AddNewExpens(string loc_code, double value, string reson, string pact, string first)
        {
            
            try
            {
                int rowAffected = 0;
                // @r_expense is "Y" only when pact is exactly "N". Any other value, including null
                // or a lowercase "n", sends "N".
                SqlParameter[] prm = new SqlParameter[] { 
                    new SqlParameter("@loc_code",loc_code),
                    new SqlParameter("@value",value),
                    new SqlParameter("@reson",reson),     
                    new SqlParameter("@pact",pact),
                    new SqlParameter("@first",first),
                    new SqlParameter("@r_expense",pact=="N"?"Y":"N")};

                                      
                // Only Non_Query's return value is compared with zero. rowAffected is passed by
                // reference but not consulted here.
                if (SQL_HELLPER.Non_Query(ref rowAffected, "spr_insert_expense", prm, "showman") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            catch (Exception ex)
            {
                throw ex;
            }
            
        }
        /// <summary>
        /// Sends the same six parameters as AddNewExpens, taken from the fields of exp. Although
        /// exp is passed by reference, neither it nor its fields are reassigned. A null exp throws
        /// while the parameters are being built, and the catch rethrows that exception.
        /// </summary>
        public static bool AddExpense(ref GenExpense exp)
        {
        try
            {
                int rowAffected = 0;
                SqlParameter[] prm = new SqlParameter[] {
                    new SqlParameter("@loc_code",exp.loc_code),
                    new SqlParameter("@value",exp.value),
                    new SqlParameter("@reson", exp.reason),     
                    new SqlParameter("@pact",exp.pact),
                    new SqlParameter("@first",exp.first),
                    new SqlParameter("@r_expense",exp.pact=="N"?"Y":"N")
                };
                 

                if (SQL_HELLPER.Non_Query(ref rowAffected, "spr_insert_expense", prm, "showman") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            catch (Exception ex)
            {
                throw ex;
            }

            }
    }
}
