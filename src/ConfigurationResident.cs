namespace PrintPDF
{
	/// <summary>
	/// Accès aux paramètres du résident, lus dans app.config.
	/// </summary>
	static class ConfigurationResident
	{
		public static Properties.Settings ConfigResident { get { return Properties.Settings.Default; } }
	}
}
