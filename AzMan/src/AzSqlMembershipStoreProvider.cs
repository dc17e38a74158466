/*
 * Keeps application-level member records (type, source, activation, description) in the AzMan
 * database next to ASP.NET Membership accounts, and keeps the two in step. GetInstance builds one
 * shared provider, and its Initialize seeds the global RID lookup row. Add, remove, update and
 * password reset each run inside a TransactionScope. They change the AzUser row through an
 * AzSqlMembershipRepository and the account through the Membership API, and call Complete only
 * after both steps succeed. AzUser rows are found by the linked aspnet_Users user name, or through
 * Owner_UserId when lists are read. Reads merge both sources into AzMember objects.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Provider;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Security.Principal;
using System.Transactions;
using System.Web;
using System.Web.Security;
using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using AzMan;

namespace AzMan
{
    /// <summary>
    /// AzSqlMembershipStoreProvider provides the prototype for MembershipStoreProvider.
    /// </summary>
    public sealed class AzSqlMembershipStoreProvider : AzProviderBase, IAzSqlMembershipStoreProvider
    { 


        #region Constructor

        /// <summary>
        /// Private constructor
        /// </summary>
        AzSqlMembershipStoreProvider() { }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns the AzSqlMembershipStoreProvider instance
        /// </summary>
        /// <returns>AzSqlMembershipStoreProvider instance</returns>
        public static IAzSqlMembershipStoreProvider GetInstance()
        {
            // The instance is created lazily under a lock, so two threads arriving together get
            // one provider; one whose initialization fails is not kept.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    AzSqlMembershipStoreProvider provider = new AzSqlMembershipStoreProvider();
                    // A null name makes Initialize fall back to the default provider name. The
                    // collection must be empty rather than null, because Initialize throws on a
                    // null config.
                    provider.Initialize(null, new NameValueCollection());
                    // The field is set only after Initialize returns, so a thrown exception leaves
                    // instance null and the next caller tries again.
                    instance = provider;
                }
            }

            return instance;
        }


        /// <summary>
        /// Overriden Initialize method. Initializes the AzSqlMembershipStoreProvider
        /// </summary>
        /// <param name="name"></param>
        /// <param name="config"></param>
        public override void Initialize
        (
            string name,
            NameValueCollection config
        )
        {
            // GetInstance always passes a non-null collection, so this guard only affects callers
            // who invoke Initialize directly.
            if (config == null)
                throw new ArgumentNullException("config");

            if (string.IsNullOrEmpty(name))
                name = Resources.AzMan_DefaultXmlSidStoreProviderName;

            // The key is removed before Add because NameValueCollection.Add appends to an existing
            // key instead of replacing it. An empty value would otherwise stay in the entry with
            // the default description added after it.
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", Resources.AzMan_DefaultXmlSidStoreProviderDescription);
            }

            base.Initialize(name, config);

            // Runs on every Initialize, but the count check below means it writes a row only while
            // the table is empty.
            InitializeGlobalTable();
        }


        private void InitializeGlobalTable()
        {
            using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
            {
                // Seeds exactly one lookup row whose CurrentRID starts at
                // AzDefinitions.InitialRIDSeed. Later calls find the count above zero and change
                // nothing.
                if (repository.GlobalLookup.GetAllCount() <= 0)
                {
                    AzGlobalLookup lookup = new AzGlobalLookup
                    {
                        ID = Guid.NewGuid(),
                        CurrentRID = AzDefinitions.InitialRIDSeed

                    };

                    repository.GlobalLookup.Add(lookup);
                    repository.Commit();
                }
            }
        }

        /// <summary>
        /// Add a new user
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="source"></param>
        /// <param name="pwd"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public AzMember AddMember
        (
            string name,
            MemberType type,
            MemberSourceType source,
            SecureString pwd,
            bool activate = false,
            string email = null,
            string comment = null,
            string pwdQuestion = null,
            SecureString pwdAnswer = null
        )
        {
            // Stays null only if an exception escapes first, because both branches below either
            // build the member or throw.
            AzMember user = null;

            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name");

            if (pwd == null)
                throw new ArgumentException("pwd");

            if (!Enum.IsDefined(typeof(MemberType), type))
                throw new InvalidEnumArgumentException("type", (int)type, typeof(MemberType));

            if (!Enum.IsDefined(typeof(MemberSourceType), source))
                throw new InvalidEnumArgumentException("source", (int)source, typeof(MemberSourceType));

            using (TransactionScope tran = new TransactionScope())
            {
                // If an account with this name already exists, it is reused. In that case pwd,
                // email, question and answer are not applied to it.
                MembershipUser membershipUser = GetUser(name);
                if (membershipUser == null)
                {
                    try
                    {
                        membershipUser = CreateUser(name, pwd, email, comment, 
                                                    pwdQuestion, pwdAnswer);
                    }
                    catch (Exception)
                    {
                        // Every failure from CreateUser, including the status text it puts into
                        // its message, reaches the caller only as Error_Adding_User_To_Database.
                        throw new Exception(Resources.Error_Adding_User_To_Database);
                    }
                }

                if (membershipUser != null)
                {
                    using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
                    {
                        // Looks for an existing AzUser linked to the account by user name and
                        // takes the first row from the ID-descending order. A second call for the
                        // same name therefore finds the row and adds nothing.
                        AzUser azMembershipUser = repository.Users.GetAll(p => p.aspnet_Users.UserName == name, x => x.ID, SortOrder.Descending).FirstOrDefault();
                        if (azMembershipUser == null)
                        {
                            azMembershipUser = new AzUser();
                            try
                            {
                                var dbUser = repository.Context.aspnet_Users.Where(p => p.UserName == name).FirstOrDefault();

                                azMembershipUser.ID = Guid.NewGuid();
                                azMembershipUser.aspnet_Users = dbUser;
                                azMembershipUser.Type = (int)type;
                                azMembershipUser.Source = (int)source;
                                azMembershipUser.Description = comment;
                                azMembershipUser.IsActivated = activate;
                                azMembershipUser.CreationDate = DateTime.UtcNow;
                                azMembershipUser.LastModifiedDate = DateTime.UtcNow;

                                repository.Users.Add(azMembershipUser);
                            }
                            catch (Exception)
                            {
                                // Any failure while building or attaching the AzUser becomes
                                // ProviderException with AzMan_ErrorAddingUser, and the scope is
                                // then left without Complete.
                                throw new ProviderException(Resources.AzMan_ErrorAddingUser);
                            }
                        }

                        // Commit runs even when an existing AzUser row was found, so nothing is
                        // added in that case.
                        repository.Commit();
                        // Complete is called only after both the account and the AzUser row exist.
                        tran.Complete();

                        // Name, comment, email, type, source and activation come from the
                        // arguments. Approval and lock-out come from the Membership account, and
                        // the dates come from the AzUser row.
                        user = new AzMember()
                        {
                            Name = name,
                            Description = comment,
                            Email = email,
                            Type = type,
                            Source = source,
                            Comment = comment,
                            IsActivated = activate,
                            IsApproved = membershipUser.IsApproved,
                            IsLockedOut = membershipUser.IsLockedOut,
                            CreationDate = azMembershipUser.CreationDate.ToShortDateString(),
                            LastModifiedDate = azMembershipUser.LastModifiedDate.ToShortDateString()
                        };
                    }
                }
                else
                {
                    // Reached when CreateUser returns null. The out-status overload of
                    // Membership.CreateUser does that on failure instead of throwing.
                    throw new Exception(Resources.AzMan_ErrorAddingUser);
                }
            }

            return user;
        }


        /// <summary>
        /// Remove a user from the store
        /// </summary>
        /// <param name="user">an instance of the AzMember class</param>
        public void RemoveMember(AzMember user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            // Delegates to the name overload, so a null or empty Name throws ArgumentNullException
            // there.
            RemoveMember(user.Name);
        }


        /// <summary>
        /// Remove a user from the store
        /// </summary>
        /// <param name="name">user to remove</param>
        public void RemoveMember(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            string userName = null;

            // The AzUser delete and the Membership delete share this scope. If RemoveMembership
            // throws, the scope ends without Complete.
            using (TransactionScope tran = new TransactionScope())
            {
                using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
                {
                    try
                    {
                        var azMembershipUser = repository.Users.GetAll(p => p.aspnet_Users.UserName == name, x => x.ID, SortOrder.Descending).FirstOrDefault();

                        if (azMembershipUser != null)
                        {
                            // The user name is read back from the aspnet_Users row that
                            // Owner_UserId points to. It is not taken from the argument.
                            aspnet_Users dbUser = GetMembershipUser((Guid)azMembershipUser.Owner_UserId);

                            if (dbUser != null)
                            {
                                userName = dbUser.UserName;
                                repository.Users.Remove(azMembershipUser);
                                repository.Commit();
                            }
                            else
                            {
                                throw new ProviderException(Resources.AzMan_UserNotFound);
                            }
                        }
                        else
                        {
                            throw new ProviderException(Resources.AzMan_UserNotFound);
                        }
                    }
                    catch (Exception)
                    {
                        // This catch also wraps the two UserNotFound exceptions thrown above.
                        // Callers therefore see only AzMan_ErrorRemovingUser for a missing user as
                        // well.
                        throw new ProviderException(Resources.AzMan_ErrorRemovingUser);
                    }
                }

                if (string.IsNullOrEmpty(userName))
                    throw new Exception(Resources.Username_not_retrieved_Successfully);

                // The Membership account is deleted only after the AzUser row is committed and the
                // repository is disposed. The boolean result is not checked.
                RemoveMembership(userName);

                tran.Complete();
            }
        }


        /// <summary>
        /// Remove all user
        /// </summary>
        public void RemoveAllMembers()
        {
            using (TransactionScope tran = new TransactionScope())
            {
                using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
                {
                    try
                    {
                        // A null result counts as an error, but an empty sequence just leads to a
                        // commit with no deletions.
                        var users = repository.Users.GetAll();

                        if (users == null)
                        {
                            throw new ProviderException(Resources.AzMan_UserNotFound);
                        }

                        foreach (AzUser user in users)
                        {
                            repository.Users.Remove(user);
                        }
                    }
                    catch (Exception)
                    {
                        throw new ProviderException(Resources.AzMan_ErrorRemovingUser);
                    }

                    // Commit sits outside the try, so a save failure reaches the caller unwrapped.
                    repository.Commit();
                }

                // Runs after the AzUser rows are committed. It deletes every aspnet_Users account,
                // including accounts that had no AzUser row.
                RemoveAllMemberships();

                tran.Complete();
            }
        }

        
        /// <summary>
        /// Update the specified user
        /// </summary>
        /// <param name="user">The user to update</param>
        public void UpdateMember(AzMember user, bool flg_UnlockUser = false, bool flg_UpdateUserActive = true)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            if (string.IsNullOrEmpty(user.Name))
                throw new ArgumentNullException("user.Name");

            try
            {
                using (TransactionScope tran = new TransactionScope())
                {
                    using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
                    {
                        // Only the first AzUser row for the name, in ID-descending order, is
                        // changed.
                        var azMembershipUser = repository.Users.GetAll(p => p.aspnet_Users.UserName == user.Name, x => x.ID, SortOrder.Descending).FirstOrDefault();
                        if (azMembershipUser != null)
                        {
                            // The AzUser Description is taken from user.Comment, not from
                            // user.Description.
                            azMembershipUser.Description = user.Comment;
                            // When flg_UpdateUserActive is false, the stored activation flag keeps
                            // its value whatever user.IsActivated holds.
                            if(flg_UpdateUserActive)
                                azMembershipUser.IsActivated = user.IsActivated;
                            azMembershipUser.LastModifiedDate = DateTime.UtcNow;
                            repository.Users.Update(azMembershipUser);
                            repository.Commit();
                        }
                        else
                        {
                            throw new ProviderException(Resources.AzMan_UserDoesNotExist);
                        }
                    }

                    // The account is read only after the AzUser commit, but both changes stay
                    // inside the same scope.
                    MembershipUser membershipUser = Membership.GetUser(user.Name);

                    if (membershipUser != null)
                    {
                        membershipUser.Email = user.Email;
                        membershipUser.Comment = user.Comment;

                        membershipUser.IsApproved = user.IsApproved;

                        // Writes email, comment and approval. Lock-out is not changed here and is
                        // handled only by the unlock step below.
                        Membership.UpdateUser(membershipUser);
                    }
                    else
                    {
                        throw new Exception(Resources.AzMan_UserDoesNotExist);
                    }

                    // Reached only with a non-null account, because the else branch throws. A
                    // failed unlock leaves the scope without Complete.
                    if (flg_UnlockUser && !membershipUser.UnlockUser())
                    {
                        throw new Exception(Resources.Could_not_unlock_user);
                    }
                    tran.Complete();
                }
            }
            catch (Exception)
            {
                // Every failure inside the try, including UserDoesNotExist, is rethrown as
                // Error_Updating_User. The argument checks above are outside the try and keep
                // their own exceptions.
                throw new Exception(Resources.Error_Updating_User);
            }
        }

        /// <summary>
        /// Replaces the password in two steps and then clears the AzUser activation flag. It
        /// returns true on success and throws on every failure path.
        /// </summary>
        public bool ResetMemberPassword(string userName, SecureString newPassword)
        {
            bool result = false;

            if (userName == null)
                throw new ArgumentNullException("userName");

            if (newPassword == null)
                throw new ArgumentNullException("newPassword");

            try
            {
                using (TransactionScope tran = new TransactionScope())
                {
                    MembershipUser user = Membership.GetUser(userName);

                    if (user == null)
                    {
                        throw new Exception(Resources.AzMan_UserDoesNotExist);
                    }
                    
                    // ResetPassword returns a newly generated password. That value serves as the
                    // known old password for ChangePassword, so the caller never has to supply the
                    // current one.
                    string currentPwd = user.ResetPassword();

                    // The SecureString is converted to a plain string here because ChangePassword
                    // takes only a string.
                    result = user.ChangePassword(currentPwd, Utility.ConvertToString(newPassword));

                    if (!result)
                    {
                        throw new Exception(Resources.Error_Resetting_Password);
                    }

                    // Runs inside the same scope, so the account is marked inactive only if both
                    // password steps succeeded.
                    DeactivateAccountOnPwdReset(userName);

                    tran.Complete();
                }
            }
            catch (ArgumentNullException)
            {
                throw new ArgumentNullException(Resources.Error_Resetting_Pwd_ArgNullExcep);
            }
            catch (PlatformNotSupportedException)
            {
                throw new PlatformNotSupportedException(Resources.Error_Resetting_Pwd_PtfmNtSupp);
            }
            catch (ArgumentException)
            {
                throw new Exception(Resources.Error_Resetting_Pwd_ArgExcep);
            }
            catch (Exception)
            {
                throw new Exception(Resources.Error_Resetting_Pwd);
            }

            return result;
        }

        private void DeactivateAccountOnPwdReset(string userName)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");

            // If no AzUser row exists for the name, the method returns without a change or an
            // error.
            using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
            {
                var azMembershipUser = repository.Users.GetAll(p => p.aspnet_Users.UserName == userName, x => x.ID, SortOrder.Descending).FirstOrDefault();
                if (azMembershipUser != null)
                {
                    azMembershipUser.IsActivated = false;
                    azMembershipUser.LastModifiedDate = DateTime.UtcNow;
                    repository.Users.Update(azMembershipUser);
                    repository.Commit();
                }
            }
        }

        /// <summary>
        /// Reads AzUser rows first and closes the repository. Each row is then joined to its
        /// aspnet_Users row and Membership account through separate lookups.
        /// </summary>
        private List<AzMember> GetMembers(int memberType = All_Members)
        {
            List<AzMember> users = new List<AzMember>();
            List<AzUser> azMembershipUsers = null;

            using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
            {
                // All_Members skips the type filter. Any other value keeps only rows whose Type
                // equals it, in ID-descending order.
                if (memberType == All_Members)
                {
                    azMembershipUsers = repository.Users.GetAll().ToList();
                }
                else
                {
                    azMembershipUsers = repository.Users.GetAll(p => p.Type == memberType, x => x.ID, SortOrder.Descending).ToList();
                }
            }

            foreach (var msUser in azMembershipUsers)
            {
                // Opens a new context for each row, so a list of n members costs n extra
                // aspnet_Users queries plus n Membership lookups.
                aspnet_Users membershipUser = GetMembershipUser((Guid)msUser.Owner_UserId);

                if (membershipUser != null)
                {
                    string UserName = membershipUser.UserName;

                    // When the Membership account is missing, email and comment become empty
                    // strings and both lock-out and approval become false.
                    MembershipUser user = GetUser(UserName);
                    users.Add(new AzMember()
                    {
                        Name = UserName,
                        Type = (MemberType)msUser.Type,
                        Source = (MemberSourceType)msUser.Source,

                        Email = user != null ? user.Email : "",
                        Description = msUser.Description,
                        Comment = (user != null ? user.Comment : ""),

                        CreationDate = msUser.CreationDate.ToShortDateString(),
                        LastModifiedDate = msUser.LastModifiedDate.ToShortDateString(),

                        IsActivated = msUser.IsActivated,
                        IsLockedOut = user != null ? user.IsLockedOut : false,
                        IsApproved = user != null ? user.IsApproved : false
                    });
                }
                else
                {
                    // One AzUser row without a matching aspnet_Users row aborts the whole list,
                    // and nothing is returned.
                    throw new Exception(Resources.AzMan_UserDoesNotExist);
                }
            }

            return users;
        }

        /// <summary>
        /// Retrieve all users
        /// </summary>
        public List<AzMember> GetAllMembers()
        {
            return GetMembers(All_Members);
        }


        public List<AzMember> GetMembers(MemberType memberType)
        {
            // Casts the enum to int to reach the private overload. A MemberType value equal to
            // All_Members would therefore also return every member.
            return GetMembers((int)memberType);
        }


        public AzMember GetMemberByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            AzUser azMembershipUser = null;
            using (AzSqlMembershipRepository repository = new AzSqlMembershipRepository(DBOperation.ReadWrite))
            {
                // Only the AzUser row decides whether a member exists. A Membership account
                // without such a row leads to the null return below.
                azMembershipUser = repository.Users.GetAll(p => p.aspnet_Users.UserName == name, x => x.ID, SortOrder.Descending).FirstOrDefault();
            }

            if (azMembershipUser != null)
            {
                MembershipUser user = GetUser(name);
                
                return new AzMember()
                {
                    Name = name,
                    Type = (MemberType)azMembershipUser.Type,
                    Source = (MemberSourceType)azMembershipUser.Source,
                    Description = azMembershipUser.Description,

                    Email = user != null ? user.Email : string.Empty,
                    Comment = user != null ? user.Comment : string.Empty,

                    CreationDate = azMembershipUser.CreationDate.ToShortDateString(),
                    LastModifiedDate = azMembershipUser.LastModifiedDate.ToShortDateString(),

                    IsActivated = azMembershipUser.IsActivated,
                    IsLockedOut = user != null ? user.IsLockedOut : false,
                    IsApproved = user != null ? user.IsApproved : false
                };
            }
            // Null means no AzUser row is linked to that user name.
            return null;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Create a membership user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="pwd"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        private MembershipUser CreateUser
        (
            string username,
            SecureString pwd,
            string email = null,
            string comment = null,
            string pwdQuestion = null,
            SecureString pwdAnswer = null
         )
        {
            if (string.IsNullOrEmpty(username))
                throw new ArgumentException("username");

            if (pwd == null)
                throw new ArgumentException("pwd");

            MembershipUser user = null;
            MembershipCreateStatus createStatus = MembershipCreateStatus.ProviderError;

            try
            {
                // Picks the overload from the optional values. For example, email "a@x" with no
                // question or answer takes the three-argument call, and any question or answer
                // takes the full call. The full call creates an approved account with a new Guid
                // as provider key.
                if (string.IsNullOrEmpty(email) && string.IsNullOrEmpty(pwdQuestion) 
                    && pwdAnswer == null)
                {
                    user = Membership.CreateUser(username, Utility.ConvertToString(pwd));
                }
                else if (string.IsNullOrEmpty(pwdQuestion) && pwdAnswer == null)
                {
                    user = Membership.CreateUser(username, Utility.ConvertToString(pwd), email);
                }
                else
                {
                    user = Membership.CreateUser(username,
                                                Utility.ConvertToString(pwd),
                                                email,
                                                pwdQuestion,
                                                Utility.ConvertToString(pwdAnswer),
                                                true,
                                                Guid.NewGuid(),
                                                out createStatus
                                              );
                }

                // The comment is written through a separate UpdateUser call because none of these
                // CreateUser overloads accept one.
                if (user != null)
                {
                    user.Comment = comment;
                    Membership.UpdateUser(user);
                }
            }
            catch (Exception)
            {
                // The status value is converted to its name and added after the resource message.
                throw new Exception(Resources.Error_Creating_User_With_Status + createStatus);
            }


            return user;
        }


        private MembershipUser GetUser(string username)
        {
            if (string.IsNullOrEmpty(username))
                throw new ArgumentNullException("username");

            MembershipUser result = null;
            
            try
            {
                // Passing false means the lookup does not mark the user online or update the
                // last-activity date.
                result = Membership.GetUser(username, false);
            }
            catch (ArgumentNullException)
            {
                // The three catches turn Membership exceptions into resource messages.
                // ArgumentNullException must come before ArgumentException because it derives from
                // it.
                throw new ArgumentNullException(Resources.Username_empty);   
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(Resources.Username_Contains_Invalid_Character);
            }
            catch (Exception)
            {
                throw new Exception(Resources.Error_Retrieving_User);
            }

            return result;
        }


        private bool RemoveMembership(string username)
        {
            if (string.IsNullOrEmpty(username))
                throw new ArgumentNullException("username");

            bool result = false;

            try
            {
                // Passing true also deletes the user's related Membership data, not only the
                // account row.
                result = Membership.DeleteUser(username, true);
            }
            catch (ArgumentNullException)
            {
                throw new ArgumentNullException("username");
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("username");
            }
            catch (Exception)
            {
                throw new Exception(Resources.Could_not_Remove_membership + username);
            }

            return result;

        }

        /// <summary>
        /// Remove All Membership Users
        /// </summary>
        private void RemoveAllMemberships()
        {
            List<string> users = new List<string>();

            using (AzmanContext context = new AzmanContext())
            {
                // The names are copied into a list first, so the context is disposed before any
                // account is deleted.
                foreach (var user in context.aspnet_Users)
                {
                    users.Add(user.UserName);
                }
            }

            foreach (string user in users)
            {
                try
                {
                    // The one-argument DeleteUser also removes related data. The first failing
                    // name stops the loop, so earlier deletions stay done unless the caller's
                    // scope rolls them back.
                    Membership.DeleteUser(user);
                }
                catch (ArgumentNullException)
                {
                    throw new ArgumentNullException("username");
                }
                catch (ArgumentException)
                {
                    throw new ArgumentException("username");
                }
                catch (Exception)
                {
                    throw new Exception(Resources.Could_not_Remove_membership + user);
                }
            }



        }

        /// <summary>
        /// Retrieves the MembershipUser with the specifed userId (id)
        /// </summary>
        /// <param name="userId">Primary key of MembershipUser to retrieve</param>
        /// <returns>The MembershipUser object</returns>
        private aspnet_Users GetMembershipUser(Guid userId)
        {
            aspnet_Users membershipUser = null;

            using (AzmanContext context = new AzmanContext())
            {
                // Uses a short-lived context and returns null when no row has this UserId. Callers
                // read only UserName from the result.
                membershipUser = context.aspnet_Users.Where(p => p.UserId == userId).FirstOrDefault();
            }

            return membershipUser;
        }

        #endregion

        #region Instance Variables

        /// <summary>
        /// Unique instance of AzSqlMembershipStoreProvider
        /// </summary>
        static AzSqlMembershipStoreProvider instance = null;

        /// <summary>
        /// Locks the creation of the instance
        /// </summary>
        static readonly object instanceLock = new object();

        /// <summary>
        /// Passed as the default member type so that GetMembers returns every row without a Type
        /// filter.
        /// </summary>
        const int All_Members = 99;

        #endregion
    }
}
