using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.Generic;
using SeldaLor;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace E_START_CENTER
{
    public partial class Form1 : Form
    {
        #region フィールド

        // コマンドライン引数
        private CommandLineParser _commandLineParser;
        
        // タブコントロール
        private CloseableTabControl _tabControl;

        // ブラウザ
        private Dictionary<string, ExtendedWebView2> _webBrowsers;

        // ウィンドウドラッグ用
        private bool _isDragging = false;
        /// <summary>
        /// Mouse position in client coordinates when the left button went down; the move handler
        /// measures each offset from this point.
        /// </summary>
        private Point _dragStartPoint;

        // リコメンドターゲット管理
        private readonly List<string> _recommendTargets = new List<string>();
        private readonly object _recommendTargetsLock = new object();

        // デザイナー用コンテナ
        private IContainer components;

        // Windows API for window dragging
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        
        /// <summary>
        /// ReleaseCapture and SendMessage are used together only in DragMoveWindow.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int LParam);
        
        /// <summary>
        /// A WM_NCLBUTTONDOWN with HTCAPTION tells the window that its caption was pressed, so
        /// Windows runs its own move loop even though the form has no title bar.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 0x2;
        
        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="commandLineParser">コマンドライン引数</param>
        public Form1(CommandLineParser commandLineParser)
        {
            // The parser may be null, and every later use either checks it or uses the ?.
            // operator.
            _commandLineParser = commandLineParser;
            // Must exist before ShowInitialPage runs, because ShowWebPage reads and writes it;
            // keys are page URLs.
            _webBrowsers = new Dictionary<string, ExtendedWebView2>();
            
            // The designer setup runs first, so the custom setup can override its 800x600 client
            // size and create the tab control that every page method needs.
            InitializeComponent();
            InitializeCustomComponents();
            
            // ウィンドウを通常表示
            this.Opacity = 1.0;
            
            // フォームを確実に表示状態にする
            this.Visible = true;
            
            // HandleCommandLine may call Application.Exit; the check below then stops any tab or
            // WebView from being created.
            HandleCommandLine();
            // 終了オプションの場合は初期ページを表示せずに終了する
            if (_commandLineParser?.ExitAfterCommand == true) return;
            ShowInitialPage();
        }

        /// <summary>
        /// The Shown event is raised only the first time the form is displayed, so the controller
        /// is created once per form.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // SeldaLor starts only after the window has first been shown. Its events are tied to
            // this form.
            base.OnShown(e);
            // コンストラクタではなく Shown で初期化し、不要な描画時の影響を避ける（終了オプションの場合は開始しない）
            if (_commandLineParser?.ExitAfterCommand != true) InitializeSeldaLor();
        }

        /// <summary>
        /// カスタムコンポーネントの初期化
        /// </summary>
        private void InitializeCustomComponents()
        {
            // ウィンドウ設定
            this.Text = "E START CENTER";
            // Equal minimum and maximum sizes fix the window at 1000x650, and the borderless style
            // leaves no frame to resize it with.
            this.Size = new Size(1000, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimumSize = new Size(1000, 650);
            this.MaximumSize = new Size(1000, 650);
            
            // アプリケーションアイコンを設定
            try
            {
                // The icon is optional: it is loaded from app_icon.ico next to the executable only
                // if that file exists, and any failure to load it is swallowed.
                string iconPath = System.IO.Path.Combine(Application.StartupPath, "app_icon.ico");
                if (File.Exists(iconPath))
                {
                    this.Icon = new Icon(iconPath);
                }
            }
            catch (Exception)
            {
                // アイコン設定に失敗してもアプリケーションは継続
            }
            
            // Without a border there is no caption to drag, which is why the mouse handlers and
            // DragMoveWindow exist.
            this.FormBorderStyle = FormBorderStyle.None; // ボーダーレス
            this.MainMenuStrip = null; // メニューストリップを使用しない
            
            // クローズ可能なタブコントロール
            _tabControl = new CloseableTabControl();
            _tabControl.Dock = DockStyle.Fill;
            _tabControl.SelectedIndexChanged += OnTabSelectedIndexChanged;
            this.Controls.Add(_tabControl);
            
            // ウィンドウドラッグイベントの追加
            this.MouseDown += OnFormMouseDown;
            this.MouseMove += OnFormMouseMove;
            this.MouseUp += OnFormMouseUp;
        }
        
        /// <summary>
        /// ECCoreの初期化
        /// </summary>
        private void InitializeSeldaLor()
        {
            // Any exception while creating or starting the controller is swallowed, and the form
            // keeps running without it.
            try
            {
                // The controller is held only in this local; its four events are wired to this
                // form's handlers defined further down.
                var seldalorController = new SeldaLorController();
                
                // ECCoreのイベント登録
                seldalorController.LogEvent += OnLogEvent;
                seldalorController.StatusChanged += OnStatusChanged;
                seldalorController.TargetUpdated += OnTargetUpdated;
                seldalorController.InstallEvent += OnInstallEvent;

                // 制御ファイルの初期化
                Task.Run(async () =>
                {
                    try
                    {
                        await SeldaLor.ControlFileManager.Instance.InitializeAsync();
                    }
                    catch (Exception)
                    {
                    }
                });
                
                // ECCoreの更新チェックを開始
                seldalorController.StartUpdateRoutine();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// コマンドライン引数の処理
        /// </summary>
        private void HandleCommandLine()
        {
            // With no parser, the form keeps the state the constructor gave it and never exits
            // early.
            if (_commandLineParser == null) return;

            // 表示状態の設定
            switch (_commandLineParser.CenterDisplayed)
            {
                // Exe and NotifyDialog give the same normal window, and StartupFolder starts
                // minimized but still on the taskbar; any other value leaves the window state
                // unchanged.
                case CommandLineParser.StartupKind.Exe:
                    // 通常表示
                    this.WindowState = FormWindowState.Normal;
                    this.ShowInTaskbar = true;
                    // 念のため強制表示
                    this.Visible = true;
                    break;
                case CommandLineParser.StartupKind.StartupFolder:
                    // 最小化状態
                    this.WindowState = FormWindowState.Minimized;
                    this.ShowInTaskbar = true;
                    // 念のため強制表示
                    this.Visible = true;
                    break;
                case CommandLineParser.StartupKind.NotifyDialog:
                    // 通常表示
                    this.WindowState = FormWindowState.Normal;
                    this.ShowInTaskbar = true;
                    // 念のため強制表示
                    this.Visible = true;
                    break;
            }

            // 終了オプションの処理
            if (_commandLineParser.ExitAfterCommand)
            {
                // Only an exit request is made here; the constructor then skips the initial page,
                // and OnShown skips the controller.
                Application.Exit();
            }
        }

        /// <summary>
        /// 初期ページの表示
        /// </summary>
        private void ShowInitialPage()
        {
            // Any failure while routing the requested page falls back to the home page.
            try
            {
                // showpage引数がある場合は指定されたページを表示
                if (!string.IsNullOrEmpty(_commandLineParser?.ShowPage))
                {
                    // A non-empty ShowPage value goes through the same scheme routing as any other
                    // URL.
                    ProcessCustomSchemeUrl(_commandLineParser.ShowPage);
                }
                else
                {
                    // デフォルトページ (home://html/)
                    ShowDefaultPage();
                }
            }
            catch (Exception)
            {
                ShowDefaultPage();
            }
        }

        /// <summary>
        /// カスタムスキームURLの処理
        /// </summary>
        /// <param name="url">カスタムスキームURL</param>
        private void ProcessCustomSchemeUrl(string url)
        {
            try
            {
                if (url.StartsWith("home://", StringComparison.OrdinalIgnoreCase))
                {
                    // home://html/ -> {TAB_URL_DOMAIN}/html/
                    string htmlPath = url.Substring(7); // "home://"を除去
                    string webUrl = Constants.TAB_URL_DOMAIN + "/" + htmlPath;
                    ShowWebPage(webUrl, "ホーム");
                }
                else if (url.StartsWith("reclist://", StringComparison.OrdinalIgnoreCase))
                {
                    // reclist://html/ -> {TAB_URL_DOMAIN}/html/
                    string htmlPath = url.Substring(10); // "reclist://"を除去
                    string webUrl = Constants.TAB_URL_DOMAIN + "/" + htmlPath;
                    ShowWebPage(webUrl, "おすすめ");
                }
                else if (IsAppPageUrl(url))
                {
                    // 直接URLとして処理
                    ShowWebPage(url, "指定ページ");
                }
                else
                {
                    // アプリのページ以外は既定のブラウザで開く
                    if (IsWebUrl(url))
                    {
                        // Only http and https URLs are handed to the default browser; any other
                        // string is not launched. In both cases the home page is shown next.
                        System.Diagnostics.Process.Start(url);
                    }
                    ShowDefaultPage();
                }
            }
            catch (Exception)
            {
                ShowDefaultPage();
            }
        }

        /// <summary>
        /// アプリのページ（TAB_URL_DOMAIN と同じスキーム・ホスト・ポート）のURLかどうか
        /// </summary>
        private static bool IsAppPageUrl(string url)
        {
            // Uri.Compare with SchemeAndServer compares only scheme, host and port, so paths and
            // queries are ignored. If either string fails to parse as an absolute URI, the result
            // is false.
            Uri baseUri;
            Uri uri;
            return Uri.TryCreate(Constants.TAB_URL_DOMAIN, UriKind.Absolute, out baseUri)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && Uri.Compare(uri, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
        
        /// <summary>
        /// デフォルトページ（ホーム）の表示
        /// </summary>
        private void ShowDefaultPage()
        {
            try
            {
                // The home page gets a tab keyed by TAB_URL_HOME, so a later call only reselects
                // that tab.
                ShowWebPage(Constants.TAB_URL_HOME, "E START CENTER");
                
                // デフォルトページではタブを一つだけにして、タブ切り可能なスペースをなくす
                _tabControl.Appearance = TabAppearance.FlatButtons;
                _tabControl.ItemSize = new Size(0, 1);
                _tabControl.SizeMode = TabSizeMode.Fixed;
            }
            catch (Exception)
            {
                // エラー時は設定ページを表示
                ShowSettingsPage();
            }
        }
        
        /// <summary>
        /// Webページを表示
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="title">タブタイトル</param>
        private void ShowWebPage(string url, string title)
        {
            
            // 既存のタブを探す
            if (_webBrowsers.ContainsKey(url))
            {
                // The dictionary check gates the search and the tab's Tag identifies the tab. If
                // no tab carries this URL, the code falls through, builds a new tab and overwrites
                // the dictionary entry.
                foreach (TabPage tab in _tabControl.TabPages)
                {
                    if (tab.Tag as string == url)
                    {
                        _tabControl.SelectedTab = tab;
                        return;
                    }
                }
            }

            // 新しいタブを作成
            var tabPage = new TabPage(title);
            // The Tag is compared with plain string equality, so URLs that differ in case or in a
            // trailing slash get separate tabs.
            tabPage.Tag = url;
            
            // WebViewのみを使用して一貫性を確保
            var webView = new ExtendedWebView2();
            webView.Dock = DockStyle.Fill;
            
            // JavaScript連携のためのオブジェクト登録
            webView.SetObjectForScriptingAsync(new WebView2ScriptingObject(this));
            
            // 外部URL処理のためのイベント登録
            webView.ExternalNavigating += OnExternalNavigating;
            webView.NavigationCompleted += OnWebViewNavigationCompleted;
            
            tabPage.Controls.Add(webView);
            _tabControl.TabPages.Add(tabPage);
            _tabControl.SelectedTab = tabPage;
            
            // After this entry is stored, any later request for the same URL reselects this tab
            // instead of building another.
            _webBrowsers[url] = webView;


            // イベント登録済みの webView を使用して遷移する
            webView.Navigate(url);
        }

        private void OnWebViewNavigationCompleted(object sender, EventArgs e)
        {
            try
            {
                // 起動中に非表示にしていた場合はここで表示する
                if (this.Opacity == 0.0)
                {
                    // This acts only when Opacity is exactly 0; the constructor sets 1.0. Invoke
                    // runs the restore on the form's UI thread, and any failure is swallowed.
                    this.Invoke(new Action(() => { this.Opacity = 1.0; this.Visible = true; this.Activate(); }));
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// 外部URL処理のイベントハンドラ
        /// </summary>
        private void OnExternalNavigating(object sender, WebView2NavigatingEventArgs e)
        {
            try
            {
                // 外部URLを既定のブラウザで開く
                if (!e.Cancel)
                {
                    // Every external navigation not already cancelled is cancelled, so the WebView
                    // never leaves its page. Only http and https targets then open in the default
                    // browser; others are dropped.
                    e.Cancel = true;
                    if (IsWebUrl(e.Url))
                    {
                        System.Diagnostics.Process.Start(e.Url);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// http/https の絶対URLかどうか
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // Example: "mailto:x" parses as absolute but its scheme fails the test; a relative
            // "/html/" does not parse as absolute, so both return false.
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 設定ページの表示
        /// </summary>
        internal void ShowSettingsPage()
        {
            // Unlike the software list, no existing settings tab is looked for, so each call adds
            // another settings tab.
            var tabPage = new TabPage("設定");
            var settingsPanel = CreateSettingsPanel();
            tabPage.Controls.Add(settingsPanel);
            
            _tabControl.TabPages.Add(tabPage);
            _tabControl.SelectedTab = tabPage;
        }

        /// <summary>
        /// 設定パネルの作成
        /// </summary>
        /// <returns>設定パネル</returns>
        private Panel CreateSettingsPanel()
        {
            var panel = new Panel();
            panel.Dock = DockStyle.Fill;
            panel.Padding = new Padding(20);
            panel.AutoScroll = true;

            // Running top coordinate of each section: the title sits at 20, the auto-update group
            // at 70 and the recommendation group at 210.
            int yPos = 20;

            // タイトル
            var titleLabel = new Label();
            titleLabel.Text = "E START CENTER 設定";
            titleLabel.Font = new Font(this.Font.FontFamily, 16, FontStyle.Bold);
            titleLabel.Location = new Point(20, yPos);
            titleLabel.AutoSize = true;
            panel.Controls.Add(titleLabel);
            yPos += 50;

            // 自動更新設定
            var autoUpdateGroupBox = new GroupBox();
            autoUpdateGroupBox.Text = "自動更新設定";
            autoUpdateGroupBox.Location = new Point(20, yPos);
            autoUpdateGroupBox.Size = new Size(700, 120);

            var radioAutoUpdate = new RadioButton();
            radioAutoUpdate.Text = "自動で更新する（推奨）";
            radioAutoUpdate.Location = new Point(20, 30);
            radioAutoUpdate.AutoSize = true;
            // The Tag of each option holds the registry value it writes: 0 updates automatically,
            // 1 only notifies and 2 skips checking. The change handler casts it back to int.
            radioAutoUpdate.Tag = 0;

            var radioNotifyOnly = new RadioButton();
            radioNotifyOnly.Text = "通知のみ行う";
            radioNotifyOnly.Location = new Point(20, 55);
            radioNotifyOnly.AutoSize = true;
            radioNotifyOnly.Tag = 1;

            var radioNoCheck = new RadioButton();
            radioNoCheck.Text = "更新を確認しない";
            radioNoCheck.Location = new Point(20, 80);
            radioNoCheck.AutoSize = true;
            radioNoCheck.Tag = 2;

            // 現在の設定を反映
            int currentAutoUpdateSetting = RegistryHelper.GetIntValue(
                SeldaLor.Constants.REG_KEY_OPTION,
                SeldaLor.Constants.REG_VAL_OPTION_AUTOUPDATE,
                0);

            // The read uses the default argument 0 (automatic). Any value other than 0 or 1 is
            // shown as "no check", the same as 2.
            switch (currentAutoUpdateSetting)
            {
                case 0:
                    radioAutoUpdate.Checked = true;
                    break;
                case 1:
                    radioNotifyOnly.Checked = true;
                    break;
                case 2:
                    radioNoCheck.Checked = true;
                    break;
                default:
                    radioNoCheck.Checked = true;
                    break;
            }

            // Handlers are attached only after the stored value is shown, so showing it does not
            // write it back to the registry.
            radioAutoUpdate.CheckedChanged += OnAutoUpdateSettingChanged;
            radioNotifyOnly.CheckedChanged += OnAutoUpdateSettingChanged;
            radioNoCheck.CheckedChanged += OnAutoUpdateSettingChanged;

            autoUpdateGroupBox.Controls.Add(radioAutoUpdate);
            autoUpdateGroupBox.Controls.Add(radioNotifyOnly);
            autoUpdateGroupBox.Controls.Add(radioNoCheck);
            panel.Controls.Add(autoUpdateGroupBox);
            yPos += 140;

            // リコメンド設定
            var recommendGroupBox = new GroupBox();
            recommendGroupBox.Text = "推奨ソフトウェア設定";
            recommendGroupBox.Location = new Point(20, yPos);
            recommendGroupBox.Size = new Size(700, 95);

            var radioRecommendEnabled = new RadioButton();
            radioRecommendEnabled.Text = "推奨ソフトウェアの通知を受け取る";
            radioRecommendEnabled.Location = new Point(20, 30);
            radioRecommendEnabled.AutoSize = true;
            radioRecommendEnabled.Tag = 0;

            var radioRecommendDisabled = new RadioButton();
            radioRecommendDisabled.Text = "推奨ソフトウェアの通知を受け取らない";
            radioRecommendDisabled.Location = new Point(20, 55);
            radioRecommendDisabled.AutoSize = true;
            radioRecommendDisabled.Tag = 1;

            // 現在の設定を反映（レジストリから読み取り）
            int currentRecommendSetting = RegistryHelper.GetIntValue(
                SeldaLor.Constants.REG_KEY_OPTION,
                SeldaLor.Constants.REG_VAL_OPTION_RECOMMEND,
                0);
            
            // Only 0 shows notifications as enabled; any other stored value shows them as
            // disabled.
            if (currentRecommendSetting == 0)
            {
                radioRecommendEnabled.Checked = true;
            }
            else
            {
                radioRecommendDisabled.Checked = true;
            }

            radioRecommendEnabled.CheckedChanged += OnRecommendSettingChanged;
            radioRecommendDisabled.CheckedChanged += OnRecommendSettingChanged;

            recommendGroupBox.Controls.Add(radioRecommendEnabled);
            recommendGroupBox.Controls.Add(radioRecommendDisabled);
            panel.Controls.Add(recommendGroupBox);

            return panel;
        }

        /// <summary>
        /// 自動更新設定変更イベント
        /// </summary>
        private void OnAutoUpdateSettingChanged(object sender, EventArgs e)
        {
            // Selecting one radio button clears the other buttons in its group, so CheckedChanged
            // fires twice. The Checked filter lets only the newly selected button write. Example:
            // moving from "notify" to "auto" fires for both buttons, and only Tag 0 is stored.
            if (sender is RadioButton radio && radio.Checked)
            {
                int value = (int)radio.Tag;
                RegistryHelper.SetValueHKCU(
                    SeldaLor.Constants.REG_KEY_OPTION,
                    SeldaLor.Constants.REG_VAL_OPTION_AUTOUPDATE,
                    value);
            }
        }

        /// <summary>
        /// リコメンド設定変更イベント
        /// </summary>
        private void OnRecommendSettingChanged(object sender, EventArgs e)
        {
            if (sender is RadioButton radio && radio.Checked)
            {
                // The Tag is 0 for receiving recommendations and 1 for declining them, matching
                // the read above, which treats only 0 as enabled.
                int value = (int)radio.Tag;
                RegistryHelper.SetValueHKCU(
                    SeldaLor.Constants.REG_KEY_OPTION,
                    SeldaLor.Constants.REG_VAL_OPTION_RECOMMEND,
                    value);
            }
        }

        /// <summary>
        /// ソフトウェア一覧ページの表示
        /// </summary>
        public void ShowSoftwareListPage()
        {
            // 既にソフトウェア一覧タブがあるかチェック
            foreach (TabPage tab in _tabControl.TabPages)
            {
                // The tab is found by its caption, so at most one software-list tab exists.
                // Reselecting it does not call LoadFromControlFile again.
                if (tab.Text == "ソフトウェア一覧")
                {
                    _tabControl.SelectedTab = tab;
                    return;
                }
            }

            // 新しいタブを作成
            var tabPage = new TabPage("ソフトウェア一覧");
            var softwareListView = new SoftwareListView();
            softwareListView.Dock = DockStyle.Fill;
            // The data is loaded before the view is placed in the tab and selected.
            softwareListView.LoadFromControlFile();
            
            tabPage.Controls.Add(softwareListView);
            _tabControl.TabPages.Add(tabPage);
            _tabControl.SelectedTab = tabPage;
        }
        
        #endregion
        
        #region タブイベント処理
        
        private void OnTabSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        #endregion
        
        #region ECCoreイベント処理
        
        /// <summary>
        /// ECCoreログイベント処理
        /// </summary>
        private void OnLogEvent(object sender, SeldaLor.LogEventArgs e)
        {
        }
        
        /// <summary>
        /// ECCore状態変更イベント処理
        /// </summary>
        private void OnStatusChanged(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// ターゲット更新イベント処理
        /// </summary>
        private void OnTargetUpdated(object sender, SeldaLor.UpdateEventArgs e)
        {
        }
        
        /// <summary>
        /// インストールイベント処理
        /// </summary>
        private void OnInstallEvent(object sender, SeldaLor.InstallEventArgs e)
        {

        }
        
        #endregion
        
        #region フォームイベント処理
        
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // 通常のウィンドウクローズ処理
            base.OnFormClosing(e);
        }
        
        #endregion
        
        #region パブリックメソッド
        
        /// <summary>
        /// ECCoreを介した単体インストール処理
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        public bool InstallViaSeldaLor(string targetId)
        {
            // Runs synchronously on the caller's thread. It returns InstallAsSystem's result, or
            // false if any exception occurs.
            try
            {
                var installController = new SeldaLor.InstallController();
                return installController.InstallAsSystem(targetId);
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        #endregion
        
        #region ウィンドウドラッグ処理
        
        /// <summary>
        /// フォームマウスダウンイベント
        /// </summary>
        private void OnFormMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isDragging = true;
                // e.Location is relative to the form. When the form moves with the cursor, the
                // cursor returns to this same client point, so the start point never needs
                // updating.
                _dragStartPoint = e.Location;
            }
        }
        
        /// <summary>
        /// フォームマウス移動イベント
        /// </summary>
        private void OnFormMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                // Example: press at (100,10) and move to (130,5); the delta is (30,-5) and the
                // form shifts by that, which puts the cursor back at (100,10) relative to the
                // form.
                Point deltaMove = new Point(
                    e.X - _dragStartPoint.X,
                    e.Y - _dragStartPoint.Y
                );
                
                Point newLocation = new Point(
                    this.Location.X + deltaMove.X,
                    this.Location.Y + deltaMove.Y
                );
                
                this.Location = newLocation;
            }
        }
        
        /// <summary>
        /// フォームマウスアップイベント
        /// </summary>
        private void OnFormMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only a left-button release ends the drag, which matches the press check.
                _isDragging = false;
            }
        }
        
        /// <summary>
        /// ウィンドウドラッグ（外部呼び出し用）
        /// </summary>
        public void DragMoveWindow()
        {
            try
            {
                // Handle and the window message must be used on the form's thread, so calls from
                // other threads are re-run there through Invoke, which blocks until it is done.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() => {
                        this.DragMoveWindow();
                    }));
                    return;
                }
                
                // Releasing any mouse capture first lets the fake caption press start the system
                // move loop, which follows the mouse until the button is released.
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
            catch (Exception)
            {
                // ドラッグエラーは無視して続行
            }
        }
        
        #endregion
        
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class disposes the child
            // controls, including the tabs and their WebViews.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// These designer values are overridden by InitializeCustomComponents, which runs right
        /// after this method in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 600);
            this.Name = "Form1";
            this.Text = "E START CENTER";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
