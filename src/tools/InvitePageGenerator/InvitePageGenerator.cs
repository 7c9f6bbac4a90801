/*
 * Turns a JSON config file into a static HTML invite page that sends visitors to the app's store
 * listing or deep link. Main takes the config and output paths. LoadPageConfig fills the shared
 * static PageConfig field. GenerateInvitePage then reads that field to build the page as one
 * string, and WriteText saves it. GenerateInvitePage depends on LoadPageConfig having succeeded
 * first, because it reads PageConfig's fields without any null check.
 */
using System;

namespace InvitePageGenerator
{
    [Serializable]
    public class PageConfig
    {
        public bool JumpToPage;
        public string AndroidPackageName;
        public string IOSAppStoreId;
        public string AppDisplayName;
        public string PageTitle;
        public string PageDescription;
        public string PageUrl;
        public string PreviewImageUrl;
        public string AppStoreLogoUrl;
        public string GooglePlayLogoUrl;
        public string MoreGameBannerUrl;
        public string MoreGameLinkUrl;
        public bool SupportDeepLink;
        public string DeepLinkUrl;
        public string MeasurementId;
    }

    class Program
    {
        /// <summary>
        /// Shared state set only by LoadPageConfig and read by GenerateInvitePage. It stays null
        /// until a parse succeeds.
        /// </summary>
        private static PageConfig PageConfig;

        private static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the file is missing.
        /// </summary>
        private static string ReadText(string path)
        {
            if (System.IO.File.Exists(path))
                return System.IO.File.ReadAllText(path);
            else
                return String.Empty;
        }

        /// <summary>
        /// Replaces any existing file at the path with the new content.
        /// </summary>
        private static void WriteText(string path, string data)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            System.IO.File.WriteAllText(path, data);
        }

        /// <summary>
        /// Returns true only when the file exists and deserializes without an exception. On any
        /// failure it prints the reason to the console and leaves PageConfig as it was.
        /// </summary>
        private static bool LoadPageConfig(string path)
        {
            if(Exists(path))
            {
                try{
                    PageConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<PageConfig>(ReadText(path));
                    return true;
                }
                catch(System.Exception ex)
                {
                    System.Console.WriteLine("Failed To Parse Config File! Error : " + ex.Message);
                    return false;
                }
            }
            else
            {
                System.Console.WriteLine("Config File Is Not Exist! Path : " + path);
                return false;
            }
        }

