namespace Valtevel
{
    public static class Config
    {
        public const string DefaultPinCode = "0000";
        /// <summary>
        /// Failed PIN attempts allowed in total; warnings start after
        /// MaxPinRepeatCountBeforeWarning failures.
        /// </summary>
        public const int MaxPinRepeatCount = 10;
        public const int MaxPinRepeatCountBeforeWarning = 3;

        public static int DefaultPlaylogReportPeriodMin { get; set; } = 5;
        /// <summary>
        /// Same span as the report period in seconds: 300 s equals 5 min.
        /// </summary>
        public static int DefaultPlaylogMinDurationSec { get; set; } = 300;
        
        /// <summary>
        /// The operator's JSON-RPC endpoint; a run may point it elsewhere before the app starts.
        /// </summary>
        public static string RestRpcUrl { get; set; } = "http://go.tvservice.example/mobile";

        public const string DefaultRegistrationEmail = "sales@tvprovider.example";

        public const string HockeyAppAndroidKey = "<HOCKEYAPP_ANDROID_APP_ID>";
        public const string HockeyAppiOSKey = "<HOCKEYAPP_IOS_APP_ID>";
    }
}
