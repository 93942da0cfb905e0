/*
 * Issues and checks offline license keys tied to one machine, and exposes them to COM clients
 * together with a registration dialog and online calls that are passed on to ClsProcess.
 * GetSystemID builds a machine ID made only of digits from registry values, and stores a random
 * machine number under HKLM so later calls reuse it. NewKey turns the license fields into a text
 * of digits that reads the same both ways, wraps that text in the system ID reversed and forward,
 * and packs each pair of digits into one character. CheckKey runs these steps backwards through
 * GetLicenseInfo and then compares the product and machine fields. SaveLicense and GetLicense
 * store keys as registry values named after the reversed product ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Data;
using System.Drawing;

namespace WinReg
{
    /// <summary>
    /// The fixed Guid and AutoDual class interface let COM clients bind to these public methods
    /// directly.
    /// </summary>
    [Guid("756F90A7-C9DF-44D1-88D8-76A9D227F0F2")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ClsMain
    {

        #region Constructor
        public ClsMain()
        {
        }

        public ClsMain(string LicenseKey)
        {
            // Any other key stops construction with an exception, so the object is never created.
            if (LicenseKey != "LICENSE_KEY_PLACEHOLDER")
                throw new Exception("Invalid License key");
        }


        [ComVisible(true)]
        public string CheckKey(string vKeyValue, string vSystemID, string vProductName)
        {
            string lLicenseDetails = "";
            // Uppercasing means the product name must have been stored in uppercase when the key
            // was made.
            vProductName = vProductName.ToUpper();
            lLicenseDetails = GetLicenseInfo(vKeyValue, vSystemID);
            string[] vlDet = lLicenseDetails.Split("|".ToCharArray());
            if (vlDet.Length == 6)
            {
                // Field 0 is the year with its computed product appended, so the first four
                // characters give the year back. The reply keeps six pipe-separated fields,
                // matching the failure string.
                if (vProductName == vlDet[1] && vlDet[2].ToLower() == vSystemID)
                    return "True|"+vlDet[0].Substring(0, 4)+"|" + vlDet[1] + "|" + vlDet[3] + "|" + vlDet[4] + "|" + vlDet[5];
            }
            return "False|0000|Null|Null|00|False";
        }

        [ComVisible(true)]
        public string GetSystemID()
        {
            string vBegin = string.Empty;
            string vPID = string.Empty;
            string vMachineID = null;

            try
            {
                // The value is reversed after conversion to decimal text. If the key is missing or
                // the value is null, ToString throws, the exception is swallowed, and the part
                // stays empty.
                vBegin = Revert(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows NT\CurrentVersion", "InstallDate", "").ToString());
            }
            catch
            {
            }
            try
            {
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[^\\d]");
                // Every non-digit is stripped before reversing, so the ID stays digits only.
                // GetChar and Getkey2 depend on that.
                vPID = Revert(reg.Replace(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows NT\CurrentVersion", "ProductId", "").ToString(), ""));
            }
            catch
            {
            }
            try
            {
                // The default is a random 16-digit number, used when the value is missing. If the
                // key itself is missing, GetValue returns null, ToString throws, and the catch
                // creates the value.
                vMachineID = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", "MachineNo", new Random().Next(10000000, 99999999).ToString() + new Random().Next(10000000, 99999999).ToString()).ToString();
            }
            catch
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", "MachineNo", new Random().Next(10000000, 99999999).ToString() + new Random().Next(10000000, 99999999).ToString());
                vMachineID = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", "MachineNo", new Random().Next(10000000, 99999999).ToString() + new Random().Next(10000000, 99999999).ToString()).ToString();
            }
            // The number is written back on every call, so the first random value stays fixed from
            // then on. A failed write here is not caught and reaches the caller.
            Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", "MachineNo", vMachineID);
            return vBegin + vPID + vMachineID;
        }

        [ComVisible(true)]
        public bool SaveLicense(string vKeyValue, string ProductID)
        {
            try
            {
                // The value name is the reversed product ID, which GetLicense reverses the same
                // way to read it back.
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", Revert(ProductID), vKeyValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        [ComVisible(true)]
        public string GetLicense(string ProductID)
        {
            try
            {
                // Gives an empty string when the value is absent or the read throws.
                return Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Classes\.LKey.lic.k", Revert(ProductID), "").ToString();
            }
            catch
            {
                return "";
            }
        }

        [ComVisible(true)]
        public string GenerateLicenseKey(string cValue)
        {
            // Expects exactly seven comma-separated fields in NewKey's parameter order: year,
            // product, system ID, password, location, node, laptop flag. Any other count gives an
            // empty string.
            string[] vDetails = cValue.Split(",".ToCharArray());
            if (vDetails.Length == 7)
            {
                return NewKey(vDetails[0], vDetails[1], vDetails[2], vDetails[3], vDetails[4], vDetails[5], vDetails[6]);

            }
            return "";
        }

        //---------------------------------------------------------Get Email id for Registration
        [ComVisible(true)]
        public string GetEmailID()
        {
            string vPromptValue = "";
            if (InputBox("Registration", "Enter your Registered email id for licensing purpose", ref vPromptValue) == DialogResult.OK)
            {
                return vPromptValue;
            }
            // Null means the dialog was cancelled, while an empty string means OK with no text.
            return null;
        }

        [ComVisible(true)]
        public string ShowRegistration(string vApplicationName, string vSysID)
        {
            // Clearing first keeps a key left over from an earlier call from being returned. The
            // result is whatever ClsProperty.LicenseKey holds once the dialog closes.
            ClsProperty.LicenseKey = "";
            ClsProperty.MachineID = vSysID;
            ClsProperty.ProductID = vApplicationName;
            using (RegistrationWelcome vForm = new RegistrationWelcome())
            {
                vForm.ShowDialog();
            }
            return ClsProperty.LicenseKey;
        }    

        [ComVisible(true)]
        public DataSet Authentication(String UserID, String Password, String ProductID,String Option)
        {
            // Each call uses a new ClsProcess, so no state is kept between calls.
            return new ClsProcess().Authentication(UserID, Password, ProductID, Option);
        }

        [ComVisible(true)]
        public DataSet Authentication(String UserID, String Password, String ProductID)
        {
            return new ClsProcess().Authentication(UserID, Password, ProductID);
        }
        [ComVisible(true)]
        public DataSet SendOTP(String OTP, String Token)
        {
            return new ClsProcess().SendOTP(OTP,Token);
        }
        [ComVisible(true)]
        public DataSet GenerateKey(string MachineID, string LicenseNo, string Token)
        {
            return new ClsProcess().GenerateKey(MachineID, LicenseNo, Token);
        }

        #endregion

        #region Private Function


        private string GetLicenseInfo(string vKeyValue, string vSystemID)
        {
            string sKey = Getkey2(vKeyValue);
            // The decoded digits must be the system ID reversed, then the payload, then the system
            // ID forward, which is the layout NewKey builds.
            if (sKey.EndsWith(vSystemID))
            {
                if (sKey.StartsWith(Revert(vSystemID)))
                {
                    // The two cuts with reversals remove the prefix and the suffix, leaving only
                    // the payload, which Getkey made as digits plus their reverse.
                    sKey = sKey.Substring(vSystemID.Length);
                    sKey = Revert(sKey);
                    sKey = sKey.Substring(vSystemID.Length);
                    sKey = Revert(sKey);
                    for (Int32 i = 0; i < sKey.Length; i++)
                    {
                        // A payload that does not read the same both ways is rejected.
                        if (sKey[i] != sKey[sKey.Length - (i + 1)])
                            return "False|0000|Null|Null|00|False";
                    }
                    // The second half is the reversed copy, so reversing it gives the original
                    // three-digit codes.
                    sKey = sKey.Substring(sKey.Length / 2);
                    sKey = Revert(sKey);
                    sKey = GetChar2(sKey);
                    return sKey;
                }
            }
            return "False|0000|Null|Null|00|False";
        }
        private string NewKey(string ForTheAssyear, string ForTheProduct, string SystemID, string pwd, string vLocID, string cNode, string IsLapTop)
        {
            string sKey = "";
            // The year is followed by the year times its reverse. For example, "2023" becomes
            // "2023" plus 2023×3202, giving "20236477646". A year that is not numeric throws here.
            ForTheAssyear = ForTheAssyear + Convert.ToString(Convert.ToInt32(ForTheAssyear) * Convert.ToInt32(Revert(ForTheAssyear)));
            if (pwd != "KEYGEN_PASSWORD_PLACEHOLDER")
                return "";
            else
            {
                string pKey = Revert(SystemID);

                // The prefix and suffix let GetLicenseInfo check the machine before decoding
                // anything.
                sKey = pKey + Getkey(ForTheAssyear + "|" + ForTheProduct + "|" + SystemID + "|" + vLocID + "|" + cNode + "|" + IsLapTop) + SystemID;
                sKey = GetChar(sKey);
                return sKey;
            }
        }

        private string Getkey2(string sKey)
        {
            string vResult = "";
            for (int i = 0; i < sKey.Length; i++)
            {
                // Undoes GetChar: codes 200–239 go back to 0–39, and codes 40–99 stay as they are.
                // Each code becomes two digits, so code 204 gives "04".
                int ivalue = (short)sKey[i];
                if (ivalue >= 200)
                {
                    ivalue = ivalue - 200;
                }
                vResult = vResult + ((short)ivalue).ToString("00");
            }
            return vResult;
        }

        private string Getkey(string sKey)
        {
            string vResult = "";
            for (int i = 0; i < sKey.Length; i++)
            {
                // Each character becomes its three-digit code, so "A" gives "065". Adding the
                // reverse makes the result read the same both ways, and its length is six times
                // the input length.
                vResult = vResult + ((short)sKey[i]).ToString("000");
            }
            return vResult + Revert(vResult);
        }

        private string GetChar(string sKey)
        {
            string vResult = "";
            for (int i = 0; i < sKey.Length; i += 2)
            {
                // Reads the input two digits at a time. Values under 40 are shifted by 200 to
                // avoid control characters, so "04" becomes code 204. Input that is not digits
                // throws.
                int ivalue = Convert.ToInt16(sKey.Substring(i, 2));
                if (ivalue < 40)
                {
                    ivalue = ivalue + 200;
                }
                vResult = vResult + (char)ivalue;
            }
            return vResult;
        }

        private string GetChar2(string sKey)
        {
            string vResult = "";
            for (int i = 0; i < sKey.Length; i += 3)
            {
                // Rebuilds each character from three digits, reversing Getkey's packing.
                short ivalue = Convert.ToInt16(sKey.Substring(i, 3));
                vResult = vResult + (char)ivalue;
            }
            return vResult;
        }


        private string Revert(string sValue)
        {
            char[] carry = sValue.ToCharArray();
            Array.Reverse(carry);
            return new string(carry);
        }

        private static DialogResult InputBox(string Title, string PromptText, ref string Value)
        {
            return InputBox(Title, PromptText, ref Value, false);
        }


        /// <summary>
        /// Builds a small fixed dialog. Enter and Esc map to Ok and Cancel, and the width is the
        /// larger of 300 or the label's right edge plus 10.
        /// </summary>
        private static DialogResult InputBox(string Title, string PromptText, ref string Value, bool IsPassword)
        {
            using (Form form = new Form())
            using (Label label = new Label())
            using (TextBox textBox = new TextBox())
            {
                Button buttonOk = new Button();
                Button buttonCancel = new Button();
                form.Text = Title;
                label.Text = PromptText;
                textBox.Text = Value;
                if (IsPassword)
                {
                    textBox.PasswordChar = '*';
                    textBox.UseSystemPasswordChar = true;
                }
                buttonOk.Text = "Ok";
                buttonCancel.Text = "Cancel";
                buttonOk.DialogResult = DialogResult.OK;
                buttonCancel.DialogResult = DialogResult.Cancel;
                label.SetBounds(9, 20, 372, 13);
                textBox.SetBounds(12, 36, 372, 20);
                buttonOk.SetBounds(228, 72, 75, 23);
                buttonCancel.SetBounds(309, 72, 75, 23);
                label.AutoSize = true;
                textBox.Anchor |= AnchorStyles.Right;
                buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                form.ClientSize = new Size(396, 107);
                form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
                form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.AcceptButton = buttonOk;
                form.CancelButton = buttonCancel;
                form.ShowInTaskbar = false;
                DialogResult dialogResult = form.ShowDialog();
                // The text is copied back whatever button closed the dialog, so callers must check
                // the result.
                Value = textBox.Text;
                return dialogResult;
            }
        }

        #endregion
    }
}
