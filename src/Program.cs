using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrintPDF
{
	/// <summary>
	/// Démarrage du résident : aucune fenêtre, une icône de notification dont le seul choix est
	/// "Quitter", et un Timer qui lance l'impression des fichiers déposés toutes les 3 secondes.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Trace.WriteTrace("Démarrage du résident");

			// Timer de Windows Forms : Start() tourne sur le thread STA de l'interface, dont le
			// presse-papiers du fax a besoin.
			Timer wTimer = new Timer() { Interval = 3000 };
			wTimer.Tick += (sender, e) => Impression.Impression.Singleton.Start();

			NotifyIcon wIcone = new NotifyIcon() { Icon = SystemIcons.Application, Text = "PrintPDF", Visible = true };
			wIcone.ContextMenuStrip = new ContextMenuStrip();
			wIcone.ContextMenuStrip.Items.Add("Quitter", null, (sender, e) => Application.Exit());

			Application.ApplicationExit += (sender, e) =>
			{
				wTimer.Stop();
				wIcone.Visible = false;
				Impression.Impression.Singleton.Dispose();
				Trace.WriteTrace("Arrêt du résident");
			};

			wTimer.Start();
			Application.Run();
		}
	}
}
