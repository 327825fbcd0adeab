/*
 * Immutable snapshot of a device's owner and flags, built by IdentityDeviceCache from the stored
 * Device.
 */
namespace Ixtetor.Galralin.IdentityDevice.Devices;

public record IdentityDeviceCacheItem(Guid UserId, bool IsActive, bool IsMain);
