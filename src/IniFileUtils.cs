/*
 * Scans an INI file line by line for a key inside a named section. Section and key names are
 * trimmed and compared case-insensitively, and the first match found wins, even across repeated
 * sections.
 */
using System;
using System.IO;
using System.Text;

namespace MuLauncher
{
    public static class IniFileUtils
    {
        //读取 ini 文件 [section] 下 key= 的值, 文件、节或键不存在时返回 ""
        public static string ReadContentValue(string section, string key, string path)
        {
            if (!File.Exists(path))
                return "";

            bool inSection = false;
            foreach (string line in File.ReadAllLines(path, Encoding.Default))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection)
                {
                    int index = text.IndexOf('=');
                    // index > 0 skips lines with no '=' or with an empty key. Only the first '='
                    // splits the line, so "a=b=c" gives "b=c".
                    if (index > 0 && string.Equals(text.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return text.Substring(index + 1).Trim();
                }
            }
            return "";
        }
    }
}
