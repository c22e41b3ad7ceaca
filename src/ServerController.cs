/*
 * Holds the launcher's shared state in one process-wide instance: the downloaded game module list,
 * the selected game and server, version objects and account flags. Per-game getters look up a
 * module entry by id and return one of its fields, with "" for an unknown id or a null field.
 * Other classes read and write the public fields directly, so _needRealName stays current only if
 * RefreshRealName runs after _isOpenFcm or the selected game changes.
 */
using System;
using System.Xml;
using Newtonsoft.Json;

namespace MuLauncher
{
    public class ServerController
    {
        private static ServerController instance = new ServerController();
        public static ServerController Instance { get { return instance; } }

        public string _url_modInfo = "https://www.portal.example/yscq/modlist.json";//游戏模块列表json链接

        public ModelList _modelList;
        public string _modResVer;//服务器上的游戏版本
        public int _retryModTimes;

        public string _selectGame = "";
        public string _selectServerId = "";
        public int _resolutionIndex = 0;

        public GameVersion _gameVersion;
        public GameVersion _localGameVersion;

        public bool _isNetbar;
        public bool _isOpenFcm;
        public bool _needRealName;
        public bool _isWhiteIp;

        public string place_id;
        public string place_token;
        public string agent_id;

        public string _channelId = Define.CHANNEL_ID;
        public int _regTime;

        //本机IP, 数据上报用
        public string _selfIp { get { return Utils.GetLocalIP(); } }

        public string GetModelURL()
        {
            return _url_modInfo;
        }

        public ModelData GetModelDataByGame(string gameId)
        {
            if (_modelList == null || _modelList.modData == null)
                return null;
            foreach (ModelData data in _modelList.modData)
            {
                // The first entry with a matching id wins, so a duplicate id hides later entries.
                // Null entries are skipped.
                if (data != null && data.id == gameId)
                    return data;
            }
            return null;
        }

        private string GetModelValue(string gameId, Func<ModelData, string> value)
        {
            ModelData data = GetModelDataByGame(gameId);
            // The selector runs twice on success. A missing game and a null field both give "", so
            // GetGameName("9999") is "".
            return data != null && value(data) != null ? value(data) : "";
        }

        public string GetGameName(string gameId)
        {
            return GetModelValue(gameId, data => data.gameName);
        }

        public string GetImageURL(string gameId)
        {
            return GetModelValue(gameId, data => data.imageURL);
        }

        public string GetNoticeURL(string gameId)
        {
            return GetModelValue(gameId, data => data.noticeRUL);
        }

        public string GetGameUrl(string gameId)
        {
            return GetModelValue(gameId, data => data.winURL);
        }

        public string GetGid(string gameId)
        {
            return GetModelValue(gameId, data => data.gid);
        }

        public string GetOperid(string gameId)
        {
            return GetModelValue(gameId, data => data.operid);
        }

        public string GetForgetUrl(string gameId)
        {
            return GetModelValue(gameId, data => data.pwd);
        }

        public string GetAgreementUrl(string gameId)
        {
            return GetModelValue(gameId, data => data.agreement);
        }

        public string GetGameVersion(string gameId)
        {
            // gameId is ignored: every game reports the list-wide resVer, such as "1.0.3".
            return _modResVer;
        }

        //更新包与完整包同为 winURL, 下载到 data 目录后解压覆盖游戏目录
        public string GetUpdateUrl(string gameId)
        {
            return GetGameUrl(gameId);
        }

        public string GetUpdatePath(string gameId)
        {
            // The path is Utils.getGamePath() with the suffix appended; gameId 1002 gives a path
            // ending in "1002.zip.tmp".
            return Utils.getGamePath() + gameId + ".zip.tmp";
        }

        public bool CheckGameUpdate(string gameId)
        {
            if (_localGameVersion == null || _gameVersion == null)
                return false;
            return Command.CheckUpdate(_localGameVersion.version, _gameVersion.version);
        }

        public string GetXmlName(string gameId)
        {
            // EncodeLocalName escapes characters that XML names do not allow, so ids such as "" or
            // "a b/c" still give a usable element name.
            return XmlConvert.EncodeLocalName("Game_" + gameId);
        }

        //防沉迷开关打开且游戏要求实名时需要实名
        public void RefreshRealName(string gameId)
        {
            ModelData data = GetModelDataByGame(gameId);
            // With _isOpenFcm true, game 1001 (realName "1") needs real-name checks and game 1002
            // (realName "0") does not.
            _needRealName = _isOpenFcm && data != null && data.realName == "1";
        }

        //从所选游戏的服务器列表取角色信息链接和白名单
        public string GetRoleInfoUrl()
        {
            string srvlist = GetModelValue(_selectGame, data => data.srvlist);
            if (srvlist.Length < 1)
                return "";
            try
            {
                // The fetched text goes through Utils.decodeServerInfo before parsing. Any
                // request, decode or parse failure gives "".
                SrvList list = JsonConvert.DeserializeObject<SrvList>(Utils.decodeServerInfo(Command.HttpGet(srvlist)));
                // _isWhiteIp is set as soon as the list parses, even when no role URL follows. A
                // "1" entry in whitelist turns it on.
                _isWhiteIp = list.whitelist != null && list.whitelist.Contains("1");
                if (list.custom == null)
                    return "";
                Costom custom = list.custom.ToObject<Costom>();
                return custom.roleinfoUrl != null ? custom.roleinfoUrl : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void ResetSelectGame()
        {
            if (_modelList == null || _modelList.modData == null || _modelList.modData.Count < 1)
                return;
            // Selects the first listed game and refreshes the real-name flag to match. Nothing
            // changes when no list or no games are loaded.
            _selectGame = _modelList.modData[0].id;
            RefreshRealName(_selectGame);
        }

        public void SaveRegTime(int time)
        {
            _regTime = time;
        }
    }
}
