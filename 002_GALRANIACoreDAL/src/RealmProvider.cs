using GALRANIA.Core.Common.Keys;
using Realms;

namespace GALRANIA.Core.DAL
{
    public static class RealmProvider
    {
        /// <summary>
        /// Opens the app's realm with the configuration of DalServices.InitRealm; the caller disposes it.
        /// </summary>
        public static Realm Create()
        {
            var config = new RealmConfiguration
            {
                SchemaVersion = CommonConstants.RealmDataBaseVersion,
                MigrationCallback = (migration, oldSchemaVersion) =>
                {
                },
                ShouldDeleteIfMigrationNeeded = true
            };

            return Realm.GetInstance(config);
        }
    }
}
