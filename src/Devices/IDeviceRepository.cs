/*
 * Storage contract for devices. The list and count queries require the owner id and take every
 * other filter as optional, where null means no filter.
 */
namespace Ixtetor.Galralin.IdentityDevice.Devices;

public interface IDeviceRepository
{
    Task<IQueryable<Device>> GetQueryableAsync();

    Task<Device?> FindAsync(Guid id);

    Task InsertAsync(Device device);

    Task UpdateAsync(Device device);

    Task DeleteAsync(Guid id);

    Task<long> GetCountAsync(string? filterText, Guid userId, string? deviceId, string? name, string? os, string? model, string? type, bool? isActive, DateTime? fromDate, DateTime? toDate);

    /// <summary>
    /// sorting is a dynamic LINQ order string; skipCount and maxResultCount page the filtered,
    /// sorted rows.
    /// </summary>
    Task<List<Device>> GetListAsync(string? filterText, Guid userId, string? deviceId, string? name, string? os, string? model, string? type, bool? isActive, DateTime? fromDate, DateTime? toDate, string? sorting, int maxResultCount, int skipCount);

    Task ActivateAsync(Guid id, bool isActive);
}
