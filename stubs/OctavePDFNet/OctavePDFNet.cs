// Stand-in for the OctavePDFNet PDF library, which no package registry serves: only the members
// that PrintPDF calls, handing the PDF work to Docnet.Core (pdfium).
// Mono's PageSettings.PrintableArea is always empty, so PrintPage hands DrawInRect an empty
// rectangle; the visible bounds of Mono's printing Graphics are empty too, so for an empty
// rectangle the page is drawn at its own size from the top-left corner.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace OctavePDFNet
{
	/// <summary>
	/// Initialisation et arrêt de la bibliothèque.
	/// </summary>
	public class OctavePDFTron
	{
		DocLib wwDocLib;

		/// <summary>
		/// Charge pdfium ; une bibliothèque native introuvable lève ici.
		/// </summary>
		public void PDFNet_Initialize()
		{
			wwDocLib = DocLib.Instance;
		}

		public bool PDFNet_SetResourcesPath(string vChemin)
		{
			return Directory.Exists(vChemin);
		}

		public void PDFNet_Terminate()
		{
			if (wwDocLib != null) { wwDocLib.Dispose(); }
			wwDocLib = null;
		}
	}

	/// <summary>
	/// Une page d'un document, telle que PageIteratorCurrent la rend à DrawInRect.
	/// </summary>
	public class OctavePDFPage
	{
		internal byte[] Contenu;
		internal int Index;
	}

	/// <summary>
	/// Document PDF lu en mémoire, avec son itérateur de pages.
	/// </summary>
	public class OctavePDFDoc : IDisposable
	{
		readonly byte[] wwContenu;
		readonly int wwNbPages;

		public OctavePDFDoc(string vChemin)
		{
			wwContenu = File.ReadAllBytes(vChemin);
			using (IDocReader wDoc = DocLib.Instance.GetDocReader(wwContenu, new PageDimensions(1)))
				wwNbPages = wDoc.GetPageCount();
		}

		/// <summary>
		/// Index de la page courante de l'itérateur, la première étant 0.
		/// </summary>
		public int CurrentNbPage { get; set; }

		/// <summary>
		/// pdfium ouvre lui-même les documents protégés sans mot de passe : rien à faire.
		/// </summary>
		public void InitSecurityHandler() { }

		public void PageIteratorInit() { CurrentNbPage = 0; }

		public OctavePDFPage PageIteratorCurrent() { return new OctavePDFPage() { Contenu = wwContenu, Index = CurrentNbPage }; }

		public bool PageIteratorIsLastPage() { return CurrentNbPage >= wwNbPages - 1; }

		public void PageIteratorNext() { CurrentNbPage++; }

		public void Dispose() { }
	}

	/// <summary>
	/// Rendu d'une page dans un Graphics.
	/// </summary>
	public class OctavePDFDraw : IDisposable
	{
		double wwDPI = 72;

		/// <summary>
		/// pdfium est le seul moteur de rendu : rien à choisir.
		/// </summary>
		public void SetRasterizerType() { }

		public void SetDPI(double vDPI) { wwDPI = vDPI; }

		/// <summary>
		/// Rend la page à la résolution choisie et la dessine dans vRect, en points, l'unité du
		/// Graphics étant le pouce ; pour un rectangle vide, la page garde sa taille, en haut à
		/// gauche.
		/// </summary>
		public void DrawInRect(OctavePDFPage vPage, Graphics vGraphics, RectangleF vRect)
		{
			using (IDocReader wDoc = DocLib.Instance.GetDocReader(vPage.Contenu, new PageDimensions(wwDPI / 72)))
			using (IPageReader wPage = wDoc.GetPageReader(vPage.Index))
			using (Bitmap wImage = new Bitmap(wPage.GetPageWidth(), wPage.GetPageHeight(), PixelFormat.Format32bppArgb))
			{
				RectangleF wCible = vRect.Width > 0 && vRect.Height > 0
					? new RectangleF(vRect.X / 72, vRect.Y / 72, vRect.Width / 72, vRect.Height / 72)
					: new RectangleF(0, 0, (float)(wImage.Width / wwDPI), (float)(wImage.Height / wwDPI));
				byte[] wPixels = wPage.GetImage();
				BitmapData wData = wImage.LockBits(new Rectangle(0, 0, wImage.Width, wImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				Marshal.Copy(wPixels, 0, wData.Scan0, wPixels.Length);
				wImage.UnlockBits(wData);
				vGraphics.DrawImage(wImage, wCible);
			}
		}

		public void Dispose() { }
	}

	/// <summary>
	/// Rectangle de x1, y1 à x2, y2, en points, dans l'ordre que l'on veut.
	/// </summary>
	public class OctavePDFRect : IDisposable
	{
		public RectangleF objRect;

		public OctavePDFRect(double x1, double y1, double x2, double y2)
		{
			objRect = RectangleF.FromLTRB((float)Math.Min(x1, x2), (float)Math.Min(y1, y2), (float)Math.Max(x1, x2), (float)Math.Max(y1, y2));
		}

		public void Dispose() { }
	}
}
