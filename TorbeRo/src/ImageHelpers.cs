/*
 * Static helpers for graying bitmaps, picking account icons, shortening paths, masking secret XML
 * values, display texts for log levels and engine actions, and running code on a control's UI
 * thread.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Client.Options;
using Resources;

public static class ImageHelpers
{
	public static Bitmap ToGrayscale(Bitmap original)
	{
		Bitmap bitmap = new Bitmap(original.Width, original.Height);
		Graphics graphics = Graphics.FromImage(bitmap);
		// Each output channel becomes 0.3R + 0.59G + 0.11B and alpha is kept; pure red (255,0,0)
		// becomes about (76,76,76).
		ColorMatrix colorMatrix = new ColorMatrix(new float[][]
		{
			new float[]
			{
				0.3f,
				0.3f,
				0.3f,
				0f,
				0f
			},
			new float[]
			{
				0.59f,
				0.59f,
				0.59f,
				0f,
				0f
			},
			new float[]
			{
				0.11f,
				0.11f,
				0.11f,
				0f,
				0f
			},
			new float[]
			{
				0f,
				0f,
				0f,
				1f,
				0f
			},
			new float[]
			{
				0f,
				0f,
				0f,
				0f,
				1f
			}
		});
		ImageAttributes imageAttributes = new ImageAttributes();
		imageAttributes.SetColorMatrix(colorMatrix);
		graphics.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, imageAttributes);
		imageAttributes.Dispose();
		graphics.Dispose();
		return bitmap;
	}
	public static void OpenPathAsync(string path)
	{
		if (string.IsNullOrEmpty(path)) return;
		// Process.Start runs on its own thread so the caller isn't blocked, and a failure is only
		// logged.
		new Thread(delegate()
		{
			try
			{
				System.Diagnostics.Process.Start(path);
			}
			catch (Exception exc)
			{
				Log.Warn(string.Format(StringTable.GetString141(), path), exc);
			}
		}).Start();
	}
	public static Bitmap GetAccountIcon(PairSettings pairSettings, out Settings accountSettings)
	{
		// Falls back to a blank 16x16 bitmap with null settings when the account or its settings
		// are missing, and to a blank bitmap with settings set for an undefined cloud type.
		Bitmap result = new Bitmap(16, 16);
		accountSettings = null;
		SolleToAccountSettings accountSettingsById = ProductSettings.RegisteredAccounts.GetById(pairSettings.AccountID.ToString());
		if (accountSettingsById == null)
		{
			Log.InfoFormat(StringTable.GetString119(), pairSettings.AccountID, pairSettings.Name);
			return result;
		}
		accountSettings = accountSettingsById.Settings;
		if (accountSettings == null)
		{
			Log.InfoFormat(StringTable.GetString119(), pairSettings.AccountID, pairSettings.Name);
			return result;
		}
		CloudType cloudType = accountSettings.CloudType;
		if (cloudType != CloudType.NotDefined)
		{
			// Inactive pairs get a new grayscale copy of the storage's 16-pixel image.
			result = (pairSettings.Active ? CloudStorageHelper.StoragesResources[cloudType].Image16 : ImageHelpers.ToGrayscale(CloudStorageHelper.StoragesResources[cloudType].Image16));
		}
		return result;
	}
	public static string ShortenPath(string source)
	{
		source = source.Trim(new char[]
		{
			'\\'
		});
		string result = string.Empty;
		try
		{
			// Example: C:\a\b\c\ trims to C:\a\b\c, which has three backslashes; the root trims to
			// C:, and the appended backslash makes GetDirectoryName return the full path, so
			// GetFileName yields c; both fill the format.
			if (source.Count(c => c == '\\') > 1)
			{
				result = string.Format(StringTable.GetString120(), 
                    Path.GetPathRoot(source).Trim(new char[]
                        {
                            '\\'
                        }), Path.GetFileName(Path.GetDirectoryName(source + StringTable.GetString121())));
			}
			else
			{
				result = source;
			}
		}
		catch (Exception ex)
		{
			Log.Info(StringTable.GetString122() + source, ex);
			result = source;
		}
		// Covers a format result that is empty by returning the trimmed input instead.
		if (string.IsNullOrEmpty(result))
		{
			result = source;
		}
		return result;
	}
	public static string RedactSecrets(string log)
	{
		string[] array = new string[]
		{
			StringTable.GetString123(),
			StringTable.GetString124(),
			StringTable.GetString125(),
			StringTable.GetString126(),
			StringTable.GetString127(),
			StringTable.GetString128(),
			StringTable.GetString129(),
			StringTable.GetString130()
		};
		for (int i = 0; i < array.Length; i++)
		{
			string str = array[i];
			// The pattern keeps the opening and closing tags through lookarounds and matches the
			// text between them up to any '<', so <Password>abc</Password> becomes
			// <Password>***</Password>.
			string pattern = string.Format(StringTable.GetString131(), str);
			Regex regex = new Regex(pattern);
			log = regex.Replace(log, StringTable.GetString132());
		}
		return log;
	}
	public static string GetLoggingLevelText(LoggingLevel level)
	{
		switch (level)
		{
		// Info maps to the high-level text, Debug to its enum name, and Warning, Error, Fatal and
		// unlisted levels to the low-level text.
		case LoggingLevel.Info:
			return TorbeRo.Box.TrayApp.Properties.Resources.strHighLevel;
		case LoggingLevel.Debug:
			return level.ToString();
		case LoggingLevel.Warning:
		case LoggingLevel.Error:
		case LoggingLevel.Fatal:
			return TorbeRo.Box.TrayApp.Properties.Resources.strLowLevel;
		case LoggingLevel.NoLog:
			return TorbeRo.Box.TrayApp.Properties.Resources.strNoLog;
		default:
			return TorbeRo.Box.TrayApp.Properties.Resources.strLowLevel;
		}
	}
	public static string GetActionText(EngineAction action)
	{
		switch (action)
		{
		case EngineAction.DownloadMetadata:
			return StringTable.GetString133();
		case EngineAction.UploadMetadata:
			return StringTable.GetString134();
		// All three sync actions share one text; any action not listed gets the fallback text.
		case EngineAction.SyncUpload:
		case EngineAction.SyncDownload:
		case EngineAction.SyncDelete:
			return StringTable.GetString135();
		case EngineAction.BackupMetadata:
			return StringTable.GetString136();
		case EngineAction.RestoreMetadata:
			return StringTable.GetString137();
		case EngineAction.CloudRestoreMetadata:
			return StringTable.GetString138();
		case EngineAction.BackgroundSync:
			return StringTable.GetString139();
		default:
			return StringTable.GetString140();
		}
	}
	public static void InvokeOnUiThread(this Control control, Action action)
	{
	    // From another thread, Invoke blocks until the action has run on the control's thread; on
	    // that thread it runs inline.
	    if (control.InvokeRequired)
	    {
	        control.Invoke(action);
	        return;
	    }
	    action.Invoke();
	}
	public static void Initialize()
	{
	}
}
