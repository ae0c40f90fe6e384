using System.IO;
using System.Threading;

namespace PrintPDF
{
	static class FTPUtils
	{
		/// <summary>
		/// true quand le fichier existe et que personne ne l'écrit encore : il s'ouvre en lecture
		/// en refusant les écrivains, ce que les lecteurs n'empêchent pas. Essaie vEssais fois, à
		/// une seconde d'intervalle.
		/// </summary>
		public static bool FichierDispo(string vChemin, int vEssais)
		{
			for (int i = 0; i < vEssais && File.Exists(vChemin); i++)
			{
				if (i > 0) Thread.Sleep(1000);
				try
				{
					using (new FileStream(vChemin, FileMode.Open, FileAccess.Read, FileShare.Read)) { return true; }
				}
				catch (IOException) { }
			}
			return false;
		}
	}
}
