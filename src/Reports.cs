/*
 * Declares Reports as a public class in DorviRa with no members.
 */
#region Using Directive
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Web;
#endregion

namespace DorviRa
{
   public class Reports
    {
    }
}
