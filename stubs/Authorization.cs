// Stand-in for the Galralin framework's authorization failure.
namespace Ixtetor.Galralin.Authorization;

public class GalralinAuthorizationException(string message) : Exception(message);
