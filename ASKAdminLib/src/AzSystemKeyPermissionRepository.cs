using System;
using System.Transactions;
using AzMan.EntityModel;

namespace ASKAdminLib
{
    /// <summary>
    /// This class defines the routines defined for SystemKeyPermission repository.
    /// It defines all the actual routines that interact with the database.
    /// </summary>
    public class AzSystemKeyPermissionRepository : IAzSystemKeyPermissionRepository, IDisposable
    {
        private AzRepository<AzAccessLevel, Guid> accessLevels;
        private AzRepository<AzSystemKeyPermission, Guid> systemKeyPermissions;
        private AzRepository<AzMemberSystemKeyPermission, Guid> memberSystemKeyPermissions;

        /// <summary>
        /// Null once Commit or Dispose has run.
        /// </summary>
        public TransactionScope TransactionScope
        {
            get
            {
                return transactionScope;
            }
        }

        protected TransactionScope transactionScope;

        /// <summary>
        /// Used to return AccessLevels
        /// </summary>
        public AzRepository<AzAccessLevel, Guid> AccessLevels
        {
            get
            {
                if (accessLevels == null)
                {
                    accessLevels = new AzRepository<AzAccessLevel, Guid>(Context);
                }
                return accessLevels;
            }
        }
        /// <summary>
        /// Used to return SystemKeyPermissions
        /// </summary>
        public AzRepository<AzSystemKeyPermission, Guid> SystemKeyPermissions
        {
            get
            {
                if (systemKeyPermissions == null)
                {
                    systemKeyPermissions = new AzRepository<AzSystemKeyPermission, Guid>(Context);
                }
                return systemKeyPermissions;
            }
        }
        /// <summary>
        /// Used to return MemberSystemKeyPermissions
        /// </summary>
        public AzRepository<AzMemberSystemKeyPermission, Guid> MemberSystemKeyPermissions
        {
            get
            {
                if (memberSystemKeyPermissions == null)
                {
                    memberSystemKeyPermissions = new AzRepository<AzMemberSystemKeyPermission, Guid>(Context);
                }
                return memberSystemKeyPermissions;
            }
        }

        protected AzmanContext context;
        /// <summary>
        /// Used to return actual AzmanContext of the Entities
        /// </summary>
        public AzmanContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Constructor that accepts a DBOperation, defaults to ReadWrite
        /// </summary>
        /// <param name="dbOperation"></param>
        public AzSystemKeyPermissionRepository(DBOperation dbOperation = DBOperation.ReadWrite)
        {
            // ReadOnly reads uncommitted data; ReadWrite uses read committed and ReadWriteSerializable
            // serializable. Each starts a new transaction apart from any caller's.
            switch (dbOperation)
            {
                case DBOperation.ReadOnly:
                    this.transactionScope = new System.Transactions.TransactionScope(
                        System.Transactions.TransactionScopeOption.RequiresNew,
                        new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted });
                    break;
                case DBOperation.ReadWrite:
                    this.transactionScope = new System.Transactions.TransactionScope(
                        System.Transactions.TransactionScopeOption.RequiresNew,
                        new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
                    break;
                case DBOperation.ReadWriteSerializable:
                    this.transactionScope = new System.Transactions.TransactionScope(
                        System.Transactions.TransactionScopeOption.RequiresNew,
                        new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.Serializable });
                    break;
            }

            // The context is created after the scope so its connection enlists in that
            // transaction.
            this.context = new AzmanContext();
        }

        /// <summary>
        /// Used to commit all changes in the repository and returns how many records were affected
        /// If an transactionScope exists, it then completes and disposes of the transactionScope
        /// </summary>
        /// <returns></returns>
        public int Commit()
        {
            int returnVal = this.context.SaveChanges();

            if (this.transactionScope != null)
            {
                this.transactionScope.Complete();
                this.transactionScope.Dispose();
                // Cleared so a second Commit or a later Dispose does not touch a disposed scope.
                this.transactionScope = null;
            }

            return returnVal;
        }

        public void Dispose()
        {
            Dispose(false);
        }


        /// <summary>
        /// Only the false path does any work, and the public Dispose always passes false.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposing)
            {
                if (this.transactionScope != null)
                {
                    // Disposing a scope that was never completed rolls back its transaction.
                    this.transactionScope.Dispose();
                    this.transactionScope = null;
                }
                this.context.Dispose();
            }
        }
    }
}
