/*
 * Registration dialog. The Send handler requires the agreement box to be ticked, runs CheckFormat
 * over the five inputs, then passes a JObject of account, password, name, ID number and selected
 * server id to the shared SDKController. On success it may save the credentials to a local file
 * and reports type 33. It then hides itself, runs the opener's delegate synchronously and closes.
 * On failure the window stays open, and a message box has already been shown. Hint labels follow
 * whether each input box is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for RegistWindow_norvefen.xaml
    /// </summary>
    public partial class RegistWindow_norvefen : Window
    {
        /// <summary>
        /// Callback supplied by the opener. It is invoked with an empty argument array, so it must
        /// take no parameters.
        /// </summary>
        Delegate _registerDel;
        SDKController _SDKController;
        ServerController _serverInstance;

        public RegistWindow_norvefen(Delegate del)
        {
            InitializeComponent();

            this._registerDel = del;
            this.InitUI();
        }

        /// <summary>
        /// Runs after InitializeComponent, so the named controls already exist. It caches the two
        /// singletons the handlers use and starts with the agreement box unchecked.
        /// </summary>
        private void InitUI()
        {
            _SDKController = SDKController.Instance;
            _serverInstance = ServerController.Instance;

            ShowInTaskbar = false;

            //是否同意
            ReadCheck.IsChecked = false;
        }

        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            string account = AccountBox.Text;
            string password = PasswordBox.Password;
            string passwordAffirm = PasswordAffirmBox.Password;
            string name = NameBox.Text;
            string idCard = IdCardBox.Text;

            // Only an explicit false stops here. IsChecked is a nullable bool, so a null
            // (indeterminate) state goes on to validation.
            if (ReadCheck.IsChecked == false)
            {
                MessageBox.Show("请同意用户协议!", "提示");
                return;
            }

            if (!CheckFormat())
                return;

            // These keys must match the names RequestRegist reads. No phone or phoneCode is sent,
            // so those read back as null there.
            JObject jsonData = new JObject { { "account", account }, { "password", password }, { "name", name }, { "idCard", idCard }, { "serverId", _serverInstance._selectServerId } };
            bool r = _SDKController.RequestRegist(jsonData);
            if (r)
            {
                // Credentials go to the local text file only when the server controller is not in
                // netbar mode.
                if (!_serverInstance._isNetbar)
                    Utils.SaveAccount("天使之战账号.txt", account, password);

                _SDKController.ReportData(33);

                // The window is hidden first so it is out of sight while the callback runs.
                // Dispatcher.Invoke blocks until the delegate returns, and only then is the window
                // closed.
                this.Hide();
                Dispatcher.Invoke(this._registerDel, new Object[] { });

                this.Close();
            }
        }

        /// <summary>
        /// Returns true only when no error was found; otherwise it shows exactly one message box.
        /// </summary>
        private bool CheckFormat()
        {
            string account = AccountBox.Text;
            string password = PasswordBox.Password;
            string passwordAffirm = PasswordAffirmBox.Password;
            string name = NameBox.Text;
            string idCard = IdCardBox.Text;

            String err = "";
            // The account chain stops at its first failure, and presence and match checks come
            // before format and length. For example, account abc with matching passwords reaches
            // the length test, if the format helper accepts it, and fails 6-20.
            if (account.Length < 1)
                err = "请输入账号";
            else if (password.Length < 1)
                err = "请输入密码";
            else if (passwordAffirm.Length < 1)
                err = "请输入确认密码";
            else if (password != passwordAffirm)
                err = "两次输入的密码不一样";
            else if (!Utils.CheckRegistAccountFormat(account))
                err = "账号只能由字母,下划线和数字组合";
            else if (!Utils.CheckPasswordFormat(password))
                err = "密码只能由字母和数字组合";
            else if (account.Length < 6 || account.Length > 20)
                err = "账号长度必须是6-20位";
            else if (password.Length < 6 || password.Length > 20)
                err = "密码长度必须是6-20位";

            //实名
            if (name.Length < 1)
                err = "请输入真实姓名";
            else if (idCard.Length < 1)
                err = "请输入身份证号码";
            else if (!Utils.CheckPasswordFormat(idCard))
                err = "身份证格式不对";
            else if (idCard.Length != 18)
                err = "身份证长度不对";

            // The real-name chain runs whatever the account chain found, so its message replaces
            // any earlier one. With passwords abc123 and abc124 and a 17-character ID number, only
            // the ID length message appears. The ID number goes through the same format helper as
            // the password and must then be exactly 18 characters.
            if (err.Length > 0)
                MessageBox.Show(err);

            return err.Length == 0;
        }

        /// <summary>
        /// Any text input containing a non-digit is marked handled and dropped, so typing admits
        /// only 0-9.
        /// </summary>
        private void PhonePreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// True only for a non-empty string of ASCII letters and digits. The anchors reject
        /// underscores and every other character.
        /// </summary>
        public bool CheckAccount(String str)
        {
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(@"^[0-9a-zA-Z]+$");
            return reg1.IsMatch(str);
        }

        /// <summary>
        /// Two overloads let both TextChangedEventArgs events and RoutedEventArgs events, such as
        /// PasswordBox.PasswordChanged, share one refresh.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            OnChanged();
        }

        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Each hint label is visible only while its box is empty. For example, one character typed
        /// into AccountBox hides AccountText.
        /// </summary>
        private void OnChanged()
        {
            AccountText.Visibility = AccountBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            PasswordText.Visibility = PasswordBox.Password.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            PasswordAffirmText.Visibility = PasswordAffirmBox.Password.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            NameText.Visibility = NameBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            IdCardText.Visibility = IdCardBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is not pressed, as on a
        /// right click. The empty catch ignores that.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextMouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void TextMouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// What opens depends on the SDK channel; on channel 3 nothing opens.
        /// </summary>
        private void AgreementClick(object sender, MouseButtonEventArgs e)
        {
            _SDKController.GoAgreement();
        }
    }
}
