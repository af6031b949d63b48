/*
 * Starts the application after a chain of launch checks. The parent process is read through WMI
 * first, because every later branch depends on whether the program was launched by the EC process.
 * A standalone launch exits if a certain registry key exists, clears leftover update state and
 * exits if the update check returns true. Every launch then exits on the Organic flag, on a second
 * instance, or when running standalone while the EC process is running. Otherwise it sets up DPI
 * and visual styles and runs MainApp until it closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaTra.Config;
using RensaTra.Info;
using RensaTra.Registry;
using RensaTra.Update;

namespace RensaTra
{
    static partial class Program
    {
        /// <summary>
        /// Held in a static field so the named mutex stays referenced and owned for the whole
        /// message loop.
        /// </summary>
        private static System.Threading.Mutex mutex;
        private static InfoForm infoDialog;
        private static NotifyIcon notifyIcon;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [STAThread]
        static void Main()
        {
            // ECから起動されたかどうかを判定
            ECConfig.IsLaunchedByEC = IsLaunchedByECProcess();

            // Page Assistant 単体で起動された場合は更新チェック
            if (!ECConfig.IsLaunchedByEC)
            {
                // ESTARTCenterがインストールされている場合は処理を中断
                if (RegHelper.HasKey("HKCU", @"Software\BRILATRO\ESTARTCenter"))
                {
                    return;
                }

                // 起動開始時にUpdateStatusとアップデートフォルダを削除
                ClearUpdateStatus();

                // 更新があれば処理を中断
                bool updateResult = Task.Run(async () => await UpdateChecker.CheckUpdateAsync()).Result;
                if (updateResult)
                {
                    return;
                }
            }

            // オーガニックなら起動しない
            if (RegHelper.Get<int>("HKLM", @"Software\BRILATRO\ESTARTCenter\Coop", "Organic") == 1)
            {
                return;
            }

            // 多重起動防止
            bool createdNew;
            // The mutex is created already owned; createdNew is false when another process holds
            // this name, so that instance keeps running and this one exits.
            mutex = new System.Threading.Mutex(true, "RensaTra_SingleInstance", out createdNew);
            if (!createdNew)
            {
                return;
            }

            // ECが起動中か確認
            Process[] processes = Process.GetProcessesByName(Settings.ECProcessName);
            bool isECStart = false;
            if (processes != null && processes.Length > 0)
            {
                isECStart = true;
            }

            // A standalone launch gives way to a running EC process, while a launch by EC
            // continues.
            if (isECStart && !ECConfig.IsLaunchedByEC)
            {
                return;
            }

            // Major version 6 corresponds to Windows Vista, the first version that provides
            // SetProcessDPIAware.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                SetProcessDPIAware();
            }

            // ビジュアルスタイルを有効化
            Application.EnableVisualStyles();

            // GDIレンダリングを使用
            Application.SetCompatibleTextRenderingDefault(false);

            // The info form and tray icon exist only for standalone launches.
            if (!ECConfig.IsLaunchedByEC)
            {
                infoDialog = new InfoForm();
                ShowNotifyIcon();
            }

            Application.Run(new MainApp());

            // ミューテックス解放
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// 起動処理の先頭で、UpdateStatusとアップデートフォルダを削除
        /// </summary>
        private static void ClearUpdateStatus()
        {
            // Any failure removing the key or folder is swallowed, so startup never stops here.
            try
            {
                // UpdateStatus をレジストリから削除
                if (RegHelper.HasKey("HKCU", @"Software\BRILATRO\Page Assistant\UpdateStatus"))
                {
                    RegHelper.DeleteKey("HKCU", @"Software\BRILATRO\Page Assistant\UpdateStatus");
                }

                // アップデートフォルダを削除
                string updateTempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.UpdateTempFolder);
                if (Directory.Exists(updateTempPath))
                {
                    // Passing true removes the folder together with all of its contents.
                    Directory.Delete(updateTempPath, true);
                }
            }
            catch (Exception)
            {
                // 失敗しても起動処理を続行する
            }
        }

        /// <summary>
        /// 親プロセスをチェックしてECから起動されたか判定
        /// </summary>
        private static bool IsLaunchedByECProcess()
        {
            try
            {
                int currentProcessId = Process.GetCurrentProcess().Id;
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = " + currentProcessId))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // WMI returns ParentProcessId as a uint, so it is unboxed as uint before
                        // converting to int.
                        int parentId = (int)(uint)obj["ParentProcessId"];
                        // Throws if the parent has already exited; the catch below then treats the
                        // launch as not from EC.
                        Process parent = Process.GetProcessById(parentId);
                        if (parent.ProcessName.Equals(Settings.ECProcessName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // 判定失敗時は EC 起動ではないと判断
            }
            // Also returned when the query matches no process.
            return false;
        }
    }
}
