/*
 * Tests the update library against registry values and control files prepared through TestSupport:
 * check and update timing, condition lists, target state, installs and the periodic routine under
 * each auto-update option. Target state comes from marker files in the sample app folder: app.txt
 * marks the target installed and 2.0.txt marks it current. The setup program writes these files
 * when an installer runs with /create arguments. Routine tests start a SeldaLorController against
 * a DownloadServer on TestSupport.ServerFolder and wait for its events or registry writes. They
 * then dispose its private timer so that no later run mixes into other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using SeldaLor;
using Xunit;

namespace Tests
{
    public class SeldaLorTests
    {
        public SeldaLorTests()
        {
            TestSupport.Reset();
        }

        private static long MinutesAgo(int minutes)
        {
            // Unix seconds this many minutes back; 30 gives now minus 1800.
            return DateTimeOffset.Now.ToUnixTimeSeconds() - minutes * 60;
        }

        [Fact]
        public void ControlInfo_TimingFollowsStoredTime_AndIntervalComesFromRegistryThenControlFileThenDefault()
        {
            // 既定のチェック間隔は 24 分
            RegistryHelper.SetValueHKCU(Constants.REG_KEY_CONTROL, Constants.REG_VAL_LAST_CHECK, MinutesAgo(23));
            // 23 minutes is under the 24-minute default, so no check is due; 30 minutes is past
            // it.
            Assert.False(ControlInfo.IsCheckTiming());
            RegistryHelper.SetValueHKCU(Constants.REG_KEY_CONTROL, Constants.REG_VAL_LAST_CHECK, MinutesAgo(30));
            Assert.True(ControlInfo.IsCheckTiming());

            // 制御ファイルの 60 分が既定に優先し、レジストリの 10 分が制御ファイルに優先する
            TestSupport.UseControlFile(TestSupport.SampleControlXml());
            // The last check is still 30 minutes back: under the control file's 60 it is not due,
            // and over the 10 that SetCheckInterval writes to the registry it is due again.
            Assert.False(ControlInfo.IsCheckTiming());
            ControlInfo.SetCheckInterval(10);
            Assert.True(ControlInfo.IsCheckTiming());

            // 更新時刻はターゲットごとのキーに記録され、同じキーから読まれる
            ControlInfo.SetLastUpdateTime("SampleApp");
            // Only SampleApp has a stored update time, so OtherApp, with none, is due.
            Assert.False(ControlInfo.IsUpdateTiming("SampleApp"));
            Assert.True(ControlInfo.IsUpdateTiming("OtherApp"));
        }

        private static XmlNodeList Conditions(string conditionsXml)
        {
            var document = new XmlDocument();
            // A root element lets SelectNodes return the Condition children; an empty string gives
            // an empty list.
            document.LoadXml("<Conditions>" + conditionsXml + "</Conditions>");
            return document.DocumentElement.SelectNodes("Condition");
        }

        private static string Legacy(string procName, string parameters)
        {
            return "<Condition><ProcName>" + procName + "</ProcName><Params>" + parameters + "</Params></Condition>";
        }

        [Fact]
        public void EvaluateConditions_IsAndOfAll_AndFalseForAnEmptyList()
        {
            // The repository root is a directory, so a file condition also holds for an existing
            // directory.
            string exists = "<Condition type='file'><Path>" + TestSupport.RepoRoot + "</Path></Condition>";
            string missing = "<Condition type='file'><Path>" + TestSupport.RepoRoot + "/missing</Path></Condition>";

            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(exists + exists)));
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions(exists + missing)));
            // An empty list gives false, as does null, even though an AND over nothing would be
            // true.
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions("")));
            Assert.False(ConditionEvaluator.EvaluateConditions(null));
        }

        [Fact]
        public void EvaluateConditions_LegacyProcNameForms()
        {
            // Flag is created under HKCU so the RegExists and RegNotExists forms have a known
            // value to find or miss.
            RegistryHelper.SetValueHKCU(@"Software\BRILATRO\Test", "Flag", 1);
            string file = "<Param>" + TestSupport.RepoRoot + "/EStartCenter.sln</Param>";

            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("FileExists", file))));
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("FileNotExists", file))));
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("RegExists",
                @"<Param name='Key'>HKCU\Software\BRILATRO\Test</Param><Param name='Value'>Flag</Param>"))));
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("RegNotExists",
                @"<Param name='Key'>HKCU\Software\BRILATRO\Test</Param><Param name='Value'>Other</Param>"))));
            // %HKCU% is accepted as the root, and with only a Key param the condition asks for the
            // key itself.
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("RegExists",
                @"<Param name='Key'>%HKCU%\Software\BRILATRO\Test</Param>"))));
            // 上限の OS バージョンは主・副番号で比べる（ビルド番号があっても同じ 主.副 なら上限内）
            Version os = Environment.OSVersion.Version;
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("WinVersionMax", "<Param>" + os.Major + "." + os.Minor + "</Param>"))));
            // ProcName は大文字小文字を区別し、未知の名前や Params のない条件は満たされない
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions(Legacy("fileexists", file))));
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions("<Condition><ProcName>FileNotExists</ProcName></Condition>")));
        }

        [Fact]
        public void EvaluateConditions_TypedRegistryAndFileForms_AndUnknownTypePasses()
        {
            RegistryHelper.SetValueHKCU(@"Software\BRILATRO\Test", "Version", 15);
            // The typed condition reads the HKCU value Version, which holds the number 15.
            Func<string, string, bool> registry = (operation, value) => ConditionEvaluator.EvaluateConditions(Conditions(
                "<Condition type='registry'><RegistryKey operation='" + operation + @"'><RootKey>HKCU</RootKey>" +
                @"<SubKey>Software\BRILATRO\Test</SubKey><ValueName>Version</ValueName>" + value + "</RegistryKey></Condition>"));

            Assert.True(registry("exists", ""));
            // equals and startswith compare as text: 15 equals 15 but not 1, yet starts with 1.
            Assert.True(registry("equals", "<Value>15</Value>"));
            Assert.False(registry("equals", "<Value>1</Value>"));
            Assert.True(registry("startswith", "<Value>1</Value>"));
            Assert.False(registry("notexists", ""));

            string path = "<Path>" + TestSupport.RepoRoot + "/missing</Path>";
            // Without an operation a file condition checks existence, and notexists turns it
            // round.
            Assert.False(ConditionEvaluator.EvaluateConditions(Conditions("<Condition type='file'>" + path + "</Condition>")));
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions("<Condition type='file' operation='notexists'>" + path + "</Condition>")));
            // An unknown type holds true, whereas an unknown legacy ProcName fails.
            Assert.True(ConditionEvaluator.EvaluateConditions(Conditions("<Condition type='nosuchtype'/>")));
        }

        [Fact]
        public void EvaluateConditions_VersionForm_ReadsTheNumbersOfAFileVersionFollowedByText()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Versioned"), AssemblyBuilderAccess.Save, folder);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }),
                new object[] { "1.2.3.4 (test.build)" }));
            builder.DefineDynamicModule("Versioned.dll", "Versioned.dll");
            builder.DefineVersionInfoResource();
            Directory.CreateDirectory(folder);
            builder.Save("Versioned.dll");
            Func<string, bool> version = operation => ConditionEvaluator.EvaluateConditions(Conditions(
                "<Condition type='version' operation='" + operation + "'><FilePath>" + Path.Combine(folder, "Versioned.dll") +
                "</FilePath><Version>1.2.3.4</Version></Condition>"));

            Assert.True(version("equals"));
            Assert.False(version("greater"));
        }

        [Fact]
        public void TargetChecker_AnswersFromTheSampleControlFile()
        {
            // The checker is built before the control file is set and still answers from it
            // afterwards.
            var checker = new TargetChecker();
            Assert.False(checker.CanRecommend("SampleApp")); // 制御ファイルなし

            TestSupport.UseControlFile(TestSupport.SampleControlXml());
            Assert.False(checker.IsInstalled("SampleApp"));
            Assert.True(checker.CanRecommend("SampleApp"));
            Assert.False(checker.CanUpdate("SampleApp"));

            TestSupport.CreateSampleAppFile("app.txt");
            // app.txt makes the target installed, so it is no longer recommended and, being older,
            // is updatable; 2.0.txt then marks it current.
            Assert.True(checker.IsInstalled("SampleApp"));
            Assert.False(checker.CanRecommend("SampleApp"));
            Assert.True(checker.CanUpdate("SampleApp"));

            TestSupport.CreateSampleAppFile("2.0.txt");
            Assert.False(checker.CanUpdate("SampleApp"));
            Assert.False(checker.IsInstalled("NoSuchApp"));
        }

        [Fact]
        public void InstallAndUpdate_RunTheInstallerOfTheFirstMatchingInfo()
        {
            TestSupport.UseControlFile(TestSupport.SampleControlXml(TestSupport.SetupExeUrl));
            var controller = new InstallController();

            Assert.False(controller.Update("SampleApp")); // 未インストールでは UpdateInfo の条件が満たされない
            // Install runs the setup program, which creates both app.txt and 2.0.txt.
            Assert.True(controller.Install("SampleApp"));
            Assert.True(TestSupport.SampleAppFileExists("app.txt"));
            Assert.False(controller.Install("SampleApp")); // インストール済みでは InstallInfo の条件が満たされない

            // Deleting 2.0.txt puts the target back at the older version, so the update condition
            // holds; UpdateAsSystem then writes 2.0.txt and system.txt.
            System.IO.File.Delete(System.IO.Path.Combine(TestSupport.SampleAppFolder, "2.0.txt"));
            Assert.True(controller.UpdateAsSystem("SampleApp"));
            Assert.True(TestSupport.SampleAppFileExists("2.0.txt"));
            Assert.True(TestSupport.SampleAppFileExists("system.txt"));
        }

        [Fact]
        public void Install_IsFalseForAFailingInstaller_AFailedDownload_OrAnUnknownTarget()
        {
            var controller = new InstallController();
            // Replacing the app.txt pair with /exit 3 makes the setup program exit with 3 while
            // still creating 2.0.txt, so Install reports false from the exit code even though the
            // installer ran.
            TestSupport.UseControlFile(TestSupport.SampleControlXml(TestSupport.SetupExeUrl).Replace("/create %HOME%/SampleApp/app.txt /create", "/exit 3 /create"));
            Assert.False(controller.Install("SampleApp"));
            Assert.True(TestSupport.SampleAppFileExists("2.0.txt")); // インストーラーは実行された

            // The installer URL with a suffix the server lacks makes the download fail, and
            // Install returns false.
            TestSupport.UseControlFile(TestSupport.SampleControlXml(TestSupport.SetupExeUrl + ".missing"));
            Assert.False(controller.Install("SampleApp"));
            Assert.False(controller.Install("NoSuchApp"));
        }

        /// <summary>
        /// サンプルアプリ（旧版）をインストール済みにし、配布サーバーのスタンドインで定期実行を1回行う
        /// </summary>
        private static List<string> RunRoutine(int option, out InstallEventArgs installEvent)
        {
            // app.txt alone makes the target installed but older, so the routine finds an update;
            // the option decides what happens next, as the three tests below assert.
            TestSupport.CreateSampleAppFile("app.txt");
            RegistryHelper.SetValueHKCU(Constants.REG_KEY_OPTION, Constants.REG_VAL_OPTION_AUTOUPDATE, option);
            var updated = new List<string>();
            InstallEventArgs installed = null;
            using (new DownloadServer(TestSupport.ServerFolder))
            using (var checkDone = new ManualResetEventSlim())
            {
                var controller = new SeldaLorController();
                int statusChanges = 0;
                controller.TargetUpdated += (sender, e) => updated.Add(e.TargetID);
                controller.InstallEvent += (sender, e) => installed = e;
                controller.StatusChanged += (sender, e) =>
                {
                    if (++statusChanges == 2)
                    {
                        checkDone.Set(); // チェック開始と終了
                    }
                };
                // The controller's _timer is disposed below, before the server closes, so it fires
                // no more after this method returns.
                controller.StartUpdateRoutine();
                if (option == 2)
                {
                    // Under option 2 no check runs and StatusChanged cannot be awaited, so the
                    // wait is for the last-routine time, up to 10 seconds, plus 500 ms more.
                    SpinWait.SpinUntil(() => RegistryHelper.GetLongValue(Constants.REG_KEY_CONTROL, Constants.REG_VAL_LAST_ROUTINE, 0) > 0, 10000);
                    Thread.Sleep(500);
                }
                else
                {
                    // Up to 30 seconds are allowed for the check, download and install.
                    Assert.True(checkDone.Wait(30000));
                }
                ((Timer)TestSupport.GetField(controller, "_timer")).Dispose();
            }
            installEvent = installed;
            return updated;
        }

        [Fact]
        public void Routine_UpdatesByItselfUnderOption0()
        {
            InstallEventArgs installEvent;
            Assert.Equal(new[] { "SampleApp" }, RunRoutine(0, out installEvent));
            // Under option 0 the update is reported and installed, 2.0.txt appears and the
            // target's update time is recorded.
            Assert.True(installEvent.Result);
            Assert.True(TestSupport.SampleAppFileExists("2.0.txt"));
            Assert.False(ControlInfo.IsUpdateTiming("SampleApp"));
        }

        [Fact]
        public void Routine_OnlyNotifiesUnderOption1()
        {
            InstallEventArgs installEvent;
            Assert.Equal(new[] { "SampleApp" }, RunRoutine(1, out installEvent));
            // Option 1 reports the update but raises no InstallEvent and installs nothing.
            Assert.Null(installEvent);
            Assert.False(TestSupport.SampleAppFileExists("2.0.txt"));
        }

        [Fact]
        public void Routine_DoesNotCheckUnderOption2()
        {
            InstallEventArgs installEvent;
            Assert.Empty(RunRoutine(2, out installEvent));
            // Option 2 reports nothing and never writes the last check time, which reads as the
            // default 0.
            Assert.Equal(0, RegistryHelper.GetLongValue(Constants.REG_KEY_CONTROL, Constants.REG_VAL_LAST_CHECK, 0));
        }
    }
}
