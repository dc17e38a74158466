/*
 * Wraps the ASP.NET SqlRoleProvider configured as Roles.Provider and pairs each role it stores
 * with a custom AzRole record holding a type, a description and timestamps, reached through
 * AzSqlRoleProviderRepository. Creating and deleting a role touch both stores inside one
 * TransactionScope, so the two stay matched or roll back together. Listing methods take role names
 * from SqlRoleProvider and enrich each one from the custom store through GetExtendedRoleList.
 * Membership methods hand single names to SqlRoleProvider's batch calls and turn its exceptions
 * into ones carrying resource messages. An instance can only exist when the configured role
 * provider is a SqlRoleProvider.
 */
using System;
using System.Configuration.Provider;
using System.Collections.Specialized;
using System.Web.Security;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Collections.Generic;
using Pritatro.CommonCPS.ResourceRepository;
using System.Transactions;
using System.Linq;
using Microsoft.CSharp;
using AzMan.EntityModel;


namespace AzMan
{
    /// <summary>
    /// Class used to implement role management functions
    /// </summary>
    public class AzRoleProvider : AzProviderBase, IAzRoleProvider
    {
        #region Private Variables

        /// <summary>
        /// Taken from Roles.Provider in the constructor; role names and user memberships live only
        /// here, and the custom store adds extra data keyed by these names.
        /// </summary>
        SqlRoleProvider roleProvider;
        /// <summary>
        /// Fallbacks that Initialize uses when the configuration gives no provider name or
        /// description.
        /// </summary>
        readonly string DefaultProviderName = "RM Role Provider";
        readonly string DefaultProviderDescription = "RM Authorization Manager Role Provider";
       
        #endregion Private variables

        #region Constructors

        public AzRoleProvider()
        {
            // A null provider or any other provider type fails construction, so every later call
            // can use roleProvider without checking it.
            if ( Roles.Provider != null && Roles.Provider is SqlRoleProvider )
            {
                this.roleProvider = (SqlRoleProvider)Roles.Provider;
            }
            else
            {
                throw new Exception( Resources.No_RoleProvider_Configured );
            }
        }

        #endregion Constructors

        #region Base Class Overrides

        /// <summary>
        /// Fills in the name and description defaults before the base class reads them; a null
        /// config throws at once.
        /// </summary>
        public override void Initialize( string name, NameValueCollection config )
        {
            if ( config == null )
            {
                throw new ArgumentNullException( "config" );
            }

            // Set default name
            if ( string.IsNullOrEmpty( name ) )
            {
                name = this.DefaultProviderName;
            }

            // Set default description
            if ( string.IsNullOrEmpty( config["description"] ) )
            {
                // Remove comes first because NameValueCollection.Add appends to an existing key
                // instead of replacing it, so an existing empty description plus Add would read
                // back as "," followed by the default text.
                config.Remove( "description" );
                config.Add( "description", this.DefaultProviderDescription );
            }

            // Call the base class implementation.
            base.Initialize( name, config );
        }

        #endregion Base Class Overrides

        #region IAzRoleProvider Implementation

        #region IAzRoleProvider Members

