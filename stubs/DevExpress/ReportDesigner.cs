// Stands in for DevExpress.XtraReports.UserDesigner (the end-user report designer) and the print preview window:
// plain WinForms windows. The designer shows the report's bands and controls (label texts can be edited in place,
// which marks the report as changed) and the rendered report; its Save / Save as buttons and the closing of the window
// raise the ReportCommand SaveFile / SaveFileAs / Closing through the command handlers added to the design panel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.Native;

namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportCommand
    {
        None, NewReport, NewReportWizard, OpenFile, SaveFile, SaveFileAs, Closing, ReportWizard, Editor_Cut, Editor_Paste,
        Undo, Redo, Save, SaveAll, Close, SaveAs, SaveFileDialog, Exit
    }

    public enum CommandVisibility { None, Toolbar, Menu, All }

    public enum ReportState { None, Opening, Opened, Changed, Saved }

    public interface ICommandHandler
    {
        void HandleCommand(ReportCommand command, object[] args);
        bool CanHandleCommand(ReportCommand command, ref bool useNextHandler);
    }

    public class ReportStateEventArgs : EventArgs
    {
        public ReportStateEventArgs(ReportState state) { ReportState = state; }
        public ReportState ReportState { get; }
    }

    public delegate void ReportStateEventHandler(object sender, ReportStateEventArgs e);

    public class XRDesignPanel : Panel
    {
        private readonly List<ICommandHandler> m_handlers = new List<ICommandHandler>();
        private readonly Dictionary<ReportCommand, CommandVisibility> m_visibility = new Dictionary<ReportCommand, CommandVisibility>();
        private ReportState m_state = ReportState.None;

        public XtraReport Report { get; private set; }
        public event ReportStateEventHandler ReportStateChanged;
        internal event EventHandler CommandVisibilityChanged;

        public ReportState ReportState
        {
            get => m_state;
            set
            {
                if (m_state == value) return;
                m_state = value;
                ReportStateChanged?.Invoke(this, new ReportStateEventArgs(value));
            }
        }

        internal void OpenReport(XtraReport report) => Report = report;

        public void AddCommandHandler(ICommandHandler handler) => m_handlers.Add(handler);

        public void SetCommandVisibility(ReportCommand command, CommandVisibility visibility)
        {
            m_visibility[command] = visibility;
            CommandVisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        public CommandVisibility GetCommandVisibility(ReportCommand command) =>
            m_visibility.TryGetValue(command, out CommandVisibility v) ? v : CommandVisibility.All;

        /// <summary>Runs a command through the handlers, the last added first, until one takes it.</summary>
        public void ExecCommand(ReportCommand command, object[] args)
        {
            for (int i = m_handlers.Count - 1; i >= 0; i--)
            {
                bool useNextHandler = true;
                if (m_handlers[i].CanHandleCommand(command, ref useNextHandler))
                    m_handlers[i].HandleCommand(command, args);
                if (!useNextHandler)
                    return;
            }
        }
    }

    public class XRDesignForm : Form
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 320, LabelEdit = true, Name = "layoutTree" };
        private readonly TextBox m_preview = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9), Name = "preview" };
        private readonly Button m_save = new Button { Text = "Salva", Name = "btnSave", Width = 110 };
        private readonly Button m_saveAs = new Button { Text = "Salva con nome", Name = "btnSaveAs", Width = 110 };
        private readonly Button m_close = new Button { Text = "Chiudi", Name = "btnClose", Width = 110 };

        public XRDesignForm()
        {
            Text = "Report designer";
            Size = new Size(1000, 650);
            StartPosition = FormStartPosition.CenterScreen;
            ActiveDesignPanel = new XRDesignPanel { Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            buttons.Controls.AddRange(new Control[] { m_save, m_saveAs, m_close });
            m_close.Click += (s, e) => Close();
            ActiveDesignPanel.Controls.Add(m_preview);
            ActiveDesignPanel.Controls.Add(m_tree);
            Controls.Add(ActiveDesignPanel);
            Controls.Add(buttons);
            m_save.Click += (s, e) => ActiveDesignPanel.ExecCommand(ReportCommand.SaveFile, new object[] { this });
            m_saveAs.Click += (s, e) => ActiveDesignPanel.ExecCommand(ReportCommand.SaveFileAs, new object[] { this });
            m_tree.BeforeLabelEdit += (s, e) => e.CancelEdit = !(e.Node.Tag is XRLabel label) || label.DataBindings.Count > 0;
            m_tree.AfterLabelEdit += (s, e) =>
            {
                if (e.Label == null) return;
                ((XRLabel)e.Node.Tag).Text = e.Label;
                ActiveDesignPanel.ReportState = ReportState.Changed;
                ShowPreview();
            };
            ActiveDesignPanel.CommandVisibilityChanged += (s, e) =>
            {
                m_save.Visible = ActiveDesignPanel.GetCommandVisibility(ReportCommand.SaveFile) != CommandVisibility.None;
                m_saveAs.Visible = ActiveDesignPanel.GetCommandVisibility(ReportCommand.SaveFileAs) != CommandVisibility.None;
            };
        }

        public XRDesignPanel ActiveDesignPanel { get; }

        public void OpenReport(XtraReport report)
        {
            ActiveDesignPanel.OpenReport(report);
            m_tree.Nodes.Clear();
            m_tree.Nodes.Add(Node(report));
            m_tree.ExpandAll();
            ShowPreview();
        }

        private static TreeNode Node(XRControl c)
        {
            string binding = c.DataBindings.Count > 0 ? "[" + c.DataBindings[0].DataMember + "]" : null;
            var node = new TreeNode(c is Band ? c.ControlType + " " + c.Name : (binding ?? c.Text)) { Tag = c };
            foreach (XRControl child in c.Controls)
                node.Nodes.Add(Node(child));
            return node;
        }

        private void ShowPreview()
        {
            try
            {
                m_preview.Text = ReportPreviewForm.AsText(ActiveDesignPanel.Report.Render());
            }
            catch (Exception ex)
            {
                m_preview.Text = ex.Message;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ActiveDesignPanel.ReportState = ReportState.Opened;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (ActiveDesignPanel.GetCommandVisibility(ReportCommand.Closing) != CommandVisibility.None)
                ActiveDesignPanel.ExecCommand(ReportCommand.Closing, new object[] { this, e });
            base.OnFormClosing(e);
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    /// <summary>The preview window: the rendered report as text, page footer at the end.</summary>
    internal class ReportPreviewForm : Form
    {
        public ReportPreviewForm(XtraReport report)
        {
            Text = "Anteprima - " + report.Name;
            Size = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;
            var close = new Button { Text = "Chiudi", Name = "btnClose", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(close);
            CancelButton = close;
            Controls.Add(new TextBox
            {
                Name = "preview", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Font = new Font(FontFamily.GenericMonospace, 9), Text = AsText(report.Render())
            });
        }

        internal static string AsText(RenderedReport r) =>
            string.Join(Environment.NewLine, ReportExporter.AllLines(r).Select(l => string.Join("  ", l.Select(t => t.PadRight(18)))).ToArray());
    }
}
