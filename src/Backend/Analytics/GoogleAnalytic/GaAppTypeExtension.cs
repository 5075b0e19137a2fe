namespace Sydenor.Backend.Analytics.GoogleAnalytic
{
    public static class GaAppTypeExtension
    {
        /// <summary>
        /// Example: GaAppType.Android gives "SYDENOR-AR_Android", using the enum's ToString text.
        /// </summary>
        public static string GaAppTypeString(this GaAppType thiz)
        {
            return GaAppTypeStringTemplate + "_" + Facebook.Unity.Utilities.ToStringNullOk(thiz);
        }
        
        /// <summary>
        /// Editor and player builds map to the same app type, so events from the editor are not
        /// told apart from release builds; any other platform gives Unknown.
        /// </summary>
        public static GaAppType FromRuntimePlatform(UnityEngine.RuntimePlatform platform)
        {
            switch (platform)
            {
                case UnityEngine.RuntimePlatform.WindowsPlayer:     // Unity Player on Windows
                case UnityEngine.RuntimePlatform.WindowsEditor:     // Unity Editor for Windows
                    return GaAppType.Desktop;
                    
                case UnityEngine.RuntimePlatform.OSXEditor:        // Unity Editor for macOS
                case UnityEngine.RuntimePlatform.OSXPlayer:        // Unity Player on macOS
                    return GaAppType.OSX;
                
                case UnityEngine.RuntimePlatform.Android:
                    return GaAppType.Android;

                case UnityEngine.RuntimePlatform.IPhonePlayer:     // Unity Player on iOS
                    return GaAppType.iOS;
                
                case UnityEngine.RuntimePlatform.tvOS:             // Unity Player on tvOS
                    return GaAppType.tvOS;
                        
                default:
                    return GaAppType.Unknown;
            }
        }

        private const string GaAppTypeStringTemplate = "SYDENOR-AR";
    }
}
