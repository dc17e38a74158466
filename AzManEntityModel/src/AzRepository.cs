/*
 * Generic Entity Framework repository for entities keyed by EntityBase.ID. Add, Remove and Update
 * only set the change-tracker state on the context; nothing is written until the caller saves
 * through Context. Key lookups use a predicate built by IsEqual, which can run in memory against
 * DbSet.Local or be translated into a database query. Tracking lookups check already-tracked
 * entities before querying. The filtered GetAll selects rows in the database and sorts them in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

namespace AzMan.EntityModel
{
    public class AzRepository<TEntity, TKey> : IAzRepository<TEntity, TKey>
        where TEntity : EntityBase<TKey>
        where TKey : IComparable
    {
        /// <summary>
        /// Any repository given the same context shares its change tracker, so their pending
        /// changes are saved together.
        /// </summary>
        protected AzmanContext context;

        public AzRepository(AzmanContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Resolved from the context on each access rather than stored.
        /// </summary>
        protected DbSet<TEntity> DbSet
        {
            get { return context.Set<TEntity>(); }
        }

        public AzmanContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Returns the same instance it was given, now tracked as Added.
        /// </summary>
        public virtual TEntity Add(TEntity entity)
        {
            DoAdd(entity);
            return entity;
        }
        public virtual TEntity Get(TKey key)
        {
            return DoGetByKey(key);
        }
        public virtual TEntity GetNoTracking(TKey key)
        {
            return DoGetByKeyNoTracking(key);
        }
        public virtual bool Exists(Expression<Func<TEntity, bool>> expression)
        {
            return DoExists(expression);
        }
        public virtual void Remove(TEntity entity)
        {
            DoRemove(entity);
        }
        /// <summary>
        /// Uses the tracking lookup so the instance marked Deleted is the one the context already
        /// holds, if any. A key with no match throws a plain Exception.
        /// </summary>
        public virtual void Remove(TKey ID)
        {
            TEntity entity = DoGetByKey(ID);
            if (entity == null)
            {
                throw new Exception("Item not exist");
            }
            DoRemove(entity);
        }
        /// <summary>
        /// The existence check uses a no-tracking query. That way it does not attach a second
        /// instance with the same key, which would clash when DoUpdate attaches the passed entity.
        /// </summary>
        public virtual void Update(TEntity entity)
        {
            TEntity exist = DoGetByKeyNoTracking(entity.ID);
            if (exist == null)
            {
                throw new Exception("Item not exist");
            }
            DoUpdate(entity);
        }
        public virtual IEnumerable<TEntity> GetAll()
        {
            return DbSet.ToList<TEntity>();
        }
        public virtual IEnumerable<TEntity> GetAll(
            Expression<Func<TEntity, bool>> expression,
            Expression<Func<TEntity, object>> sortPredicate,
            SortOrder sortOrder)
        {
            return DoFindAll(expression, sortPredicate, sortOrder);
        }
        /// <summary>
        /// The count runs in the database, and its int result is widened to long.
        /// </summary>
        public virtual long GetAllCount()
        {
            return DbSet.Count<TEntity>();
        }
        
        protected void DoAdd(TEntity entity)
        {
            context.Entry<TEntity>(entity).State = EntityState.Added;
        }
        /// <summary>
        /// Searches tracked entities first, including added but unsaved ones, and queries the
        /// database only when none matches. A missing key returns null.
        /// </summary>
        protected TEntity DoGetByKey(TKey key)
        {
            TEntity instance = DbSet.Local.Where<TEntity>(IsEqual(key).Compile()).FirstOrDefault<TEntity>();
            if (instance == null)
            {
                instance = DbSet.Where<TEntity>(IsEqual(key)).FirstOrDefault<TEntity>();
            }

            return instance;
        }
        protected TEntity DoGetByKeyNoTracking(TKey key)
        {
            return DbSet.AsNoTracking().FirstOrDefault<TEntity>(IsEqual(key));
        }
        /// <summary>
        /// Same local-then-database order as DoGetByKey, but for any predicate. The expression is
        /// compiled for the in-memory pass.
        /// </summary>
        protected TEntity DoFind(Expression<Func<TEntity, bool>> expression)
        {
            TEntity instance = DbSet.Local.Where<TEntity>(expression.Compile()).FirstOrDefault<TEntity>();
            if (instance == null)
            {
                instance = DbSet.Where<TEntity>(expression).FirstOrDefault<TEntity>();
            }

            return instance;
        }
        protected TEntity DoFindNoTracking(Expression<Func<TEntity, bool>> expression)
        {
            return DbSet.AsNoTracking().FirstOrDefault<TEntity>(expression);
        }
        /// <summary>
        /// Counts matching database rows only, so tracked but unsaved entities do not make this
        /// true.
        /// </summary>
        protected bool DoExists(Expression<Func<TEntity, bool>> expression)
        {
            return DbSet.Count<TEntity>(expression) != 0;
        }
        protected void DoRemove(TEntity entity)
        {
            context.Entry<TEntity>(entity).State = EntityState.Deleted;
        }
        /// <summary>
        /// Setting Modified attaches a detached entity and flags every property as changed, so the
        /// whole row is written on save.
        /// </summary>
        protected void DoUpdate(TEntity entity)
        {
            context.Entry<TEntity>(entity).State = EntityState.Modified;
        }
        protected IEnumerable<TEntity> DoFindAll(
            Expression<Func<TEntity, bool>> expression,
            Expression<Func<TEntity, object>> sortPredicate,
            SortOrder sortOrder)
        {
            // The filter runs in the database. Holding the result as IEnumerable makes the
            // ordering below run in memory with the compiled key selector.
            IEnumerable<TEntity> list = DbSet.Where<TEntity>(expression);
            if(sortPredicate != null)
            {
                // Any other SortOrder value, such as Unspecified, falls through and returns the
                // filtered rows unsorted.
                switch (sortOrder)
                {
                    case SortOrder.Ascending:
                        return list.OrderBy(sortPredicate.Compile()).ToList<TEntity>();
                    case SortOrder.Descending:
                        return list.OrderByDescending(sortPredicate.Compile()).ToList<TEntity>();
                }
            }
            return list.ToList<TEntity>();
        }

        private Expression<Func<TEntity, bool>> getDefaultExpression()
        {
            return o => true;
        }

        /// <summary>
        /// Builds a predicate comparing the entity's ID with the key. Guid keys are compared
        /// through ToString on both sides. Int and string keys use object.Equals against the boxed
        /// constant. A null string key passes neither type test and throws NotSupportedException,
        /// as does any other key type.
        /// </summary>
        private Expression<Func<TEntity, bool>> IsEqual(TKey key)
        {
            if (key is System.Guid)
            {

                // For a Guid key g this yields o => o.ID.ToString() == g.ToString().
                var parameter = Expression.Parameter(typeof(TEntity), "o");
                return Expression.Lambda<Func<TEntity, bool>>(
                       Expression.Equal(
                           Expression.Call(Expression.Property(parameter, typeof(EntityBase<TKey>).GetProperty("ID").GetGetMethod())
                           , typeof(object).GetMethod("ToString", Type.EmptyTypes))
                           , Expression.Call(Expression.Constant(key), typeof(object).GetMethod("ToString", Type.EmptyTypes))), parameter);

            }
            else if ((key is int) || (key is string))
            {
                var parameter = Expression.Parameter(typeof(TEntity), "o");

                // For key 5 this yields o => o.ID.Equals((object)5).
                return Expression.Lambda<Func<TEntity, bool>>(
                       Expression.Call(Expression.Property(parameter, typeof(EntityBase<TKey>).GetProperty("ID").GetGetMethod())
                       , typeof(object).GetMethod("Equals", new Type[] { typeof(object) }), Expression.Convert(Expression.Constant(key), typeof(object))), parameter);

            }
            else
            {
                throw new NotSupportedException("The entity key type is not supported!");
            }
        }
    }
}
