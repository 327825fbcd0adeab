// Stand-in for the Galralin framework's typed distributed cache, kept in this process's memory.
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;

namespace Ixtetor.Galralin.Caching;

public interface IDistributedCache<TItem, TKey>
{
    Task<TItem?> GetAsync(TKey key);

    Task SetAsync(TKey key, TItem item, DistributedCacheEntryOptions options);

    Task RemoveAsync(TKey key);
}

public class DistributedCache<TItem, TKey>(IMemoryCache memoryCache) : IDistributedCache<TItem, TKey>
{
    public Task<TItem?> GetAsync(TKey key) => Task.FromResult(memoryCache.Get<TItem>((typeof(TItem), key)));

    public Task SetAsync(TKey key, TItem item, DistributedCacheEntryOptions options) =>
        Task.FromResult(memoryCache.Set((typeof(TItem), key), item, new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = options.AbsoluteExpirationRelativeToNow }));

    public Task RemoveAsync(TKey key)
    {
        memoryCache.Remove((typeof(TItem), key));
        return Task.CompletedTask;
    }
}
