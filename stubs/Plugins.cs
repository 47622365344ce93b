// Stand-ins for Microsoft.AppCenter (+ Analytics, Crashes), Acr.UserDialogs, Plugin.Permissions, Plugin.Connectivity and
// Rg.Plugins.Popup: the members that the app calls. Analytics and errors are recorded through StandIns.Phone;
// the location permission is granted, as on a phone whose user allows it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StandIns;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// This does nothing here, unlike AppCenter.Start, which configures the SDK and starts the
        /// given services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
            => Phone.Record($"Analytics: {name}{(properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)))}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
            => Phone.Record($"Error tracked: {exception.GetType().Name}: {exception.Message}{(properties == null ? "" : " (" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + ")")}");
    }
}

namespace Acr.UserDialogs
{
    public enum MaskType { Clear }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        class Dialogs : IUserDialogs
        {
            /// <summary>
            /// No loading overlay is shown here, unlike Acr.UserDialogs, which shows one until
            /// HideLoading.
            /// </summary>
            public void ShowLoading(string title = null, MaskType? maskType = null) { }
            public void HideLoading() { }
        }

        public static IUserDialogs Instance { get; } = new Dialogs();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Granted }

    public interface IPermissions
    {
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        class Permissions : IPermissions
        {
            /// <summary>
            /// Every requested permission is reported as granted without asking, unlike
            /// Plugin.Permissions, which prompts the user and can report a denial.
            /// </summary>
            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
                => Task.FromResult(permissions.ToDictionary(p => p, p => PermissionStatus.Granted));
        }

        public static IPermissions Current { get; } = new Permissions();
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { Cellular, WiFi, Other }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity { }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions { }
}
