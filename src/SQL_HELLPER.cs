/*
 * Runs SQL Server commands for the web pages over one connection and one command kept per thread.
 * Every public method first calls AddConnection, which opens the connection for the chosen
 * database and loads the command text and parameters. The method then executes the command, and
 * its finally block clears the parameters and closes the connection. Failures are not thrown: each
 * method writes a numeric code to its ref argument and the message to the shared flag field.
 * Non_Query, Scalar and Data_Set also append a line to log.txt.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Net.Mail;

namespace DorviRa
{
    public class SQL_HELLPER
    {
        // One connection and command per thread, so that requests running at the same time don't share them.
        [ThreadStatic] static SqlConnection conn;
        [ThreadStatic] static SqlCommand comm;

        /// <summary>
        /// This field is static but not thread-static, so all threads share it. It holds the
        /// message from the most recent failure in any request.
        /// </summary>
        public static string flag = "Not set yet!";

        /// <summary>
        /// Returns 0 when the thread's command is ready to execute, and 1 when anything during
        /// setup threw.
        /// </summary>
        static int AddConnection(string procedureName, SqlParameter[] commcoll, string type)
        {
            int error = 0;
            try
            {
                // The command is created together with the connection, because both thread-static
                // fields are null on a thread's first call.
                if (conn == null) { conn = new SqlConnection(); comm = new SqlCommand(); }
                if (conn.State == ConnectionState.Closed)
                {
                    // The type argument selects the connection string. Any value other than
                    // "showman" or "culture" leaves the previous connection string in place.
                    if (type == "showman")
                    {
                        conn.ConnectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings["DB203"].ConnectionString;
                    }
                    else if (type == "culture")
                    {
                        conn.ConnectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings["CultDB"].ConnectionString;
                    }
                    // If Open throws, a fresh connection is built and opened once more. That retry
                    // uses CultDB only for "culture" and DB203 for every other type. A second
                    // failure reaches the outer catch and yields 1.
                    try
                    {
                        conn.Open();
                        comm = conn.CreateCommand();
                    }
                    catch { conn = new SqlConnection(); conn.ConnectionString = global::System.Configuration.ConfigurationManager.ConnectionStrings[type == "culture" ? "CultDB" : "DB203"].ConnectionString; conn.Open(); comm = conn.CreateCommand(); }
                }

                comm.CommandText = procedureName;
                if (commcoll != null)
                {
                    // A name containing an inner space runs as text, for example "select 1". A
                    // name with no space runs as a stored procedure, for example "sp_executesql".
                    comm.CommandType = procedureName.Trim().Contains(" ") ? CommandType.Text : CommandType.StoredProcedure;
                    // The caller's SqlParameter objects join the shared command. The finally
                    // blocks of the callers clear them again so the next call starts empty.
                    comm.Parameters.AddRange(commcoll);
                }
                else
                {
                    // Without parameters, even a bare procedure name is sent as a text batch.
                    comm.CommandType = CommandType.Text;
                }
            }
            catch (Exception z)
            {
                error = 1;
                // Example of the stored message: "Timeout expired Error = 1Not Null".
                flag = z.Message + " Error = " + error.ToString() + (conn != null ? "Not Null" : "Null");
            }
            return error;
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery, or -1 after any failure. The ref
        /// error becomes 1 on a setup failure or 2 on an execution failure.
        /// </summary>
        public static int Non_Query(ref int error, string procedureName, SqlParameter[] commcoll = null, string db = "showman")
        {
            int e;
            try
            {
                error = AddConnection(procedureName, commcoll, db);
                if (error == 0)
                {
                    try
                    {
                        e = comm.ExecuteNonQuery();
                    }
                    catch (Exception er) { error = 2; flag = er.Message + " Error = " + error.ToString(); StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "     " + flag); sw.Close(); e = -1; }
                }
                else
                {
                    StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "     " + flag); sw.Close(); e = -1;
                }
            }
            catch (Exception ex) { e = -1; }
            finally { comm.Parameters.Clear(); conn.Close(); }
            return e;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when nothing is returned or the call
        /// fails. The error code 3 marks an execution failure.
        /// </summary>
        public static object Scalar(ref int error, string procedureName, SqlParameter[] commcoll = null, string db = "showman")
        {
            try
            {
                object o = null;
                error = AddConnection(procedureName, commcoll, db);

                if (error == 0)
                {
                    try
                    {
                        o = comm.ExecuteScalar();
                    }
                    catch (Exception er) { error = 3; flag = er.Message + " Error = " + error.ToString(); StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "     " + flag); sw.Close(); }
                }
                else
                {
                    StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "       Connection Error !!!"); sw.Close();
                }
                return o;
            }
            catch (Exception ex) { return null; }
            finally { comm.Parameters.Clear(); conn.Close(); }
        }

        /// <summary>
        /// The only method that leaves the connection open on success. The caller must close the
        /// returned reader, and CommandBehavior.CloseConnection then closes the connection.
        /// </summary>
        public static SqlDataReader DataReader(ref int error, string procedureName, SqlParameter[] commcoll, string type)
        {
            try
            {
                SqlDataReader queryResults = null;
                error = AddConnection(procedureName, commcoll, type);
                if (error == 0)
                {
                    try
                    {
                        // The error code 4 marks an execution failure here, and nothing is logged
                        // to file.
                        queryResults = comm.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch (Exception er) { error = 4; flag = er.Message + " Error = " + error.ToString(); }
                }
                // The finally block closes the connection only when error is non-zero, so a
                // returned reader still has an open connection.
                return queryResults;
            }
            catch (Exception ex) { return null; }
            finally { comm.Parameters.Clear(); if (error != 0) conn.Close(); }
        }

        /// <summary>
        /// Returns a DataSet or null. The error code 5 marks a fill failure.
        /// </summary>
        public static DataSet Data_Set(ref int error, string procedureName, SqlParameter[] commcoll = null, string db = "showman")
        {
            try
            {
                DataSet st = null;
                error = AddConnection(procedureName, commcoll, db);
                if (error == 0)
                {
                    try
                    {
                        st = new DataSet(); SqlDataAdapter adapter = new SqlDataAdapter(comm);
                        // Fill adds one table per result set. The finally block closes the
                        // connection because it was already open when Fill ran.
                        adapter.Fill(st);
                    }
                    catch (Exception er) { error = 5; flag = er.Message + " Error = " + error.ToString(); StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "     " + flag); sw.Close(); }
                }
                else
                {
                    StreamWriter sw = new StreamWriter(global::System.Web.HttpContext.Current.Server.MapPath("log.txt"), true); sw.WriteLine(procedureName + "    " + DateTime.Now.ToString() + "    " + error.ToString() + "       Connection Error !!!"); sw.Close();
                }
                return st;
            }
            catch (Exception ex) { return null; }
            finally { comm.Parameters.Clear(); conn.Close(); }
        }
    }
}
