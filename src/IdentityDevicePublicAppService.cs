/*
 * Base class for the module's public application services. It points localization and object
 * mapping at this module and exposes lazily resolved device, device cache and auditing services.
 */
using Ixtetor.Galralin.Application.Services;
using Ixtetor.Galralin.Auditing;
using Ixtetor.Galralin.IdentityDevice.Devices;
using Ixtetor.Galralin.IdentityDevice.Localization;

namespace Ixtetor.Galralin.IdentityDevice;

public abstract class IdentityDevicePublicAppService : ApplicationService
{
    protected ICurrentDevice CurrentDevice => LazyServiceProvider.LazyGetRequiredService<ICurrentDevice>();

    protected IdentityDeviceCache DeviceCache => LazyServiceProvider.LazyGetRequiredService<IdentityDeviceCache>();

    protected IAuditingManager AuditingManager => LazyServiceProvider.LazyGetRequiredService<IAuditingManager>();

    /// <summary>
    /// Null when no audit scope is active, which is why callers use ?. before logging comments.
    /// </summary>
    protected IAuditLogScope? CurrentAuditLogScope => AuditingManager.Current;

    protected IdentityDevicePublicAppService()
    {
        LocalizationResource = typeof(IdentityDeviceResource);
        ObjectMapperContext = typeof(IdentityDevicePublicApplicationModule);
    }
}
