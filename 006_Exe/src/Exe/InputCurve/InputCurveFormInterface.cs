/*
 * Declares the column kinds and the two contracts callers use: one for the curve graph control and
 * one for the editing dialog. ColType chooses storage and grid format, with number stored as
 * double, the three date kinds as DateTime and time as TimeSpan. IInputCurveForm covers columns,
 * data, highlights, edit permissions and modal display.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace InputCurve
{
	/// <summary>
	/// The GetData overload on the form converts date and time values to seconds.
	/// </summary>
	public enum ColType
	{
		number, date, time, datetime, datetimeshowonlytime
	}


	/// <summary>
	/// The graph reads points from DataTable and highlight flags from the Hashtable; HitTest maps a
	/// pixel position within range to a row index.
	/// </summary>
	public interface IInputCurveControl 
	{

		string Text {get ; set ;}

		System.IntPtr Handle {get;}

		Color LineColor {get;set;}

		Color LineColor2 {get;set;}

		Color MarkColor {get;set;}

		Color AxisColor {get;set;}

		DataTable DataTable {get;set;}

		Hashtable Highlights {get;set;}

		BorderStyle BorderStyle {get;set;}

		string XLabel {get;set;}
		
		string YLabel {get;set;}

		int MarkSize {get;set;}
		
		int TickSize {get;set;}

		int TickNumber {get;set;}

		bool Parabola {get;set;}

		bool ParabolaToZero {get;set;}

		int xPrecision {get;set;}

		int yPrecision {get;set;}

		int HitTest(Point position, int range);


	}

	/// <summary>
	/// Columns must be added before AddData, because rows are filled by column position.
	/// </summary>
	public interface IInputCurveForm
	{

		string Text {get ; set ;}

		System.IntPtr Handle {get;}

		DialogResult DialogResult {get;set;}

		Icon Icon {get;set;}

		DialogResult ShowDialog();

		DialogResult ShowDialog(IWin32Window Owner);

		DataRowCollection Data {get;}

		DataGridView DataGridView {get;}
		
		InputCurveControl Graph {get;}

		bool AllowDelete {get;set;}

		bool AllowEdit {get;set;}

		bool AllowNew {get;set;}

		bool DataChanged {get;set;}

		bool ConfirmClosing {get;set;}

		int RequiredHighlights {get;set;}

		int TickNumber {get;set;}

		void AddData(double x, double y);

		void AddData(params double[] data);

		void AddData(object x, double y);

		DataRow GetRow(int index);

		double GetData(int index, int column);

		int GetDataCount();

		void AddColumn(string name);

		void AddColumn(string name, Type type);

		void AddColumn(string name, ColType colType);

		void AddColumnNumeric(string name, int precision);

		bool GetHighlight(int index);

		void SetHighlight(int index, bool flag);

		void ResetHighlights();


	}
}
