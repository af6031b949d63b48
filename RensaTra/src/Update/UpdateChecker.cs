/*
 * Updates this program itself. It downloads a text file and compares its first line with the
 * running assembly's version. When the server version is newer, it downloads the installer named
 * on the second line into the Update folder beside the exe, records it in HKCU and starts it. Any
 * exception, whether from the network, parsing or file access, yields false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace RensaTra.Update
{
    /// <summary>
    /// 更新チェック
    /// </summary>
    internal static class UpdateChecker
    {
        /// <summary>
        /// HKCU key that records the pending update's Version and Installer path.
        /// </summary>
        private const string UpdateStatusKey = @"Software\BRILATRO\Page Assistant\UpdateStatus";

        /// <summary>
        /// 更新サーバーに最新版を問い合わせ、実行中より新しければインストーラーを
        /// アップデートフォルダにダウンロードして起動する
        /// </summary>
        /// <returns>インストーラーを起動した場合は true。更新なし、または失敗した場合は false</returns>
        public static async Task<bool> CheckUpdateAsync()
        {
            try
            {
                var updateUri = new Uri(Settings.UpdateUrl);
                string[] answer;
                using (var client = new WebClient())
                {
                    // Splitting on both CR and LF, with empty entries removed, accepts either line
                    // ending and skips blank lines. For example, "2.1.0\r\n\r\nsetup.exe" gives
                    // ["2.1.0", "setup.exe"]. A reply with fewer than two lines throws at
                    // answer[1], and the catch turns that into false.
                    answer = (await client.DownloadStringTaskAsync(updateUri)).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }

                var latestVersion = new Version(answer[0].Trim());
                if (latestVersion <= Assembly.GetExecutingAssembly().GetName().Version)
                {
                    return false;
                }

                // インストーラーのURLは問い合わせ先からの相対でもよい
                var installerUri = new Uri(updateUri, answer[1].Trim());
                string updateFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.UpdateTempFolder);
                // LocalPath leaves out any query string, so ".../pa/setup_2.1.exe?x=1" is saved as
                // setup_2.1.exe.
                string installerPath = Path.Combine(updateFolder, Path.GetFileName(installerUri.LocalPath));
                Directory.CreateDirectory(updateFolder);
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(installerUri, installerPath);
                }

                // 次回起動時に Program.ClearUpdateStatus が削除する
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(UpdateStatusKey))
                {
                    key.SetValue("Version", latestVersion.ToString());
                    key.SetValue("Installer", installerPath);
                }

                // The process handle is released at once; the installer keeps running and this
                // method does not wait for it.
                Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = false }).Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
