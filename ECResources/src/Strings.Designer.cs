namespace ECResources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder
    // ジェネレーターという、StronglyTypedResourceBuilder から
    // ツールによって自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集した後、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ECResources.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての参照の現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   E-Start UpdateChecker
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了
        /// </summary>
        public static string ContextMenu_Exit {
            get {
                return ResourceManager.GetString("ContextMenu_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start UpdateChecker について
        /// </summary>
        public static string ContextMenu_About {
            get {
                return ResourceManager.GetString("ContextMenu_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start Tool 言語選択
        /// </summary>
        public static string ContextMenu_LanguageSettings {
            get {
                return ResourceManager.GetString("ContextMenu_LanguageSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動
        /// </summary>
        public static string ContextMenu_Run {
            get {
                return ResourceManager.GetString("ContextMenu_Run", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新の確認
        /// </summary>
        public static string ContextMenu_StartUpdate {
            get {
                return ResourceManager.GetString("ContextMenu_StartUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版UpdateChecker用コントロールファイルのURLです
        /// </summary>
        public static string ControlFileUrl {
            get {
                return ResourceManager.GetString("ControlFileUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラー
        /// </summary>
        public static string Dialog_ErrorTitle {
            get {
                return ResourceManager.GetString("Dialog_ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Startのアップデートをダウンロードしました。今すぐインストールしますか？
        /// </summary>
        public static string Dialog_InstallMessage {
            get {
                return ResourceManager.GetString("Dialog_InstallMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストール確認
        /// </summary>
        public static string Dialog_InstallTitle {
            get {
                return ResourceManager.GetString("Dialog_InstallTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Startに関連する処理でエラーが発生しました
        /// </summary>
        public static string Error_ChromeRelatedCheckFailed {
            get {
                return ResourceManager.GetString("Error_ChromeRelatedCheckFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デフォルト設定ファイルのコピーに失敗しました
        /// </summary>
        public static string Error_DefaultConfigCopyFailed {
            get {
                return ResourceManager.GetString("Error_DefaultConfigCopyFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストーラーの起動に失敗しました
        /// </summary>
        public static string Error_InstallStartFailed {
            get {
                return ResourceManager.GetString("Error_InstallStartFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Setting Checkerの用いるDJUIDの設定に失敗しました
        /// </summary>
        public static string Error_JuidSettingFailed {
            get {
                return ResourceManager.GetString("Error_JuidSettingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動更新チェック中にエラーが発生しました
        /// </summary>
        public static string Error_ManualUpdateCheckFailed {
            get {
                return ResourceManager.GetString("Error_ManualUpdateCheckFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新通知の表示に失敗しました
        /// </summary>
        public static string Error_NotificationDisplayFailed {
            get {
                return ResourceManager.GetString("Error_NotificationDisplayFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateCheckerの起動に失敗しました
        /// </summary>
        public static string Error_UpdateCheckerStartFailed {
            get {
                return ResourceManager.GetString("Error_UpdateCheckerStartFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateCheckerの停止に失敗しました
        /// </summary>
        public static string Error_UpdateCheckerStopFailed {
            get {
                return ResourceManager.GetString("Error_UpdateCheckerStopFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新の確認中にエラーが発生しました
        /// </summary>
        public static string Error_UpdateCheckFailed {
            get {
                return ResourceManager.GetString("Error_UpdateCheckFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   定期実行の開始に失敗しました
        /// </summary>
        public static string Error_UpdateRoutineStartFailed {
            get {
                return ResourceManager.GetString("Error_UpdateRoutineStartFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   定期実行の停止に失敗しました
        /// </summary>
        public static string Error_UpdateRoutineStopFailed {
            get {
                return ResourceManager.GetString("Error_UpdateRoutineStopFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK
        /// </summary>
        public static string LanguageSettings_Apply {
            get {
                return ResourceManager.GetString("LanguageSettings_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル
        /// </summary>
        public static string LanguageSettings_Cancel {
            get {
                return ResourceManager.GetString("LanguageSettings_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択した言語を適用するには、アプリケーションを再起動する必要があります。今すぐ再起動しますか？
        /// </summary>
        public static string LanguageSettings_RestartRequired {
            get {
                return ResourceManager.GetString("LanguageSettings_RestartRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   言語設定の変更
        /// </summary>
        public static string LanguageSettings_RestartTitle {
            get {
                return ResourceManager.GetString("LanguageSettings_RestartTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   使用する言語の選択:
        /// </summary>
        public static string LanguageSettings_SelectLanguage {
            get {
                return ResourceManager.GetString("LanguageSettings_SelectLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   言語選択
        /// </summary>
        public static string LanguageSettings_Title {
            get {
                return ResourceManager.GetString("LanguageSettings_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動更新チェックを開始します
        /// </summary>
        public static string LogManualUpdateCheck {
            get {
                return ResourceManager.GetString("LogManualUpdateCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateChecker started
        /// </summary>
        public static string LogUpdateCheckerStarted {
            get {
                return ResourceManager.GetString("LogUpdateCheckerStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Starting UpdateChecker
        /// </summary>
        public static string LogUpdateCheckerStarting {
            get {
                return ResourceManager.GetString("LogUpdateCheckerStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateChecker stopped
        /// </summary>
        public static string LogUpdateCheckerStopped {
            get {
                return ResourceManager.GetString("LogUpdateCheckerStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   実行結果
        /// </summary>
        public static string MainForm_ColumnMessage {
            get {
                return ResourceManager.GetString("MainForm_ColumnMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   時間
        /// </summary>
        public static string MainForm_ColumnTime {
            get {
                return ResourceManager.GetString("MainForm_ColumnTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   定期実行の開始
        /// </summary>
        public static string MainForm_StartRoutine {
            get {
                return ResourceManager.GetString("MainForm_StartRoutine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新チェック
        /// </summary>
        public static string MainForm_StartUpdate {
            get {
                return ResourceManager.GetString("MainForm_StartUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   定期実行の停止
        /// </summary>
        public static string MainForm_StopRoutine {
            get {
                return ResourceManager.GetString("MainForm_StopRoutine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start UpdateChecker
        /// </summary>
        public static string MainForm_Title {
            get {
                return ResourceManager.GetString("MainForm_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新を確認しています...
        /// </summary>
        public static string Message_CheckingUpdates {
            get {
                return ResourceManager.GetString("Message_CheckingUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Chrome関連チェック完了
        /// </summary>
        public static string Message_ChromeCheckCompleted {
            get {
                return ResourceManager.GetString("Message_ChromeCheckCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定が適用されているブラウザがインストールされていないため、非互換修正版UpdateCheckerの処理は何も行われませんでした。
        /// </summary>
        public static string Message_ChromeNotInstalled {
            get {
                return ResourceManager.GetString("Message_ChromeNotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Startに関連するアップデート確認中
        /// </summary>
        public static string Message_ChromeRelatedCheckStarted {
            get {
                return ResourceManager.GetString("Message_ChromeRelatedCheckStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デフォルト設定ファイルをコピーしました
        /// </summary>
        public static string Message_DefaultConfigCopied {
            get {
                return ResourceManager.GetString("Message_DefaultConfigCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動更新チェックを開始
        /// </summary>
        public static string Message_ManualUpdateCheckStarted {
            get {
                return ResourceManager.GetString("Message_ManualUpdateCheckStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   手動更新プロセスが開始されました
        /// </summary>
        public static string Message_ManualUpdateStarted {
            get {
                return ResourceManager.GetString("Message_ManualUpdateStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   利用可能な更新はありません
        /// </summary>
        public static string Message_NoUpdatesAvailable {
            get {
                return ResourceManager.GetString("Message_NoUpdatesAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateCheckerが開始されました
        /// </summary>
        public static string Message_UpdateCheckerStarted {
            get {
                return ResourceManager.GetString("Message_UpdateCheckerStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdateCheckerが停止されました
        /// </summary>
        public static string Message_UpdateCheckerStopped {
            get {
                return ResourceManager.GetString("Message_UpdateCheckerStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新チェック定期実行が開始されました
        /// </summary>
        public static string Message_UpdateRoutineStarted {
            get {
                return ResourceManager.GetString("Message_UpdateRoutineStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新チェック定期実行が停止されました
        /// </summary>
        public static string Message_UpdateRoutineStopped {
            get {
                return ResourceManager.GetString("Message_UpdateRoutineStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   利用可能な更新が見つかりました
        /// </summary>
        public static string Message_UpdatesFound {
            get {
                return ResourceManager.GetString("Message_UpdatesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start UpdateChecker
        /// </summary>
        public static string NotifyForm_Header {
            get {
                return ResourceManager.GetString("NotifyForm_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   今すぐ更新
        /// </summary>
        public static string NotifyForm_Install {
            get {
                return ResourceManager.GetString("NotifyForm_Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   後で確認
        /// </summary>
        public static string NotifyForm_Later {
            get {
                return ResourceManager.GetString("NotifyForm_Later", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービスは更新されているのに E-Start が更新されておりません。
        /// 更新するとE-Startの詳細設定を使用出来るようになります。
        /// </summary>
        public static string NotifyForm_Message {
            get {
                return ResourceManager.GetString("NotifyForm_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版アップデート通知リストのURLです。(E-Startのインストーラのアップデートの適用自体はChromeのインストール時に行われます)
        /// </summary>
        public static string NotifyForm_NotifyListUrl {
            get {
                return ResourceManager.GetString("NotifyForm_NotifyListUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   通知
        /// </summary>
        public static string NotifyForm_Title {
            get {
                return ResourceManager.GetString("NotifyForm_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   状態が変化しました
        /// </summary>
        public static string Status_Changed {
            get {
                return ResourceManager.GetString("Status_Changed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   これより下はUpdateCheckerのログです
        /// </summary>
        public static string Status_CheckerLog {
            get {
                return ResourceManager.GetString("Status_CheckerLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Chromeのインストールを検知しました
        /// </summary>
        public static string Status_InstallEvent {
            get {
                return ResourceManager.GetString("Status_InstallEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start更新準備中です。少し時間をおいて再度更新確認を行います
        /// </summary>
        public static string Status_RecommendPending {
            get {
                return ResourceManager.GetString("Status_RecommendPending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新対象の更新が終了しました
        /// </summary>
        public static string Status_TargetUpdated {
            get {
                return ResourceManager.GetString("Status_TargetUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新が利用可能です
        /// </summary>
        public static string Status_UpdateAvailable {
            get {
                return ResourceManager.GetString("Status_UpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービスは更新されているのにChromeが更新されておりません
        /// </summary>
        public static string Status_UpdatePending {
            get {
                return ResourceManager.GetString("Status_UpdatePending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   E-Start UpdateChecker
        /// </summary>
        public static string WindowTitle {
            get {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (マスタ取得対象URL-基本的にドメインのみ)
        /// </summary>
        public static string EStartCenter_TabUrlDomain {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-HOME
        /// </summary>
        public static string EStartCenter_TabUrlHome {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-おススメ
        /// </summary>
        public static string EStartCenter_TabUrlRecommend {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlRecommend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-ｲﾝﾀｰﾈｯﾄ設定
        /// </summary>
        public static string EStartCenter_TabUrlSetting {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-HOME(ローカルhtml用)
        /// </summary>
        public static string EStartCenter_TabUrlHomeLocal {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlHomeLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-おススメ(ローカルhtml用)
        /// </summary>
        public static string EStartCenter_TabUrlRecommendLocal {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlRecommendLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-ｲﾝﾀｰﾈｯﾄ設定(ローカルhtml用)
        /// </summary>
        public static string EStartCenter_TabUrlSettingLocal {
            get {
                return ResourceManager.GetString("EStartCenter_TabUrlSettingLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   タブ用URL-ローカルhtml用を使用するか(Any以外の場合、ローカルhtml用を使用する)
        /// </summary>
        public static string EStartCenter_UseLocalHtml {
            get {
                return ResourceManager.GetString("EStartCenter_UseLocalHtml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版アクションログ送信用のURLです
        /// </summary>
        public static string LogSending_ActionLogUrl {
            get {
                return ResourceManager.GetString("LogSending_ActionLogUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版通知ログ送信用のURLです
        /// </summary>
        public static string LogSending_NotifyLogUrl {
            get {
                return ResourceManager.GetString("LogSending_NotifyLogUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版ユーザー特定ログ送信用のURLです
        /// </summary>
        public static string LogSending_IdentifyLogUrl {
            get {
                return ResourceManager.GetString("LogSending_IdentifyLogUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   非互換修正版インストールログ送信用のURLです
        /// </summary>
        public static string LogSending_InstallLogBaseUrl {
            get {
                return ResourceManager.GetString("LogSending_InstallLogBaseUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Treasure Dataのライトキーです
        /// </summary>
        public static string LogSending_TDWriteKey {
            get {
                return ResourceManager.GetString("LogSending_TDWriteKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   HKEY_LOCAL_MACHINE
        /// </summary>
        public static string Registry_RootHKLM {
            get {
                return ResourceManager.GetString("Registry_RootHKLM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   HKEY_CURRENT_USER
        /// </summary>
        public static string Registry_RootHKCU {
            get {
                return ResourceManager.GetString("Registry_RootHKCU", resourceCulture);
            }
        }
    }
}
