/*
 * Builds the registration dialog in code. The constructor reads ProductID and MachineID from
 * ClsProperty, so the caller must set them before creating the form. Ok (or Enter, through
 * AcceptButton) copies the typed key into ClsProperty.LicenseKey and closes with DialogResult.OK.
 * Cancel (or Escape) closes with DialogResult.Cancel and does not touch LicenseKey, so the caller
 * reads LicenseKey only after an OK result.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WinReg
{
    public class RegistrationWelcome : Form
    {
        public RegistrationWelcome()
        {
            Label labelWelcome = new Label();
            Label labelMachineID = new Label();
            TextBox textBoxMachineID = new TextBox();
            Label labelLicenseKey = new Label();
            TextBox textBoxLicenseKey = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();
            Text = "Registration";
            labelWelcome.Text = "Welcome to the registration of " + ClsProperty.ProductID;
            labelMachineID.Text = "Your System ID: send it to get your License key";
            textBoxMachineID.Text = ClsProperty.MachineID;
            // Read-only so the ID can be selected and copied but not edited.
            textBoxMachineID.ReadOnly = true;
            labelLicenseKey.Text = "Enter the License key that you received";
            buttonOk.Text = "Ok";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;
            // The key is copied as typed, untrimmed and possibly empty, before the button's
            // DialogResult closes the modal form.
            buttonOk.Click += (sender, e) => ClsProperty.LicenseKey = textBoxLicenseKey.Text;
            labelWelcome.SetBounds(9, 20, 372, 13);
            labelMachineID.SetBounds(9, 46, 372, 13);
            textBoxMachineID.SetBounds(12, 62, 372, 20);
            labelLicenseKey.SetBounds(9, 92, 372, 13);
            textBoxLicenseKey.SetBounds(12, 108, 372, 20);
            buttonOk.SetBounds(228, 144, 75, 23);
            buttonCancel.SetBounds(309, 144, 75, 23);
            labelWelcome.AutoSize = true;
            labelMachineID.AutoSize = true;
            labelLicenseKey.AutoSize = true;
            // Sized to fit the buttons with a 12-pixel margin: Cancel ends at 309 + 75 = 384, plus
            // 12 gives 396 wide; the buttons end at 144 + 23 = 167, plus 12 gives 179 high.
            ClientSize = new Size(396, 179);
            Controls.AddRange(new Control[] { labelWelcome, labelMachineID, textBoxMachineID, labelLicenseKey, textBoxLicenseKey, buttonOk, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ShowInTaskbar = false;
        }
    }
}
