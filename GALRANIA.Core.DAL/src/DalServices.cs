/*
 * Opens the app's Realm database, wipes its stored data, and reports whether the saved session
 * time is older than thirty minutes. Every Realm instance comes from InitRealm with the same
 * Configuration, one opening at a time, and DeleteAllDateBase gets its instance that way too.
 */
using Realms;
using GALRANIA.Core.Common.HelperClasses;
using System;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Entities;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Common.Keys;

namespace GALRANIA.Core.DAL
{
    public class DalServices : IDalServices
    {
        #region private




        #region SemaphoreSlim
        /// <summary>
        /// Static, so its single permit is shared by all instances and at most one Realm opening
        /// runs at a time.
        /// </summary>
        static readonly System.Threading.SemaphoreSlim semaphore =
        new System.Threading.SemaphoreSlim(1, 1);
        #endregion

        #endregion

        public bool IsSessionExpired()
        {
            var savedTime = AppSetting.Instance.GetValueOrDefault(CommonConstants.SessionReceivedKey, DateTime.MinValue);
            // With no saved time, the default DateTime.MinValue makes the session expired; a time
            // saved at 12:00 is still valid at 12:30 and expired just after.
            if ((DateTime.UtcNow - savedTime).TotalMinutes <= 30)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes all database
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteAllDateBase()
        {
            try
            {
                using (var realm = await InitRealm())
                {
                    // All seven types are removed in one write transaction, so if a removal throws
                    // before Commit, the transaction is disposed uncommitted and nothing is
                    // removed.
                    using (var transaction = realm.BeginWrite())
                    {
                        realm.RemoveAll<FlightListItem>();
                        realm.RemoveAll<Airport>();
                        realm.RemoveAll<Atc>();
                        realm.RemoveAll<Crew>();
                        realm.RemoveAll<RoutePoint>();
                        realm.RemoveAll<Flight>();
                        realm.RemoveAll<DbPdf>();
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Utils.TrackErrorWithAdditionalParam(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes the realm.
        /// </summary>
        /// <returns>The realm.</returns>
        public async Task<Realm> InitRealm()
        {
            await semaphore.WaitAsync();
            try
            {
                return await Realm.GetInstanceAsync(Configuration);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
            finally
            {
                // Released in finally, so a failed opening does not hold the permit and block
                // later callers.
                semaphore.Release();
            }
        }

        /// <summary>
        /// The app's realm, as InitRealm and RealmProvider open it.
        /// </summary>
        internal static RealmConfiguration Configuration
        {
            get
            {
                // A new configuration is built on each read; with ShouldDeleteIfMigrationNeeded, a
                // schema version change deletes the existing database instead of migrating it.
                var config = new RealmConfiguration
                {
                    SchemaVersion = CommonConstants.RealmDataBaseVersion,
                    MigrationCallback = (migration, oldSchemaVersion) =>
                    {
                    },
                    ShouldDeleteIfMigrationNeeded = true
                };

                return config;
            }
        }
    }
}
