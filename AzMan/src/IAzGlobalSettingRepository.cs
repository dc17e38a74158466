using AzMan.EntityModel;
using System;

namespace AzMan
{
    /// <summary>
    /// An Api repository for azman
    /// </summary>
    interface IAzGlobalSettingRepository : IDisposable
    {
        AzmanContext Context { get; }
        /// <summary>
        /// Returns the number of affected entries, as the Context's save does.
        /// </summary>
        int Commit();

        AzRepository<AzGlobalLookup, Guid> GlobalLookups { get; }
    }

}
