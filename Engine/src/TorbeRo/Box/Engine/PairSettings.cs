/*
 * Settings of one folder pair, copied field by field by Clone so that a copy can be edited without
 * touching the original. When no ID was set, the first read makes one from a new GUID.
 */
using System;
using System.Reflection;

namespace TorbeRo.Box.Engine
{
	[Obfuscation]
	public class PairSettings : ICloneable
	{
		private string m_id;

		public bool StatusChanged = true;

		public string ID
		{
			get
			{
				// The first read fixes the ID. Clone reads it, so a copy and its source always
				// share the same ID.
				return m_id ?? (m_id = Guid.NewGuid().ToString());
			}

			set
			{
				m_id = value;
			}
		}

		public bool Active;
		public string Name;
		public string LocalFolder;
		public string CloudFolder;
		public Guid AccountID;
		public CommonUnique Settings;
		public DateProirity SyncDate;
		public ManualAuto SyncType = ManualAuto.auto;
		public long SyncPeriod = 30; // sec
		public YesNo UseSyncMarker;
		public YesNo DeleteToTrash;

		public object Clone()
		{
			PairSettings result = new PairSettings();
			result.StatusChanged = StatusChanged;
			result.ID = ID;
			result.Active = Active;
			result.Name = Name;
			result.LocalFolder = LocalFolder;
			result.CloudFolder = CloudFolder;
			result.AccountID = AccountID;
			result.Settings = Settings;
			result.SyncDate = SyncDate;
			result.SyncType = SyncType;
			result.SyncPeriod = SyncPeriod;
			result.UseSyncMarker = UseSyncMarker;
			result.DeleteToTrash = DeleteToTrash;
			return result;
		}
	}
}
