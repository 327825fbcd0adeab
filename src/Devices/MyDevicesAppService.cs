/*
 * Serves the signed-in user's own devices: paged listing, single lookup, APN token updates,
 * switching the main device, activation, deactivation, deletion, sign-out and an Excel export.
 * Every entity lookup is filtered by the current user id, so another user's device reads as not
 * found. Activation, deactivation and deletion require that activation is enabled in options and
 * that the caller's own device is active and main. Deactivating the caller's own device skips the
 * main check. The export takes two calls: GetDownloadTokenAsync caches a short-lived token, and
 * GetListAsExcelFileAsync accepts it.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MiniExcelLibs;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Authorization;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Content;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.IdentityDevice.Shared;
using Ixtetor.Galralin.Users;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

[Authorize]
public class MyDevicesAppService : IdentityDevicePublicAppService, IMyDevicesAppService
{
    /// <summary>
    /// Read through IOptionsMonitor on every access, so a changed CanActivate setting takes effect
    /// on the next call.
    /// </summary>
    protected IdentityDeviceOptions Options => LazyServiceProvider.GetRequiredService<IOptionsMonitor<IdentityDeviceOptions>>().CurrentValue;
    
    /// <summary>
    /// Keyed by the token string itself; the stored item repeats the token so a cache hit can be
    /// compared against the requested value.
    /// </summary>
    private readonly IDistributedCache<MyDeviceExcelDownloadTokenCacheItem, string> _excelDownloadTokenCache;
    private readonly IDeviceRepository _deviceRepository;
    private readonly DeviceManager _deviceManager;

    public MyDevicesAppService(IDeviceRepository deviceRepository, 
        DeviceManager deviceManager,
        IDistributedCache<MyDeviceExcelDownloadTokenCacheItem, string> excelDownloadTokenCache)
    {
        _excelDownloadTokenCache = excelDownloadTokenCache;
        _deviceRepository = deviceRepository;
        _deviceManager = deviceManager;
    }

    public virtual async Task<PagedResultDto<MyDeviceDto>> GetListAsync(GetMyDevicesInput input)
    {
        // Count and page use the same filters and the caller's user id, so TotalCount describes
        // the whole filtered set while Items holds only the requested page.
        var totalCount = await _deviceRepository.GetCountAsync(
            input.FilterText,
            CurrentUser.GetId(),
            input.DeviceId,
            input.Name,
            input.Os,
            input.Model,
            input.Type,
            input.IsActive,
            input.FromDate,
            input.ToDate);

        var entities = await _deviceRepository.GetListAsync(
            input.FilterText,
            CurrentUser.GetId(),
            input.DeviceId,
            input.Name,
            input.Os,
            input.Model,
            input.Type,
            input.IsActive,
            input.FromDate,
            input.ToDate,
            input.Sorting,
            input.MaxResultCount,
            input.SkipCount);

        return new PagedResultDto<MyDeviceDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Device>, List<MyDeviceDto>>(entities)
        };
    }

    public virtual async Task<MyDeviceDto> GetAsync(Guid id)
    {
        var device = await GetEntityAsync(id);
        return ObjectMapper.Map<Device, MyDeviceDto>(device);
    }
    
    public virtual async Task UpdateApnTokenAsync(UpdateDeviceApnTokenInput input)
    {
        var device = await GetEntityAsync(input.Id);
        device.ApnToken = input.ApnToken;
        await _deviceRepository.UpdateAsync(device);
    }
    
    public virtual async Task UpdateApnTokenByIdAsync(UpdateDeviceApnTokenByIdInput input)
    {
        var device = await GetEntityAsync(input.Id);
        device.ApnToken = input.ApnToken;
        await _deviceRepository.UpdateAsync(device);
    }

    /// <summary>
    /// Starts a main-device switch; the returned request id and concurrency stamp are what
    /// SetMainAsync takes back, together with a code.
    /// </summary>
    public virtual async Task<SetMainDeviceOutput> SetMainRequestAsync(Guid id, UpdateDeviceInput input)
    {
        (Guid requestId, string concurrencyStamp) = await _deviceManager.SetMainRequestAsync(CurrentUser.GetId(), id);

        return new SetMainDeviceOutput
        {
            RequestId = requestId,
            ConcurrencyStamp = concurrencyStamp,
        };
    }

    public virtual async Task SetMainAsync(Guid id, SetMainDeviceInput input)
    {
        await _deviceManager.SetMainAsync(CurrentUser.GetId(), id, input.RequestId, input.Code, input.ConcurrencyStamp);
    }

    public virtual async Task ActivateAsync(Guid id, UpdateDeviceInput input)
    {
        // The options check runs before the main-device check, so with activation disabled the
        // caller gets MyDeviceActivationDisabledException whatever the state of its own device.
        CheckMyDeviceActivation();

        await CheckCurrentDeviceIsMainAsync();

        var device = await GetEntityAsync(id);
        await _deviceRepository.ActivateAsync(device.Id, true);
    }

    public virtual async Task DeactivateAsync(Guid id, UpdateDeviceInput input)
    {
        CheckMyDeviceActivation();

        // A device may switch itself off (sign out) without being main.
        if (id != CurrentUser.FindDeviceId())
        {
            await CheckCurrentDeviceIsMainAsync();
        }

        var device = await GetEntityAsync(id);

        // This runs after the self-deactivation shortcut, so a main device stays active through
        // this path even when it is the caller's own, including on sign-out.
        if (device.IsMain)
        {
            throw new MainDeviceDeactivateException(device.Id);
        }

        await _deviceRepository.ActivateAsync(device.Id, false);
    }

    public virtual async Task DeleteAsync(Guid id)
    {
        CheckMyDeviceActivation();

        await CheckCurrentDeviceIsMainAsync();

        var device = await GetEntityAsync(id);

        // A main device cannot be deleted here, so the user's main device stays in place.
        if (device.IsMain)
        {
            throw new MainDeviceDeleteException(device.Id);
        }

        await _deviceRepository.DeleteAsync(device.Id);
    }
    
    /// <summary>
    /// Signs out by deactivating the caller's device, which runs the activation check and refuses
    /// a main device, but needs no main device. Without a device id it only leaves an audit note.
    /// </summary>
    public virtual async Task LogoutCurrentAsync()
    {
        var deviceId = CurrentUser.FindDeviceId();
        if (!deviceId.HasValue)
        {
            CurrentAuditLogScope?.Log.Comments.Add("There is no device id in the current user.");
            return;
        }

        await DeactivateAsync(deviceId.Value, new UpdateDeviceInput());
    }

    [AllowAnonymous]
    public virtual async Task<IRemoteStreamContent> GetListAsExcelFileAsync(MyDeviceExcelDownloadDto input)
    {
        // A missing or expired entry gives null and fails the check; entries expire 30 seconds
        // after GetDownloadTokenAsync stores them.
        var downloadToken = await _excelDownloadTokenCache.GetAsync(input.DownloadToken);
        if (downloadToken == null || input.DownloadToken != downloadToken.Token)
        {
            throw new GalralinAuthorizationException("Invalid download token: " + input.DownloadToken);
        }

        // int.MaxValue with skip 0 fetches every matching device of the caller in one unpaged
        // query.
        var entities = await _deviceRepository.GetListAsync(
            input.FilterText,
            CurrentUser.GetId(),
            input.DeviceId,
            input.Name,
            input.Os,
            input.Model,
            input.Type,
            input.IsActive,
            input.FromDate,
            input.ToDate,
            input.Sorting,
            int.MaxValue,
            0);

        var stream = new MemoryStream();
        await stream.SaveAsAsync(ObjectMapper.Map<List<Device>, List<MyDeviceExcelDto>>(entities));
        // Rewinds after writing; without this the returned content would start at the end of the
        // stream and read as empty.
        stream.Seek(0, SeekOrigin.Begin);

        return new RemoteStreamContent(stream, "MyDevices.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
    }

    public async Task<DownloadTokenResultDto> GetDownloadTokenAsync()
    {
        // Format "N" gives 32 hex digits with no hyphens.
        var token = Guid.NewGuid().ToString("N");

        await _excelDownloadTokenCache.SetAsync(
            token,
            new MyDeviceExcelDownloadTokenCacheItem { Token = token },
            new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
            }
        );

        return new DownloadTokenResultDto
        {
            Token = token
        };
    }

    /// <summary>
    /// Checks the caller's own device in a fixed order and adds each failure to the audit scope
    /// when one exists. No device id gives "400", no cached device of this user gives "404", an
    /// inactive device gives "401", and a device that is not main gives "403". For example, an
    /// inactive device that is also main fails with "401", because the active check comes first.
    /// </summary>
    protected virtual async Task CheckCurrentDeviceIsMainAsync()
    {
        var deviceId = CurrentUser.FindDeviceId();

        if (!deviceId.HasValue)
        {
            CurrentAuditLogScope?.Log.Comments.Add("There is no device id in the current user.");
            throw new DeviceRequiredException("400");
        }

        var device = await FindDeviceAsync(deviceId.Value);
        if (device == null)
        {
            CurrentAuditLogScope?.Log.Comments.Add("The device is not found: " + deviceId.Value);
            throw new DeviceRequiredException("404");
        }

        if (!device.IsActive)
        {
            CurrentAuditLogScope?.Log.Comments.Add("The device is not active: " + deviceId.Value);
            throw new DeviceRequiredException("401");
        }

        if (!device.IsMain)
        {
            CurrentAuditLogScope?.Log.Comments.Add("The device is not main: " + deviceId.Value);
            throw new DeviceRequiredException("403");
        }
    }
    
    protected virtual async Task<IdentityDeviceCacheItem?> FindDeviceAsync(Guid id)
    {
        // Reads the device cache rather than the repository. When the cache has no entry,
        // device?.UserId is null, which differs from the user id, so null is returned, just as for
        // a device owned by another user.
        var device = await DeviceCache.FindAsync(id);

        if (device?.UserId != CurrentUser.GetId())
        {
            return null;
        }

        return device;
    }

    protected virtual async Task<Device> GetEntityAsync(Guid id)
    {
        return await GetEntityAsync(x => x.Id == id);
    }
    
    protected virtual async Task<Device> GetEntityAsync(string deviceId)
    {
        return await GetEntityAsync(x => x.DeviceId == deviceId);
    }
    
    /// <summary>
    /// Both overloads end up here. The user filter is applied before the given predicate, so an id
    /// belonging to another user ends in EntityNotFoundException instead of returning that device.
    /// </summary>
    protected virtual async Task<Device> GetEntityAsync(Expression<Func<Device, bool>> predicate)
    {
        var userId = CurrentUser.GetId();
        var query = (await _deviceRepository.GetQueryableAsync()).Where(x => x.UserId == userId).Where(predicate);

        var result = await AsyncExecuter.SingleOrDefaultAsync(query);

        if (result == null)
        {
            throw new EntityNotFoundException(typeof(Device));
        }

        return result;
    }
    
    /// <summary>
    /// Guards activation, deactivation and deletion of the user's devices.
    /// </summary>
    protected virtual void CheckMyDeviceActivation()
    {
        if (!Options.MyDevice.CanActivate)
        {
            throw new MyDeviceActivationDisabledException();
        }
    }
}
