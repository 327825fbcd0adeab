// Stand-in for Apple's push notification service: prints each push instead of sending it.
using Ixtetor.Galralin.Modularity;

namespace Apns;

public class ApnSender : ISingletonDependency
{
    public Task SendAsync(string? token, string message) => Console.Out.WriteLineAsync($"push to {token}: {message}");
}
