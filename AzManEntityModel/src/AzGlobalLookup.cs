/*
 * Maps a lookup row holding CurrentRID, an instance GUID and two flags that enable machine and
 * user authentication.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace AzMan.EntityModel
{
    [Table("AzGlobalLookup")]
    public class AzGlobalLookup : EntityBase<System.Guid>
    {
        public int CurrentRID { get; set; }
        public Guid AppInstanceID { get; set; }
        public bool EnableMachineAuth { get; set; }
        public bool EnableUserAuth { get; set; }
    }
}
