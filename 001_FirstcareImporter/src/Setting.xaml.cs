/*
 * Settings window opened after login. It takes the shared client from the application properties
 * and shows the office name, whether the scheduled task exists, whether the CSV read folder exists
 * and the stored task time. From here the user can pick the read folder or register a daily Task
 * Scheduler task that reruns the program with the import argument. Two further buttons start an
 * immediate import, differing only in the flag passed to ImportTask.Exec. The full-import button
 * is enabled only while the read folder exists, and each action checks this again when it ends.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;
using FirstcareImporter.Lib;
using FirstcareImporter;
using TaskScheduler;

namespace FirstcareImporter
{
    public partial class Setting : Window
    {
        /// <summary>
        /// Client from the login, reused for manual imports; if Login did not store it, this is
        /// null and the constructor's OfficeName read throws.
        /// </summary>
        private ZenraVelRequest _client;

        public Setting()
        {
            InitializeComponent();

            _client = (ZenraVelRequest)App.Current.Properties[Const.DATA_KEY_API_CLIENT];

            _officeName.Content = _client.OfficeName;
            CheckTaskState();
            CheckReadFolderState();

            // インポートタスク起動時刻の表示
            _taskHour.Text = $"{DataRepository.GetTaskStartHour()}";
            _taskMinute.Text = $"{DataRepository.GetTaskStartMinute()}";

            // 手動取り込み状態をリセット
            this.labelImportMasterStatus.Content = "";
            this.labelImportStatus.Content = "";
        }

        private void CheckTaskState()
        {
            if (ImportTaskScheduler.GetTask() == null)
            {
                // task is not registered
                this.labelTaskStatus.Visibility = Visibility.Visible;
                this.labelTaskStatus.Content = "タスクが登録されていません";
                this.labelTaskStatus.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                // task is already registered
                this.labelTaskStatus.Visibility = Visibility.Visible;
                this.labelTaskStatus.Content = "タスクは登録済みです";
                this.labelTaskStatus.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        /// <summary>
        /// Returns whether the stored or default folder exists and sets the status labels and the
        /// import button to match; a missing folder also puts a warning in the import status label.
        /// </summary>
        private Boolean CheckReadFolderState()
        {
            String folderPath = DataRepository.GetReadFolder();
            this.labelReadFolder.Content = folderPath;

            if (Directory.Exists(folderPath))
            {
                this.labelReadFolderStatus.Visibility = Visibility.Hidden;
                this.labelImportStatus.Content = "";
                this.labelImportStatus.Foreground = new SolidColorBrush(Colors.Black);

                this.labelReadFolderStatus.Content = "フォルダは設定済みです";
                this.labelReadFolderStatus.Visibility = Visibility.Visible;
                this.labelReadFolderStatus.Foreground = new SolidColorBrush(Colors.Green);

                btnImport.IsEnabled = true;
                return true;
            }
            else
            {
                this.labelReadFolderStatus.Content = "フォルダが存在しません";
                this.labelReadFolderStatus.Visibility = Visibility.Visible;
                this.labelReadFolderStatus.Foreground = new SolidColorBrush(Colors.Red);

                this.labelImportStatus.Content = "共有フォルダが指定されていません";
                this.labelImportStatus.Foreground = new SolidColorBrush(Colors.Red);

                btnImport.IsEnabled = false;
                return false;
            }
        }

        /// <summary>
        /// Saves the chosen folder without checking it, then CheckReadFolderState validates it and
        /// updates the button; cancelling leaves everything unchanged.
        /// </summary>
        private void Button_OpenCsvFolderClick(object sender, RoutedEventArgs e)
        {
            using (var dialog = new CommonOpenFileDialog { Title = "フォルダを選択してください", InitialDirectory = Const.PATH_DEFAULT_CSV_DIR, IsFolderPicker = true })
            {
                if (dialog.ShowDialog() != CommonFileDialogResult.Ok) { return; }
                String folderPath = dialog.FileName;
                this.labelReadFolder.Content = folderPath;
                DataRepository.SetReadFolder(folderPath);

                CheckReadFolderState();
            }
        }

        /// <summary>
        /// Checks hour 0–23 and minute 0–59 before anything is saved; int.Parse throws on empty or
        /// non-numeric text, which shows the same message as an out-of-range value.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            int hour = 0;
            int minute = 0;

            try
            {
                hour = int.Parse(this._taskHour.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("入力された時刻が不正です");
                return;
            }

            if (hour < 0 || 23 < hour)
            {
                MessageBox.Show("入力された時刻が不正です");
                return;
            }

            try
            {
                minute = int.Parse(this._taskMinute.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("入力された時刻（分）が不正です");
                return;
            }

            if (minute < 0 || 59 < minute)
            {
                MessageBox.Show("入力された時刻（分）が不正です");
                return;
            }

            // The time is stored before registration, so it is kept even if registration fails.
            DataRepository.SetTaskStartTime(hour, minute);

            // The import button stays disabled during registration and is afterwards re-enabled
            // from the folder's existence, whatever the outcome.
            btnImport.IsEnabled = false;
            try
            {
                ITaskService service = new TaskSchedulerClass();

                // All-null arguments connect to the local Task Scheduler as the current user.
                service.Connect(null, null, null, null);

                ITaskFolder rootFolder = null;
                try
                {
                    rootFolder = service.GetFolder(Const.TASK_ROOT_FOLDER);

                    ITaskDefinition task = service.NewTask(0);
                    IRegistrationInfo regInfo = task.RegistrationInfo;
                    IExecAction action = (IExecAction)task.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                    ITimeTrigger trigger = (ITimeTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME);
                    ITaskSettings settings = task.Settings;

                    regInfo.Author = "ZenraVel";
                    regInfo.Description = "ファーストケア - スマイルサーブ連携タスク";

                    IPrincipal principal = task.Principal;
                    // The task runs as the current user with S4U logon, which needs no stored
                    // password and runs whether or not the user is logged on, at the highest run
                    // level.
                    principal.UserId = System.Environment.UserDomainName + @"\" + System.Environment.UserName;
                    principal.LogonType = _TASK_LOGON_TYPE.TASK_LOGON_S4U;
                    principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;

                    settings.Hidden = false;
                    settings.Priority = 6;

                    // StartBoundary is a fixed past day at the chosen time with zero-padded
                    // fields, and a 24-hour repetition makes it fire daily; for example, hour 7
                    // and minute 5 give T07:05:00.
                    trigger.StartBoundary = $"2020-04-01T{hour.ToString("D2")}:{minute.ToString("D2")}:00";
                    trigger.Repetition.Interval = "PT24H";
                    trigger.Enabled = true;

                    // A .dll extension is swapped for .exe so the task launches the executable,
                    // and the working directory is that executable's folder.
                    String appPath = Application.ResourceAssembly.Location;
                    appPath = appPath.Replace(".dll", ".exe");
                    String workPath = Path.GetDirectoryName(appPath);
                    action.Path = appPath;
                    // With this argument Login runs the import unattended and then shuts down.
                    action.Arguments = Const.ARG_EXEC_IMPORT;
                    action.WorkingDirectory = workPath;

                    try
                    {
                        // CREATE_OR_UPDATE replaces any task at the same path, so saving a new
                        // time updates the task instead of adding a second one.
                        rootFolder.RegisterTaskDefinition(
                        Const.TASK_PATH,
                        task,
                        (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE,
                        null,
                        null,
                        _TASK_LOGON_TYPE.TASK_LOGON_NONE,
                        null);

                        MessageBox.Show("タスクを登録しました");
                        CheckTaskState();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageBox.Show("タスクを登録する権限がありません。管理者として実行してください");
                    }
                    catch (Exception e2)
                    {
                        MessageBox.Show($"タスクの登録に失敗しました\n{e2.Message}");
                    }
                    finally
                    {
                        // COM objects are released explicitly rather than left for garbage
                        // collection.
                        if (rootFolder != null) Marshal.ReleaseComObject(rootFolder);
                    }

                }
                finally
                {
                    if (service != null) Marshal.ReleaseComObject(service);
                }
            }
            finally
            {
                btnImport.IsEnabled = Directory.Exists(DataRepository.GetReadFolder());
            }
        }

        /// <summary>
        /// Runs ImportTask.Exec once with the logged-in client and true as its second argument;
        /// both import buttons are disabled meanwhile, and only a result of 1 counts as success.
        /// </summary>
        private async void Button_OnClickExecMasterDataImport(object sender, RoutedEventArgs e)
        {
            btnImportMasterdata.IsEnabled = false;
            btnImport.IsEnabled = false;
            this.labelImportMasterStatus.Content = "手動取り込みしています...";
            this.labelImportMasterStatus.Foreground = new SolidColorBrush(Colors.Red);

            // タスクを今すぐ実行（一回だけ）
            ImportTask task = new ImportTask();
            int result = await task.Exec(_client, true);
            if (result == 1)
            {
                this.labelImportMasterStatus.Content = "手動取り込み手続きを完了しました。\nデータが反映されるまで時間がかかる場合があります。";
                this.labelImportMasterStatus.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                MessageBox.Show("通信に失敗しました");
                this.labelImportMasterStatus.Content = "ネットワークの状態を確認してください";
                this.labelImportMasterStatus.Foreground = new SolidColorBrush(Colors.Red);
            }

            // Re-enables the full import only if the read folder still exists.
            btnImport.IsEnabled = Directory.Exists(DataRepository.GetReadFolder());
            btnImportMasterdata.IsEnabled = true;
        }

        /// <summary>
        /// Same flow as the button above, but passes false, the value the scheduled run also uses,
        /// and reports in the other status label.
        /// </summary>
        private async void Button_OnClickExecImport(object sender, RoutedEventArgs e)
        {
            btnImportMasterdata.IsEnabled = false;
            btnImport.IsEnabled = false;
            this.labelImportStatus.Content = "手動取り込みしています...";
            this.labelImportStatus.Foreground = new SolidColorBrush(Colors.Red);

            // タスクを今すぐ実行（一回だけ）
            ImportTask task = new ImportTask();
            int result = await task.Exec(_client, false);
            if (result == 1)
            {
                this.labelImportStatus.Content = "手動取り込み手続きを完了しました。\nデータが反映されるまで時間がかかる場合があります。";
                this.labelImportStatus.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                MessageBox.Show("通信に失敗しました");
                this.labelImportStatus.Content = "ネットワークの状態を確認してください";
                this.labelImportStatus.Foreground = new SolidColorBrush(Colors.Red);
            }

            btnImport.IsEnabled = Directory.Exists(DataRepository.GetReadFolder());
            btnImportMasterdata.IsEnabled = true;
        }

        private void Button_OnClickLogout(object sender, RoutedEventArgs e)
        {

        }

        private void _taskMinute_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void _taskHour_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
