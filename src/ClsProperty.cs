/*
 * Static values shared process-wide; the registration dialog reads ProductID and MachineID and
 * writes LicenseKey.
 */
namespace WinReg
{
    public static class ClsProperty
    {
        public static string LicenseKey { get; set; }
        public static string MachineID { get; set; }
        public static string ProductID { get; set; }
    }
}
