/*
 * Default sync options stored in product settings: sync timing and type, marker and trash flags,
 * and the name of the system folder.
 */
using System.Reflection;

namespace TorbeRo.Box.Engine
{
	[Obfuscation]
	public class CommonOptions
	{
		public DateProirity SyncDate;
		/// <summary>
		/// Sync runs automatically unless changed; the enum fields without an initializer start at
		/// their zero values.
		/// </summary>
		public ManualAuto SyncType = ManualAuto.auto;
		public long SyncPeriod = 30; // sec
		public YesNo UseSyncMarker;
		public YesNo DeleteToTrash;
		public string SystemFolder = ".CloudBerryBoxSync";
	}
}
