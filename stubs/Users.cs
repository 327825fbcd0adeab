// Stand-in for the Galralin framework's current user, read from the caller's claims.
using System.Security.Claims;
using Ixtetor.Galralin.Authorization;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Users;

public class CurrentUser : ISingletonDependency
{
    public ClaimsPrincipal? Principal { get; set; }

    public string? FindClaimValue(string claimType) => Principal?.FindFirst(claimType)?.Value;

    public Guid GetId() => Guid.TryParse(FindClaimValue(ClaimTypes.NameIdentifier), out var id) ? id : throw new GalralinAuthorizationException("No user is signed in.");
}
