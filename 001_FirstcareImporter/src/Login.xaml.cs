/*
 * Login window that also serves as the entry point for scheduled runs. On load it fills the fields
 * from the stored office ID and decrypted password. If the only argument is the import argument,
 * it logs in, calls ImportTask.Exec and shuts down; otherwise it logs in automatically when an
 * office ID is stored. A successful interactive login saves the credentials and replaces this
 * window with Setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstcareImporter.Lib;

namespace FirstcareImporter
{
    /// <summary>
    /// Login.xaml の相互作用ロジック
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();

            Loaded += OnLoad;
        }

        private async void OnLoad(object sender, EventArgs a)
        {
            String[] cmdLine = System.Environment.GetCommandLineArgs();
            String officeId = DataRepository.GetCareOfficeId();
            String pwd = DataRepository.GetLoginPassword();
            _officeID.Text = officeId;
            _password.Password = pwd;

            // GetCommandLineArgs puts the executable path at index 0, so a length of 2 means
            // exactly one argument.
            if (cmdLine.Length == 2)
            {
                if (cmdLine[1].Equals(Const.ARG_EXEC_IMPORT))
                {
                    // インポート実行
                    ZenraVelRequest client = new ZenraVelRequest();
                    // In import mode the stored values are used directly; a failed login skips the
                    // import, but the application still shuts down.
                    LoginResponse resp = await client.Login(officeId, pwd);
                    if (resp.status.Equals("1"))
                    {
                        _loginButton.Content = "定時インポート処理を実行中...";
                        _loginButton.IsEnabled = false;
                        ImportTask task = new ImportTask();
                        // Passes false as the second argument, the same value Setting uses for its
                        // full-import button.
                        await task.Exec(client, false);
                    }
                    App.Current.Shutdown();
                }
            }
            else
            {
                if (officeId != null && officeId.Length > 0)
                {
                    _officeID.Text = officeId;
                    _password.Password = pwd;
                    StartLogin();
                }
            }            
            

            Console.WriteLine("start Login");
        }

        /// <summary>
        /// The button's original caption and enabled state are restored in finally, whether the
        /// login succeeds, fails or throws; any status other than "1" shows the server's message or
        /// a default one.
        /// </summary>
        private async void StartLogin()
        {
            object btnText = _loginButton.Content;
            _loginButton.Content = "ログインしています...";
            _loginButton.IsEnabled = false;
            
            try
            {
                ZenraVelRequest client = new ZenraVelRequest();
                LoginResponse res = await client.Login(_officeID.Text, _password.Password);
                if (res.status.Equals("1"))
                {
                    // Credentials are saved only after the server accepts them, so the stored
                    // values have logged in at least once.
                    DataRepository.SetCareOfficeId(_officeID.Text);
                    DataRepository.SetLoginPassword(_password.Password);
                    ShowSetting(client);
                }
                else
                {
                    if(res.message != null)
                    {
                        MessageBox.Show(res.message);
                    }
                    else
                    {
                        MessageBox.Show("事業所IDかパスワードが間違っています");
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("エラーが発生しました");
            }
            finally
            {
                _loginButton.Content = btnText;
                _loginButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Setting's constructor reads the client from App.Current.Properties, so it must be stored
        /// there before Setting is created.
        /// </summary>
        private void ShowSetting(ZenraVelRequest client)
        {
            App.Current.Properties[Const.DATA_KEY_API_CLIENT] = client;
            var setting = new Setting();
            setting.Show();
            this.Close();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            StartLogin();
        }
    }
}
