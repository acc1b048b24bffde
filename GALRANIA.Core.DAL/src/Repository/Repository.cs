using GALRANIA.Core.Entities.Interfaces;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Repository
{
    /// <summary>
    /// Non-generic face of every repository, so extensions can query any entity type from one.
    /// </summary>
    public interface IRepository
    {
    }

    /// <summary>
    /// Base of the repositories: each call opens its own realm and disposes it afterwards.
    /// </summary>
    public class Repository<T> : IRepository where T : RealmObject, IEntity
    {
        /// <summary>
        /// Stamps the creation time of new rows; with update, a stored row with the same primary key is replaced.
        /// </summary>
        protected Task InsertOrUpdateAsync(T entity, bool update)
        {
            return InsertCollections(new List<T> { entity }, update);
        }

        protected async Task InsertCollections(List<T> entities, bool update)
        {
            using (var realm = RealmProvider.Create())
            {
                realm.Write(() =>
                {
                    foreach (var entity in entities)
                    {
                        if (entity.CreatedDate == default)
                        {
                            entity.CreatedDate = DateTimeOffset.UtcNow;
                        }

                        realm.Add(entity, update);
                    }
                });
            }
        }

        /// <summary>
        /// Removes the stored row with the entity's primary key; false when none is stored.
        /// </summary>
        protected async Task<bool> Remove(T entity)
        {
            var primaryKey = typeof(T).GetProperties().First(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);
            using (var realm = RealmProvider.Create())
            {
                var stored = realm.Find<T>(primaryKey.GetValue(entity));
                if (stored == null)
                {
                    return false;
                }

                realm.Write(() => realm.Remove(stored));
                return true;
            }
        }

        /// <summary>
        /// Removes every stored row that matches, e.g. the rows of a flight before they are saved again.
        /// </summary>
        protected async Task RemoveWhere(Func<T, bool> predicate)
        {
            using (var realm = RealmProvider.Create())
            {
                realm.Write(() =>
                {
                    foreach (var stored in realm.All<T>().Where(predicate).ToList())
                    {
                        realm.Remove(stored);
                    }
                });
            }
        }
    }
}
