/*
 * Defines plain data classes that have only auto-properties and no behaviour, shaped to hold JSON
 * payloads. ModelList nests a list of ModelData; SrvList nests SrvInfo entries, SrvGroup entries
 * and a raw JObject; ImageList, NoticeList and LauncherBgList each wrap a single list. GroupData
 * pairs a concrete SrvInfo list with the same name and tag fields that SrvGroup has. When Json.NET
 * fills these classes it matches JSON keys to property names and falls back to a case-insensitive
 * match, so renaming a property changes which key fills it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows;


namespace MuLauncher
{
    public class ModelData
    {
        public string id { get; set; }
        public string name { get; set; }
        public string gameName { get; set; }
        public string srvlist { get; set; }
        public string operid { get; set; }
        public string winURL { get; set; }
        public string imageURL { get; set; }
        public string imageURL2 { get; set; }
        public string noticeRUL { get; set; }
        public string noticeMoreURL { get; set; }
        public string homeURL { get; set; }
        public string rechargeURL { get; set; }
        public string strategyURL { get; set; }
        public string helpURL { get; set; }


        public string realName { get; set; }
        public string giftUrl { get; set; }
        public string register { get; set; }
        public string gid { get; set; }
        public string pwd { get; set; }
        public string agreement { get; set; }

        /// <summary>
        /// The only numeric property in these classes. Json.NET accepts a JSON number or a numeric
        /// string here, but null or non-numeric text makes deserialization throw instead of leaving
        /// zero.
        /// </summary>
        public int openday { get; set; }
        public string gameDataURL { get; set; }

    }

    public class ModelList
    {
        public string resVer { get; set; }
        public string refer { get; set; }
        public string urlsuffix { get; set; }
        public string currVersion { get; set; }
        public string reviewVersion { get; set; }
        public string VersionURL { get; set; }
        /// <summary>
        /// Declared as an interface, so Json.NET creates a List&lt;ModelData&gt; for it. It stays
        /// null when the key is absent, so readers must check it before iterating.
        /// </summary>
        public IList<ModelData> modData { get; set; }
        public string GetRegtimeUrl { get; set; }
    }
    //服务器信息
    public class SrvInfo
    {
        public string srvip { get; set; }
        public string srvid { get; set; }
        public string srvname { get; set; }
        public string port { get; set; }
        public string beta { get; set; }
        public string state { get; set; }
        public string urlsuffix { get; set; }
        public string tag { get; set; }
    }

    public class SrvGroup
    {
        public string name { get; set; }
        public string tag { get; set; }
    }

    public class Costom
    {
        public string clientIPUrl { get; set; }
        public string announceUrl { get; set; }
        public string roleinfoUrl { get; set; }
    }
    //服务器列表
    public class SrvList
    {
        public string refer { get; set; }
        public IList<SrvInfo> serverData { get; set; }
        public IList<SrvGroup> serverGroup { get; set; }
        public List<string> whitelist { get; set; }  //1:白名单 0: 非白名单
        public List<string> referArr { get; set; }  //1:refer是数组 0: 不是数组
        /// <summary>
        /// Kept as an untyped JObject so that whatever keys the server sends survive without a
        /// matching class. Values are read by key, and a missing key yields null from the indexer.
        /// </summary>
        public JObject custom { get; set; }  //可以公告url
    }

    //自定义的分组数据
    public class GroupData
    {
        public List<SrvInfo> serverList { get; set; }
        public string name { get; set; }
        public string tag { get; set; }
    }

    //启动器上游戏图片轮播的图片和URL
    public class ImageData
    {
        public string img { get; set; }
        public string url { get; set; }
    }

    public class ImageList
    {
        public IList<ImageData> flash { get; set; }
    }

    //游戏公告
    public class NoticeData
    {
        public string title { get; set; }
        public string exurl { get; set; }
    }

    public class NoticeList
    {
        public IList<NoticeData> news { get; set; }
    }

    //获取版本信息
    public class GameVersion
    {
        public string version { get; set; }
    }

    //动态背景
    public class LauncherBg
    {
        public string img { get; set; }
        public string version { get; set; }
    }

    public class LauncherBgList
    {
        public IList<LauncherBg> bg { get; set; }
    }

    //保存本地账户
    public class RembPassword
    {
        public string account { get; set; }
        public string password { get; set; }
        /// <summary>
        /// A string rather than a bool, so comparisons against it must match the exact stored text.
        /// </summary>
        public string IsRemember { get; set; }
    }
}
