/*
 * Watches the pof and tof in-progress folders and hands each file to a ProcessusImpression, which
 * prints it and then archives or deletes it. Start scans the pof folder first, then the tof
 * folder, and each file is printed fully before the next starts. Names whose move failed are kept
 * in a list, and their move is retried after each scan that found files. A static mutex guards
 * both name lists, and Dispose ends the PDF library and drops the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PrintPDF.Impression
{
	/// <summary>
	/// Le Singleton est le contenant des processus d'impression,
	/// il s'occupe d'envoyer les fichiers placé dans les deux dossiers
	/// à leurs impressions correspondentes.
	/// 
	/// D'archiver les fichiers qui ne sont pas deplacé par le processus d'impression.
	/// </summary>
	class Impression : IDisposable
	{
		#region Variables

		/// <summary>
		/// Created on the first read of Singleton and cleared by Dispose, so the next read builds a
		/// new instance; the static constructor still runs only once.
		/// </summary>
		static Impression _singleton = null;
		List<string> wwListeFichierEnImpression = new List<string>();
		/// <summary>
		/// Names that were printed but not moved; LanceImpression skips them, and each scan that
		/// finds files retries their move.
		/// </summary>
		List<string> wwListeFichierNonDeplaces = new List<string>();
		static Mutex mutex = new Mutex();

		#endregion

		#region Properties

		public static Impression Singleton { get { return _singleton ?? (_singleton = new Impression()); } }

		#endregion

		#region Constructors
		private Impression()
		{

		}

		/// <summary>
		/// Creates any missing in-progress or archive folder before first use, so the scans and
		/// moves find their folders.
		/// </summary>
		static Impression()
		{
			CheckExistOrCreate(FormCommune.csDossierOctaveVersLocalEnCoursPof);
			CheckExistOrCreate(FormCommune.csDossierArchivePof);
			CheckExistOrCreate(FormCommune.csDossierOctaveVersLocalEnCoursTof);
			CheckExistOrCreate(FormCommune.csDossierArchiveTof);
		}

		private static void CheckExistOrCreate(string dir)
		{
			if (!Directory.Exists(dir))
			{
				Trace.WriteTrace("Création du répertoire : " + dir);
				Directory.CreateDirectory(dir);
			}

		}
		#endregion

		#region Destructeur
		public void Dispose()
		{
			ProcessusImpression.StaticDispose();
			_singleton = null;
		}

		#endregion

		#region Main process functions

		public void Start()
		{
			ListeFichierEtLanceImpression(FormCommune.csDossierOctaveVersLocalEnCoursPof);
			ListeFichierEtLanceImpression(FormCommune.csDossierOctaveVersLocalEnCoursTof);
		}

		private void ListeFichierEtLanceImpression(string vChemin)
		{
			try
			{
				List<string> wListfile = GetListeFichier(vChemin);

				if (wListfile.Count > 0)
				{
					foreach (string wFileName in wListfile)
					{
						LanceImpression(wFileName);
					}

					// Iterates over a copy because Archive removes names from this list.
					foreach (string file in new List<string>(wwListeFichierNonDeplaces)) { Archive(file); }
				}
			}
			catch (Exception ex)
			{
				FormCommune.AfficheErreur("ListeFichierEtLanceImpression", ex);
			}
		}

		private List<string> GetListeFichier(string vChemin)
		{
			List<string> wReturn = new List<string>();
			foreach (FileInfo wFileInfo in new DirectoryInfo(vChemin).GetFiles())
				wReturn.Add(wFileInfo.Name);
			return wReturn;
		}

		private void Archive(string fichier)
		{
			ResultatImpression resultProcess = DeplaceFichier(fichier);
			if (resultProcess.Deplace)
			{
				mutex.WaitOne();
				wwListeFichierNonDeplaces.Remove(resultProcess.NomFichier);
				mutex.ReleaseMutex();
			}
		}

		private void LanceImpression(string vFileName)
		{
			// A file starts only when no job is in progress, its name does not begin with a dot
			// and it is not waiting for a move.
			if (wwListeFichierEnImpression.Count < 1 && !wwListeFichierEnImpression.Contains(vFileName) && !vFileName.StartsWith(".") && !wwListeFichierNonDeplaces.Contains(vFileName))
			{
				Trace.WriteTrace("IMPRESSION : " + vFileName);
				mutex.WaitOne();
				wwListeFichierEnImpression.Add(vFileName);
				mutex.ReleaseMutex();

				string wImprimante = string.Empty;
				try
				{
					// The second '!'-separated part names the printer. For 'Doc!FAX;12345!...' the
					// text '12345' goes to the clipboard and the first '|'-separated fax entry
					// becomes the printer. A name without '!' throws here, and the empty printer
					// is resolved by Imprime.
					if (vFileName.Split('!')[1].StartsWith("FAX", StringComparison.InvariantCultureIgnoreCase))
					{
						string wNumeroFax = vFileName.Split('!')[1];
						if (wNumeroFax.Length > "FAX;".Length) wNumeroFax = wNumeroFax.Split(';')[1];
						System.Windows.Forms.Clipboard.SetText(wNumeroFax, System.Windows.Forms.TextDataFormat.Text);
						wImprimante = ConfigurationResident.ConfigResident.Fax.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[0];
					}
				}
				catch { }

				//Lancement de l'impression
				using (ProcessusImpression wImpression = new ProcessusImpression())
				{
					// The name leaves the in-progress list even when printing throws, or no later
					// job would start.
					try
					{
						ResultatImpression resultImpression = wImpression.Imprime(vFileName, wImprimante);
						// The name stays in the list, and scans skip the file until Archive moves
						// it.
						if (!resultImpression.Deplace)
						{
							mutex.WaitOne();
							wwListeFichierNonDeplaces.Add(resultImpression.NomFichier);
							mutex.ReleaseMutex();
						}
					}
					finally
					{
						mutex.WaitOne();
						wwListeFichierEnImpression.Remove(vFileName);
						mutex.ReleaseMutex();
					}
				}
			}
		}

		private ResultatImpression DeplaceFichier(string vNomFichier)
		{
			string wRepertoire = vNomFichier.EndsWith(".pof")
				? FormCommune.csDossierOctaveVersLocalEnCoursPof
				: FormCommune.csDossierOctaveVersLocalEnCoursTof;

			ResultatImpression wResultatProcessus = new ResultatImpression();
			wResultatProcessus.NomFichier = vNomFichier;
			//Lancement du déplacement après impression
			using (ProcessusImpression wImpression = new ProcessusImpression())
			{
				wResultatProcessus.Deplace = wImpression.DeplaceFichierApresImpression(wRepertoire, vNomFichier);
			}
			return wResultatProcessus;

		}

		#endregion
	}

	struct ResultatImpression
	{
		public string NomFichier;
		public bool Deplace;
	}
}
