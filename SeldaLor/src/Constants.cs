/*
 * Registry key paths and value names shared by the update components. Every key is built on
 * REG_KEY_ROOT, so changing that one string moves all of them.
 */
namespace SeldaLor
{
    /// <summary>
    /// 共通定数（レジストリのキーと値の名前）
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// ルートキー（HKCU）
        /// </summary>
        public const string REG_KEY_ROOT = @"Software\BRILATRO\ESTARTCenter";

        /// <summary>
        /// 制御→共通
        /// </summary>
        public const string REG_KEY_CONTROL = REG_KEY_ROOT + @"\Control";

        /// <summary>
        /// ターゲットごとの制御（この下にターゲットIDのサブキー）
        /// </summary>
        public const string REG_KEY_TARGET = REG_KEY_ROOT + @"\Target";

        /// <summary>
        /// 制御→通知
        /// </summary>
        public const string REG_KEY_NOTIFYCONTROL = REG_KEY_ROOT + @"\NotifyControl";

        /// <summary>
        /// オプション（設定ページが書き込む）
        /// </summary>
        public const string REG_KEY_OPTION = REG_KEY_ROOT + @"\Option";

        /// <summary>
        /// Pairs of value names, one holding a last-run time and one holding an interval, for the
        /// routine, check, update and notify steps.
        /// </summary>
        public const string REG_VAL_LAST_ROUTINE = "LastRoutineTime";
        public const string REG_VAL_LAST_CHECK = "LastCheckTime";
        public const string REG_VAL_LAST_UPDATE = "LastUpdateTime";
        public const string REG_VAL_LAST_NOTIFY = "LastNotifyTime";
        public const string REG_VAL_ROUTINE_INTERVAL = "RoutineInterval";
        public const string REG_VAL_CHECK_INTERVAL = "CheckInterval";
        public const string REG_VAL_UPDATE_INTERVAL = "UpdateInterval";
        public const string REG_VAL_NOTIFY_INTERVAL = "NotifyInterval";

        /// <summary>
        /// 自動更新（0: 自動で更新する、1: 通知のみ、2: 更新を確認しない）
        /// </summary>
        public const string REG_VAL_OPTION_AUTOUPDATE = "AutoUpdate";

        /// <summary>
        /// おすすめ通知（0: 受け取る、1: 受け取らない）
        /// </summary>
        public const string REG_VAL_OPTION_RECOMMEND = "Recommend";
    }
}
