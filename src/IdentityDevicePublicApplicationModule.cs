/*
 * Wires the public application layer. It declares the modules it depends on and registers
 * AutoMapper as the object mapper for this module's context. This module's maps are added with
 * validation enabled.
 */
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Application;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.IdentityDevice;

[DependsOn(
    typeof(IdentityDeviceDomainModule),
    typeof(IdentityDevicePublicApplicationContractsModule),
    typeof(GalralinDddApplicationModule),
    typeof(GalralinAutoMapperModule)
    )]
public class IdentityDevicePublicApplicationModule : GalralinModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<IdentityDevicePublicApplicationModule>();

        Configure<GalralinAutoMapperOptions>(options =>
        {
            options.AddMaps<IdentityDevicePublicApplicationModule>(validate: true);
        });
    }
}
