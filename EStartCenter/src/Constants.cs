using ECResources;

namespace E_START_CENTER
{
    /// <summary>
    /// 共通定数
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 標準タブ「おすすめ」の名称
        /// </summary>
        public const string TABNAME_HOME = "home";

        /// <summary>
        /// 標準タブ「更新」の名称
        /// </summary>
        public const string TABNAME_UPDATE = "uplist";

        /// <summary>
        /// 標準タブ「製品」の名称
        /// </summary>
        public const string TABNAME_RECOMMEND = "reclist";

        /// <summary>
        /// ドメインURL（リソースから取得。なければ既定値）
        /// </summary>
        public static string TAB_URL_DOMAIN => Strings.EStartCenter_TabUrlDomain ?? "http://download.example";

        /// <summary>
        /// おすすめタブのURL（リソースから取得。なければ既定値）
        /// </summary>
        public static string TAB_URL_HOME => Strings.EStartCenter_TabUrlHome ?? "http://download.example/juc/main/home.html";

        /// <summary>
        /// 製品タブのURL（リソースから取得。なければ既定値）
        /// </summary>
        public static string TAB_URL_RECOMMEND => Strings.EStartCenter_TabUrlRecommend ?? "http://download.example/juc/main/reclist.html";

        /// <summary>
        /// 設定タブのURL（リソースから取得。なければ既定値）
        /// </summary>
        public static string TAB_URL_SETTING => Strings.EStartCenter_TabUrlSetting ?? "http://download.example/ec/us/setting.html";
    }
}
