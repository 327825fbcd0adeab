// Stand-in for the Galralin framework's AutoMapper module, handing on to AutoMapper itself.
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.AutoMapper;

public class GalralinAutoMapperModule : GalralinModule;

public class GalralinAutoMapperOptions
{
    public bool Validate { get; private set; }

    /// <summary>
    /// Stub ignores TModule and only keeps validate; the framework registers that module's maps.
    /// </summary>
    public void AddMaps<TModule>(bool validate = false) => Validate |= validate;
}

public static class GalralinAutoMapperServiceCollectionExtensions
{
    public static IServiceCollection AddAutoMapperObjectMapper<TModule>(this IServiceCollection services) => services.AddAutoMapper(typeof(TModule).Assembly);
}
