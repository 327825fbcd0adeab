/*
 * xUnit tests of MyDevicesAppService against the in-memory container. xUnit creates a new instance
 * for each test, so each test builds its own container, repository and cache. The constructor
 * seeds one user's main tablet and two phones, plus a phone owned by another user. SignIn makes a
 * device the caller before resolving the service. The assertions read the seeded Device objects
 * directly, relying on the repository storing those same instances.
 */
using System.Security.Claims;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using Ixtetor.Galralin.Authorization;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.IdentityDevice.Devices;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;
using Xunit;

namespace Ixtetor.Galralin.IdentityDevice.Tests;

public class MyDevicesAppServiceTests
{
    private readonly IServiceProvider _services = GalralinApplication.Create<IdentityDevicePublicApplicationModule>();
    private readonly Device _main, _phone, _phone2;

    public MyDevicesAppServiceTests()
    {
        // The extra device belongs to another user and must not appear in any result.
        var userId = Guid.NewGuid();
        (_main, _phone, _phone2) = (Add(userId, "tablet-1", true), Add(userId, "phone-1"), Add(userId, "phone-2"));
        Add(Guid.NewGuid(), "phone-3");
    }

    [Fact]
    public async Task GetListFiltersSortsAndPagesOnlyMyDevices()
    {
        // "PHONE" matches phone-1 and phone-2 whatever the case. "DeviceId desc" orders them
        // phone-2, phone-1, and skipping one leaves phone-1. TotalCount is still 2, the whole
        // filtered set.
        var result = await SignIn(_main).GetListAsync(new() { FilterText = "PHONE", Sorting = "DeviceId desc", SkipCount = 1, MaxResultCount = 1 });
        Assert.Equal(2, result.TotalCount);
        Assert.Equal(_phone.Id, Assert.Single(result.Items).Id);
    }

    [Fact]
    public async Task UpdateApnTokenFindsMyDeviceByDeviceIdOrId()
    {
        // The string Id is the device's own DeviceId, "phone-1"; the ById variant takes the record
        // Guid.
        await SignIn(_phone).UpdateApnTokenAsync(new() { Id = "phone-1", ApnToken = "a" });
        Assert.Equal("a", _phone.ApnToken);
        await SignIn(_phone).UpdateApnTokenByIdAsync(new() { Id = _phone.Id, ApnToken = "b" });
        Assert.Equal("b", _phone.ApnToken);
    }

    [Fact]
    public async Task SetMainNeedsThePushedCodeAndMovesMain()
    {
        // The code is pushed, not returned, so the test reads it from the same cache under the
        // request id and device record id.
        var request = await SignIn(_phone).SetMainRequestAsync(_phone.Id, new());
        var code = await _services.GetRequiredService<IDistributedCache<string, (Guid, Guid)>>().GetAsync((request.RequestId, _phone.Id));
        var input = new SetMainDeviceInput { RequestId = request.RequestId, Code = "wrong", ConcurrencyStamp = request.ConcurrencyStamp };
        // ThrowsAsync needs the exact type, so the wrong code must fail with BusinessException
        // itself; the code stays cached for the retry below.
        await Assert.ThrowsAsync<BusinessException>(() => SignIn(_phone).SetMainAsync(_phone.Id, input));
        input.Code = code!;
        await SignIn(_phone).SetMainAsync(_phone.Id, input);
        Assert.True(_phone.IsMain && !_main.IsMain);
        // The tablet is no longer main, so deleting from it fails with DeviceRequiredException and
        // code "403".
        Assert.Equal("403", (await Assert.ThrowsAsync<DeviceRequiredException>(() => SignIn(_main).DeleteAsync(_phone2.Id))).Code);
    }

    [Fact]
    public async Task DeactivateAndActivateFromTheMainDevice()
    {
        // Signed in as the main tablet, which changes another device's active state.
        await SignIn(_main).DeactivateAsync(_phone.Id, new());
        Assert.False(_phone.IsActive);
        await SignIn(_main).ActivateAsync(_phone.Id, new());
        Assert.True(_phone.IsActive);
    }

    [Fact]
    public async Task DeleteRemovesADeviceButNotTheMainOne()
    {
        await SignIn(_main).DeleteAsync(_phone.Id);
        // The record is gone, so GetAsync throws EntityNotFoundException.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => SignIn(_main).GetAsync(_phone.Id));
        await Assert.ThrowsAsync<MainDeviceDeleteException>(() => SignIn(_main).DeleteAsync(_main.Id));
    }

    [Fact]
    public async Task LogoutDeactivatesMyDeviceButNotTheMainOne()
    {
        // Logout acts on the device named by the caller's device_id claim: the phone goes
        // inactive, while the main tablet refuses.
        await SignIn(_phone).LogoutCurrentAsync();
        Assert.False(_phone.IsActive);
        await Assert.ThrowsAsync<MainDeviceDeactivateException>(() => SignIn(_main).LogoutCurrentAsync());
    }

    [Fact]
    public async Task ExportNeedsTheDownloadToken()
    {
        var token = await SignIn(_main).GetDownloadTokenAsync();
        await Assert.ThrowsAsync<GalralinAuthorizationException>(() => SignIn(_main).GetListAsExcelFileAsync(new() { DownloadToken = "wrong" }));
        // Ascending by DeviceId, the export holds only this user's three devices; MiniExcel reads
        // the stream back as MyDeviceExcelDto rows.
        var file = await SignIn(_main).GetListAsExcelFileAsync(new() { DownloadToken = token.Token, Sorting = "DeviceId" });
        Assert.Equal(["phone-1", "phone-2", "tablet-1"], file.GetStream().Query<MyDeviceExcelDto>().Select(x => x.DeviceId));
    }

    private Device Add(Guid userId, string deviceId, bool isMain = false)
    {
        var device = new Device { UserId = userId, DeviceId = deviceId, IsActive = true, IsMain = isMain };
        // The insert completes synchronously, so the device is stored when Add returns even though
        // the task is not awaited.
        _services.GetRequiredService<IDeviceRepository>().InsertAsync(device);
        return device;
    }

    private MyDevicesAppService SignIn(Device device)
    {
        // CurrentUser is a singleton, so this principal holds for every service resolved until the
        // next SignIn; the claims match those the console host builds.
        _services.GetRequiredService<CurrentUser>().Principal = new ClaimsPrincipal(new ClaimsIdentity(
            [new Claim(ClaimTypes.NameIdentifier, device.UserId.ToString()), new Claim("device_id", device.Id.ToString())]));
        return _services.GetRequiredService<MyDevicesAppService>();
    }
}
