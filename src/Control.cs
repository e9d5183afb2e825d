/*
 * Static helpers with no state of their own. The data classes call CheckDataSet before reading
 * Tables[0]. The lookup methods each read one value from the showman database through
 * SQL_HELLPER.Scalar and turn null or failure into an empty string. The remaining methods scan a
 * string character by character to extract a color word, strip characters or test the whole text.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace DorviRa
{
    public class Control
    {
        public static bool CheckDataSet(DataSet temp)
        {
            // True only when a first table exists and has at least one row; later tables are not
            // checked.
            if (temp == null || temp.Tables.Count == 0 || temp.Tables[0].Rows.Count == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Returns the first RowColors entry found in desc, spelled as in the list whatever the
        /// case in desc, or "" when no entry's first letter occurs. Word boundaries are ignored, so
        /// "Bluetooth" gives "Blue", and a null desc throws.
        /// </summary>
        public static string GetColor(string desc)
        {
            string[] RowColors = { "Blue", "Green", "Red", "Pink", "White", "Black", "Cyan", "Yellow", "Gold", "Gray", "Grey", "Silver" };

            // start_i is the entry being matched, or -1 while looking for a first letter. begin is
            // where that attempt started, and start2 is the first entry to try when the scan
            // restarts there.
            int start_i = -1;
            string correct = ""; int start2 = 0; int begin = 0;
            for (int i = 0; i < desc.Length; i++)
            {
                if (start_i == -1)
                {
                    for (int j = start2; j < RowColors.Length; j++)
                    {
                        // RowColors[j][0] + 32 is the lowercase form of the capital first letter,
                        // so either case matches. The later letters below compare desc[i] + 32
                        // against the entry's lowercase letters, so capitals are accepted there
                        // too.
                        if (desc[i] == RowColors[j][0] || desc[i] == RowColors[j][0] + 32)
                        {
                            start_i = j;
                            begin = i;
                            correct += RowColors[j][0];
                            break;
                        }
                    }
                    start2 = 0;
                }
                else
                {
                    int k = 1;
                    for (; k < RowColors[start_i].Length; k++)
                    {
                        if (i >= desc.Length)
                            break;
                        if (RowColors[start_i][k] == desc[i] || RowColors[start_i][k] == desc[i] + 32)
                        {
                            correct += RowColors[start_i][k];
                            i++;
                        }
                        else
                        {
                            if (correct == RowColors[start_i])
                            {
                                i = desc.Length;
                                break;
                            }
                            else
                            {
                                // On a mismatch the scan rewinds: the outer i++ lands back on
                                // begin and the search resumes with the next entry. For "grey",
                                // Green fails at 'y', Gold at 'r' and Gray at 'e', and then Grey
                                // matches fully, so list order decides between entries that share
                                // a prefix.
                                i = begin - 1;
                                start2 = start_i + 1;
                                start_i = -1;
                                correct = "";
                                break;
                            }
                        }
                    }
                    if (start_i != -1 && k == RowColors[start_i].Length)
                        i = desc.Length;
                }
            }
            return correct;
        }
        /// <summary>
        /// This function removes '-' and ';' characters from the text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Inject(string text)
        {
            // Keeps every other character in order, so "a--b;c" gives "abc"; a null text throws at
            // text.Length.
            string temp = "";
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '-' && text[i] != ';' && text[i] != '-')
                {
                    temp += text[i];
                }
            }
            return temp;
        }
        /// <summary>
        /// This function is used to get mst store.
        /// </summary>
        /// <returns></returns>
        public static string GetMstStore()
        {
            int Out = 0;
            object res;
            // Null or DBNull from Scalar gives "" rather than null, so callers always get a
            // string.
            res = SQL_HELLPER.Scalar(ref Out, "SELECT description FROM [tbl_mst_ranges] where type_code='general'; ", null, "showman");
            if (res == null || res == DBNull.Value)
            {
                return "";
            }
            else
            {
                return res.ToString();
            }
        }
        /// <summary>
        /// This function is used to get the wholesale store.
        /// </summary>
        /// <returns></returns>
        public static string GetWholesaleStore()
        {
            int Out = 0;
            object res;
            // Same lookup as GetMstStore, keyed by 'secondary_wholesale'.
            res = SQL_HELLPER.Scalar(ref Out, "SELECT description FROM [tbl_mst_ranges] where type_code='secondary_wholesale'; ", null, "showman");
            if (res == null || res == DBNull.Value)
            {
                return "";
            }
            else
            {
                return res.ToString();
            }
        }

        public static string GetSecondaryShowroom()
        {
            int Out = 0;
            object res;
            // Same lookup, keyed by 'secondary_showroom'.
            res = SQL_HELLPER.Scalar(ref Out, "SELECT description FROM [tbl_mst_ranges] where type_code='secondary_showroom'; ", null, "showman");
            if (res == null || res == DBNull.Value)
            {
                return "";
            }
            else
            {
                return res.ToString();
            }
        }


        /// <summary>
        /// True when every character is a space or lies in one of the listed ranges. Any ASCII
        /// letter, digit or punctuation mark is below 1551 and makes it false. An empty string
        /// gives true because the loop never runs, and null throws.
        /// </summary>
        public static bool CheckArabic(string text)
        {
            bool correct = true;
            for (int i = 0; i < text.Length; i++)
            {
                if ((text[i] >= 1551 && text[i] <= 1562) || (text[i] >= 1568 && text[i] <= 1599) || (text[i] >= 1601 && text[i] <= 1631)
                     || (text[i] >= 1646 && text[i] <= 1775) || text[i] == ' ')
                {
                }
                else
                {
                    correct = false;
                    break;
                }
            }
            return correct;
        }

        public static string CheckShowmanVersion(string last_ver)
        {
            // A non-numeric or null last_ver makes int.Parse throw, and a null Scalar result makes
            // ToString throw. Both, like any database error, end in the catch and give "".
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@last_ver",int.Parse(last_ver))
                };
                return SQL_HELLPER.Scalar(ref Out, "spr_check_showman_version", parameters, "showman").ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
