/*
 * Adds no configuration of its own; it keeps the empty inherited ConfigureServices.
 */
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.IdentityDevice;

public class IdentityDeviceDomainModule : GalralinModule;
