/*
 * Parameter names for the command line of a lite process; every value starts with the ngl. prefix.
 */
namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public static class LiteCmdLineParams
    {
        /// <summary>
        /// These strings are the keys the receiving process reads, so renaming one breaks argument
        /// parsing unless both sides change together.
        /// </summary>
        public const string LogDirectory = "ngl.logDirectory";
        public const string ParentLoginType = "ngl.parentLoginType";
        public const string LoginType = "ngl.loginType";
        public const string Location= "ngl.location";
        public const string ConnectedLocation = "ngl.connectedLocation";
        public const string AppKey = "ngl.appKey";
        public const string AppPackageArguments = "ngl.appPackageArguments";
        public const string AppName = "ngl.appName";
        public const string AppLocationName= "ngl.appLocationName";
        public const string AppLocationUrl = "ngl.appLocationUrl";
        public const string LastLoginTime = "ngl.lastLoginTime";
        public const string UserNumber = "ngl.userNumber";
        /// <summary>
        /// PipeInHandle and PipeOutHandle name the two pipe directions, mirroring the in and out
        /// pipe streams that the lite manager registers.
        /// </summary>
        public const string PipeInHandle = "ngl.pipeInHandle";
        public const string PipeOutHandle = "ngl.pipeOutHandle";
        public const string IsWebSsoAvailable = "ngl.isWebSsoAvailable";
        public const string IsCidpAvailable = "ngl.isCidpAvailable";
    }
}
