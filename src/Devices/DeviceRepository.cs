/*
 * Keeps devices in memory as a singleton, so one list serves the whole process. Reads hand out the
 * stored Device instances themselves, so callers' changes take effect at once. UpdateAsync only
 * renews the ConcurrencyStamp, and ActivateAsync goes through it, so activation renews the stamp
 * too. GetListAsync filters by owner and case-insensitive substrings, sorts by a dynamic LINQ
 * string, then pages. GetCountAsync counts through GetListAsync.
 */
using System.Linq.Dynamic.Core;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

public class DeviceRepository : IDeviceRepository, ISingletonDependency
{
    private readonly List<Device> _devices = [];

    public Task<IQueryable<Device>> GetQueryableAsync() => Task.FromResult(_devices.AsQueryable());

    public Task<Device?> FindAsync(Guid id) => Task.FromResult(_devices.SingleOrDefault(x => x.Id == id));

    public Task InsertAsync(Device device)
    {
        _devices.Add(device);
        return Task.CompletedTask;
    }

    public Task UpdateAsync(Device device)
    {
        // Nothing is copied back, because the caller already changed the stored object; the new
        // stamp is what DeviceManager.SetMainAsync compares.
        device.ConcurrencyStamp = Guid.NewGuid().ToString("N");
        return Task.CompletedTask;
    }

    /// <summary>
    /// An unknown id removes nothing; the removed count is dropped behind the plain Task.
    /// </summary>
    public Task DeleteAsync(Guid id) => Task.FromResult(_devices.RemoveAll(x => x.Id == id));

    /// <summary>
    /// Passes no sorting, skip 0 and int.MaxValue, so the count covers the whole filtered set, not
    /// one page.
    /// </summary>
    public async Task<long> GetCountAsync(string? filterText, Guid userId, string? deviceId, string? name, string? os, string? model, string? type, bool? isActive, DateTime? fromDate, DateTime? toDate) =>
        (await GetListAsync(filterText, userId, deviceId, name, os, model, type, isActive, fromDate, toDate, null, int.MaxValue, 0)).Count;

    /// <summary>
    /// FilterText must occur in at least one of the five text fields, and each field filter must
    /// match its own field; null or empty means no filter. The date bounds are inclusive. Blank
    /// sorting means "CreationTime desc". Example: "PHONE" keeps phone-1 and phone-2; "DeviceId
    /// desc" orders them phone-2, phone-1; skip 1 and take 1 leave phone-1.
    /// </summary>
    public Task<List<Device>> GetListAsync(string? filterText, Guid userId, string? deviceId, string? name, string? os, string? model, string? type, bool? isActive, DateTime? fromDate, DateTime? toDate, string? sorting, int maxResultCount, int skipCount) =>
        Task.FromResult(_devices.Where(x => x.UserId == userId
            && new[] { x.DeviceId, x.Name, x.Os, x.Model, x.Type }.Any(field => Matches(field, filterText))
            && Matches(x.DeviceId, deviceId) && Matches(x.Name, name) && Matches(x.Os, os) && Matches(x.Model, model) && Matches(x.Type, type)
            && (isActive == null || x.IsActive == isActive)
            && (fromDate == null || x.CreationTime >= fromDate)
            && (toDate == null || x.CreationTime <= toDate))
            .AsQueryable().OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc" : sorting).Skip(skipCount).Take(maxResultCount).ToList());

    public Task ActivateAsync(Guid id, bool isActive)
    {
        // Single throws for an unknown id, unlike FindAsync, which returns null.
        var device = _devices.Single(x => x.Id == id);
        device.IsActive = isActive;
        return UpdateAsync(device);
    }

    /// <summary>
    /// A case-insensitive substring test, so "os" is found in "iOS".
    /// </summary>
    private static bool Matches(string field, string? part) => string.IsNullOrEmpty(part) || field.Contains(part, StringComparison.OrdinalIgnoreCase);
}
