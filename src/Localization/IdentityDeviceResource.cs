/*
 * Empty class with no members; only its type can be used.
 */
namespace Ixtetor.Galralin.IdentityDevice.Localization;

public class IdentityDeviceResource;
