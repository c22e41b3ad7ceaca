/*
 * Phone-login dialog. The code button checks the number and asks SDKController to send a code. The
 * login button checks both fields and sends them through RequestMobileLogin; on success the window
 * hides, runs the caller's delegate with no arguments and closes. Placeholder labels hide while
 * their box has text, and the borderless window can be dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for MobileLoginWindow.xaml
    /// </summary>
    public partial class MobileLoginWindow : Window
    {
        Delegate _loginDel;
        SDKController _SDKController;

        public MobileLoginWindow(Delegate del)
        {
            InitializeComponent();

            this._loginDel = del;
            _SDKController = SDKController.Instance;
            ShowInTaskbar = false;
        }

        //手机号和验证码不能为空, 只能由数字组成
        private bool CheckNumber(string text, string name)
        {
            string err = "";
            if (text.Length < 1)
                err = "请输入" + name;
            else if (!Utils.CheckPhoneCodeFormat(text))
                err = name + "只能由数字组成";

            if (err.Length > 0)
                MessageBox.Show(err);

            return err.Length == 0;
        }

        private void Btn_Code_Click(object sender, RoutedEventArgs e)
        {
            if (CheckNumber(PhoneBox.Text, "手机号"))
                _SDKController.GetPhoneCode(PhoneBox.Text);
        }

        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            // Evaluation stops at the first failed check, so at most one message box appears per
            // click.
            if (!CheckNumber(PhoneBox.Text, "手机号") || !CheckNumber(CodeBox.Text, "验证码"))
                return;

            JObject jsonData = new JObject { { "phone", PhoneBox.Text }, { "code", CodeBox.Text } };
            if (_SDKController.RequestMobileLogin(jsonData))
            {
                this.Hide();
                Dispatcher.Invoke(this._loginDel, new Object[] { });

                this.Close();
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            PhoneText.Visibility = PhoneBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            CodeText.Visibility = CodeBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, so the exception is ignored.
                this.DragMove();
            }
            catch { }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
