// Stands in for Plugin.Permissions: permission checks and requests answered as the device stand-in is set (granted by default).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Storage, LocationWhenInUse }

    public enum PermissionStatus { Denied, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation : IPermissions
    {
        /// <summary>What the device answers for a permission not named in <see cref="Statuses"/>.</summary>
        public PermissionStatus DefaultStatus { get; set; } = PermissionStatus.Granted;
        /// <summary>Per-permission answers of the device; a request grants nothing by itself.</summary>
        public Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

        public static PermissionsImplementation Current => (PermissionsImplementation)CrossPermissions.Current;

        PermissionStatus StatusOf(Permission p) => Statuses.TryGetValue(p, out var s) ? s : DefaultStatus;

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(StatusOf(permission) == PermissionStatus.Denied);

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(StatusOf(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));

        public bool OpenAppSettings() => true;
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }
}
