/*
 * Hosts a WebView2 browser that fills this control and keeps navigation inside the site it first
 * loaded. The constructor starts asynchronous set-up that builds a browser environment with a
 * writable user data folder, applies settings and hooks events, and only then sets _isInitialized.
 * SetObjectForScriptingAsync and NavigateAsync poll that flag for up to five seconds. The first
 * URL passed to NavigateAsync becomes the reference for IsAllowedDomain. OnNavigationStarting lets
 * that host, its subdomains and file URLs through, and hands any other http or https target to
 * ExternalNavigating, whose handler may cancel it. Pop-up requests for web URLs go to the system
 * shell, and successful page loads are relayed as NavigationCompleted.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace E_START_CENTER
{
    /// <summary>
    /// WebView2コントロールのラッパークラス。
    /// </summary>
    public class ExtendedWebView2 : UserControl
    {
        /// <summary>
        /// Created in InitializeWebView and released in Dispose, after which it is null.
        /// </summary>
        private WebView2 _webView;
        /// <summary>
        /// Set only after the core browser is ready and its handlers are attached. It stays false
        /// if set-up fails.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Holds the first URL navigated to, after a local path has been turned into a file URL. It
        /// is never replaced, so later navigations do not change which host is allowed.
        /// </summary>
        private string _initialUrl;

        /// <summary>
        /// 外部ナビゲーション要求イベント。
        /// ホワイトリスト以外のドメインへのナビゲーション要求時に発生します。
        /// </summary>
        public event EventHandler<WebView2NavigatingEventArgs> ExternalNavigating;
        
        /// <summary>
        /// ナビゲーション完了イベント。
        /// </summary>
        public event EventHandler NavigationCompleted;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ExtendedWebView2()
        {
            // The async method runs synchronously only until its first await, so the constructor
            // returns while set-up is still pending.
            InitializeWebView();
        }

        /// <summary>
        /// WebView2コントロールを初期化する。
        /// </summary>
        private async void InitializeWebView()
        {
            // As an async void method, its exceptions cannot reach a caller, so every failure is
            // caught here and leaves _isInitialized false.
            try
            {
                // WebView2コントロールを作成
                _webView = new WebView2();
                _webView.Dock = DockStyle.Fill;
                // The browser is added to the control before its core is created.
                this.Controls.Add(_webView);

                // WebView2の初期化
                var env = await CreateCoreWebView2EnvironmentAsync();
                // CoreWebView2 is null until this completes, and the settings and handlers below
                // depend on it.
                await _webView.EnsureCoreWebView2Async(env);

                // WebView2の設定
                _webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = true;
                _webView.CoreWebView2.Settings.AreDevToolsEnabled = true;
                _webView.CoreWebView2.Settings.IsScriptEnabled = true;
                // Developer tools stay available while the built-in right-click menu is turned
                // off.
                _webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

                // イベントハンドラの登録
                _webView.CoreWebView2.NavigationStarting += OnNavigationStarting;
                _webView.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
                _webView.CoreWebView2.NavigationCompleted += OnNavigationCompleted;

                // Set last so that a waiting caller never sees a browser without its navigation
                // handlers.
                _isInitialized = true;
            }
            catch (System.Exception)
            {
                // 初期化に失敗した場合
                _isInitialized = false;
            }
        }

        /// <summary>
        /// WebView2環境を作成する。
        /// </summary>
        private async Task<CoreWebView2Environment> CreateCoreWebView2EnvironmentAsync()
        {
            // Any failure in creating the folder, the write test or creating the environment falls
            // through to a second attempt with a folder under the system temp path. If that also
            // fails, the exception from the second attempt propagates to InitializeWebView.
            try
            {
                // User Data Folderをローカルアプリケーションデータフォルダに設定
                // プログラムファイルフォルダには書き込みできないため、ローカルアプリケーションデータフォルダに設定
                string userDataFolder = GetUserDataFolder();

                // User Data Folderが存在しない場合は作成
                if (!Directory.Exists(userDataFolder))
                {
                    Directory.CreateDirectory(userDataFolder);
                    System.Diagnostics.Debug.WriteLine($"WebView2: User Data Folderを作成しました: {userDataFolder}");
                }

                // アクセス可能かテスト
                string testFile = Path.Combine(userDataFolder, "test.txt");
                // Writing and deleting a probe file proves the folder is writable before the
                // browser is pointed at it. A folder that cannot be written to therefore switches
                // to the temp fallback instead of failing later.
                File.WriteAllText(testFile, "test");
                File.Delete(testFile);
                System.Diagnostics.Debug.WriteLine($"WebView2: User Data Folderへの書き込みテストに成功しました");

                // デフォルトのRuntime検索を使用
                // WebView2 Runtimeがシステムにインストールされている必要があります
                return await CoreWebView2Environment.CreateAsync(null, userDataFolder);
            }
            catch (System.Exception ex)
            {
                // User Data Folderが使えない場合は、一時フォルダを使用
                System.Diagnostics.Debug.WriteLine($"WebView2: ユーザーデータフォルダの処理に失敗しました: {ex.Message}");
                System.Diagnostics.Debug.WriteLine($"WebView2: 一時フォルダを使用します");
                
                try
                {
                    string tempUserDataFolder = Path.Combine(Path.GetTempPath(), "EStartCenter_WebView2");
                    if (!Directory.Exists(tempUserDataFolder))
                    {
                        Directory.CreateDirectory(tempUserDataFolder);
                    }
                    
                    // A null browser folder makes WebView2 look up the installed runtime.
                    return await CoreWebView2Environment.CreateAsync(null, tempUserDataFolder);
                }
                catch (System.Exception tempEx)
                {
                    // すべての方法が失敗した場合は再スロー
                    System.Diagnostics.Debug.WriteLine($"WebView2: 一時フォルダも使用できません: {tempEx.Message}");
                    // Rethrows the temp-folder error, not the first one.
                    throw;
                }
            }
        }

        /// <summary>
        /// ユーザーデータフォルダのパスを取得する。
        /// </summary>
        private string GetUserDataFolder()
        {
            // ローカルアプリケーションデータフォルダに保存
            string baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Resolves to a fixed vendor and product subfolder under the current user's local
            // application data folder.
            return Path.Combine(baseFolder, "Example Vendor", "EStartCenter", "WebView2");
        }

        /// <summary>
        /// WebView2 Runtimeの診断情報を取得する。
        /// </summary>
        private string GetWebView2RuntimeInfo()
        {
            // Builds a multi-line diagnostic report in three parts: the runtime version from the
            // registry, a listing of the per-user runtime folder, and the bitness and architecture
            // of the OS and the process. Any exception replaces the whole report with a single
            // failure line.
            try
            {
                System.Text.StringBuilder info = new System.Text.StringBuilder();

                // 1. レジストリからバージョン情報を取得
                string[] registryPaths = new[]
                {
                    @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}",  // 64bit
                    @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"  // 32bit
                };

                bool registryFound = false;
                // The 64-bit registry path is tried before the WOW6432Node path. The first key
                // with a non-empty 'pv' value is reported, and the loop stops there.
                foreach (string regPath in registryPaths)
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath))
                    {
                        if (key != null)
                        {
                            string version = key.GetValue("pv") as string;
                            if (!string.IsNullOrEmpty(version))
                            {
                                info.Append("? WebView2 Runtime インストール済み\n");
                                info.Append($"   バージョン: {version}\n");
                                info.Append($"   レジストリパス: HKLM\\{regPath}\n");
                                registryFound = true;
                                break;
                            }
                        }
                    }
                }

                // When neither key yields a version, both probed paths are listed.
                if (!registryFound)
                {
                    info.Append("? WebView2 Runtime が見つかりません\n");
                    info.Append("   確認したレジストリパス:\n");
                    foreach (string regPath in registryPaths)
                    {
                        info.Append($"   - HKLM\\{regPath}\n");
                    }
                }

                // 2. ローカルパスを確認
                string localAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string runtimePath = Path.Combine(localAppData, "Microsoft", "EdgeWebView", "Application");
                
                info.Append("\n");
                info.Append("ローカルパス確認:\n");
                info.Append($"   {runtimePath}\n");
                if (Directory.Exists(runtimePath))
                {
                    // Reports how many subfolders exist and then lists each one by name.
                    string[] versions = Directory.GetDirectories(runtimePath);
                    info.Append($"   ? フォルダ存在 (バージョンフォルダ数: {versions.Length})\n");
                    if (versions.Length > 0)
                    {
                        foreach (string ver in versions)
                        {
                            info.Append($"     - {Path.GetFileName(ver)}\n");
                        }
                    }
                }
                else
                {
                    info.Append("   ? フォルダが存在しません\n");
                }

                // 3. システム情報
                info.Append("\n");
                info.Append("システム情報:\n");
                info.Append($"   64bit OS: {System.Environment.Is64BitOperatingSystem}\n");
                info.Append($"   64bit Process: {System.Environment.Is64BitProcess}\n");
                info.Append($"   プロセッサ: {System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture}\n");

                return info.ToString();
            }
            catch (System.Exception ex)
            {
                return $"診断情報の取得に失敗: {ex.Message}";
            }
        }

        /// <summary>
        /// スクリプトオブジェクトをWebView2に設定する。
        /// </summary>
        public async Task SetObjectForScriptingAsync(object scriptObject)
        {
            // 初期化を待つ（最大5秒）
            if (!_isInitialized)
            {
                // Polls every 100 ms, at most 50 times, which is about five seconds. If set-up is
                // still not done, the object is silently left unregistered.
                for (int retries = 50; !_isInitialized && retries > 0; retries--)
                {
                    await Task.Delay(100);
                }
            }
            
            if (_isInitialized && _webView?.CoreWebView2 != null)
            {
                try
                {
                    // Registering under the name 'external' makes the object reachable from page
                    // script as chrome.webview.hostObjects.external. Registration errors are
                    // swallowed.
                    _webView.CoreWebView2.AddHostObjectToScript("external", scriptObject);
                }
                catch (System.Exception)
                {
                    // スクリプトオブジェクトの設定に失敗した場合は無視
                }
            }
        }

        /// <summary>
        /// URLを指定してナビゲートする。
        /// </summary>
        /// <param name="url">ナビゲートするURL。</param>
        public async Task NavigateAsync(string url)
        {
            // 初期化を待つ（最大5秒）
            if (!_isInitialized)
            {
                // The same five-second wait, but here the call returns without navigating if
                // set-up never completes.
                for (int retries = 50; !_isInitialized && retries > 0; retries--)
                {
                    await Task.Delay(100);
                }
                
                if (!_isInitialized)
                {
                    return;
                }
            }
            
            if (_isInitialized && _webView?.CoreWebView2 != null)
            {
                // A null url throws at the first StartsWith and is only logged.
                try
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.NavigateAsync: URL=[{url}]");
                    
                    // ローカルファイルの場合、file:// スキームに変換
                    if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("file://"))
                    {
                        string localFilePath = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath),
                            url);
                        
                        if (System.IO.File.Exists(localFilePath))
                        {
                            url = new Uri(localFilePath).AbsoluteUri;
                            System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.NavigateAsync: ローカルファイル=[{url}]");
                        }
                    }
                    
                    // ホワイトリストチェック用に最初のURLを保存
                    if (string.IsNullOrEmpty(_initialUrl))
                    {
                        // Only the very first navigation sets this, even when it is a file URL.
                        // With a file URL first, the reference host is empty and every http or
                        // https target is treated as external.
                        _initialUrl = url;
                        System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.NavigateAsync: 初期URL保存=[{_initialUrl}]");
                    }
                    
                    // Navigate returns once the request is made; completion is reported through
                    // OnNavigationCompleted.
                    _webView.CoreWebView2.Navigate(url);
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.NavigateAsync: Navigate呼び出し完了");
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.NavigateAsync: エラー=[{ex.Message}]");
                }
            }
        }
        
        /// <summary>
        /// URLを指定してナビゲートする（同期版）。
        /// </summary>
        public void Navigate(string url)
        {
            // 非同期版を呼び出す
            _ = NavigateAsync(url);
        }

        /// <summary>
        /// HTMLコンテンツを直接表示する。
        /// </summary>
        public void NavigateToString(string htmlContent)
        {
            // Unlike NavigateAsync there is no wait: content sent before set-up finishes is
            // dropped, and _initialUrl is not set.
            if (_isInitialized && _webView?.CoreWebView2 != null)
            {
                _webView.CoreWebView2.NavigateToString(htmlContent);
            }
        }

        /// <summary>
        /// JavaScriptを実行する。
        /// </summary>
        /// <param name="script">実行するJavaScript。</param>
        /// <returns>実行結果。</returns>
        public async Task<string> ExecuteScriptAsync(string script)
        {
            // Returns null when the browser is not ready or the script call throws. Otherwise it
            // returns the string WebView2 produces, which is the result encoded as JSON.
            if (_isInitialized && _webView?.CoreWebView2 != null)
            {
                try
                {
                    return await _webView.CoreWebView2.ExecuteScriptAsync(script);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// ドメインがホワイトリストに含まれるかをチェックする。
        /// </summary>
        /// <param name="url">チェックするURL。</param>
        /// <returns>ホワイトリストに含まれる場合は true。</returns>
        private bool IsAllowedDomain(string url)
        {
            System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: URL=[{url}], _initialUrl=[{_initialUrl}]");
            
            // With no reference URL yet, nothing counts as allowed, so OnNavigationStarting falls
            // through to its own file and http checks.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(_initialUrl))
            {
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: URLまたは初期URLが空のため false");
                return false;
            }

            try
            {
                // file:// スキームの場合はホワイトリストチェックをスキップ（常に許可）
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: file://スキームのためスキップ → true");
                    return true;
                }

                // URL text that cannot be parsed makes the Uri constructor throw, which ends in
                // false.
                Uri baseUri = new Uri(_initialUrl);
                Uri uri = new Uri(url);
                string baseHost = baseUri.Host.ToLowerInvariant();
                string host = uri.Host.ToLowerInvariant();
                
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: baseHost=[{baseHost}], host=[{host}]");

                // 許可するドメイン: baseHost と baseHost のサブドメイン（英大文字小文字無視）
                bool result = host == baseHost || host.EndsWith("." + baseHost);
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: 結果=[{result}]");
                return result;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.IsAllowedDomain: 例外=[{ex.Message}]");
                return false;
            }
        }

        /// <summary>
        /// ナビゲーション開始時のイベントハンドラ。
        /// </summary>
        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // The order of checks matters. Allowed hosts and file URLs return first and load
            // normally, and the file check still covers the period before any reference URL
            // exists. Only the remaining http or https URLs are offered to ExternalNavigating, and
            // other schemes such as about: or data: pass without an event.
            try
            {
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: URL=[{e.Uri}]");
                
                // ホワイトリストを使用して遷移先を判定
                if (IsAllowedDomain(e.Uri))
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: ホワイトリスト登録ドメインのためイベントを飛ばします");
                    return;  // ナビゲーション許可
                }

                // file:// スキームは常に許可
                if (e.Uri != null && e.Uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: file://スキームのため許可");
                    return;  // ナビゲーション許可
                }

                // ホワイトリスト以外のドメインへのナビゲーション（http://またはhttps://のみ）
                if (e.Uri != null && 
                    (e.Uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || 
                     e.Uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: 外部ナビゲーション発生=[{e.Uri}]");
                    // Cancel starts false, so navigation continues unless a handler sets it.
                    var args = new WebView2NavigatingEventArgs
                    {
                        Url = e.Uri,
                        Cancel = false
                    };

                    // 外部ナビゲーションイベントを発生
                    ExternalNavigating?.Invoke(this, args);

                    // Cancel=trueの場合はWebView2のナビゲーションをキャンセル
                    if (args.Cancel)
                    {
                        System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: ナビゲーションをキャンセル=[{e.Uri}]");
                        // Only a cancel from the handler stops WebView2; otherwise the external
                        // page loads in this view.
                        e.Cancel = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationStarting: 例外=[{ex.Message}]");
            }
        }

        /// <summary>
        /// 新しいウィンドウリクエスト時のイベントハンドラ。
        /// </summary>
        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            try
            {
                // Marked handled before the URL is checked, so WebView2 never opens its own
                // window, and a request for a non-web URL is simply dropped.
                e.Handled = true;
                if (!string.IsNullOrEmpty(e.Uri) &&
                    Uri.TryCreate(e.Uri, UriKind.Absolute, out Uri uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    // デフォルトブラウザで開く
                    Process.Start(uri.AbsoluteUri);
                }
            }
            catch (System.Exception)
            {
                // エラーが発生しても静かに処理
            }
        }

        /// <summary>
        /// ナビゲーション完了時のイベントハンドラ。
        /// </summary>
        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Failed navigations are only logged. NavigationCompleted fires just for successful
            // ones and carries no URL.
            System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationCompleted: IsSuccess=[{e.IsSuccess}]");
            try
            {
                if (e.IsSuccess)
                {
                    System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationCompleted: NavigationCompletedイベントを発火します");
                    
                    // ナビゲーションが完了したことを通知
                    NavigationCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"ExtendedWebView2.OnNavigationCompleted: 例外=[{ex.Message}]");
            }
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only if the core was created. When set-up never finished, the
            // browser is disposed directly.
            if (disposing && _webView != null)
            {
                if (_webView.CoreWebView2 != null)
                {
                    _webView.CoreWebView2.NavigationStarting -= OnNavigationStarting;
                    _webView.CoreWebView2.NewWindowRequested -= OnNewWindowRequested;
                    _webView.CoreWebView2.NavigationCompleted -= OnNavigationCompleted;
                }
                _webView.Dispose();
                // Nulling the field makes the ?. checks in the public methods skip their work
                // after disposal.
                _webView = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// WebView2ナビゲーションイベント引数。
    /// </summary>
    public class WebView2NavigatingEventArgs : EventArgs
    {
        /// <summary>
        /// ナビゲーション先のURL。
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// キャンセルフラグ。
        /// </summary>
        public bool Cancel { get; set; }
    }
}
