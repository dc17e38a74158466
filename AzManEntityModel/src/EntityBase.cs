/*
 * Base for entities keyed by a single ID property, which the repository's key lookups read by
 * name.
 */
using System.ComponentModel.DataAnnotations;

namespace AzMan.EntityModel
{
    public abstract class EntityBase<TKey>
    {
        [Key]
        public TKey ID { get; set; }
    }
}
