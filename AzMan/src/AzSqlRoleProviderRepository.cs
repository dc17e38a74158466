using AzMan.EntityModel;
using System;
using System.Transactions;

namespace AzMan
{
    /// <summary>
    /// Provides a class for implementation of the Repository Pattern for the azman database using Sql Server.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    internal class AzSqlRoleProviderRepository : IAzSqlRoleProviderRepository, IDisposable
    {
        /// <summary>
        /// The roles
        /// </summary>
        AzRepository<AzRole, Guid> roles;

        /// <summary>
        /// The transaction scope
        /// </summary>
        protected TransactionScope transactionScope = null;

        /// <summary>
        /// The context
        /// </summary>
        protected AzmanContext context;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzSqlRoleProviderRepository" /> class.
        /// </summary>
        /// <param name="dbOperation">The database operation.</param>
        public AzSqlRoleProviderRepository(DBOperation dbOperation = DBOperation.ReadWrite)
        {
            // The two read modes open a new transaction at the requested isolation level;
            // ReadWrite opens none and joins whatever ambient transaction is already active.
            switch (dbOperation)
            {
                case DBOperation.ReadUncommitted:
                    // RequiresNew keeps this scope out of any caller transaction, so its reads do
                    // not join the caller's work.
                    transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew,
                                                                new TransactionOptions()
                                                                {
                                                                    IsolationLevel = IsolationLevel.ReadUncommitted
                                                                });
                    break;
                case DBOperation.ReadCommitted:
                    transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew,
                                                                new TransactionOptions()
                                                                {
                                                                    IsolationLevel = IsolationLevel.ReadCommitted
                                                                });
                    break;
                case DBOperation.ReadWrite:
                    break;
                default:
                    break;
            }

            // The context is created after the scope, so connections it opens enlist in the new
            // transaction.
            context = new AzmanContext();


        }

        /// <summary>
        /// Gets the transaction scope.
        /// </summary>
        /// <value>
        /// The transaction scope.
        /// </value>
        public TransactionScope TransactionScope
        {
            get
            {
                return transactionScope;
            }
        }


        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        public AzRepository<AzRole, Guid> Roles
        {
            get
            {
                if (roles == null)
                {
                    roles = new AzRepository<AzRole, Guid>(Context);
                }
                return roles;
            }
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public AzmanContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Commits this instance.
        /// </summary>
        /// <returns></returns>
        public int Commit()
        {
            // The scope is completed and released only after SaveChanges succeeds; if saving
            // throws, the scope stays open and Dispose rolls it back.
            int result = context.SaveChanges();

            if (transactionScope != null)
            {
                transactionScope.Complete();
                transactionScope.Dispose();
                // Clearing the field means later commits only save changes, and Dispose does not
                // release the scope twice.
                transactionScope = null;
            }

            return result;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // Passes false, and only the false branch releases anything, so this call releases
            // both the scope and the context.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True, to release both managed and unmanaged resources; false, to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                if (transactionScope != null)
                {
                    // The scope is released before the context; a scope still uncompleted here
                    // rolls back.
                    transactionScope.Dispose();
                    transactionScope = null;
                }

                context.Dispose();
            }
        }
    }
}
