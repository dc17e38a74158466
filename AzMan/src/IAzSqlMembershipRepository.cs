/*
 * Declares a disposable internal contract exposing an AzmanContext, Commit, and Guid-keyed
 * repositories for global lookups and users.
 */
using AzMan.EntityModel;
using System;

namespace AzMan
{
    internal interface IAzSqlMembershipRepository: IDisposable
    {
        AzmanContext Context { get; }
        Int32 Commit();

        AzRepository<AzGlobalLookup, Guid> GlobalLookup { get; }
        AzRepository<AzUser, Guid> Users { get; }
    }
}
