/*
 * Reads books from the "culture" database into CultBook data contracts. It either returns the
 * whole book table or the rows a stored procedure returns for a search value and type. Both
 * readers map each row by column name into one array slot and return null when
 * Control.CheckDataSet rejects the result.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class CultBook
    {
        [DataMember]
        public int Book_id { get; set; }

        [DataMember]
        public string Book_name { get; set; }

        /// <summary>
        /// Holds the value of the table's Author column. The property and the column have different
        /// names, so renaming either side means updating the mapping in both readers.
        /// </summary>
        [DataMember]
        public string Aurthor { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string image { get; set; }

        public CultBook() { }

        public CultBook(int Book_id, string Book_name,
                           string Aurthor, DateTime Date, string image)
        {
            this.Book_id = Book_id;
            this.Book_name = Book_name;
            this.Aurthor = Aurthor;
            this.Date = Date;
            this.image = image;
        }

        public static CultBook[] GetBooks()
        {
            CultBook[] result = null;
            int status = 0;
            DataSet ds = new DataSet();
            // With SELECT *, the readers depend on columns named Book_id, Book_name, Author, Date
            // and image existing; any other columns are ignored.
            string sql = @"SELECT * FROM book";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultBook[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    // Convert.ToDateTime throws on a DBNull Date, so every row needs a date, and
                    // the exception is not caught here.
                    CultBook item = new CultBook(Convert.ToInt32(ds.Tables[0].Rows[i]["Book_id"].ToString()), ds.Tables[0].Rows[i]["Book_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["Author"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[i]["Date"]), ds.Tables[0].Rows[i]["image"].ToString());
                    result[i] = item;
                }
            }
            return result;
        }
       
        public static CultBook[] GetBooksByKey(string key,string type)
        {
            CultBook[] result = null;
            int status = 0;
            DataSet ds = null;
            SqlParameter[] sqlitems;

            sqlitems = new SqlParameter[]{
              new SqlParameter("@name",key),
              new SqlParameter("@key",type)
            };
            ds = SQL_HELLPER.Data_Set(ref status, "bravavex.spr_get_book_by_key", sqlitems, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultBook[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new CultBook(Convert.ToInt32(ds.Tables[0].Rows[i]["Book_id"].ToString()), ds.Tables[0].Rows[i]["Book_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["Author"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[i]["Date"]), ds.Tables[0].Rows[i]["image"].ToString());
                }
            }
            return result;
        }
    }
}
