// Stand-in for the Galralin framework's application module: the caches that services use.
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Caching;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Application;

public class GalralinDddApplicationModule : GalralinModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) => context.Services.AddMemoryCache().AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
}
