/*
 * Entity Framework 6 context that exposes a set for each entity class in this model and declares
 * their relationships in code. All nine relationships are one-to-many and optional. Each is bound
 * to a nullable Guid foreign key property already declared on the dependent class. Repositories
 * reach the sets through context.Set, so each entity class needs a mapped set or configuration
 * here.
 */
using System.Data.Entity;

namespace AzMan.EntityModel
{
    public class AzmanContext : DbContext
    {
        /// <summary>
        /// The name= form makes EF look up a connection string called AzmanContext in configuration
        /// instead of building one by convention.
        /// </summary>
        public AzmanContext()
            : base("name=AzmanContext")
        {
        }

        public virtual DbSet<aspnet_Roles> aspnet_Roles { get; set; }
        public virtual DbSet<aspnet_Users> aspnet_Users { get; set; }
        public virtual DbSet<AzAccessLevel> AzAccessLevels { get; set; }
        public virtual DbSet<AzGlobalLookup> AzGlobalLookups { get; set; }
        public virtual DbSet<AzMemberSystemKeyPermission> AzMemberSystemKeyPermissions { get; set; }
        public virtual DbSet<AzPermission> AzPermissions { get; set; }
        public virtual DbSet<AzRole> AzRoles { get; set; }
        public virtual DbSet<AzRolePermission> AzRolePermissions { get; set; }
        public virtual DbSet<AzRoleSystemKeyPermission> AzRoleSystemKeyPermissions { get; set; }
        public virtual DbSet<AzSystemKeyPermission> AzSystemKeyPermissions { get; set; }
        public virtual DbSet<AzUser> AzUsers { get; set; }

        /// <summary>
        /// Optional relationships let dependents have a null foreign key, which matches their
        /// Nullable&lt;Guid&gt; properties.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Role ownership: an AzRole points to its ASP.NET role through Owner_RoleId.
            modelBuilder.Entity<aspnet_Roles>()
                .HasMany(e => e.AzRoles)
                .WithOptional(e => e.aspnet_Roles)
                .HasForeignKey(e => e.Owner_RoleId);

            // Two dependents of aspnet_Roles use a property named Role_ID. Each is configured here
            // separately.
            modelBuilder.Entity<aspnet_Roles>()
                .HasMany(e => e.AzRolePermissions)
                .WithOptional(e => e.aspnet_Roles)
                .HasForeignKey(e => e.Role_ID);

            modelBuilder.Entity<aspnet_Roles>()
                .HasMany(e => e.AzRoleSystemKeyPermissions)
                .WithOptional(e => e.aspnet_Roles)
                .HasForeignKey(e => e.Role_ID);

            // Both user-side relationships use a property named Owner_UserId, one on member key
            // links and one on AzUser.
            modelBuilder.Entity<aspnet_Users>()
                .HasMany(e => e.AzMemberSystemKeyPermissions)
                .WithOptional(e => e.aspnet_Users)
                .HasForeignKey(e => e.Owner_UserId);

            modelBuilder.Entity<aspnet_Users>()
                .HasMany(e => e.AzUsers)
                .WithOptional(e => e.aspnet_Users)
                .HasForeignKey(e => e.Owner_UserId);

            // Access levels are principals for key permissions through AccessLevel_ID. The reverse
            // collection is AzAccessLevel.AzSystemKeyPermissions.
            modelBuilder.Entity<AzAccessLevel>()
                .HasMany(e => e.AzSystemKeyPermissions)
                .WithOptional(e => e.AzAccessLevel)
                .HasForeignKey(e => e.AccessLevel_ID);

            modelBuilder.Entity<AzPermission>()
                .HasMany(e => e.AzRolePermissions)
                .WithOptional(e => e.AzPermission)
                .HasForeignKey(e => e.Permission_ID);

            // A system key permission is principal for both the member and role link rows, each
            // through its own SystemKey_ID.
            modelBuilder.Entity<AzSystemKeyPermission>()
                .HasMany(e => e.AzMemberSystemKeyPermissions)
                .WithOptional(e => e.AzSystemKeyPermission)
                .HasForeignKey(e => e.SystemKey_ID);

            modelBuilder.Entity<AzSystemKeyPermission>()
                .HasMany(e => e.AzRoleSystemKeyPermissions)
                .WithOptional(e => e.AzSystemKeyPermission)
                .HasForeignKey(e => e.SystemKey_ID);
        }
    }
}
