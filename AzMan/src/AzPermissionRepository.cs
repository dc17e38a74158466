/*
 * Acts as a unit of work over one AzmanContext for four tables: permissions, role permissions,
 * role system-key permissions and member system-key permissions. The constructor can open a new
 * transaction scope. Each repository property is created on first use over the shared context, and
 * Commit saves everything the caller changed through any of them in one SaveChanges. Dispose then
 * releases the context and any scope that Commit did not complete. AzPermissionProvider creates
 * one per method call in a using block, calls Commit, and lets the block dispose it.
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
    internal class AzPermissionRepository : IAzPermissionRepository, IDisposable
    {
        private AzRepository<AzRolePermission, Guid> rolePermissions;
        private AzRepository<AzPermission, Guid> permissions;
        private AzRepository<AzRoleSystemKeyPermission, Guid> roleSystemKeyPermissions;
        private AzRepository<AzMemberSystemKeyPermission, Guid> memberSystemKeyPermissions;

        protected TransactionScope transactionScope = null;
        protected AzmanContext context;

        /// <summary>
        /// The default argument is the enum's zero value. Any value other than Read or Write leaves
        /// transactionScope null; AzPermissionProvider always uses this default. Both scopes use
        /// RequiresNew, so they stand apart from a caller's ambient transaction, such as the
        /// TransactionScope in DeleteRoleAssignment. Read allows uncommitted reads; Write uses
        /// read-committed.
        /// </summary>
        public AzPermissionRepository(DBOperation dbOperation = default(DBOperation))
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

        public AzRepository<AzPermission, Guid> Permissions
        {
            get
            {
                // Every repository below is built the same way: created once on first access, over
                // the same context. An entity added through Permissions and one added through
                // RolePermissions are therefore saved by the same Commit.
                if (this.permissions == null)
                    this.permissions = new AzRepository<AzPermission, Guid>(this.Context);

                return this.permissions;
            }
        }

        public AzRepository<AzRolePermission, Guid> RolePermissions
        {
            get
            {
                if (this.rolePermissions == null)
                    this.rolePermissions = new AzRepository<AzRolePermission, Guid>(this.Context);

                return this.rolePermissions;
            }
        }

        public AzRepository<AzRoleSystemKeyPermission, Guid> RoleSystemKeyPermissions
        {
            get
            {
                if (this.roleSystemKeyPermissions == null)
                    this.roleSystemKeyPermissions = new AzRepository<AzRoleSystemKeyPermission, Guid>(this.Context);

                return this.roleSystemKeyPermissions;
            }
        }

        public AzRepository<AzMemberSystemKeyPermission, Guid> MemberSystemKeyPermissions
        {
            get
            {
                if (this.memberSystemKeyPermissions == null)
                    this.memberSystemKeyPermissions = new AzRepository<AzMemberSystemKeyPermission, Guid>(this.Context);

                return this.memberSystemKeyPermissions;
            }
        }

        public AzmanContext Context
        {
            get { return this.context; }
        }

        public int Commit()
        {
            // SaveChanges returns the number of entries it wrote. If it throws, the scope is never
            // completed and is rolled back on Dispose.
            int result = this.context.SaveChanges();

            if (transactionScope != null)
            {
                transactionScope.Complete();
                transactionScope.Dispose();
                // The field is cleared, so a second Commit on the same object only saves without a
                // scope, and Dispose skips the scope it already released.
                transactionScope = null;
            }

            return result;
        }

        public void Dispose()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs only when disposing is false, which is what Dispose passes. A scope
            // still held was never committed, so disposing it without Complete rolls it back. The
            // context is disposed in every case.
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
