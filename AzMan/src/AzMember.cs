namespace AzMan
{
    using System;

    /// <summary>
    /// AzMember, a wrapper class for User and Computer type of objects
    /// </summary>    
    public class AzMember
    {
        /// <summary>
        /// Gets or sets user name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets member type, user or computer
        /// </summary>
        public MemberType Type { get; set; }

        /// <summary>
        /// Gets or sets member source, internal or active directory
        /// </summary>
        public MemberSourceType Source { get; set; }

        /// <summary>
        /// Gets or sets user email address
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a boolean flag indicating whether the user is locked out or not
        /// </summary>
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// Gets or sets a boolean flag indicating whether the user is approved or not
        /// </summary>
        public bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets user comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets user creation date
        /// </summary>
        public string CreationDate { get; set; }

        /// <summary>
        /// Gets or sets user last modification date
        /// </summary>
        public string LastModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets a boolean flag indicating whether the user is activated or not
        /// </summary>
        public bool IsActivated { get; set; }
    }
}
