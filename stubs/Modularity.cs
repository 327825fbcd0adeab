// Stand-in for the Galralin framework's modules: registers a module's classes and starts it.
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Ixtetor.Galralin.AutoMapper;

namespace Ixtetor.Galralin.Modularity;

public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
{
    public Type[] DependedTypes => dependedTypes;
}

public record ServiceConfigurationContext(IServiceCollection Services);

public abstract class GalralinModule
{
    internal IServiceCollection Services = null!;

    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }

    protected void Configure<TOptions>(Action<TOptions> configureOptions) where TOptions : class => Services.Configure(configureOptions);
}

public interface ITransientDependency;

public interface ISingletonDependency : ITransientDependency;

public class LazyServiceProvider(IServiceProvider serviceProvider) : IServiceProvider
{
    public object? GetService(Type serviceType) => serviceProvider.GetService(serviceType);

    public T LazyGetRequiredService<T>() where T : notnull => serviceProvider.GetRequiredService<T>();
}

public static class GalralinApplication
{
    public static IServiceProvider Create<TModule>() where TModule : GalralinModule
    {
        var services = new ServiceCollection().AddTransient<LazyServiceProvider>();
        var types = typeof(TModule).Assembly.GetTypes().Where(x => !x.IsAbstract && !x.ContainsGenericParameters).ToList();
        foreach (var type in types.Where(typeof(ITransientDependency).IsAssignableFrom))
        {
            var lifetime = typeof(ISingletonDependency).IsAssignableFrom(type) ? ServiceLifetime.Singleton : ServiceLifetime.Transient;
            services.Add(new ServiceDescriptor(type, provider =>
            {
                var service = ActivatorUtilities.CreateInstance(provider, type);
                type.GetProperty(nameof(LazyServiceProvider))?.SetValue(service, provider.GetRequiredService<LazyServiceProvider>());
                return service;
            }, lifetime));
            foreach (var contract in type.GetInterfaces().Where(x => !x.IsAssignableTo(typeof(ITransientDependency))))
            {
                services.Add(new ServiceDescriptor(contract, provider => provider.GetRequiredService(type), lifetime));
            }
        }

        foreach (var module in types.Where(typeof(GalralinModule).IsAssignableFrom).Select(x => (GalralinModule)Activator.CreateInstance(x)!))
        {
            module.Services = services;
            module.ConfigureServices(new ServiceConfigurationContext(services));
        }

        var serviceProvider = services.BuildServiceProvider();
        if (serviceProvider.GetRequiredService<IOptions<GalralinAutoMapperOptions>>().Value.Validate)
        {
            serviceProvider.GetRequiredService<IMapper>().ConfigurationProvider.AssertConfigurationIsValid();
        }

        return serviceProvider;
    }
}
