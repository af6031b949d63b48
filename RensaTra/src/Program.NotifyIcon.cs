/*
 * Builds the tray icon and its two-item menu. 情報 shows and focuses the shared infoDialog, which
 * must already exist by the time the item is clicked. 終了 hides the icon and ends the message loop.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RensaTra
{
    static partial class Program
    {
        /// <summary>
        /// タスクトレイにアイコンを表示（メニュー: 情報、終了）
        /// </summary>
        private static void ShowNotifyIcon()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("情報", null, (sender, e) =>
            {
                infoDialog.Show();
                infoDialog.Activate();
            });
            menu.Items.Add("終了", null, (sender, e) =>
            {
                // Hiding the icon before exiting removes it from the tray at once; otherwise it
                // can linger until the mouse passes over it.
                notifyIcon.Visible = false;
                Application.Exit();
            });

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.Text = Application.ProductName;
            notifyIcon.ContextMenuStrip = menu;
            notifyIcon.Visible = true;
        }
    }
}
