/*
 * Tests ClsMain through its public methods on the machine, storage and licence server of the test
 * run. They cover the system ID's format and stability, saving and reading keys, refusal of bad
 * keys and passwords, the shape of server replies, and the two dialogs. The dialog tests arm a
 * timer that finds the newly opened form, fills in its text boxes and clicks Ok or Cancel, so the
 * blocking call returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WinReg;
using Xunit;

public class ClsMainTests
{
    /// <summary>
    /// The exact string CheckKey gives for a refused key; its leading "False" is what
    /// example/Program.cs tests with StartsWith.
    /// </summary>
    const string Refused = "False|0000|Null|Null|00|False";
    readonly ClsMain winReg = new ClsMain();

    [Fact]
    public void GetSystemIDIsDigitsAndTheSameOnEveryCall()
    {
        string systemID = winReg.GetSystemID();
        Assert.Matches("^[0-9]{16,}$", systemID);
        Assert.Equal(systemID, winReg.GetSystemID());
    }

    [Fact]
    public void SaveLicenseKeepsTheKeyForGetLicense()
    {
        Assert.True(winReg.SaveLicense("KEY-123", "TESTAPP"));
        Assert.Equal("KEY-123", winReg.GetLicense("TESTAPP"));
        // A fresh GUID makes the product name one that was never saved, and that must give an
        // empty string rather than null.
        Assert.Equal("", winReg.GetLicense("NEVERSAVED" + Guid.NewGuid().ToString("N")));
    }

    [Fact]
    public void CheckKeyRefusesWhatIsNoKeyForThisSystem()
    {
        string systemID = winReg.GetSystemID();
        Assert.Equal(Refused, winReg.CheckKey("", systemID, "MYAPP"));
        Assert.Equal(Refused, winReg.CheckKey("not a key", systemID, "MYAPP"));
    }

    [Fact]
    public void LicenceChecksRefuseWrongPasswordAndKey()
    {
        Assert.Equal("", winReg.GenerateLicenseKey("2026,MYAPP,1234,wrong,1,01,False"));
        Assert.Equal("", winReg.GenerateLicenseKey("2026,MYAPP,1234"));
        Assert.Equal("Invalid License key", Assert.Throws<Exception>(() => new ClsMain("wrong")).Message);
    }

    [Fact]
    public void LicenseServerCallsComeBackWithTheStandInsRefusal()
    {
        var replies = new[]
        {
            Tuple.Create("Authentication", winReg.Authentication("user", "wrong", "MYAPP", "1")),
            Tuple.Create("Authentication", winReg.Authentication("user", "wrong", "MYAPP")),
            Tuple.Create("SendOTP", winReg.SendOTP("000000", "token")),
            Tuple.Create("GenerateKey", winReg.GenerateKey("1234", "1", "token")),
        };
        foreach (var reply in replies)
        {
            DataRow row = reply.Item2.Tables["Result"].Rows[0];
            Assert.Equal("False", row["Status"]);
            // The server in stubs/LicenseServer builds the message from the last URL segment, so
            // this prefix proves each call reached its own endpoint.
            Assert.StartsWith(reply.Item1 + " ", (string)row["Message"]);
        }
    }
}

// Every dialog test stays in this class, so that no two dialogs are open at once.
public class DialogTests
{
    readonly ClsMain winReg = new ClsMain();

    // Acts on the dialog that the next call opens, from a WinForms timer of its message loop.
    static void OnDialog(Action<Form> act)
    {
        // A WinForms timer ticks only while this thread pumps messages, which here is inside the
        // dialog's own modal loop. Ticks before the form exists return early.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (sender, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (form == null)
                return;
            // Disposed before acting, so the action runs once and a later dialog is not caught by
            // a leftover tick.
            timer.Dispose();
            act(form);
        };
        timer.Start();
    }

    static TextBox[] TextBoxes(Form form)
    {
        // Returned in Controls order; for RegistrationWelcome, [0] is the read-only system ID and
        // [1] is the licence key box.
        return form.Controls.OfType<TextBox>().ToArray();
    }

    [Fact]
    public void GetEmailIDGivesTheTextOnOkAndNullOnCancel()
    {
        OnDialog(form => { TextBoxes(form)[0].Text = "me@example.com"; form.AcceptButton.PerformClick(); });
        Assert.Equal("me@example.com", winReg.GetEmailID());
        OnDialog(form => { TextBoxes(form)[0].Text = "typed"; form.CancelButton.PerformClick(); });
        Assert.Null(winReg.GetEmailID());
    }

    [Fact]
    public void ShowRegistrationShowsTheSystemIDAndGivesTheKeyOnOk()
    {
        string shown = null;
        OnDialog(form => { shown = TextBoxes(form)[0].Text; TextBoxes(form)[1].Text = "KEY-123"; form.AcceptButton.PerformClick(); });
        Assert.Equal("KEY-123", winReg.ShowRegistration("MYAPP", "1234"));
        Assert.Equal("1234", shown);
        OnDialog(form => { TextBoxes(form)[1].Text = "KEY-123"; form.CancelButton.PerformClick(); });
        // Unlike GetEmailID, which gives null on Cancel, a cancelled registration gives an empty
        // string.
        Assert.Equal("", winReg.ShowRegistration("MYAPP", "1234"));
    }
}
