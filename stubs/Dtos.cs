// Stand-in for the Galralin framework's paged result.
namespace Ixtetor.Galralin.Application.Dtos;

public class PagedResultDto<T>
{
    public long TotalCount { get; set; }

    public IReadOnlyList<T> Items { get; set; } = [];
}
