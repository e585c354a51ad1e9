using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace InputCurve
{
	/// <summary>
	/// Grafico dei punti della tabella (colonna 0 = x, colonna 1 = y): assi con tacche ed etichette,
	/// curva per x crescente, marcatori (pieni se evidenziati) e, a richiesta, la parabola dei minimi quadrati.
	/// </summary>
	public class InputCurveControl : Control, IInputCurveControl
	{
		private DataTable m_dataTable;
		private Hashtable m_highlights;
		private BorderStyle m_borderStyle = BorderStyle.Fixed3D;
		private Color m_lineColor = Color.Blue;
		private Color m_lineColor2 = Color.Red;
		private Color m_markColor = Color.Black;
		private Color m_axisColor = Color.Gray;
		private string m_xLabel = "";
		private string m_yLabel = "";
		private int m_markSize = 6;
		private int m_tickSize = 4;
		private int m_tickNumber = 10;
		private bool m_parabola;
		private bool m_parabolaToZero;
		private int m_xPrecision = -1;
		private int m_yPrecision = -1;

		// margini dell'area del grafico
		private const int a_left = 70, a_right = 20, a_top = 24, a_bottom = 44;

		public InputCurveControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = Color.White;
		}

		public Color LineColor { get { return m_lineColor; } set { m_lineColor = value; Invalidate(); } }

		public Color LineColor2 { get { return m_lineColor2; } set { m_lineColor2 = value; Invalidate(); } }

		public Color MarkColor { get { return m_markColor; } set { m_markColor = value; Invalidate(); } }

		public Color AxisColor { get { return m_axisColor; } set { m_axisColor = value; Invalidate(); } }

		public DataTable DataTable { get { return m_dataTable; } set { m_dataTable = value; Invalidate(); } }

		/// <summary>Righe evidenziate: DataRow -> bool.</summary>
		public Hashtable Highlights { get { return m_highlights; } set { m_highlights = value; Invalidate(); } }

		public BorderStyle BorderStyle { get { return m_borderStyle; } set { m_borderStyle = value; Invalidate(); } }

		public string XLabel { get { return m_xLabel; } set { m_xLabel = value ?? ""; Invalidate(); } }

		public string YLabel { get { return m_yLabel; } set { m_yLabel = value ?? ""; Invalidate(); } }

		public int MarkSize { get { return m_markSize; } set { m_markSize = value; Invalidate(); } }

		public int TickSize { get { return m_tickSize; } set { m_tickSize = value; Invalidate(); } }

		[DefaultValue(10)]
		public int TickNumber { get { return m_tickNumber; } set { m_tickNumber = Math.Max(1, value); Invalidate(); } }

		public bool Parabola { get { return m_parabola; } set { m_parabola = value; Invalidate(); } }

		/// <summary>La parabola passa per l'origine (y = a x² + b x).</summary>
		public bool ParabolaToZero { get { return m_parabolaToZero; } set { m_parabolaToZero = value; Invalidate(); } }

		/// <summary>Decimali delle etichette (-1 = formato generale).</summary>
		public int xPrecision { get { return m_xPrecision; } set { m_xPrecision = value; Invalidate(); } }

		public int yPrecision { get { return m_yPrecision; } set { m_yPrecision = value; Invalidate(); } }

		public void ResetHighlights()
		{
			m_highlights = null;
			Invalidate();
		}

		/// <summary>
		/// Indice (in DataTable.Rows) del punto più vicino a position entro range pixel, -1 se nessuno.
		/// </summary>
		public int HitTest(Point position, int range)
		{
			int found = -1;
			double best = double.MaxValue;
			RectangleF area;
			double[] box;
			List<double[]> pts = getPoints(out area, out box);
			foreach (double[] p in pts)
			{
				PointF s = toScreen(p[0], p[1], area, box);
				double d = Math.Sqrt((s.X - position.X) * (s.X - position.X) + (s.Y - position.Y) * (s.Y - position.Y));
				if ((d <= range) && (d < best))
				{
					best = d;
					found = (int)p[2];
				}
			}
			return found;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			RectangleF area;
			double[] box;
			List<double[]> pts = getPoints(out area, out box);

			// assi, tacche ed etichette
			using (Pen axis = new Pen(m_axisColor))
			using (Brush text = new SolidBrush(ForeColor))
			{
				g.DrawRectangle(axis, area.X, area.Y, area.Width, area.Height);
				StringFormat center = new StringFormat { Alignment = StringAlignment.Center };
				StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
				for (int i = 0; i <= m_tickNumber; i++)
				{
					double t = (double)i / m_tickNumber;
					float x = area.Left + (float)t * area.Width;
					float y = area.Bottom - (float)t * area.Height;
					g.DrawLine(axis, x, area.Bottom, x, area.Bottom + m_tickSize);
					g.DrawLine(axis, area.Left - m_tickSize, y, area.Left, y);
					g.DrawString(format(box[0] + t * (box[1] - box[0]), 0), Font, text, x, area.Bottom + m_tickSize + 1, center);
					g.DrawString(format(box[2] + t * (box[3] - box[2]), 1), Font, text, area.Left - m_tickSize - 1, y, right);
				}
				g.DrawString(m_xLabel, Font, text, area.Left + area.Width / 2, area.Bottom + m_tickSize + Font.Height + 2, center);
				g.DrawString(m_yLabel, Font, text, 4, 4);
				g.DrawString(Text, Font, text, area.Left + area.Width / 2, 4, center);
			}

			// curva per x crescente
			List<double[]> sorted = new List<double[]>(pts);
			sorted.Sort((a, b) => a[0].CompareTo(b[0]));
			if (sorted.Count > 1)
			{
				PointF[] line = sorted.ConvertAll(p => toScreen(p[0], p[1], area, box)).ToArray();
				using (Pen pen = new Pen(m_lineColor))
				{
					g.DrawLines(pen, line);
				}
			}

			// parabola dei minimi quadrati
			double[] c = m_parabola ? fitParabola(pts) : null;
			if (c != null)
			{
				PointF[] curve = new PointF[101];
				for (int i = 0; i <= 100; i++)
				{
					double x = box[0] + i * (box[1] - box[0]) / 100;
					curve[i] = toScreen(x, (c[0] * x + c[1]) * x + c[2], area, box);
				}
				using (Pen pen = new Pen(m_lineColor2))
				{
					g.SetClip(area);
					g.DrawLines(pen, curve);
					g.ResetClip();
				}
			}

			// marcatori: pieni quelli evidenziati
			using (Pen pen = new Pen(m_markColor))
			using (Brush fill = new SolidBrush(m_markColor))
			{
				foreach (double[] p in pts)
				{
					PointF s = toScreen(p[0], p[1], area, box);
					RectangleF r = new RectangleF(s.X - m_markSize / 2f, s.Y - m_markSize / 2f, m_markSize, m_markSize);
					if (isHighlighted((int)p[2]))
					{
						r.Inflate(2, 2);
						g.FillRectangle(fill, r);
					}
					else
					{
						g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
					}
				}
			}

			if (m_borderStyle == BorderStyle.FixedSingle)
			{
				ControlPaint.DrawBorder(g, ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
			}
			else if (m_borderStyle == BorderStyle.Fixed3D)
			{
				ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
			}
		}

		private bool isHighlighted(int index)
		{
			DataRow row = m_dataTable.Rows[index];
			return (m_highlights != null) && m_highlights.Contains(row) && (bool)m_highlights[row];
		}

		/// <summary>
		/// Punti {x, y, indice di riga} della tabella, area del grafico e box {xmin, xmax, ymin, ymax}.
		/// </summary>
		private List<double[]> getPoints(out RectangleF area, out double[] box)
		{
			List<double[]> pts = new List<double[]>();
			if ((m_dataTable != null) && (m_dataTable.Columns.Count > 1))
			{
				for (int i = 0; i < m_dataTable.Rows.Count; i++)
				{
					DataRow row = m_dataTable.Rows[i];
					if ((row.RowState != DataRowState.Deleted) && !row.IsNull(0) && !row.IsNull(1))
					{
						pts.Add(new double[] { toDouble(row[0]), toDouble(row[1]), i });
					}
				}
			}
			box = new double[] { 0, 1, 0, 1 };
			if (pts.Count > 0)
			{
				box = new double[] { double.MaxValue, double.MinValue, double.MaxValue, double.MinValue };
				foreach (double[] p in pts)
				{
					box[0] = Math.Min(box[0], p[0]);
					box[1] = Math.Max(box[1], p[0]);
					box[2] = Math.Min(box[2], p[1]);
					box[3] = Math.Max(box[3], p[1]);
				}
				for (int k = 0; k < 4; k += 2)
				{
					double pad = (box[k + 1] > box[k]) ? (box[k + 1] - box[k]) * 0.05 : 1;
					box[k] -= pad;
					box[k + 1] += pad;
				}
			}
			area = new RectangleF(a_left, a_top, Math.Max(1, ClientSize.Width - a_left - a_right), Math.Max(1, ClientSize.Height - a_top - a_bottom));
			return pts;
		}

		private static PointF toScreen(double x, double y, RectangleF area, double[] box)
		{
			return new PointF(area.Left + (float)((x - box[0]) / (box[1] - box[0]) * area.Width),
				area.Bottom - (float)((y - box[2]) / (box[3] - box[2]) * area.Height));
		}

		private static double toDouble(object value)
		{
			if (value is DateTime)
			{
				return ((DateTime)value).ToOADate();
			}
			if (value is TimeSpan)
			{
				return ((TimeSpan)value).TotalSeconds;
			}
			return Convert.ToDouble(value);
		}

		// etichetta di una tacca secondo il tipo e la precisione della colonna
		private string format(double value, int column)
		{
			Type type = ((m_dataTable != null) && (m_dataTable.Columns.Count > column)) ? m_dataTable.Columns[column].DataType : typeof(double);
			if (type == typeof(DateTime))
			{
				return DateTime.FromOADate(value).ToString("g");
			}
			if (type == typeof(TimeSpan))
			{
				return TimeSpan.FromSeconds(Math.Round(value)).ToString();
			}
			int precision = (column == 0) ? m_xPrecision : m_yPrecision;
			return (precision < 0) ? value.ToString("G4") : value.ToString("F" + precision);
		}

		/// <summary>
		/// Coefficienti {a, b, c} di y = a x² + b x + c ai minimi quadrati (c = 0 con ParabolaToZero); null se i punti non bastano.
		/// </summary>
		private double[] fitParabola(List<double[]> pts)
		{
			int n = m_parabolaToZero ? 2 : 3;
			if (pts.Count < n)
			{
				return null;
			}
			// equazioni normali sulle potenze x², x, 1
			double[,] m = new double[n, n + 1];
			foreach (double[] p in pts)
			{
				double[] f = { p[0] * p[0], p[0], 1 };
				for (int i = 0; i < n; i++)
				{
					for (int j = 0; j < n; j++)
					{
						m[i, j] += f[i] * f[j];
					}
					m[i, n] += f[i] * p[1];
				}
			}
			// eliminazione di Gauss con pivot parziale
			for (int k = 0; k < n; k++)
			{
				int piv = k;
				for (int i = k + 1; i < n; i++)
				{
					if (Math.Abs(m[i, k]) > Math.Abs(m[piv, k])) piv = i;
				}
				if (Math.Abs(m[piv, k]) < 1e-12)
				{
					return null;
				}
				for (int j = 0; j <= n; j++)
				{
					double t = m[k, j]; m[k, j] = m[piv, j]; m[piv, j] = t;
				}
				for (int i = 0; i < n; i++)
				{
					if (i == k) continue;
					double r = m[i, k] / m[k, k];
					for (int j = k; j <= n; j++)
					{
						m[i, j] -= r * m[k, j];
					}
				}
			}
			return new double[] { m[0, n] / m[0, 0], m[1, n] / m[1, 1], (n == 3) ? m[2, n] / m[2, 2] : 0 };
		}
	}
}
