/*
 * Exposes a SOAP web service that reads course schedules and customer bookings from a Courses.MDB
 * database, located with Server.MapPath. GetSchedule needs no credentials. GetBooking requires an
 * Authenticator SOAP header, whose Username and Password must match the app settings of the same
 * names. Each method builds its own connection and adapter, fills a disconnected DataSet and
 * closes the connection in finally before the result reaches the client.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data.OleDb;
 

namespace LorviTec
{
    /// <summary>
    /// Filled from the incoming SOAP header; its fields carry the caller's credentials for
    /// GetBooking.
    /// </summary>
    public class Authenticator : SoapHeader
    {
      public string Username;
      public string Password;
    }
   

    [WebService(Namespace = "http://www.booking-services.example",
             Name = "XML Gateway Online Booking",
             Description = "XML Gateway Bookings Services")]
    public class Schedules : System.Web.Services.WebService
    {
        /// <summary>
        /// authorise is assigned by the framework from the request header, because GetBooking's
        /// SoapHeader attribute names this field.
        /// </summary>
        public Authenticator authorise, tempAuthorise;
        private System.ComponentModel.IContainer components = null;
        public Schedules()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
        }
        #region Component Designer generated code

        //NOTE: The following procedure is required by the Web Services Designer
        //It can be modified using the Web Services Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    #endregion

        [WebMethod]
        public DataSet GetSchedule(String Location)
        {

            // The single ? is a positional OLE DB parameter, bound by the AddWithValue call below.
            string sqlStr = "Select * from Schedule Where Location like ?";

            string mapPath = Server.MapPath("Courses.MDB");

            string connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mapPath;

            OleDbConnection conn = new OleDbConnection();

            OleDbDataAdapter adapter = new OleDbDataAdapter(sqlStr, conn);
            // OLE DB binds by position, so the "?" name is ignored. A null Location becomes an
            // empty string, and any wildcards in Location reach the LIKE unchanged.
            adapter.SelectCommand.Parameters.AddWithValue("?", Location ?? string.Empty);

            DataSet ds = new DataSet();


            try
            {
                conn.ConnectionString = connString;

                conn.Open();

                ds.DataSetName = "Schedules";

                // The table is named "Schedule" inside a DataSet named "Schedules", and these
                // names appear in the returned XML.
                adapter.Fill(ds, "Schedule");

                
                return ds;

            }
            catch (Exception e)
            {
                // Any failure propagates to the caller once finally has closed the connection.
                throw e;
                
                
            }

            finally
            {
                // The filled DataSet needs no open connection, so closing here still leaves the
                // returned data usable.
                conn.Close();
            }


           


            
        }

        [WebMethod]
        [SoapHeader("authorise" , Required=true , Direction=SoapHeaderDirection.In)]
        public DataSet GetBooking(long CustomerID)
        {
           // this relationship statement that only gets bookings made by the identified customer
            string sqlStr = "Select Bookings.BookingID,Bookings.DelegatesNbr,Bookings.TotalPrice,Customers.Name,Schedule.Duration,Schedule.Location,Schedule.StartDate ";
            // Joins in the WHERE clause, so a booking appears only if its customer and schedule
            // rows both exist.
            sqlStr += "From Bookings,Customers,Schedule Where Customers.CustomerID = Bookings.CustomerID And Schedule.ScheduleID = Bookings.ScheduleID ";
            // CustomerID is appended as decimal text, so 42 gives "and Bookings.CustomerID = 42".
            sqlStr += "and  Bookings.CustomerID = " + CustomerID;

            string mapPath = Server.MapPath("Courses.MDB");

            string connString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mapPath;

            OleDbConnection conn = new OleDbConnection();

            OleDbDataAdapter adapter = new OleDbDataAdapter(sqlStr, conn);

            DataSet ds = new DataSet();


            try
            {
                // The credentials are checked before the connection is opened. Both checks give
                // the same message, so the client cannot tell which value failed.
                if (authorise.Username != WebConfigurationManager.AppSettings["Username"])
                    throw new SoapHeaderException("invalid user", SoapException.ClientFaultCode);

                if (authorise.Password != WebConfigurationManager.AppSettings["Password"])
                    throw new SoapHeaderException("invalid user", SoapException.ClientFaultCode);

                if (authorise.Username == WebConfigurationManager.AppSettings["Username"] && authorise.Password == WebConfigurationManager.AppSettings["Password"])
                {
                    conn.ConnectionString = connString;

                    conn.Open();

                    ds.DataSetName = "Bookings";

                    // The result is returned as table "Booking" inside DataSet "Bookings".
                    adapter.Fill(ds, "Booking");
                    return ds;
                }
                else
                    throw new SoapHeaderException("invalid user", SoapException.ClientFaultCode);
            
                

            }
            catch (Exception e)
            {
                // A SoapHeaderException from the checks above passes out unchanged and reaches the
                // client as a SOAP client fault.
                throw e;
                
                
            }

            finally
            {
                conn.Close();
            }


           


            
        }
    }
}
