/*
 * Static helpers for a game launcher that build file locations, read and write JSON settings,
 * compare version strings, hash and query-encode text, read machine identifiers, extract zip
 * archives with progress callbacks, send HTTP reports and set Internet Explorer emulation registry
 * values. Most paths derive from one chain: getRootPath gives the application base directory,
 * getGamePath adds the data folder, and getGameFilePath adds the game folder from
 * GetGameDirectoryName. The only state held by the class is the read-only resolution table, which
 * getResolutionTable and GetDefaultResolutionIndex both read. SetCertificatePolicy and reportData
 * change process-wide ServicePointManager settings, so they affect every later web request.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sieve.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;

namespace MuLauncher
{

    public static class Utils
    {
		/// <summary>
		/// Resolutions ordered from smallest to largest; GetDefaultResolutionIndex depends on this
		/// ascending order to end on the largest entry that fits the screen.
		/// </summary>
		private static string[] _resolutionTable = new string[] {
			"1136x640",
			"1280x720",
			"1440x900",
			"1600x900",
			"1920x1080"
		};
		public static string getUserDataPath()
		{
			string rootPath = getRootPath();
			// Plain concatenation relies on the base directory already ending with a separator.
			string path = rootPath + "UserData.xml";
            return path;
		}

		public static string getGamePath()
		{
			string rootPath = getRootPath();
			string path = rootPath + "data\\";
            return path;
		}

		public static string getLocalCachePath()
		{
			// If the variable is unset, the result is just a single backslash.
			return Environment.GetEnvironmentVariable("localappdata") + "\\";
		}

		public static string getGameFilePath(string gameId)
		{
			string gamePath = getGamePath();
			// GetGameDirectoryName ignores gameId, so every game id resolves to the same folder.
			return gamePath + Utils.GetGameDirectoryName(gameId) + "\\";
		}

		public static string getGameStartPath(string gameId, string gameName)
		{
			string gameFilePath = Utils.getGameFilePath(gameId);
			return gameFilePath + gameName + ".exe";
		}

		public static string getGameVersionPath(string gameId)
		{
			string gamePath = getGamePath();
			// The version file sits beside the game folder, not inside it.
			return gamePath + Utils.GetGameDirectoryName(gameId) + "_version.txt";
		}

		public static GameVersion getLocalGameVersion(string gameId)
		{
			string gameVersionPath = Utils.getGameVersionPath(gameId);
			GameVersion gameVersion;
			// A missing file yields null; a file with invalid JSON throws from the deserializer
			// instead.
			if (!File.Exists(gameVersionPath))
			{
				gameVersion = null;
			}
			else
			{
				using (StreamReader streamReader = new StreamReader(gameVersionPath))
				{
					string json = streamReader.ReadToEnd();
					gameVersion = JsonConvert.DeserializeObject<GameVersion>(json);
				}
			}
			return gameVersion;
		}

		public static string getRootPath()
		{
            string directoryName = AppDomain.CurrentDomain.BaseDirectory;
			return directoryName;
		}

		public static string getPasswordPath(string gameId)
		{
			string gameFilePath = Utils.getGameFilePath(gameId);
			string stabPath = gameFilePath + "mod_launcher\\stab";
			// Creating the stab folder is a side effect of asking for the path, so callers get a
			// directory they can write into.
			if (!Directory.Exists(stabPath))
			{
				Directory.CreateDirectory(stabPath);
			}
			return gameFilePath + "mod_launcher\\stab\\password_env.json";
		}

		public static void savePassword(JObject data)
		{
			// data must carry a gameId value, because it selects the folder the file is written
			// to.
			string gameId = (string)data.GetValue("gameId");
			string passwordPath = Utils.getPasswordPath(gameId);
			// An empty file is created first and any failure there is ignored; the write below
			// opens the file again either way.
			if (!File.Exists(passwordPath))
			{
				try
				{
					DirectoryEx.CreateDirectoryForFile(passwordPath);
					FileStream fileStream = new FileStream(passwordPath, FileMode.Create, FileAccess.ReadWrite);
					fileStream.Close();
				}
				catch
				{
				}
			}
			try
			{
				// FileMode.Create truncates an existing file, so the whole JObject replaces the
				// previous contents. Bytes use Encoding.Default, the system code page, not UTF-8.
				FileStream fileStream2 = new FileStream(passwordPath, FileMode.Create, FileAccess.ReadWrite);
				byte[] bytes = Encoding.Default.GetBytes(data.ToString());
				fileStream2.Write(bytes, 0, bytes.Length);
				fileStream2.Flush();
				fileStream2.Close();
			}
			catch (Exception ex)
			{
				// Write failures are only shown to the user; the caller gets no signal.
				MessageBox.Show(ex.Message, "提示");
			}
		}

		public static string getGameConfigPath(string gameId)
		{
			string gameFilePath = Utils.getGameFilePath(gameId);
			return gameFilePath + "mod_launcher\\stab\\launcher_env.json";
		}

		/// <summary>
		/// Uses the same two-step pattern as savePassword, writing to launcher_env.json in the same
		/// stab folder. This path does not call getPasswordPath, so the stab folder is not created
		/// here.
		/// </summary>
		public static void saveGameConfig(JObject data)
		{
			string gameId = (string)data.GetValue("gameId");
			string gameConfigPath = Utils.getGameConfigPath(gameId);
			if (!File.Exists(gameConfigPath))
			{
				try
				{
					DirectoryEx.CreateDirectoryForFile(gameConfigPath);
					FileStream fileStream = new FileStream(gameConfigPath, FileMode.Create, FileAccess.ReadWrite);
					fileStream.Close();
				}
				catch
				{
				}
			}
			try
			{
				FileStream fileStream2 = new FileStream(gameConfigPath, FileMode.Create, FileAccess.ReadWrite);
				byte[] bytes = Encoding.Default.GetBytes(data.ToString());
				fileStream2.Write(bytes, 0, bytes.Length);
				fileStream2.Flush();
				fileStream2.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "提示");
			}
		}

		public static string getImagePath(string gameId)
		{
			string gamePath = Utils.getGamePath();
			return gamePath + "img\\" + gameId + "\\";
		}

		public static string[] getResolutionTable()
		{
			return Utils._resolutionTable;
		}

		/// <summary>
		/// Returns 0 when v1 is equal to or newer than v2 and 1 when v2 is newer. For example,
		/// "1.2.3" against "1.3.0" returns 1 at the second part. Strings with different part counts
		/// always return 1, and a non-numeric part makes int.Parse throw.
		/// </summary>
		public static int cmpVersion(string v1, string v2)
		{
			string[] parts1 = v1.Split('.');
			string[] parts2 = v2.Split('.');
			int result;
			if (parts1.Length != parts2.Length)
			{
				result = 1;
			}
			else
			{
				for (int i = 0; i < parts1.Length; i++)
				{
					if (int.Parse(parts1[i]) > int.Parse(parts2[i]))
					{
						return 0;
					}
					if (int.Parse(parts1[i]) < int.Parse(parts2[i]))
					{
						return 1;
					}
				}
				result = 0;
			}
			return result;
		}

		public static string GetTimestamp()
		{
			// Unix time in whole seconds; Convert.ToInt64 rounds the fractional seconds to the
			// nearest value.
			return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
		}

		public static string BuildQuery(IDictionary<string, string> dic)
		{
			// Keys are sorted before joining, so the output does not depend on the caller's
			// insertion order.
			dic = (from v in dic
			orderby v.Key
			select v).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
			StringBuilder stringBuilder = new StringBuilder(1024);
			foreach (KeyValuePair<string, string> current in dic)
			{
				// Pairs with an empty key or an empty value are left out entirely, and values are
				// not URL-encoded. For example, {b:"2", a:"1", c:""} gives "a=1&b=2".
				if (current.Key != null && current.Key.Length > 0 && current.Value != null && current.Value.Length > 0)
				{
					stringBuilder.AppendFormat("{0}={1}&", current.Key, current.Value);
				}
			}
			return stringBuilder.ToString().TrimEnd('&');
		}
		/// <summary>
		/// With needEncode, non-ASCII characters are percent-encoded before hashing. A null or
		/// empty input returns an empty string, not the hash of empty text.
		/// </summary>
		public static string Md5(string str, bool needEncode = false)
		{
			string input = str;
			if (needEncode)
			{
				input = Utils.Encode(str);
			}
			string result = string.Empty;
			if (!string.IsNullOrEmpty(input))
			{
				using (MD5 md5 = MD5.Create())
				{
					result = Utils.GetMd5Hash(md5, input);
				}
			}
			return result;
		}

		public static string GetMd5Hash(MD5 md5Hash, string input)
		{
			byte[] hash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// Each byte becomes two lowercase hex digits, so the result is always 32
				// characters.
				stringBuilder.Append(hash[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Goes character by character; only characters IsChinese flags are percent-encoded, and
		/// ASCII characters pass through unchanged.
		/// </summary>
		public static string Encode(string str)
		{
			char[] chars = str.ToCharArray();
			string encoded = "";
			for (int i = 0; i < chars.Length; i++)
			{
				string cString = chars[i].ToString();
				if (Utils.IsChinese(cString))
				{
					encoded += Utils.EncodeChinese(cString);
				}
				else
				{
					encoded += cString;
				}
			}
			return encoded;
		}

		public static string EncodeChinese(string str)
		{
			StringBuilder stringBuilder = new StringBuilder();
			byte[] bytes = Encoding.UTF8.GetBytes(str);
			for (int i = 0; i < bytes.Length; i++)
			{
				// Every UTF-8 byte of a non-ASCII character is at least 0x80, so each one yields
				// exactly two hex digits. For example, 'é' becomes "%C3%A9" after ToUpper.
				stringBuilder.Append("%" + Convert.ToString(bytes[i], 16));
			}
			return stringBuilder.ToString().ToUpper();
		}

		/// <summary>
		/// Returns true as soon as any character is at or above 128, so it flags any non-ASCII
		/// character, not only Chinese ones.
		/// </summary>
		public static bool IsChinese(string CString)
		{
			bool result = false;
			for (int i = 0; i < CString.Length; i++)
			{
				if (CString[i] < 128)
				{
					result = false;
				}
				else
				{
					return true;
				}

			}
			return result;
		}

		public static string decodeServerInfo(string str)
		{
			// The table is rebuilt on every call. Each key character has four alternate characters
			// that are mapped back to it.
			Dictionary<char, IList> dictionary = new Dictionary<char, IList>();
			dictionary.Add('0', new ArrayList
			{
				'ā',
				'±',
				'ě',
				'ξ'
			});
			dictionary.Add('1', new ArrayList
			{
				'♂',
				'τ',
				'ο',
				'δ'
			});
			dictionary.Add('2', new ArrayList
			{
				'φ',
				'ю',
				'é',
				'ī'
			});
			dictionary.Add('3', new ArrayList
			{
				'ш',
				'ō',
				'ē',
				'п'
			});
			dictionary.Add('4', new ArrayList
			{
				'б',
				'ь',
				'ǒ',
				'я'
			});
			dictionary.Add('5', new ArrayList
			{
				'＋',
				'á',
				'σ',
				'α'
			});
			dictionary.Add('6', new ArrayList
			{
				'ó',
				'∩',
				'ǎ',
				'ε'
			});
			dictionary.Add('7', new ArrayList
			{
				'í',
				'ò',
				'ì',
				'°'
			});
			dictionary.Add('8', new ArrayList
			{
				'à',
				'○',
				'ψ',
				'♀'
			});
			dictionary.Add('9', new ArrayList
			{
				'ζ',
				'ョ',
				'è',
				'ǐ'
			});
			dictionary.Add('"', new ArrayList
			{
				'λ',
				'ǘ',
				'ι',
				'ǔ'
			});
			dictionary.Add(',', new ArrayList
			{
				'ǚ',
				'˙',
				'ù',
				'ü'
			});
			dictionary.Add('[', new ArrayList
			{
				'ǖ',
				'ū',
				'ё',
				'з'
			});
			dictionary.Add(']', new ArrayList
			{
				'ǜ',
				'ú',
				'ω',
				'э'
			});
			dictionary.Add('a', new ArrayList
			{
				'ぃ',
				'い',
				'ぅ',
				'う'
			});
			dictionary.Add('b', new ArrayList
			{
				'ぇ',
				'え',
				'ぉ',
				'お'
			});
			dictionary.Add('c', new ArrayList
			{
				'か',
				'が',
				'き',
				'ぎ'
			});
			dictionary.Add('d', new ArrayList
			{
				'く',
				'ぐ',
				'け',
				'げ'
			});
			dictionary.Add('e', new ArrayList
			{
				'こ',
				'ご',
				'さ',
				'ざ'
			});
			dictionary.Add('f', new ArrayList
			{
				'し',
				'じ',
				'す',
				'ず'
			});
			dictionary.Add('g', new ArrayList
			{
				'せ',
				'ぜ',
				'そ',
				'ぞ'
			});
			dictionary.Add('h', new ArrayList
			{
				'た',
				'だ',
				'ち',
				'ぢ'
			});
			dictionary.Add('i', new ArrayList
			{
				'っ',
				'つ',
				'づ',
				'て'
			});
			dictionary.Add('j', new ArrayList
			{
				'で',
				'と',
				'ど',
				'な'
			});
			dictionary.Add('k', new ArrayList
			{
				'に',
				'ぬ',
				'ね',
				'の'
			});
			dictionary.Add('l', new ArrayList
			{
				'は',
				'ば',
				'ぱ',
				'ひ'
			});
			dictionary.Add('m', new ArrayList
			{
				'び',
				'ぴ',
				'ふ',
				'ザ'
			});
			dictionary.Add('n', new ArrayList
			{
				'シ',
				'ジ',
				'ス',
				'ズ'
			});
			dictionary.Add('o', new ArrayList
			{
				'セ',
				'ゼ',
				'ソ',
				'ゾ'
			});
			dictionary.Add('p', new ArrayList
			{
				'タ',
				'ダ',
				'チ',
				'ヂ'
			});
			dictionary.Add('q', new ArrayList
			{
				'ッ',
				'バ',
				'ポ',
				'ㄛ'
			});
			dictionary.Add('r', new ArrayList
			{
				'ツ',
				'パ',
				'マ',
				'ㄜ'
			});
			dictionary.Add('s', new ArrayList
			{
				'ヅ',
				'ヒ',
				'ミ',
				'ㄝ'
			});
			dictionary.Add('t', new ArrayList
			{
				'テ',
				'ビ',
				'ム',
				'ㄞ'
			});
			dictionary.Add('u', new ArrayList
			{
				'デ',
				'ピ',
				'メ',
				'ㄟ'
			});
			dictionary.Add('v', new ArrayList
			{
				'ト',
				'フ',
				'モ',
				'ㄠ'
			});
			dictionary.Add('w', new ArrayList
			{
				'ド',
				'ブ',
				'ャ',
				'ㄡ'
			});
			dictionary.Add('x', new ArrayList
			{
				'ナ',
				'プ',
				'ヤ',
				'ㄢ'
			});
			dictionary.Add('y', new ArrayList
			{
				'ニ',
				'ヘ',
				'ュ',
				'ㄣ'
			});
			dictionary.Add('z', new ArrayList
			{
				'ヌ',
				'ベ',
				'ユ',
				'ㄤ'
			});
			dictionary.Add('.', new ArrayList
			{
				'ネ',
				'ペ',
				'ㄧ',
				'ㄥ'
			});
			dictionary.Add(':', new ArrayList
			{
				'ノ',
				'ホ',
				'ヨ',
				'ㄦ'
			});
			dictionary.Add('/', new ArrayList
			{
				'ハ',
				'ボ',
				'ㄚ',
				'ㄨ'
			});
			// Every alternate is non-ASCII and every key is ASCII, so replaced characters are
			// never replaced again and the order of entries does not change the result. Characters
			// not in the table are kept as they are.
			foreach (KeyValuePair<char, IList> current in dictionary)
			{
				char key = current.Key;
				IList value = current.Value;
				for (int i = 0; i < value.Count; i++)
				{
					char c = (char)value[i];
					str = str.Replace(c.ToString(), key.ToString());
				}
			}
			return str;
		}

		public static string GetUUID()
		{
			string uuid = null;
			try
			{
				SelectQuery query = new SelectQuery("select * from Win32_ComputerSystemProduct");
				using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))
				{
					// If WMI returns several products, the last UUID read wins.
					foreach (ManagementBaseObject current in managementObjectSearcher.Get())
					{
						uuid = current["UUID"].ToString();
					}
				}
				if (uuid == null)
				{
					return null;
				}
				// Values made of all zeros or all F digits are treated as no identifier.
				if (uuid.IndexOf("00000000-0000-0000-0000-000000000000") >= 0 || uuid.IndexOf("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF") >= 0)
				{
					return null;
				}
			}
			catch
			{
			}
			return uuid;
		}
		public static string GetMacAddressByNetworkInformation(bool onlyMAC = false)
		{
			string networkKey = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\";
			string macAddress = string.Empty;
			try
			{
				NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				for (int i = 0; i < allNetworkInterfaces.Length; i++)
				{
					NetworkInterface networkInterface = allNetworkInterfaces[i];
					// Only Ethernet interfaces with a physical address are considered. The
					// registry Connection key is then used to keep adapters whose PnpInstanceID
					// starts with "PCI".
					if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && networkInterface.GetPhysicalAddress().ToString().Length != 0)
					{
						string name = networkKey + networkInterface.Id + "\\Connection";
						RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(name, false);
						if (registryKey != null)
						{
							string pnpInstanceId = registryKey.GetValue("PnpInstanceID", "").ToString();
							int mediaSubType = Convert.ToInt32(registryKey.GetValue("MediaSubType", 0));
							if (pnpInstanceId.Length > 3 && pnpInstanceId.Substring(0, 3) == "PCI")
							{
								macAddress = networkInterface.GetPhysicalAddress().ToString();
								for (int j = 1; j < 6; j++)
								{
									// Inserts a colon every two hex digits, at positions 2, 5, 8,
									// 11 and 14. For example, "001122334455" becomes
									// "00:11:22:33:44:55".
									macAddress = macAddress.Insert(3 * j - 1, ":");
								}
								break;
							}
						}
					}
				}
			}
			catch
			{
			}
			// Fallback order: PCI Ethernet MAC, then the WMI UUID, then (unless onlyMAC) a
			// "timestamp:random" string. With onlyMAC set, the result can be empty.
			if (macAddress == null || macAddress.Length < 1)
			{
				string uuid = Utils.GetUUID();
				if (uuid != null && uuid.Length > 0)
				{
					macAddress = uuid;
				}
			}
			if (!onlyMAC && (macAddress == null || macAddress.Length < 1))
			{
				string timestamp = Utils.GetTimestamp();
				Random random = new Random(Utils.GetNewSeed());
				int randomNumber = random.Next(100000);
				macAddress = string.Format("{0}:{1}", timestamp, randomNumber);
			}
			return macAddress;
		}

		public static string GetFileSize(long size)
		{
			double unit = 1024.0;
			string result;
			// Each unit is 1024 times the previous one. For example, 1536 gives "1.50K" and 500
			// gives "500B". The "f2" format follows the current culture's decimal separator.
			if (size < unit)
			{
				result = size + "B";
			}
			else if (size < Math.Pow(unit, 2.0))
			{
				result = (size / unit).ToString("f2") + "K";
			}
			else if (size < Math.Pow(unit, 3.0))
			{
				result = (size / Math.Pow(unit, 2.0)).ToString("f2") + "M";
			}
			else if (size < Math.Pow(unit, 4.0))
			{
				result = (size / Math.Pow(unit, 3.0)).ToString("f2") + "G";
			}
			else
			{
				result = (size / Math.Pow(unit, 4.0)).ToString("f2") + "T";
			}
            return result;
		}

		public static void ExtractZip(string zipFileName, string targetDirectory, Delegate progressDelegate)
		{
			if (string.IsNullOrEmpty(zipFileName))
			{
				throw new ArgumentNullException("zipFileName", "zipFileName can not be null or empty.");
			}
			if (!File.Exists(zipFileName))
			{
				throw new FileNotFoundException(zipFileName + " can not be found.");
			}
			if (string.IsNullOrEmpty(targetDirectory))
			{
				// Without a target, the archive is extracted into a folder named after the zip,
				// next to it.
				targetDirectory = Path.Combine(Path.GetDirectoryName(zipFileName), Path.GetFileNameWithoutExtension(zipFileName));
			}
			using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipFileName)))
			{
				ZipEntry nextEntry;
				while ((nextEntry = zipInputStream.GetNextEntry()) != null)
				{
					string path = Path.Combine(targetDirectory, nextEntry.Name);
					// Entries whose combined path resolves outside the target, such as names
					// containing "..", are skipped silently.
					if (!Utils.IsPathInsideDirectory(targetDirectory, path))
					{
						continue;
					}
					if (nextEntry.IsDirectory)
					{
						Directory.CreateDirectory(path);
					}
					if (nextEntry.IsFile)
					{
						if (!Directory.Exists(Path.GetDirectoryName(path)))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(path));
						}
						// For every file entry, the archive is reopened to add up the sizes of all
						// file entries. That total is the denominator for progress.
						ZipFile zipFile = new ZipFile(zipFileName);
						long totalSize = 0L;
						double extractedSize = 0.0;
						foreach (ZipEntry current in zipFile)
						{
							if (current.IsFile)
							{
								totalSize += current.Size;
							}
						}
						zipFile.Close();
						using (FileStream fileStream = File.Create(path))
						{
							int bytesRead;
							byte[] buffer = new byte[2048];
							while (true)
							{
								bytesRead = zipInputStream.Read(buffer, 0, buffer.Length);
								if (bytesRead <= 0)
								{
									break;
								}
								fileStream.Write(buffer, 0, bytesRead);
                                extractedSize += bytesRead;
                                // extractedSize starts at zero for each entry, so the value
                                // reported is the current entry's bytes as a percentage of all
                                // file bytes. progressDelegate must be non-null and accept one
                                // double argument.
                                progressDelegate.DynamicInvoke(new object[] {extractedSize / totalSize * 100.0});
							}
							fileStream.Close();
						}
					}
				}
			}
		}

		private static bool IsPathInsideDirectory(string baseDirectory, string path)
		{
			string basePath = Path.GetFullPath(baseDirectory);
			// The trailing separator stops a sibling such as "C:\outside" from matching a base of
			// "C:\out".
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(path);
			// The comparison ignores case, matching Windows path rules.
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		public static void reportData(string url, string jsonParas)
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Method = "POST";
				// The body is sent as given, under a form-urlencoded content type, even though the
				// parameter holds JSON text.
				httpWebRequest.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
				byte[] bytes = Encoding.UTF8.GetBytes(jsonParas);
				httpWebRequest.ContentLength = bytes.Length;
				// This is a process-wide setting, so it also affects every later request.
				ServicePointManager.Expect100Continue = false;
				using (Stream requestStream = httpWebRequest.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
					requestStream.Flush();
				}
				// The response is only opened and disposed. Any failure, including an HTTP error
				// status, is swallowed.
				using (httpWebRequest.GetResponse())

				{
				}
			}
			catch
			{
			}
		}

		public static bool IsInt(string str)
		{
			bool result;
			try
			{
				// Convert.ToInt32 treats null as 0, so null returns true. Decimals such as "1.5"
				// and values outside the int range return false.
				Convert.ToInt32(str);
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public static void WriteLog(string strLog)
		{
			try
			{
				string path = Utils.getRootPath() + "log.txt";
				FileStream fileStream;
				if (File.Exists(path))
				{
					fileStream = new FileStream(path, FileMode.Append, FileAccess.Write);
				}
				else
				{
					fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
				}
				StreamWriter streamWriter = new StreamWriter(fileStream);
				// Lines go to log.txt in the base directory, each with a timestamp that uses
				// hyphens in the time and non-breaking spaces around the separator. Errors are
				// ignored.
				streamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + "\u00a0\u00a0 ---\u00a0\u00a0 " + strLog);
				streamWriter.Close();
				fileStream.Close();
			}
			catch (Exception)
			{
			}
		}

		public static void SetCertificatePolicy()
		{
			// Each call adds another handler. With several handlers, the result of the last one
			// decides.
			ServicePointManager.ServerCertificateValidationCallback += Utils.RemoteCertificateValidate;
		}

		private static bool RemoteCertificateValidate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
		{
			// Accepts a server certificate only when SslPolicyErrors reports no problems.
			return error == SslPolicyErrors.None;
		}

		public static void OpenUrl(string url)
		{
			try
			{
				// Errors from Process.Start, such as no handler for the URL, are swallowed.
				Process.Start(url);
			}
			catch
			{
			}
		}

		public static int GetDefaultResolutionIndex()
		{
			// Starts at 1, so screens no larger than the smallest entry still get 1.
			int result = 1;
			int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
			for (int i = 0; i < Utils._resolutionTable.Length; i++)
			{
				string[] size = Utils._resolutionTable[i].Split('x');
				// Both dimensions must be strictly larger. For a 1920x1080 screen, entries 0 to 3
				// qualify and 1920x1080 itself does not, so the result is 4, one more than the
				// zero-based index of the last fitting entry.
				if (width > int.Parse(size[0]) && height > int.Parse(size[1]))
				{
					result = i + 1;
				}
			}
			return result;
		}

		public static string GetLocalIP()
		{
			string routeTable = Utils.RunApp("route", "print", true);
			Match match = Regex.Match(routeTable, "0.0.0.0\\s+0.0.0.0\\s+(\\d+.\\d+.\\d+.\\d+)\\s+(\\d+.\\d+.\\d+.\\d+)");
			string result;
			if (match.Success)
			{
				result = match.Groups[2].Value;
			}
			else
			{
				try
				{
					// As a fallback, a TCP connection to port 80 of a public host shows which
					// local address the system picks for outbound traffic. Null is returned if the
					// connection fails.
					TcpClient tcpClient = new TcpClient();
					tcpClient.Connect("www.baidu.com", 80);
					string localIp = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.ToString();
					tcpClient.Close();
					result = localIp;
				}
				catch (Exception)
				{
					result = null;
				}
			}
			return result;
		}

		public static string RunApp(string filename, string arguments, bool recordLog)
		{
			string result;
			try
			{
				Process process = new Process();
				process.StartInfo.FileName = filename;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.Arguments = arguments;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.UseShellExecute = false;
				process.Start();
				using (StreamReader streamReader = new StreamReader(process.StandardOutput.BaseStream, Encoding.Default))
				{
					// Standard output is read to the end first. The process is then given 100 ms
					// and killed if it is still running.
					string output = streamReader.ReadToEnd();
					Thread.Sleep(100);
					if (!process.HasExited)
					{
						process.Kill();
					}
					streamReader.Close();
					if (recordLog)
					{
						Trace.WriteLine(output);
					}
					result = output;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				// On failure, the exception message is returned in place of output, so callers
				// cannot tell it apart from real output.
				result = ex.Message;
			}
			return result;
		}

		public static string GetWindowsVersion()
		{
			string queryString = "select *from win32_OperatingSystem";
			SelectQuery query = new SelectQuery(queryString);
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))
			using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
			{
				foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
				{
					// Returns the Version of the first operating system object, or null if none is
					// found. WMI errors are not caught.
					return managementBaseObject["Version"].ToString();
				}
			}
			return null;
		}

		public static string GetMajorVersion()
		{
			// The major version of the WebBrowser control reflects the installed Internet
			// Explorer.
			string result = new System.Windows.Forms.WebBrowser().Version.Major.ToString();
			return result;
		}

		public static MessageBoxResult ShowMessage(string str, string tips = null, MessageBoxButton type = MessageBoxButton.OK)
		{
			// Only str and type are passed on; tips is accepted but not used.
			return MessageBoxModule.ShowMessage(str, type);
		}

		public static int GetNewSeed()
		{
			// Four random bytes from the crypto provider become the seed, so Random instances
			// created back to back do not share a clock-based seed.
			byte[] bytes = new byte[4];
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			rng.GetBytes(bytes);
			return BitConverter.ToInt32(bytes, 0);
		}

		public static string GetRandomString(int len)
		{
			string randomString = string.Empty;
			for (int i = 0; i < len; i++)
			{
				// Each character comes from a new seeded Random, so the result is built from
				// digits and lowercase letters only.
				randomString += Utils.GetChar();
			}
			return randomString;
		}

		public static string GetChar()
		{
			Random random = new Random(Utils.GetNewSeed());
			// Draws from 0 to 122. Values below 10 become digits and lowercase letters are kept;
			// anything else, such as 65 for 'A', triggers a new draw. After rejection, each of the
			// 36 allowed characters is equally likely.
			int code = random.Next(0, 123);
			string result;
			if (code < 10)
			{
				result = code.ToString();
			}
			else
			{
				char c = (char)code;
				result = (char.IsLower(c) ? c.ToString() : Utils.GetChar());
			}
			return result;
		}
		public static void SaveAccount(string name, string account, string password)
		{
			// Runs only when Define.SDK_ID is 0 or 1; otherwise nothing is written.
			if (Define.SDK_ID == 0 || Define.SDK_ID == 1)
			{
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
				string path = Path.Combine(folderPath, name);
				try
				{
					FileStream fileStream;
					// Appends to a file named name on the desktop, adding two lines each time.
					// Write errors are ignored.
					if (File.Exists(path))
					{
						fileStream = new FileStream(path, FileMode.Append, FileAccess.Write);
					}
					else
					{
						fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
					}
					StreamWriter streamWriter = new StreamWriter(fileStream);
					streamWriter.WriteLine("账号 " + account);
					streamWriter.WriteLine("密码 " + password);
					streamWriter.Close();
					fileStream.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		public static JArray GetHttpJson(string str)
		{
			// The text is parsed once to check its shape and again to build the result. A single
			// object such as {"a":1} is wrapped as a one-element array, and invalid JSON throws.
			object obj = JsonConvert.DeserializeObject(str);
			JArray jArray = new JArray();
			if (obj is JArray)
			{
				jArray = JsonConvert.DeserializeObject<JArray>(str);
			}
			else
			{
				jArray = JsonConvert.DeserializeObject<JArray>("[" + str + "]");
			}
			return jArray;
		}

		public static bool CheckAccountFormat(string str)
		{
			Regex regex = new Regex("^[0-9a-zA-Z_]+$");
			return regex.IsMatch(str);
		}

		public static bool CheckPasswordFormat(string str)
		{
			Regex regex = new Regex("^[0-9a-zA-Z]+$");
			return regex.IsMatch(str);
		}

		public static bool CheckPhoneCodeFormat(string str)
		{
			Regex regex = new Regex("^[0-9]+$");
			return regex.IsMatch(str);
		}

		public static bool CheckRegistAccountFormat(string str)
		{
			// Must start with a letter and have at least one more word character, so "a" fails and
			// "ab_1" passes. In .NET, \w also matches non-ASCII letters and digits.
			Regex regex = new Regex("^[a-zA-Z]\\w+$");
			return regex.IsMatch(str);
		}
		public static List<string> GetInstallParams(string installName = "", string cmdParam = "", int count = 1)
		{
			List<string> list = new List<string>();
			if (cmdParam != null && cmdParam.Length > 0)
			{
				// Splits on spaces, so a path containing spaces is broken into several parts.
				string[] cmdParts = cmdParam.Split(' ');
				int partCount = cmdParts.Length;
				if (partCount > 1)
				{
					bool afterExe = false;
					for (int i = 0; i < partCount; i++)
					{
						if (cmdParts[i].Length > 0)
						{
							// Only parts after the one containing ".exe" are collected, each split
							// further on '_'. For example, "C:\dir\setup.exe a_b c" yields a, b,
							// c.
							if (afterExe)
							{
								string[] values = cmdParts[i].Split('_');
								if (values.Length != 0)
								{
									foreach (string item in values)
									{
										list.Add(item);
									}
								}
							}
							if (cmdParts[i].IndexOf(".exe") >= 0)
							{
								afterExe = true;
							}
						}
					}
				}
			}
			// Fewer than count values discards the command-line result, and the install name is
			// tried next.
			if (list.Count < count)
			{
				list.Clear();
			}
			if (list.Count == 0 && installName != null && installName.Length > 0)
			{
				// The install name is used after removing ".exe" and spaces; everything after the
				// first '_' becomes the list. For example, "setup_x_y.exe" yields x, y.
				string str = installName.Replace(".exe", "");
				str = str.Replace(" ", "");
				string[] nameParts = str.Split('_');
				int namePartCount = nameParts.Length;
				if (namePartCount > 1)
				{
					for (int j = 1; j < namePartCount; j++)
					{
						list.Add(nameParts[j]);
					}
				}
			}
			// If the install name also gives fewer than count values, an empty list is returned;
			// with count 0, the list is never cleared.
			if (list.Count < count)
			{
				list.Clear();
			}
			return list;
		}

		public static string GetLauncherBgPath()
		{
			return Utils.getGamePath() + "\\img\\bg\\";
		}

		public static JObject ParseParam(string str)
		{
			JObject result;
			// Null or empty input returns null, not an empty object.
			if (str == null || str.Length < 1)
			{
				result = null;
			}
			else
			{
				JObject jObject = new JObject();
				try
				{
					string[] pairs = str.Split('&');
					foreach (string pair in pairs)
					{
						if (pair.IndexOf("=") >= 0)
						{
							string[] keyValue = pair.Split('=');
							if (keyValue != null && keyValue.Length != 0)
							{
								string key = keyValue[0];
								if (key != null && key.Length > 0 && keyValue[1] != null)
								{
									// The value is everything after the first '=', so "a=b=c" maps
									// a to "b=c". Uri.UnescapeDataString decodes %XX sequences but
									// leaves '+' as is.
									jObject.Add(key, Uri.UnescapeDataString(pair.Substring(key.Length + 1)));
								}
							}
						}
					}
				}
				catch (Exception)
				{
				}
				result = jObject;
			}
			return result;
		}

		/// <summary>
		/// Members take the implicit values 0 and 1 in declaration order.
		/// </summary>
		public enum SDK_IDS
		{
			norvefen,
			xinxi
		}
		public static string GetGameDirectoryName(string gameId)
        {
			return "PC_MU";
        }

		public static void BrowserEmulationSet()
		{
			try
			{
				string fileName = Process.GetCurrentProcess().ProcessName + ".exe";
				RegistryKey localMachine = Registry.LocalMachine;
				// This writes under HKEY_LOCAL_MACHINE, which needs write access there. Any
				// failure to open the key is swallowed.
				RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION", RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (registryKey != null)
				{
					try
					{
						int emulationMode = ieVersionEmulation(ieVersion());
						// A zero mode, meaning the version is unknown or outside 8 to 11, leaves
						// the registry untouched.
						if (emulationMode != 0)
						{
							registryKey.SetValue(fileName, emulationMode);
						}
						registryKey.Close();
					}
					catch (Exception ex)
					{
						Console.Write(ex.Message);
					}
				}
			}
			catch
			{
			}

		}

		public static int ieVersion()
		{
			try
			{
				RegistryKey localMachine = Registry.LocalMachine;
				// CreateSubKey opens the key for writing and creates it if it is missing.
				localMachine = localMachine.CreateSubKey("SOFTWARE\\Microsoft\\Internet Explorer");
				// svcVersion is preferred over Version. The major number is the text before the
				// first dot, so "11.0.9600" gives 11. Any failure returns 0.
				var value = localMachine.GetValue("svcVersion");
				if (value != null)
				{
					localMachine.Close();
					var version = value.ToString().Split('.')[0];
					return int.Parse(version);
				}
				else
				{
					var value1 = localMachine.GetValue("Version");
					localMachine.Close();
					if (value1 != null)
					{
						var version = value1.ToString().Split('.')[0];
						return int.Parse(version);
					}
				}
			}
			catch
			{

			}
			return 0;

		}


		/// <summary>
		/// Maps major versions 8 to 11 to the registry mode value of that version times 1000;
		/// anything else gives 0.
		/// </summary>
		public static int ieVersionEmulation(int ieVersion)
		{
			if (ieVersion < 8)
			{
				return 0;
			}
			else if (ieVersion == 8)
			{
				return 8000;
			}
			else if (ieVersion == 9)
			{
				return 9000;
			}
			else if (ieVersion == 10)
			{
				return 10000;
			}
			else if (ieVersion == 11)
			{
				return 11000;
			}
			else return 0;

		}

		public static void SetWebBrowserFeatures(int ieVersion)
		{
			// Skipped in the designer, where the process is the design host and not the launcher.
			if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				var appName = System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
				// Writing under HKEY_CURRENT_USER works without administrator rights.
				// Registry.SetValue creates the keys if they are missing.
				var featureControlRegKey = "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\";
				var value = GetBrowserEmulationMode(ieVersion);
				Registry.SetValue(featureControlRegKey + "FEATURE_BROWSER_EMULATION",
												appName, value, RegistryValueKind.DWord);
				Registry.SetValue(featureControlRegKey + "FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION",
					appName, 1, RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Throws when neither version value exists or the major version is below 7. A value that
		/// fails to parse leaves 0 and so also throws.
		/// </summary>
		private static int GetBrowserVersion()
		{
			int browserVersion = 0;
			using (var ieKey = Registry.LocalMachine.OpenSubKey(
				@"SOFTWARE\Microsoft\Internet Explorer",
				RegistryKeyPermissionCheck.ReadSubTree,
				System.Security.AccessControl.RegistryRights.QueryValues))
			{
				var version = ieKey.GetValue("svcVersion");
				if (null == version)
				{
					version = ieKey.GetValue("Version");
					if (null == version)
						throw new ApplicationException("Microsoft Internet Explorer is required!");
				}
				int.TryParse(version.ToString().Split('.')[0], out browserVersion);
			}
			if (browserVersion < 7)
			{
				throw new ApplicationException("不支持的浏览器版本!");
			}
			return browserVersion;
		}
		/// <summary>
		/// Any version outside 7 to 11 keeps the default of 11000.
		/// </summary>
		private static uint GetBrowserEmulationMode(int browserVersion)

		{
			uint mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Standards mode. 
			switch (browserVersion)
			{
				case 7:
					mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. 
					break;
				case 8:
					mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode. 
					break;
				case 9:
					mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.                    
					break;
				case 10:
					mode = 10000; // Internet Explorer 10.
					break;
				case 11:
					mode = 11000; // Internet Explorer 11
					break;
			}
			return mode;
		}

        public static string GetCookie(string url)
        {
            // url must be an absolute URI, or the Uri constructor throws.
            return Application.GetCookie(new Uri(url));
        }
    }
}
