// Stand-in for the Galralin framework's auditing: no audit scope is ever active here.
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Auditing;

public interface IAuditingManager
{
    IAuditLogScope? Current { get; }
}

public interface IAuditLogScope
{
    AuditLogInfo Log { get; }
}

public class AuditLogInfo
{
    public List<string> Comments { get; } = [];
}

public class AuditingManager : IAuditingManager, ISingletonDependency
{
    public IAuditLogScope? Current => null;
}
