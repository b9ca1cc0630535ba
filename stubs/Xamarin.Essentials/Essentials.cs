// Stand-in for Xamarin.Essentials (Android): version tracking, permissions and Platform's
// activity hooks, answered from the stand-in device (Android.Runtime.DeviceHost) and the manifest.
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
        // Requests are answered at once below, so none is waiting for the activity's answer.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => DeviceHost.VersionName;
    }

    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        // Nobody is asked here: a permission is granted exactly when the manifest declares it.
        public abstract class BasePermission
        {
            readonly string name;
            protected BasePermission(string name) { this.name = name; }
            public Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(DeviceHost.DeclaredPermissions.Contains(name) ? PermissionStatus.Granted : PermissionStatus.Denied);
            public Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class StorageRead : BasePermission { public StorageRead() : base("android.permission.READ_EXTERNAL_STORAGE") { } }
        public class NetworkState : BasePermission { public NetworkState() : base("android.permission.ACCESS_NETWORK_STATE") { } }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();
    }
}
