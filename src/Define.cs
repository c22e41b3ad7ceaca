namespace MuLauncher
{
    public static class Define
    {
        // SDK 渠道编号, 对应 Utils.SDK_IDS (0: norvefen)
        public static readonly int SDK_ID = (int)Utils.SDK_IDS.norvefen;

        // 快速SDK签名密钥, 占位
        public static readonly string secret_key = "YOUR_SECRET_KEY";

        // 平台编号, 请求上报和游戏启动参数里的 platform / pid
        public static readonly string CHANNEL_ID = "1";

        // 快速SDK平台接口地址和项目标识, 占位
        public static readonly string SDK_URL = "https://sdk.portal.example/api/";
        public static readonly string SDK_SUBJECT = "YOUR_SUBJECT";
    }
}
