// Stands in for Plugin.Permissions: each permission is answered as the host sets it (granted unless set otherwise).
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        private static readonly HashSet<Permission> Asked = new HashSet<Permission>();

        /// <summary>The device's permission service; a host or test may put its own in.</summary>
        public static IPermissions Current { get; set; } = new PermissionsImplementation();

        /// <summary>The user's answer per permission; a permission not listed is granted. Lock it to change it while the app runs.</summary>
        public static Dictionary<Permission, PermissionStatus> Answers { get; } = new Dictionary<Permission, PermissionStatus>();

        private static PermissionStatus StatusOf(Permission permission)
        {
            lock (Answers)
            {
                return Answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
            }
        }

        private class PermissionsImplementation : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            {
                return Task.FromResult(StatusOf(new T().Permission));
            }

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                var permission = new T().Permission;
                lock (Asked)
                {
                    Asked.Add(permission);
                }

                return Task.FromResult(StatusOf(permission));
            }

            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
            {
                // As on Android: only after the user has once refused it.
                lock (Asked)
                {
                    return Task.FromResult(Asked.Contains(permission) && StatusOf(permission) != PermissionStatus.Granted);
                }
            }
        }
    }

    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base(Permission.Camera) { }
    }

    public class LocationPermission : BasePermission
    {
        public LocationPermission() : base(Permission.Location) { }
    }

    public class MicrophonePermission : BasePermission
    {
        public MicrophonePermission() : base(Permission.Microphone) { }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base(Permission.Storage) { }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera,
        Location,
        Microphone,
        Storage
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
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}
