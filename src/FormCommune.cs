using System;
using System.IO;

namespace PrintPDF
{
	/// <summary>
	/// Dossiers de travail du résident et fonctions communes.
	/// </summary>
	static class FormCommune
	{
		#region Constantes

		static readonly string csDossierProgramme = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>Dossiers où arrivent les fichiers à imprimer.</summary>
		public static readonly string csDossierOctaveVersLocalEnCoursPof = Path.Combine(csDossierProgramme, "EnCours", "Pof");
		public static readonly string csDossierOctaveVersLocalEnCoursTof = Path.Combine(csDossierProgramme, "EnCours", "Tof");
		/// <summary>Dossiers où les fichiers imprimés sont archivés.</summary>
		public static readonly string csDossierArchivePof = Path.Combine(csDossierProgramme, "Archive", "Pof");
		public static readonly string csDossierArchiveTof = Path.Combine(csDossierProgramme, "Archive", "Tof");

		public enum ResidentFileType { Pof, Tof }

		#endregion

		#region Erreurs

		/// <summary>
		/// Écrit l'erreur, son origine et l'étape atteinte dans la trace. Pas de message : les
		/// appelants qui en veulent un l'affichent eux-mêmes.
		/// </summary>
		public static void AfficheErreur(string vOrigine, Exception vErreur, int vEtape)
		{
			Trace.WriteTrace("ERREUR " + vOrigine + " (étape " + vEtape + ") : " + vErreur);
		}

		public static void AfficheErreur(string vOrigine, Exception vErreur)
		{
			Trace.WriteTrace("ERREUR " + vOrigine + " : " + vErreur);
		}

		public static void AfficheErreur(Exception vErreur)
		{
			Trace.WriteTrace("ERREUR : " + vErreur);
		}

		#endregion

		#region Fichiers

		/// <summary>
		/// vChemin quand aucun fichier n'y est, sinon un nom libre à côté (Nom_1.ext, Nom_2.ext...),
		/// pour qu'un second fichier du même nom n'écrase pas la première archive. Les deux
		/// paramètres du milieu ne servent pas : les appelants passent null.
		/// </summary>
		public static string DonneNomFichierUniqueOctaveVersLocal(string vChemin, object vNonUtilise1, object vNonUtilise2, ResidentFileType vType)
		{
			string wChemin = vChemin;
			for (int i = 1; File.Exists(wChemin); i++)
				wChemin = Path.Combine(Path.GetDirectoryName(vChemin), Path.GetFileNameWithoutExtension(vChemin) + "_" + i + Path.GetExtension(vChemin));
			return wChemin;
		}

		/// <summary>
		/// Déplace le fichier de son dossier de travail vers vCible, ou le supprime quand les
		/// paramètres ne conservent pas les fichiers imprimés ; false quand cela a échoué.
		/// </summary>
		public static bool ArchiveOuSupprime(string vNomFichier, string vCible, ResidentFileType vType)
		{
			string wSource = Path.Combine(vType == ResidentFileType.Pof ? csDossierOctaveVersLocalEnCoursPof : csDossierOctaveVersLocalEnCoursTof, vNomFichier);
			try
			{
				if (ConfigurationResident.ConfigResident.ConserveFichiers)
				{
					Trace.WriteTrace("Archivage : " + wSource + " vers " + vCible);
					File.Move(wSource, vCible);
				}
				else
				{
					Trace.WriteTrace("Suppression : " + wSource);
					File.Delete(wSource);
				}
				return true;
			}
			catch (Exception ex)
			{
				AfficheErreur("ArchiveOuSupprime", ex);
				return false;
			}
		}

		#endregion
	}
}
