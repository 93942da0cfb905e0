/*
 * Sends requests to the licence server. Each public method packs its arguments into form fields
 * named after its parameters and hands them to Post with the server method's name. Post POSTs them
 * to the LicenseServer app setting plus that name and reads the XML reply into a new DataSet. No
 * state is kept between calls.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;

namespace WinReg
{
    public class ClsProcess
    {
        public DataSet Authentication(String UserID, String Password, String ProductID, String Option)
        {
            return Post("Authentication", new NameValueCollection { { "UserID", UserID }, { "Password", Password }, { "ProductID", ProductID }, { "Option", Option } });
        }

        /// <summary>
        /// Same request as the overload above, but without the Option field.
        /// </summary>
        public DataSet Authentication(String UserID, String Password, String ProductID)
        {
            return Post("Authentication", new NameValueCollection { { "UserID", UserID }, { "Password", Password }, { "ProductID", ProductID } });
        }

        public DataSet SendOTP(String OTP, String Token)
        {
            return Post("SendOTP", new NameValueCollection { { "OTP", OTP }, { "Token", Token } });
        }

        public DataSet GenerateKey(string MachineID, string LicenseNo, string Token)
        {
            return Post("GenerateKey", new NameValueCollection { { "MachineID", MachineID }, { "LicenseNo", LicenseNo }, { "Token", Token } });
        }

        private DataSet Post(string vMethod, NameValueCollection vFields)
        {
            using (WebClient vClient = new WebClient())
            {
                DataSet vResult = new DataSet();
                // The setting and the method name are joined with no separator, so the setting
                // must end with a slash. An HTTP error status, or a reply that is not DataSet XML,
                // throws instead of giving an empty DataSet.
                vResult.ReadXml(new MemoryStream(vClient.UploadValues(ConfigurationManager.AppSettings["LicenseServer"] + vMethod, vFields)));
                return vResult;
            }
        }
    }
}
