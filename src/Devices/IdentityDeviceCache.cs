using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

/// <summary>
/// Devices are held in memory already, so items are read from the repository.
/// </summary>
public class IdentityDeviceCache(IDeviceRepository deviceRepository) : ITransientDependency
{
    public virtual async Task<IdentityDeviceCacheItem?> FindAsync(Guid id) =>
        await deviceRepository.FindAsync(id) is { } device ? new IdentityDeviceCacheItem(device.UserId, device.IsActive, device.IsMain) : null;
}
