namespace RensaTra.Config
{
    /// <summary>
    /// 起動時の状態
    /// </summary>
    internal static class ECConfig
    {
        /// <summary>
        /// E START CENTER から起動されたかどうか
        /// </summary>
        public static bool IsLaunchedByEC { get; set; }
    }
}
