/*
 * Fixed display names for connected apps, with trademark symbols written as Unicode escapes.
 * ConnectedAppsHelper stores names joined by commas, so a comma inside a name would split it.
 */
namespace GALRANIA.Core.Services.ConnectedApps
{
	public static class AppNames
	{
		public const string Lido = "Lido mPilot\u2122";
		public const string TailLog = "TailLog\u00AE";
		public const string GarminPilot = "Garmin Pilot\u2122";
		public const string Guru2Business = "Guru2 Business";
		public const string Guru2Regional = "Guru2 Regional";
		public const string Guru2A3xx = "Guru2 A3xx";
		public const string Guru2PCX = "Guru2 PC-X";
		public const string Guru2B7x7MD = "Guru2 B7x7-MD";
	}
}
