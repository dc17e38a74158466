using System;

namespace AzMan
{
    /// <summary>
    /// This class represents a member of an AzMan role. 
    /// </summary>
    public class AzRoleMember
    {
        private IAzRoleMemberContainer parent;
        private AzMember member;

        /// <summary>
        /// Creates a role member for the given member and parent container
        /// </summary>
        internal AzRoleMember(AzMember member, IAzRoleMemberContainer parent)
        {
            // Both arguments are required, since Name, Description and ToString read through
            // member without a null check.
            if (member == null)
            {
                throw new ArgumentNullException("member");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            this.member = member;
            this.parent = parent;
        }

        /// <summary>
        /// The wrapped member.
        /// </summary>
        public AzMember Member { get { return member; } }

        /// <summary>
        /// Parent is settable so an existing role member can be moved to another container without
        /// rebuilding it; the setter does not reject null.
        /// </summary>
        internal IAzRoleMemberContainer Parent { get { return parent; } set { parent = value; } }

        /// <summary>
        /// The member name
        /// </summary>
        public String Name { get { return member.Name; } }


        /// <summary>
        /// The member description
        /// </summary>
        public String Description { get { return member.Description; } }

        /// <summary>
        /// Returns the member name so lists and debug views show the member directly.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

}
