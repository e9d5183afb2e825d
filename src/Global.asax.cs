using System;
using System.Web;
using System.Data.SqlClient;
using System.Threading;

namespace DorviRa
{
    /// <summary>
    /// No startup, authentication or error logic runs at this level. The handlers only count the requests
    /// in flight, so that an unloaded application domain (Restart.aspx) lets them finish, as IIS does.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        static int requests;

        protected void Application_Start(object sender, EventArgs e)
        {
           
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Interlocked.Increment(ref requests);
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            Interlocked.Decrement(ref requests);
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {
            for (int i = 0; i < 100 && Volatile.Read(ref requests) > 0; i++) Thread.Sleep(100);
            Thread.Sleep(500);
        }
    }
}
