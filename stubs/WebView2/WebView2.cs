// スタンドイン: Microsoft.Web.WebView2（Mono には WebView2 ランタイムも Edge もない）。
// Windows 以外のビルドで ExtendedWebView2 が呼ぶメンバーだけを持つ。スクリプトエンジンはなく、
// 読み込んだ文書はテキストのまま表示する。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            // Both folder arguments are ignored here, unlike WebView2, which uses them to choose
            // the runtime and the user data folder.
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2Settings
    {
        /// <summary>
        /// In this stub these settings only store values and change nothing. Each starts false,
        /// while WebView2 starts all four as true.
        /// </summary>
        public bool AreDefaultScriptDialogsEnabled { get; set; }
        public bool AreDevToolsEnabled { get; set; }
        public bool IsScriptEnabled { get; set; }
        public bool AreDefaultContextMenusEnabled { get; set; }
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        internal CoreWebView2NewWindowRequestedEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2
    {
        private readonly TextBox _view;
        private readonly Dictionary<string, object> _hostObjects = new Dictionary<string, object>();

        internal CoreWebView2(TextBox view)
        {
            _view = view;
        }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;

        /// <summary>
        /// http、https、file の文書を読み込んで本文を表示する（NavigationStarting で取り消せる）
        /// </summary>
        public async void Navigate(string uri)
        {
            var starting = new CoreWebView2NavigationStartingEventArgs(uri);
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel)
            {
                return;
            }

            string text = null;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    text = await client.DownloadStringTaskAsync(new Uri(uri));
                }
            }
            catch (Exception)
            {
                // 読み込めなかった場合は IsSuccess = false で完了を通知する
            }

            _view.Text = text ?? "読み込めませんでした: " + uri;
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(text != null));
        }

        public void NavigateToString(string htmlContent)
        {
            _view.Text = htmlContent;
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true));
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            Trace.WriteLine("WebView2 スタンドイン: スクリプトエンジンがないため実行しません");
            // Returns a null reference without running anything, whereas WebView2 runs the script
            // and returns its result as JSON text.
            return Task.FromResult<string>(null);
        }

        public void AddHostObjectToScript(string name, object rawObject)
        {
            _hostObjects[name] = rawObject;
        }

        /// <summary>
        /// ページのスクリプトの代わりに、登録されたホストオブジェクトを取得する
        /// </summary>
        public object GetHostObject(string name)
        {
            object hostObject;
            return _hostObjects.TryGetValue(name, out hostObject) ? hostObject : null;
        }

        /// <summary>
        /// ページの window.open の代わりに NewWindowRequested を発生させる
        /// </summary>
        public bool OpenWindow(string uri)
        {
            var args = new CoreWebView2NewWindowRequestedEventArgs(uri);
            NewWindowRequested?.Invoke(this, args);
            return args.Handled;
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control
    {
        private readonly TextBox _view;

        public WebView2()
        {
            _view = new TextBox();
            _view.Multiline = true;
            _view.ReadOnly = true;
            _view.ScrollBars = ScrollBars.Both;
            _view.Dock = DockStyle.Fill;
            this.Controls.Add(_view);
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// The environment argument is ignored, and the task completes at once.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(_view);
            }
            return Task.FromResult(0);
        }
    }
}
