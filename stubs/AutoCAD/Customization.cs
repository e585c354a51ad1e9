// Stand-in for AutoCAD's customization API (AcCui, namespace Autodesk.AutoCAD.Customization): a customization section
// with its menu group (macros, toolbars, ribbon panels and tabs) and workspaces. It does not read or write the CUIx
// format: Save writes a plain text file of its own (one element a line, fields split by tabs, children after their
// parent) and the constructor reads that file back; a missing file gives an empty section.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.AutoCAD.Customization
{
    public enum MacroType { Any }

    public class Macro
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public string HelpString { get; set; }
        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
        public string LabelId { get; set; }
    }

    public class MenuMacro
    {
        public string ElementID { get; set; }
        public Macro macro { get; } = new Macro();
    }

    public class MacroGroup
    {
        public List<MenuMacro> MenuMacros { get; } = new List<MenuMacro>();

        public MenuMacro CreateMenuMacro(string name, string command, string tag, string helpString, MacroType type, string smallImage, string largeImage, string labelId)
        {
            MenuMacro m = new MenuMacro { ElementID = tag };
            m.macro.Name = name; m.macro.Command = command; m.macro.HelpString = helpString;
            m.macro.SmallImage = smallImage; m.macro.LargeImage = largeImage; m.macro.LabelId = labelId;
            MenuMacros.Add(m);
            return m;
        }
    }

    public abstract class ToolbarItem { public string Name { get; set; } }
    public class ToolbarFlyout : ToolbarItem { }
    public class ToolbarControl : ToolbarItem { }

    public class ToolbarButton : ToolbarItem
    {
        private readonly MenuGroup m_Group;
        internal ToolbarButton(MenuGroup group) { m_Group = group; }
        public string MacroID { get; set; }
        public MenuMacro MenuMacroReference => m_Group.MacroGroups.SelectMany(g => g.MenuMacros).FirstOrDefault(m => m.ElementID == MacroID);
    }

    public class Toolbar
    {
        public string Name { get; set; }
        public List<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
    }

    public class RibbonCommandButton
    {
        public RibbonCommandButton(RibbonRow parent) { }
        public string Text { get; set; }
        public string MacroID { get; set; }
    }

    public class RibbonRow
    {
        public RibbonRow(RibbonPanelSource parent) { }
        public List<RibbonCommandButton> Items { get; } = new List<RibbonCommandButton>();
    }

    // A ribbon panel or tab: a new one gets a unique element id, as in AutoCAD
    public abstract class RibbonSource<TItem>
    {
        public string ElementID { get; set; } = "ID_" + System.Guid.NewGuid().ToString("N");
        public string Name { get; set; }
        public string Text { get; set; }
        public List<TItem> Items { get; } = new List<TItem>();
    }

    public class RibbonPanelSource : RibbonSource<RibbonRow>
    {
        public RibbonPanelSource(RibbonRoot root) { }
    }

    public class RibbonPanelSourceReference
    {
        public RibbonPanelSourceReference(RibbonTabSource parent) { }
        public string ElementID { get; set; }
        public string PanelId { get; set; }
    }

    public class RibbonTabSource : RibbonSource<RibbonPanelSourceReference>
    {
        public RibbonTabSource(RibbonRoot root) { }
    }

    public class RibbonRoot
    {
        public List<RibbonPanelSource> RibbonPanelSources { get; } = new List<RibbonPanelSource>();
        public List<RibbonTabSource> RibbonTabSources { get; } = new List<RibbonTabSource>();
        public RibbonTabSource FindTab(string elementId) => RibbonTabSources.FirstOrDefault(t => t.ElementID == elementId);
    }

    public class MenuGroup
    {
        public RibbonRoot RibbonRoot { get; } = new RibbonRoot();
        public List<Toolbar> Toolbars { get; } = new List<Toolbar>();
        public List<MacroGroup> MacroGroups { get; } = new List<MacroGroup> { new MacroGroup() };
    }

    public class WSRibbonTabSourceReference
    {
        public string TabId { get; set; }
        public static WSRibbonTabSourceReference Create(RibbonTabSource tab) => new WSRibbonTabSourceReference { TabId = tab.ElementID };
        public void SetParent(WSRibbonRoot parent) { }
    }

    public class WorkspaceRibbonTabCollection : List<WSRibbonTabSourceReference> { }
    public class WSRibbonRoot { public WorkspaceRibbonTabCollection WorkspaceTabs { get; } = new WorkspaceRibbonTabCollection(); }

    public class Workspace
    {
        public string Name { get; set; }
        public WSRibbonRoot WorkspaceRibbonRoot { get; } = new WSRibbonRoot();
    }

    public class WorkspaceCollection : List<Workspace> { }

    public class CustomizationSection
    {
        private readonly string m_FileName;
        private string m_Saved = "";

        public MenuGroup MenuGroup { get; } = new MenuGroup();
        public WorkspaceCollection Workspaces { get; } = new WorkspaceCollection();
        public bool IsModified => Write() != m_Saved;

        public CustomizationSection(string fileName)
        {
            m_FileName = fileName;
            if (!File.Exists(fileName)) return;
            RibbonRoot root = MenuGroup.RibbonRoot;
            Toolbar tb = null; RibbonPanelSource panel = null; RibbonRow row = null; RibbonTabSource tab = null; Workspace ws = null;
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] f = line.Split('\t');
                switch (f[0])
                {
                    case "MACRO": MenuGroup.MacroGroups[0].CreateMenuMacro(f[2], f[3], f[1], f[4], MacroType.Any, f[5], f[6], f[7]); break;
                    case "TOOLBAR": MenuGroup.Toolbars.Add(tb = new Toolbar { Name = f[1] }); break;
                    case "BUTTON": tb.ToolbarItems.Add(new ToolbarButton(MenuGroup) { Name = f[1], MacroID = f[2] }); break;
                    case "FLYOUT": tb.ToolbarItems.Add(new ToolbarFlyout { Name = f[1] }); break;
                    case "CONTROL": tb.ToolbarItems.Add(new ToolbarControl { Name = f[1] }); break;
                    case "PANEL": root.RibbonPanelSources.Add(panel = new RibbonPanelSource(root) { ElementID = f[1], Name = f[2], Text = f[3] }); break;
                    case "ROW": panel.Items.Add(row = new RibbonRow(panel)); break;
                    case "RIBBONBUTTON": row.Items.Add(new RibbonCommandButton(row) { Text = f[1], MacroID = f[2] }); break;
                    case "TAB": root.RibbonTabSources.Add(tab = new RibbonTabSource(root) { ElementID = f[1], Name = f[2], Text = f[3] }); break;
                    case "PANELREF": tab.Items.Add(new RibbonPanelSourceReference(tab) { ElementID = f[1], PanelId = f[2] }); break;
                    case "WORKSPACE": Workspaces.Add(ws = new Workspace { Name = f[1] }); break;
                    case "WSTAB": ws.WorkspaceRibbonRoot.WorkspaceTabs.Add(new WSRibbonTabSourceReference { TabId = f[1] }); break;
                }
            }
            m_Saved = Write();
        }

        public bool Save()
        {
            m_Saved = Write();
            File.WriteAllText(m_FileName, m_Saved);
            return true;
        }

        private string Write()
        {
            StringBuilder sb = new StringBuilder();
            void Line(params string[] f) => sb.Append(string.Join("\t", f)).Append('\n');
            foreach (MenuMacro m in MenuGroup.MacroGroups[0].MenuMacros)
                Line("MACRO", m.ElementID, m.macro.Name, m.macro.Command, m.macro.HelpString, m.macro.SmallImage, m.macro.LargeImage, m.macro.LabelId);
            foreach (Toolbar tb in MenuGroup.Toolbars)
            {
                Line("TOOLBAR", tb.Name);
                foreach (ToolbarItem item in tb.ToolbarItems)
                    Line(item is ToolbarButton ? "BUTTON" : item is ToolbarFlyout ? "FLYOUT" : "CONTROL", item.Name, (item as ToolbarButton)?.MacroID);
            }
            foreach (RibbonPanelSource panel in MenuGroup.RibbonRoot.RibbonPanelSources)
            {
                Line("PANEL", panel.ElementID, panel.Name, panel.Text);
                foreach (RibbonRow row in panel.Items)
                {
                    Line("ROW");
                    foreach (RibbonCommandButton b in row.Items) Line("RIBBONBUTTON", b.Text, b.MacroID);
                }
            }
            foreach (RibbonTabSource tab in MenuGroup.RibbonRoot.RibbonTabSources)
            {
                Line("TAB", tab.ElementID, tab.Name, tab.Text);
                foreach (RibbonPanelSourceReference r in tab.Items) Line("PANELREF", r.ElementID, r.PanelId);
            }
            foreach (Workspace ws in Workspaces)
            {
                Line("WORKSPACE", ws.Name);
                foreach (WSRibbonTabSourceReference r in ws.WorkspaceRibbonRoot.WorkspaceTabs) Line("WSTAB", r.TabId);
            }
            return sb.ToString();
        }
    }
}
