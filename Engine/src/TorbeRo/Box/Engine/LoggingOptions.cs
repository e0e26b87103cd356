/*
 * Logging defaults: level Warning, with logs in a Logs subfolder of the local user settings
 * folder.
 */
using System.Reflection;
using TorbeRo.Base;

namespace TorbeRo.Box.Engine
{
	[Obfuscation]
	public class LoggingOptions
	{
		public LoggingLevel LoggingLevel = LoggingLevel.Warning;
		public string Path = System.IO.Path.Combine(ProductSettings.LocalUserSettingsFolder, "Logs");
	}
}
