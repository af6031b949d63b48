/*
 * Decides whether the periodic routine, the update check, the update download and the update
 * notification are due. It compares the current Unix time in seconds with a last-run stamp kept in
 * the registry, against an interval in minutes. Each Is*Timing method pairs with a SetLast*Time
 * method that stamps the current time, so a task stays due on every call until its stamp is
 * written. Intervals are resolved in three tiers: a non-negative registry value, then a matching
 * element of the XML control document from ControlFileManager, then a hard-coded default. Update
 * and notify state can be scoped to a target subkey; read failures make a task due, and write
 * failures are swallowed.
 */
using System;
using System.Xml;

namespace SeldaLor
{
    /// <summary>
    /// 制御情報クラス
    /// </summary>
    public class ControlInfo
    {
        #region 公開プロパティ

        /// <summary>
        /// 定期実行間隔（分単位）
        /// </summary>
        public int RoutineInterval { get; set; }

        /// <summary>
        /// 更新チェック間隔
        /// </summary>
        public int CheckInterval { get; set; }

        /// <summary>
        /// 更新間隔（分単位）
        /// </summary>
        public int UpdateInterval { get; set; }

        /// <summary>
        /// 通知間隔（分単位）
        /// </summary>
        public int NotifyInterval { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ControlInfo()
        {
            // デフォルト値の設定
            RoutineInterval = 1;    // 1分
            // The defaults 24, 96 and 120 match the values GetCheckInterval, GetUpdateInterval and
            // GetNotifyInterval fall back to, just as the 1 above matches GetRoutineInterval's
            // fallback.
            CheckInterval = 24;
            UpdateInterval = 96;    // 96分
            NotifyInterval = 120;   // 120分
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 定期実行タイミングかどうかを判定
        /// </summary>
        /// <returns>定期実行タイミングならtrue</returns>
        public static bool IsRoutineTiming()
        {
            // A missing stamp reads as 0, so elapsed equals the full Unix time and the routine is
            // due on the first run. Any exception from the registry or the XML lookup lands in the
            // catch and reports the routine as due, so a broken store makes it fire on every call
            // rather than never.
            try
            {
                // 最終定期実行日時を取得
                long lastExecTime = RegistryHelper.GetLongValue(
                    Constants.REG_KEY_CONTROL, 
                    Constants.REG_VAL_LAST_ROUTINE, 
                    0);

                // 現在時刻を取得
                var now = DateTimeOffset.Now;
                // ToUnixTimeSeconds counts from the epoch in UTC, so the local offset of Now does
                // not change the difference. If the clock moves back past the stored stamp,
                // elapsed goes negative and the result is false until the clock catches up.
                long currentTime = now.ToUnixTimeSeconds();

                // 経過時間を計算（秒単位）
                long elapsedSeconds = currentTime - lastExecTime;

                // 定期実行間隔（分）以上経過していれば定期実行タイミング
                long requiredSeconds = GetRoutineInterval() * 60;
                // For example, with the default interval of 1, requiredSeconds is 60. A stamp of
                // 1,000,000 with a current time of 1,000,059 gives 59 and false, while 1,000,060
                // gives true. An interval of 0 makes every non-negative elapsed count as due.
                return (elapsedSeconds >= requiredSeconds);
            }
            catch (Exception)
            {
                // エラー時は定期実行とみなす
                return true;
            }
        }

        /// <summary>
        /// 更新チェックタイミングかどうかを判定
        /// </summary>
        /// <returns>更新チェックタイミングならtrue</returns>
        public static bool IsCheckTiming()
        {
            // Same scheme as the routine check, applied to the check stamp. CheckInterval is
            // treated as minutes here, so the default 24 means 1,440 seconds.
            try
            {
                // 最終チェック日時を取得
                long lastExecTime = RegistryHelper.GetLongValue(
                    Constants.REG_KEY_CONTROL, 
                    Constants.REG_VAL_LAST_CHECK, 
                    0);

                // 現在時刻を取得
                var now = DateTimeOffset.Now;
                long currentTime = now.ToUnixTimeSeconds();

                // 経過時間を計算（秒単位）
                long elapsedSeconds = currentTime - lastExecTime;

                // チェック間隔の60倍（秒）以上経過していればチェックタイミング
                long requiredSeconds = GetCheckInterval() * 60;
                return (elapsedSeconds >= requiredSeconds);
            }
            catch (Exception)
            {
                // エラー時はチェックタイミングとみなす
                return true;
            }
        }

        /// <summary>
        /// 更新ダウンロードタイミングかどうかを判定
        /// </summary>
        /// <param name="targetId">ターゲットID（制御→共通および制御ノードの取得に使用）</param>
        /// <returns>ダウンロードタイミングならtrue</returns>
        public static bool IsUpdateTiming(string targetId = null)
        {
            // A null or empty targetId uses the shared control key; otherwise the stamp lives in
            // the target's own subkey under REG_KEY_TARGET, so each target keeps an independent
            // last-update time. GetUpdateInterval receives the same targetId, so the stamp and the
            // registry interval come from the same key.
            try
            {
                // 最終更新日時を取得
                string keyName = string.IsNullOrEmpty(targetId) ? 
                    Constants.REG_KEY_CONTROL : 
                    Constants.REG_KEY_TARGET + "\\" + targetId;

                long lastExecTime = RegistryHelper.GetLongValue(
                    keyName, 
                    Constants.REG_VAL_LAST_UPDATE, 
                    0);

                // 現在時刻を取得
                var now = DateTimeOffset.Now;
                long currentTime = now.ToUnixTimeSeconds();

                // 経過時間を計算（秒単位）
                long elapsedSeconds = currentTime - lastExecTime;

                // 更新間隔（分）以上経過していれば更新ダウンロードタイミング
                long requiredSeconds = GetUpdateInterval(targetId) * 60;
                // With the default of 96 minutes, requiredSeconds is 5,760. A stamp of 2,000,000
                // with a current time of 2,005,000 gives 5,000 elapsed and false.
                return (elapsedSeconds >= requiredSeconds);
            }
            catch (Exception)
            {
                // エラー時はダウンロードタイミングとみなす
                return true;
            }
        }

        /// <summary>
        /// 更新通知タイミングかどうかを判定
        /// </summary>
        /// <param name="targetId">ターゲットID（制御→通知の取得に使用）</param>
        /// <returns>通知タイミングならtrue</returns>
        public static bool IsNotifyTiming(string targetId = null)
        {
            // Untargeted notify state uses REG_KEY_NOTIFYCONTROL, a different key from the
            // untargeted update stamp. Targeted notify state shares the target subkey with the
            // update stamp, kept apart only by the value name.
            try
            {
                // 最終通知日時を取得
                string keyName = string.IsNullOrEmpty(targetId) ? 
                    Constants.REG_KEY_NOTIFYCONTROL : 
                    Constants.REG_KEY_TARGET + "\\" + targetId;

                long lastExecTime = RegistryHelper.GetLongValue(
                    keyName, 
                    Constants.REG_VAL_LAST_NOTIFY, 
                    0);

                // 現在時刻を取得
                var now = DateTimeOffset.Now;
                long currentTime = now.ToUnixTimeSeconds();

                // 経過時間を計算（秒単位）
                long elapsedSeconds = currentTime - lastExecTime;

                // 通知間隔（分）以上経過していれば通知タイミング
                long requiredSeconds = GetNotifyInterval(targetId) * 60;
                // The default of 120 minutes requires 7,200 seconds, so with a stamp of 3,000,000
                // the notification first becomes due at 3,007,200.
                return (elapsedSeconds >= requiredSeconds);
            }
            catch (Exception)
            {
                // エラー時は通知タイミングとみなす
                return true;
            }
        }

        /// <summary>
        /// 最終定期実行日時を現在時刻に更新
        /// </summary>
        public static void SetLastRoutineTime()
        {
            // The stamp only moves here, so IsRoutineTiming stays true until this runs. A
            // swallowed write failure leaves the old stamp, and the routine is reported due again
            // on the next check.
            try
            {
                // Unixタイムスタンプを取得
                long currentTime = DateTimeOffset.Now.ToUnixTimeSeconds();

                // 最終定期実行日時を更新
                RegistryHelper.SetValueHKCU(
                    Constants.REG_KEY_CONTROL, 
                    Constants.REG_VAL_LAST_ROUTINE, 
                    currentTime);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 最終チェック日時を現在時刻に更新
        /// </summary>
        public static void SetLastCheckTime()
        {
            // Restarts the check interval; until this runs, IsCheckTiming keeps returning true
            // once the interval has passed.
            try
            {
                // Unixタイムスタンプを取得
                long currentTime = DateTimeOffset.Now.ToUnixTimeSeconds();

                // 最終チェック日時を更新
                RegistryHelper.SetValueHKCU(
                    Constants.REG_KEY_CONTROL, 
                    Constants.REG_VAL_LAST_CHECK, 
                    currentTime);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 最終更新時間を現在時刻に更新
        /// </summary>
        /// <param name="targetId">ターゲットID（制御→共通および制御ノードの取得に使用）</param>
        public static void SetLastUpdateTime(string targetId = null)
        {
            try
            {
                // The key rule must match IsUpdateTiming's exactly, or the stamp written here
                // would not be the one read there.
                string keyName = string.IsNullOrEmpty(targetId) ? 
                    Constants.REG_KEY_CONTROL : 
                    Constants.REG_KEY_TARGET + "\\" + targetId;

                // Unixタイムスタンプを取得
                long currentTime = DateTimeOffset.Now.ToUnixTimeSeconds();

                // 最終更新時間を更新
                RegistryHelper.SetValueHKCU(
                    keyName, 
                    Constants.REG_VAL_LAST_UPDATE, 
                    currentTime);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 最終通知時間を現在時刻に更新
        /// </summary>
        /// <param name="targetId">ターゲットID（制御→通知の取得に使用）</param>
        public static void SetLastNotifyTime(string targetId = null)
        {
            try
            {
                // The key rule must match IsNotifyTiming's, including the REG_KEY_NOTIFYCONTROL
                // choice for an empty targetId, or the stamp written here would not be the one
                // read there.
                string keyName = string.IsNullOrEmpty(targetId) ? 
                    Constants.REG_KEY_NOTIFYCONTROL : 
                    Constants.REG_KEY_TARGET + "\\" + targetId;

                // Unixタイムスタンプを取得
                long currentTime = DateTimeOffset.Now.ToUnixTimeSeconds();

                // 最終通知時間を更新
                RegistryHelper.SetValueHKCU(
                    keyName, 
                    Constants.REG_VAL_LAST_NOTIFY, 
                    currentTime);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 定期実行間隔を取得
        /// </summary>
        /// <returns>定期実行間隔（分単位）</returns>
        private static int GetRoutineInterval()
        {
            // レジストリから値を取得
            int regValue = RegistryHelper.GetIntValue(
                Constants.REG_KEY_CONTROL, 
                Constants.REG_VAL_ROUTINE_INTERVAL, 
                -1);

            // レジストリにルーチン間隔が保存されているかどうか
            if (regValue >= 0)
            {
                // レジストリの値を返す
                return regValue;
            }

            // 制御情報から定期実行間隔を取得
            try
            {
                // This is reached only when the registry has no value or a negative one, since -1
                // is the read default and 0 counts as a valid override. A null document, a missing
                // node or text that is not an integer falls through to the default, and any
                // exception is caught the same way.
                XmlDocument doc = ControlFileManager.Instance.GetXmlDocument();
                if (doc != null)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    // The XPath prefix must be bound in this manager; elements in no namespace or
                    // in another namespace do not match.
                    nsmgr.AddNamespace("juc", "http://www.vendor.example/updatecenter/");
                    // The leading // searches the whole document, and SelectSingleNode takes the
                    // first RoutineInterval child of a Control element in document order.
                    XmlNode node = doc.SelectSingleNode("//juc:Control/juc:RoutineInterval", nsmgr);
                    // int.TryParse accepts surrounding whitespace and negative numbers. A negative
                    // value makes requiredSeconds negative, so the routine is due on every call.
                    if (node != null && int.TryParse(node.InnerText, out int interval))
                    {
                        return interval;
                    }
                }
            }
            catch
            {
                // 取得失敗時はデフォルト値を使用
            }

            // デフォルト値を返す
            return 1;
        }

        /// <summary>
        /// 更新チェック間隔を取得
        /// </summary>
        /// <returns>更新チェック間隔</returns>
        private static int GetCheckInterval()
        {
            // レジストリから値を取得
            int regValue = RegistryHelper.GetIntValue(
                Constants.REG_KEY_CONTROL, 
                Constants.REG_VAL_CHECK_INTERVAL, 
                -1);

            // レジストリに値が保存されているかどうか
            if (regValue >= 0)
            {
                // レジストリの値を返す
                return regValue;
            }

            // 制御情報から更新チェック間隔を取得
            try
            {
                // Same three-tier lookup as GetRoutineInterval, reading CheckInterval and ending
                // at 24.
                XmlDocument doc = ControlFileManager.Instance.GetXmlDocument();
                if (doc != null)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("juc", "http://www.vendor.example/updatecenter/");
                    XmlNode node = doc.SelectSingleNode("//juc:Control/juc:CheckInterval", nsmgr);
                    if (node != null && int.TryParse(node.InnerText, out int interval))
                    {
                        return interval;
                    }
                }
            }
            catch
            {
                // 取得失敗時はデフォルト値を使用
            }

            // デフォルト値を返す
            return 24;
        }

        /// <summary>
        /// 更新間隔を取得
        /// </summary>
        /// <param name="targetId">対象ID（制御ノードに対して取得する場合にその対象の制御ノード名を設定する）</param>
        /// <returns>更新間隔（分単位）</returns>
        private static int GetUpdateInterval(string targetId)
        {
            // レジストリから値を取得
            int regValue = RegistryHelper.GetIntValue(
                string.IsNullOrEmpty(targetId) ? Constants.REG_KEY_CONTROL : Constants.REG_KEY_TARGET + "\\" + targetId, 
                Constants.REG_VAL_UPDATE_INTERVAL, 
                -1);

            // レジストリに値が保存されているかどうか
            if (regValue >= 0)
            {
                // レジストリの値を返す
                return regValue;
            }

            // 制御情報から更新間隔を取得
            try
            {
                // Only the registry read is scoped to targetId; the XML lookup always reads the
                // single global Control/UpdateInterval. A target without its own registry value
                // therefore shares that element, and then the default of 96.
                XmlDocument doc = ControlFileManager.Instance.GetXmlDocument();
                if (doc != null)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("juc", "http://www.vendor.example/updatecenter/");
                    XmlNode node = doc.SelectSingleNode("//juc:Control/juc:UpdateInterval", nsmgr);
                    if (node != null && int.TryParse(node.InnerText, out int interval))
                    {
                        return interval;
                    }
                }
            }
            catch
            {
                // 取得失敗時はデフォルト値を使用
            }

            // デフォルト値を返す
            return 96;
        }

        /// <summary>
        /// 通知間隔を取得
        /// </summary>
        /// <param name="targetId">対象ID</param>
        /// <returns>通知間隔（分単位）</returns>
        private static int GetNotifyInterval(string targetId)
        {
            // レジストリから値を取得
            int regValue = RegistryHelper.GetIntValue(
                string.IsNullOrEmpty(targetId) ? Constants.REG_KEY_NOTIFYCONTROL : Constants.REG_KEY_TARGET + "\\" + targetId, 
                Constants.REG_VAL_NOTIFY_INTERVAL, 
                -1);

            // レジストリに保存されているかどうか
            if (regValue >= 0)
            {
                // レジストリの値を返す
                return regValue;
            }

            // 制御情報から通知間隔を取得
            try
            {
                // As with updates, the targetId only selects the registry key. The document's
                // NotifyInterval is global and applies to every target lacking its own registry
                // value.
                XmlDocument doc = ControlFileManager.Instance.GetXmlDocument();
                if (doc != null)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("juc", "http://www.vendor.example/updatecenter/");
                    XmlNode node = doc.SelectSingleNode("//juc:Control/juc:NotifyInterval", nsmgr);
                    if (node != null && int.TryParse(node.InnerText, out int interval))
                    {
                        return interval;
                    }
                }
            }
            catch
            {
                // 取得失敗時はデフォルト値を使用
            }
            // This is 120 minutes, the same value the constructor gives NotifyInterval.
            return 120;
        }

        /// <summary>
        /// 定期実行間隔を設定
        /// </summary>
        /// <param name="interval">定期実行間隔（分単位）</param>
        public static void SetRoutineInterval(int interval)
        {
            try
            {
                // Stores an override that GetRoutineInterval prefers over the XML document. A
                // value of 0 or more takes effect, whereas a negative value is passed over and the
                // getter falls back to the document.
                RegistryHelper.SetValueHKCU(Constants.REG_KEY_CONTROL, Constants.REG_VAL_ROUTINE_INTERVAL, interval);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 更新チェック間隔を設定
        /// </summary>
        /// <param name="interval">更新チェック間隔</param>
        public static void SetCheckInterval(int interval)
        {
            try
            {
                // Same as SetRoutineInterval: a negative value is passed over by GetCheckInterval,
                // and the stored number is read as minutes.
                RegistryHelper.SetValueHKCU(Constants.REG_KEY_CONTROL, Constants.REG_VAL_CHECK_INTERVAL, interval);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 更新処理間隔を設定
        /// </summary>
        /// <param name="interval">更新間隔（分単位）</param>
        /// <param name="targetId">対象ID（制御ノードに対して設定する場合にその対象の制御ノード名を設定する）</param>
        public static void SetUpdateInterval(int interval, string targetId = null)
        {
            try
            {
                // Uses the same key rule as GetUpdateInterval, so a value written with a targetId
                // affects only that target, and one written without it affects only untargeted
                // checks.
                RegistryHelper.SetValueHKCU(
                    string.IsNullOrEmpty(targetId) ? Constants.REG_KEY_CONTROL : Constants.REG_KEY_TARGET + "\\" + targetId, 
                    Constants.REG_VAL_UPDATE_INTERVAL, 
                    interval);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        /// <summary>
        /// 通知処理間隔を設定
        /// </summary>
        /// <param name="interval">通知間隔（分単位）</param>
        /// <param name="targetId">対象ID</param>
        public static void SetNotifyInterval(int interval, string targetId = null)
        {
            try
            {
                // Uses the same key rule as GetNotifyInterval. An empty targetId writes under
                // REG_KEY_NOTIFYCONTROL, not the general control key.
                RegistryHelper.SetValueHKCU(
                    string.IsNullOrEmpty(targetId) ? Constants.REG_KEY_NOTIFYCONTROL : Constants.REG_KEY_TARGET + "\\" + targetId, 
                    Constants.REG_VAL_NOTIFY_INTERVAL, 
                    interval);
            }
            catch (Exception)
            {
                // エラーは無視
            }
        }

        #endregion
    }
}
