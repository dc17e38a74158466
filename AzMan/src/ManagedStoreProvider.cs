using AzMan.EntityModel;
using System.Data.Entity;
using System.Security;
using System.Web.Security;

namespace AzMan
{
    #region Enums

    /// <summary>
    /// Different types where an exception can occur.
    /// </summary>
    public enum InvalidOpException
    {
        /// <summary>
        /// The RoleName exist
        /// </summary>
        RoleNameExist,
        /// <summary>
        /// Cannot remove the last member of administrator role folder.
        /// </summary>
        CannotRemoveLastAdmin,
        /// <summary>
        /// Cannot assgin anyone to admin role.
        /// e.g. If a person is assiged as a administrator for country X 
        /// (with a test role created), then the person cannot take any
        /// control of the administrator role for country X.
        /// </summary>
        CannotAssignToAdminRole
    };

    /// <summary>
    /// The member type
    /// </summary>
    public enum MemberType
    {
        /// <summary>
        /// machine account
        /// </summary>
        Machine,
        /// <summary>
        /// user account
        /// </summary>
        User
    }

    /// <summary>
    /// The member source type
    /// </summary>
    public enum MemberSourceType
    {
        /// <summary>
        /// Domian account
        /// </summary>
        Domain,
        /// <summary>
        /// Non-domain account
        /// </summary>
        NonDomain,
        /// <summary>
        /// The account to be created and store in local machine
        /// </summary>
        LocalMachine,
        /// <summary>
        /// Not set
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Role type 
    /// </summary>
    public enum RoleType
    {
        /// <summary>
        /// role for computer account
        /// </summary>
        Computer  = 0,
        /// <summary>
        /// role for user account
        /// </summary>
        User  = 1,
        /// <summary>
        /// all roles
        /// </summary>
        All  = 2
    };

    #endregion
}
