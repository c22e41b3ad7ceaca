/*
 * Process-wide singleton that fronts the launcher's account services. Almost every public method
 * branches on _sdkID: channel 1 forwards to a separate SDK singleton. Other channels build a form
 * of platform and game fields, sign it with MD5 over the query plus Define.secret_key, and POST it
 * to a path under Command.GetSDKUrl(). The reply is a JSON array whose first element carries
 * status, msg and data. Successful calls copy session values into public fields that other classes
 * read, and Logout clears most of them. Game, server, agent and place ids come from the
 * ServerController singleton captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MuLauncher
{
    public class SDKController
    {
        /// <summary>
        /// Created by the static initializer when the class is first used, so
        /// ServerController.Instance must be obtainable at that moment.
        /// </summary>
        private static SDKController instance = new SDKController();
        public static SDKController Instance { get { return instance; } }

        enum THIRD_TYPE { QQ, WX };

        // SDK 渠道编号
        private int _sdkID = Define.SDK_ID == 0 ? 1 : Define.SDK_ID;

        public string _sessionid;

        /// <summary>
        /// Session fields are filled from the server's data object by RequestRegist, RequestLogin
        /// or CheckThirdLoginParams. A key missing from the response leaves its field null.
        /// </summary>
        public string _uid;
        public string _uname;
        public string _token;
        public string _account;
        public string _password;

        public bool _isThirdAccount = false;
        /// <summary>
        /// _realname (bool) and _realName (string, filled from is_adult) are separate fields that
        /// differ only in case; CheckRealName reads the bool.
        /// </summary>
        public bool _realname;
        public string _openid;
        public string _nowTime;
        public string _overTime;
        public string _regTime;
        public string _realName;
        public string _age;
        public string _bindPhone;
        public string _fcm;

        ServerController _serverInstance;

        /// <summary>
        /// GetBgUrl appends a timestamp query to this address, and GetBgVersion returns bgVersion
        /// unchanged.
        /// </summary>
        public string bgUrl = "https://www.portal.example/yscq/wd2_bg.json";//登录界面背景json链接
        public string bgVersion = "v1";//背景更新版本控制

        public string _thirdUrl = "https://www.portal.example/api/web/authorization.php"; //账号使用第三方登录平台接口

        private string actionStepsUrl = "http://log.portal.example/kingapi?action=MobileData"; //数据上报接口

        /// <summary>
        /// Field initializers run before this body, so _sdkID already holds Define.SDK_ID, with 0
        /// mapped to 1.
        /// </summary>
        public SDKController()
        {
            this._serverInstance = ServerController.Instance;

            if (_sdkID == 0)
                _sdkID = 1;
        }

        /// <summary>
        /// Clears identity and token fields, the selected game and the saved registration time.
        /// _account, _password, _realName, _age, _fcm, _bindPhone and the time fields keep their
        /// values.
        /// </summary>
        public void Logout()
        {
            _sessionid = "";
            _uid = "";
            _uname = "";
            _token = "";
            _realname = false;
            _openid = "";
            _isThirdAccount = false;
            _serverInstance.ResetSelectGame();
            _serverInstance.SaveRegTime(0);
        }

        /// <summary>
        /// A null or empty token counts as logged out.
        /// </summary>
        public bool CheckToken()
        {
            if (_token != null && _token.Length > 0)
                return true;
            else
                return false;
        }

        public void GetPhoneCode(String phone)
        {
            if (_sdkID == 1)
            {
                NorveFenSDK.Instance.GetPhoneCode(phone);
            }
        }

        /// <summary>
        /// Outside channel 1, the URL joins _thirdUrl with a fixed appid, login_type qq and mtype
        /// 351. It adds agent_id as channel, place_id as from and the device id as pid; a null
        /// device id gives an empty pid. Values are inserted by string.Format exactly as they are.
        /// </summary>
        public string GetQQLoginUrl()
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.GetQQLoginUrl();
            }
            else
            {
                String mac = Utils.GetUUID();
                string macStr = mac != null ? mac : "";
                string url = string.Format("{0}?appid={1}&login_type={2}&mtype={3}&channel={4}&from={5}&pid={6}", _thirdUrl, "YOUR_APP_ID", "qq", "351", _serverInstance.agent_id, _serverInstance.place_id, macStr);
                return url;
            }
        }

        public bool CheckQQLoginParams(String url)
        {
            return this.CheckThirdLoginParams(url);
        }

        /// <summary>
        /// Same query layout as GetQQLoginUrl, with login_type wx.
        /// </summary>
        public string GetWXLoginUrl()
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.GetWXLoginUrl();
            }
            else
            {
                String mac = Utils.GetUUID();
                string macStr = mac != null ? mac : "";
                string url = string.Format("{0}?appid={1}&login_type={2}&mtype={3}&channel={4}&from={5}&pid={6}", _thirdUrl, "YOUR_APP_ID", "wx", "351", _serverInstance.agent_id, _serverInstance.place_id, macStr);
                return url;
            }
        }

        /// <summary>
        /// Channel 3 falls through to return null, so callers must handle a null URL.
        /// </summary>
        public string GetForgetUrl()
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.GetForgetUrl();
            }
            else if (_sdkID == 3)
            {

            }
            else
            {
                return _serverInstance.GetForgetUrl(_serverInstance._selectGame);
            }
            return null;
        }

        /// <summary>
        /// The token is used only on channel 1. Other channels ask the server for a place account
        /// through RequestPlaceAccount.
        /// </summary>
        public bool GetPlaceAccount(string token)
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestPlaceAccount(token);
            }
            else
            {
                return RequestPlaceAccount();
            }
        }

        //上报数据
        public void ReportData(int type)
        {
            // Each report carries the numeric type, the channel id, the MAC address in the mobile
            // field, a fixed uname label, the local IP, the installed game version (empty when
            // none is loaded) and the computer name. Utils.reportData sends it to actionStepsUrl.
            String mac = Utils.GetMacAddressByNetworkInformation(false);
            string name = System.Windows.Forms.SystemInformation.ComputerName;
            string version = this._serverInstance._localGameVersion != null ? this._serverInstance._localGameVersion.version : "";
            string param = String.Format("type={0}&platform={1}&mobile={2}&uname={3}&ip={4}&version={5}&model={6}", type.ToString(), this._serverInstance._channelId, mac, "登录器", this._serverInstance._selfIp, version, name);
            Utils.reportData(actionStepsUrl, param);
        }

        //SDK 上报数据
        public void SDKReportData(string type)
        {
            if (_sdkID == 1)
            {
                NorveFenSDK.Instance.ReportData(type);
            }
        }

        public bool CheckRealName()
        {
            if (_realname)
                return true;

            return false;
        }

        public void GoToRealName()
        {
        }

        /// <summary>
        /// Channel 1 opens the SDK's agreement URL and channel 3 opens nothing. Every other channel
        /// opens the agreement URL of the selected game.
        /// </summary>
        public void GoAgreement()
        {
            if (_sdkID == 1)
            {
                Utils.OpenUrl(NorveFenSDK.Instance.agreementUrl);
            }
            else if (_sdkID == 3)
            {
                return;
            }
            else
            {
                Utils.OpenUrl(_serverInstance.GetAgreementUrl(_serverInstance._selectGame));
            }
        }

        public void SetInstallNameToken(String nameToken)
        {
        }

        /// <summary>
        /// Quick registration exists only on channel 1; every other channel returns false.
        /// </summary>
        public bool RequestQuickRegist(Window window, Delegate del)
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestQuickRegist(window, del);
            }
            return   false;
        }

        public string GetGid()
        {
            return _serverInstance.GetGid(_serverInstance._selectGame);
        }

        public string GetBgUrl()
        {            
            // The timestamp changes on every call, giving a new URL each time, so an HTTP cache
            // will not serve an older background file.
            return bgUrl + "?v=" + Utils.GetTimestamp();
        }

        public string GetBgVersion()
        {
            return bgVersion;
        }

        /// <summary>
        /// Reads account, password, name, idCard and serverId from data, and a missing key reads as
        /// null. The form always holds platform, cpgameid, subject, uname and pwd. game_id,
        /// server_id, agent_id, place_id and uuid are added only when non-empty, and truename and
        /// id_card only when the server requires real names.
        /// </summary>
        public bool RequestRegist(JObject data)
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestRegist(data);
            }
            else
            {
                String account = (string)data.GetValue("account");
                String password = (string)data.GetValue("password");
                String phone = (string)data.GetValue("phone");
                String name = (string)data.GetValue("name");
                String idCard = (string)data.GetValue("idCard");
                String phoneCode = (string)data.GetValue("phoneCode");
                String serverId = (string)data.GetValue("serverId");

                // Dictionary.Add throws on a repeated key, so each field name can be added only
                // once.
                Dictionary<string, string> item = new Dictionary<string, string>();
                item.Add("platform", _serverInstance._channelId);
                item.Add("cpgameid", _serverInstance.GetOperid(_serverInstance._selectGame));
                item.Add("subject", Command.GetSDKSubject());
                item.Add("uname", account);
                item.Add("pwd", password);

                string gid = GetGid();
                if (gid != null && gid.Length > 0)
                    item.Add("game_id", GetGid());
                if (serverId != null && serverId.Length > 0)
                    item.Add("server_id", serverId);
                if (_serverInstance.agent_id != null && _serverInstance.agent_id.Length > 0)
                    item.Add("agent_id", _serverInstance.agent_id);
                if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                    item.Add("place_id", _serverInstance.place_id);

                //实名上报
                if (_serverInstance._needRealName)
                {
                    item.Add("truename", name);
                    item.Add("id_card", idCard);
                }

                //手机上报
                if (this.needPhone())
                {
                    item.Add("phone", phone);
                    item.Add("phpsessid", GetPhoneSessionId());
                }

                String myId = Utils.GetUUID();
                if (myId != null && myId.Length > 0)
                    item.Add("uuid", myId);

                String query = Utils.BuildQuery(item);

                // Command.GetErrorStr inspects the whole query. A non-empty result is shown with a
                // special-character suffix, and the request stops before any network call.
                String err = Command.GetErrorStr(query);
                if (err != null && err.Length > 0)
                {
                    MessageBox.Show(err + "是特殊字符", "提示");
                    return false;
                }

                // The signature covers the query text exactly as built and is appended as the last
                // parameter, so a field added after this point would not be covered.
                string md5Sign = Utils.Md5(query + Define.secret_key, true);
                query = query + "&sign=" + md5Sign;

                byte[] postData = Encoding.UTF8.GetBytes(query);
                try
                {
                    Boolean result;
                    string responseStr;
                    string url = Command.GetSDKUrl() + "reg";
                    // HttpPost reports success through result; on failure, responseStr is shown as
                    // the error text.
                    Command.HttpPost(url, postData, out result, out responseStr);
                    if (result)
                    {
                        // An empty array or a missing status or data key throws here or below. The
                        // catch then shows the exception message and returns false.
                        JArray arr = Utils.GetHttpJson(responseStr);
                        String status = arr[0]["status"].ToString();
                        if (status == "0")
                        {
                            // data is re-parsed from its string form. This works whether the
                            // server sent an object, whose ToString gives its JSON text, or a JSON
                            // string.
                            JObject jo = JObject.Parse(arr[0]["data"].ToString());

                            // A successful registration also signs the user in: credentials and
                            // session values are stored as on login, but nowtime, reg_time and
                            // bindPhone are not read here.
                            _account = account;
                            _password = password;
                            _token = jo.Value<String>("token");
                            _uid = jo.Value<String>("uid");
                            _uname = jo.Value<String>("uname");
                            _openid = jo.Value<String>("openid");
                            _realName = jo.Value<String>("is_adult");
                            _age = jo.Value<String>("age");
                            _fcm = jo.Value<String>("fcm");
                            _sessionid = jo.Value<String>("sessionid");
                            return true;
                        }
                        else
                        {
                            // A non-zero status shows the server's msg behind an error prefix and
                            // returns false.
                            string err2 = string.Format("错误 {0}", arr[0]["msg"].ToString());
                            MessageBox.Show(err2, "提示");
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(responseStr, "提示");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "提示");
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses the same form, signing and response handling as RequestRegist, without the
        /// real-name fields, and posts to the login path. On success it also records nowtime,
        /// reg_time and bindPhone.
        /// </summary>
        public bool RequestLogin(JObject data)
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestLogin(data);
            }
            else
            {
                String account = (string)data.GetValue("account");
                String password = (string)data.GetValue("password");
                String serverId = (string)data.GetValue("serverId");

                Dictionary<string, string> item = new Dictionary<string, string>();
                item.Add("platform", _serverInstance._channelId);
                item.Add("cpgameid", _serverInstance.GetOperid(_serverInstance._selectGame));
                item.Add("subject", Command.GetSDKSubject());
                item.Add("uname", account);
                item.Add("pwd", password);

                string gid = GetGid();
                if (gid != null && gid.Length > 0)
                    item.Add("game_id", GetGid());
                if (serverId != null && serverId.Length > 0)
                    item.Add("server_id", serverId);
                if (_serverInstance.agent_id != null && _serverInstance.agent_id.Length > 0)
                    item.Add("agent_id", _serverInstance.agent_id);
                if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                    item.Add("place_id", _serverInstance.place_id);

                String mid = Utils.GetUUID();
                if (mid != null && mid.Length > 0)
                    item.Add("uuid", mid);

                String query = Utils.BuildQuery(item);

                String err = Command.GetErrorStr(query);
                if (err != null && err.Length > 0)
                {
                    MessageBox.Show(err + "是特殊字符", "提示");
                    return false;
                }

                string md5Sign = Utils.Md5(query + Define.secret_key, true);
                query = query + "&sign=" + md5Sign;

                byte[] postData = Encoding.UTF8.GetBytes(query);
                try
                {
                    Boolean result;
                    string responseStr;
                    string url = Command.GetSDKUrl() + "login";
                    Command.HttpPost(url, postData, out result, out responseStr);
                    if (result)
                    {
                        JArray arr = Utils.GetHttpJson(responseStr);
                        String status = arr[0]["status"].ToString();
                        if (status == "0")
                        {
                            JObject jo = JObject.Parse(arr[0]["data"].ToString());

                            _account = account;
                            _password = password;
                            _token = jo.Value<String>("token");
                            _uid = jo.Value<String>("uid");
                            _uname = jo.Value<String>("uname");
                            _openid = jo.Value<String>("openid");
                            _nowTime = jo.Value<String>("nowtime");
                            _regTime = jo.Value<String>("reg_time");
                            _realName = jo.Value<String>("is_adult");
                            _age = jo.Value<String>("age");
                            _bindPhone = jo.Value<String>("bindPhone");
                            _fcm = jo.Value<String>("fcm");
                            _sessionid = jo.Value<String>("sessionid");
                            return true;
                        }
                        else
                        {
                            string err2 = string.Format("错误 {0}", arr[0]["msg"].ToString());
                            MessageBox.Show(err2, "提示");
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(responseStr, "提示");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "提示");
                    return false;
                }
            }
        }
        //绑定实名
        public bool RequestBindCard(JObject data)
        {
            if (_sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestBindCard(data);
            }
            else
            {
                // Expects userid, truename, id_card and sessionid keys. Unlike login, it sends no
                // server, agent, place or device fields, and on success it updates only _fcm.
                String userId = (string)data.GetValue("userid");
                String name = (string)data.GetValue("truename");
                String idCard = (string)data.GetValue("id_card");
                String sessionid = (string)data.GetValue("sessionid");

                Dictionary<string, string> item = new Dictionary<string, string>();
                item.Add("platform", _serverInstance._channelId);
                item.Add("cpgameid", _serverInstance.GetOperid(_serverInstance._selectGame));
                item.Add("subject", Command.GetSDKSubject());
                item.Add("userid", userId);
                item.Add("truename", name);
                item.Add("id_card", idCard);
                item.Add("sessionid", sessionid);

                string gid = GetGid();
                if (gid != null && gid.Length > 0)
                    item.Add("game_id", GetGid());

                String query = Utils.BuildQuery(item);

                String err = Command.GetErrorStr(query);
                if (err != null && err.Length > 0)
                {
                    MessageBox.Show(err + "是特殊字符", "提示");
                    return false;
                }

                string md5Sign = Utils.Md5(query + Define.secret_key, true);
                query = query + "&sign=" + md5Sign;

                byte[] postData = Encoding.UTF8.GetBytes(query);
                try
                {
                    Boolean result;
                    string responseStr;
                    string url = Command.GetSDKUrl() + "bind_name";
                    Command.HttpPost(url, postData, out result, out responseStr);
                    if (result)
                    {
                        JArray arr = Utils.GetHttpJson(responseStr);
                        String status = arr[0]["status"].ToString();
                        if (status == "0")
                        {
                            JObject jo = JObject.Parse(arr[0]["data"].ToString());

                            _fcm = jo.Value<String>("fcm");
                            return true;
                        }
                        else
                        {
                            string err2 = string.Format("错误 {0}", arr[0]["msg"].ToString());
                            MessageBox.Show(err2, "提示");
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(responseStr, "提示");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "提示");
                    return false;
                }
            }
        }
        //检测注册用户是否需要绑定手机号
        public bool needPhone()
        {
            // On channel 1, a phone number is required exactly when the server requires real
            // names; other channels return false.
            if (_sdkID == 1)
            {
                return _serverInstance._needRealName;
            }

            return false;
        }

        public string GetPhoneSessionId()
        {
            if (_sdkID == 1)
            {
                // Returns the phone session id held by the channel 1 SDK; other channels get null.
                return NorveFenSDK.Instance._phoneSessionid;
            }

            return null;
        }

        /// <summary>
        /// Parses a third-party redirect URL, which must contain code=. When it is not already
        /// preceded by &amp;, every code= is rewritten to &amp;code= so the parser sees a separate
        /// parameter. For example, ...?code=200&amp;uid=7 becomes ...?&amp;code=200&amp;uid=7. Only
        /// code 200 counts as success.
        /// </summary>
        public bool CheckThirdLoginParams(String url)
        {
            try
            {
                if (url == null || url.Length < 1)
                    return false;

                if (url.IndexOf("code=") < 0)
                    return false;

                if (url.IndexOf("&code=") < 0)
                    url = url.Replace("code=", "&code=");

                JObject jo = Utils.ParseParam(url);

                if (jo == null || jo.Count < 1)
                    return false;

                string code = (string)jo.GetValue("code");
                if (code != null && code == "200")
                {
                    _uid = jo.Value<String>("uid");
                    _openid = jo.Value<String>("openid");
                    _uname = jo.Value<String>("uname");
                    _token = jo.Value<String>("token");
                    _realName = jo.Value<String>("is_adult");
                    _age = jo.Value<String>("age");
                    _bindPhone = jo.Value<String>("bindPhone");
                    _sessionid = jo.Value<String>("sessionid");
                    _fcm = jo.Value<String>("fcm");
                    // Unlike login, _nowTime comes from the local clock, not from the response.
                    _nowTime = Utils.GetTimestamp();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示");
                return false;
            }
        }

        /// <summary>
        /// Asks login_verify for an account tied to the current place, sending platform and game
        /// ids plus the optional agent and place ids. Every failure returns false without a
        /// message: a rejected query, a failed post, a non-zero status or an exception. On success,
        /// _account and _password come from username and password in data.
        /// </summary>
        public bool RequestPlaceAccount()
        {
            Dictionary<string, string> item = new Dictionary<string, string>();
            item.Add("platform", _serverInstance._channelId);
            item.Add("cpgameid", _serverInstance.GetOperid(_serverInstance._selectGame));
            item.Add("subject", Command.GetSDKSubject());

            string gid = GetGid();
            if (gid != null && gid.Length > 0)
                item.Add("game_id", GetGid());
            if (_serverInstance.agent_id != null && _serverInstance.agent_id.Length > 0)
                item.Add("agent_id", _serverInstance.agent_id);
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                item.Add("place_id", _serverInstance.place_id);

            String query = Utils.BuildQuery(item);

            String err = Command.GetErrorStr(query);
            if (err != null && err.Length > 0)
            {
                return false;
            }

            string md5Sign = Utils.Md5(query + Define.secret_key, true);
            query = query + "&sign=" + md5Sign;

            byte[] postData = Encoding.UTF8.GetBytes(query);
            try
            {
                Boolean result;
                string responseStr;
                string url = Command.GetSDKUrl() + "login_verify";
                Command.HttpPost(url, postData, out result, out responseStr);
                if (result)
                {
                    JArray arr = Utils.GetHttpJson(responseStr);
                    String status = arr[0]["status"].ToString();
                    if (status == "0")
                    {
                        JObject jo = JObject.Parse(arr[0]["data"].ToString());

                        _account = jo.Value<String>("username");
                        _password = jo.Value<String>("password");
                        return true;
                    }
                    return false;

                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Channel 1 forwards the binding check to its SDK; every other channel returns false.
        /// </summary>
        public Boolean UserIsBind()
        {
            if (this._sdkID == 1)
            {
                return NorveFenSDK.Instance.UserIsBind();
            }
            return false;
        }

        /// <summary>
        /// Mobile login exists only on channel 1; every other channel returns false.
        /// </summary>
        public Boolean RequestMobileLogin(JObject data)
        {
            if (this._sdkID == 1)
            {
                return NorveFenSDK.Instance.RequestMobileLogin(data);
            }

            return false;
        }
    }
}
