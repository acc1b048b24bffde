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
            return Realm.GetInstance(DalServices.Configuration);
        }
    }
}
