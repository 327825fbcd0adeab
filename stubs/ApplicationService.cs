// Stand-in for the Galralin framework's application service base.
using AutoMapper;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;

namespace Ixtetor.Galralin.Application.Services;

public abstract class ApplicationService : ITransientDependency
{
    public LazyServiceProvider LazyServiceProvider { get; set; } = null!;

    protected Type? LocalizationResource { get; set; }

    protected Type? ObjectMapperContext { get; set; }

    protected CurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<CurrentUser>();

    protected IMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IMapper>();

    protected AsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<AsyncQueryableExecuter>();
}
