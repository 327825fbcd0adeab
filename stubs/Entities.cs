// Stand-in for the Galralin framework's domain basics: entities, their errors and queries.
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Domain.Entities;

public class BusinessException(string code, string message) : Exception(message)
{
    public string Code => code;
}

public class EntityNotFoundException(Type entityType) : Exception($"There is no such {entityType.Name}.");

public abstract class AggregateRoot
{
    public Guid Id { get; set; } = Guid.NewGuid();

    public string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
}

public class AsyncQueryableExecuter : ISingletonDependency
{
    public Task<T?> SingleOrDefaultAsync<T>(IQueryable<T> queryable) => Task.FromResult(queryable.SingleOrDefault());
}
