/*
 * Test helpers that put per-user state back to a known start and serve downloads over HTTP. Paths
 * are worked out once, from a repository root found by walking up from the test binary folder.
 * Reset clears a registry subtree and the sample app folder, then deletes the saved control file
 * and makes ControlFileManager reload it. DownloadServer runs Python's http.server on port 80 and
 * returns once a TCP connection succeeds. The assembly attribute runs tests one at a time, because
 * they share this registry, file and port state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using SeldaLor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// テスト共通: リポジトリのパス、初期化、制御ファイルの差し替え
    /// </summary>
    internal static class TestSupport
    {
        public static readonly string RepoRoot = FindRepoRoot();
        public static readonly string ServerFolder = Path.Combine(RepoRoot, "stubs", "server");
        public static readonly string SetupExe = Path.Combine(ServerFolder, "juc", "setup", "Setup.exe");
        /// <summary>
        /// Needs HOME to be set; if it is null, Path.Combine throws during static initialisation.
        /// </summary>
        public static readonly string SampleAppFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "SampleApp");

        /// <summary>
        /// レジストリ、制御ファイル、サンプルアプリを空にする
        /// </summary>
        public static void Reset()
        {
            // Passing false makes a missing key no error, so Reset can run on a clean machine.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\BRILATRO", false);
            if (Directory.Exists(SampleAppFolder))
            {
                Directory.Delete(SampleAppFolder, true);
            }
            UseControlFile(null);
        }

        /// <summary>
        /// サンプル制御ファイル（installerUrl があればインストーラーのURLを置き換える）
        /// </summary>
        public static string SampleControlXml(string installerUrl = null)
        {
            string xml = File.ReadAllText(Path.Combine(ServerFolder, "juc", "control.xml"));
            // Only exact matches of the template URL are replaced; if there are none, the XML
            // comes back unchanged.
            return installerUrl == null ? xml : xml.Replace("http://download.example/juc/setup/Setup.exe", installerUrl);
        }

        public static string SetupExeUrl => new Uri(SetupExe).AbsoluteUri;

        /// <summary>
        /// 保存済みの制御ファイルを置き換え（null なら削除）、ControlFileManager に読み直させる。
        /// サーバーがなければダウンロードに失敗し、保存済みのファイルが使われる。
        /// </summary>
        public static void UseControlFile(string xml)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Example Vendor", "EStartCenter", "control.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Delete does not throw on a missing file, so this works on first use; the folder
            // must exist first.
            File.Delete(path);
            if (xml != null)
            {
                File.WriteAllText(path, xml);
            }
            // Blocks until the reload ends, so the caller sees the new file right away.
            ControlFileManager.Instance.InitializeAsync().Wait();
        }

        public static void CreateSampleAppFile(string name)
        {
            Directory.CreateDirectory(SampleAppFolder);
            File.WriteAllText(Path.Combine(SampleAppFolder, name), "");
        }

        public static bool SampleAppFileExists(string name)
        {
            return File.Exists(Path.Combine(SampleAppFolder, name));
        }

        public static object GetField(object target, string name)
        {
            // Throws if the runtime type of target has no such field, because GetField then
            // returns null.
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
        }

        private static string FindRepoRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "EStartCenter.sln")))
            {
                // BaseDirectory ends with a separator; without trimming, GetDirectoryName would
                // return the same folder and the loop would never rise.
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return folder;
        }
    }

    /// <summary>
    /// 配布サーバーのスタンドイン（python3 -m http.server）を起動する。
    /// download.example は /etc/hosts でこのマシンを指す（README）。
    /// </summary>
    internal sealed class DownloadServer : IDisposable
    {
        private readonly Process _process;

        public DownloadServer(string folder)
        {
            var startInfo = new ProcessStartInfo("python3", "-m http.server 80 --bind 127.0.0.1 --directory \"" + folder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            _process = Process.Start(startInfo);
            // Draining both redirected streams stops full pipe buffers from stalling the server.
            _process.BeginErrorReadLine();
            _process.BeginOutputReadLine();
            // Up to 100 tries at 100 ms, about ten seconds, stopping early if Python exits, for
            // example when port 80 is taken.
            for (int i = 0; i < 100 && !_process.HasExited; i++)
            {
                try
                {
                    // Connects by host name, so this succeeds only when download.example resolves
                    // to this machine.
                    using (new TcpClient("download.example", 80))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            Dispose();
            throw new InvalidOperationException("download server did not start (is port 80 free?)");
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            // Waiting for exit frees port 80 before the next test starts another server.
            _process.WaitForExit();
        }
    }
}
