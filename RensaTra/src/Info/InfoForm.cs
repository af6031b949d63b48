/*
 * A fixed-size dialog, centred on screen, that shows the product name and version from
 * Application, with one button that hides it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RensaTra.Info
{
    /// <summary>
    /// 情報ウィンドウ（製品名とバージョン）
    /// </summary>
    internal class InfoForm : Form
    {
        public InfoForm()
        {
            this.Text = Application.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(320, 110);

            var label = new Label();
            label.Text = Application.ProductName + "\r\nVersion " + Application.ProductVersion;
            label.Location = new Point(20, 15);
            label.AutoSize = true;
            this.Controls.Add(label);

            // 閉じるボタン（隠すだけなので、トレイのメニューから再び開ける）
            var closeButton = new Button();
            closeButton.Text = "閉じる";
            closeButton.Location = new Point(225, 70);
            // Hiding keeps the form alive. Closing a form shown with Show disposes it, and a later
            // Show from the tray menu would then throw ObjectDisposedException.
            closeButton.Click += (sender, e) => this.Hide();
            this.Controls.Add(closeButton);
            // Pressing Enter triggers the button, so the key also hides the dialog.
            this.AcceptButton = closeButton;
        }
    }
}
