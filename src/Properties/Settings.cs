using System.Configuration;

namespace PrintPDF.Properties
{
	/// <summary>
	/// Paramètres du résident, section applicationSettings de app.config.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		static Settings _default = (Settings)Synchronized(new Settings());

		public static Settings Default { get { return _default; } }

		/// <summary>
		/// Noms des imprimantes fax séparés par '|' ; la première sert.
		/// </summary>
		[ApplicationScopedSetting, DefaultSettingValue("Fax")]
		public string Fax { get { return (string)this["Fax"]; } }

		/// <summary>
		/// true : les fichiers imprimés sont archivés ; false : ils sont supprimés.
		/// </summary>
		[ApplicationScopedSetting, DefaultSettingValue("True")]
		public bool ConserveFichiers { get { return (bool)this["ConserveFichiers"]; } }
	}
}
