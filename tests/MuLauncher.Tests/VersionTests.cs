/*
 * Tests the launcher's version and install handling for game id 1001: whether a download or an
 * update is needed, moving font files aside, and unpacking a zip. The tests set fields of the
 * ServerController singleton directly, and the first two tests use the same game folder, so state
 * can carry over between them.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace MuLauncher.Tests
{
    public class VersionTests
    {
        /// <summary>
        /// Instance is shared across tests, so any field set here stays set for later tests in the
        /// same process.
        /// </summary>
        private readonly ServerController _server = ServerController.Instance;

        [Fact]
        public void DownloadAndUpdateFollowTheGameFolder()
        {
            string gameId = "1001";
            // CheckDownload receives only the id, yet its result changes once the start file for
            // "mu" exists, so this entry links the id to that name.
            _server._modelList = new ModelList { modData = new[] { new ModelData { id = gameId, gameName = "mu" } } };
            string gameDir = Utils.getGameFilePath(gameId);
            // Removes the folder and version file so the test starts with nothing installed.
            if (Directory.Exists(gameDir)) Directory.Delete(gameDir, true);
            File.Delete(Utils.getGameVersionPath(gameId));
            _server._localGameVersion = Utils.getLocalGameVersion(gameId);
            _server._gameVersion = new GameVersion { version = "1.0.3" };

            // With no game folder, a download is needed and no update is reported, even though the
            // server version is 1.0.3.
            Assert.True(Command.CheckDownload(gameId));
            Assert.False(_server.CheckGameUpdate(gameId));

            Directory.CreateDirectory(gameDir);
            File.WriteAllText(Utils.getGameStartPath(gameId, "mu"), "");
            Assert.False(Command.CheckDownload(gameId));

            _server._gameVersion = new GameVersion { version = "1.0.2" };
            // WriteLocalVersion saves the current server version, so reading it back gives 1.0.2.
            Command.WriteLocalVersion(gameId);
            _server._localGameVersion = Utils.getLocalGameVersion(gameId);
            Assert.Equal("1.0.2", _server._localGameVersion.version);
            Assert.False(_server.CheckGameUpdate(gameId));

            _server._gameVersion = new GameVersion { version = "1.0.10" };
            // An ordinal string comparison puts "1.0.10" before "1.0.2", so a true result here
            // shows the parts are compared as numbers (10 > 2).
            Assert.True(_server.CheckGameUpdate(gameId));
            // Passing the newer version as the first argument returns false.
            Assert.False(Command.CheckUpdate("1.0.10", "1.0.2"));
        }

        [Fact]
        public void FontFilesAreMovedAsideBeforeDownload()
        {
            string gameDir = Utils.getGameFilePath("1001");
            // Appending "font" directly means getGameFilePath returns a path that ends with a
            // separator.
            Directory.CreateDirectory(gameDir + "font");
            File.WriteAllText(gameDir + "font\\game.TTF", "new");
            File.WriteAllText(gameDir + "font\\game.TTF.bak", "old");
            File.WriteAllText(gameDir + "font\\readme.txt", "");

            Command.RenameFontFile("1001");

            Assert.False(File.Exists(gameDir + "font\\game.TTF"));
            // The old backup is replaced by the renamed .TTF file.
            Assert.Equal("new", File.ReadAllText(gameDir + "font\\game.TTF.bak"));
            Assert.True(File.Exists(gameDir + "font\\readme.txt"));
        }

        [Fact]
        public void ZipIsUnpackedInsideTheTargetOnly()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string target = Path.Combine(root, "game");
            string zipPath = Path.Combine(root, "pkg.zip");
            Directory.CreateDirectory(root);
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipPath)))
            {
                foreach (string name in new[] { "bin/mu.exe", "../evil.txt" })
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }

            Utils.ExtractZip(zipPath, target, new System.Action<double>(percent => { }));

            Assert.Equal("bin/mu.exe", File.ReadAllText(Path.Combine(target, "bin", "mu.exe")));
            // The "../" entry would land in root, the parent of target, if it were unpacked
            // outside the target folder.
            Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
            Directory.Delete(root, true);
        }
    }
}
