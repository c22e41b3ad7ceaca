/*
 * xUnit tests that point ServerController and Command at a local PortalServer. They check
 * module-list parsing, failure reporting, real-name rules, XML names, server-list data, image and
 * notice lists, signed form posts and refused characters. All tests share the
 * ServerController.Instance singleton and overwrite the fields they need, so they depend on the
 * assembly-wide setting that runs tests one at a time. xUnit creates a new class instance per
 * test, so each test gets its own PortalServer and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Xunit;

namespace MuLauncher.Tests
{
    public class PortalTests : IDisposable
    {
        private readonly PortalServer _portal = new PortalServer();
        private readonly ServerController _server = ServerController.Instance;

        public void Dispose()
        {
            _portal.Dispose();
        }

        /// <summary>
        /// Game 1001 fills every field, and its srvlist is the placeholder SRV that one test swaps
        /// for a portal URL. Game 1002 has only a name, a package and realName "0".
        /// </summary>
        private const string ModelListJson = "{\"resVer\":\"1.0.3\",\"VersionURL\":\"v\",\"modData\":[" +
            "{\"id\":\"1001\",\"gameName\":\"mu\",\"imageURL\":\"img1\",\"noticeRUL\":\"news1\",\"winURL\":\"pkg1\",\"gid\":\"g1\",\"operid\":\"o1\",\"pwd\":\"pwd1\",\"agreement\":\"pact1\",\"realName\":\"1\",\"srvlist\":\"SRV\"}," +
            "{\"id\":\"1002\",\"gameName\":\"mu2\",\"winURL\":\"pkg2\",\"realName\":\"0\"}]}";

        // MainWindow.RequestModelList -> Command.HttpAsyncRequest -> ModelListCallback
        private void RequestModelList(out int statusCode, out WebException webEx)
        {
            // code stays -1 if the callback never runs. done makes the test wait up to 10 seconds
            // for the pool-thread callback, and the test fails if the wait times out.
            int code = -1;
            WebException error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Command.HttpAsyncRequest(_server.GetModelURL(), "GET", (asyObj, respStr, status, ex) =>
            {
                code = status;
                error = ex;
                // On status 200 the decoded list is parsed, resVer is stored, the first game is
                // selected and its real-name flag is refreshed.
                if (status == 200)
                {
                    _server._modelList = JsonConvert.DeserializeObject<ModelList>(Utils.decodeServerInfo(respStr));
                    _server._modResVer = _server._modelList.resVer;
                    _server._selectGame = _server._modelList.modData[0].id;
                    _server.RefreshRealName(_server._selectGame);
                }
                done.Set();
            }, null, "");
            Assert.True(done.WaitOne(10000));
            statusCode = code;
            webEx = error;
        }

        [Fact]
        public void ModelListGivesEachGamesData()
        {
            _portal.Page("modlist.json", ModelListJson);
            _server._url_modInfo = _portal.Url + "modlist.json";
            // The switch is on so that selecting game 1001, whose realName is "1", turns
            // _needRealName on.
            _server._isOpenFcm = true;
            int status;
            WebException webEx;
            RequestModelList(out status, out webEx);

            Assert.Equal(200, status);
            Assert.Null(webEx);
            Assert.Equal("1001", _server._selectGame);
            Assert.True(_server._needRealName);
            Assert.Equal("1.0.3", _server.GetGameVersion("1001"));
            Assert.Equal(new[] { "mu", "img1", "news1", "pkg1", "g1", "o1", "pwd1", "pact1" }, new[] {
                _server.GetGameName("1001"), _server.GetImageURL("1001"), _server.GetNoticeURL("1001"), _server.GetGameUrl("1001"),
                _server.GetGid("1001"), _server.GetOperid("1001"), _server.GetForgetUrl("1001"), _server.GetAgreementUrl("1001") });
            Assert.Equal("pkg2", _server.GetUpdateUrl("1002"));
            Assert.EndsWith("1002.zip.tmp", _server.GetUpdatePath("1002"));

            // An id missing from the list gives null from the lookup and "" from each string
            // getter.
            Assert.Null(_server.GetModelDataByGame("9999"));
            Assert.Equal("", _server.GetGameName("9999"));
            Assert.Equal("", _server.GetImageURL("9999"));
        }

        [Fact]
        public void FailingModelListGivesStatusAndWebException()
        {
            _server._url_modInfo = _portal.Url + "missing.json";
            int status;
            WebException webEx;
            RequestModelList(out status, out webEx);
            // No page is registered for missing.json, so the portal answers 404. The callback gets
            // that status through the WebException branch.
            Assert.Equal(404, status);
            Assert.NotNull(webEx);

            // Port 1 on loopback normally refuses the connection, so no response exists and the
            // status falls back to 0.
            _server._url_modInfo = "http://127.0.0.1:1/modlist.json";
            RequestModelList(out status, out webEx);
            Assert.Equal(0, status);
            Assert.False(string.IsNullOrEmpty(webEx.Message));
        }

        [Fact]
        public void RealNameFollowsSwitchAndSelectedGame()
        {
            _server._modelList = JsonConvert.DeserializeObject<ModelList>(ModelListJson);
            _server._isOpenFcm = false;
            _server.RefreshRealName("1001");
            Assert.False(_server._needRealName);

            _server._isOpenFcm = true;
            // The switch is on, but game 1002 has realName "0", so no real-name check is needed.
            _server.RefreshRealName("1002");
            Assert.False(_server._needRealName);

            // 注销时回到第一个游戏, 实名要求随之刷新
            _server._selectGame = "1002";
            _server.ResetSelectGame();
            Assert.Equal("1001", _server._selectGame);
            Assert.True(_server._needRealName);

            _server._selectGame = "gone";
            // With two games loaded, an unknown selection falls back to the first game.
            Command.checkMultiGameModData();
            Assert.Equal("1001", _server._selectGame);
        }

        [Fact]
        public void XmlNameIsValidForAnyGameId()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("UserData");
            doc.AppendChild(root);
            // The empty id and the id with a space and a slash show that GetXmlName output works
            // with both CreateElement and an XPath lookup.
            foreach (string gameId in new[] { "1001", "", "a b/c" })
            {
                root.AppendChild(doc.CreateElement(_server.GetXmlName(gameId)));
                Assert.NotNull(root.SelectSingleNode(_server.GetXmlName(gameId)));
            }
        }

        [Fact]
        public void RoleInfoUrlAndWhiteListComeFromServerList()
        {
            // SRV is replaced with the portal's srvlist.json URL, so GetRoleInfoUrl fetches that
            // page.
            _server._modelList = JsonConvert.DeserializeObject<ModelList>(ModelListJson.Replace("SRV", _portal.Url + "srvlist.json"));
            _server._selectGame = "1001";
            _portal.Page("srvlist.json", "{\"whitelist\":[\"1\"],\"custom\":{\"roleinfoUrl\":\"http://role.example/info\"}}");
            Assert.Equal("http://role.example/info", _server.GetRoleInfoUrl());
            Assert.True(_server._isWhiteIp);

            _server._selectGame = "1002";
            Assert.Equal("", _server.GetRoleInfoUrl());
        }

        [Fact]
        public void PicturesAndNoticesAreRead()
        {
            _portal.Page("img.json", "{\"flash\":[{\"img\":\"http://x/a.png\",\"url\":\"http://x/a\"},{\"img\":\"http://x/b.png\",\"url\":\"\"}]}");
            _portal.Page("news.json", "{\"news\":[{\"title\":\"开服公告\",\"exurl\":\"http://x/n1\"}]}");

            ImageList images = Command.RequestImage(_portal.Url + "img.json");
            Assert.Equal(2, images.flash.Count);
            Assert.Equal("http://x/b.png", images.flash[1].img);
            NoticeList notices = Command.RequestNotice(_portal.Url + "news.json");
            Assert.Equal("开服公告", notices.news[0].title);

            // A 404 makes HttpGet throw, and an empty URL returns early; both come back as null.
            Assert.Null(Command.RequestImage(_portal.Url + "missing.json"));
            Assert.Null(Command.RequestNotice(""));
        }

        [Fact]
        public void SignedFormIsPosted()
        {
            _portal.Page("login", "{\"errno\":0,\"result\":{\"token\":\"t\"}}");
            Dictionary<string, string> keyValues = new Dictionary<string, string> { { "account", "玩家01" }, { "gid", "g1" }, { "aid", "0" } };
            string signParam = Utils.BuildQuery(keyValues);
            // The signature is the MD5 of the built query with the key appended. The expected body
            // shows BuildQuery sorting the keys as account, aid, gid and sending the Chinese value
            // as is.
            signParam += "&sign=" + Utils.Md5(signParam + "KEY", true);

            bool success;
            string content;
            // The leading spaces are accepted because HttpPost trims the URL.
            Command.HttpPost("  " + _portal.Url + "login", Encoding.UTF8.GetBytes(signParam), out success, out content);
            Assert.True(success);
            // GetHttpJson's result is indexed with [0], so the token is read from its first
            // element.
            Assert.Equal("t", (string)Utils.GetHttpJson(content)[0]["result"]["token"]);
            Assert.Equal("account=玩家01&aid=0&gid=g1&sign=" + Utils.Md5("account=玩家01&aid=0&gid=g1KEY", true), _portal.Posted[0]);

            Command.HttpPost(_portal.Url + "missing", Encoding.UTF8.GetBytes(signParam), out success, out content);
            Assert.False(success);
            // On failure, content holds the exception message, which names the 404 status.
            Assert.Contains("404", content);
        }

        [Fact]
        public void ErrorStrListsRefusedCharacters()
        {
            Assert.Equal("", Command.GetErrorStr("game_id=1&uname=玩家abc&uuid=4C4C-44&pwd=x1"));
            // Each refused character is listed once, in first-seen order, so the second ! is not
            // repeated.
            Assert.Equal("!#", Command.GetErrorStr("uname=a!b#c!&pwd=1"));
        }
    }
}
