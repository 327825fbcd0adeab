/*
 * Changes a user's main device in two steps. SetMainRequestAsync caches a random six-digit code
 * for five minutes, under a new request id plus the target's id, and pushes it to the current main
 * device. It returns the request id and the target's concurrency stamp. SetMainAsync needs the
 * same request id, code and stamp before it clears IsMain on the user's main devices, sets it on
 * the target and drops the code.
 */
using System.Security.Cryptography;
using Apns;
using Microsoft.Extensions.Caching.Distributed;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

/// <summary>
/// The cache maps (request id, device record id) to the code string, so a code issued for one
/// device cannot confirm another.
/// </summary>
public class DeviceManager(IDeviceRepository deviceRepository, IDistributedCache<string, (Guid RequestId, Guid DeviceId)> codeCache, ApnSender apnSender) : ITransientDependency
{
    public virtual async Task<(Guid RequestId, string ConcurrencyStamp)> SetMainRequestAsync(Guid userId, Guid id)
    {
        var (devices, device) = await GetUserDevicesAsync(userId, id);
        var requestId = Guid.NewGuid();
        // The upper bound is exclusive, giving 0 to 999999, and D6 pads with zeros: 4217 becomes
        // "004217".
        var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
        await codeCache.SetAsync((requestId, id), code, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });
        // The code goes to the user's main device, or to the target itself when none is main.
        await apnSender.SendAsync((devices.FirstOrDefault(x => x.IsMain) ?? device).ApnToken, $"Code to make {device.Name} main: {code}");
        // Any UpdateAsync on the target before confirmation renews its stamp, and SetMainAsync
        // then refuses.
        return (requestId, device.ConcurrencyStamp);
    }

    public virtual async Task SetMainAsync(Guid userId, Guid id, Guid requestId, string code, string concurrencyStamp)
    {
        var (devices, device) = await GetUserDevicesAsync(userId, id);
        var cachedCode = await codeCache.GetAsync((requestId, id));
        // A wrong code leaves the entry cached, so a retry with the right code still works within
        // the five minutes.
        if (cachedCode == null || cachedCode != code || device.ConcurrencyStamp != concurrencyStamp)
        {
            throw new BusinessException("IdentityDevice:InvalidMainDeviceCode", "The code is wrong or expired, or the device has changed.");
        }

        foreach (var mainDevice in devices.Where(x => x.IsMain))
        {
            mainDevice.IsMain = false;
            await deviceRepository.UpdateAsync(mainDevice);
        }

        device.IsMain = true;
        await deviceRepository.UpdateAsync(device);
        // Removed only after success, so one code confirms one change.
        await codeCache.RemoveAsync((requestId, id));
    }

    private async Task<(List<Device>, Device)> GetUserDevicesAsync(Guid userId, Guid id)
    {
        // A device id that exists for another user is still reported as EntityNotFoundException,
        // since only this user's devices are searched.
        var devices = (await deviceRepository.GetQueryableAsync()).Where(x => x.UserId == userId).ToList();
        return (devices, devices.SingleOrDefault(x => x.Id == id) ?? throw new EntityNotFoundException(typeof(Device)));
    }
}
