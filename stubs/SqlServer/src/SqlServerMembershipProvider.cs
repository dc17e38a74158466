// Stands in for System.Web.Security.SqlMembershipProvider and its SQL Server stored procedures
// (aspnet_Membership_*, aspnet_Users_DeleteUser): a MembershipProvider, configured in <membership>,
// that keeps the application's users in aspnet_Users and aspnet_Membership of the database beside
// AzmanContext's tables, passwords and answers salted and hashed (SHA-256).
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Web.Security;

namespace SqlServerStandIn
{
    /// <summary>
    /// Keeps the application's members in aspnet_Membership rows that are joined by UserId to
    /// aspnet_Users, reading and writing them through AspNetStore. Each user is first looked up by
    /// its lowered name. Settings are read from the config at each property call, so a bad value
    /// throws only when it is read. CreateUser, UpdateUser and DeleteUser run their checks and
    /// writes inside one TransactionScope.
    /// </summary>
    public class SqlServerMembershipProvider : MembershipProvider
    {
        private const string UserColumns = "u.UserName, u.UserId, m.Email, m.PasswordQuestion, m.Comment, m.IsApproved, m.IsLockedOut, " +
            "m.CreateDate, m.LastLoginDate, u.LastActivityDate, m.LastPasswordChangedDate, m.LastLockoutDate";

        private AspNetStore store;
        private NameValueCollection settings;

        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            // Unlike SqlMembershipProvider, which removes each attribute it reads and throws on
            // any that are left over, this keeps the whole config and never rejects an unknown
            // attribute.
            base.Initialize(string.IsNullOrEmpty(name) ? "SqlServerMembershipProvider" : name, config);
            this.store = new AspNetStore(config);
            this.settings = config;
            // The real provider defaults to the application's virtual path, while this stub falls
            // back to "/".
            ApplicationName = config["applicationName"] ?? "/";
        }

        #region Settings (SqlMembershipProvider's defaults)

        public override string ApplicationName { get; set; }

        public override bool EnablePasswordReset => Setting("enablePasswordReset", true);

        /// <summary>
        /// This is fixed to false and ignores enablePasswordRetrieval, which the real provider
        /// reads (its default is also false).
        /// </summary>
        public override bool EnablePasswordRetrieval => false;

        public override bool RequiresQuestionAndAnswer => Setting("requiresQuestionAndAnswer", true);

        public override bool RequiresUniqueEmail => Setting("requiresUniqueEmail", true);

        public override int MaxInvalidPasswordAttempts => Setting("maxInvalidPasswordAttempts", 5);

        public override int PasswordAttemptWindow => Setting("passwordAttemptWindow", 10);

        public override int MinRequiredPasswordLength => Setting("minRequiredPasswordLength", 7);

        public override int MinRequiredNonAlphanumericCharacters => Setting("minRequiredNonalphanumericCharacters", 1);

        public override string PasswordStrengthRegularExpression => this.settings["passwordStrengthRegularExpression"] ?? string.Empty;

        /// <summary>
        /// This is fixed to Hashed; the real provider reads passwordFormat and uses Hashed only as
        /// its default.
        /// </summary>
        public override MembershipPasswordFormat PasswordFormat => MembershipPasswordFormat.Hashed;

        #endregion

        #region Members the store calls

