// Stand-in for the Galralin framework's streamed file content.
namespace Ixtetor.Galralin.Content;

public interface IRemoteStreamContent
{
    string? FileName { get; }

    Stream GetStream();
}

public class RemoteStreamContent(Stream stream, string? fileName, string contentType) : IRemoteStreamContent
{
    public string? FileName => fileName;

    public string ContentType => contentType;

    public Stream GetStream() => stream;
}
