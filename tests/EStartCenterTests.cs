/*
 * Tests the start-center window by building Form1 from a parsed command line and then checking its
 * tabs, its navigation guard and the host object registered as "external" on each page. Private
 * state is reached by reflection: the tab control and WebView2 fields, ShowWebPage and
 * OnMouseDown. Renaming those members breaks these tests only at run time. Install-related tests
 * point TestSupport at a control file whose installer is the setup program. That program writes
 * marker files, and these decide whether the sample target counts as installed. One test instead
 * starts the built executable under Mono and checks its exit code and error output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using E_START_CENTER;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using SeldaLor;
using Xunit;

namespace Tests
{
    public class EStartCenterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Reset runs before every test; the tests
        /// share registry values and control files through TestSupport and RegistryHelper.
        /// </summary>
        public EStartCenterTests()
        {
            TestSupport.Reset();
        }

        /// <summary>
        /// Program.Main と同じく引数を解析して Form1 を作る
        /// </summary>
        private static Form1 CreateForm(params string[] args)
        {
            // Options must be parsed before Form1 exists, since the tests look at tabs right after
            // construction.
            var commandLineParser = new CommandLineParser();
            commandLineParser.Parse(args);
            return new Form1(commandLineParser);
        }

        private static CloseableTabControl Tabs(Form1 form)
        {
            // Single throws unless the form holds exactly one tab control.
            return form.Controls.OfType<CloseableTabControl>().Single();
        }

        private static CoreWebView2 CoreOf(TabPage tab)
        {
            var view = tab.Controls.OfType<ExtendedWebView2>().Single();
            // Each tab must hold exactly one ExtendedWebView2; its inner control is read from the
            // private _webView field.
            return ((WebView2)TestSupport.GetField(view, "_webView")).CoreWebView2;
        }

        private static WebView2ScriptingObject External(Form1 form)
        {
            // Only the first tab's object is read, so the form must register it under the name
            // "external" on that tab's core.
            return (WebView2ScriptingObject)CoreOf(Tabs(form).TabPages[0]).GetHostObject("external");
        }

        [Fact]
        public void Program_StartsAndEndsCleanlyWithExitAfterCommand()
        {
            // The -et flag lets the program end by itself after handling -sp, so the test can wait
            // for a normal exit; the working directory is the build output, where the executable
            // lies.
            var startInfo = new System.Diagnostics.ProcessStartInfo("mono", "EStartCenter.exe -sp home://juc/main/home.html -et")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                WorkingDirectory = System.IO.Path.Combine(TestSupport.RepoRoot, "EStartCenter", "bin", "Debug", "net48")
            };
            using (var process = System.Diagnostics.Process.Start(startInfo))
            {
                // Standard error is read in full before waiting, so a child writing much output
                // cannot block on a full pipe while the test waits; ReadToEnd returns once the
                // process closes the stream.
                string errors = process.StandardError.ReadToEnd();
                // The run must finish within 20 seconds and report exit code 0.
                Assert.True(process.WaitForExit(20000));
                Assert.Equal(0, process.ExitCode);
                // Mono の WinForms は XSetLocaleModifiers の戻り値（ポインタ）を bool として受け取るため、
                // ポインタの値によってはこの警告を出す（何も失敗していない）
                Assert.Equal("", errors.Replace("Could not set X locale modifiers\n", ""));
            }
        }

        [Fact]
        public void ExitAfterCommand_OpensNoPage_AndStartsNoUpdateRoutine()
        {
            using (Form1 form = CreateForm("-et"))
            {
                Assert.Equal(0, ((CloseableTabControl)TestSupport.GetField(form, "_tabControl")).TabCount);
                // SpinUntil returns false when the condition is still false after 1000 ms, so this
                // asserts that no routine time above 0 was written within one second of building
                // the form.
                Assert.False(System.Threading.SpinWait.SpinUntil(() =>
                    RegistryHelper.GetLongValue(SeldaLor.Constants.REG_KEY_CONTROL, SeldaLor.Constants.REG_VAL_LAST_ROUTINE, 0) > 0, 1000));
            }
        }

        [Fact]
        public void RunOption_TakesNeitherANumberNorAnOptionAsTheVerb()
        {
            // A unique temp folder keeps runs apart; the script sleeps one second before appending
            // to ran.txt, so the file exists right after Parse only if Parse waited for the script
            // to end.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string script = System.IO.Path.Combine(folder, "run.sh");
            string ran = System.IO.Path.Combine(folder, "ran.txt");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(script, "#!/bin/sh\nsleep 1\necho >> " + ran + "\n");
            // The script is started directly, so it needs the execute bit; WaitForExit makes sure
            // chmod has finished first.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();

            var commandLineParser = new CommandLineParser();
            // Neither "0" nor "5000" may be taken as the script's verb.
            commandLineParser.Parse(new[] { "-rn", script, "0", "5000" });
            Assert.True(System.IO.File.Exists(ran)); // タイムアウトまで終了を待った

            commandLineParser = new CommandLineParser();
            // An option written with a slash right after the script path is still read as the exit
            // flag, not as the script's verb.
            commandLineParser.Parse(new[] { "-rn", script, "/et" });
            Assert.True(commandLineParser.ExitAfterCommand);
        }

        [Fact]
        public void NoArguments_OpensOneHomeTabWithItsHeaderCollapsed()
        {
            // With no arguments exactly one tab opens, and its Tag holds the home URL; an ItemSize
            // height of 1 is how the hidden header row shows while that tab is alone.
            using (Form1 form = CreateForm())
            {
                TabPage tab = Tabs(form).TabPages.Cast<TabPage>().Single();
                Assert.Equal(E_START_CENTER.Constants.TAB_URL_HOME, tab.Tag);
                Assert.Equal(1, Tabs(form).ItemSize.Height);
            }
        }

        /// <summary>
        /// The home and reclist schemes map to their page URLs and titles, a page on the download
        /// host opens as given, and a page on any other host is replaced by the home URL with the
        /// window title.
        /// </summary>
        [Theory]
        [InlineData("home://juc/main/home.html", "http://download.example/juc/main/home.html", "ホーム")]
        [InlineData("reclist://juc/main/reclist.html", "http://download.example/juc/main/reclist.html", "おすすめ")]
        [InlineData("http://download.example/juc/main/other.html", "http://download.example/juc/main/other.html", "指定ページ")]
        [InlineData("http://outside.example/page.html", "http://download.example/juc/main/home.html", "E START CENTER")]
        public void ShowPage_OpensThatPage_OrHomeForAnOutsideUrl(string page, string url, string title)
        {
            using (Form1 form = CreateForm("-sp", page))
            {
                TabPage tab = Tabs(form).TabPages.Cast<TabPage>().Single();
                Assert.Equal(url, tab.Tag);
                Assert.Equal(title, tab.Text);
            }
        }

        [Fact]
        public void SamePageTwice_KeepsOneTab()
        {
            using (Form1 form = CreateForm())
            {
                // ShowWebPage is not public; GetMethod returns null if its name or access changes,
                // and Invoke then throws.
                MethodInfo showWebPage = typeof(Form1).GetMethod("ShowWebPage", BindingFlags.NonPublic | BindingFlags.Instance);
                showWebPage.Invoke(form, new object[] { "http://download.example/juc/main/reclist.html", "おすすめ" });
                showWebPage.Invoke(form, new object[] { "http://download.example/juc/main/reclist.html", "おすすめ" });
                // Home plus one page tab remain, so the second call selects the existing tab
                // instead of opening another.
                Assert.Equal(2, Tabs(form).TabCount);
                Assert.Equal("おすすめ", Tabs(form).SelectedTab.Text);
            }
        }

        [Fact]
        public void NavigationGuard_KeepsTheDomainAndFiles_AndCancelsOtherDomains()
        {
            using (Form1 form = CreateForm())
            {
                CoreWebView2 core = CoreOf(Tabs(form).TabPages[0]);
                var cancelled = new Dictionary<string, bool>();
                // This handler is added after the form's own, and a .NET event calls handlers in
                // the order they were added, so e.Cancel already holds the form's decision when it
                // is recorded.
                core.NavigationStarting += (sender, e) => cancelled[e.Uri] = e.Cancel;

                // The dictionary is read right after the loop, so this relies on Navigate raising
                // NavigationStarting before it returns; the same host, a www subdomain of it and a
                // file URL pass, and another host is cancelled.
                foreach (string url in new[] { "http://download.example/a.html", "http://www.download.example/", "file:///tmp/a.html", "http://other.example/" })
                {
                    core.Navigate(url);
                }

                Assert.False(cancelled["http://download.example/a.html"]);
                Assert.False(cancelled["http://www.download.example/"]);
                Assert.False(cancelled["file:///tmp/a.html"]);
                Assert.True(cancelled["http://other.example/"]);
                Assert.True(core.OpenWindow("http://other.example/"));
            }
        }

        [Fact]
        public void ScriptObject_AnswersAndInstallsFromTheControlFile()
        {
            // The sample installer runs the setup program with /create arguments that write
            // app.txt, marking the target installed, and 2.0.txt, marking it current; so after
            // Install the target is installed and CanUpdate is false.
            TestSupport.UseControlFile(TestSupport.SampleControlXml(TestSupport.SetupExeUrl));
            using (Form1 form = CreateForm())
            {
                var external = External(form);

                Assert.False(external.IsInstalled("SampleApp"));
                Assert.True(external.CanRecommend("SampleApp"));
                Assert.True(external.CanInstall("SampleApp"));
                Assert.False(external.CanInstall("NoSuchApp"));
                Assert.True(external.Install("SampleApp"));
                Assert.True(external.IsInstalled("SampleApp"));
                Assert.False(external.CanUpdate("SampleApp"));
            }
        }

        [Fact]
        public void ExecuteProcedure_RunsProcedures1To4_AndAnUnknownIdFails()
        {
            TestSupport.UseControlFile(TestSupport.SampleControlXml(TestSupport.SetupExeUrl));
            using (Form1 form = CreateForm())
            {
                var external = External(form);

                // ExecuteProcedure gives 0 on success and -1 on failure: 1 installs, 3 fails for
                // an ftp URL, 4 opens and selects the settings tab, and 5 is unknown.
                Assert.Equal(-1, external.ExecuteProcedure(2, "SampleApp")); // 未インストール
                Assert.Equal(0, external.ExecuteProcedure(1, "SampleApp"));
                Assert.True(TestSupport.SampleAppFileExists("app.txt"));
                Assert.Equal(-1, external.ExecuteProcedure(3, "ftp://download.example/"));
                Assert.Equal(0, external.ExecuteProcedure(4, null));
                Assert.Equal("設定", Tabs(form).SelectedTab.Text);
                Assert.Equal(-1, external.ExecuteProcedure(5, null));
            }
        }

        [Fact]
        public void SettingsPage_ShowsTheStoredOptions_AndItsRadiosWriteThem()
        {
            // Only auto-update is stored, as 1; the recommend value is absent, yet the
            // receive-notices radio shows checked, so an absent value reads as receiving.
            RegistryHelper.SetValueHKCU(SeldaLor.Constants.REG_KEY_OPTION, SeldaLor.Constants.REG_VAL_OPTION_AUTOUPDATE, 1);
            using (Form1 form = CreateForm())
            {
                External(form).ExecuteProcedure(4, null);
                // Controls[0] of the selected tab is the settings page; its radios sit in group
                // boxes, and the checked ones come out in control order.
                List<RadioButton> radios = Tabs(form).SelectedTab.Controls[0].Controls.OfType<GroupBox>()
                    .SelectMany(group => group.Controls.OfType<RadioButton>()).ToList();
                Assert.Equal(new[] { "通知のみ行う", "推奨ソフトウェアの通知を受け取る" }, radios.Where(radio => radio.Checked).Select(radio => radio.Text));

                // Setting Checked raises CheckedChanged, and the registry holds the new values on
                // the next lines, so each choice is written at once: no-check as 2, not-receiving
                // as 1; the -1 default tells a missing value apart.
                radios.Single(radio => radio.Text == "更新を確認しない").Checked = true;
                radios.Single(radio => radio.Text == "推奨ソフトウェアの通知を受け取らない").Checked = true;
                Assert.Equal(2, RegistryHelper.GetIntValue(SeldaLor.Constants.REG_KEY_OPTION, SeldaLor.Constants.REG_VAL_OPTION_AUTOUPDATE, -1));
                Assert.Equal(1, RegistryHelper.GetIntValue(SeldaLor.Constants.REG_KEY_OPTION, SeldaLor.Constants.REG_VAL_OPTION_RECOMMEND, -1));
            }
        }

        [Fact]
        public void SoftwareListPage_ListsTheControlFilesTargets()
        {
            using (var emptyList = new SoftwareListView())
            {
                // Without a control file the list loads empty instead of throwing.
                emptyList.LoadFromControlFile(); // 制御ファイルなし
                Assert.Empty(((ListView)emptyList.Controls[0]).Items);
            }

            // This control file has no installer URL; with only app.txt present the target counts
            // as installed but older, so its single row shows the name, 2.0 and update available.
            TestSupport.UseControlFile(TestSupport.SampleControlXml());
            TestSupport.CreateSampleAppFile("app.txt");
            using (Form1 form = CreateForm())
            {
                form.ShowSoftwareListPage();
                form.ShowSoftwareListPage();
                // Two calls leave home plus one list tab, so the second call reuses the first list
                // tab.
                Assert.Equal(2, Tabs(form).TabCount);
                var list = (ListView)Tabs(form).SelectedTab.Controls.OfType<SoftwareListView>().Single().Controls[0];
                ListViewItem item = list.Items.Cast<ListViewItem>().Single();
                Assert.Equal(new[] { "サンプルアプリ", "2.0", "更新あり" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(subItem => subItem.Text));
            }
        }

        [Fact]
        public void CloseableTabControl_ClosesTheSelectedTab_UnlessTabClosingCancels_NorByAStaleButton_NorTheLastTab()
        {
            // The close button's rectangle is stored in _closeButtonRect when the selected tab is
            // drawn, so the form is shown and painted before any click aims at it; reflection
            // calls the protected virtual OnMouseDown, which dispatches to the control's override.
            using (var form = new Form())
            {
                var tabs = new CloseableTabControl { Dock = DockStyle.Fill };
                form.Controls.Add(tabs);
                foreach (string text in new[] { "1", "2", "3" })
                {
                    tabs.TabPages.Add(new TabPage(text));
                }
                bool cancel = true;
                tabs.TabClosing += (sender, e) => e.Cancel = cancel;
                MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<object[]> atButton = () =>
                {
                    // atButton reads the current rectangle on each call and aims 8 px in from its
                    // top-left corner; the click built below is reused for three presses.
                    var button = (System.Drawing.Rectangle)TestSupport.GetField(tabs, "_closeButtonRect");
                    return new object[] { new MouseEventArgs(MouseButtons.Left, 1, button.X + 8, button.Y + 8, 0) };
                };
                form.Show();
                tabs.SelectedIndex = 2;
                Application.DoEvents(); // 選択中のタブ 3 に閉じるボタンを描画する
                object[] click = atButton();

                // While TabClosing cancels, the click leaves all three tabs.
                onMouseDown.Invoke(tabs, click);
                Assert.Equal(3, tabs.TabCount);
                cancel = false;
                // With cancel off the first click closes tab 3, and the repeat at the same point
                // must not close tab 2.
                onMouseDown.Invoke(tabs, click);
                onMouseDown.Invoke(tabs, click); // 再描画の前: 閉じたタブのボタンの跡
                Assert.Equal(new[] { "1", "2" }, tabs.TabPages.Cast<TabPage>().Select(tab => tab.Text));

                tabs.SelectedIndex = 0;
                Application.DoEvents();
                // Removing tab 2 leaves a single tab, and after a repaint a click at the current
                // rectangle must leave that last tab open.
                tabs.TabPages.RemoveAt(1);
                Application.DoEvents();
                onMouseDown.Invoke(tabs, atButton());
                Assert.Equal(1, tabs.TabCount);
            }
        }
    }
}
