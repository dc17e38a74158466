/*
 * Stores and reads system key permissions, the access levels they point to, and member-to-key
 * assignments. Each database method opens its own AzSystemKeyPermissionRepository in ReadOnly or
 * ReadWrite mode, and most of them commit before the using block disposes it. The higher-level
 * methods look up an access level by the AccessRecord's name, fill or change an entity, call
 * UpdateCheckSum, and then pass it to the single-entity Add or Update overload that persists it.
 * Deleting a key or a member key can also remove its access level, but never when that level's
 * name is one of the two unlimited identifiers. The static instance field, filled lazily by
 * GetInstance, is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration.Provider;
using System.Collections.Specialized;
using AzMan.EntityModel;
using ASK.Core;
using System.Data.SqlClient;
using System.Transactions;
using System.Data.Entity;

using Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    /// <summary>
    /// This class defines the routines defined for System Permissions Provider
    /// It inherits the Generic ProviderBase Routines and Adds the SystemKeyPermission as a provider on top of it.
    /// This API in addition to authenticating use permission, also gives the settings that user can be provided based on the user access level.
    /// </summary>
    public class AzSystemKeyPermissionProvider : ProviderBase, IAzSystemKeyPermissionProvider, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by GetInstance on its first call and returned on every later call; objects made with
        /// the public constructor are separate from it.
        /// </summary>
        private static AzSystemKeyPermissionProvider instance;
        /// <summary>
        /// Becomes the provider name when Initialize gets a null or empty name, which is always the
        /// case for the instance built by GetInstance.
        /// </summary>
        private readonly string DefaultProviderName = "System Key Provider";
        /// <summary>
        /// Written to config["description"] only when that entry is missing or empty, so a
        /// description passed in by the caller is kept.
        /// </summary>
        private readonly string DefaultProviderDescription = "RM Authorization Manager System Key Permission Provider";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AzSystemKeyPermissionProvider() { }

        #endregion

        #region Public methods

        /// <summary>
        /// Create a instance of the System Key provider
        /// </summary>
        /// <returns></returns>
        public static IAzSystemKeyPermissionProvider GetInstance()
        {
            // The first call creates the instance and initializes it; every later call returns
            // that same object without initializing it again.
            if (instance == null)
            {
                instance = new AzSystemKeyPermissionProvider();
                // Initialize rejects a null config, so an empty collection is passed; with a null
                // name and no description, both defaults above apply.
                instance.Initialize(null, new NameValueCollection());
            }
            return instance;
        }


        /// <summary>
        /// Overriding the Initialize routine defined in the ProviderBase routine.
        /// Perform any initialization specific to this provider.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="config"></param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Only config must be non-null; a null or empty name is replaced rather than rejected.
            if (config == null)
                throw new ArgumentNullException("config");

            // Assign the provider a default name if it doesn't have one
            if (string.IsNullOrEmpty(name))
                name = DefaultProviderName;

            // Add a default "description" attribute to config if the
            // attribute doesn’t exist or is empty
            if (string.IsNullOrEmpty(config["description"]))
            {
                // NameValueCollection.Add appends to an existing key instead of replacing its
                // value, so the empty entry is removed first to leave a single value.
                config.Remove("description");
                config.Add("description", DefaultProviderDescription);
            }

            // Call the base class’s Initialize method
            base.Initialize(name, config);
        }

        /// <summary>
        /// Dispose method of the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
        }


        /// <summary>
        /// Add an instance of the System Key Permission.
        /// </summary>
        /// <param name="name">Name of the System Key Permission</param>
        /// <param name="systemId">System ID of the system the permission is associated with</param>
        /// <param name="systemType">Type of the system the permission is associated defined in KeyType</param>
        /// <param name="rec">Access record whose access level defines the current access permission</param>
        /// <param name="neverExpires">Indicates is the key should never expire</param>
        /// <returns></returns>
        public AzSystemKeyPermission AddSystemKeyPermission(string name, int systemId, int systemType, AccessRecord rec, bool neverExpires, DateTime? expDate, int source, string serialNumber = null)
        {
            // Stays null, and is returned as null, when no stored access level has rec.Name;
            // nothing is written in that case.
            AzSystemKeyPermission sysKeyPermission = null;

            // Exact name match through GetAccessLevel(string); rec must be non-null because
            // rec.Name is read directly.
            AzAccessLevel accessLevel = GetAccessLevel(rec.Name);

            if (accessLevel != null)
            {
                // Gets a new Guid and UTC timestamps; when neverExpires is true, ExpirationDate is
                // null whatever expDate holds, so (true, someDate) stores no date.
                sysKeyPermission = new AzSystemKeyPermission()
                {
                    ID = Guid.NewGuid(),
                    Name = name,
                    SystemID = systemId,
                    KeyType = systemType,
                    AccessLevel_ID = accessLevel.ID,
                    Source = source,
                    SerialNumber = serialNumber,
                    NeverExpires = neverExpires,
                    ExpirationDate = neverExpires ? null : expDate,
                    CreationDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow,
                };
                // Runs after the last field is assigned and before the entity is persisted, the
                // same order every create and update path in this class follows.
                sysKeyPermission.UpdateCheckSum();
                // The overload below commits the entity in its own transaction and returns the
                // same object.
                sysKeyPermission = AddSystemKeyPermission(sysKeyPermission);
            }
            return sysKeyPermission;
        }

        public AzSystemKeyPermission AddSystemKeyPermission(AzSystemKeyPermission sysKeyPermission)
        {
            // The ReadWrite repository starts a new read-committed transaction; Commit saves and
            // completes it. If Commit throws, the using block disposes the uncompleted scope,
            // which rolls the transaction back.
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                repository.SystemKeyPermissions.Add(sysKeyPermission);
                repository.Commit();
            }
            return sysKeyPermission;
        }

        /// <summary>
        /// Changes the name, access level and expiry of an existing key; it returns null and leaves
        /// the passed object untouched when rec.Name matches no access level.
        /// </summary>
        public AzSystemKeyPermission UpdateSystemKeyPermission(AzSystemKeyPermission sysKeyPermission, string name, AccessRecord rec, bool neverExpires, DateTime? expDate)
        {
            AzSystemKeyPermission updatedSysKeyPermission = null;
            AzAccessLevel accessLevel = GetAccessLevel(rec.Name);

            if (accessLevel != null)
            {
                sysKeyPermission.Name = name;
                // The navigation property and the foreign key are both set, so the two agree when
                // the object is attached in the new context.
                sysKeyPermission.AzAccessLevel = accessLevel;
                sysKeyPermission.AccessLevel_ID = accessLevel.ID;
                sysKeyPermission.NeverExpires = neverExpires;
                // Same expiry rule as on add: neverExpires discards expDate.
                sysKeyPermission.ExpirationDate = neverExpires ? null : expDate;
                sysKeyPermission.LastModifiedDate = DateTime.UtcNow;
                sysKeyPermission.UpdateCheckSum();

                // The object may come from an earlier, already disposed repository; the overload
                // below attaches and saves it through a fresh context.
                updatedSysKeyPermission = UpdateSystemKeyPermission(sysKeyPermission);
            }
            return updatedSysKeyPermission;
        }

        public AzSystemKeyPermission UpdateSystemKeyPermission(AzSystemKeyPermission sysKeyPermission)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                repository.SystemKeyPermissions.Update(sysKeyPermission);
                repository.Commit();
            }
            return sysKeyPermission;
        }

        /// <summary>
        /// Unlike GetDetailedSystemKeyPermissions, this applies no Include for AzAccessLevel.
        /// </summary>
        public List<AzSystemKeyPermission> GetSystemKeyPermissions()
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                List<AzSystemKeyPermission> sysKeyPermissions = repository.SystemKeyPermissions.GetAll().ToList<AzSystemKeyPermission>();
                // There is nothing to save here; Commit is called so that the transaction scope is
                // completed and released before dispose.
                repository.Commit();
                return sysKeyPermissions;
            }
        }

        public List<AzSystemKeyPermission> GetDetailedSystemKeyPermissions()
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                // Include loads each key's access level in the same query, so AzAccessLevel is
                // already filled when the list is returned from the disposed context.
                List<AzSystemKeyPermission> sysKeyPermissions = repository.Context.AzSystemKeyPermissions.Include(p => p.AzAccessLevel).ToList();
                repository.Commit();
                return sysKeyPermissions;
            }
        }

        public List<AzSystemKeyPermission> GetLimitedSystemKeyPermission()
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {


                // Keeps only keys whose access level name is neither unlimited identifier,
                // filtering through the loaded navigation property.
                List<AzSystemKeyPermission> sysKeyPermissions = repository.Context.AzSystemKeyPermissions.Include(p => p.AzAccessLevel).
                    Where(p => (p.AzAccessLevel.Name != Resources.Unlimited_Access_ID) && (p.AzAccessLevel.Name !=  Resources.Unlimited_Access_Without_Write_Protect_ID)).ToList();
                repository.Commit();
                return sysKeyPermissions;
            }
        }

        public List<AzSystemKeyPermission> GetSystemKeyPermissions(string name)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                // Asks for a case-insensitive name comparison and returns every match, so there
                // can be several results or an empty list.
                List<AzSystemKeyPermission> sysKeyPermissions = repository.Context.AzSystemKeyPermissions.Where<AzSystemKeyPermission>(p => string.Compare(p.Name, name, true) == 0).ToList<AzSystemKeyPermission>();
                repository.Commit();
                return sysKeyPermissions;
            }
        }

        public AzSystemKeyPermission GetSystemKeyPermission(Guid sysKeyPermissionID)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                // Filters on the primary key, so at most one row matches; FirstOrDefault returns
                // it or null.
                AzSystemKeyPermission sysKeyPermission = repository.SystemKeyPermissions.GetAll(p => p.ID == sysKeyPermissionID, x => x.ID, SortOrder.Descending).FirstOrDefault();
                repository.Commit();
                return sysKeyPermission;
            }
        }

        /// <summary>
        /// Removes a key and, unless its level is an unlimited one, that level too, both in a
        /// single commit; an unknown id does nothing.
        /// </summary>
        public void DeleteSystemKeyPermission(Guid sysKeyPermissionID)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                AzSystemKeyPermission sysKeyPermission = repository.SystemKeyPermissions.GetAll(p => p.ID == sysKeyPermissionID, x => x.ID, SortOrder.Descending).FirstOrDefault();
                if (sysKeyPermission != null)
                {
                    // The id and name are read before Remove, while the key is still attached;
                    // .Value requires the key to have an access level id.
                    Guid accessLevelID = sysKeyPermission.AccessLevel_ID.Value;
                    string accessLevelName = sysKeyPermission.AzAccessLevel.Name;
                    repository.SystemKeyPermissions.Remove(sysKeyPermission);

                    // Limited levels are removed together with this key, while the two unlimited
                    // levels are kept.
                    if ((accessLevelName != Resources.Unlimited_Access_ID) && (accessLevelName != Resources.Unlimited_Access_Without_Write_Protect_ID))
                    {
                        AzAccessLevel accessLevel = repository.AccessLevels.Get(accessLevelID);
                        repository.AccessLevels.Remove(accessLevel);
                    }

                    // Both removals are saved in one SaveChanges inside the same read-committed
                    // transaction.
                    repository.Commit();
                }
            }
        }


        /// <summary>
        /// Adds an instance of the permissions access level associated with the system key
        /// (NOTE: Each key can have only have 1 access level associated with it)
        /// </summary>
        /// <param name="rec">Access record that defines the current access level value</param>
        /// <returns></returns>
        public AzAccessLevel AddSaveAccessLevel(AccessRecord rec)
        {
            // Set in both branches below, so it is null only if the add or update returns null.
            AzAccessLevel accLevel = null;

            // If a level with this name exists, its Data is overwritten; otherwise a new level is
            // inserted.
            AzAccessLevel forceAccLevel = GetAccessLevel(rec.Name);
            if (forceAccLevel != null)
            {
                // Assigns the same name the lookup matched, so the stored name does not change.
                forceAccLevel.Name = rec.Name;
                // The name is XML encoded for the stored record as on insert below, then restored.
                string origName = rec.Name;
                // '&' is replaced before '<', so "A&B<C" becomes "A&amp;B&lt;C" rather than having
                // its new "&lt;" escaped again.
                rec.Name = rec.Name.Replace("&", "&amp;").Replace("<", "&lt;");
                forceAccLevel.Data = rec.ToXMLString();
                // Restores rec.Name so that the caller's record comes back unencoded.
                rec.Name = origName;
                forceAccLevel.LastModifiedDate = DateTime.UtcNow;
                forceAccLevel.UpdateCheckSum();
                // This branch stores the record XML whatever rec.PrimaryKey is, while the insert
                // branch below leaves Data empty for the two unlimited keys.
                accLevel = UpdateAccessLevel(forceAccLevel);
            }
            else
            {
                // The stored Name stays unencoded; only the XML written to Data carries the
                // escaped name.
                AzAccessLevel azAccLevel = new AzAccessLevel()
                {
                    ID = Guid.NewGuid(),
                    Name = rec.Name,
                };

                // (MOD) XML Encoding
                //
                // Implementation:
                // * Used a simple string replacement technique for '&' and '<'
                // * If
                //      - Rec.Name contains a '&' or '<'
                //   Then
                //      - Keep a local copy of the rec.name, 'origNameByDB', and encode the name in the following manner
                //        '&' will be encoded to '&amp;'
                //        '<' will be encoded to '&lt;'
                //   Else
                //        Use the Rec.Name normally (no Xml encoding replacement needed if no matches were found)
                //
                string xmlDataByDB = string.Empty;
                // Stays empty unless the name was encoded, so it also works as the flag that
                // decides whether to restore rec.Name later.
                string origNameByDB = string.Empty;
                
                // Record the data base access level name, used for our AddOrSaveAccessLevel mechanism
          
                if ((rec.Name.Contains("&")) || (rec.Name.Contains("<")))
                {
                    // Example: "R&D" is saved here, then encoded to "R&amp;D" for the XML and
                    // restored afterwards.
                    origNameByDB = rec.Name;

                    // The ampersand is replaced before "<" so the "&" in a new "&lt;" is not
                    // escaped a second time.
                    if (rec.Name.Contains("&"))
                    {
                        rec.Name = rec.Name.Replace("&", "&amp;");
                    }

                    if (rec.Name.Contains("<"))
                    {
                        // Example: "A<B" becomes "A&lt;B"; a name without '&' or '<' skips this
                        // whole block unchanged.
                        rec.Name = rec.Name.Replace("<", "&lt;");
                    }

                }

                // The two unlimited primary keys get an empty Data string; every other record gets
                // its XML.
                if (rec.PrimaryKey != (int)ASK.Interface.AccessLevelNames.UNLIMITED
                    && rec.PrimaryKey != (int)ASK.Interface.AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT)
                {
                    xmlDataByDB += rec.ToXMLString();
                }
                
                //Restore the access level name, Handing (MOD) - end
                if (origNameByDB != string.Empty)
                {
                    // Runs only when encoding happened, which puts the caller's original name
                    // back.
                    rec.Name = origNameByDB;
                }
                
                // An empty string for the unlimited keys, or the encoded record XML for any other
                // key.
                azAccLevel.Data = xmlDataByDB;
                azAccLevel.CreationDate = DateTime.UtcNow;
                azAccLevel.LastModifiedDate = DateTime.UtcNow;

                // The checksum is taken after Data and both timestamps are set, just before
                // insert.
                azAccLevel.UpdateCheckSum();
                accLevel = AddAccessLevel(azAccLevel);
            }
            return accLevel;
        }

        /// <summary>
        /// Adds an instance of the permissions access level associated with the system key
        /// </summary>
        /// <param name="accessLevel"></param>
        /// <returns></returns>
        public AzAccessLevel AddAccessLevel(AzAccessLevel accessLevel)
        {
            // Persists the entity exactly as given, so the caller must already have set ID,
            // timestamps and checksum.
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                repository.AccessLevels.Add(accessLevel);
                repository.Commit();
            }
            return accessLevel;
        }

        /// <summary>
        /// Adds the default Access Levels
        /// </summary>
        /// <param name="name">A string of the access level name</param>
        /// <param name="fldCode">A string representing the FieldCode value</param>
        /// <returns></returns>
        public AzAccessLevel AddDefaultAccessLevels(string name, string fldCode)
        {
            // Builds the record XML by string concatenation with name and fldCode inserted as
            // given; name "Full" yields "\t\t<AccessName> Full </AccessName>\n", with a space on
            // each side of the value.
            String accessLevelData = "";
            // Access level Record
            accessLevelData += "\t<Record>\n";

            // Access level Name
            accessLevelData += "\t\t<AccessName> ";
            accessLevelData += name;
            accessLevelData += " </AccessName>\n";

            // Field Code
            accessLevelData += "\t\t<FieldCode> ";
            accessLevelData += fldCode;
            accessLevelData += " </FieldCode>\n";

            // Limited data record num
            accessLevelData += "\t\t<LimitedDataRecordNum> ";
            // Formats the constant 0, so default levels always store "0" here, and OTAPStatus
            // below is always "true".
            string recordNum = string.Format("{0}", 0);
            accessLevelData += recordNum;
            accessLevelData += " </LimitedDataRecordNum>\n";

            // OTAP status
            accessLevelData += "\t\t<OTAPStatus> ";
            accessLevelData += "true";
            accessLevelData += " </OTAPStatus>\n";

            // End of access level definition
            accessLevelData += "\t</Record>\n";

            // ReadOnly is set to true only on this creation path; the levels built by
            // AddSaveAccessLevel leave it unset.
            AzAccessLevel unlimitedAccessLevel = new AzAccessLevel()
            {
                ID = Guid.NewGuid(),
                Name = name,
                Data = accessLevelData,
                CreationDate = DateTime.UtcNow,
                LastModifiedDate = DateTime.UtcNow,
                ReadOnly = true,
            };

            unlimitedAccessLevel.UpdateCheckSum();

            return AddAccessLevel(unlimitedAccessLevel);
        }

        /// <summary>
        /// Returns every access level; the list is empty when there are none.
        /// </summary>
        public List<AzAccessLevel> GetAccessLevels()
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                List<AzAccessLevel> accessLevels = repository.AccessLevels.GetAll().ToList<AzAccessLevel>();
                repository.Commit();
                return accessLevels;
            }
        }
        /// <summary>
        /// Filters on the primary key and returns the match or null.
        /// </summary>
        public AzAccessLevel GetAccessLevel(Guid accessLevelID)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                AzAccessLevel accessLevel = repository.AccessLevels.GetAll(p => p.ID == accessLevelID, x => x.ID, SortOrder.Descending).FirstOrDefault();
                repository.Commit();
                return accessLevel;
            }
        }

        /// <summary>
        /// Exact match with ==; if several levels share a name, the descending sort on ID makes the
        /// one with the highest ID win.
        /// </summary>
        public AzAccessLevel GetAccessLevel(string name)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                AzAccessLevel accessLevel = repository.AccessLevels.GetAll(p => p.Name == name, x => x.ID, SortOrder.Descending).FirstOrDefault();
                repository.Commit();
                return accessLevel;
            }
        }

        /// <summary>
        /// Attaches the possibly detached entity in a new context and commits it in its own
        /// transaction.
        /// </summary>
        public AzAccessLevel UpdateAccessLevel(AzAccessLevel accessLevel)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                repository.AccessLevels.Update(accessLevel);
                repository.Commit();
            }
            return accessLevel;
        }

        /// <summary>
        /// True as soon as any key's access level has this exact name; false when none does.
        /// </summary>
        public bool IsAccessLevelAssigned(string name)
        {
            bool isAssigned = false;

            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                AzSystemKeyPermission sysKeyPermission = repository.SystemKeyPermissions.GetAll(p => p.AzAccessLevel.Name == name, x => x.ID, SortOrder.Descending).FirstOrDefault();
                if (sysKeyPermission != null)
                {
                    isAssigned = true;
                }
                repository.Commit();
            }

            return isAssigned;
        }


        /// <summary>
        /// Runs in a ReadOnly repository, which uses read uncommitted; Commit still calls
        /// SaveChanges, so the removal is written.
        /// </summary>
        public void DeleteAccessLevel(Guid accessLevelID)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                AzAccessLevel accessLevel = repository.AccessLevels.GetAll(p => p.ID == accessLevelID, x => x.ID, SortOrder.Descending).FirstOrDefault();
                if (accessLevel != null)
                {
                    repository.AccessLevels.Remove(accessLevel);
                    repository.Commit();
                }
                else
                {
                    // Not found throws a plain Exception whose message is formatted with an empty
                    // string, tagged in Data with ErrorDefinition.RecordNotFound so callers can
                    // tell this case apart.
                    System.Exception ex = new Exception(string.Format(Resources.Access_Record_Not_Found, ""));
                    ex.Data.Add(ErrorDefinition.RecordNotFound, ErrorDefinition.RecordNotFound);
                    throw ex;
                }
            }
        }

        public void DeleteAccessLevel(string name)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                // Name match with ==, the highest ID first when there are duplicates, so only that
                // one level is removed.
                AzAccessLevel accessLevel = repository.AccessLevels.GetAll(p => p.Name == name, x => x.ID, SortOrder.Descending).FirstOrDefault();
                if (accessLevel != null)
                {
                    repository.AccessLevels.Remove(accessLevel);
                    repository.Commit();
                }
                else
                {
                    // Same not-found handling as the Guid overload, but the message includes the
                    // name.
                    System.Exception ex = new Exception(string.Format(Resources.Access_Record_Not_Found, name));
                    ex.Data.Add(ErrorDefinition.RecordNotFound, ErrorDefinition.RecordNotFound);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// No Commit is called, so the uncompleted scope is disposed and the transaction aborts;
        /// nothing was written, and the list has already been materialized by ToList.
        /// </summary>
        public List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions()
        {
            List<AzMemberSystemKeyPermission> memSystemKeyPermissions = null;
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                memSystemKeyPermissions = repository.MemberSystemKeyPermissions.GetAll().ToList<AzMemberSystemKeyPermission>();
            }
            return memSystemKeyPermissions;
        }
        public List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions(string memberName)
        {
            List<AzMemberSystemKeyPermission> memSystemKeyPermissions = null;
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadOnly))
            {
                // Filters through the aspnet_Users navigation on an exact user name, sorted by ID
                // descending; the result is empty, not null, when nothing matches.
                memSystemKeyPermissions = repository.MemberSystemKeyPermissions.GetAll(p => p.aspnet_Users.UserName == memberName, x => x.ID, SortOrder.Descending).ToList<AzMemberSystemKeyPermission>();
            }
            return memSystemKeyPermissions;
        }

        /// <summary>
        /// Removes one member assignment, its system key, and that key's access level when it is
        /// limited and used by no other key; an unknown id does nothing.
        /// </summary>
        public void DeleteMemberSystemKeyPermission(Guid id)
        {
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWrite))
            {
                AzMemberSystemKeyPermission memKeyPermission = repository.MemberSystemKeyPermissions.GetAll(p => p.ID == id, x => x.ID, SortOrder.Descending).FirstOrDefault<AzMemberSystemKeyPermission>();
                if (memKeyPermission != null)
                {
                    Guid? azSysKeyPermID = memKeyPermission.SystemKey_ID;
                    Guid? azAccLvlId = memKeyPermission.AzSystemKeyPermission.AccessLevel_ID;
                    // ?. leaves the name null when no access level is loaded; a null name is
                    // unequal to both unlimited identifiers, so such a level counts as limited.
                    string accessLevelName = memKeyPermission.AzSystemKeyPermission.AzAccessLevel?.Name;
                    bool shouldRemAccessLevel = false;

                    // Counts every key that points at the same access level, including the key
                    // being deleted here.
                    List<AzSystemKeyPermission> sysKeyPermissions = repository.SystemKeyPermissions.GetAll(p => p.AccessLevel_ID == azAccLvlId, x => x.ID, SortOrder.Descending).ToList<AzSystemKeyPermission>();
                    // A limited access level is removed only when exactly one key uses it, which is the
                    // key being deleted here; the shared unlimited levels are kept.
                    if ((sysKeyPermissions != null) && (sysKeyPermissions.Count == 1)
                        && (accessLevelName != Resources.Unlimited_Access_ID) && (accessLevelName != Resources.Unlimited_Access_Without_Write_Protect_ID))
                    {
                        shouldRemAccessLevel = true;
                    }
                    // The assignment is removed first, then its key and its level by id, all saved
                    // in one commit.
                    repository.MemberSystemKeyPermissions.Remove(memKeyPermission);
                    if (azSysKeyPermID.HasValue)
                    {
                        // Skipped when the assignment has no SystemKey_ID.
                        repository.SystemKeyPermissions.Remove(azSysKeyPermID.Value);
                    }
                    if ((shouldRemAccessLevel) && (azAccLvlId.HasValue))
                    {
                        // Both conditions are required: the level must be limited and used only by
                        // this key, and the key must have an access level id.
                        repository.AccessLevels.Remove(azAccLvlId.Value);
                    }
                    // All removals are saved in one SaveChanges inside a single read-committed
                    // transaction.
                    repository.Commit();
                }
            }
        }

        #endregion
    }
}
