/*
 * Browser-login dialog. It opens the login page URL from SDKController in an embedded browser and
 * passes each address it navigates to into CheckQQLoginParams. Once that check accepts an address,
 * the window hides, runs the caller's delegate and closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for ThirdLoginWindow.xaml
    /// </summary>
    public partial class ThirdLoginWindow : Window
    {
        Delegate _loginDel;
        SDKController _SDKController;

        //type 0: QQ, 1: 微信
        public ThirdLoginWindow(int type, Delegate del)
        {
            InitializeComponent();

            this._loginDel = del;
            _SDKController = SDKController.Instance;
            ShowInTaskbar = false;

            // Only type 0 picks GetQQLoginUrl; any other value picks GetWXLoginUrl. With a null or
            // empty URL nothing is loaded.
            string url = type == 0 ? _SDKController.GetQQLoginUrl() : _SDKController.GetWXLoginUrl();
            if (url != null && url.Length > 0)
                LoginBrowser.Navigate(url);
        }

        private void LoginBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            if (e.Uri != null && _SDKController.CheckQQLoginParams(e.Uri.ToString()))
            {
                this.Hide();
                Dispatcher.Invoke(this._loginDel, new Object[] { });

                this.Close();
            }
        }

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
    }
}
