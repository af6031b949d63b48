/*
 * Acts as the host object that page script calls into: it reports version strings, answers
 * questions about product state, starts installs and updates, and performs a few window actions.
 * Window actions are marshalled onto the main form's thread with Invoke. Product checks and
 * installs are handed to SeldaLor types, using a TargetChecker created up front and a new
 * InstallController for each call. Every public method other than the constructor catches all
 * exceptions and answers with a failure value instead (false, 'Unknown' or -1), and empty target
 * IDs are rejected before any work.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using SeldaLor;

namespace E_START_CENTER
{
    /// <summary>
    /// WebView2にマウントするスクリプトオブジェクト。
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class WebView2ScriptingObject
    {
        /// <summary>
        /// The form passed in. It may be null, in which case the window actions do nothing.
        /// </summary>
        private Form1 _mainForm;
        /// <summary>
        /// Created in the constructor. IsInstalled recreates it if it is null, while CanRecommend
        /// and CanUpdate would land in their catch and return false.
        /// </summary>
        private SeldaLor.TargetChecker _targetChecker;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="mainForm">Form1のインスタンス。</param>
        public WebView2ScriptingObject(Form1 mainForm)
        {
            _mainForm = mainForm;
            _targetChecker = new SeldaLor.TargetChecker();
        }

        /// <summary>
        /// アプリケーションを終了する。
        /// </summary>
        public void CloseApplication()
        {
            try
            {
                // Invoke blocks until Application.Exit has run on the form's thread.
                _mainForm?.Invoke((Action)(() =>
                {
                    Application.Exit();
                }));
            }
            catch (System.Exception)
            {
                // エラーが発生した場合は無視
            }
        }

        /// <summary>
        /// アプリケーション移動を開始する。
        /// </summary>
        public void StartDragMove()
        {
            try
            {
                _mainForm?.Invoke((Action)(() =>
                {
                    // DragMoveWindow runs on the form's thread through Invoke.
                    _mainForm.DragMoveWindow();
                }));
            }
            catch (System.Exception)
            {
                // エラーが発生した場合は無視
            }
        }

        /// <summary>
        /// プロダクトバージョンを取得する。
        /// </summary>
        /// <returns>プロダクトバージョン。</returns>
        public string GetProductVersion()
        {
            // Reports the version of unins000.exe in the application folder. GetFileVersion
            // handles its own errors, so 'Unknown' can only come from building the path.
            try
            {
                // unins000.exe のバージョンを取得
                string productPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "unins000.exe");
                return GetFileVersion(productPath);
            }
            catch (System.Exception)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// ランタイムバージョンを取得する。
        /// </summary>
        /// <returns>ランタイムバージョン。</returns>
        public string GetRuntimeVersion()
        {
            // The same pattern for SeldaLor.dll, which GetFileVersion reads as a file version.
            try
            {
                // SeldaLor.dll（実行環境）のバージョンを取得
                string runtimePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeldaLor.dll");
                return GetFileVersion(runtimePath);
            }
            catch (System.Exception)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// ファイルのバージョンを取得する。
        /// </summary>
        /// <param name="filePath">バージョンを調べるファイルのパス。</param>
        /// <returns>バージョン値。</returns>
        private string GetFileVersion(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return "0.0.0.0";
                }

                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                
                // unins000.exeの場合はProductVersionを使用、それ以外はFileVersionを使用
                if (filePath.EndsWith("unins000.exe", StringComparison.OrdinalIgnoreCase))
                {
                    return versionInfo.ProductVersion ?? "0.0.0.0";
                }
                else
                {
                    // SeldaLor.dll等はFileVersionを使用
                    return versionInfo.FileVersion ?? "0.0.0.0";
                }
            }
            catch (System.Exception)
            {
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// ターゲットがインストールされているかチェック。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>インストール済みなら true。</returns>
        public bool IsInstalled(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                // TargetCheckerが未初期化の場合は再生成
                if (_targetChecker == null)
                {
                    // The checker is recreated on demand.
                    _targetChecker = new SeldaLor.TargetChecker();
                }

                return _targetChecker.IsInstalled(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ターゲットがおすすめ対象かチェック。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>おすすめ対象なら true。</returns>
        public bool CanRecommend(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                return _targetChecker.CanRecommend(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ターゲットが更新可能かチェック。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>更新可能なら true。</returns>
        public bool CanUpdate(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                return _targetChecker.CanUpdate(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ターゲットがインストール可能かチェック。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>インストール可能なら true。</returns>
        public bool CanInstall(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                // XMLドキュメントを直接取得
                XmlDocument xmlDoc = SeldaLor.ControlFileManager.Instance.GetXmlDocument();
                // The control XML is fetched from the ControlFileManager singleton on each call;
                // if there is no document, the answer is false.
                if (xmlDoc == null)
                {
                    return false;
                }

                SeldaLor.TargetXmlParser parser = new SeldaLor.TargetXmlParser(xmlDoc);
                // An ID with no matching target node in the document gives false.
                XmlNode targetNode = parser.GetTargetNode(targetId);
                
                if (targetNode == null)
                {
                    return false;
                }

                // インストール情報を取得
                XmlNodeList installInfoNodeList = parser.GetInstallInfoList(targetNode);
                
                // インストール情報が存在するか
                if (installInfoNodeList == null || installInfoNodeList.Count == 0)
                {
                    return false;
                }

                // True only means at least one install-info entry exists for the target; nothing
                // here checks whether it is already installed.
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ターゲットをインストール。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>成功なら true。</returns>
        public bool Install(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                // A fresh InstallController is created for each call.
                var installController = new SeldaLor.InstallController();
                return installController.Install(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// システムライセンスのユーザーとしてターゲットをインストール。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>成功なら true。</returns>
        public bool InstallAsSystem(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                // Form1 の InstallViaSeldaLor を呼び出す
                Form1 mainForm = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                // The form is looked up among the open forms instead of being taken from
                // _mainForm. The first Form1 found handles the install through InstallViaSeldaLor,
                // called on the current thread without Invoke. Only when no Form1 is open does a
                // new InstallController run InstallAsSystem directly.
                if (mainForm != null)
                {
                    return mainForm.InstallViaSeldaLor(targetId);
                }
                else
                {
                    // Form1 が見つからない場合は直接 SeldaLor を使用
                    var installController = new SeldaLor.InstallController();
                    return installController.InstallAsSystem(targetId);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ターゲットを更新。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>成功なら true。</returns>
        public bool Update(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                var installController = new SeldaLor.InstallController();
                return installController.Update(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// システムライセンスのユーザーとしてターゲットを更新。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>成功なら true。</returns>
        public bool UpdateAsSystem(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return false;
                }

                // Unlike InstallAsSystem, this always goes straight to a new InstallController and
                // never through the form.
                var installController = new SeldaLor.InstallController();
                // UpdateAsSystem メソッドを呼び出す
                return installController.UpdateAsSystem(targetId);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 管理工程実行を行う。
        /// </summary>
        /// <param name="procedureId">実行対象の工程ID。</param>
        /// <param name="parameter">引数。</param>
        /// <returns>実行結果コード（0:成功、-1:失敗）。</returns>
        public int ExecuteProcedure(int procedureId, object parameter)
        {
            try
            {
                // Maps procedure IDs to actions: 1 installs, 2 updates, 3 opens a URL and 4 opens
                // settings, and any other ID gives -1. The parameter is converted with ToString,
                // so a null parameter reaches the helper as null and yields -1; ID 4 ignores the
                // parameter.
                switch (procedureId)
                {
                    case 1: // ExecuteInstall
                        return ExecuteInstall(parameter?.ToString());
                    case 2: // ExecuteUpdate
                        return ExecuteUpdate(parameter?.ToString());
                    case 3: // OpenUrl
                        return OpenUrl(parameter?.ToString());
                    case 4: // OpenSetting
                        return OpenSettings();
                    default:
                        // 不明な工程ID
                        return -1;
                }
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// インストール処理を実行。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>実行結果コード。</returns>
        private int ExecuteInstall(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return -1;
                }

                var installController = new SeldaLor.InstallController();
                bool result = installController.Install(targetId);
                // Converts the controller's bool into the 0/-1 code used by ExecuteProcedure.
                return result ? 0 : -1;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 更新処理を実行。
        /// </summary>
        /// <param name="targetId">ターゲットID。</param>
        /// <returns>実行結果コード。</returns>
        private int ExecuteUpdate(string targetId)
        {
            try
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    return -1;
                }

                var installController = new SeldaLor.InstallController();
                bool result = installController.Update(targetId);
                // The same 0/-1 mapping as ExecuteInstall, applied to Update.
                return result ? 0 : -1;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// URLを開く。
        /// </summary>
        /// <param name="url">URL。</param>
        /// <returns>実行結果コード。</returns>
        private int OpenUrl(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return -1;
                }

                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return -1;
                }

                // The normalised AbsoluteUri is handed to Process.Start, and a failure to start
                // comes back as -1.
                Process.Start(uri.AbsoluteUri);
                return 0;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 設定画面を開く。
        /// </summary>
        /// <returns>実行結果コード。</returns>
        private int OpenSettings()
        {
            try
            {
                _mainForm?.Invoke((Action)(() =>
                {
                    _mainForm.ShowSettingsPage();
                }));
                // Returns 0 without checking anything, including when _mainForm is null and
                // nothing was invoked.
                return 0;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }
    }
}
