/*
 * XML-serialized database settings: a name, a path and a version kept as a string, with a typed
 * Version view over that string.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;

namespace TorbeRo.Box.Engine
{
	[Obfuscation]
	public class BaseSettings
	{
		/// <summary>
		/// Only VersionString is written to XML. Reading Version parses it each time and throws if
		/// the string is malformed.
		/// </summary>
		[XmlIgnore]
		public Version Version
		{
			get
			{
				return Version.Parse(VersionString);
			}
			set
			{
				VersionString = value.ToString();
			}
		}

		/// <summary>
		/// Name and Path take their defaults from ProductSettings when an instance is constructed;
		/// the full path is computed once and cached there.
		/// </summary>
		public string Name = ProductSettings.DatabaseFileName;
		public string Path = ProductSettings.DatabaseFullPath;

		[XmlElement("Version")]
		public string VersionString = "1.0.1.2";
	}
}
