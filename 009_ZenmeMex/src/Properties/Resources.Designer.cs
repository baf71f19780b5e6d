namespace ZenmeMex.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZenmeMex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ABOUT {
            get {
                return ResourceManager.GetString("ABOUT", resourceCulture);
            }
        }
        
        internal static string ACCOUNTS {
            get {
                return ResourceManager.GetString("ACCOUNTS", resourceCulture);
            }
        }
        
        internal static string ADD {
            get {
                return ResourceManager.GetString("ADD", resourceCulture);
            }
        }
        
        internal static string ADD_GAMES {
            get {
                return ResourceManager.GetString("ADD_GAMES", resourceCulture);
            }
        }
        
        internal static string ALL {
            get {
                return ResourceManager.GetString("ALL", resourceCulture);
            }
        }
        
        internal static string ALL_GAMES {
            get {
                return ResourceManager.GetString("ALL_GAMES", resourceCulture);
            }
        }
        
        internal static string ALL_TIME {
            get {
                return ResourceManager.GetString("ALL_TIME", resourceCulture);
            }
        }
        
        internal static string BROWSE {
            get {
                return ResourceManager.GetString("BROWSE", resourceCulture);
            }
        }
        
        internal static string BROWSE_FOR_GAMES {
            get {
                return ResourceManager.GetString("BROWSE_FOR_GAMES", resourceCulture);
            }
        }
        
        internal static string CANCEL {
            get {
                return ResourceManager.GetString("CANCEL", resourceCulture);
            }
        }
        
        internal static string CHANGE_COVER_ART {
            get {
                return ResourceManager.GetString("CHANGE_COVER_ART", resourceCulture);
            }
        }
        
        internal static string COLOR_ {
            get {
                return ResourceManager.GetString("COLOR_", resourceCulture);
            }
        }
        
        internal static string COLOR_RANGE_ {
            get {
                return ResourceManager.GetString("COLOR_RANGE_", resourceCulture);
            }
        }
        
        internal static string CONNECT {
            get {
                return ResourceManager.GetString("CONNECT", resourceCulture);
            }
        }
        
        internal static string CONNECTED_ACCOUNTS {
            get {
                return ResourceManager.GetString("CONNECTED_ACCOUNTS", resourceCulture);
            }
        }
        
        internal static string CONNECTED_nc {
            get {
                return ResourceManager.GetString("CONNECTED_nc", resourceCulture);
            }
        }
        
        internal static string CONNECTING_ACCOUNT_nc {
            get {
                return ResourceManager.GetString("CONNECTING_ACCOUNT_nc", resourceCulture);
            }
        }
        
        internal static string COPYRIGHT_text {
            get {
                return ResourceManager.GetString("COPYRIGHT_text", resourceCulture);
            }
        }
        
        internal static string DATA_TRACKING {
            get {
                return ResourceManager.GetString("DATA_TRACKING", resourceCulture);
            }
        }
        
        internal static string DATA_TRACKING_DISABLED {
            get {
                return ResourceManager.GetString("DATA_TRACKING_DISABLED", resourceCulture);
            }
        }
        
        internal static string DELETE_GAME {
            get {
                return ResourceManager.GetString("DELETE_GAME", resourceCulture);
            }
        }
        
        internal static string DELETE_GAME_text {
            get {
                return ResourceManager.GetString("DELETE_GAME_text", resourceCulture);
            }
        }
        
        internal static string DESCRIPTION_nc {
            get {
                return ResourceManager.GetString("DESCRIPTION_nc", resourceCulture);
            }
        }
        
        internal static string DEVICES {
            get {
                return ResourceManager.GetString("DEVICES", resourceCulture);
            }
        }
        
        internal static string DISABLE_DATA_TRACKING {
            get {
                return ResourceManager.GetString("DISABLE_DATA_TRACKING", resourceCulture);
            }
        }
        
        internal static string DISABLE_DATA_TRACKING_text {
            get {
                return ResourceManager.GetString("DISABLE_DATA_TRACKING_text", resourceCulture);
            }
        }
        
        internal static string DISCONNECT {
            get {
                return ResourceManager.GetString("DISCONNECT", resourceCulture);
            }
        }
        
        internal static string DISCONNECTED_nc {
            get {
                return ResourceManager.GetString("DISCONNECTED_nc", resourceCulture);
            }
        }
        
        internal static string DISCONNECTING_ACCOUNT_nc {
            get {
                return ResourceManager.GetString("DISCONNECTING_ACCOUNT_nc", resourceCulture);
            }
        }
        
        internal static string DISTANCE_nc {
            get {
                return ResourceManager.GetString("DISTANCE_nc", resourceCulture);
            }
        }
        
        internal static string DISTANCE_widget {
            get {
                return ResourceManager.GetString("DISTANCE_widget", resourceCulture);
            }
        }
        
        internal static string EDIT_GAME {
            get {
                return ResourceManager.GetString("EDIT_GAME", resourceCulture);
            }
        }
        
        internal static string EDIT_HEATMAP {
            get {
                return ResourceManager.GetString("EDIT_HEATMAP", resourceCulture);
            }
        }
        
        internal static string EDIT_KEYSTROKES_MAP {
            get {
                return ResourceManager.GetString("EDIT_KEYSTROKES_MAP", resourceCulture);
            }
        }
        
        internal static string ENABLE {
            get {
                return ResourceManager.GetString("ENABLE", resourceCulture);
            }
        }
        
        internal static string ENABLE_INTRO_MESSAGE_text {
            get {
                return ResourceManager.GetString("ENABLE_INTRO_MESSAGE_text", resourceCulture);
            }
        }
        
        internal static string ENABLE_INTRO_TIP_text {
            get {
                return ResourceManager.GetString("ENABLE_INTRO_TIP_text", resourceCulture);
            }
        }
        
        internal static string ENABLE_INTRO_TITLE_text {
            get {
                return ResourceManager.GetString("ENABLE_INTRO_TITLE_text", resourceCulture);
            }
        }
        
        internal static string FACEBOOK {
            get {
                return ResourceManager.GetString("FACEBOOK", resourceCulture);
            }
        }
        
        internal static string FACEBOOK_nc {
            get {
                return ResourceManager.GetString("FACEBOOK_nc", resourceCulture);
            }
        }
        
        internal static string FEEDBACK_ON_BETA {
            get {
                return ResourceManager.GetString("FEEDBACK_ON_BETA", resourceCulture);
            }
        }
        
        internal static string FORCEUNIT_text {
            get {
                return ResourceManager.GetString("FORCEUNIT_text", resourceCulture);
            }
        }
        
        internal static string FORCEUNITIMPERIAL_text {
            get {
                return ResourceManager.GetString("FORCEUNITIMPERIAL_text", resourceCulture);
            }
        }
        
        internal static string FREQUENCY_ {
            get {
                return ResourceManager.GetString("FREQUENCY_", resourceCulture);
            }
        }
        
        internal static string GENERAL {
            get {
                return ResourceManager.GetString("GENERAL", resourceCulture);
            }
        }
        
        internal static string HEATMAPS {
            get {
                return ResourceManager.GetString("HEATMAPS", resourceCulture);
            }
        }
        
        internal static string HIDE {
            get {
                return ResourceManager.GetString("HIDE", resourceCulture);
            }
        }
        
        internal static string HIGH {
            get {
                return ResourceManager.GetString("HIGH", resourceCulture);
            }
        }
        
        internal static string HIGH_nc {
            get {
                return ResourceManager.GetString("HIGH_nc", resourceCulture);
            }
        }
        
        internal static string IMAGE_FAILED_TO_LOAD {
            get {
                return ResourceManager.GetString("IMAGE_FAILED_TO_LOAD", resourceCulture);
            }
        }
        
        internal static string IMPERIAL {
            get {
                return ResourceManager.GetString("IMPERIAL", resourceCulture);
            }
        }
        
        internal static string INFORMATION_nc {
            get {
                return ResourceManager.GetString("INFORMATION_nc", resourceCulture);
            }
        }
        
        internal static string KEYMAPS_nc {
            get {
                return ResourceManager.GetString("KEYMAPS_nc", resourceCulture);
            }
        }
        
        internal static string KEYMAPS_widget {
            get {
                return ResourceManager.GetString("KEYMAPS_widget", resourceCulture);
            }
        }
        
        internal static string KEYSTROKE_DISTANCE_nc {
            get {
                return ResourceManager.GetString("KEYSTROKE_DISTANCE_nc", resourceCulture);
            }
        }
        
        internal static string KEYSTROKE_DISTANCE_widget {
            get {
                return ResourceManager.GetString("KEYSTROKE_DISTANCE_widget", resourceCulture);
            }
        }
        
        internal static string KEYSTROKES {
            get {
                return ResourceManager.GetString("KEYSTROKES", resourceCulture);
            }
        }
        
        internal static string KEYSTROKES_nc {
            get {
                return ResourceManager.GetString("KEYSTROKES_nc", resourceCulture);
            }
        }
        
        internal static string KEYSTROKES_widget {
            get {
                return ResourceManager.GetString("KEYSTROKES_widget", resourceCulture);
            }
        }
        
        internal static string LAST_3_MONTHS {
            get {
                return ResourceManager.GetString("LAST_3_MONTHS", resourceCulture);
            }
        }
        
        internal static string LAST_6_MONTHS {
            get {
                return ResourceManager.GetString("LAST_6_MONTHS", resourceCulture);
            }
        }
        
        internal static string LAST_PLAYED_ {
            get {
                return ResourceManager.GetString("LAST_PLAYED_", resourceCulture);
            }
        }
        
        internal static string LAST_SESSION {
            get {
                return ResourceManager.GetString("LAST_SESSION", resourceCulture);
            }
        }
        
        internal static string LAST_UPDATED_ {
            get {
                return ResourceManager.GetString("LAST_UPDATED_", resourceCulture);
            }
        }
        
        internal static string LOADING_ {
            get {
                return ResourceManager.GetString("LOADING_", resourceCulture);
            }
        }
        
        internal static string LOCATION_ {
            get {
                return ResourceManager.GetString("LOCATION_", resourceCulture);
            }
        }
        
        internal static string LOW_nc {
            get {
                return ResourceManager.GetString("LOW_nc", resourceCulture);
            }
        }
        
        internal static string MACROS_nc {
            get {
                return ResourceManager.GetString("MACROS_nc", resourceCulture);
            }
        }
        
        internal static string MACROS_widget {
            get {
                return ResourceManager.GetString("MACROS_widget", resourceCulture);
            }
        }
        
        internal static string METRIC {
            get {
                return ResourceManager.GetString("METRIC", resourceCulture);
            }
        }
        
        internal static string MOUSE_CLICKS {
            get {
                return ResourceManager.GetString("MOUSE_CLICKS", resourceCulture);
            }
        }
        
        internal static string MOUSE_CLICKS_nc {
            get {
                return ResourceManager.GetString("MOUSE_CLICKS_nc", resourceCulture);
            }
        }
        
        internal static string MOUSE_CLICKS_widget {
            get {
                return ResourceManager.GetString("MOUSE_CLICKS_widget", resourceCulture);
            }
        }
        
        internal static string MOUSE_HOVER_ {
            get {
                return ResourceManager.GetString("MOUSE_HOVER_", resourceCulture);
            }
        }
        
        internal static string MOUSE_MOVEMENT {
            get {
                return ResourceManager.GetString("MOUSE_MOVEMENT", resourceCulture);
            }
        }
        
        internal static string NEVER {
            get {
                return ResourceManager.GetString("NEVER", resourceCulture);
            }
        }
        
        internal static string NONE {
            get {
                return ResourceManager.GetString("NONE", resourceCulture);
            }
        }
        
        internal static string OFF {
            get {
                return ResourceManager.GetString("OFF", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string ON {
            get {
                return ResourceManager.GetString("ON", resourceCulture);
            }
        }
        
        internal static string OTHERS {
            get {
                return ResourceManager.GetString("OTHERS", resourceCulture);
            }
        }
        
        internal static string OVERALL_ESTIMATED_EXERTED_PRESSURE {
            get {
                return ResourceManager.GetString("OVERALL_ESTIMATED_EXERTED_PRESSURE", resourceCulture);
            }
        }
        
        internal static string OVERALL_KEYSTROKES {
            get {
                return ResourceManager.GetString("OVERALL_KEYSTROKES", resourceCulture);
            }
        }
        
        internal static string POST_FAILED_KEYSTROKES_text {
            get {
                return ResourceManager.GetString("POST_FAILED_KEYSTROKES_text", resourceCulture);
            }
        }
        
        internal static string POST_FAILED_MOUSECLICK_text {
            get {
                return ResourceManager.GetString("POST_FAILED_MOUSECLICK_text", resourceCulture);
            }
        }
        
        internal static string POST_FAILED_MOUSEMOVE_text {
            get {
                return ResourceManager.GetString("POST_FAILED_MOUSEMOVE_text", resourceCulture);
            }
        }
        
        internal static string POST_FAILED_STATS_text {
            get {
                return ResourceManager.GetString("POST_FAILED_STATS_text", resourceCulture);
            }
        }
        
        internal static string POST_SUCCEEDED_KEYSTROKES_text {
            get {
                return ResourceManager.GetString("POST_SUCCEEDED_KEYSTROKES_text", resourceCulture);
            }
        }
        
        internal static string POST_SUCCEEDED_MOUSECLICK_text {
            get {
                return ResourceManager.GetString("POST_SUCCEEDED_MOUSECLICK_text", resourceCulture);
            }
        }
        
        internal static string POST_SUCCEEDED_MOUSEMOVE_text {
            get {
                return ResourceManager.GetString("POST_SUCCEEDED_MOUSEMOVE_text", resourceCulture);
            }
        }
        
        internal static string POST_SUCCEEDED_STATS_text {
            get {
                return ResourceManager.GetString("POST_SUCCEEDED_STATS_text", resourceCulture);
            }
        }
        
        internal static string POST_UPLOADING_KEYSTROKES_text {
            get {
                return ResourceManager.GetString("POST_UPLOADING_KEYSTROKES_text", resourceCulture);
            }
        }
        
        internal static string POST_UPLOADING_MOUSECLICK_text {
            get {
                return ResourceManager.GetString("POST_UPLOADING_MOUSECLICK_text", resourceCulture);
            }
        }
        
        internal static string POST_UPLOADING_MOUSEMOVE_text {
            get {
                return ResourceManager.GetString("POST_UPLOADING_MOUSEMOVE_text", resourceCulture);
            }
        }
        
        internal static string POST_UPLOADING_STATS_text {
            get {
                return ResourceManager.GetString("POST_UPLOADING_STATS_text", resourceCulture);
            }
        }
        
        internal static string POWERED_BY_IXTELIN {
            get {
                return ResourceManager.GetString("POWERED_BY_IXTELIN", resourceCulture);
            }
        }
        
        internal static string PRESSED_text {
            get {
                return ResourceManager.GetString("PRESSED_text", resourceCulture);
            }
        }
        
        internal static string PROFILE_SWITCHES_nc {
            get {
                return ResourceManager.GetString("PROFILE_SWITCHES_nc", resourceCulture);
            }
        }
        
        internal static string PROFILE_SWITCHES_widget {
            get {
                return ResourceManager.GetString("PROFILE_SWITCHES_widget", resourceCulture);
            }
        }
        
        internal static string PUBLISH {
            get {
                return ResourceManager.GetString("PUBLISH", resourceCulture);
            }
        }
        
        internal static string PUBLISH_nc {
            get {
                return ResourceManager.GetString("PUBLISH_nc", resourceCulture);
            }
        }
        
        internal static string PUBLISH_TO_FACEBOOK_nc {
            get {
                return ResourceManager.GetString("PUBLISH_TO_FACEBOOK_nc", resourceCulture);
            }
        }
        
        internal static string PUBLISH_TO_SINAWEIBO_nc {
            get {
                return ResourceManager.GetString("PUBLISH_TO_SINAWEIBO_nc", resourceCulture);
            }
        }
        
        internal static string PUBLISH_TO_TENCENT_nc {
            get {
                return ResourceManager.GetString("PUBLISH_TO_TENCENT_nc", resourceCulture);
            }
        }
        
        internal static string PUBLISH_TO_TWITTER_nc {
            get {
                return ResourceManager.GetString("PUBLISH_TO_TWITTER_nc", resourceCulture);
            }
        }
        
        internal static string REMOVE_FROM_LIST {
            get {
                return ResourceManager.GetString("REMOVE_FROM_LIST", resourceCulture);
            }
        }
        
        internal static string RESET {
            get {
                return ResourceManager.GetString("RESET", resourceCulture);
            }
        }
        
        internal static string RESET_DATA {
            get {
                return ResourceManager.GetString("RESET_DATA", resourceCulture);
            }
        }
        
        internal static string RESET_DATA_text {
            get {
                return ResourceManager.GetString("RESET_DATA_text", resourceCulture);
            }
        }
        
        internal static string RESET_nc {
            get {
                return ResourceManager.GetString("RESET_nc", resourceCulture);
            }
        }
        
        internal static string RESET_TO_DEFAULT {
            get {
                return ResourceManager.GetString("RESET_TO_DEFAULT", resourceCulture);
            }
        }
        
        internal static string RESETDATA {
            get {
                return ResourceManager.GetString("RESETDATA", resourceCulture);
            }
        }
        
        internal static string SAMPLE_DATA {
            get {
                return ResourceManager.GetString("SAMPLE_DATA", resourceCulture);
            }
        }
        
        internal static string SAVE {
            get {
                return ResourceManager.GetString("SAVE", resourceCulture);
            }
        }
        
        internal static string SAVE_nc {
            get {
                return ResourceManager.GetString("SAVE_nc", resourceCulture);
            }
        }
        
        internal static string SETTINGS {
            get {
                return ResourceManager.GetString("SETTINGS", resourceCulture);
            }
        }
        
        internal static string SHARE {
            get {
                return ResourceManager.GetString("SHARE", resourceCulture);
            }
        }
        
        internal static string SHOWING {
            get {
                return ResourceManager.GetString("SHOWING", resourceCulture);
            }
        }
        
        internal static string SINA_WEIBO {
            get {
                return ResourceManager.GetString("SINA_WEIBO", resourceCulture);
            }
        }
        
        internal static string SINA_WEIBO_nc {
            get {
                return ResourceManager.GetString("SINA_WEIBO_nc", resourceCulture);
            }
        }
        
        internal static string STATS {
            get {
                return ResourceManager.GetString("STATS", resourceCulture);
            }
        }
        
        internal static string TENCENT {
            get {
                return ResourceManager.GetString("TENCENT", resourceCulture);
            }
        }
        
        internal static string TENCENT_nc {
            get {
                return ResourceManager.GetString("TENCENT_nc", resourceCulture);
            }
        }
        
        internal static string THIS_MONTH {
            get {
                return ResourceManager.GetString("THIS_MONTH", resourceCulture);
            }
        }
        
        internal static string THIS_WEEK {
            get {
                return ResourceManager.GetString("THIS_WEEK", resourceCulture);
            }
        }
        
        internal static string THIS_YEAR {
            get {
                return ResourceManager.GetString("THIS_YEAR", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_ENGLISH_text {
            get {
                return ResourceManager.GetString("TIME_PLAYED_ENGLISH_text", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_HOUR {
            get {
                return ResourceManager.GetString("TIME_PLAYED_HOUR", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_HOURS {
            get {
                return ResourceManager.GetString("TIME_PLAYED_HOURS", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_MINUTE {
            get {
                return ResourceManager.GetString("TIME_PLAYED_MINUTE", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_MINUTES {
            get {
                return ResourceManager.GetString("TIME_PLAYED_MINUTES", resourceCulture);
            }
        }
        
        internal static string TIME_PLAYED_text {
            get {
                return ResourceManager.GetString("TIME_PLAYED_text", resourceCulture);
            }
        }
        
        internal static string TODAY {
            get {
                return ResourceManager.GetString("TODAY", resourceCulture);
            }
        }
        
        internal static string TRANSPARENCY_ {
            get {
                return ResourceManager.GetString("TRANSPARENCY_", resourceCulture);
            }
        }
        
        internal static string TWITTER {
            get {
                return ResourceManager.GetString("TWITTER", resourceCulture);
            }
        }
        
        internal static string TWITTER_nc {
            get {
                return ResourceManager.GetString("TWITTER_nc", resourceCulture);
            }
        }
        
        internal static string UNIT_CENTIMETERS_text {
            get {
                return ResourceManager.GetString("UNIT_CENTIMETERS_text", resourceCulture);
            }
        }
        
        internal static string UNIT_FEET_text {
            get {
                return ResourceManager.GetString("UNIT_FEET_text", resourceCulture);
            }
        }
        
        internal static string UNIT_INCHES_text {
            get {
                return ResourceManager.GetString("UNIT_INCHES_text", resourceCulture);
            }
        }
        
        internal static string UNIT_METERS_text {
            get {
                return ResourceManager.GetString("UNIT_METERS_text", resourceCulture);
            }
        }
        
        internal static string UNITS {
            get {
                return ResourceManager.GetString("UNITS", resourceCulture);
            }
        }
        
        internal static string UPDATE {
            get {
                return ResourceManager.GetString("UPDATE", resourceCulture);
            }
        }
        
        internal static string UPLOAD_nc {
            get {
                return ResourceManager.GetString("UPLOAD_nc", resourceCulture);
            }
        }
        
        internal static string USAGE_FREQUENCY {
            get {
                return ResourceManager.GetString("USAGE_FREQUENCY", resourceCulture);
            }
        }
        
        internal static string VERSION_text {
            get {
                return ResourceManager.GetString("VERSION_text", resourceCulture);
            }
        }
        
        internal static string VIEW_COMPATIBLE_DEVICES_nc {
            get {
                return ResourceManager.GetString("VIEW_COMPATIBLE_DEVICES_nc", resourceCulture);
            }
        }
        
        internal static string VISIT_IXTELIN_STORE_nc {
            get {
                return ResourceManager.GetString("VISIT_IXTELIN_STORE_nc", resourceCulture);
            }
        }
        
        internal static string VISIT_IXTELIN_STORE_text {
            get {
                return ResourceManager.GetString("VISIT_IXTELIN_STORE_text", resourceCulture);
            }
        }
        
        internal static string WHEEL_ROTATIONS_nc {
            get {
                return ResourceManager.GetString("WHEEL_ROTATIONS_nc", resourceCulture);
            }
        }
        
        internal static string WHEEL_ROTATIONS_widget {
            get {
                return ResourceManager.GetString("WHEEL_ROTATIONS_widget", resourceCulture);
            }
        }
        
        internal static string YESTERDAY {
            get {
                return ResourceManager.GetString("YESTERDAY", resourceCulture);
            }
        }
    }
}
