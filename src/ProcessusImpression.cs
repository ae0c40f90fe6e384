/*
 * Prints one file and then archives it: pof files are rendered page by page through the
 * OctavePDFNet wrapper, and tof files are read as text and drawn line by line. Imprime takes the
 * printer and the paper, orientation, tray, duplex and copy settings from the file name. It opens
 * the file into instance fields and runs a PrintDocument, whose PrintPage or PrintTof handler
 * pulls pages from those fields. After printing, DeplaceFichierApresImpression moves the file. The
 * PDF library wrapper is static and shared, and StaticDispose ends it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Timers;
using System.Drawing.Printing;

using PrintPDF.Properties;

using OctavePDFNet;

using System.Windows.Forms;

namespace PrintPDF.Impression
{
	internal class ProcessusImpression : IDisposable
	{
		#region Variables

		/// <summary>
		/// Shared by all instances and disposed by any instance's Dispose; PrintFont creates it
		/// again on its next read.
		/// </summary>
		static Font _printFont = null;
		StreamReader wwFileToPrint;
		OctavePDFDoc wwPDFDoc;
		OctavePDFDraw wwPDFDraw;
		#endregion

		#region Properties

		static Font PrintFont { get { return _printFont ?? (_printFont = new Font("Arial", 10)); } }

		/// <summary>
		/// One wrapper for the whole process: each pof print initializes the library through it,
		/// and StaticDispose terminates it.
		/// </summary>
		static OctavePDFTron wwPDFTron { get; set; }
		static OctavePDFTron PDFTron { get { return wwPDFTron ?? (wwPDFTron = new OctavePDFTron()); } }
		#endregion

		#region Constructors
		public ProcessusImpression()
		{

		}

		#endregion

		#region Destructeur

		/// <summary>
		/// Each release has its own try, so one failure does not skip the others. The fields are
		/// set to null, so a second call does nothing; Imprime calls this before a retry and again
		/// in its finally.
		/// </summary>
		public void Dispose()
		{
			try { if (wwFileToPrint != null) { wwFileToPrint.Dispose(); } wwFileToPrint = null; }
			catch { }

			try { if (_printFont != null) { _printFont.Dispose(); } _printFont = null; }
			catch { }

			try { if (wwPDFDoc != null) { wwPDFDoc.Dispose(); } wwPDFDoc = null; }
			catch { }

			try { if (wwPDFDraw != null) { wwPDFDraw.Dispose(); } wwPDFDraw = null; }
			catch { }
		}

		/// <summary>
		/// Fonction de destruction statique des Objets à utiliser.
		/// </summary>
		public static void StaticDispose()
		{
			// Reading PDFTron creates the wrapper if none exists, so termination runs even when
			// nothing was printed.
			try { PDFTron.PDFNet_Terminate(); }
			catch { }
		}

		#endregion

		#region Main Function

		/// <summary>
		/// The result's Deplace is false when the move returned false or an exception escaped
		/// before it; the caller then keeps the name and retries the move later.
		/// </summary>
		public ResultatImpression Imprime(string vFichier, string vImprimante)
		{
			bool wlDeplace = false;
			// Holds the last step reached, so error messages and logs can tell where a failure
			// happened.
			int wIndexerrorOccurence = 0;
            bool wlResidentCrash = true;

			try
			{
                Trace.WriteTrace("Configuration de l'impression");

				// declaration de variables
				short wPaperSize = 0;
				int wOrientation = 0;
				short wPageBac = 0;
				int wImpressionRecto = 0;
				short wCopies = 1;
				String wImprimante;
				String wRepertoire = vFichier.EndsWith(".pof")
					? FormCommune.csDossierOctaveVersLocalEnCoursPof
					: FormCommune.csDossierOctaveVersLocalEnCoursTof;


                Trace.WriteTrace("Récupération des valeurs papersize, copies, noms de l'imprimante");
				//Essaie de recuperer les parametres d'impression
				int wIndice = vFichier.LastIndexOf("!") + 1;
				int wIndice2 = vFichier.LastIndexOf("_");

				if (wIndice > 0)
				{
					if (wIndice > wIndice2)
						wIndice2 = vFichier.LastIndexOf(".");

					// When more than one '_' follows the last '!', the segment is cut at the first
					// of them.
					if (vFichier.Substring(wIndice, wIndice2 - wIndice).Contains("_"))
					{
						wIndice2 = wIndice2 - vFichier.Substring(wIndice, wIndice2 - wIndice).Length
												+ vFichier.Substring(wIndice, wIndice2 - wIndice).IndexOf("_");
					}

                    Trace.WriteTrace("Recherche de l'imprimante à utiliser");
					//recuperation de l'imprimante
					if (vImprimante != string.Empty)
					{
						wImprimante = vImprimante;

					}
					else
					{
						// The printer is the text between the first and last '!'. It is compared
						// with the installed printers after both lose every non-alphanumeric
						// character, so 'HP_Laser' matches 'HP Laser'. With no match, the default
						// printer is used.
						wImprimante = vFichier.Substring(vFichier.IndexOf("!") + 1, vFichier.LastIndexOf("!") - vFichier.IndexOf("!") - 1);
						wImprimante = wImprimante.Replace("_SAAS_", string.Empty);
						System.Text.RegularExpressions.Regex wAlphafilter = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
						wImprimante = wAlphafilter.Replace(wImprimante, string.Empty);
						bool wlImprimanteFound = false;
						foreach (string printer in PrinterSettings.InstalledPrinters)
						{
							if (wAlphafilter.Replace(printer, string.Empty) == wImprimante)
							{
								wImprimante = printer;
								wlImprimanteFound = true;
								break;
							}
						}

						if (!wlImprimanteFound)
						{
							Trace.WriteTrace("Imprimante selectionnée introuvable, selection de l'imprimante par défaut");
							wImprimante = new PrintDocument().PrinterSettings.PrinterName;
						}
					}

					int wTaillepapier = wIndice;
					int wSensImpression = wTaillepapier + 2;
					int wBacPapier = wSensImpression + 1;
					int wImpressionRectoVerso = wBacPapier + 2;
					int wCopiesStartIndex = wImpressionRectoVerso + 1;

					// A segment longer than six characters uses two-digit paper and tray codes:
					// '09201112' gives paper 09, orientation 2, tray 01, duplex 1 and 12 copies.
					// Shorter ones use one digit each, so '92112' gives paper 9, orientation 2,
					// tray 1, duplex 1 and 2 copies. A part that does not parse keeps its default.
					if (wIndice2 - wIndice > 6)
					{
						try { wPaperSize = Convert.ToInt16(vFichier.Substring(wTaillepapier, 2)); } catch { }
						try { wOrientation = Convert.ToInt32(vFichier.Substring(wSensImpression, 1)); } catch { }
						try { wPageBac = Convert.ToInt16(vFichier.Substring(wBacPapier, 2)); } catch { }
						try { wImpressionRecto = Convert.ToInt32(vFichier.Substring(wImpressionRectoVerso, 1)); } catch { }
						try { wCopies = Convert.ToInt16(vFichier.Substring(wCopiesStartIndex, wIndice2 - wCopiesStartIndex)); } catch { }
					}
					else
					{
						wTaillepapier = wIndice;
						wSensImpression = wTaillepapier + 1;
						wBacPapier = wSensImpression + 1;
						wImpressionRectoVerso = wBacPapier + 1;
						wCopiesStartIndex = wImpressionRectoVerso + 1;

						try { wPaperSize = Convert.ToInt16(vFichier.Substring(wTaillepapier, 1)); } catch { }
						try { wOrientation = Convert.ToInt32(vFichier.Substring(wSensImpression, 1)); } catch { }
						try { wPageBac = Convert.ToInt16(vFichier.Substring(wBacPapier, 1)); } catch { }
						try { wImpressionRecto = Convert.ToInt32(vFichier.Substring(wImpressionRectoVerso, 1)); } catch { }
						try { wCopies = Convert.ToInt16(vFichier.Substring(wCopiesStartIndex, wIndice2 - wCopiesStartIndex)); } catch { }
					}
				}
				else
				{
					wImprimante = new PrintDocument().PrinterSettings.PrinterName;
				}

				// A file that no longer exists is reported as moved, so the caller does not keep
				// its name.
				if (!System.IO.File.Exists(System.IO.Path.Combine(wRepertoire, vFichier)))
					return new ResultatImpression() { NomFichier = vFichier, Deplace = true };

                Trace.WriteTrace("Configuration du printer PDFNet11");
				//Ouverture du fichier sur lequel on doit travailler
				if (vFichier.EndsWith("pof"))
				{
					//Interation avec la bibliotheque PDFNet11

					#region Init PDFnet.Dll
					try
					{
						// A failure here is shown and logged, but printing goes on and the
						// document is still opened below.
						wIndexerrorOccurence = 1;
						PDFTron.PDFNet_Initialize();
					}
					catch (Exception ex)
					{
						wlResidentCrash = true;
						System.Windows.Forms.MessageBox.Show("Erreur d'impression, veuillez contactez votre revendeur si le problème persiste."
															+ Environment.NewLine + "Ligne : " + wIndexerrorOccurence.ToString()
															+ Environment.NewLine + "Erreur : " + ex.Message
															, "Impression impossible", System.Windows.Forms.MessageBoxButtons.OK
															, System.Windows.Forms.MessageBoxIcon.Exclamation);
						FormCommune.AfficheErreur("ImpressionDirect", ex, wIndexerrorOccurence);
					}
					#endregion

					#region Init Resource File

					wIndexerrorOccurence = 2;

					string wResourcesPath = "Resources";
					bool wlResourcesPathInit = false;
					// Looks for the resources folder in the working directory and then up to six
					// parent levels, adding '../' after each failed try. Printing goes on if none
					// is found.
					for (int nTry = 0; !wlResourcesPathInit && nTry < 7; nTry++)
					{
						wIndexerrorOccurence = 3;
						wlResourcesPathInit = PDFTron.PDFNet_SetResourcesPath(wResourcesPath);
						if (!wlResourcesPathInit) wResourcesPath = "../" + wResourcesPath;
					}

					wIndexerrorOccurence = 4;

					if (!wlResourcesPathInit)
						wIndexerrorOccurence = 6;

					#endregion

					wwPDFDraw = new OctavePDFDraw();
					wIndexerrorOccurence = 7;
					// The document stays open in wwPDFDoc because PrintPage draws from its page
					// iterator; Dispose closes it.
					wwPDFDoc = new OctavePDFDoc(System.IO.Path.Combine(wRepertoire, vFichier));
					wIndexerrorOccurence = 8;
					wwPDFDoc.InitSecurityHandler();
					wIndexerrorOccurence = 9;
					wwPDFDoc.PageIteratorInit();
					wIndexerrorOccurence = 10;
					wwPDFDraw.SetRasterizerType();
					wIndexerrorOccurence = 11;
				}
				else
				{
					#region Opening file

					//Administration de la lecture du fichier
					wwFileToPrint = new System.IO.StreamReader(System.IO.Path.Combine(wRepertoire, vFichier));

					#endregion
				}

                Trace.WriteTrace("Configuration de l'impression (suite)");
				//Configuration de l'impression
				PrintDocument wPrintDocument = new PrintDocument();
				// StandardPrintController prints without the progress dialog that WinForms shows
				// by default.
				StandardPrintController wStandardPrintController = new StandardPrintController();
				wPrintDocument.PrintController = wStandardPrintController;

				try
				{
					wPrintDocument.PrinterSettings.PrinterName = wImprimante;
				}
				// Mono throws this for a printer that it doesn't know, once the name is taken; as on
				// .NET, Print() below then fails and the job goes to the default printer.
				catch (NullReferenceException) { }
				catch (Exception ex)
				{
					wIndexerrorOccurence = 12;
					System.Windows.Forms.MessageBox.Show("Impossible d'utiliser l'imprimante " + wImprimante + Environment.NewLine + "Erreur : " + ex.Message + Environment.NewLine + "Contactez votre revendeur si le problème persiste"
					, "Impression impossible", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					return new ResultatImpression() { NomFichier = vFichier, Deplace = true };
				}

				try { wPrintDocument.PrinterSettings.Copies = wCopies; }
				catch
				{
					wIndexerrorOccurence = 13;
					FormCommune.AfficheErreur("Impression Direct", new Exception("Problème d'impression" + Environment.NewLine + "La propriété printer.PrinterSettings.Copies a retourné une erreur"), wIndexerrorOccurence);
				}
				// The document name is the text before the first '!', or the whole file name when
				// there is none.
				try { wPrintDocument.DocumentName = vFichier.Substring(0, vFichier.IndexOf("!")); }
				catch { wPrintDocument.DocumentName = vFichier; }

				// Code 0 keeps the printer's default. Other codes are cast to Duplex, such as 1
				// for simplex, and if the setter rejects the value, Default is set instead.
				try { if (wImpressionRecto == 0)wPrintDocument.PrinterSettings.Duplex = Duplex.Default; else wPrintDocument.PrinterSettings.Duplex = (Duplex)wImpressionRecto; }
				catch
				{
					try { wPrintDocument.PrinterSettings.Duplex = Duplex.Default; }
					catch
					{
						wIndexerrorOccurence = 14;
						FormCommune.AfficheErreur("ImpressionDirect", new Exception("Problème d'impression" + Environment.NewLine + "La propriété printer.PrinterSettings.Duplex a retourné une erreur"), wIndexerrorOccurence);
					}
				}

				try
				{
					// Paper codes are PaperKind values. Only A3, A4, A4Small, A5, B4 and B5 set a
					// size, given in hundredths of an inch, so A4 is 8.27 by 11.69 inches. Any
					// other code, or 0, keeps the printer's paper.
					if (wPaperSize != 0)
					{
						if ((PaperKind)wPaperSize == PaperKind.A3)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("A3", 1169, 1654);
						}
						else if ((PaperKind)wPaperSize == PaperKind.A4)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("A4", 827, 1169);
						}
						else if ((PaperKind)wPaperSize == PaperKind.A4Small)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("A4Small", 827, 1169);
						}
						else if ((PaperKind)wPaperSize == PaperKind.A5)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("A5", 585, 827);
						}
						else if ((PaperKind)wPaperSize == PaperKind.B4)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("B4", 984, 1390);
						}
						else if ((PaperKind)wPaperSize == PaperKind.B5)
						{
							wPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("B5", 693, 984);
						}
					}
				}
				catch
				{
					wIndexerrorOccurence = 15;
					FormCommune.AfficheErreur("ImpressionDirect", new Exception("Problème d'impression" + Environment.NewLine + "La propriété printer.DefaultPageSettings.PaperSize a retourné une erreur"), wIndexerrorOccurence);
				}

				try
				{
					// The tray code is compared with the raw kind of each of the printer's paper
					// sources; with no match, the default source stays.
					if (wPageBac != 0)
					{
						for (int i = 0; i < wPrintDocument.PrinterSettings.PaperSources.Count; i++)
						{
							if (wPrintDocument.PrinterSettings.PaperSources[i].RawKind == wPageBac)
							{
								wPrintDocument.DefaultPageSettings.PaperSource = wPrintDocument.PrinterSettings.PaperSources[i]; break;
							}
						}
					}
				}
				catch
				{
					wIndexerrorOccurence = 16;
					FormCommune.AfficheErreur("ImpressionDirect", new Exception("Problème d'impression" + Environment.NewLine + "La propriété printer.DefaultPageSettings.PaperSource a retourné une erreur"), wIndexerrorOccurence);
				}

				try
				{
					// Only orientation 2 selects landscape; any other value, including an unparsed
					// 0, prints portrait.
					if (wOrientation == 2)
						wPrintDocument.DefaultPageSettings.Landscape = true;
					else
						wPrintDocument.DefaultPageSettings.Landscape = false;
				}
				catch
				{
					wIndexerrorOccurence = 17;
					FormCommune.AfficheErreur("ImpressionDirect"
								, new Exception("Problème d'impression" + Environment.NewLine + "La propriété printer.DefaultPageSettings.Landscape a retourné une erreur")
								, wIndexerrorOccurence);
				}

				// The handler depends on the extension; a name ending in neither pof nor tof gets
				// no page handler.
				if (vFichier.EndsWith("pof"))
				{
					wPrintDocument.PrintPage += new PrintPageEventHandler(PrintPage);
				}
				else if (vFichier.EndsWith("tof"))
				{
					wPrintDocument.PrintPage += new PrintPageEventHandler(PrintTof);
				}

				try
				{
					wlResidentCrash = true;
					wIndexerrorOccurence = 18;
					Trace.WriteTrace("Démarrage de l'impression : "+vFichier);
					wIndexerrorOccurence = 19;
					if(wwPDFDoc != null)
						wwPDFDoc.CurrentNbPage = 0;
					wPrintDocument.Print();
					Trace.WriteTrace("Fin de l'impression : " + vFichier);
					wIndexerrorOccurence = 20;
				}
				catch (Exception ex)
				{
					// When printing fails on a chosen printer, the job is tried again once on the
					// default printer; the default printer is not retried, so this cannot loop.
					// The retry opens the file again, so this run's reader and document are
					// released first.
					if (wImprimante != new PrintDocument().PrinterSettings.PrinterName)
					{
						Dispose();
						Imprime(vFichier, new PrintDocument().PrinterSettings.PrinterName);
					}
					else
					{
						MessageBox.Show("Le fichier " + vFichier + " n'a pas été imprimé ; veuillez relancer l'impression."+Environment.NewLine+Environment.NewLine
										+"Octave a été prévenu de cet incident et va tenté d'y remédier."
										, "Erreur d'impression"
										, MessageBoxButtons.OK
										, MessageBoxIcon.Exclamation);

						wlDeplace = DeplaceFichierApresImpression(wRepertoire, vFichier);
						FormCommune.AfficheErreur("ImpressionDirect", new Exception("Erreur d'impression du fichier " + vFichier
										+ ". Détail de l'erreur : " + ex.Message), wIndexerrorOccurence);
					}
				}
				finally
				{
					// The reader and the document hold the file open: they are released before
					// it is moved. wlResidentCrash is always true here, so the file is archived
					// or deleted after every print attempt, whether it succeeded or failed.
					Dispose();
					if (wlResidentCrash)
						wlDeplace = DeplaceFichierApresImpression(wRepertoire, vFichier);
				}

				//Suppression de l'objet
				wPrintDocument.Dispose();

			}
			catch (Exception ex)
			{
				FormCommune.AfficheErreur("ImpressionDirect", new Exception("Erreur d'impression du fichier " + vFichier
								+ ". Détail de l'erreur : " + ex.Message), wIndexerrorOccurence);
			}

			return new ResultatImpression() { NomFichier = vFichier, Deplace = wlDeplace };
		}

		#endregion

		#region Archive

		/// <summary>
		/// Moves the file to a unique name in its archive folder, or deletes it, through
		/// ArchiveOuSupprime, and only when FTPUtils.FichierDispo accepts the file. The result is
		/// false only when ArchiveOuSupprime returns false.
		/// </summary>
		public bool DeplaceFichierApresImpression(string vRepertoire, string vFichier)
		{
			bool wlDeplace = true;
			try
			{
                Trace.WriteTrace("Déplacement du fichier après impression : "+vFichier);
                if (FTPUtils.FichierDispo(System.IO.Path.Combine(vRepertoire, vFichier), 4))
				{
					string wLocalTarget = string.Empty;
					if (vFichier.EndsWith("pof"))
					{
						wLocalTarget = FormCommune.DonneNomFichierUniqueOctaveVersLocal(System.IO.Path.Combine(FormCommune.csDossierArchivePof, vFichier)
								, null, null, FormCommune.ResidentFileType.Pof);
						wlDeplace = FormCommune.ArchiveOuSupprime(vFichier, wLocalTarget, FormCommune.ResidentFileType.Pof);
					}
					else if (vFichier.EndsWith("tof"))
					{
						wLocalTarget = FormCommune.DonneNomFichierUniqueOctaveVersLocal(System.IO.Path.Combine(FormCommune.csDossierArchiveTof, vFichier)
								, null, null, FormCommune.ResidentFileType.Tof);
						wlDeplace = FormCommune.ArchiveOuSupprime(vFichier, wLocalTarget, FormCommune.ResidentFileType.Tof);
					}
				}
			}
			catch (Exception ex)
			{
				FormCommune.AfficheErreur("DeplaceFichierApresImpression", ex);
			}
			return wlDeplace;
		}

		#endregion

		#region PrintPage

		/// <summary>
		/// Draws one PDF page per call. The page bounds minus the hard margins, in hundredths of an
		/// inch, are converted to points (divided by 100, times 72) and then clamped to the
		/// printable area. With left 0 and a hard margin of 25, the left edge is -18 points and
		/// becomes 0. A right edge of 577.44 points on a printable width of 777 becomes 559.44.
		/// </summary>
		private void PrintPage(object sender, PrintPageEventArgs ev)
		{
			int wIndexerrorOccurence = 0;
			try
			{
				wIndexerrorOccurence = 0;
				Graphics g = ev.Graphics;
				
				//Requis pour eviter de passer par page.bound et déstructurer l'image
				g.PageUnit = GraphicsUnit.Inch;

				wIndexerrorOccurence = 1;
				Rectangle pageBounds = ev.PageBounds;
				wIndexerrorOccurence = 2;
				float dpiX = g.DpiX;
				// Rendering follows the printer's horizontal resolution but is capped at 200 dpi.
				if (dpiX > 200)
				{
					dpiX = 200;
				}

				wIndexerrorOccurence = 3;
				double pleft;
				double pright;
				double ptop;
				double pbottom;

				{
					wIndexerrorOccurence = 4;
					double hardleft = ev.PageSettings.HardMarginX;
					double hardtop = ev.PageSettings.HardMarginY;
					pleft = (pageBounds.Left - hardleft) / 100;
					pright = (pageBounds.Right - hardleft) / 100;
					ptop = (pageBounds.Top - hardtop) / 100;
					pbottom = (pageBounds.Bottom - hardtop) / 100;
				}

				wIndexerrorOccurence = 6;
				pleft *= 72;
				pbottom *= 72;
				pright *= 72;
				ptop *= 72;

				// Left of imageable area in points
				if (pleft > ev.PageSettings.PrintableArea.X * 72 / 100)
				{
					pleft = ev.PageSettings.PrintableArea.X * 72 / 100;
				}
				else if (pleft < 0)
				{
					pleft = 0;
				}

				// Right of imageable area in points
				if (pright > ev.PageSettings.PrintableArea.Width * 72 / 100)
				{
					pright = ev.PageSettings.PrintableArea.Width * 72 / 100;
				}

				// Top of imageable area in points
				if (ptop > ev.PageSettings.PrintableArea.Y * 72 / 100)
				{
					ptop = ev.PageSettings.PrintableArea.Y * 72 / 100;
				}
				else if (ptop <= 0)
				{
					ptop = 0;
				}

				// Bottom of imageable area in points
				if (pbottom > ev.PageSettings.PrintableArea.Height * 72 / 100)
				{
					pbottom = ev.PageSettings.PrintableArea.Height * 72 / 100;
				}

				using (OctavePDFRect clipRect = new OctavePDFRect(pleft, pbottom, pright, ptop))
				{
					try
					{
						wIndexerrorOccurence = 8;
						wwPDFDraw.SetDPI(dpiX);
						wIndexerrorOccurence = 9;
						wwPDFDraw.DrawInRect(wwPDFDoc.PageIteratorCurrent(), g, clipRect.objRect);
						wIndexerrorOccurence = 10;

						// HasMorePages decides whether PrintPage is called again, so the iterator
						// advances only when another page follows. After an error, HasMorePages
						// keeps its false default and the job ends.
						if (wwPDFDoc.PageIteratorIsLastPage())
						{
							ev.HasMorePages = false;
						}
						else
						{
							ev.HasMorePages = true;
							wwPDFDoc.PageIteratorNext();
						}
					}
					catch (Exception ex)
					{
						FormCommune.AfficheErreur("PrintPage", ex, wIndexerrorOccurence);
					}
				}
			}
			catch (Exception ex)
			{
				FormCommune.AfficheErreur("PrintPage", ex, wIndexerrorOccurence);
			}
		}

		#endregion

		#region PrintTof

		/// <summary>
		/// Each call continues from wherever wwFileToPrint stopped, so successive pages print
		/// successive lines.
		/// </summary>
		private void PrintTof(object sender, PrintPageEventArgs e)
		{
			try
			{
				float yPos = 0;
				int count = 0;
				float leftMargin = e.MarginBounds.Left;
				float topMargin = e.MarginBounds.Top;
				string line = null;
				// Calculate the number of lines per page.
				float linesPerPage = e.MarginBounds.Height / PrintFont.GetHeight(e.Graphics);

				for (; count < linesPerPage; count++)
				{
					line = wwFileToPrint.ReadLine();
					if (line == null) break;

					// Draw text
					yPos = topMargin + (count * PrintFont.GetHeight(e.Graphics));
					e.Graphics.DrawString(line, PrintFont, Brushes.Black,
					   leftMargin, yPos, new StringFormat());
				}

				// Determine if there are more lines.
				if (line != null) e.HasMorePages = true;
			}
			catch (Exception ex)
			{
				FormCommune.AfficheErreur(ex);
			}
		}
		#endregion
	}
}
