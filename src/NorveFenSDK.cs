/*
 * Sends signed requests to an account web service for registration, password, token and phone
 * logins, SMS codes, identity binding and activity reports, all through the object exposed as
 * Instance. Each request builds two dictionaries. The first holds URL-encoded values, which
 * Utils.BuildQuery joins and Utils.Md5 hashes with secret_key appended. The second holds raw
 * values, whose query string gets '&sign=' plus that hash and is posted as UTF-8 through
 * Command.HttpPost. Replies pass through Utils.GetHttpJson, where errno "0" in the first element
 * means success. Logins and registration store account, token, uid and expiry in SDKController,
 * and UserIsBind later reads the uid from there.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Windows;


namespace MuLauncher
{
    class NorveFenSDK
    {
        /// <summary>
        /// Created by the static field initializer, so it exists once the type is initialized, and
        /// the constructor's capture of the controllers happens then. Instance returns this object
        /// even though the constructor is public.
        /// </summary>
        static private NorveFenSDK instance = new NorveFenSDK();

        private string _token { get; set; }
        private string _userName { get; set; }

        public string _phoneSessionid { get; set; }

        private SDKController _SDKController = null;
        private ServerController _serverInstance = null;

        public static NorveFenSDK Instance
        {
            get
            {
                return instance;
            }
        }

        private String registerUrl = "https://www.game-portal.example/xyapi/account/register";
        private String loginUrl = "https://www.game-portal.example/xyapi/account/login";

        /// <summary>
        /// Appended to the already encoded query string before hashing, so every signature depends
        /// on it. It is never placed in a request body itself.
        /// </summary>
        private String secret_key = "YOUR_SECRET_KEY";
        /// <summary>
        /// Sent as gid in every request below, URL-encoded in the signed string and raw in the
        /// body.
        /// </summary>
        public String game_id = "YOUR_GAME_ID";

        private String forgetUrl = "https://www.game-portal.example/account/forgotpass";
        //快速登录
        private String place_accountUrl = "https://www.game-portal.example/xyapi/account/autoLogin";

        // 数据上报
        private String reportUrl = "https://www.game-portal.example/xyapi/account/active";

        //获取用户协议的url
        public string agreementUrl = "https://www.game-portal.example/other/pact";

        //绑定身份证
        private String bindCardUrl = " https://www.game-portal.example/xyapi/account/bindIdCard";

        //检测用户是否已绑定身份信息
        private String userIsBindUrl = " https://www.game-portal.example/xyapi/account/userIsBind";

        //手机登录接口
        private String mobileLoginUrl = "  https://www.game-portal.example/xyapi/account/mobileLogin";
        //发送短信验证码
        private String sendCodeUrl = " https://www.game-portal.example/xyapi/account/sendMobileCode";


        /// <summary>
        /// Reads ServerController.Instance and SDKController.Instance once and keeps them. Requests
        /// that send aid read place_id from the first, and successful logins write into the second.
        /// </summary>
        public NorveFenSDK()
        {
            _serverInstance = ServerController.Instance;
            _SDKController = SDKController.Instance;
        }

        public string GetForgetUrl()
        {
            return forgetUrl;
        }
        /// <summary>
        /// Registers with the account, password, real name and ID number taken from the JObject,
        /// and signs them together with time, gid and aid. On errno "0" it treats the new account
        /// as logged in by storing the credentials, token, uid and overtime. If the name key is
        /// missing, GetValue gives null and UrlEncode returns null; ToUpper then throws before the
        /// try block, so that exception reaches the caller.
        /// </summary>
        public bool RequestRegist(JObject data)
        {
            // Captured once so that the signed time and the sent time are identical.
            String timestamp = Utils.GetTimestamp();

            string account = (string)data.GetValue("account");
            string password = (string)data.GetValue("password");
            string realname = (string)data.GetValue("name");
            string realcard = (string)data.GetValue("idCard");

            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            // Signed values are URL-encoded first, while the body below uses the raw values, so
            // the hash is taken over the encoded form.
            signParams.Add("account", HttpUtility.UrlEncode(account));
            signParams.Add("password", HttpUtility.UrlEncode(password));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("time", HttpUtility.UrlEncode(timestamp));
            // A null or empty place_id falls back to "0". Both dictionaries apply the same test,
            // so the signed aid and the sent aid agree.
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                signParams.Add("aid", HttpUtility.UrlEncode(_serverInstance.place_id));
            else
                signParams.Add("aid", HttpUtility.UrlEncode("0"));
            // The encoded name is uppercased only in the signed copy, which affects both ASCII
            // letters and escape hex digits. For example, "Li" signs as "LI" and an escape such as
            // %e5 signs as %E5, while the body sends the name unchanged.
            signParams.Add("realname", HttpUtility.UrlEncode(realname).ToUpper());
            signParams.Add("realcard", HttpUtility.UrlEncode(realcard));

            string signStr = Utils.BuildQuery(signParams);

            // The hash input is the joined encoded query followed directly by secret_key, with
            // nothing between them.
            String sign = Utils.Md5(signStr + secret_key, true);

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("account", account);
            keyValues.Add("password", password);
            keyValues.Add("gid", game_id);
            keyValues.Add("time", timestamp);
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                keyValues.Add("aid", _serverInstance.place_id);
            else
                keyValues.Add("aid", "0");
            keyValues.Add("realname", realname);
            keyValues.Add("realcard", realcard);

            String signParam = Utils.BuildQuery(keyValues);

            // The signature is added after BuildQuery has run, so it is neither encoded nor part
            // of the signed text.
            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                // When success is true, content holds the reply to parse. Otherwise content is
                // shown to the user as it stands.
                Command.HttpPost(registerUrl, byteArray, out success, out content);

                if (success)
                {
                    // Only the first element of the parsed array is read. An empty array throws on
                    // the index and lands in the catch below.
                    JArray array = Utils.GetHttpJson(content);

                    // errno is compared as text, so both a numeric 0 and a string "0" pass. A
                    // missing errno makes ToString throw, which ends in the catch.
                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        // result is turned into text and parsed as an object, so it may be a JSON
                        // object or a string that holds one. token, uid and overtime must all be
                        // present, or ToString throws.
                        JObject dd = JObject.Parse(array[0]["result"].ToString());

                        // Registration counts as a login here: the entered account and password go
                        // into SDKController along with the returned token, uid and overtime.
                        // _isThirdAccount is not touched, so it keeps whatever a previous login
                        // set.
                        _SDKController._account = account;
                        _SDKController._password = password;
                        _SDKController._token = dd["token"].ToString();
                        _SDKController._uid = dd["uid"].ToString();
                        _SDKController._overTime = dd["overtime"].ToString();

                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        MessageBox.Show(str, "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception inside the try, including parse errors and missing reply keys, is
                // shown with its message and turned into false.
                MessageBox.Show(e.Message, "提示");
                return false;
            }
        }

        public String CheckToken(String userName)
        {
            return "验证token失败";
        }

        /// <summary>
        /// Requests an SMS code for the number, signing only mobile and gid, with no time or aid.
        /// On errno "0" the server's msg is shown as a confirmation and true is returned. Every
        /// other path shows a message and returns false; the catch falls through to the final
        /// return.
        /// </summary>
        public bool GetPhoneCode(String phone)
        {
            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("mobile", HttpUtility.UrlEncode(phone));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));

            String signStr = Utils.BuildQuery(signParams);
            String sign = Utils.Md5(signStr + secret_key, true);

            Dictionary<string, String> keyValues = new Dictionary<string, String>();
            keyValues.Add("mobile", phone);
            keyValues.Add("gid", game_id);

            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(sendCodeUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        MessageBox.Show(array[0]["msg"].ToString(), "提示");
                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误：{0}", array[0]["msg"].ToString());
                        MessageBox.Show(str, "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示");
            }

            return false;
        }

        public bool CheckPhoneCode(String phoneCode, String sessionid)
        {
            return false;
        }

        public String GetQQLoginUrl()
        {
            return "";
        }

        /// <summary>
        /// Parses a string of key=value pairs joined by '&amp;'. Only when code equals "200" does
        /// it copy sessionid, uid, uname and token into SDKController and return true. Absent keys
        /// stay as empty strings, later duplicates overwrite earlier ones, and unknown keys are
        /// ignored. Null or empty input returns false without parsing.
        /// </summary>
        public bool CheckQQLoginParams(string url)
        {
            try
            {
                if (url == null || url.Length < 1)
                    return false;

                // The whole string is split, so any text before the first key, such as a path
                // ending in '?', stays attached to that key and stops it from matching.
                String[] param = url.Split('&');

                String code = "";
                String sessionid = "";
                String uid = "";
                String uname = "";
                String token = "";

                foreach (String ss in param)
                {
                    // Splitting at the first '=' only lets values contain '='. Segments without
                    // any '=' are skipped.
                    int index = ss.IndexOf("=");
                    if (index < 0)
                        continue;
                    // Uri.UnescapeDataString decodes %XX escapes but leaves '+' unchanged; for
                    // example, "uname=a%20b+c" yields "a b+c".
                    String[] mm = { ss.Substring(0, index), Uri.UnescapeDataString(ss.Substring(index + 1)) };
                    if (mm[0] == "code")
                    {
                        code = mm[1];
                    }
                    else if (mm[0] == "sessionid")
                    {
                        sessionid = mm[1];
                    }
                    else if (mm[0] == "uid")
                    {
                        uid = mm[1];
                    }
                    else if (mm[0] == "uname")
                    {
                        uname = mm[1];
                    }
                    else if (mm[0] == "token")
                    {
                        token = mm[1];
                    }
                }

                // Any other code, including an absent one, leaves SDKController untouched and
                // returns false.
                if (code == "200")
                {
                    _SDKController._sessionid = sessionid;
                    _SDKController._uid = uid;
                    _SDKController._uname = uname;
                    _SDKController._token = token;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示");
                return false;
            }
        }


        public string GetWXLoginUrl()
        {
            return "";
        }

        /// <summary>
        /// Logs in with an existing token, signed with time, a fixed sid of "1" and aid. On errno
        /// "0" the stored account name comes from the reply rather than from the caller, the stored
        /// password is left as it was, and _isThirdAccount is set to true. No path shows a message:
        /// an HTTP failure, a non-zero errno and any exception all simply return false.
        /// </summary>
        public bool RequestPlaceAccount(string token)
        {
            String timestamp = Utils.GetTimestamp();

            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("token", HttpUtility.UrlEncode(token));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("time", HttpUtility.UrlEncode(timestamp));
            // The same literal "1" goes into both dictionaries. Changing one without the other
            // makes the signed value differ from the sent value.
            signParams.Add("sid", HttpUtility.UrlEncode("1"));
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                signParams.Add("aid", HttpUtility.UrlEncode(_serverInstance.place_id));
            else
                signParams.Add("aid", HttpUtility.UrlEncode("0"));

            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("token", token);
            keyValues.Add("gid", game_id);
            keyValues.Add("time", timestamp);
            keyValues.Add("sid", "1");
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                keyValues.Add("aid", _serverInstance.place_id);
            else
                keyValues.Add("aid", "0");

            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(place_accountUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        JObject dd = JObject.Parse(array[0]["result"].ToString());

                        _SDKController._account = dd["account"].ToString();
                        _SDKController._token = dd["token"].ToString();
                        _SDKController._uid = dd["uid"].ToString();
                        _SDKController._overTime = dd["overtime"].ToString();
                        _SDKController._isThirdAccount = true;

                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Password login with the same signed fields as RequestPlaceAccount, except that account
        /// and password replace token. On success it stores the entered account and password along
        /// with the returned token, uid and overtime. It is the only method here that sets
        /// _isThirdAccount to false. Failures are shown to the user.
        /// </summary>
        public bool RequestLogin(JObject data)
        {
            String timestamp = Utils.GetTimestamp();

            string account = (string)data.GetValue("account");
            string password = (string)data.GetValue("password");

            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("account", HttpUtility.UrlEncode(account));
            signParams.Add("password", HttpUtility.UrlEncode(password));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("time", HttpUtility.UrlEncode(timestamp));
            signParams.Add("sid", HttpUtility.UrlEncode("1"));
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                signParams.Add("aid", HttpUtility.UrlEncode(_serverInstance.place_id));
            else
                signParams.Add("aid", HttpUtility.UrlEncode("0"));

            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("account", account);
            keyValues.Add("password", password);
            keyValues.Add("gid", game_id);
            keyValues.Add("time", timestamp);
            keyValues.Add("sid", "1");
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                keyValues.Add("aid", _serverInstance.place_id);
            else
                keyValues.Add("aid", "0");

            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(loginUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        JObject dd = JObject.Parse(array[0]["result"].ToString());

                        _SDKController._account = account;
                        _SDKController._password = password;
                        _SDKController._token = dd["token"].ToString();
                        _SDKController._uid = dd["uid"].ToString();
                        _SDKController._overTime = dd["overtime"].ToString();
                        _SDKController._isThirdAccount = false;

                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        MessageBox.Show(str, "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示");
                return false;
            }
        }

        /// <summary>
        /// Posts an activity report signed over gid and aid only, with no time. The reply is parsed
        /// but nothing in it is acted on, so the caller sees no difference between success and a
        /// server error. An unsuccessful post is silent; only an exception, including one from a
        /// malformed reply, produces a message.
        /// </summary>
        public void ReportData(String type)
        {
            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                signParams.Add("aid", HttpUtility.UrlEncode(_serverInstance.place_id));
            else
                signParams.Add("aid", HttpUtility.UrlEncode("0"));

            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("gid", game_id);
            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                keyValues.Add("aid", _serverInstance.place_id);
            else
                keyValues.Add("aid", "0");

            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(reportUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示");
            }
        }

        public bool RequestQuickRegist(Window window, Delegate del)
        {
            return false;
        }

        /// <summary>
        /// Reads the JObject keys userid, truename and id_card and sends them as uid, realname and
        /// realcard, signed with gid and time but no aid. As in registration, the name is
        /// uppercased only in the signed copy, and a missing truename throws before the try block.
        /// </summary>
        public bool RequestBindCard(JObject data)
        {
            String timestamp = Utils.GetTimestamp();

            string userId = (string)data.GetValue("userid");
            string truename = (string)data.GetValue("truename");
            string id_card = (string)data.GetValue("id_card");


            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("uid", HttpUtility.UrlEncode(userId));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("realname", HttpUtility.UrlEncode(truename).ToUpper());
            signParams.Add("realcard", HttpUtility.UrlEncode(id_card));
            signParams.Add("time", HttpUtility.UrlEncode(timestamp));

            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);


            // 发送的参数如下所示
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("uid", userId);
            keyValues.Add("gid", game_id);
            keyValues.Add("realname", truename);
            keyValues.Add("realcard", id_card);
            keyValues.Add("time", timestamp);



            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(bindCardUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        // Nothing from result is kept, yet it must still parse as an object, or as
                        // a string holding one. Otherwise the catch reports the error, and a reply
                        // with errno "0" still returns false.
                        JObject dd = JObject.Parse(array[0]["result"].ToString());

                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        MessageBox.Show(str, "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示");
                return false;
            }
        }

        /// <summary>
        /// Queries the server for the uid held in SDKController, so a login or registration must
        /// have filled _uid first. It returns true only for errno "0" with a parseable result. A
        /// non-zero errno returns false without a message, while HTTP failures and exceptions are
        /// shown.
        /// </summary>
        public bool UserIsBind()
        {
            String timestamp = Utils.GetTimestamp();

            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("uid", HttpUtility.UrlEncode(_SDKController._uid));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("time", HttpUtility.UrlEncode(timestamp));

            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);


            // 发送的参数如下所示
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("uid", _SDKController._uid);
            keyValues.Add("time", timestamp);
            keyValues.Add("gid", game_id);


            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;

            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(userIsBindUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        JObject dd = JObject.Parse(array[0]["result"].ToString());
                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示");
                return false;
            }
        }

        /// <summary>
        /// Logs in with the phone number and SMS code from the JObject keys phone and code, signed
        /// with sid "1", the code and aid, but no time. On success the phone number becomes the
        /// stored account, no password is stored, and _isThirdAccount is set to true as in token
        /// login. Errors are shown, and the catch falls through to the final return false.
        /// </summary>
        public bool RequestMobileLogin(JObject data)
        {
            string phone = (string)data.GetValue("phone");
            string code = (string)data.GetValue("code");

            // 签名参数如下所示
            Dictionary<string, string> signParams = new Dictionary<string, string>();
            signParams.Add("mobile", HttpUtility.UrlEncode(phone));
            signParams.Add("gid", HttpUtility.UrlEncode(game_id));
            signParams.Add("sid", HttpUtility.UrlEncode("1"));
            signParams.Add("code", HttpUtility.UrlEncode(code));

            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                signParams.Add("aid", HttpUtility.UrlEncode(_serverInstance.place_id));
            else
                signParams.Add("aid", HttpUtility.UrlEncode("0"));


            string signStr = Utils.BuildQuery(signParams);

            String sign = Utils.Md5(signStr + secret_key, true);


            // 发送的参数如下所示
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("mobile", phone);
            keyValues.Add("gid", game_id);
            keyValues.Add("sid", "1");
            keyValues.Add("code", code);

            if (_serverInstance.place_id != null && _serverInstance.place_id.Length > 0)
                keyValues.Add("aid", _serverInstance.place_id);
            else
                keyValues.Add("aid", "0");

            String signParam = Utils.BuildQuery(keyValues);

            signParam += "&sign=" + sign;


            byte[] byteArray = Encoding.UTF8.GetBytes(signParam);

            try
            {
                bool success;
                string content;
                Command.HttpPost(mobileLoginUrl, byteArray, out success, out content);

                if (success)
                {
                    JArray array = Utils.GetHttpJson(content);

                    String errno = array[0]["errno"].ToString();
                    if (errno == "0")
                    {
                        JObject dd = JObject.Parse(array[0]["result"].ToString());

                        _SDKController._account = phone;
                        _SDKController._token = dd["token"].ToString();
                        _SDKController._uid = dd["uid"].ToString();
                        _SDKController._overTime = dd["overtime"].ToString();
                        _SDKController._isThirdAccount = true;

                        return true;
                    }
                    else
                    {
                        string str = string.Format("错误 {0}", array[0]["msg"].ToString());
                        MessageBox.Show(str, "提示");
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(content, "提示");
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示");
            }

            return false;
        }

    }
}
