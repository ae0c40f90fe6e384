/*
 * Tests the printing resident end to end against real CUPS queues. Each test empties the working
 * and archive folders, drops real .pof or .tof files, and runs one pass of
 * Impression.Singleton.Start() as the Timer would. It then waits for the queue's PostScript output
 * and checks the page count, media, archives, trace and clipboard. Settings overrides are undone
 * with Reload in a finally block so later tests read app.config again. The tests share folders,
 * output files and the singleton, so they run one after another.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using PrintPDF.Properties;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrintPDF.Tests
{
	/// <summary>
	/// Chaque test dépose de vrais fichiers dans les dossiers de FormCommune, lance
	/// Impression.Singleton.Start() comme le Timer du programme, puis lit ce que la file CUPS de
	/// stubs/imprimantes.sh a écrit (%%Pages : pages fois copies ; %%DocumentMedia : taille et
	/// sens), les archives et le presse-papiers.
	/// </summary>
	public class ImpressionTests
	{
		#region Outils

		/// <summary>
		/// Each queue writes &lt;queue&gt;.ps here; the SORTIE environment variable overrides the
		/// folder.
		/// </summary>
		static readonly string csSortie = Environment.GetEnvironmentVariable("SORTIE") ?? "/tmp/imprimantes";
		/// <summary>
		/// 100 numbered lines; the archive must keep them byte for byte.
		/// </summary>
		static readonly string cs100Lignes = string.Join("\n", Enumerable.Range(1, 100).Select(i => "Ligne " + i));
		/// <summary>
		/// Two pages that inherit a landscape MediaBox of 842 by 595 and share one content stream
		/// drawing a black rectangle.
		/// </summary>
		const string csPdf2Pages = "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n"
			+ "2 0 obj<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2/MediaBox[0 0 842 595]>>endobj\n"
			+ "3 0 obj<</Type/Page/Parent 2 0 R/Contents 5 0 R>>endobj\n4 0 obj<</Type/Page/Parent 2 0 R/Contents 5 0 R>>endobj\n"
			+ "5 0 obj<</Length 29>>stream\n0 0 0 rg 100 100 400 300 re f\nendstream endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n";

		public ImpressionTests()
		{
			// Runs before every test, so missing queues fail each test with a hint rather than
			// with timeouts.
			string[] wImprimantes = PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
			if (!wImprimantes.Contains("Bureau") || !wImprimantes.Contains("Fax"))
				throw new InvalidOperationException("Les files CUPS Bureau et Fax manquent : lancer stubs/imprimantes.sh");
			foreach (string wDossier in new[] { FormCommune.csDossierOctaveVersLocalEnCoursPof, FormCommune.csDossierOctaveVersLocalEnCoursTof, FormCommune.csDossierArchivePof, FormCommune.csDossierArchiveTof })
			{
				Directory.CreateDirectory(wDossier);
				// A fresh run may lack the folders, and leftovers would distort the archive
				// counts.
				foreach (string wFichier in Directory.GetFiles(wDossier)) File.Delete(wFichier);
			}
		}

		static string Depose(string vNom, string vContenu)
		{
			// The extension picks the folder: .pof goes to Pof, any other name to Tof.
			string wChemin = Path.Combine(vNom.EndsWith(".pof") ? FormCommune.csDossierOctaveVersLocalEnCoursPof : FormCommune.csDossierOctaveVersLocalEnCoursTof, vNom);
			File.WriteAllText(wChemin, vContenu);
			return wChemin;
		}

		/// <summary>
		/// Ce que la file vFile a écrit une fois le travail fini, null si rien n'est venu.
		/// </summary>
		static string Sortie(string vFile, int vSecondes = 20)
		{
			string wChemin = Path.Combine(csSortie, vFile + ".ps");
			// Sleeps 100 ms after each miss, so the default 20 seconds means 200 reads.
			for (int i = 0; i < vSecondes * 10; i++, Thread.Sleep(100))
			{
				string wTexte = File.Exists(wChemin) ? File.ReadAllText(wChemin) : string.Empty;
				// The file can exist mid-write; only %%EOF marks a finished job.
				if (wTexte.Contains("%%EOF")) return wTexte;
			}
			return null;
		}

		static string Imprime(string vNom, string vContenu, string vFile)
		{
			// Removes the previous output so Sortie cannot return an earlier job.
			File.Delete(Path.Combine(csSortie, vFile + ".ps"));
			Depose(vNom, vContenu);
			Impression.Impression.Singleton.Start();
			return Sortie(vFile);
		}

		/// <summary>
		/// "pages largeur hauteur", en points : "4 841 595" pour 4 pages A4 en paysage.
		/// </summary>
		static string Resume(string vPs)
		{
			// Takes the last %%Pages match and the first %%DocumentMedia, dropping the media name.
			return Regex.Matches(vPs, @"%%Pages: (\d+)").Cast<Match>().Last().Groups[1].Value + " "
				+ Regex.Match(vPs, @"%%DocumentMedia: \S+ (\d+ \d+)").Groups[1].Value;
		}

		#endregion

		#region Travaux

		[Fact]
		public void PdfImprimeSurLaFileNommeeAvecSesReglagesPuisArchive()
		{
			// Two PDF pages give 4, since %%Pages counts pages times copies; 841 595 is the
			// landscape media.
			string wPs = Imprime("Devis 12!Bureau!0920102.pof", csPdf2Pages, "Bureau");
			Assert.Equal("4 841 595", Resume(wPs));
			Assert.Contains("/ImageType", wPs);
			Assert.Equal(new[] { "Devis 12!Bureau!0920102.pof" }, Directory.GetFiles(FormCommune.csDossierArchivePof).Select(Path.GetFileName));
			Assert.Empty(Directory.GetFiles(FormCommune.csDossierOctaveVersLocalEnCoursPof));

			// Un PDF illisible : l'erreur, avec le nom du fichier, est écrite dans la trace.
			File.Delete(Trace.csFichierTrace);
			Depose("Casse!Bureau!91001.pof", "pas un pdf");
			Impression.Impression.Singleton.Start();
			Assert.Contains("Erreur d'impression du fichier Casse!Bureau!91001.pof", File.ReadAllText(Trace.csFichierTrace));
		}

		[Fact]
		public void TexteImprimeSesLignesPuisArchive()
		{
			Assert.Equal("4 595 842", Resume(Imprime("Note!Bureau!91002.tof", cs100Lignes, "Bureau")));
			Assert.Equal(cs100Lignes, File.ReadAllText(Path.Combine(FormCommune.csDossierArchiveTof, "Note!Bureau!91002.tof")));
			Assert.Empty(Directory.GetFiles(FormCommune.csDossierOctaveVersLocalEnCoursTof));
		}

		[Fact]
		public void FaxMetLeNumeroDansLePressePapiersEtImprimeSurLeFax()
		{
			// The FAX;number part of the name sends the job to the Fax queue and puts the number
			// on the clipboard.
			Assert.NotNull(Imprime("Relance!FAX;0612345678!1101.tof", "Relance", "Fax"));
			Assert.Equal("0612345678", Clipboard.GetText());
		}

		[Fact]
		public void FichierTenuEnEcritureImprimeUneFoisLibere()
		{
			File.Delete(Path.Combine(csSortie, "Bureau.ps"));
			string wChemin = Depose("Tenu!Bureau!91001.tof", "Tenu");
			// While a writer holds the file, a pass prints nothing within 2 seconds and leaves the
			// file in place; the pass after release prints and archives it.
			using (File.OpenWrite(wChemin))
			{
				Impression.Impression.Singleton.Start();
				Assert.Null(Sortie("Bureau", 2));
				Assert.True(File.Exists(wChemin));
			}
			Impression.Impression.Singleton.Start();
			Assert.Equal("1 595 842", Resume(Sortie("Bureau")));
			Assert.False(File.Exists(wChemin));
			Assert.True(File.Exists(Path.Combine(FormCommune.csDossierArchiveTof, "Tenu!Bureau!91001.tof")));
		}

		#endregion

		#region Règles

		[Theory]
		[InlineData("Souligne!Bureau!92003_v2.tof", "3 841 595")]
		[InlineData("Copies!Bureau!9200x.tof", "1 841 595")]
		public void ReglagesLusDansLeNom(string vNom, string vAttendu)
		{
			Assert.Equal(vAttendu, Resume(Imprime(vNom, "Texte", "Bureau")));
		}

		[Theory]
		[InlineData("Nom!_SAAS_F a-x!91001.tof", "Fax")]
		[InlineData("Nom!Inconnue!91001.tof", "Bureau")]
		[InlineData("SansReglages.tof", "Bureau")]
		public void ImprimanteTireeDuNom(string vNom, string vFile)
		{
			Assert.NotNull(Imprime(vNom, "Texte", vFile));
		}

		[Fact]
		public void FaxAbsentDeCupsImprimeSurLaFileParDefaut()
		{
			// A Fax setting naming a queue CUPS lacks sends the fax job to Bureau.
			Settings.Default["Fax"] = "FaxAbsent";
			try { Assert.NotNull(Imprime("Relance!FAX;06!1101.tof", "Relance", "Bureau")); }
			finally { Settings.Default.Reload(); }
		}

		[Fact]
		public void PointIgnoreDoublonArchiveACoteEtNonConserveSupprime()
		{
			// A name starting with a dot is never picked up.
			string wCache = Depose(".cache.tof", "cache");
			Imprime("Double!Bureau!91001.tof", "1", "Bureau");
			// The second file of the same name is archived beside the first, and ordinal order
			// puts the original before the _1 copy.
			Imprime("Double!Bureau!91001.tof", "2", "Bureau");
			Assert.True(File.Exists(wCache));
			Assert.Equal(new[] { "1", "2" }, Directory.GetFiles(FormCommune.csDossierArchiveTof).OrderBy(f => f, StringComparer.Ordinal).Select(File.ReadAllText));

			// With ConserveFichiers false the file is deleted, so the archive still holds 2 files.
			Settings.Default["ConserveFichiers"] = false;
			try { Assert.NotNull(Imprime("Jetable!Bureau!91001.tof", "x", "Bureau")); }
			finally { Settings.Default.Reload(); }
			Assert.Equal(new[] { wCache }, Directory.GetFiles(FormCommune.csDossierOctaveVersLocalEnCoursTof));
			Assert.Equal(2, Directory.GetFiles(FormCommune.csDossierArchiveTof).Length);
		}

		#endregion
	}
}
