/*
 * Keeps the set of connected app names as one comma-separated value under a single secure-storage
 * key. AddApp and RemoveApp read the whole list through GetAll, change it, and write it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GALRANIA.Core.Services.ConnectedApps
{
	public static class ConnectedAppsHelper
	{
		const string _key = "ConnectedApps";
		public static async Task<List<string>> GetAll()
		{
			try
			{
				var values = await SecureStorage.GetAsync(_key);

				if (values != null && !string.IsNullOrEmpty(values))
				{
					return values.Split(',').ToList();
				}
				return new List<string>();
			}
			catch (Exception)
			{
				return new List<string>();
			}
		}
		public static async Task RemoveApp(string appName)
		{
			var values = await GetAll();
			// With nothing stored, RemoveApp writes nothing. Otherwise the list is saved sorted
			// even when the name was absent.
			if (values.Any())
			{
				if (values.Contains(appName))
				{
					values = values.Where(x => x != appName).ToList();
				}
				values.Sort();
				await SecureStorage.SetAsync(_key, string.Join(",", values));
			}
		}
		public static async Task AddApp(string appName)
		{
			var values = await GetAll();
			if (values.Any())
			{
				if (!values.Contains(appName))
				{
					values.Add(appName);
				}
				values.Sort();
				await SecureStorage.SetAsync(_key, string.Join(",", values));
			}
			else
			{
				// The first name is written as it is, since a one-element list needs no sorting.
				values.Add(appName);
				await SecureStorage.SetAsync(_key, string.Join(",", values));
			}
		}
	}
}
