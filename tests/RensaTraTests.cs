/*
 * Starts the built program as its own Mono process and judges each case by whether it ends within
 * a time limit: running on past the limit is the normal state, and ending early means it quit on a
 * condition or after launching an update. The constructor copies the executable and two files it
 * needs into a fresh temp root. Registry keys are created there as Mono registry folders, and
 * Dispose deletes the whole root. ServeUpdate puts an update description and installer where a
 * DownloadServer can serve them. The tray-menu test instead loads the assembly in-process, in a
 * separate AppDomain, and drives its menu by reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// RensaTra.exe をそれぞれ専用の HOME（HKCU）と MONO_REGISTRY_PATH（HKLM）で Mono から起動し、終わり方を見る
    /// </summary>
    public sealed class RensaTraTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's registry, app folder and server files apart,
        /// as xUnit makes one instance per test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "rensatra-" + Guid.NewGuid().ToString("N"));
        private readonly string _appFolder;

        public RensaTraTests()
        {
            _appFolder = Path.Combine(_root, "app");
            Directory.CreateDirectory(_appFolder);
            foreach (string name in new[] { "RensaTra.exe", "System.Management.dll", "libuser32.so" })
            {
                // File.Copy throws if the program is not built to this output folder; the copies
                // let a test create or delete the Update folder beside the executable without
                // touching the build output.
                File.Copy(Path.Combine(TestSupport.RepoRoot, "RensaTra", "bin", "Debug", "net48", name), Path.Combine(_appFolder, name));
            }
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Mono のレジストリのキー（フォルダと values.xml）を作る
        /// </summary>
        private string CreateKey(string hive, string key, string valuesXml = "")
        {
            // HKLM keys go under root/machine, the MONO_REGISTRY_PATH, and HKCU keys under
            // root/home, the HOME; for example HKCU with Software\Test gives
            // root/home/.mono/registry/CurrentUser/software/test, lowercased and with slashes.
            string folder = Path.Combine(_root, hive == "HKLM" ? "machine/LocalMachine" : "home/.mono/registry/CurrentUser",
                key.ToLowerInvariant().Replace('\\', '/'));
            Directory.CreateDirectory(folder);
            // An empty valuesXml makes a key with no values; otherwise pass value elements with
            // name and type attributes.
            File.WriteAllText(Path.Combine(folder, "values.xml"), "<values>" + valuesXml + "</values>");
            return folder;
        }

        /// <summary>
        /// 起動し、timeout 以内に終わったかどうかを返す（終わらなければ終了させる）
        /// </summary>
        private bool EndsWithin(int timeout, string parentName = null)
        {
            string exe = Path.Combine(_appFolder, "RensaTra.exe");
            ProcessStartInfo startInfo;
            if (parentName == null)
            {
                startInfo = new ProcessStartInfo("mono", exe);
            }
            else
            {
                // 指定の名前の親プロセス（シェルのコピー）から起動する
                string parent = Path.Combine(_root, parentName);
                File.Copy("/bin/bash", parent);
                // The trailing exit keeps bash alive as the parent; with a single command bash may
                // replace itself with mono, and the program would see another parent.
                startInfo = new ProcessStartInfo(parent, "-c \"mono " + exe + "; exit $?\"");
            }
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = _appFolder;
            // These two variables decide where Mono looks for HKCU and HKLM, so the program sees
            // only keys made by CreateKey.
            startInfo.EnvironmentVariables["HOME"] = Path.Combine(_root, "home");
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_root, "machine");
            using (Process process = Process.Start(startInfo))
            {
                if (process.WaitForExit(timeout))
                {
                    return true;
                }
                // On timeout pkill -f matches the full executable path, which lies under this
                // test's own root, so only this run ends; killing the started process alone would
                // leave mono running when bash is the parent.
                Process.Start("pkill", "-f " + exe).WaitForExit();
                // This wait has no limit.
                process.WaitForExit();
                return false;
            }
        }

        private string ServeUpdate(string version)
        {
            string folder = Path.Combine(_root, "server");
            Directory.CreateDirectory(Path.Combine(folder, "pa"));
            // update.txt holds the offered version on its first line and the installer's file name
            // on its second, beside the installer copied from the setup program.
            File.WriteAllText(Path.Combine(folder, "pa", "update.txt"), version + "\nSetup.exe\n");
            File.Copy(TestSupport.SetupExe, Path.Combine(folder, "pa", "Setup.exe"));
            return folder;
        }

        private const string UpdateStatusKey = @"Software\BRILATRO\Page Assistant\UpdateStatus";

        [Fact]
        public void StartsAndStays_AfterClearingTheUpdateStatusAndFolder()
        {
            string statusKey = CreateKey("HKCU", UpdateStatusKey);
            Directory.CreateDirectory(Path.Combine(_appFolder, "Update"));

            // Running past 5 seconds is the expected result; by then the stored status key and the
            // Update folder must both be gone.
            Assert.False(EndsWithin(5000));
            Assert.False(Directory.Exists(statusKey));
            Assert.False(Directory.Exists(Path.Combine(_appFolder, "Update")));
        }

        [Fact]
        public void EndsAtOnce_WhenEStartCenterIsInstalled()
        {
            CreateKey("HKCU", @"Software\BRILATRO\ESTARTCenter");
            // Only the key's presence matters; it holds no values.
            Assert.True(EndsWithin(10000));
        }

        [Fact]
        public void EndsAtOnce_WhenOrganic()
        {
            // Organic is an int value of 1 under HKLM, in the values.xml form Mono reads.
            CreateKey("HKLM", @"Software\BRILATRO\ESTARTCenter\Coop", "<value name=\"Organic\" type=\"int\">1</value>");
            Assert.True(EndsWithin(10000));
        }

        [Fact]
        public void EndsAtOnce_WhileAProcessNamedEStartCenterRuns()
        {
            string eStartCenter = Path.Combine(_root, "EStartCenter");
            // A copy of sleep under that name gives a running process with the name the program
            // looks for; finally kills it even when the assertion fails, so it does not outlive
            // the test.
            File.Copy("/bin/sleep", eStartCenter);
            using (Process running = Process.Start(eStartCenter, "60"))
            {
                try
                {
                    Assert.True(EndsWithin(10000));
                }
                finally
                {
                    running.Kill();
                }
            }
        }

        [Fact]
        public void NewerVersion_DownloadsAndStartsTheInstallerAndEnds()
        {
            using (new DownloadServer(ServeUpdate("9.0.0.0")))
            {
                Assert.True(EndsWithin(10000));
            }
            Assert.True(File.Exists(Path.Combine(_appFolder, "Update", "Setup.exe")));
            Assert.True(Directory.Exists(Path.Combine(_root, "home/.mono/registry/CurrentUser", UpdateStatusKey.ToLowerInvariant().Replace('\\', '/'))));
        }

        [Fact]
        public void SameVersion_DoesNotUpdate()
        {
            using (new DownloadServer(ServeUpdate("1.0.0.0")))
            {
                Assert.False(EndsWithin(5000));
            }
            Assert.False(Directory.Exists(Path.Combine(_appFolder, "Update")));
        }

        [Fact]
        public void LaunchedByEStartCenter_SkipsTheUpdateCheck()
        {
            // Started from a parent with the center program's name and a newer version on offer,
            // it keeps running, leaves the stored status key in place unlike a plain start, and
            // downloads nothing.
            string statusKey = CreateKey("HKCU", UpdateStatusKey);
            using (new DownloadServer(ServeUpdate("9.0.0.0")))
            {
                Assert.False(EndsWithin(5000, "EStartCenter"));
            }
            Assert.True(Directory.Exists(statusKey));
            Assert.False(Directory.Exists(Path.Combine(_appFolder, "Update")));
        }

        [Fact]
        public void TrayMenu_OpensTheInformationWindow_AndEndsTheProgram()
        {
            // WinForms の状態（Mono の X11 ドライバ）が他のテストのフォームと混ざらないよう、別の AppDomain で動かす
            AppDomain domain = AppDomain.CreateDomain("RensaTra", null, AppDomain.CurrentDomain.SetupInformation);
            Exception error = null;
            // A background thread with a 10-second Join keeps a message loop that never ends from
            // hanging the test run; any exception is handed back through error.
            var thread = new Thread(() =>
            {
                try
                {
                    // DoCallBack must send the delegate into the other domain; RunTrayMenu is
                    // static and captures nothing, so that works.
                    domain.DoCallBack(RunTrayMenu);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(10000), "the message loop did not end");
            Assert.Null(error);
            // GetData reads the flag the callback set inside the other domain; a bool crosses the
            // boundary by value.
            Assert.Equal(true, domain.GetData("infoShown"));
        }

        private static void RunTrayMenu()
        {
            // Assembly.Load runs inside the new domain, so the program's static fields start fresh
            // there.
            Type program = Assembly.Load("RensaTra").GetType("RensaTra.Program");
            Func<string, FieldInfo> field = name => program.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            var infoForm = (Form)Activator.CreateInstance(program.Assembly.GetType("RensaTra.Info.InfoForm"), true);
            // The info form comes from its non-public constructor and is stored in infoDialog
            // before ShowNotifyIcon, so the test can check the same instance the menu shows.
            field("infoDialog").SetValue(null, infoForm);
            program.GetMethod("ShowNotifyIcon", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            ToolStripItemCollection items = ((NotifyIcon)field("notifyIcon").GetValue(null)).ContextMenuStrip.Items;

            EventHandler onIdle = null;
            // The handler removes itself first so it runs once, after the loop has started: the
            // first menu item must show the form, its only button must hide it, and the second
            // item must end the loop so Run returns.
            onIdle = (sender, e) =>
            {
                Application.Idle -= onIdle;
                items[0].PerformClick();
                bool shown = infoForm.Visible;
                infoForm.Controls.OfType<Button>().Single().PerformClick();
                AppDomain.CurrentDomain.SetData("infoShown", shown && !infoForm.Visible);
                items[1].PerformClick();
            };
            Application.Idle += onIdle;
            // MainApp is an ApplicationContext built through its non-public constructor; Run
            // blocks until that context ends.
            Application.Run((ApplicationContext)Activator.CreateInstance(program.Assembly.GetType("RensaTra.MainApp"), true));
        }
    }
}
