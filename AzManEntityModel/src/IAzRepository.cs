/*
 * Declares an enum of database operation modes and the generic repository contract that
 * AzRepository implements for entities keyed by EntityBase.ID.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AzMan.EntityModel
{
    public enum DBOperation
    {
        None,
        Read,
        Write,
        ReadOnly,
        ReadWrite,
        ReadWriteSerializable,
        DirtyRead,
        SinglePhaseWrite,
        ReadUncommitted,
        ReadCommitted
    }

    /// <summary>
    /// TKey must be IComparable. At run time, AzRepository's key lookups accept only Guid, int and
    /// string keys.
    /// </summary>
    public interface IAzRepository<TEntity, TKey>
        where TEntity : EntityBase<TKey>
        where TKey : IComparable
    {
        /// <summary>
        /// Add, Remove and Update are expected only to stage changes, which take effect when the
        /// context is saved.
        /// </summary>
        TEntity Add(TEntity entity);
        TEntity Get(TKey key);
        TEntity GetNoTracking(TKey key);
        bool Exists(Expression<Func<TEntity, bool>> expression);
        void Remove(TEntity entity);
        void Remove(TKey ID);
        void Update(TEntity entity);
        IEnumerable<TEntity> GetAll();
        long GetAllCount();
    }
}
