using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InputCurve;
using Xunit;

namespace BackEnd.Tests
{
    public class InputCurveTests
    {
        static InputCurveForm Open(int required)
        {
            var form = new InputCurveForm { RequiredHighlights = required };
            form.AddColumnNumeric("x", 2);
            form.AddColumnNumeric("y", 1);
            for (int i = 0; i < 5; i++) form.AddData(i, 10 + i % 3);
            form.Show();
            Application.DoEvents();
            return form;
        }

        // Raises a mouse event on a control the way a user's click does
        static void Mouse(Control c, string evt, Point p, int clicks) =>
            c.GetType().GetMethod("On" + evt, BindingFlags.NonPublic | BindingFlags.Instance)
             .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, p.X, p.Y, 0) });

        // Screen point of a row's mark on the chart, found through the chart's own hit test
        static Point Mark(InputCurveControl g, int row) =>
            Enumerable.Range(0, g.Width * g.Height / 9).Select(k => new Point(k % (g.Width / 3) * 3, k / (g.Width / 3) * 3))
                      .First(p => g.HitTest(p, 2) == row);

        // Closes with the given result while message boxes are answered by closing them; returns how many were shown
        static int CloseCounting(Form form, DialogResult result)
        {
            int shown = 0;
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList().ForEach(f => { shown++; f.Close(); });
            t.Start();
            form.DialogResult = result;
            form.Close();
            t.Stop();
            return shown;
        }

        // Edit a point in the grid and the chart follows; highlight by chart click and by row-header
        // double-click; OK is refused until the required highlights are there; position and size are remembered
        [Fact]
        public void EditHighlightClose_RemembersBounds()
        {
            var form = Open(1);
            var grid = form.DataGridView;
            Point before = Mark(form.Graph, 1);
            grid.CurrentCell = grid[1, 1];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "20";
            grid.EndEdit();
            grid.CurrentCell = grid[0, 0];
            Assert.Equal(20.0, form.GetData(1, 1));
            Assert.True(Mark(form.Graph, 1).Y < before.Y);
            Assert.Equal(5, form.GetDataCount());

            Mouse(form.Graph, "MouseClick", Mark(form.Graph, 1), 1);
            Assert.True(form.GetHighlight(1));
            Assert.True(grid.Rows[1].Selected);
            Rectangle header = grid.GetCellDisplayRectangle(-1, 3, false);
            Mouse(grid, "MouseDoubleClick", new Point(header.X + 5, header.Y + 5), 2);
            Assert.True(form.GetHighlight(3));

            Assert.Equal(1, CloseCounting(form, DialogResult.OK));   // two highlighted, one required: refused
            Assert.True(form.Visible);
            Mouse(form.Graph, "MouseClick", Mark(form.Graph, 3), 1);
            Assert.False(form.GetHighlight(3));
            form.Bounds = new Rectangle(40, 50, 640, 420);
            Assert.Equal(0, CloseCounting(form, DialogResult.OK));
            Assert.False(form.Visible);

            var again = Open(0);
            Assert.Equal(new Rectangle(40, 50, 640, 420), again.Bounds);
            again.Close();
        }

        // Unsaved changes: cancelling asks first, and a "no" keeps the dialog open
        [Fact]
        public void ConfirmClosing_KeepsChangedDataOpen()
        {
            var form = Open(0);
            form.ConfirmClosing = true;
            Assert.Equal(1, CloseCounting(form, DialogResult.Cancel));
            Assert.True(form.Visible);
            form.DataChanged = false;
            Assert.Equal(0, CloseCounting(form, DialogResult.Cancel));
        }
    }
}
