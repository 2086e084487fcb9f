/*
 * Runs an uninstall from a confirmation window: OK removes a scheduled task, clears the data
 * repository and deletes the files beside the running executable, then closes the window. Closing
 * the window after a successful run writes a batch file to the parent directory and starts it
 * hidden; the batch waits a second, removes the executable's whole folder, then deletes itself.
 * Cancel shuts the application down without removing anything.
 */
using FirstcareImporter.Lib;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Uninstaller
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private static string UninstallBatchFileName = "UninstallBatch.bat";
        /// <summary>
        /// Set only when the OK work finishes without throwing; DeleteOwn writes and starts the
        /// batch only when this is true.
        /// </summary>
        private bool CheckOwnDelete = false;
        public MainWindow()
        {
            InitializeComponent();
            this.Closed += MainWindow_Closed;
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // 自身を削除する
                DeleteOwn();
            }
            catch (Exception)
            {
            }
        }

        private void Button_Cancel(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void Button_OK(object sender, RoutedEventArgs e)
        {
            try
            {
                // Result blocks the UI thread until the work ends; an exception inside the task is
                // rethrown here and caught below, leaving CheckOwnDelete false.
                if (Task.Run(
                    () =>
                    {
                        // タスクスケジュールの削除
                        ImportTaskScheduler.DeleteTask();

                        // ファイルの削除
                        DataRepository.Clear();
                        DeleteFiles();
                        return true;
                    }
                ).Result)
                    this.CheckOwnDelete = true;

            }
            catch 
            {
                MessageBox.Show("アンインストールに失敗しました");
            }
            // Runs in both outcomes, raising Closed and so DeleteOwn.
            this.Close();
        }
        public void DeleteOwn()
        {
            if (this.CheckOwnDelete)
            {
                // バッチファイルを作る
                var basedir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0])) + "\\";
                var batchfile = "";
                // The batch runs from the parent folder so the folder it removes is not its
                // working directory, e.g. for C:\App\Tool\x.exe it runs in C:\App\ and removes
                // "Tool"; the timeout gives this process a second to exit and release the
                // executable.
                batchfile += $"cd /d \"{basedir}..\\\"\r\n";
                batchfile += $"timeout /t 1\r\n";
                var deleteDir = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0])));
                batchfile += $"rd /s /q \"{deleteDir}\"\r\n";
                batchfile += $"del /f \"{UninstallBatchFileName}\"";

                // バッチファイルを書きだす
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);  // ANSI互換はCP932となる。
                // Shift_JIS lets the console read non-ASCII paths in that code page; the provider
                // registered above makes this encoding available to GetEncoding.
                System.IO.File.WriteAllText($"{basedir}..\\{UninstallBatchFileName}", batchfile, Encoding.GetEncoding("Shift_JIS"));

                // バッチファイルの実行
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = $"{basedir}..\\{UninstallBatchFileName}";
                    p.StartInfo.Verb = "open";
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                }
            }
        }
        bool DeleteFiles()
        {
            bool ret = true;
            try
            {
                var files = System.IO.Directory.EnumerateFiles(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0])), "*", System.IO.SearchOption.TopDirectoryOnly);
                var execfilePath = System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
                foreach (var file in files)
                {
                    try
                    {
                        // The running executable is locked, so it is left for the batch to remove
                        // with its folder.
                        if (execfilePath != file) // 自身は後で削除する
                            System.IO.File.Delete(file);
                    }
                    catch
                    {
                        // A file that cannot be deleted marks the result false, but the loop goes
                        // on to the remaining files.
                        ret = false;
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
    }
}
