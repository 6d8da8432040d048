/*
 * Shared settings: the sync endpoint, the content image base address, per-platform keys, and the
 * folder and file names under which synced JSON is stored.
 */
namespace Raldetia.Employee.Mobile.Common.Configs
{
    public class AppConstants
    {
        // Environment Constants 
        public const string Environment = "PROD";
        // Sync Url; the RALDETIA_SYNC_URL environment variable points it at another server
        public static string AppSyncUrl => System.Environment.GetEnvironmentVariable("RALDETIA_SYNC_URL") ?? "https://sync-api.example/api/sync";
        public const string ContentImageBlobUrl = "https://content-images.example/container/";

        // App Center Key
        public const string AppCenterAndroidKey = "YOUR_APPCENTER_ANDROID_KEY";
        public const string AppCenterIosKey = "YOUR_APPCENTER_IOS_KEY";

        /// <summary>
        /// The files below sit in DocumentsPath/SyncData/&lt;stored Country&gt;.
        /// </summary>
        public const string SyncDataFolder = "SyncData";
        public const string ImagesFolder = "Images";

        public const string CategoriesFile = "Categories.json";
        public const string ContentElementsFile = "ContentElement.json";
        public const string PersonaeFile = "Personae.json";
        public const string CountriesFile = "Countries.json";
        public const string SplashFile = "Splash.json";
    }
}
