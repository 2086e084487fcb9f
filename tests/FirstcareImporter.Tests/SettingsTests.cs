/*
 * Checks that DataRepository writes settings to the registry under Const.RKEY_ROOT and reads them
 * back. It also checks that Clear removes them, and that ImportTaskScheduler finds and deletes a
 * task registered the way Setting.Button_Click does it. The tests share the registry and the task
 * store, so the assembly attribute turns off parallel test runs.
 */
using System;
using FirstcareImporter;
using FirstcareImporter.Lib;
using Microsoft.Win32;
using TaskScheduler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirstcareImporter.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsReadBackAndPasswordIsStoredEncrypted()
        {
            // Clear comes first so that values left by an earlier test cannot make a read-back
            // pass by chance.
            DataRepository.Clear();
            DataRepository.SetCareOfficeId("1234567890");
            DataRepository.SetLoginPassword("p@ss word");
            DataRepository.SetTaskStartTime(14, 5);

            Assert.Equal("1234567890", DataRepository.GetCareOfficeId());
            Assert.Equal("p@ss word", DataRepository.GetLoginPassword());
            // This reads the raw registry value to show the password is not stored as typed, while
            // GetLoginPassword still returns the plain text.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Const.RKEY_ROOT))
                Assert.NotEqual("p@ss word", (String)key.GetValue(Const.RNAME_PASSWORD));
            Assert.Equal(14, DataRepository.GetTaskStartHour());
            Assert.Equal(5, DataRepository.GetTaskStartMinute());
            // After Clear, no read folder has been saved, so the getter falls back to
            // Const.PATH_DEFAULT_CSV_DIR.
            Assert.Equal(Const.PATH_DEFAULT_CSV_DIR, DataRepository.GetReadFolder());

            DataRepository.SetReadFolder("/tmp/read");
            Assert.Equal("/tmp/read", DataRepository.GetReadFolder());
        }

        [Fact]
        public void ClearLeavesNothing()
        {
            DataRepository.SetCareOfficeId("1234567890");
            DataRepository.SetTaskStartTime(14, 5);

            DataRepository.Clear();

            // Clear removes the root key itself, not just its values. Each getter then returns an
            // empty string or 0 instead of failing.
            Assert.Null(Registry.LocalMachine.OpenSubKey(Const.RKEY_ROOT));
            Assert.Equal("", DataRepository.GetCareOfficeId());
            Assert.Equal("", DataRepository.GetLoginPassword());
            Assert.Equal(0, DataRepository.GetTaskStartHour());
            Assert.Equal(0, DataRepository.GetTaskStartMinute());
        }

        [Fact]
        public void TaskRegisteredLikeSettingIsFoundThenDeleted()
        {
            // This test relies on DeleteTask tolerating a task that does not exist, and on GetTask
            // returning null for it. The task folder's own GetTask and DeleteTask throw
            // FileNotFoundException in that case.
            ImportTaskScheduler.DeleteTask();
            Assert.Null(ImportTaskScheduler.GetTask());

            // The registration steps of Setting.Button_Click.
            ITaskService service = new TaskSchedulerClass();
            service.Connect(null, null, null, null);
            ITaskFolder rootFolder = service.GetFolder(Const.TASK_ROOT_FOLDER);
            ITaskDefinition task = service.NewTask(0);
            IExecAction action = (IExecAction)task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
            ITimeTrigger trigger = (ITimeTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME);
            trigger.StartBoundary = "2020-04-01T14:05:00";
            trigger.Repetition.Interval = "PT24H";
            action.Path = "FirstcareImporter.exe";
            action.Arguments = Const.ARG_EXEC_IMPORT;
            // The stub keeps only the path of the registration. So this step checks that
            // Const.TASK_PATH under Const.TASK_ROOT_FOLDER is where ImportTaskScheduler looks.
            rootFolder.RegisterTaskDefinition(Const.TASK_PATH, task, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE,
                null, null, _TASK_LOGON_TYPE.TASK_LOGON_NONE, null);

            Assert.NotNull(ImportTaskScheduler.GetTask());
            ImportTaskScheduler.DeleteTask();
            Assert.Null(ImportTaskScheduler.GetTask());
        }
    }
}
