/*
 * Declares no members; an implementing dependency class is also registered under it.
 */
namespace Ixtetor.Galralin.IdentityDevice;

public interface ICurrentDevice;
