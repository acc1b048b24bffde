using AutoMapper;
using GALRANIA.Core.DAL.Repository;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.DALUtils
{
    public static class RepositoryExtensions
    {
        /// <summary>
        /// Reads the stored rows of TEntity that match the predicate and maps them to TDto.
        /// Any repository can read any entity type, as FlightDal reads route points, crew and ATC.
        /// </summary>
        public static async Task<List<TDto>> GetWithPredicateMap<TEntity, TDto>(this IRepository repository, IMapper mapper, Expression<Func<TEntity, bool>> predicate) where TEntity : RealmObject
        {
            using (var realm = RealmProvider.Create())
            {
                return mapper.Map<List<TDto>>(realm.All<TEntity>().Where(predicate).ToList());
            }
        }
    }
}
