using Ixtetor.Galralin.Users;

namespace Ixtetor.Galralin.IdentityDevice;

public static class IdentityDeviceCurrentUserExtensions
{
    /// <summary>
    /// The record id of the caller's device, from the device_id claim.
    /// </summary>
    public static Guid? FindDeviceId(this CurrentUser currentUser) => Guid.TryParse(currentUser.FindClaimValue("device_id"), out var id) ? id : null;
}
