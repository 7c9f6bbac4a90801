/*
 * Runs the invite page generator end to end and checks the HTML page it writes. Each test writes a
 * JSON config into a private temporary folder and invokes the program's entry point with
 * command-line arguments. While the program runs, console output is captured. The tests then read
 * the generated file and check which Open Graph, App Links and App Store banner tags appear for
 * each combination of the two config flags. They also check the messages printed for bad arguments
 * or a bad config, and that no page is written in those cases.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Xunit;

namespace InvitePageGenerator.Tests
{
    public class InvitePageGeneratorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own empty folder
        /// and its own output file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public InvitePageGeneratorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete removes the config and the output file together with the
            // folder.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Only the two flags vary between tests. Every other field is fixed so that assertions can
        /// match exact tag text. Each call overwrites the same config.json.
        /// </summary>
        private string WriteConfig(bool jumpToPage, bool supportDeepLink)
        {
            string path = Path.Combine(folder, "config.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(new PageConfig
            {
                JumpToPage = jumpToPage,
                SupportDeepLink = supportDeepLink,
                AndroidPackageName = "com.example.mygame",
                IOSAppStoreId = "123456789",
                AppDisplayName = "My Game",
                PageTitle = "Play with me",
                PageDescription = "Join me",
                PageUrl = "https://example.com/invite.html",
                PreviewImageUrl = "https://example.com/preview.png",
                DeepLinkUrl = "mygame://invite",
            }));
            return path;
        }

        /// <summary>
        /// Returns everything the program printed while it ran, such as usage or error messages.
        /// </summary>
        private static string Run(params string[] args)
        {
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                // The argument array is wrapped in an object[] so that reflection passes it as the
                // single string[] parameter of the entry point instead of spreading it.
                typeof(PageConfig).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring the console in finally keeps later tests printing normally even if the
                // program throws.
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        private string Output => Path.Combine(folder, "invite.html");

        [Fact]
        public void DeepLinkPageHasAppLinksAndReplacesExistingFile()
        {
            // A stale file is planted first. The later StartsWith check proves the page replaced
            // it rather than appending to it.
            File.WriteAllText(Output, "old page");

            Run(WriteConfig(false, true), Output);

            string page = File.ReadAllText(Output);
            Assert.StartsWith("<!doctype html>", page);
            Assert.Contains("<title>Play with me</title>", page);
            Assert.Contains("<meta property=\"og:title\" content=\"Play with me\" />", page);
            Assert.Contains("<meta property=\"og:description\" content=\"Join me\" />", page);
            Assert.Contains("<meta property=\"og:url\" content=\"https://example.com/invite.html\" />", page);
            Assert.Contains("<meta property=\"al:android:package\" content=\"com.example.mygame\" />", page);
            Assert.Contains("<meta property=\"al:ios:app_store_id\" content=\"123456789\" />", page);
            Assert.Contains("<meta property=\"al:android:url\" content=\"mygame://invite\" />", page);
            Assert.Contains("<meta property=\"al:ios:url\" content=\"mygame://invite\" />", page);
            Assert.Contains("<meta name=\"apple-itunes-app\" content=\"app-id=123456789, app-argument=mygame://invite\">", page);
            Assert.Contains("<a href=mygame://invite><font size=\"5\">Tap here to play if you have My Game</font></a>", page);
        }

        [Fact]
        public void PageWithoutDeepLinkHasBannerWithEmptyArgument()
        {
            Run(WriteConfig(false, false), Output);

            string page = File.ReadAllText(Output);
            Assert.Contains("<meta property=\"al:android:app_name\" content=\"My Game\" />", page);
            // Without the deep link flag, the URL tags must be absent while the app name tag
            // stays.
            Assert.DoesNotContain("al:android:url", page);
            Assert.DoesNotContain("al:ios:url", page);
            // The banner is still emitted, but its app-argument is left empty.
            Assert.Contains("<meta name=\"apple-itunes-app\" content=\"app-id=123456789, app-argument=\">", page);
            Assert.Contains("Get My Game from:", page);
        }

        [Fact]
        public void JumpToPageLeavesOutAppLinksAndBanner()
        {
            Run(WriteConfig(true, true), Output);

            string page = File.ReadAllText(Output);
            // The expected text keeps the space before the equals sign, because the match is
            // exact.
            Assert.Contains("<meta property=\"og:image\" content =\"https://example.com/preview.png\" />", page);
            // With JumpToPage set, no App Links tag or iTunes banner appears even though deep
            // linking is on.
            Assert.DoesNotContain("al:", page);
            Assert.DoesNotContain("itunes-app", page);
        }

        [Fact]
        public void WrongArgumentCountPrintsUsage()
        {
            // Three arguments instead of two trigger the usage message.
            string printed = Run(WriteConfig(false, true), Output, "extra");

            Assert.Equal("Usage : InvitePageGenerator.exe JSON_CONFIG_FILE_PATH OUTPUT_HTML_FILE_PATH" + Environment.NewLine, printed);
            Assert.False(File.Exists(Output));
        }

        [Fact]
        public void MissingOrUnparsableConfigPrintsMessageAndWritesNothing()
        {
            string missing = Path.Combine(folder, "missing.json");
            // The message ends with the full path that was passed in.
            Assert.Equal("Config File Is Not Exist! Path : " + missing + Environment.NewLine, Run(missing, Output));

            string broken = Path.Combine(folder, "broken.json");
            // The JSON is cut off mid-value, so parsing fails.
            File.WriteAllText(broken, "{ \"PageTitle\": ");
            Assert.StartsWith("Failed To Parse Config File! Error : ", Run(broken, Output));

            Assert.False(File.Exists(Output));
        }
    }
}
