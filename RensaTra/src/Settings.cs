namespace RensaTra
{
    /// <summary>
    /// 設定値
    /// </summary>
    internal static class Settings
    {
        /// <summary>
        /// E START CENTER のプロセス名
        /// </summary>
        public const string ECProcessName = "EStartCenter";

        /// <summary>
        /// アップデートフォルダ（exe と同じフォルダの下）
        /// </summary>
        public const string UpdateTempFolder = "Update";

        /// <summary>
        /// 最新版の情報（1行目: バージョン、2行目: インストーラーのURL）
        /// </summary>
        public const string UpdateUrl = "http://download.example/pa/update.txt";
    }
}
