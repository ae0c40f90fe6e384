using System;
using System.IO;

namespace PrintPDF
{
	/// <summary>
	/// Journal du résident : une ligne datée par étape, dans Trace.log à côté du programme.
	/// </summary>
	static class Trace
	{
		#region Variables

		public static readonly string csFichierTrace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Trace.log");

		#endregion

		public static void WriteTrace(string vMessage)
		{
			File.AppendAllText(csFichierTrace, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + vMessage + Environment.NewLine);
		}
	}
}
