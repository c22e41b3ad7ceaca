/*
 * Runs a WPF game launcher window. It loads per-user settings from an XML file, falling back to an
 * INI install file on first run, and fetches the game list, version, banner images and notices for
 * the selected game. It also handles account, third-party, phone and registration logins, each of
 * which continues into LoginBack, where real-name binding may be required before StartGame runs.
 * StartGame validates state and diverts to a progress window while a first-install download is
 * pending or running; otherwise it writes config files and launches the game executable. Download
 * and unzip report back through callbacks, and a Forms timer animates the unzip phase before
 * UZipSuccess rechecks versions and starts the game.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;
using System.Web;
using System.Xml.Linq;
using System.Net;

using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading;
using System.Linq;
using System.Windows.Threading;




namespace MuLauncher
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Process-count limit used by KillMuchGameProcesses: once more than this many (3)
        /// instances of the selected game are running, every instance is killed.
        /// </summary>
        private int _clientMax = 3;

        /// <summary>
        /// Shared singletons holding server, game-selection, login and session state; many of their
        /// fields are read and written directly throughout this window.
        /// </summary>
        private ServerController _serverInstance;
        private SDKController _SDKController;
        /// <summary>
        /// In-memory user data document and its root element, whose attributes hold install
        /// parameters, account, password and MAC, with per-game child elements. Changes stay in
        /// memory until saved on close or at game start.
        /// </summary>
        private XmlDocument _xmlDoc;
        private XmlElement _xmlRoot;
        private BackgroundWorker bgWorker;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Process name of the last launched game; CheckStartGame refuses a new launch while any
        /// process with this name runs.
        /// </summary>
        private String _startGame;
        /// <summary>
        /// Holds a third-party account token while the live token is blanked for real-name binding;
        /// fcmSuccess puts it back.
        /// </summary>
        private String oldToken;

        /// <summary>
        /// Number of banner images loaded; the carousel timer only rotates when this exceeds one.
        /// </summary>
        private int ImageCount;

        private SrvInfo _curSrvInfo;

        /// <summary>
        /// _needDownload and _needUpdate come from the version check; _downloading blocks a second
        /// DownloadHttpFile call and stays true until unzipping finishes.
        /// </summary>
        private bool _needUpdate;
        private bool _needDownload;
        private bool _downloading;
        private int _step;//模拟进度条一次进度
        /// <summary>
        /// Grows by _interval milliseconds per timer tick while the download runs, and later sets
        /// the speed of the unzip animation.
        /// </summary>
        private int _downloadTime;//模拟进度条一次进入后消耗的时间
        /// <summary>
        /// Forms timer that calls HandleProgressTime every _interval ms; it is created stopped and
        /// only started by ShowQuickProgress.
        /// </summary>
        private System.Windows.Forms.Timer _progresTimer;
        /// <summary>
        /// True between download completion and UZipSuccess; it switches HandleProgressTime from
        /// timing the download to advancing the unzip animation.
        /// </summary>
        private bool _uZiping;

        /// <summary>
        /// Created on demand by CheckLuncherUpdateOrDown while the main window is hidden, then
        /// closed and cleared in UZipSuccess.
        /// </summary>
        private ProgressWindow_norvefen progressWindow;
        public delegate void DownloadCompletedAction(string filePath, string gamePath, string gameId);
        /// <summary>
        /// Set when the user data had no InstallName attribute. It changes the login, start and
        /// reporting paths throughout the window.
        /// </summary>
        private bool _firstInstall = false;//第一次安装
        /// <summary>
        /// Drives the banner carousel every five seconds; PageButtonClick stops and restarts it.
        /// </summary>
        private System.Windows.Forms.Timer checkTimer = new System.Windows.Forms.Timer();
        #region window&&init

        /// <summary>
        /// All setup runs inside one try block, so a failure at any step shows the exception text
        /// in a message box and skips the remaining steps.
        /// </summary>
        public MainWindow()
        {

            try
            {
                //解决32位程序跑在64位系统上为井字问题
                Utils.SetWebBrowserFeatures(9);
                Utils.BrowserEmulationSet();
                InitializeComponent();

                // Routes unhandled UI-thread exceptions to a message box; the handler leaves
                // Handled unset.
                System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
                _serverInstance = ServerController.Instance;
                _SDKController = SDKController.Instance;
                bgWorker = new BackgroundWorker();
                _dispatcherTimer = new DispatcherTimer();
                // The interval comes from the _interval field initializer (20 ms), which runs
                // before this constructor body. Enabling and then stopping the timer leaves it
                // idle until ShowQuickProgress starts it.
                _progresTimer = new System.Windows.Forms.Timer();
                _progresTimer.Tick += new EventHandler(HandleProgressTime);
                _progresTimer.Interval = _interval;
                _progresTimer.Enabled = true;
                _progresTimer.Stop();

                InitUI();
                // InitUserData writes netbar, openFcm and place values onto the singletons, so it
                // must run after they are assigned above.
                InitUserData();
            }
            catch (Exception e)
            {
                MessageBox.Show("报错拉 ~~ " + e.ToString());
            }
        }
        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message + "\r\n" + e.Exception.StackTrace, "系统信息launcher");
        }
        /// <summary>
        /// Shows the main layer and starts the carousel timer. TimerCheck does nothing until
        /// InitImagePanel sets ImageCount above one.
        /// </summary>
        private void InitUI()
        {
            MainLayer.Visibility = Visibility.Visible;
            checkTimer.Tick += new EventHandler(TimerCheck);
            checkTimer.Interval = 5000;
            checkTimer.Enabled = true;
            checkTimer.Start();
        }
        /// <summary>
        /// Advances the carousel one page and wraps to the first: with three images the index goes
        /// 0, 1, 2, 0. Both ImageIndex and _pageIndex are updated so the scroll target and the page
        /// dots agree.
        /// </summary>
        private void TimerCheck(Object myObject, EventArgs myEventArgs)
        {
            if (ImageCount > 1)
            {
                ImageIndex++;
                if (ImageIndex > ImageCount - 1)
                {
                    ImageIndex = 0;
                }
                _pageIndex = ImageIndex;
                JumpToTargetScrollView();
                ShowPage();
            }
        }

        /// <summary>
        /// Carousel position used by the timer; TimerCheck and PageButtonClick keep it equal to
        /// _pageIndex.
        /// </summary>
        private int ImageIndex = 0;
        /// <summary>
        /// DownloadCompletedHandler puts the bar at this share (90), and the unzip animation fills
        /// the remaining 10 points.
        /// </summary>
        private int _downloadPercent = 90;//下载进度下载占这个比重
        /// <summary>
        /// Tick period in milliseconds for _progresTimer, which is also the amount _downloadTime
        /// grows per tick.
        /// </summary>
        private int _interval = 20;
        private void InitUserData()
        {
            // A missing or unreadable user data file is ignored, so loading starts from an empty
            // document.
            _xmlDoc = new XmlDocument();
            try
            {
                if (File.Exists(Utils.getUserDataPath()))
                    _xmlDoc.Load(Utils.getUserDataPath());
            }
            catch
            {
            }

            // An empty or unparsed document has no root, so a UserData root is created here; every
            // later attribute read and write relies on it existing.
            _xmlRoot = _xmlDoc.DocumentElement;
            if (_xmlRoot == null)
            {
                _xmlRoot = _xmlDoc.CreateElement("UserData");
                _xmlDoc.AppendChild(_xmlRoot);
            }

            string installName = string.Empty;
            string CMDStr = string.Empty;
            string Netbar = string.Empty;
            string openFcm = string.Empty;
            // An InstallName attribute means the install values were cached on an earlier run.
            // Otherwise the four values are read from param.ini under the root path and cached as
            // attributes, and the run counts as a first install even if the INI read fails.
            if (_xmlRoot.HasAttribute("InstallName"))
            {
                installName = _xmlRoot.GetAttribute("InstallName");
                CMDStr = _xmlRoot.GetAttribute("CMD");
                Netbar = _xmlRoot.GetAttribute("Netbar");
                openFcm = _xmlRoot.GetAttribute("openFcm");
            }
            else
            {
                try
                {
                    installName = IniFileUtils.ReadContentValue("InstallParam", "InstallName", Utils.getRootPath() + "param.ini");
                    CMDStr = IniFileUtils.ReadContentValue("InstallParam", "CMD", Utils.getRootPath() + "param.ini");
                    Netbar = IniFileUtils.ReadContentValue("InstallParam", "NETBAR", Utils.getRootPath() + "param.ini");
                    openFcm = IniFileUtils.ReadContentValue("InstallParam", "openFcm", Utils.getRootPath() + "param.ini");
                    _xmlRoot.SetAttribute("InstallName", installName);
                    _xmlRoot.SetAttribute("CMD", CMDStr);
                    _xmlRoot.SetAttribute("Netbar", Netbar);
                    _xmlRoot.SetAttribute("openFcm", openFcm);
                }
                catch
                {
                }

                _firstInstall = true;
            }
            // A flag counts as set whenever its string is non-empty, so any value, including "0",
            // turns it on.
            _serverInstance._isNetbar = Netbar != null && Netbar.Length > 0;
            _serverInstance._isOpenFcm = openFcm != null && openFcm.Length > 0;
            // Whatever openFcm held, _isOpenFcm always ends up true.
            _serverInstance._isOpenFcm = true;//硬写
            // One parsed parameter fills place_id; two fill place_id and then place_token. Any
            // other count leaves both unchanged.
            List<String> startParams = Utils.GetInstallParams(installName, CMDStr, 1);
            if (startParams.Count == 1)
            {
                _serverInstance.place_id = startParams[0];
            }
            else if (startParams.Count == 2)
            {
                _serverInstance.place_id = startParams[0];
                _serverInstance.place_token = startParams[1];
            }
            // The current MAC string is recorded on every run, but it reaches disk only when the
            // document is saved.
            String macstr = Utils.GetMacAddressByNetworkInformation(false);
            _xmlRoot.SetAttribute("MAC", macstr);
            
            string versionStr = "";
            if (_xmlRoot.HasAttribute("LauncherVersion"))
            {
                versionStr = _xmlRoot.GetAttribute("LauncherVersion");
            }

            // Report code 31 is sent only on first install, and _isReport stops a second send from
            // this window instance.
            if (_firstInstall && !_isReport)
            {
                _SDKController.ReportData(31);
                _isReport = true;
            }
        }
        #endregion

        #region btnHandler
        /// <summary>
        /// DragMove throws when the left button is not down, so the exception is swallowed to let
        /// clicks with other buttons pass.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The password attribute is removed before saving, so the file keeps only the account.
        /// Close then goes through Window_Closing for confirmation.
        /// </summary>
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            _xmlRoot.RemoveAttribute("password");
            _xmlDoc.Save(Utils.getUserDataPath());
            this.Close();
        }

        /// <summary>
        /// Kills every instance of the selected game, not just the surplus, once the count exceeds
        /// _clientMax: with four running all four stop, with three none do.
        /// </summary>
        private void KillMuchGameProcesses()
        {
            string gameName = _serverInstance.GetGameName(_serverInstance._selectGame);
            Process[] pArray = Process.GetProcessesByName(gameName);
            var gameProcesses = pArray.ToList();
            if (gameProcesses.Count > _clientMax)
            {
                foreach (Process instance in Process.GetProcessesByName(gameName))
                {
                    instance.Kill();
                }
            }
        }

        /// <summary>
        /// On Yes, the method trims game processes and deletes the per-game config file written by
        /// StartGame. It then shuts down and forces process exit. On No the close is cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("是否退出登陆器？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                KillMuchGameProcesses();
                //游戏运行kill掉所有的GameConfig
                string gameConfigPath = Utils.getGameConfigPath(_serverInstance._selectGame);
                if (File.Exists(gameConfigPath))
                {
                    try
                    {
                        File.Delete(gameConfigPath);
                    }
                    catch
                    {
                    }
                }
                Application.Current.Shutdown();
                System.Environment.Exit(0);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void GameSetBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void WindowsStyleBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The link handlers below share one pattern: look up the selected game's model data,
        /// return if it is absent, otherwise open one of its URLs.
        /// </summary>
        private void OfficialWebBtn_Click(object sender, MouseButtonEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.homeURL);
        }

        private void OnlineStrategyBtn_Click(object sender, MouseButtonEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.strategyURL);
        }

        private void GameDataBtn_Click(object sender, MouseButtonEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.gameDataURL);
        }

        private void OnlineServiceBtn_Click(object sender, MouseButtonEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.helpURL);
        }

        private void GameRechargeBtn_Click(object sender, MouseButtonEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.rechargeURL);
        }

        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            this.AccountLogin();
        }

        /// <summary>
        /// Any failure while getting or opening the recovery URL is ignored.
        /// </summary>
        private void Btn_Forget_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string ForgetUrl = _SDKController.GetForgetUrl();
                Utils.OpenUrl(ForgetUrl);
            }
            catch (Exception)
            {
            }
        }

        private void TextMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void TextMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Each placeholder label is hidden while its box has text. Two overloads exist because the
        /// text box and password box raise different event argument types.
        /// </summary>
        private void OnLoginTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            AccountText.Visibility = AccountBox.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            PasswordText.Visibility = PasswordBox.Password.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
        private void OnLoginTextChanged(object sender, RoutedEventArgs e)
        {
            AccountText.Visibility = AccountBox.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            PasswordText.Visibility = PasswordBox.Password.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        private delegate void ThirdLoginDel();
        /// <summary>
        /// Third-party login sends report code 34 before continuing into the shared post-login
        /// flow.
        /// </summary>
        private void ThirdLoginSuccess()
        {
            _SDKController.ReportData(34);
            LoginBack();
        }
        private void Btn_QQ_Click(object sender, MouseButtonEventArgs e)
        {
            // Mode values 0 and 1 distinguish the two third-party login buttons; the dialog is
            // modal and calls ThirdLoginSuccess on success.
            ThirdLoginWindow window = new ThirdLoginWindow(0, new ThirdLoginDel(ThirdLoginSuccess));
            window.Owner = this;
            window.ShowDialog();
        }

        private void Btn_WeiXin_Click(object sender, MouseButtonEventArgs e)
        {
            ThirdLoginWindow window = new ThirdLoginWindow(1, new ThirdLoginDel(ThirdLoginSuccess));
            window.Owner = this;
            window.ShowDialog();
        }

        private delegate void RegisterDel();
        private void Btn_Random_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens the registration dialog; RegisterSuccess stores the new credentials in user
            // data before continuing.
            RegistWindow_norvefen window = new RegistWindow_norvefen(new RegisterDel(RegisterSuccess));
            window.Owner = this;
            window.ShowDialog();
        }

        private delegate void mobileLoginDel();
        private void Btn_Phone_Click(object sender, MouseButtonEventArgs e)
        {
            MobileLoginWindow window = new MobileLoginWindow(new mobileLoginDel(MobileLoginSuccess));
            window.Owner = this;
            window.ShowDialog();
        }
        /// <summary>
        /// Phone login continues straight into LoginBack without storing credentials in user data.
        /// </summary>
        private void MobileLoginSuccess()
        {
            LoginBack();
        }
        /// <summary>
        /// Common continuation after every login. If real-name binding is required and the user is
        /// unbound, the binding dialog opens instead of starting the game. Otherwise the account
        /// boxes refresh and the game starts, after first requesting role info and multi-game data
        /// unless this is a first install.
        /// </summary>
        private void LoginBack()
        {
            if (_serverInstance._needRealName)
            {
                if (!_SDKController.UserIsBind())
                {
                    // Only third-party tokens are saved before clearing, so only they are restored
                    // by fcmSuccess.
                    if (_SDKController._isThirdAccount)
                    {
                        oldToken = _SDKController._token;
                    }
                    _SDKController._token = "";
                    RefreshAccount();
                    FcmWindow window = new FcmWindow(_SDKController._uid, _SDKController._sessionid, new fcmDelegate(fcmSuccess));
                    window.Owner = this;
                    window.ShowDialog();
                    return;
                }
            }
            this.RefreshAccount();

            if (_firstInstall) StartGame(true);
            else
            {
                Command.RequestRoleInfo(_serverInstance.GetRoleInfoUrl()); //发http请求游戏角色信息
                Command.checkMultiGameModData();
                this.StartGame(true);
            }
        }
        private delegate void fcmDelegate();
        /// <summary>
        /// Restores a saved third-party token, then repeats the full AccountLogin flow now that
        /// binding is done.
        /// </summary>
        private void fcmSuccess()
        {
            if (_SDKController._isThirdAccount)
            {
                _SDKController._token = oldToken;
            }
            this.AccountLogin();
        }
        /// <summary>
        /// Copies the SDK account and password into user data so RefreshAccount can show them; any
        /// later save strips the password again.
        /// </summary>
        private void LoginSuccess()
        {
            _xmlRoot.SetAttribute("account", _SDKController._account);
            _xmlRoot.SetAttribute("password", _SDKController._password);
            LoginBack();
        }

        /// <summary>
        /// Returns true when both boxes hold 1 to 20 characters. The first failing rule picks the
        /// tip: an empty account reports the account prompt even if the password is empty too. With
        /// showTips false the check fails silently, which StartGame and CheckStartGame rely on.
        /// </summary>
        private bool CheckAccount(bool showTips = false)
        {
            String account = AccountBox.Text;
            String password = PasswordBox.Password;
            String tip = "";
            if (account.Length < 1)
                tip = "请输入" + "账号";
            else if (password.Length < 1)
                tip = "请输入" + "密码";
            else if (account.Length < 1 || account.Length > 20)
                tip = "账号长度必须是6-20位";
            else if (password.Length < 1 || password.Length > 20)
                tip = "密码长度必须是6-20位";
            if (tip.Length > 0)
            {
                if (showTips)
                    MessageBox.Show(tip);
                return false;
            }
            return true;
        }


        private delegate void LoginDel();

        /// <summary>
        /// A token that still passes CheckToken skips the credential request and starts the game
        /// directly. Otherwise the typed credentials are checked with tips and sent with the
        /// selected server id. On success LoginSuccess runs through the dispatcher, leading on to
        /// LoginBack and StartGame.
        /// </summary>
        private void AccountLogin()
        {
            //检查是否需要重新token
            if (_SDKController.CheckToken())
            {
                StartGame(true);
            }
            else
            {
                if (CheckAccount(true))
                {
                    JObject loginParams = new JObject { { "account", AccountBox.Text },{ "password", PasswordBox.Password },{ "serverId", _serverInstance._selectServerId } };

                    bool ret = _SDKController.RequestLogin(loginParams);
                    if (ret)
                    {
                        this.Dispatcher.Invoke(
                            new LoginDel(this.LoginSuccess)
                            );
                    }
                }
            }

        }


        #endregion


        #region request
        /// <summary>
        /// Loaded fires on the UI thread, so Dispatcher.Invoke runs the body inline. The body
        /// requests the model list asynchronously, handles first-install auto-login or
        /// registration, restores remembered credentials, and sends SDK report "2".
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(
            (Action)(() =>
            {
                this.RequestModelList();

                if (_firstInstall)
                {
                    // Blocks the UI thread for 100 ms before the first-install login steps.
                    System.Threading.Thread.Sleep(100);

                    bool ret = false;
                    // On first install, a place token triggers an account lookup unless this is a
                    // netbar install. With a token but a failed or skipped lookup nothing more
                    // happens; with no token the registration dialog opens.
                    if (!_serverInstance._isNetbar)
                    {
                        if (_serverInstance.place_token != null && _serverInstance.place_token.Length > 0)
                            ret = _SDKController.GetPlaceAccount(_serverInstance.place_token);
                    }
                    if (_serverInstance.place_token != null && _serverInstance.place_token.Length > 0)
                    {
                        if (ret)
                        {
                            LoginBack();
                        }
                    }
                    else
                    {
                        RegistWindow_norvefen window = new RegistWindow_norvefen(new RegisterDel(RegisterSuccess));
                        window.Owner = this;
                        window.ShowDialog();

                    }
                }

                // The remember-password file decides what is restored. IsRemember "true" restores
                // account and password and ticks the box. Otherwise only the stored password,
                // saved empty when not remembered, is copied and the box is cleared.
                string filename = Utils.getPasswordPath(_serverInstance._selectGame);
                if (File.Exists(filename))
                {
                    using (StreamReader reader = File.OpenText(filename))
                    {
                        String strp = reader.ReadToEnd();
                        RembPassword pass = JsonConvert.DeserializeObject<RembPassword>(strp);
                        if (pass.IsRemember == "true")
                        {
                            _xmlRoot.SetAttribute("account", pass.account);
                            _xmlRoot.SetAttribute("password", pass.password);
                            RefreshAccount();
                            RembPassCheckBox.IsChecked = true;
                        }
                        else
                        {
                            _xmlRoot.SetAttribute("password", pass.password);
                            RefreshAccount();
                            RembPassCheckBox.IsChecked = false;
                        }
                    }
                }
                _SDKController.SDKReportData("2");
            })
            );

        }

        /// <summary>
        /// Same as LoginSuccess but reached from the registration dialog.
        /// </summary>
        private void RegisterSuccess()
        {
            _xmlRoot.SetAttribute("account", _SDKController._account);
            _xmlRoot.SetAttribute("password", _SDKController._password);
            LoginBack();
        }

        /// <summary>
        /// Fills the boxes only when both account and password attributes exist; otherwise the
        /// boxes keep their current text.
        /// </summary>
        private void RefreshAccount()
        {
            if (_xmlRoot.HasAttribute("account") && _xmlRoot.HasAttribute("password"))
            {
                AccountBox.Text = _xmlRoot.GetAttribute("account");
                PasswordBox.Password = _xmlRoot.GetAttribute("password");
            }
        }

        private void RefreshServer()
        {

        }
        /// <summary>
        /// Returns an empty string when launch may proceed, otherwise a message. Later checks
        /// overwrite earlier ones: outside first install and downloads, a pending update and then a
        /// missing executable replace any earlier tip. So a missing executable is reported even
        /// when the user is also not logged in.
        /// </summary>
        private string CheckStartGame()
        {
            String tip = "";
            string gameName = _serverInstance.GetGameName(_serverInstance._selectGame);
            if (_serverInstance._selectGame.Length < 1)
                tip = "请选择游戏";
            else if (_startGame != null && _startGame.Length > 0 && Process.GetProcessesByName(_startGame).ToList().Count > 0)
                tip = "已经有游戏在运行了";
            else if (!_SDKController.CheckToken() && !CheckAccount(false))
            {
                tip = "请先登陆";
            }
            if (!_firstInstall && !_downloading)
            {
                 if (_serverInstance.CheckGameUpdate(_serverInstance._selectGame))
                    tip = "请先更新游戏";
                string gameStartPath = Utils.getGameStartPath(_serverInstance._selectGame, gameName);
                if (!File.Exists(gameStartPath))
                    tip = "请先下载游戏";
            }

            return tip;
        }

        /// <summary>
        /// Returns true while a first install still needs files or any download is running, telling
        /// StartGame not to launch. The progress window is created once, and the main window is
        /// hidden and minimized.
        /// </summary>
        private bool CheckLuncherUpdateOrDown()
        {
            if ((_firstInstall && (_needDownload || _needUpdate)) || _downloading)
            {
                if (progressWindow == null)
                {
                    progressWindow = new ProgressWindow_norvefen();
                    progressWindow.Owner = this;
                    this.Hide();
                    progressWindow.Show();
                }
                try
                {
                    this.WindowState = System.Windows.WindowState.Minimized;
                }
                catch (Exception)
                {
                    ;
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Launch pipeline: validate with CheckStartGame, defer to the download flow, or log in
        /// again when credentials are typed but the token fails. Otherwise it builds launch
        /// parameters, persists settings, starts the executable, minimizes and logs out of the SDK
        /// session.
        /// </summary>
        private void StartGame(bool showTips = false)
        {
            String gameName = _serverInstance.GetGameName(_serverInstance._selectGame);
            String gameStartPath = Utils.getGameStartPath(_serverInstance._selectGame, gameName);

            String tip = CheckStartGame();
            if (tip.Length > 0)
            {
                if (showTips)
                    MessageBox.Show(tip, "提示");
            }
            else
            {
                if (CheckLuncherUpdateOrDown())
                {
                    return;
                }
                else if (CheckAccount() && !_SDKController.CheckToken())
                {
                    this.AccountLogin();
                }
                else
                {
                    // Falls back to the _fcm value when no real name is set. place_id becomes "0"
                    // when empty.
                    string realName = _SDKController._realName != null && _SDKController._realName.Length > 0 ? _SDKController._realName : _SDKController._fcm;
                    String placeId = "";
                    if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                        placeId = _serverInstance.place_id;
                    else
                        placeId = "0";

                    JObject paramsDic = new JObject
                    {
                        { "oper_mode", "2"},
                        { "gameId", _serverInstance._selectGame},
                        { "serverId", _serverInstance._selectServerId},
                        { "whitelist", _serverInstance._isWhiteIp? "1" : "0"},
                        { "modlist", _serverInstance._url_modInfo},
                        { "pid", _serverInstance._channelId},
                        { "token", _SDKController._token},
                        { "userid", _SDKController._uid},
                        { "agent_id", _serverInstance.agent_id},
                        { "place_id", placeId},
                        { "gid", _SDKController.GetGid()},
                        { "sessionid", _SDKController._sessionid},
                        { "quickSDK", "1"},
                        { "quickSubject", Command.GetSDKSubject()},
                        { "quickUrl", Command.GetSDKUrl()},
                        { "name", _SDKController._uname},
                        { "uuid", Utils.GetUUID()},
                        { "openid", _SDKController._openid},
                        { "realName", realName},
                        { "age", _SDKController._age},
                        { "bindPhone", _SDKController._bindPhone},
                        { "ext", "50"},
                        { "opName", "xypc"}, //项目名称区分谁在发送
                        { "time" , _SDKController._regTime},
                        { "VersionURL", _serverInstance._modelList.VersionURL},
                        { "tokenTime", _SDKController._overTime}
                    };

                    string[] _resolutionArray = Utils.getResolutionTable();
                    // Resolution indices are 1-based: index 1 selects the first table entry.
                    // InitResolution keeps the index at 1 or above.
                    string _resolution = _resolutionArray[_serverInstance._resolutionIndex - 1];

                    // Per-game settings live in a child element named by GetXmlName, created on
                    // first use. It records the last server id and the chosen resolution string.
                    XmlElement Element = (_xmlRoot.SelectSingleNode(_serverInstance.GetXmlName(_serverInstance._selectGame)) as XmlElement);
                    if (Element == null)
                    {
                        Element = _xmlDoc.CreateElement(_serverInstance.GetXmlName(_serverInstance._selectGame));
                        _xmlRoot.AppendChild(Element);
                    }
                    Element.SetAttribute("LastLoginServer", _serverInstance._selectServerId);
                    Element.SetAttribute("Resolution", _resolution);

                    string window = "1";
                    _startGame = gameName;

                    try
                    {
                        // The password attribute is stripped before saving, so neither save path
                        // in this window writes it to the user data file. Save failures are
                        // ignored and launch continues.
                        _xmlRoot.RemoveAttribute("password");
                        _xmlDoc.Save(Utils.getUserDataPath());
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // Writes the launch parameters to the per-game config file, which
                        // Window_Closing deletes on confirmed exit.
                        Utils.saveGameConfig(paramsDic);
                    }
                    catch (Exception)
                    {
                        ;
                    }

                    // paramsDic is reused for the remember-password file: credentials are kept
                    // only when the box is ticked, else empty strings with IsRemember "false".
                    if (RembPassCheckBox.IsChecked == true && PasswordBox.Password != null && AccountBox.Text != null)
                    {
                        paramsDic = new JObject { { "gameId", _serverInstance._selectGame }, { "account", AccountBox.Text }, { "password", PasswordBox.Password }, { "IsRemember", "true" } };
                    }
                    else
                    {
                        paramsDic = new JObject { { "gameId", _serverInstance._selectGame }, { "account", "" }, { "password", "" }, { "IsRemember", "false" } };
                    }
                    try
                    {
                        Utils.savePassword(paramsDic);
                    }
                    catch (Exception)
                    {
                        ;
                    }
                    // The argument array has three entries, all null.
                    string[] arguments = new string[3];
                    try
                    {
                        // A launch failure shows the exception message and returns before the
                        // window minimizes or the session is logged out.
                        Command.StartProcess(gameStartPath, arguments);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "提示");
                        return;
                    }
                    try
                    {
                        if (_firstInstall)
                            _SDKController.ReportData(35);
                    }
                    catch (Exception)
                    {
                    }

                    ShowPage();
                    try
                    {
                        this.WindowState = System.Windows.WindowState.Minimized;
                    }
                    catch (Exception)
                    {
                    }

                    // The SDK session ends right after launch. The password attribute was removed
                    // above, so RefreshAccount leaves the boxes as they are.
                    _SDKController.Logout();
                    RefreshAccount();
                }
            }
        }

        /// <summary>
        /// A full download takes priority over an update. The full package goes to the game path
        /// plus gameId plus ".zip.tmp"; gameId 10 gives "10.zip.tmp", with font files renamed
        /// first. With neither flag set the game starts without tips.
        /// </summary>
        private void DownloadOrStart()
        {
            if (_needDownload)
            {
                string gameUrl = _serverInstance.GetGameUrl(_serverInstance._selectGame);
                string fanilPath = Utils.getGamePath();
                string httpfilePath = fanilPath + _serverInstance._selectGame + ".zip.tmp";
                string gamePath = Utils.getGameFilePath(_serverInstance._selectGame);
                Command.RenameFontFile(_serverInstance._selectGame);
                DownloadHttpFile(gameUrl, httpfilePath, gamePath, _serverInstance._selectGame);
            }
            else if (_needUpdate)
            {
                string gameUrl = _serverInstance.GetUpdateUrl(_serverInstance._selectGame);
                string updatePath = _serverInstance.GetUpdatePath(_serverInstance._selectGame);
                string gamePath = Utils.getGameFilePath(_serverInstance._selectGame);
                DownloadHttpFile(gameUrl, updatePath, gamePath, _serverInstance._selectGame);
            }
            else
            {
                StartGame();
            }
        }
        #endregion



        #region ui
       private List<Image> PageImage = new List<Image>();
        private int _pageIndex;
        private Point _imageStartPoint;
        private bool _imageMoveState;
        /// <summary>
        /// Sets each page dot from the pack resources: the dot at _pageIndex uses ImageBtn_01 and
        /// the others ImageBtn_02.
        /// </summary>
        private void ShowPage()
        {
            int count = ImagePagePanel.Children.Count;
            for (int i = 0; i < count; i++)
            {
                Image img = (Image)(ImagePagePanel.Children[i]);
                img.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Resources/UI_xy/ImageBtn_0{0}.png", _pageIndex == i ? 1 : 2)));
            }
        }

        public void ShowGameList(ModelList modList)
        {

        }

        private void CheckBox_RembPass(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// On status 200 the decoded JSON becomes the model list, and the last selected game, or
        /// else the first entry, is chosen. The UI refresh is then marshalled onto the dispatcher;
        /// decode or parse errors show a message.
        /// </summary>
        private void ModelListCallback(System.Object asyObj, String respStr, int statusCode, WebException webEx)
        {
            if (statusCode == 200)
            {
                try
                {
                    _serverInstance._modelList = JsonConvert.DeserializeObject<ModelList>(Utils.decodeServerInfo(respStr));
                    _serverInstance._modResVer = _serverInstance._modelList.resVer;

                    if (_xmlRoot.HasAttribute("LastSelectGame"))
                        _serverInstance._selectGame = _xmlRoot.GetAttribute("LastSelectGame");
                    else
                        _serverInstance._selectGame = _serverInstance._modelList.modData[0].id;
                    _serverInstance.RefreshRealName(_serverInstance._selectGame);
                    this.Dispatcher.Invoke(
                         (Action)(() =>
                         {
                             ShowGameList(_serverInstance._modelList);
                             RefreshGame();
                         })
                         );
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "提示ModList");
                }
            }
            else
            {
                // Retry schedule: the first two failures retry silently, then even counts ask the
                // user and odd counts retry silently. For example, counts 0 and 1 retry, 2 shows
                // Retry/Cancel, 3 retries and 4 asks again. Cancel stops requesting.
                if (_serverInstance._retryModTimes < 2 || _serverInstance._retryModTimes % 2 == 1)
                {
                    _serverInstance._retryModTimes++;
                    RequestModelList();
                }
                else
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(webEx.Message, "提示ModList", System.Windows.Forms.MessageBoxButtons.RetryCancel);
                    if (result == System.Windows.Forms.DialogResult.Retry)
                    {
                        _serverInstance._retryModTimes++;
                        RequestModelList();
                    }
                }

            }
        }

        /// <summary>
        /// Starts an asynchronous GET; ModelListCallback handles success, failure and retries.
        /// </summary>
        public void RequestModelList()
        {
            String modlistUrl = _serverInstance.GetModelURL();
            Command.HttpAsyncRequest(modlistUrl, "GET", ModelListCallback, null, "");
        }

        /// <summary>
        /// Reloads everything tied to the selected game: version check (which may start a
        /// download), banners, notices, resolution, page dots, real-name setting and account boxes.
        /// </summary>
        private void RefreshGame()
        {
            RequestGameVersion(_serverInstance._selectGame);
            RequestImage(_serverInstance._selectGame);
            RequestNotice(_serverInstance._selectGame);
            InitResolution();
            _pageIndex = 0;
            ShowPage();
            _serverInstance.RefreshRealName(_serverInstance._selectGame);
            RefreshAccount();
        }

        /// <summary>
        /// Picks the resolution index: the stored string's position plus one if it is found in the
        /// table, else the current index. Below 1 the platform default is used, and the result is
        /// clamped to at least 1. A stored value matching the third entry yields 3.
        /// </summary>
        private void InitResolution()
        {
            XmlElement Element = (_xmlRoot.SelectSingleNode(_serverInstance.GetXmlName(_serverInstance._selectGame)) as XmlElement);
            if (Element == null)
            {
                Element = _xmlDoc.CreateElement(_serverInstance.GetXmlName(_serverInstance._selectGame));
                _xmlRoot.AppendChild(Element);
            }
            int resolutionIndex = _serverInstance._resolutionIndex;
            string[] _resolutionArray = Utils.getResolutionTable();
            if (Element.HasAttribute("Resolution"))
            {
                string _resolution = Element.GetAttribute("Resolution");
                for (int i = 0; i < _resolutionArray.Count(); i++)
                {
                    if (_resolutionArray[i] == _resolution)
                    {
                        resolutionIndex = i + 1;
                        break;
                    }
                }
            }
            if (resolutionIndex < 1)
            {
                resolutionIndex = Utils.GetDefaultResolutionIndex();
            }
            resolutionIndex = Math.Max(resolutionIndex, 1);
            _serverInstance._resolutionIndex = resolutionIndex;
            RefreshResolution();
        }

        /// <summary>
        /// The index must lie between 1 and the table length for the lookup to succeed.
        /// </summary>
        private void RefreshResolution()
        {
            string[] _resolutionArray = Utils.getResolutionTable();
            string _resolution = _resolutionArray[_serverInstance._resolutionIndex - 1];
        }

        /// <summary>
        /// Compares the server's version for the game with the local one. _needDownload is
        /// recomputed each time, but _needUpdate only when a local version exists, otherwise it
        /// keeps its previous value. Either flag starts DownloadOrStart at once; with no server
        /// version the value is shown in a message box.
        /// </summary>
        public void RequestGameVersion(string gameId)
        {

            String version = _serverInstance.GetGameVersion(gameId);
            bool hasV = !string.IsNullOrEmpty(version);
            if (hasV)
            {
                try
                {
                    _serverInstance._gameVersion = new GameVersion();
                    _serverInstance._gameVersion.version = version;

                    _serverInstance._localGameVersion = Utils.getLocalGameVersion(_serverInstance._selectGame);
                    _needDownload = Command.CheckDownload(_serverInstance._selectGame);

                    if (_serverInstance._localGameVersion != null)
                        _needUpdate = Command.CheckUpdate(_serverInstance._localGameVersion.version, _serverInstance._gameVersion.version);

                    Console.WriteLine(_needDownload.ToString() + "   " + _needUpdate.ToString());
                    RefreshUpdatePanel();
                    if (_needDownload || _needUpdate)
                        DownloadOrStart();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "提示GameVersion");
                }
            }
            else
            {
                MessageBox.Show(version, "提示GameVersion");
            }
        }

        /// <summary>
        /// Fetches the banner list through Command and rebuilds the panel only if a list came back;
        /// a null result leaves the old banners.
        /// </summary>
        public void RequestImage(string gameId)
        {
            String imgUrl = _serverInstance.GetImageURL(gameId);
            _imageList = Command.RequestImage(imgUrl);
            if (_imageList != null)
                InitImagePanel();
        }

        ImageList _imageList;
        /// <summary>
        /// Rebuilds the carousel. Each banner's Tag holds its list index for the click handlers.
        /// Page dots are built only when there is more than one banner, one grid column each.
        /// </summary>
        private void InitImagePanel()
        {
            PageImage.Clear();
            ImagePanel.Children.Clear();
            if (_imageList == null || _imageList.flash == null) return;
            int flashCount = _imageList.flash.Count;
            this.ImageCount = flashCount;
            for (int i = 0; i < flashCount; i++)
            {
                ImageData data = _imageList.flash[i];
                Image image = new Image();
                string url = data.img;

                string imageName = System.IO.Path.GetFileName(url);
                string imagePath = Utils.getImagePath(_serverInstance._selectGame);
                if (!Directory.Exists(imagePath)) Directory.CreateDirectory(imagePath);
                // The cache path is the per-game image directory plus the URL's file name, so URLs
                // with the same file name share one cached file. Missing files are downloaded
                // there.
                string filepath = imagePath + imageName;
                if (File.Exists(filepath))
                {
                    image.Source = new BitmapImage(new Uri(filepath));
                }
                else
                {
                    Command.DownloadImage(url, filepath, image, this);
                }
                image.Width = ImagePanel.ActualWidth;
                image.Height = ImagePanel.ActualHeight;
                image.Tag = i;
                ImagePanel.Children.Add(image);
                PageImage.Add(image);
                image.MouseLeftButtonDown += new MouseButtonEventHandler(PageImageMouseDown);
                image.MouseMove += new MouseEventHandler(PageImageMouseMove);
                image.MouseLeftButtonUp += new MouseButtonEventHandler(PageImageMouseUp);

                image.MouseEnter += new System.Windows.Input.MouseEventHandler(TextMouseEnter);
                image.MouseLeave += new System.Windows.Input.MouseEventHandler(TextMouseLeave);
            }
            ImagePagePanel.Children.Clear();
            ImagePagePanel.ColumnDefinitions.Clear();
            if (flashCount > 1)
            {
                for (int i = 0; i < flashCount; i++)//页码按钮
                {
                    Image image = new Image();
                    image.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Resources/UI_xy/ImageBtn_0{0}.png", _pageIndex == i ? 1 : 2)));
                    image.Tag = i;
                    ColumnDefinition column = new ColumnDefinition();
                    ImagePagePanel.ColumnDefinitions.Add(column);
                    ImagePagePanel.Children.Add(image);
                    image.MouseLeftButtonDown += new MouseButtonEventHandler(PageButtonClick);
                    Grid.SetColumn(image, i);

                    image.MouseEnter += new System.Windows.Input.MouseEventHandler(TextMouseEnter);
                    image.MouseLeave += new System.Windows.Input.MouseEventHandler(TextMouseLeave);
                }
            }
        }

        /// <summary>
        /// Refuses to start while another download is in progress. It creates the target folder and
        /// kills every process with the game's name. Then it passes Command three callbacks:
        /// DownloadBegin with the total size, SetProgressBar with bytes so far, and
        /// DownloadCompletedHandler when done.
        /// </summary>
        public void DownloadHttpFile(string http_url, string filePath, string gamePath, string gameId)
        {
            if (_downloading)
            {
                MessageBox.Show("正在下载，请稍后", "提示");
                return;
            }
            _downloading = true;

            string filedir = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(filedir))
                Directory.CreateDirectory(filedir);
            String gameName = _serverInstance.GetGameName(gameId);
            foreach (Process instance in Process.GetProcessesByName(gameName))
            {
                instance.Kill();
            }
            Command.DownloadHttpFile(http_url, _firstInstall, filePath, gamePath, gameId, this, DownloadBegin, SetProgressBar, DownloadCompletedHandler);
        }
        public delegate void OnDownloadBegin(long value);
        /// <summary>
        /// Starts the progress timer and resets the byte counters; the total size becomes the
        /// progress window's maximum.
        /// </summary>
        public void DownloadBegin(long value)
        {
            ShowQuickProgress();
            downSizeMax = value;
            curDownSize = 0;

            if (progressWindow != null)
            {
                progressWindow.Value = 0;
                progressWindow.Maximum = value;
            }
        }
        public delegate void ProgressBarSetter(long value);
        double downSizeMax = 100;//用于手动进入ProgressWindow的进度条进度显示,默认访问Maximum
        double curDownSize = 0;//手动进入ProgressWindow的进度条进度显示
        /// <summary>
        /// Records bytes received. If the progress window exists, it reapplies the maximum and
        /// shows a received/total label formatted by Utils.GetFileSize.
        /// </summary>
        public void SetProgressBar(long value)
        {
            //value为下载的进度
            curDownSize = value;
            if (progressWindow != null)
            {
                if (progressWindow.Maximum != downSizeMax)
                    progressWindow.Maximum = (long)downSizeMax;
                progressWindow.Value = value;
                progressWindow.SetWaitStr(string.Format("加载进度{0}/{1}", Utils.GetFileSize(value), Utils.GetFileSize((long)downSizeMax)));
            }
        }

        /// <summary>
        /// While downloading, a tick only adds _interval to _downloadTime. While unzipping, the bar
        /// advances by (100 - 90) * 3 * 20 / _downloadTime per tick: a 6000 ms download gives 0.1
        /// per tick, or 30 points over another 6000 ms. So the last 10 points fill in about a third
        /// of the download time.
        /// </summary>
        public void HandleProgressTime(Object myObject, EventArgs myEventArgs)
        {
            Double curValue = curDownSize;
            if (curValue <= 0)
            {
                Random ran = new Random();
                _step = ran.Next(1, 3);
            }

            double temp = curValue + _step;
            if (temp > 100)
                temp = 0;

            //增加ziping进度显示
            if (_uZiping)
            {
                double step = (100 - _downloadPercent) * 3.0 * _interval / _downloadTime;
                double val = Math.Min(curDownSize + step, 100);
                if (progressWindow != null)
                {
                    val = Math.Min(progressWindow.Value + step, 100);
                    // The value is written only while it stays at or below 98, leaving completion
                    // to UZipSuccess.
                    if (val <= 98)
                        progressWindow.Value = val;
                    progressWindow.SetWaitStr("正 在 资 源 解 压 中,请 稍 后 ... ...");
                }
            }
            else
                _downloadTime += _interval;
        }
        private delegate void UZipSuccessDelegeate(string gameId);
        /// <summary>
        /// Resets _downloadTime and restarts the timer, so the unzip speed depends only on the
        /// current download's duration.
        /// </summary>
        private void ShowQuickProgress()
        {
            _downloadTime = 0;
            _progresTimer.Stop();
            _progresTimer.Start();
        }
        /// <summary>
        /// Switches the counters to a percentage scale with the bar at 90 of 100, and sets _uZiping
        /// so the timer animates the unzip. Command.UnzipFile calls UZipSuccess when extraction
        /// ends.
        /// </summary>
        public void DownloadCompletedHandler(string filePath, string gamePath, string gameId)
        {
            downSizeMax = 100;
            curDownSize = _downloadPercent;
            _uZiping = true;
            Command.UnzipFile(filePath, gamePath, gameId, this, UZipSuccess);
        }

        /// <summary>
        /// Ends the download state, shows the main window again and closes the progress window. It
        /// then writes and rereads the local version and starts the game. Report 32 follows a first
        /// install.
        /// </summary>
        private void UZipSuccess(string gameId)
        {
            _uZiping = false;
            _downloading = false;
            Show();
            if (progressWindow != null)
            {
                try
                {
                    progressWindow.Close();
                    progressWindow = null;
                    this.WindowState = System.Windows.WindowState.Minimized;
                }
                catch (Exception)
                {
                    ;
                }
            }
            // _downloading is already false here, so outside first install CheckStartGame performs
            // its update and executable checks when RequestLocalVersion calls StartGame.
            RequestLocalVersion(gameId);
            _downloadTime = 0;
            _progresTimer.Stop();

            if (_firstInstall)
                _SDKController.ReportData(32);
        }

        /// <summary>
        /// Writes the local version record, reloads it and recomputes both flags before StartGame.
        /// It reads _localGameVersion.version directly, so WriteLocalVersion must produce a
        /// readable record.
        /// </summary>
        public void RequestLocalVersion(string gameId)
        {
            Command.WriteLocalVersion(gameId);
            _serverInstance._localGameVersion = Utils.getLocalGameVersion(_serverInstance._selectGame);
            _needUpdate = Command.CheckUpdate(_serverInstance._localGameVersion.version, _serverInstance._gameVersion.version);
            _needDownload = Command.CheckDownload(_serverInstance._selectGame);
            RefreshUpdatePanel();
            StartGame();
        }

        private void PageImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A banner click counts only if the pointer stays within the system drag thresholds
            // between press and release; PageImageMouseMove clears the flag otherwise.
            _imageStartPoint = e.GetPosition(null);
            _imageMoveState = true;
        }

        private void PageImageMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(null);
                if (Math.Abs(point.X - _imageStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(point.Y - _imageStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    _imageMoveState = false;
                }
            }
        }
        private void PageImageMouseUp(object sender, RoutedEventArgs e)
        {
            Point point = Mouse.GetPosition(e.Source as FrameworkElement);
            // Releases within 45 px of the scroll viewer's bottom edge are ignored; the point is
            // measured relative to the event source.
            if (!_imageMoveState || ImageScroll.Height - point.Y < 45) return;
            try
            {
                Image image = (Image)sender;
                int index = Convert.ToInt32(image.Tag);
                ImageData data = _imageList.flash[index];
                Uri link;
                // Only absolute http or https links are opened, and any lookup or parse failure is
                // swallowed.
                if (data != null && Uri.TryCreate(data.url, UriKind.Absolute, out link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                    Process.Start(link.AbsoluteUri);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Jumps to the clicked dot's page and restarts the carousel timer, so the next automatic
        /// advance comes a full five seconds later.
        /// </summary>
        private void PageButtonClick(object sender, MouseEventArgs e)
        {
            Image image = (Image)sender;
            int index = Convert.ToInt32(image.Tag);
            checkTimer.Stop();
            if (index != _pageIndex)
            {
                _pageIndex = index;
                ImageIndex = _pageIndex;
            }
            JumpToTargetScrollView();
            ShowPage();
            checkTimer.Start();
        }

        private void RefreshUpdatePanel()
        {
            // Shows the local game version, or the server's version when nothing is installed
            // locally, beside the launcher version from the model list.
            String gameVer = _serverInstance._localGameVersion != null ? _serverInstance._localGameVersion.version : _serverInstance._gameVersion.version;
            TB_VersionInfo.Text = string.Format("Launcher {0} Game {1}", _serverInstance._modelList.currVersion, gameVer);
        }

        private void JumpToTargetScrollView()
        {
            try
            {

                // Maps the current offset into the target image's position relative to the scroll
                // viewer and scrolls there; errors such as an empty image list are swallowed.
                double offset = ImageScroll.ContentHorizontalOffset;
                Point point = new Point(offset, 0);
                Point newPoint = PageImage[_pageIndex].TransformToVisual(ImageScroll).Transform(point);
                ImageScroll.ScrollToHorizontalOffset(newPoint.X);
            }
            catch
            {
            }
        }

        NoticeList _noticeList;

        /// <summary>
        /// Like RequestImage, this keeps the old notices when the request returns null.
        /// </summary>
        public void RequestNotice(string gameId)
        {
            String noticeUrl = _serverInstance.GetNoticeURL(gameId);
            _noticeList = Command.RequestNotice(noticeUrl);
            if (_noticeList != null)
                RefreshNotice();
        }

        public void RefreshNotice()
        {
            NoticeStack.Children.Clear();
            if (_noticeList == null || _noticeList.news == null) return;
            int noticeCount = _noticeList.news.Count;
            if (noticeCount < 1) return;
            // Builds one NoticeCell per news item, tagged with its index so NoticeClick can find
            // the link.
            for (int i = 0; i < noticeCount; i++)
            {
                NoticeData notice = _noticeList.news[i];
                Controls.NoticeCell noticeCell = new Controls.NoticeCell();
                noticeCell.SetText(notice.title);
                noticeCell.SetTag(i);
                noticeCell.NoticeText.MouseLeftButtonDown += new MouseButtonEventHandler(NoticeClick);
                noticeCell.NoticeText.MouseEnter += new System.Windows.Input.MouseEventHandler(TextMouseEnter);
                noticeCell.NoticeText.MouseLeave += new System.Windows.Input.MouseEventHandler(TextMouseLeave);

                NoticeStack.Children.Add(noticeCell);
            }
        }

        /// <summary>
        /// Reads the index from the clicked label's Tag and opens that notice's exurl. A sender
        /// that is not a Label, or a bad tag, is caught and ignored.
        /// </summary>
        private void NoticeClick(object sender, MouseButtonEventArgs e)
        {
            if (_noticeList == null) return;
            int index = _noticeList.news.Count;
            if (index < 1) return;
            try
            {
                Label label = (Label)sender;
                int tag = (int)label.Tag;
                NoticeData notice = _noticeList.news[tag];
                if (notice != null) Utils.OpenUrl(notice.exurl);
            }
            catch
            {
            }
        }

        private void Btn_More_Click(object sender, RoutedEventArgs e)
        {
            String game = _serverInstance._selectGame;
            ModelData modData = _serverInstance.GetModelDataByGame(game);
            if (modData == null) return;
            Utils.OpenUrl(modData.noticeMoreURL);
        }

        /// <summary>
        /// Keeps first-install report 31 from being sent twice by this window instance.
        /// </summary>
        private bool _isReport = false;
        #endregion
    }
}
