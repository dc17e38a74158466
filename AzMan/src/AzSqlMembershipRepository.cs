/*
 * Unit of work over one AzmanContext that exposes lazily created repositories for global lookups
 * and users, with an optional own TransactionScope chosen by DBOperation. Commit saves through the
 * context, then completes and releases that scope. Dispose releases any scope still open, which
 * rolls back its work, and then the context. Callers are expected to create an instance, work
 * through the repositories, Commit, and then dispose it.
 */
using System;
using System.Data.Entity;
using System.Transactions;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data;
using System.Linq.Expressions;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core;
using System.Data.Common;
using Microsoft.CSharp;
using AzMan.EntityModel;

namespace AzMan
{
    internal class AzSqlMembershipRepository : IAzSqlMembershipRepository, IDisposable
    {
        /// <summary>Manages the database transaction scope. Used only for write operations</summary>
        protected TransactionScope transactionScope;
        /// <summary>Database context is created using ASP.NET membership connection string</summary>
        protected AzmanContext context;
        private AzRepository<AzGlobalLookup, Guid> globalLookup;
        private AzRepository<AzUser, Guid> users;

        /// <summary>
        /// Write, the default, creates no scope, so Commit only calls SaveChanges. The other two
        /// modes use RequiresNew and so never join a transaction the caller already has open.
        /// </summary>
        internal AzSqlMembershipRepository( DBOperation dbOperation = DBOperation.Write )
        {
            switch ( dbOperation )
            {
                case DBOperation.DirtyRead:
                    // ReadUncommitted lets reads see rows that other transactions have not yet
                    // committed.
                    this.transactionScope = new TransactionScope( TransactionScopeOption.RequiresNew, new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted } );
                    break;
                case DBOperation.SinglePhaseWrite:
                    this.transactionScope = new TransactionScope( TransactionScopeOption.RequiresNew, new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted } );
                    break;
                case DBOperation.Write:

                    break;

            }
            // The context is created after the scope is ambient, so connections it opens while the
            // scope is active enlist in it.
            this.context = new AzmanContext();
        }

        internal TransactionScope TransactionScope
        {
            get
            {
                return transactionScope;
            }
        }
        public AzRepository<AzGlobalLookup, Guid> GlobalLookup
        {
            get
            {
                // Both repositories are built on the same Context, so a single Commit saves
                // changes made through either one.
                if ( this.globalLookup == null )
                {
                    this.globalLookup = new AzRepository<AzGlobalLookup, Guid>( Context );
                }
                return this.globalLookup;
            }
        }
        public AzRepository<AzUser, Guid> Users
        {
            get
            {
                if ( this.users == null )
                {
                    this.users = new AzRepository<AzUser, Guid>( Context );
                }
                return this.users;
            }
        }

        public AzmanContext Context
        {
            get { return this.context; }
        }

        /// <summary>
        /// Saves data to database
        /// </summary>
        /// <returns></returns>
        public int Commit()
        {
            // If SaveChanges throws, the scope is never completed, and disposing it rolls the work
            // back. After a successful commit the scope is null, so a second Commit only saves,
            // with no transaction of its own.
            int retVal = context.SaveChanges();
            // If any write operations were performed, they need to be committed
            if ( this.transactionScope != null )
            {
                this.transactionScope.Complete();
                this.transactionScope.Dispose();
                this.transactionScope = null;
            }
            return retVal;
        }


        public void Dispose()
        {
            // Passes false, and cleanup below runs only when disposing is false, so this call does
            // release the scope and the context.
            Dispose( false );
        }

        protected virtual void Dispose( bool disposing )
        {
            if ( !disposing )
            {
                if ( this.transactionScope != null )
                {
                    // A scope disposed here without Complete rolls back everything enlisted in it.
                    this.transactionScope.Dispose();
                    this.transactionScope = null;
                }
                context.Dispose();
            }
        }
    }
}
