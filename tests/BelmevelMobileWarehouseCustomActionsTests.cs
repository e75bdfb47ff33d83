/*
 * Tests the branding custom actions, each called with a session whose CustomActionData gives the
 * temporary application folder as Fileloc and the branding flag as BelmevelMobileWarehouse. Each
 * test writes the files an installed application would hold, runs one action and then reads the
 * files back. Together they check the appsettings.json flag, the image swap, the page title, the
 * release-notes text and the desktop shortcut.
 */
namespace ReplaceSqlCustomAction.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Microsoft.Deployment.WindowsInstaller;
    using Xunit;

    public class BelmevelMobileWarehouseCustomActionsTests : TempFolderTest
    {
        /// <summary>
        /// Each pair is the old image name and then the branded image name; every file is written
        /// with its own path as content, so reading a file shows which image ended up there.
        /// </summary>
        private static readonly string[][] Images =
        {
            new[] { "wwwroot/icon-512.png", "wwwroot/belmevel-vertical.png" },
            new[] { "wwwroot/img/talveVex_spaced.png", "wwwroot/img/belmevel-horizontal.png" },
            new[] { "wwwroot/img/talveVex_white.png", "wwwroot/img/belmevel-white.png" },
            new[] { "wwwroot/favicon-16x16.png", "wwwroot/belmevel-favicon-16x16.png" },
            new[] { "wwwroot/favicon-32x32.png", "wwwroot/belmevel-favicon-32x32.png" },
            new[] { "wwwroot/apple-touch-icon.png", "wwwroot/belmevel-apple-touch-icon.png" },
            new[] { "wwwroot/android-chrome-192x192.png", "wwwroot/belmevel-android-chrome-192x192.png" },
            new[] { "wwwroot/favicon.ico", "wwwroot/belmevel-favicon.ico" },
        };

        /// <summary>
        /// The flag text is passed through as given, so tests can feed "True", "true", "maybe" or
        /// bool.ToString() output.
        /// </summary>
        private Session Branding(string belmevel) => WithData($"Fileloc={Folder};BelmevelMobileWarehouse={belmevel}");

        [Fact]
        public void ModifyAppSettingsJson_WritesEnabledAndKeepsOtherSettings()
        {
            // An existing "false" must become "true" from the flag text "True".
            Write("appsettings.json", @"{ ""Other"": ""kept"", ""BelmevelMobileWarehouse"": { ""Enabled"": ""false"" } }");
            Assert.Equal(ActionResult.Success, BelmevelMobileWarehouseCustomActions.ModifyAppSettingsJson(Branding("True")));
            Assert.Equal("true", (string)ReadAppSettings().SelectToken("BelmevelMobileWarehouse.Enabled"));

            // A flag of "maybe" gives "false", the missing BelmevelMobileWarehouse section is
            // created, and the unrelated top-level "Other" key survives.
            Write("appsettings.json", @"{ ""Other"": ""kept"" }");
            BelmevelMobileWarehouseCustomActions.ModifyAppSettingsJson(Branding("maybe"));
            Assert.Equal("false", (string)ReadAppSettings().SelectToken("BelmevelMobileWarehouse.Enabled"));
            Assert.Equal("kept", (string)ReadAppSettings()["Other"]);

            // Setting Enabled must leave sibling keys such as Theme in the same section.
            Write("appsettings.json", @"{ ""BelmevelMobileWarehouse"": { ""Theme"": ""dark"" } }");
            BelmevelMobileWarehouseCustomActions.ModifyAppSettingsJson(Branding("true"));
            Assert.Equal(("true", "dark"), ((string)ReadAppSettings().SelectToken("BelmevelMobileWarehouse.Enabled"), (string)ReadAppSettings().SelectToken("BelmevelMobileWarehouse.Theme")));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void RenamePngFileNames_BrandingOnPutsBelmevelImagesUnderOldNames(bool on, bool fromOtherWorkingDirectory)
        {
            // Both names of every pair exist before the action, so it has to replace or remove
            // files rather than only create them.
            foreach (var image in Images.SelectMany(pair => pair))
            {
                Write(image, image);
            }

            // An installer's working directory is not the image folder, and may hold a file of an old image's temporary name.
            var workingDirectory = Directory.GetCurrentDirectory();
            if (fromOtherWorkingDirectory)
            {
                // Write returns the full path, so the working directory becomes Folder/cwd, which
                // holds the stray file.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Write("cwd/old_icon-512.png", "another file")));
            }

            try
            {
                Assert.Equal(ActionResult.Success, BelmevelMobileWarehouseCustomActions.RenamePngFileNames(Branding(on.ToString())));
            }
            finally
            {
                // The current directory belongs to the whole process, so it is restored even when
                // the action throws; otherwise later tests would run from Folder/cwd.
                Directory.SetCurrentDirectory(workingDirectory);
            }

            foreach (var pair in Images)
            {
                // With branding on, wwwroot/icon-512.png must now hold
                // "wwwroot/belmevel-vertical.png" and belmevel-vertical.png must be gone, so
                // images are moved rather than copied; with branding off every file is left as
                // written.
                Assert.Equal(on ? pair[1] : pair[0], File.ReadAllText(Path.Combine(Folder, pair[0])));
                Assert.Equal(!on, File.Exists(Path.Combine(Folder, pair[1])));
            }
        }

        [Theory]
        [InlineData(true, "<title>BELMEVEL Mobile Warehouse</title>")]
        [InlineData(false, "<title>talveVex 8</title>")]
        public void RenameIndexFileTitle_BrandingOnRetitles(bool on, string expected)
        {
            var index = Write("wwwroot/index.html", "<head><title>talveVex 8</title></head>");
            Assert.Equal(ActionResult.Success, BelmevelMobileWarehouseCustomActions.RenameIndexFileTitle(Branding(on.ToString())));
            // Only the title text changes; the surrounding head element is kept.
            Assert.Equal("<head>" + expected + "</head>", File.ReadAllText(index));
        }

        [Fact]
        public void ReplaceTextInReleaseNotes_ReplacesTalveVexButNotTalveVex6()
        {
            // Only 8.1.x.txt is expected to change; readme.txt, with the same text, must stay as
            // written.
            var notes = Write("8.1.x.txt", "talveVex 8 replaces talveVex 6.");
            var other = Write("readme.txt", "talveVex 8 replaces talveVex 6.");
            Assert.Equal(ActionResult.Success, BelmevelMobileWarehouseCustomActions.ReplaceTextInReleaseNotes(Branding("true")));
            // "talveVex 8" becomes "BELMEVEL Mobile Warehouse 8" while "talveVex 6" is left alone.
            Assert.Equal("BELMEVEL Mobile Warehouse 8 replaces talveVex 6.", File.ReadAllText(notes));
            Assert.Equal("talveVex 8 replaces talveVex 6.", File.ReadAllText(other));
        }

        [Theory]
        [InlineData(false, "talveVex 8.url", "http://localhost:8309/", "rSIcon.ico")]
        [InlineData(true, "BELMEVEL Mobile Warehouse.url", "http://localhost:8409/", "belmevelIcon.ico")]
        public void CreateInternetShortcuts_WritesDesktopShortcutForBranding(bool on, string name, string url, string icon)
        {
            // The shortcut lands on the real user desktop, outside the folder Dispose removes,
            // hence the delete in the finally block; CreateDirectory makes sure the desktop folder
            // exists and gives its full path.
            var desktop = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName;
            var shortcut = Path.Combine(desktop, name);
            // Console output is captured because the session's Log writes to the console, so the
            // test can check what the action logged.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(ActionResult.Success, BelmevelMobileWarehouseCustomActions.CreateInternetShortcuts(Branding(on.ToString())));
                // The file must be exactly these four lines, with IconFile joining Folder and the
                // icon name with a backslash.
                Assert.Equal(new[] { "[InternetShortcut]", "URL=" + url, "IconFile=" + Folder + "\\" + icon, "IconIndex=0" }, File.ReadAllLines(shortcut));
                Assert.DoesNotContain("shell32", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(shortcut);
            }
        }
    }
}