        /// <summary>
        /// Rejects an empty name and refuses a name SqlRoleProvider already has with
        /// InvalidOperationException; otherwise it creates the SQL role and then the AzRole linked
        /// to it.
        /// </summary>
        public void CreateRole( string roleName, string description, RoleType type )
        {
            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }
            try
            {
                // Check if entry with same name already exist.
                if ( this.roleProvider.RoleExists( roleName ) == false )
                {
                    // Create the Azman item in a transaction scope
                    TransactionScope txScope = new TransactionScope();
                    // Complete is reached only after both inserts succeed; any exception before it
                    // leaves the scope uncompleted, so work enlisted in it rolls back when the
                    // using block disposes it.
                    using ( txScope )
                    {
                        // Create role if it does not exist
                        roleProvider.CreateRole( roleName );

                        // Use temporary connection to find GUID for role name
                        // No direct support is available in SqlRoleProvider to find it, unlike the UserProvider
                        using ( AzSqlRoleProviderRepository repository = new AzSqlRoleProviderRepository() )
                        {
                            AzRole newRole = new AzRole();
                            // This lookup runs after roleProvider.CreateRole so the aspnet_Roles
                            // row just written can be found by name and linked to the new record.
                            aspnet_Roles role = repository.Context.aspnet_Roles.Where( p => p.RoleName == roleName).FirstOrDefault();
                            // The AzRole gets its own new GUID key, separate from the aspnet role
                            // id; both timestamps come from DateTime.UtcNow.
                            newRole.ID = Guid.NewGuid();
                            newRole.aspnet_Roles = role;
                            // RoleType is stored as an int and cast back to RoleType when
                            // summaries are built.
                            newRole.Type = (int)type;
                            newRole.Description = description;
                            newRole.CreationDate = DateTime.UtcNow;
                            newRole.LastModifiedDate = DateTime.UtcNow;
                            repository.Roles.Add( newRole );
                            repository.Commit();
                        }

                        // Set transaction for successfull completion.
                        txScope.Complete();
                    }
                }
                else
                {
                    // Entry for same name exists already, so throw.
                    throw new InvalidOperationException( InvalidOpException.RoleNameExist.ToString() );
                }
            }
            catch ( InvalidOperationException )
            {
                // Rethrown as is so that the duplicate-name case keeps its type and is not
                // swallowed by the general wrapper below.
                throw;
            }
            catch ( Exception exp )
            {
                // Any other failure becomes a plain Exception whose message is the resource text
                // followed by the original message; the original is not attached as an inner
                // exception.
                throw new Exception( Resources.Could_not_add_role_to_store + exp.Message );
            }
        }

        /// <summary>
        /// Returns false with no changes when SqlRoleProvider has no such role; otherwise it
        /// removes the custom record first and then the SQL role, both in one scope.
        /// </summary>
        public bool DeleteRole( string roleName, bool throwOnPopulatedRole )
        {
            bool isDeleted = false;

            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }

            if ( roleProvider.RoleExists( roleName ) == true )
            {
                // Delete the Azman item in a transaction scope
                TransactionScope txScope = new TransactionScope();
                using ( txScope )
                {
                    // Retrieve and Remove role
                    using ( AzSqlRoleProviderRepository repository = new AzSqlRoleProviderRepository() )
                    {
                        // Custom records are found by role name through the aspnet_Roles
                        // navigation, sorted by ID descending; if several match, the first in that
                        // order is used.
                        AzRole existingRoleInfo = repository.Roles.GetAll( p => p.aspnet_Roles.RoleName == roleName, x => x.ID, SortOrder.Descending ).FirstOrDefault();
                        if ( existingRoleInfo == null )
                        {
                            // Throwing here leaves the scope uncompleted, so nothing is deleted
                            // from either store.
                            throw new ProviderException( Resources.Role_not_found );
                        }

                        repository.Roles.Remove( existingRoleInfo );

                        repository.Commit();

                        // Delete Role only if role info is deleted from custom role info repository. This is required to handle the case where 
                        // entry in custom role table exists but actual role does not and provider will give error when trying to delete non-existent role.
                        isDeleted = roleProvider.DeleteRole( roleName, throwOnPopulatedRole );
                    }

                    // When SqlRoleProvider reports that it did not delete, the scope is not
                    // completed; the custom-record removal enlisted in it rolls back and the
                    // method returns false.
                    if ( isDeleted )
                    {
                        // Set transaction for successfull completion.
                        txScope.Complete();
                    }
                }
            }

