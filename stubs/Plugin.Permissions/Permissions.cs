// Stands in for Plugin.Permissions 2.x (namespaces Plugin.Permissions and
// Plugin.Permissions.Abstractions), which no registry serves: the enum-based permission calls. The
// desktop has no permission prompt: the camera (the stand-in that copies VELNENIX_CAMERA) reads as
// granted, without asking.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly Lazy<IPermissions> Implementation = new Lazy<IPermissions>(() => new PermissionsImplementation());

        public static IPermissions Current => Implementation.Value;
    }

    public class PermissionsImplementation : IPermissions
    {
        static PermissionStatus StatusOf(Permission permission) =>
            permission == Permission.Camera ? PermissionStatus.Granted : PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(StatusOf(permission));

        /// <summary>Nothing was ever refused here, so there is nothing to explain.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var answer = (permissions ?? new Permission[0]).Distinct().ToDictionary(p => p, StatusOf);
            return Task.FromResult(answer);
        }
    }
}
