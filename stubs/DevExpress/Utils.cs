// Stands in for DevExpress.Utils (DevExpress.Utils.vXX.dll): the appearance of a cell, the ForEach extension, the
// DefaultBoolean / FormatType enums and the DX menu items (shown as a WinForms ContextMenuStrip).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source) action(item);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() { }

        public DXMenuItem(string caption, EventHandler click = null, Image image = null)
        {
            Caption = caption;
            Image = image;
            if (click != null) Click += click;
        }

        public string Caption { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public event EventHandler Click;

        internal virtual ToolStripItem ToToolStripItem() =>
            new ToolStripMenuItem(Caption, Image, (s, e) => Click?.Invoke(this, e)) { Tag = this };
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem(string caption) { Caption = caption; }

        public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();

        internal override ToolStripItem ToToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image) { Tag = this };
            item.DropDownItems.AddRange(Items.Select(i => i.ToToolStripItem()).ToArray());
            return item;
        }
    }

    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu(string caption) : base(caption) { }

        /// <summary>Shows the items as a context menu at a point of the control (of the screen when no control).</summary>
        public void Show(Control control, Point point)
        {
            var strip = new ContextMenuStrip();
            strip.Items.AddRange(Items.Select(i => i.ToToolStripItem()).ToArray());
            if (control != null) strip.Show(control, point); else strip.Show(point);
        }
    }
}
