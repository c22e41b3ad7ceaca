/*
 * Real-name dialog. It checks the entered name and ID number and sends them, with the user id and
 * session id, through SDKController.RequestBindCard. On success it hides, runs the caller's
 * delegate and then closes. Placeholder labels show while their boxes are empty, and the
 * borderless window can be dragged with the mouse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for FcmWindow.xaml
    /// </summary>
    public partial class FcmWindow : Window
    {
        Delegate _fcmDel;
        SDKController _SDKController;
        string _uid;
        string _sessionid;

        public FcmWindow(string uid, string sessionid, Delegate del)
        {
            InitializeComponent();

            this._uid = uid;
            this._sessionid = sessionid;
            this._fcmDel = del;
            _SDKController = SDKController.Instance;
            ShowInTaskbar = false;
        }

        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            string name = NameBox.Text;
            string idCard = IdCardBox.Text;

            String err = "";
            // The checks run in order and only the first failure is shown. An ID passes only if
            // Utils.CheckPasswordFormat accepts it and it is exactly 18 characters long.
            if (name.Length < 1)
                err = "请输入真实姓名";
            else if (idCard.Length < 1)
                err = "请输入身份证号码";
            else if (!Utils.CheckPasswordFormat(idCard))
                err = "身份证格式不对";
            else if (idCard.Length != 18)
                err = "身份证长度不对";
            if (err.Length > 0)
            {
                MessageBox.Show(err);
                return;
            }

            JObject jsonData = new JObject { { "userid", _uid }, { "truename", name }, { "id_card", idCard }, { "sessionid", _sessionid } };
            if (_SDKController.RequestBindCard(jsonData))
            {
                this.Hide();
                // The delegate is invoked with no arguments, so it must take none. The window is
                // hidden first and closed only after the delegate returns.
                Dispatcher.Invoke(this._fcmDel, new Object[] { });

                this.Close();
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            NameText.Visibility = NameBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            IdCardText.Visibility = IdCardBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not down, for example on a right
                // click, so the exception is ignored.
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
