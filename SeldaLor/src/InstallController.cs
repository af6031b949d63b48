/*
 * Installs or updates a target as the control file says. Each public method picks an info element
 * (InstallInfo or UpdateInfo) and an argument child (Arguments or SystemArguments) and passes them
 * to Run. Run takes the first info whose conditions hold, downloads its Url into a new temporary
 * folder and starts it with those arguments. It then blocks until the installer exits and deletes
 * the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;

namespace SeldaLor
{
    /// <summary>
    /// 制御ファイルに従ってインストーラーを取得・実行するクラス
    /// </summary>
    public class InstallController
    {
        /// <summary>
        /// 条件が満たされる最初の InstallInfo でインストール
        /// </summary>
        public bool Install(string targetId)
        {
            return Run(targetId, "InstallInfo", "Arguments");
        }

        /// <summary>
        /// 条件が満たされる最初の UpdateInfo で更新
        /// </summary>
        public bool Update(string targetId)
        {
            return Run(targetId, "UpdateInfo", "Arguments");
        }

        /// <summary>
        /// システム用の引数（SystemArguments）でインストール
        /// </summary>
        public bool InstallAsSystem(string targetId)
        {
            return Run(targetId, "InstallInfo", "SystemArguments");
        }

        /// <summary>
        /// システム用の引数（SystemArguments）で更新
        /// </summary>
        public bool UpdateAsSystem(string targetId)
        {
            return Run(targetId, "UpdateInfo", "SystemArguments");
        }

        /// <summary>
        /// インストーラーを一時フォルダにダウンロードして実行し、終了を待つ
        /// </summary>
        /// <returns>終了コードが 0 なら true。対象がない、ダウンロードや実行に失敗した場合は false</returns>
        private static bool Run(string targetId, string infoName, string argumentsName)
        {
            XmlDocument document = ControlFileManager.Instance.GetXmlDocument();
            if (document == null)
            {
                return false;
            }

            var parser = new TargetXmlParser(document);
            XmlNode target = parser.GetTargetNode(targetId);
            // Short-circuits so that GetFirstMatchingInfo is never called with a null target.
            XmlNode info = target == null ? null : parser.GetFirstMatchingInfo(target, infoName);
            if (info == null)
            {
                return false;
            }

            // A random folder name gives each run its own folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Directory.CreateDirectory(folder);
                // A missing Url element makes new Uri(null) throw, and a relative Url throws as
                // well. Both end as false, and the folder is still deleted.
                var url = new Uri(parser.GetInfoValue(info, "Url"));
                string installerPath = Path.Combine(folder, Path.GetFileName(url.LocalPath));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, installerPath);
                }

                // When the argument element is missing, the installer starts with an empty command
                // line.
                var startInfo = new ProcessStartInfo(installerPath, parser.GetInfoValue(info, argumentsName) ?? "")
                {
                    UseShellExecute = false
                };
                using (Process process = Process.Start(startInfo))
                {
                    // This blocks the calling thread until the installer exits. Only exit code 0
                    // counts as success.
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The nested try keeps a failed delete, such as a file still in use, from throwing
                // out of finally and replacing the return value.
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (Exception)
                {
                    // 一時フォルダの削除失敗は無視
                }
            }
        }
    }
}
