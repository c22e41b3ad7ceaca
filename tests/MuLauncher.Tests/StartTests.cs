/*
 * Writes sample param.ini text to a temporary file, reads the InstallParam section's InstallName
 * and CMD keys through IniFileUtils.ReadContentValue, and passes both to Utils.GetInstallParams.
 * The tests check that an id and a token come either from InstallName or from the CMD argument,
 * and that a missing file, section or key gives nothing.
 */
using System.Collections.Generic;
using System.IO;
using MuLauncher;
using Xunit;

namespace MuLauncher.Tests
{
    public class StartTests
    {
        // MainWindow.InitUserData: param.ini -> IniFileUtils -> Utils.GetInstallParams -> place_id / place_token
        private static List<string> ReadInstallParams(string ini)
        {
            // A random file name keeps repeated or parallel runs from sharing one ini file.
            string path = Path.Combine(Path.GetTempPath(), "param_" + Path.GetRandomFileName() + ".ini");
            File.WriteAllText(path, ini);
            try
            {
                string installName = IniFileUtils.ReadContentValue("InstallParam", "InstallName", path);
                string cmd = IniFileUtils.ReadContentValue("InstallParam", "CMD", path);
                return Utils.GetInstallParams(installName, cmd, 1);
            }
            finally
            {
                // The finally block removes the temporary file even when reading or parsing
                // throws.
                File.Delete(path);
            }
        }

        [Fact]
        public void InstallParamsComeFromInstallNameOrCmdLine()
        {
            // The InstallName in the leading [Other] section would give 1 and 2, so this case
            // shows that only the InstallParam section is read.
            Assert.Equal(new[] { "1024", "tok9" }, ReadInstallParams("[Other]\r\nInstallName=x_1_2.exe\r\n[InstallParam]\r\nInstallName=mu_1024_tok9.exe\r\nNETBAR=\r\n"));
            // InstallName here has no underscore-separated parts, so the values come from the text
            // after the quoted executable path in CMD.
            Assert.Equal(new[] { "77", "abc" }, ReadInstallParams("[InstallParam]\r\nInstallName=mu.exe\r\nCMD=\"C:\\Games\\setup.exe\" 77_abc\r\n"));
        }

        [Fact]
        public void MissingFileSectionOrKeyGivesNoParams()
        {
            string missing = Path.Combine(Path.GetTempPath(), "no_such_param.ini");
            // A missing file gives an empty string rather than an exception.
            Assert.Equal("", IniFileUtils.ReadContentValue("InstallParam", "InstallName", missing));
            Assert.Empty(ReadInstallParams("[Other]\r\nInstallName=mu_1024_tok9.exe\r\n"));
            Assert.Empty(ReadInstallParams("[InstallParam]\r\nInstallName=mu.exe\r\n"));
        }
    }
}
