// 替身: 外部库 Sieve.Utility 无法获得, 这里只写本项目调用的 DirectoryEx.CreateDirectoryForFile。
using System.IO;

namespace Sieve.Utility
{
    public static class DirectoryEx
    {
        //创建用来存放该文件的目录
        public static void CreateDirectoryForFile(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }
    }
}
