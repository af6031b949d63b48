/*
 * Runs the update routine on a thread-pool timer. Each minute OnTick asks ControlInfo whether the
 * routine and check intervals have passed, refreshes the control file, and for each target that
 * can update and whose update interval has passed, raises TargetUpdated. When AutoUpdate is 0 it
 * also runs InstallController.Update and raises InstallEvent. LogEvent and StatusChanged fire on
 * the timer thread, not the UI thread.
 */
using System;
using System.Threading;
using System.Xml;
using ECResources;

namespace SeldaLor
{
    /// <summary>
    /// 定期実行（更新チェックと自動更新）を行うクラス
    /// </summary>
    public class SeldaLorController
    {
        /// <summary>
        /// タイマーの間隔（ControlInfo の間隔の単位である1分）
        /// </summary>
        private const int TICK_INTERVAL = 60 * 1000;

        /// <summary>
        /// Holding the Timer in a field keeps it reachable, since a System.Threading.Timer with no
        /// references can be collected and stop firing.
        /// </summary>
        private Timer _timer;

        public event EventHandler<LogEventArgs> LogEvent;
        public event EventHandler StatusChanged;
        public event EventHandler<UpdateEventArgs> TargetUpdated;
        public event EventHandler<InstallEventArgs> InstallEvent;

        /// <summary>
        /// 定期実行を開始（すぐに1回目を実行し、以後は1分ごと）
        /// </summary>
        public void StartUpdateRoutine()
        {
            Log(Strings.Message_UpdateRoutineStarted);
            // A due time of 0 fires the first tick at once on a pool thread. The timer does not
            // wait for a tick to finish, so a tick that lasts over a minute, such as one waiting
            // on an installer, can overlap the next.
            _timer = new Timer(OnTick, null, 0, TICK_INTERVAL);
        }

        private void OnTick(object state)
        {
            try
            {
                if (ControlInfo.IsRoutineTiming())
                {
                    // The routine time is recorded before checking, so a run that throws still
                    // counts and waits for the full interval.
                    ControlInfo.SetLastRoutineTime();
                    CheckUpdates();
                }
            }
            catch (Exception ex)
            {
                // Without this catch, an exception escaping a timer callback would end the
                // process.
                Log(Strings.Error_UpdateCheckFailed + ": " + ex.Message);
            }
        }

        /// <summary>
        /// 更新チェック（自動更新設定 0: 自動で更新する、1: 通知のみ、2: 更新を確認しない）
        /// </summary>
        private void CheckUpdates()
        {
            int option = RegistryHelper.GetIntValue(Constants.REG_KEY_OPTION, Constants.REG_VAL_OPTION_AUTOUPDATE, 0);
            // Option 2 returns before SetLastCheckTime, so the last check time is left unchanged.
            if (option == 2 || !ControlInfo.IsCheckTiming())
            {
                return;
            }

            ControlInfo.SetLastCheckTime();
            ChangeStatus(Strings.Message_CheckingUpdates);
            // Wait blocks only this timer thread. InitializeAsync continues with
            // ConfigureAwait(false), so it does not need this thread to resume.
            ControlFileManager.Instance.InitializeAsync().Wait();

            int found = 0;
            XmlDocument document = ControlFileManager.Instance.GetXmlDocument();
            if (document != null)
            {
                var checker = new TargetChecker();
                foreach (XmlNode target in new TargetXmlParser(document).GetTargetNodes())
                {
                    string targetId = target.Attributes?["id"]?.Value;
                    if (!checker.CanUpdate(targetId) || !ControlInfo.IsUpdateTiming(targetId))
                    {
                        continue;
                    }

                    found++;
                    Log(Strings.Status_UpdateAvailable + ": " + targetId);
                    TargetUpdated?.Invoke(this, new UpdateEventArgs(targetId));

                    // Under option 1 the update is only reported. SetLastUpdateTime runs only
                    // under option 0, and it runs whether or not the install succeeded.
                    if (option == 0)
                    {
                        bool result = new InstallController().Update(targetId);
                        InstallEvent?.Invoke(this, new InstallEventArgs(targetId, result));
                        ControlInfo.SetLastUpdateTime(targetId);
                        Log((result ? Strings.Status_TargetUpdated : Strings.Error_InstallStartFailed) + ": " + targetId);
                    }
                }
            }

            // found counts every target reported, including ones whose install failed. For
            // example, two updatable targets lead to Message_UpdatesFound.
            ChangeStatus(found > 0 ? Strings.Message_UpdatesFound : Strings.Message_NoUpdatesAvailable);
        }

        private void ChangeStatus(string message)
        {
            Log(message);
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Log(string message)
        {
            LogEvent?.Invoke(this, new LogEventArgs(message));
        }
    }
}
