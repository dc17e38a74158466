/*
 * Declares a disposable internal contract exposing an AzmanContext, Commit, and a Guid-keyed role
 * repository.
 */
using AzMan.EntityModel;
using System;

namespace AzMan
{
    internal interface IAzSqlRoleProviderRepository : IDisposable
    {
        AzmanContext Context { get; }
        Int32 Commit();

        AzRepository<AzRole, Guid> Roles { get; }
    }
}
