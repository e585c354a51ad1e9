using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Operazioni sullo schermo comuni alle finestre (InputCurveForm, e ReportsHistoryView di MelviNix):
/// nello spazio dei nomi globale perché i chiamanti lo usano senza qualificarlo.
/// </summary>
public static class ScreenOperations
{
	/// <summary>
	/// Riporta la finestra dentro l'area di lavoro dello schermo su cui si trova, riducendone la dimensione se serve.
	/// </summary>
	public static void FitFormToScreen(Form form)
	{
		Rectangle work = Screen.FromRectangle(form.Bounds).WorkingArea;
		int width = Math.Min(form.Width, work.Width);
		int height = Math.Min(form.Height, work.Height);
		int x = Math.Max(work.Left, Math.Min(form.Left, work.Right - width));
		int y = Math.Max(work.Top, Math.Min(form.Top, work.Bottom - height));
		form.Bounds = new Rectangle(x, y, width, height);
	}
}