            return isDeleted;
        }

        /// <summary>
        /// Does nothing when no custom record matches. It runs without a TransactionScope, and a
        /// null description is stored as given.
        /// </summary>
        public void UpdateRoleDescription( string roleName, string description )
        {
            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }

            // Update the description.
            using ( AzSqlRoleProviderRepository repository = new AzSqlRoleProviderRepository() )
            {
                AzRole existingRole = repository.Roles.GetAll( p => p.aspnet_Roles.RoleName == roleName, x => x.ID, SortOrder.Descending ).FirstOrDefault();
                if ( existingRole != null )
                {
                    existingRole.Description = description;
                    repository.Roles.Update( existingRole );
                    repository.Commit();
                }
            }
        }

        #endregion IAzRoleProvider Members

        #region Role Retrieval

        /// <summary>
        /// Returns an empty list when no roles exist; a ProviderException from the SQL provider
        /// reaches the caller unchanged.
        /// </summary>
        public List<AzRoleSummary> GetAllRoles()
        {
            List<AzRoleSummary> roleSummaryList = new List<AzRoleSummary>();
            string[] roleNames = null;
            try
            {
                roleNames = roleProvider.GetAllRoles();
            }
            catch ( ProviderException )
            {
                throw;
            }

            if ( roleNames != null && roleNames.Length != 0 )
            {
                // GetExtendedRoleList throws if any name lacks a custom record, so one unmatched
                // role makes the whole call fail.
                roleSummaryList = GetExtendedRoleList( roleNames );
            }
            return roleSummaryList;
        }

        /// <summary>
        /// Same flow as GetAllRoles, limited to the roles SqlRoleProvider reports for this user.
        /// </summary>
        public List<AzRoleSummary> GetRolesForUser( string userName )
        {
            if ( string.IsNullOrEmpty( userName ) )
            {
                throw new ArgumentException( "userName" );
            }

            List<AzRoleSummary> roleSummaryList = new List<AzRoleSummary>();
            string[] roleNames = roleProvider.GetRolesForUser( userName );
            if ( roleNames != null && roleNames.Length != 0 )
            {
                roleSummaryList = GetExtendedRoleList( roleNames );
            }
            return roleSummaryList;
        }

        /// <summary>
        /// Checks SqlRoleProvider only, so it returns true even when no custom AzRole record exists
        /// for the name.
        /// </summary>
        public bool RoleExists( string roleName )
        {
            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }
            return roleProvider.RoleExists( roleName );
        }

        #endregion Role Retrieval

        #region User Role Management

        /// <summary>
        /// Wraps the single user and role into one-element arrays for the batch AddUsersToRoles
        /// call.
        /// </summary>
        public void AddUserToRole( string userName, string roleName )
        {
            if ( string.IsNullOrEmpty( userName ) )
            {
                throw new ArgumentException( "userName" );
            }

            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }

            string[] userNames = { userName };
            string[] roleNames = { roleName };
            try
            {
                roleProvider.AddUsersToRoles( userNames, roleNames );
            }
            catch ( ArgumentNullException )
            {
                throw new ArgumentNullException( Resources.User_Or_Role_Cannot_Be_Null );
            }
            catch ( ArgumentException )
            {
                throw new ArgumentException( Resources.Invalid_UserName_Or_RoleName );
            }
            catch ( Exception )
            {
                // Each rethrow replaces the provider's exception with a resource message and drops
                // the original details.
                throw new Exception( Resources.Error_Adding_User_To_Role );
            }
        }

        /// <summary>
        /// Mirrors AddUserToRole, using the batch RemoveUsersFromRoles call and the same exception
        /// translation order.
        /// </summary>
        public void RemoveUserFromRole( string userName, string roleName )
        {
            if ( string.IsNullOrEmpty( userName ) )
            {
                throw new ArgumentException( "userName" );
            }

            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }

            string[] userNames = { userName };
            string[] roleNames = { roleName };
            try
            {
                roleProvider.RemoveUsersFromRoles( userNames, roleNames );
            }
            catch ( ArgumentNullException )
            {
                throw new ArgumentNullException( Resources.User_Or_Role_Cannot_Be_Null );
            }
            catch ( ArgumentException )
            {
                throw new ArgumentException( Resources.Invalid_UserName_Or_RoleName );
            }
            catch ( Exception )
            {
                throw new Exception( Resources.Error_Removing_User_From_Role );
            }
        }

        /// <summary>
        /// Returns the names SqlRoleProvider gives back unchanged; argument exceptions from it
        /// become resource-message versions of the same type.
        /// </summary>
        public string[] GetUsersInRole( string roleName )
        {
            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }
            try
            {
                return roleProvider.GetUsersInRole( roleName );
            }
            catch ( ArgumentNullException )
            {
                throw new ArgumentNullException( Resources.AzMan_RoleNameCannotBeNullOrBlank );
            }
            catch ( ArgumentException )
            {
                throw new ArgumentException( Resources.Invalid_RoleName );
            }
            catch ( Exception )
            {
                throw new Exception( Resources.Error_Retrieving_Users_In_Role );
            }
        }

        /// <summary>
        /// Wraps the provider's answer directly; an ArgumentNullException is reported with the
        /// role-name message even when the user name caused it.
        /// </summary>
        public bool IsUserInRole( string userName, string roleName )
        {
            if ( string.IsNullOrEmpty( userName ) )
            {
                throw new ArgumentException( "userName" );
            }

            if ( string.IsNullOrEmpty( roleName ) )
            {
                throw new ArgumentException( "roleName" );
            }

            try
            {
                return roleProvider.IsUserInRole( userName, roleName );
            }
            catch ( ArgumentNullException )
            {
                throw new ArgumentNullException( Resources.AzMan_RoleNameCannotBeNullOrBlank );
            }
            catch ( ArgumentException )
            {
                throw new ArgumentException( Resources.Invalid_UserName_Or_RoleName );
            }
            catch ( Exception )
            {
                throw new Exception( Resources.Error_When_Checking_User_In_Role );
            }
        }

        #endregion User Role Management

        #region "Private Methods"

        /// <summary>
        /// Populate the AzRoleSummary attributes from database
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        private AzRoleSummary GetExtendedRoleData( string roleName )
        {
            // Returns null instead of throwing when no custom record matches; it uses the same
            // ID-descending lookup as the other methods.
            AzRoleSummary roleSummary = null;
            using ( AzSqlRoleProviderRepository repository = new AzSqlRoleProviderRepository() )
            {
                AzRole customRoleInfo = repository.Roles.GetAll( p => p.aspnet_Roles.RoleName == roleName, x => x.ID, SortOrder.Descending ).FirstOrDefault();
                if ( customRoleInfo != null )
                {
                    roleSummary = new AzRoleSummary()
                    {
                        Name = roleName
                        ,
                        Description = customRoleInfo.Description
                        ,
                        Type = (RoleType)customRoleInfo.Type
                    };
                }
            }
            return roleSummary;
        }

        /// <summary>
        /// Get AzRoleSummary List from list of Role names
        /// </summary>
        /// <param name="roleNames"></param>
        /// <returns></returns>
        private List<AzRoleSummary> GetExtendedRoleList( string[] roleNames )
        {
            List<AzRoleSummary> roleSummaryList = new List<AzRoleSummary>();
            if ( roleNames != null && roleNames.Length != 0 )
            {
                // One repository serves the whole loop, and the output list keeps the order of the
                // input names.
                using ( AzSqlRoleProviderRepository repository = new AzSqlRoleProviderRepository() )
                {
                    foreach ( string roleName in roleNames )
                    {
                        AzRole customRoleInfo = repository.Roles.GetAll( p => p.aspnet_Roles.RoleName == roleName, x => x.ID, SortOrder.Descending ).FirstOrDefault();

                        // NOTE: Not more getting details (creationdate, lastmodifieddate) of custom role info as they are currently not used.
                        if ( customRoleInfo == null )
                        {
                            // NOTE: This should never happen. If this does, the role has been deleted via the sql provider without updating the custom role info.
                            throw new ProviderException( Resources.Role_not_found );
                        }

                        AzRoleSummary roleSummary = new AzRoleSummary()
                        {
                            Name = roleName
                            ,
                            Description = customRoleInfo.Description
                            ,
                            Type = (RoleType)customRoleInfo.Type
                        };
                        roleSummaryList.Add( roleSummary );
                    }
                }
            }
            return roleSummaryList;
        }

        #endregion "Private Methods"

        #endregion IAzRoleProvider Implementation
    }

    #region RoleSummary Class

    /// <summary>
    /// Class used to report summary info about roles
    /// </summary>
    public class AzRoleSummary
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Cast from the stored int; C# allows a value with no named RoleType member to pass this
        /// cast without error.
        /// </summary>
        public RoleType Type { get; set; }
    }

    #endregion "RoleSummary" Class
}
