/*
 * Turns the startup argument array into settings (exit after command, startup source, page to
 * show, debug flag). It also performs two actions during parsing: it brings another process's main
 * window to the front, and it launches a path through the shell. Callers construct the parser,
 * call Parse once, then read the properties. Parse scans left to right, and each switch that takes
 * a value advances the shared index past what it consumes. Unrecognised switches, and plain words
 * that no switch consumed, are ignored.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace E_START_CENTER
{
    /// <summary>
    /// EStartCenterの起動引数を解析するクラス。
    /// </summary>
    public class CommandLineParser
    {
        /// <summary>
        /// コマンドライン文字列。
        /// </summary>
        public string CommandLine { get; private set; }
        /// <summary>
        /// デバッグモードが有効かどうか。
        /// </summary>
        public bool Debug { get; private set; }
        /// <summary>
        /// センターの起動元（0: EXE、1: スタートアップフォルダ、2: 通知ダイアログ、-1: 指定されていない）。
        /// </summary>
        public StartupKind CenterDisplayed { get; private set; }
        /// <summary>
        /// 起動後に表示するページ。
        /// </summary>
        public string ShowPage { get; private set; }
        /// <summary>
        /// コマンド実行の後に終了させるかどうか。
        /// </summary>
        public bool ExitAfterCommand { get; private set; }

        /// <summary>
        /// 起動元の種類を表す定数。
        /// </summary>
        public enum StartupKind
        {
            /// <summary>指定されていない。</summary>
            Unknown = -1,
            /// <summary>直接実行（EXE）。</summary>
            Exe = 0,
            /// <summary>スタートアップフォルダ。</summary>
            StartupFolder = 1,
            /// <summary>通知ダイアログ。</summary>
            NotifyDialog = 2
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CommandLineParser()
        {
            // These defaults hold when Parse is not called or returns early. The startup source
            // defaults to Exe, not Unknown.
            CommandLine = "";
            Debug = false;
            CenterDisplayed = StartupKind.Exe;
            ShowPage = "";
            ExitAfterCommand = false;
        }

        /// <summary>
        /// 引数を解析する。
        /// </summary>
        /// <param name="args">引数配列。</param>
        /// <returns>解析に成功した場合は true、失敗した場合は false。</returns>
        public bool Parse(string[] args)
        {
            // Null or empty input returns false and leaves CommandLine empty.
            if (args == null || args.Length == 0)
            {
                // 引数がない場合はデフォルト値（既に設定済み）
                return false;
            }

            // 引数を結合してコマンドラインに保存
            CommandLine = string.Join(" ", args);

            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    
                    // "-" または "/" で始まる引数を処理
                    if (arg.StartsWith("-") || arg.StartsWith("/"))
                    {
                        // Switches may start with '-' or '/' and match case-insensitively, so
                        // '/SP' and '-sp' are the same. A lone '-' becomes an empty command and
                        // matches nothing.
                        string command = arg.Substring(1).ToLower();
                        
                        switch (command)
                        {
                            case "et":
                                // センターを閉じる
                                ExitAfterCommand = true;
                                break;
                                
                            case "cd":
                                // センターの起動元
                                if (i + 1 < args.Length && int.TryParse(args[i + 1], out int centerDisplayed))
                                {
                                    // Any integer is cast as it stands, so '-cd 7' stores a value
                                    // with no named StartupKind member. A non-integer keeps the
                                    // default and is not consumed.
                                    CenterDisplayed = (StartupKind)centerDisplayed;
                                    i++; // 次の引数をスキップ
                                }
                                break;
                                
                            case "sp":
                                // 表示するページを指定する
                                if (i + 1 < args.Length)
                                {
                                    // The next argument is taken whatever it looks like, so '-sp
                                    // -et' makes ShowPage '-et' and the -et switch is never seen.
                                    ShowPage = args[i + 1];
                                    i++; // 次の引数をスキップ
                                }
                                break;
                                
                            case "fw":
                                // ウィンドウを最前面に持ってくるための指定
                                if (i + 1 < args.Length && int.TryParse(args[i + 1], out int processId))
                                {
                                    // The window is brought forward right away, while parsing is
                                    // still under way.
                                    SetForegroundFromProcessId(processId);
                                    i++; // 次の引数をスキップ
                                }
                                break;
                                
                            case "rn":
                                // アプリケーションやURLを実行する
                                if (i + 1 < args.Length)
                                {
                                    // ExecutePath advances i itself through the ref parameter.
                                    ExecutePath(args, ref i);
                                }
                                break;
                                
                            case "debug":
                                // デバッグモードを有効にする
                                Debug = true;
                                break;
                        }
                    }
                }
                
                // Returns true once the loop finishes. A null element in args makes StartsWith
                // throw, which ends parsing with false; settings read before that point stay in
                // place.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// プロセスIDからウィンドウを取得し、最前面に持ってくる。
        /// </summary>
        /// <param name="processId">プロセスID。</param>
        private void SetForegroundFromProcessId(int processId)
        {
            try
            {
                // GetProcessById throws when no such process is running, and a process without a
                // main window has a zero handle and is skipped. Every failure here is silent.
                Process process = Process.GetProcessById(processId);
                if (process != null && process.MainWindowHandle != IntPtr.Zero)
                {
                    NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// パスを実行する。
        /// </summary>
        /// <param name="args">引数配列。</param>
        /// <param name="index">現在のインデックス（参照渡し）。</param>
        private void ExecutePath(string[] args, ref int index)
        {
            // Consumes the path and up to three following values: an optional verb (any word that
            // is neither a switch nor an integer), then an integer that is skipped, then an
            // integer timeout in milliseconds. Trace for '-rn app.exe runas 5 3000' with index at
            // '-rn' (0): the verb becomes 'runas' and index goes to 1; '5' is skipped and index
            // goes to 2; the timeout becomes 3000 and index goes to 3. The final increment gives
            // 4, so Parse's loop moves past the last consumed item.
            try
            {
                string path = args[index + 1]; // "rn"の次がパス
                string verb = "open"; // デフォルト
                int timeout = -1; // デフォルトはタイムアウトなし
                
                // オプション引数がある場合（オプションや数値は動詞ではない）
                if (index + 2 < args.Length && !args[index + 2].StartsWith("-") && !args[index + 2].StartsWith("/")
                    && !int.TryParse(args[index + 2], out _))
                {
                    verb = args[index + 2]; // 動詞
                    index++; // 次の引数をスキップ
                }
                
                // With a single number after the path, as in '-rn app.exe 3000', that number is
                // consumed here and the timeout stays -1. A timeout is only read when two integers
                // follow.
                if (index + 2 < args.Length && int.TryParse(args[index + 2], out _))
                {
                    // この値は使用されない
                    index++; // 次の引数をスキップ
                }
                
                if (index + 2 < args.Length && int.TryParse(args[index + 2], out int timeoutValue))
                {
                    timeout = timeoutValue;
                    index++; // 次の引数をスキップ
                }
                
                // プロセスを起動
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = path,
                    Verb = verb,
                    UseShellExecute = true
                };
                
                // UseShellExecute lets the path be a document or a URL as well as an executable,
                // and the verb is passed to the shell.
                Process process = Process.Start(startInfo);
                
                // タイムアウト指定がある場合は待機する
                if (timeout > 0 && process != null)
                {
                    // Waits at most timeout milliseconds on the parsing thread. Zero or negative
                    // values do not wait.
                    process.WaitForExit(timeout);
                }
                process?.Dispose();
                
                // This last step skips the path itself. If anything above throws, it is not
                // reached, and Parse's loop then scans the path argument like any other.
                index++; // 次の引数をスキップ
            }
            catch (Exception)
            {
            }
        }
    }
}