        /// <summary>
        /// Adds the user (to aspnet_Users too unless the role provider already put it there) with its
        /// password and answer hashed; the status tells why a user was refused.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            // The real provider also raises the ValidatingPassword event here and in
            // ChangePassword and ResetPassword; this stub never raises it.
            status = string.IsNullOrWhiteSpace(username) ? MembershipCreateStatus.InvalidUserName
                : !IsStrong(password) ? MembershipCreateStatus.InvalidPassword
                : RequiresQuestionAndAnswer && string.IsNullOrWhiteSpace(passwordQuestion) ? MembershipCreateStatus.InvalidQuestion
                : RequiresQuestionAndAnswer && string.IsNullOrWhiteSpace(passwordAnswer) ? MembershipCreateStatus.InvalidAnswer
                : RequiresUniqueEmail && string.IsNullOrWhiteSpace(email) ? MembershipCreateStatus.InvalidEmail
                : MembershipCreateStatus.Success;
            if (status != MembershipCreateStatus.Success)
            {
                return null;
            }
            using (TransactionScope scope = new TransactionScope())
            {
                Guid? userId = this.store.UserId(ApplicationName, username);
                if (userId != null && this.store.Scalar("SELECT 1 FROM aspnet_Membership WHERE UserId = @p0", userId) != null)
                {
                    status = MembershipCreateStatus.DuplicateUserName;
                    return null;
                }
                if (RequiresUniqueEmail && GetUserNameByEmail(email) != null)
                {
                    status = MembershipCreateStatus.DuplicateEmail;
                    return null;
                }
                userId = userId ?? this.store.AddUser(ApplicationName, username, providerUserKey as Guid? ?? Guid.NewGuid());
                string salt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                DateTime now = DateTime.UtcNow;
                this.store.Execute("INSERT INTO aspnet_Membership (ApplicationId, UserId, Password, PasswordSalt, Email, LoweredEmail, PasswordQuestion, " +
                    "PasswordAnswer, IsApproved, IsLockedOut, CreateDate, LastLoginDate, LastPasswordChangedDate, LastLockoutDate, FailedPasswordAttemptCount) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, 0, @p9, @p9, @p9, @p10, 0)",
                    this.store.ApplicationId(ApplicationName), userId, Hash(password, salt), salt, email, email?.ToLowerInvariant(), passwordQuestion,
                    passwordAnswer == null ? null : Hash(passwordAnswer.ToLowerInvariant(), salt), isApproved, now, new DateTime(1754, 1, 1));
                scope.Complete();
            }
            return GetUser(username, false);
        }

        /// <summary>
        /// The user, or null when the application has no member of that name; userIsOnline marks
        /// its activity now.
        /// </summary>
        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            object[] row = this.store.Query("SELECT " + UserColumns + " FROM aspnet_Users u JOIN aspnet_Membership m ON m.UserId = u.UserId " +
                "WHERE u.UserId = @p0", this.store.UserId(ApplicationName, username ?? string.Empty)).FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            if (userIsOnline)
            {
                row[9] = DateTime.UtcNow;
                this.store.Execute("UPDATE aspnet_Users SET LastActivityDate = @p0 WHERE UserId = @p1", row[9], row[1]);
            }
            return new MembershipUser(Name, (string)row[0], row[1], row[2] as string, row[3] as string, row[4] as string, (bool)row[5], (bool)row[6],
                (DateTime)row[7], (DateTime)row[8], (DateTime)row[9], (DateTime)row[10], (DateTime)row[11]);
        }

        /// <summary>
        /// Saves the user's email, comment and approval.
        /// </summary>
        public override void UpdateUser(MembershipUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            using (TransactionScope scope = new TransactionScope())
            {
                string other = RequiresUniqueEmail ? GetUserNameByEmail(user.Email) : null;
                if (other != null && !string.Equals(other, user.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ProviderException("The E-mail supplied is invalid.");
                }
                if (this.store.Execute("UPDATE aspnet_Membership SET Email = @p0, LoweredEmail = @p1, Comment = @p2, IsApproved = @p3 WHERE UserId = @p4",
                    user.Email, user.Email?.ToLowerInvariant(), user.Comment, user.IsApproved, this.store.UserId(ApplicationName, user.UserName)) == 0)
                {
                    throw new ProviderException("The user was not found.");
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// Deletes the membership and, with deleteAllRelatedData, the user's role links and its
        /// aspnet_Users row; false for an unknown user.
        /// </summary>
        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                Guid? userId = this.store.UserId(ApplicationName, username ?? string.Empty);
                if (userId == null)
                {
                    return false;
                }
                this.store.Execute("DELETE FROM aspnet_Membership WHERE UserId = @p0", userId);
                if (deleteAllRelatedData)
                {
                    // With all related data, the real procedure also deletes the user's profile
                    // and personalization rows; here only the role links and the aspnet_Users row
                    // go.
                    this.store.Execute("DELETE FROM aspnet_UsersInRoles WHERE UserId = @p0", userId);
                    this.store.Execute("DELETE FROM aspnet_Users WHERE UserId = @p0", userId);
                }
                scope.Complete();
            }
            return true;
        }

        /// <summary>
        /// Sets a new generated password and returns it; only when enablePasswordReset allows it,
        /// with the right answer when requiresQuestionAndAnswer asks for one, and for a user not
        /// locked out.
        /// </summary>
        public override string ResetPassword(string username, string answer)
        {
            if (!EnablePasswordReset)
            {
                throw new NotSupportedException("This provider is not configured to allow password resets.");
            }
            object[] row = Password(username);
            if (RequiresQuestionAndAnswer && (answer == null || Hash(answer.ToLowerInvariant(), (string)row[1]) != row[3] as string))
            {
                throw new MembershipPasswordException("The password-answer supplied is wrong.");
            }
            if ((bool)row[2])
            {
                throw new MembershipPasswordException("The user account has been locked out.");
            }
            string password = Membership.GeneratePassword(Math.Max(14, MinRequiredPasswordLength), MinRequiredNonAlphanumericCharacters);
            SetPassword(row[0], password, (string)row[1]);
            return password;
        }

        /// <summary>
        /// False for a locked-out user or a wrong old password, which counts towards the lockout at
        /// maxInvalidPasswordAttempts; a new password too weak throws.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            object[] row = Password(username);
            if ((bool)row[2])
            {
                return false;
            }
            if (Hash(oldPassword ?? string.Empty, (string)row[1]) != (string)row[4])
            {
                // This counts every failure without regard to passwordAttemptWindow, whereas the
                // real provider starts the count over once that window has passed.
                this.store.Execute("UPDATE aspnet_Membership SET FailedPasswordAttemptCount = FailedPasswordAttemptCount + 1, " +
                    "IsLockedOut = (FailedPasswordAttemptCount + 1 >= @p0), " +
                    "LastLockoutDate = CASE WHEN FailedPasswordAttemptCount + 1 >= @p0 THEN @p1 ELSE LastLockoutDate END WHERE UserId = @p2",
                    MaxInvalidPasswordAttempts, DateTime.UtcNow, row[0]);
                return false;
            }
            if (!IsStrong(newPassword))
            {
                throw new ArgumentException("The new password does not meet the password rules of the provider.", "newPassword");
            }
            SetPassword(row[0], newPassword, (string)row[1]);
            return true;
        }

        public override bool UnlockUser(string userName)
        {
            return this.store.Execute("UPDATE aspnet_Membership SET IsLockedOut = 0, FailedPasswordAttemptCount = 0 WHERE UserId = @p0",
                this.store.UserId(ApplicationName, userName ?? string.Empty)) > 0;
        }

        public override string GetUserNameByEmail(string email)
        {
            return this.store.Scalar("SELECT u.UserName FROM aspnet_Users u JOIN aspnet_Membership m ON m.UserId = u.UserId " +
                "WHERE m.ApplicationId = @p0 AND m.LoweredEmail = @p1", this.store.ApplicationId(ApplicationName), email?.ToLowerInvariant()) as string;
        }

        #endregion

        #region Members the store does not call

        /// <summary>
        /// These throw NotSupportedException here, while the real provider implements each of them.
        /// </summary>
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override bool ValidateUser(string username, string password) { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }

        #endregion

        /// <summary>
        /// UserId, PasswordSalt, IsLockedOut, PasswordAnswer and Password of the user; throws for an
        /// unknown one.
        /// </summary>
        private object[] Password(string username)
        {
            object[] row = this.store.Query("SELECT UserId, PasswordSalt, IsLockedOut, PasswordAnswer, Password FROM aspnet_Membership WHERE UserId = @p0",
                this.store.UserId(ApplicationName, username ?? string.Empty)).FirstOrDefault();
            if (row == null)
            {
                throw new ProviderException("The user was not found.");
            }
            return row;
        }

        private void SetPassword(object userId, string password, string salt)
        {
            this.store.Execute("UPDATE aspnet_Membership SET Password = @p0, LastPasswordChangedDate = @p1, FailedPasswordAttemptCount = 0 WHERE UserId = @p2",
                Hash(password, salt), DateTime.UtcNow, userId);
        }

        /// <summary>
        /// The password rules of the config: minimum length, non-alphanumeric characters, pattern.
        /// </summary>
        private bool IsStrong(string password)
        {
            return password != null && password.Length >= MinRequiredPasswordLength
                && password.Count(c => !char.IsLetterOrDigit(c)) >= MinRequiredNonAlphanumericCharacters
                && (PasswordStrengthRegularExpression.Length == 0 || Regex.IsMatch(password, PasswordStrengthRegularExpression));
        }

        private static string Hash(string text, string salt)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Convert.FromBase64String(salt).Concat(Encoding.Unicode.GetBytes(text)).ToArray()));
            }
        }

        private bool Setting(string key, bool defaultValue)
        {
            return this.settings[key] == null ? defaultValue : bool.Parse(this.settings[key]);
        }

        private int Setting(string key, int defaultValue)
        {
            return this.settings[key] == null ? defaultValue : int.Parse(this.settings[key]);
        }
    }
}
