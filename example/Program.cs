/*
 * Checks the licence of the product named by the first argument against this machine's system ID.
 * A failed check opens the registration dialog, and a key that then passes is saved.
 */
using System;
using WinReg;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string product = args[0];
        ClsMain winReg = new ClsMain();
        string systemID = winReg.GetSystemID();
        Console.WriteLine("System ID: " + systemID);
        string key = winReg.GetLicense(product);
        string check = winReg.CheckKey(key, systemID, product);
        if (check.StartsWith("False"))
        {
            key = winReg.ShowRegistration(product, systemID);
            check = winReg.CheckKey(key, systemID, product);
            if (check.StartsWith("True"))
                winReg.SaveLicense(key, product);
        }
        Console.WriteLine("CheckKey: " + check);
    }
}
