/*
 * A user's device record; UserId scopes the list queries and the manager's lookups, while IsActive
 * and IsMain are the flags the device operations change.
 */
using Ixtetor.Galralin.Domain.Entities;

namespace Ixtetor.Galralin.IdentityDevice.Devices;

public class Device : AggregateRoot
{
    public Guid UserId { get; set; }

    public string DeviceId { get; set; } = "";

    public string Name { get; set; } = "";

    public string Os { get; set; } = "";

    public string Model { get; set; } = "";

    public string Type { get; set; } = "";

    public string? ApnToken { get; set; }

    public bool IsActive { get; set; }

    public bool IsMain { get; set; }

    /// <summary>
    /// Set from local time when the object is created; date filters and the default newest-first
    /// sort use it.
    /// </summary>
    public DateTime CreationTime { get; set; } = DateTime.Now;
}
