/*
 * Acts as a unit of work for global lookup records over one AzmanContext. The constructor can open
 * a new transaction scope for reads or writes. Changes go through GlobalLookups, Commit saves them
 * and completes the scope, and Dispose releases whatever is left. Callers are expected to call
 * Commit before Dispose, or the scope is dropped without being completed.
 */
namespace AzMan
{
    using AzMan.EntityModel;
    using System;
    using System.Transactions;

    /// <summary>
    /// Taken from RepositoryBase class.
    /// </summary>

    /* 
     * Allow multiple calls to the repository methods without committing.
     * The repositories are instantiated per method call from a base provider class.  
     * However, 'Dispose' is not called if a method call occurs > once before calling 'Commit'.
     */

    internal class AzGlobalSettingRepository : IAzGlobalSettingRepository, IDisposable
    { 
        private AzRepository<AzGlobalLookup, Guid> globalLookups;
        protected TransactionScope transactionScope = null;
        protected AzmanContext context;

        /// <summary>
        /// The default argument is the enum's zero value. Any value other than Read or Write leaves
        /// transactionScope null. Both scopes use RequiresNew, so they ignore any caller's ambient
        /// transaction. Read allows uncommitted reads; Write uses read-committed.
        /// </summary>
        public AzGlobalSettingRepository(DBOperation dbOperation = default(DBOperation))
        {
            switch (dbOperation)
            {
                case DBOperation.Read:
                    this.transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew,
                        new TransactionOptions() { IsolationLevel = IsolationLevel.ReadUncommitted });
                    break;
                case DBOperation.Write:
                    this.transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew,
                        new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted });
                    break;
            }

            // The context is created after the scope, while that scope is ambient.
            this.context = new AzmanContext();
        }

        public TransactionScope TransactionScope => this.transactionScope;

        public AzRepository<AzGlobalLookup, Guid> GlobalLookups
        {
            get
            {
                // The repository is created on first access and shares this context, so one
                // SaveChanges in Commit writes its changes.
                if (this.globalLookups == null)
                    this.globalLookups = new AzRepository<AzGlobalLookup, Guid>(this.Context);
                return this.globalLookups;
            }
        }

        public AzmanContext Context
        {
            get { return this.context; }
        }

        public int Commit()
        {
            // If SaveChanges throws, the scope is never completed, and Dispose later rolls it
            // back.
            int result = this.context.SaveChanges();

            if(transactionScope != null)
            {
                transactionScope.Complete();
                transactionScope.Dispose();
                // The field is cleared so that a later Commit only saves and Dispose does not
                // touch the finished scope.
                transactionScope = null;
            }

            return result;
        }

        public void Dispose()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// All cleanup runs only when disposing is false, which is what Dispose passes. A scope
        /// still held here was never committed, so disposing it without Complete rolls it back. The
        /// context is disposed either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposing)
            {
                if (transactionScope != null)
                {
                    transactionScope.Dispose();
                    transactionScope = null;
                }
                    
                this.context.Dispose();
            }
        }
    }
}