        /// <summary>
        /// Builds the page in a fixed order: title and Open Graph tags, optional app-link tags, a
        /// style block, the store-redirect and analytics scripts, and finally the body. Every
        /// config value is pasted into the markup exactly as given.
        /// </summary>
        public static string GenerateInvitePage()
        {
            string result = "";
            result += "<!doctype html>\n<html>\n<head>\n<title>" + PageConfig.PageTitle + "</title>\n<meta property=\"og:title\" content=\"" + PageConfig.PageTitle 
                + "\" />\n<meta property=\"og:description\" content=\"" + PageConfig.PageDescription + "\" />\n<meta property=\"og:url\" content=\"" + PageConfig.PageUrl 
                + "\" />\n<meta property=\"og:image\" content =\"" + PageConfig.PreviewImageUrl  + "\" />\n";

            // When JumpToPage is true, all app-link (al:) tags and the apple-itunes-app tag are
            // left out. Only the Open Graph tags stay in the head.
            if(!PageConfig.JumpToPage)
            {
                result += "<meta property=\"al:android:package\" content=\"" + PageConfig.AndroidPackageName + "\" />\n"
                        + "<meta property=\"al:android:app_name\" content=\"" +  PageConfig.AppDisplayName + "\" />\n"
                        + "<meta property=\"al:ios:app_store_id\" content=\"" +  PageConfig.IOSAppStoreId + "\" />\n"
                        + "<meta property=\"al:ios:app_name\" content=\"" +  PageConfig.AppDisplayName + "\" />\n"
                        + "<meta property=\"al:web:should_fallback\" content=\"false\" />\n";

                // With deep links on, the same DeepLinkUrl is used as the Android URL, the iOS URL
                // and the Smart App Banner's app-argument.
                if (PageConfig.SupportDeepLink)
                {
                    result += "<meta property=\"al:android:url\" content=\"" + PageConfig.DeepLinkUrl + "\" />\n"
                    + "<meta property=\"al:ios:url\" content=\"" + PageConfig.DeepLinkUrl + "\" />\n"
                    + "<meta name=\"apple-itunes-app\" content=\"app-id=" + PageConfig.IOSAppStoreId +  ", app-argument=" + PageConfig.DeepLinkUrl + "\">\n";
                }
                else
                {
                    // Without deep links, the Smart App Banner still names the App Store id but
                    // gets an empty app-argument.
                    result += "<meta name=\"apple-itunes-app\" content=\"app-id=" + PageConfig.IOSAppStoreId +  ", app-argument=\">\n";
                }
            }

            // download_game sends iPhone, iPad, iPod and iOS user agents to the App Store. Every
            // other agent, including Android and desktop browsers, goes to the Play Store. The
            // Play Store referrer value is percent-encoded so that its inner = and & stay part of
            // the single referrer parameter.
            result += "<style>#app {-webkit-font-smoothing: antialiased;-moz-osx-font-smoothing: grayscale;text-align: center;color: #2c3e50;margin-top: 60px;}</style>"
                    + "<script type = \"text/javascript\">var game = { \"android_url\": \"https://play.google.com/store/apps/details?id=" + PageConfig.AndroidPackageName + "&referrer=utm_source%3Dshare%26utm_medium%3Dnativeshare\", \"ios_url\": \"http://itunes.apple.com/app/id" + PageConfig.IOSAppStoreId + "\" };\n"
                    + "function download_game(){if (/(iPhone|iPad|iPod|iOS)/i.test(navigator.userAgent)){location.href = game.ios_url;\n"
                    + "}else if (/(Android)/i.test(navigator.userAgent)){location.href = game.android_url;\n"
                    + "}else{location.href = game.android_url;\n"
                    + "}}</script>"
                    + "<script async src=\"https://www.googletagmanager.com/gtag/js?id=" + PageConfig.MeasurementId + "\"></script>"
                    + "<script>window.dataLayer = window.dataLayer || [];function gtag(){dataLayer.push(arguments);}"
                    + "gtag('js', new Date());gtag('config', '" + PageConfig.MeasurementId + "');</script>"
                    + "</head><body><div id=\"app\"><div style=\"position: absolute;\twidth: 80%;\theight: auto;\ttransform: translate(12.50%,0%);\">"
                    + "<a href = \"javascript: void(0); \" onclick=\"download_game()\"><img src=\"" + PageConfig.PreviewImageUrl + "\" width=\"100%\" height=\"auto\"></a><br>";

            // With deep links on, a tap-to-play link goes before the store badges. Otherwise a
            // single "Get ... from" line introduces them.
            if(PageConfig.SupportDeepLink)
            {
                result += "<a href=" + PageConfig.DeepLinkUrl + "><font size=\"5\">Tap here to play if you have " + PageConfig.AppDisplayName + "</font></a><br>" +
                        "<p><font size=\"4\">Or get it from:</font></p>";
            }
            else{
                result += "<p><font size=\"5\">Get " + PageConfig.AppDisplayName + " from:</font></p>";
            }

            // The store badges open the same App Store and Play Store URLs that download_game
            // uses. A banner linking to MoreGameLinkUrl closes the page.
            result += "<table align=\"center\"><tr><td><img src=\"" + PageConfig.AppStoreLogoUrl +  "\" width=\"100%\" height=\"auto\" onclick=\"javascript:location.href='http://itunes.apple.com/app/id" + PageConfig.IOSAppStoreId +  "'\"></td>"
                    + "<td><img src=\"" + PageConfig.GooglePlayLogoUrl + "\" width=\"100%\" height=\"auto\" onclick=\"javascript:location.href="
                    + "'https://play.google.com/store/apps/details?id=" + PageConfig.AndroidPackageName + "&referrer=utm_source%3Dshare%26utm_medium%3Dnativeshare'\""
                    +	"></td></tr ></table ><br><br><img src=\"" + PageConfig.MoreGameBannerUrl +  "\" width=\"100%\" height=\"auto\" onclick=\"javascript:location.href='" 
                    + PageConfig.MoreGameLinkUrl + "'\"></div></div></body></html>";

            return result;
        }

        static void Main(string[] args)
        {
            // Any argument count other than two prints the usage line and exits without touching
            // the filesystem.
            if(args.Length != 2)
            {
                System.Console.WriteLine("Usage : InvitePageGenerator.exe JSON_CONFIG_FILE_PATH OUTPUT_HTML_FILE_PATH");
                return;
            }

            string configPath = args[0];
            string outputFilePath = args[1];
            // Nothing is written when the config is missing or fails to parse, so an existing
            // output file is left untouched.
            if(LoadPageConfig(configPath))
            {
                string pageContent = GenerateInvitePage();
                if(!String.IsNullOrEmpty(pageContent))
                {
                    WriteText(outputFilePath, pageContent);
                }
            }
        }
    }
}
