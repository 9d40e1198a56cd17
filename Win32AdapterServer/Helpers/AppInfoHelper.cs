/*
 * Reads the running app's user model id and package family name from AppInfo.Current, giving null
 * for either when unavailable and for both when the lookup throws.
 */
using System;
using Windows.ApplicationModel;

namespace IXVEVO.PSA.Win32AdapterServer.Helpers
{
    internal static class AppInfoHelper
    {
        public static (string appUserModelId, string packageFamilyName) GetAppInfo()
        {
            try
            {
                var appInfo = AppInfo.Current;

                return (appInfo?.AppUserModelId, appInfo?.PackageFamilyName);
            }
            catch (Exception)
            {
                return (null, null);
            }
        }
    }
}
