/*
 * Enumerations that name two-way choices, such as yes or no and manual or auto, along with the
 * kinds of sync operations and engine actions.
 */
namespace TorbeRo.Box.Engine {
	[System.Reflection.Obfuscation]
	public enum YesNo {
		/// <summary>
		/// The first member has value 0, so an uninitialized YesNo field reads as yes, not no.
		/// </summary>
		yes,
		no
	};

	[System.Reflection.Obfuscation]
	public enum ManualAuto {
		manual,
		auto
	};

	[System.Reflection.Obfuscation]
	public enum CommonUnique {
		common,
		unique
	};

	[System.Reflection.Obfuscation]
	public enum SyncOperation {
		/// <summary>
		/// Nothing has value 0, so it is the default for SyncOperation.
		/// </summary>
		Nothing,
		Upload,
		UploadMarker,
		Download,
		Doubleload,
		Delete,
		DeleteFromCloud,
		DeleteFromLocal,
		Update,
		Trash,
		Both,
		Something,
		OnlyUpload,
		OnlyDownload,
		Uploaded,
		Downloaded,
		DeletedFromCloud,
		DeletedFromLocal,
		SyncComplete,
		SyncSkipped,
		CreateFolder
	};

	[System.Reflection.Obfuscation]
	public enum EngineAction {
		DownloadMetadata,
		UploadMetadata,
		SyncUpload,
		SyncDownload,
		SyncDelete,
		BackupMetadata,
		RestoreMetadata,
		CloudRestoreMetadata,
		BackgroundSync
	};

	[System.Reflection.Obfuscation]
	public enum DateProirity {
		cloud,
		local
	};
}
