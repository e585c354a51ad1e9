/*
 * Turns the toolbars of a chosen customization menu file into a ribbon tab, or removes that tab
 * again. The command shows a dialog. For each selected menu it finds the CUIX file and reads each
 * toolbar's named buttons into cpToolbar/cpToolbarButtons lists. It then rebuilds one tab with one
 * panel per toolbar and rows of command buttons. All edits go through the shared m_cs section,
 * which is reassigned for each menu, so existRibbon, removeRibbon, createRibbon and SaveCUI only
 * work after it is set. The tab is then referenced from a workspace in the main CUIX, and both
 * files are saved and the menu reloaded through queued commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


using System.IO;
using Microsoft.Win32;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Customization;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace RuntimeRibbon
{
    /// <summary>
    /// One collected toolbar: its name and the buttons kept from it, in toolbar order; createRibbon
    /// turns each one into one ribbon panel.
    /// </summary>
    public class cpToolbar
    {
        public string name;
        public List<cpToolbarButtons> nameCommand;
    }

    /// <summary>
    /// Button data copied from a toolbar button's macro: display name, command string, and the
    /// large and small image names.
    /// </summary>
    public class cpToolbarButtons
    {
        public string name;
        public string command;
        public string imgLarge;
        public string imgSmall;
    }

    public class AdskApplication : IExtensionApplication
    {
        private string m_language = "I";    // I o E per capire che file cuix caricare!
        /// <summary>
        /// AddTabToWorkspace looks up this workspace by exact name in the main CUIX; if no
        /// workspace has this name, the tab is still created but no workspace shows it.
        /// </summary>
        private string m_workSpaceName = "Area di lavoro Map Classic";

        private string m_ribbonName;
        private string m_menuName;

        /// <summary>
        /// Set by FindMenuFile to the file name it last tried, ending in .cuix or .mns.
        /// </summary>
        private string m_menuNameExt;
        /// <summary>
        /// Full path of the CUIX file that was found; it is opened as m_cs and passed to MENULOAD
        /// by SaveCUI.
        /// </summary>
        private string m_menuFullName;
        /// <summary>
        /// Path of a found MNS file; LoadMNS loads it with MENULOAD instead of editing it.
        /// </summary>
        private string m_menuFullNameMns;

        /// <summary>
        /// Name and text for the next panel made by creaRibbonPanel; createRibbon sets it to each
        /// toolbar's name in turn.
        /// </summary>
        private string m_ribbonPanel;
        /// <summary>
        /// Customization file being edited, reassigned for each selected menu; the ribbon and save
        /// methods all read it.
        /// </summary>
        private CustomizationSection m_cs;

        /// <summary>
        /// Editor of the active document, or null when no document is open.
        /// </summary>
        private static AcEd.Editor ed
        {
            get
            {
                return AcAp.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            }
        }


        /// <summary>
        /// Runs when the assembly is loaded and only prints a hint that names the command.
        /// </summary>
        public void Initialize()
        {
            ed?.WriteMessage("Comando: 'BRAVOLIN_RIBBON' per la gestione dei Ribbon.\n");
        }
        public void Terminate()
        {
        }
        /// <summary>
        /// Adds a new panel source named m_ribbonPanel to the ribbon root of m_cs; it appears in a
        /// tab only after creaTabPanelRef references it.
        /// </summary>
        private RibbonPanelSource creaRibbonPanel()
        {
            RibbonPanelSource rib1 = new RibbonPanelSource(m_cs.MenuGroup.RibbonRoot);
            rib1.Name = m_ribbonPanel;
            rib1.Text = m_ribbonPanel;

            m_cs.MenuGroup.RibbonRoot.RibbonPanelSources.Add(rib1);
            return rib1;
        }
        /// <summary>
        /// Appends an empty row to the panel; buttons are then added to the returned row.
        /// </summary>
        private RibbonRow addRibbonPanelRow(RibbonPanelSource rps)
        {
            RibbonRow row = new RibbonRow(rps);

            rps.Items.Add(row);
            return row;
        }
        /// <summary>
        /// Links the panel into the tab through the panel's ElementID; createRibbon passes the
        /// toolbar index as the reference's own ElementID, e.g. "0", "1".
        /// </summary>
        private void creaTabPanelRef(RibbonPanelSource rps, RibbonTabSource tabSrc, string ElementID)
        {
            RibbonPanelSourceReference tabPanel1 = new RibbonPanelSourceReference(tabSrc);

            tabPanel1.PanelId = rps.ElementID;
            tabPanel1.ElementID = ElementID;
            tabSrc.Items.Add(tabPanel1);
        }

        /// <summary>
        /// Asks the host to resolve the name against its search paths for the active drawing's
        /// database; a host runtime exception becomes null, so callers test for null instead of
        /// catching.
        /// </summary>
        private static string bravolin_findFile(string filename)   // Research filename into the path list
        {
            Document doc = AcAp.Core.Application.DocumentManager.MdiActiveDocument;

            string filePath = null;

            HostApplicationServices hAppServices = HostApplicationServices.Current;

            try
            {
                filePath = hAppServices.FindFile(filename, doc.Database, FindFileHint.Default);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                filePath = null;
            }
            return filePath;
        }

        /// <summary>
        /// Searches in four steps and stops at the first hit: name.cuix on the search path,
        /// .\&lt;lingua&gt;\name.cuix, name.mns, then .\&lt;lingua&gt;\name.mns. Only a CUIX hit
        /// returns true, with m_menuFullName set. An MNS hit is loaded with MENULOAD and returns
        /// false, asking the user to run the command again. No hit prints a message and returns
        /// false.
        /// </summary>
        private bool FindMenuFile(string lingua)
        {
            m_menuNameExt = m_menuName + ".cuix";
            m_menuFullName = bravolin_findFile(m_menuNameExt);

            if (m_menuFullName == null)
            {
                string supportPath = ".\\" + lingua + "\\" + m_menuNameExt;

                m_menuFullName = bravolin_findFile(supportPath);
                if (m_menuFullName == null)
                {
                    m_menuNameExt = m_menuName + ".mns";
                    m_menuFullName = bravolin_findFile(m_menuNameExt);
                    if (m_menuFullName == null)
                    {
                        supportPath = ".\\" + lingua + "\\" + m_menuNameExt;

                        m_menuFullNameMns = bravolin_findFile(supportPath);
                        if (m_menuFullNameMns == null)
                        {
                            ed.WriteMessage("Menu " + m_menuName + " non trovato!\n");
                            return false;
                        }
                        else
                        {
                            LoadMNS();
                            ed.WriteMessage("Menu " + m_menuFullNameMns + " caricato, ridare il comando!\n");
                            return false;
                        }
                    }
                    else
                    {
                        // The MNS found on the search path is copied here because LoadMNS reads
                        // only m_menuFullNameMns.
                        m_menuFullNameMns = m_menuFullName;
                        LoadMNS();
                        ed.WriteMessage("Menu " + m_menuFullNameMns + " caricato, ridare il comando!\n");
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Entry point: the dialog's m_createRibbon flag chooses between building a tab and
        /// removing it for each name in menuSelected; cancelling the dialog does nothing.
        /// </summary>
        [CommandMethod("BRAVOLIN_RIBBON")]
        public void createRibbonFromToolbars()
        {
            string lingua;
            // Set to true to dump every collected button to the command line before the ribbon is
            // built.
            bool VERBOSE = false;

            if (m_language == "I")
                lingua = "Italiano";
            else lingua = "Italiano";

            RibbonDlg riDlg = new RibbonDlg();
            if (riDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;


            if (riDlg.m_createRibbon == true)
            {
                foreach (string menu in riDlg.menuSelected)
                {
                    // A fresh list for each menu, so toolbars of one menu never end up in another
                    // menu's tab.
                    List<cpToolbar> toolbars = new List<cpToolbar>();
                    m_menuName = menu;

                    // Menus that are not found as CUIX are skipped here; after an MNS load the
                    // command must be run again.
                    if (FindMenuFile(lingua) == false) continue;

                    // Must be set before createRibbon, which edits and saves this section.
                    m_cs = new CustomizationSection(m_menuFullName);
                    try
                    {
                        foreach (Toolbar tb in m_cs.MenuGroup.Toolbars)
                        {
                            cpToolbar toolbar = new cpToolbar();
                            toolbar.nameCommand = new List<cpToolbarButtons>();

                            if (tb != null)
                            {
                                // Walks items by index and keeps only ToolbarButton items with a
                                // non-empty Name; flyouts, controls and other items are reported
                                // and dropped.
                                for (int i = tb.ToolbarItems.Count, j = 0; j < i; j++)
                                {
                                    // Compares exact types, so a subclass of ToolbarButton would
                                    // be reported as unknown.
                                    if (tb.ToolbarItems[j].GetType() == typeof(ToolbarButton))
                                    {
                                        if (string.IsNullOrEmpty((tb.ToolbarItems[j] as ToolbarButton).Name) == false)
                                        {
                                            cpToolbarButtons cptb = new cpToolbarButtons();

                                            cptb.name = (tb.ToolbarItems[j] as ToolbarButton).Name;
                                            cptb.command = (tb.ToolbarItems[j] as ToolbarButton).MenuMacroReference.macro.Command;
                                            cptb.imgLarge = (tb.ToolbarItems[j] as ToolbarButton).MenuMacroReference.macro.LargeImage;
                                            cptb.imgSmall = (tb.ToolbarItems[j] as ToolbarButton).MenuMacroReference.macro.SmallImage;

                                            toolbar.nameCommand.Add(cptb);
                                        }

                                    }
                                    else if (tb.ToolbarItems[j].GetType() == typeof(ToolbarFlyout))
                                    {
                                        ed.WriteMessage("    Flyout not supported!\n");
                                    }
                                    else if (tb.ToolbarItems[j].GetType() == typeof(ToolbarControl))
                                    {
                                        ed.WriteMessage("    Control not supported!\n");
                                    }
                                    else
                                    {
                                        ed.WriteMessage("    Unknown ---------------\n");
                                    }
                                }
                            }
                            // A toolbar with no kept buttons is still added, which later gives an
                            // empty panel.
                            toolbar.name = tb.Name;
                            toolbars.Add(toolbar);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while reading stops the scan of this menu, but the toolbars
                        // collected so far still go on to createRibbon.
                        ed.WriteMessage(ex.ToString());
                    }
                    if (VERBOSE == true)
                    {
                        ed.WriteMessage("Menu: <" + m_menuName + "> -------------------------------\n");
                        for (int j = 0; j < toolbars.Count; j++)
                        {
                            ed.WriteMessage("Toolbar: <" + toolbars[j].name + ">\n");
                            for (int i = 0; i < toolbars[j].nameCommand.Count; i++)
                            {
                                ed.WriteMessage("  Name : <" + toolbars[j].nameCommand[i].name + ">\n");
                                ed.WriteMessage("  Macro: <" + toolbars[j].nameCommand[i].command + ">\n");
                                ed.WriteMessage("  Image: <" + toolbars[j].nameCommand[i].imgLarge + "> large\n");
                                ed.WriteMessage("  Image: <" + toolbars[j].nameCommand[i].imgSmall + "> small\n");
                            }
                        }
                    }

                    // m_bNbr selects the row mode and m_MaxNumber the count used by that mode; see
                    // createRibbon.
                    createRibbon(toolbars, riDlg.m_bNbr, riDlg.m_MaxNumber);
                }
            }
            else
            {
                // Removal path: the tab named after the menu and the panels it references are
                // deleted, then the file is saved and reloaded.
                foreach (string menu in riDlg.menuSelected)
                {
                    m_menuName = menu;

                    if (FindMenuFile(lingua) == false) continue;

                    m_cs = new CustomizationSection(m_menuFullName);

                    m_ribbonName = m_menuName;

                    // SaveCUI runs only when a matching tab was found, so a menu without that tab
                    // is left untouched.
                    if (existRibbon(m_ribbonName) == true)
                    {
                        removeRibbon(m_ribbonName);
                        SaveCUI();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a tab in m_cs named after the menu, with one panel per toolbar in list order,
        /// then adds it to m_workSpaceName and saves. When flag is true, n is the maximum number of
        /// buttons per row; otherwise n is the number of rows and the per-row count is derived from
        /// it.
        /// </summary>
        private void createRibbon(List<cpToolbar> toolbars, bool flag, int n)
        {
            RibbonPanelSource rib1;
            RibbonRow row = null;

            // Queues the RIBBON command, which runs after this command returns, so the ribbon
            // palette is shown.
            AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("RIBBON ", false, false, true);

            m_ribbonName = m_menuName;

            // Removing the old tab first means a rerun replaces it instead of adding a second tab
            // with the same name.
            if (existRibbon(m_ribbonName) == true) removeRibbon(m_ribbonName);

            RibbonTabSource tabSrc = new RibbonTabSource(m_cs.MenuGroup.RibbonRoot);
            tabSrc.Name = m_ribbonName;
            tabSrc.Text = m_ribbonName;
            m_cs.MenuGroup.RibbonRoot.RibbonTabSources.Add(tabSrc);

            for (int j = 0; j < toolbars.Count; j++)
            {
                ed.WriteMessage("Creazione Ribbon della Toolbar: <" + toolbars[j].name + ">\n");

                m_ribbonPanel = toolbars[j].name;
                rib1 = creaRibbonPanel();

                for (int i = toolbars[j].nameCommand.Count, k = 0; k < i; k++)
                {
                    if (flag)
                    {
                        // Starts a row at k = 0 and then every n buttons: n = 3 with 7 buttons
                        // starts rows at 0, 3 and 6, holding 3, 3 and 1 buttons.
                        if ((k != 0 && k % n == 0) || k == 0)
                        {
                            ed.WriteMessage("Creazione riga\n");
                            row = addRibbonPanelRow(rib1);
                        }
                    }
                    else
                    {
                        // Buttons per row is ceiling(i / n): i = 7, n = 3 gives (7 + 2) / 3 = 3,
                        // so rows of 3, 3 and 1; i = 4, n = 3 gives 2, so rows of 2 and 2, fewer
                        // rows than n.
                        int m = (i + n - 1) / n;

                        // Keeps k % m from dividing by zero when the integer division yields 0 or
                        // less.
                        if (m <= 0) m = n;

                        if ((k != 0 && k % m == 0) || k == 0)
                        {
                            ed.WriteMessage("Creazione riga\n");
                            row = addRibbonPanelRow(rib1);
                        }
                    }
                    ed.WriteMessage("Creazione bottone " + toolbars[j].nameCommand[k].name + "\n");

                    if (row == null)
                        row = new RibbonRow(rib1);

                    // The macro id and the name id are both "ID_" plus the large image name, e.g.
                    // an image named abc gives ID_abc.
                    createRibbonCmdButton(row,
                                        toolbars[j].nameCommand[k].name,
                                        toolbars[j].nameCommand[k].command,
                                        "ID_" + toolbars[j].nameCommand[k].imgLarge,
                                        toolbars[j].nameCommand[k].name,
                                        toolbars[j].nameCommand[k].imgLarge,
                                        toolbars[j].nameCommand[k].imgSmall,
                                        "ID_" + toolbars[j].nameCommand[k].imgLarge);
                }
                creaTabPanelRef(rib1, tabSrc, j.ToString());
            }

            // Passes the tab's ElementID, which createWSRibbonTabSrcReference looks up with
            // FindTab.
            AddTabToWorkspace(m_workSpaceName, tabSrc.ElementID);

            SaveCUI();
     
        }

        /// <summary>
        /// Removes tabs named TabName and panels named PanelName by name alone, without following
        /// the tab's panel references as removeRibbon does.
        /// </summary>
        public void removeRibbonAndPanel(string TabName, string PanelName)
        {
            for (int i = 0; i < m_cs.MenuGroup.RibbonRoot.RibbonTabSources.Count; i++)
            {
                if (m_cs.MenuGroup.RibbonRoot.RibbonTabSources[i].Name == TabName)
                {
                    m_cs.MenuGroup.RibbonRoot.RibbonTabSources.RemoveAt(i);
                }
            }
            for (int i = 0; i < m_cs.MenuGroup.RibbonRoot.RibbonPanelSources.Count; i++)
            {
                if (m_cs.MenuGroup.RibbonRoot.RibbonPanelSources[i].Name == PanelName)
                {
                    m_cs.MenuGroup.RibbonRoot.RibbonPanelSources.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Deletes each tab named TabName together with every panel source whose ElementID matches
        /// one of that tab's PanelId values; panels go before the tab so their ids can still be
        /// read from it.
        /// </summary>
        public void removeRibbon(string TabName)
        {
            for (int i = 0; i < m_cs.MenuGroup.RibbonRoot.RibbonTabSources.Count; i++)
            {
                if (m_cs.MenuGroup.RibbonRoot.RibbonTabSources[i].Name == TabName)
                {
                    for (int j = m_cs.MenuGroup.RibbonRoot.RibbonTabSources[i].Items.Count, k = 0; k < j; k++)
                    {
                        string id = m_cs.MenuGroup.RibbonRoot.RibbonTabSources[i].Items[k].PanelId;
                        // Scans panels from the end so RemoveAt does not shift the indices still
                        // to be checked.
                        for (int n = m_cs.MenuGroup.RibbonRoot.RibbonPanelSources.Count - 1; n >= 0; n--)
                        {
                            if (m_cs.MenuGroup.RibbonRoot.RibbonPanelSources[n].ElementID == id)
                            {
                                m_cs.MenuGroup.RibbonRoot.RibbonPanelSources.RemoveAt(n);
                            }
                        }
                    }
                    m_cs.MenuGroup.RibbonRoot.RibbonTabSources.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Linear search of the tabs in m_cs by Name; returns true on the first match.
        /// </summary>
        private bool existRibbon(string TabName)
        {
            for (int i = 0; i < m_cs.MenuGroup.RibbonRoot.RibbonTabSources.Count; i++)
            {
                if (m_cs.MenuGroup.RibbonRoot.RibbonTabSources[i].Name == TabName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a command button in the row, bound to a new macro made in the first macro group
        /// of m_cs. The menu group needs at least one macro group, and the button refers to the
        /// macro only by its ElementID.
        /// </summary>
        private void createRibbonCmdButton(RibbonRow ribRow,
                                            string macroName,
                                            string macro,
                                            string macroId,
                                            string macroHelp,
                                            string bitMapSmallName,
                                            string bitMapLargeName,
                                            string macroNameId)
        {
            RibbonCommandButton ctrl1 = new RibbonCommandButton(ribRow);
            ctrl1.Text = macroName;

            MenuMacro macro1 = m_cs.MenuGroup.MacroGroups[0].CreateMenuMacro(macroName, macro, macroId, macroHelp, MacroType.Any, bitMapSmallName, bitMapLargeName, macroNameId);

            ctrl1.MacroID = macro1.ElementID;
            ribRow.Items.Add(ctrl1);
        }

        /// <summary>
        /// Writes m_cs only if it changed, then queues FILEDIA 0, MENUUNLOAD of m_menuName,
        /// MENULOAD of m_menuFullName and FILEDIA 1, so the host drops and rereads the edited file
        /// without opening file dialogs; these run after the current command ends.
        /// </summary>
        public void SaveCUI()
        {
            if (m_cs.IsModified)
            {
                m_cs.Save();

                AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.FILEDIA 0\n", false, false, true);
                AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.MENUUNLOAD " + m_menuName + "\n", false, false, true);
                AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.MENULOAD \"" + m_menuFullName + "\"\n", false, false, true);
                AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.FILEDIA 1\n", false, false, true);
            }
        }
        /// <summary>
        /// Queues a MENULOAD of m_menuFullNameMns with file dialogs turned off around it; like
        /// SaveCUI, it takes effect only after the command returns.
        /// </summary>
        public void LoadMNS()
        {
            AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.FILEDIA 0\n", false, false, true);
            AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.MENULOAD \"" + m_menuFullNameMns + "\"\n", false, false, true);
            AcAp.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.FILEDIA 1\n", false, false, true);
        }

        /// <summary>
        /// Adds the Ribbon Tab specified to the workspace
        /// </summary>
        public void AddTabToWorkspace(string wrksName, string tabName)
        {
            WSRibbonRoot wsRoot = null;
            WorkspaceRibbonTabCollection tabCollection = null;
            WSRibbonTabSourceReference tabSrcRef = null;

            // Opens the main customization file named by the MENUNAME system variable, not m_cs;
            // the tab stays defined in m_cs, and this file only gets a workspace reference to it,
            // saved by cs.Save below.
            CustomizationSection cs = new CustomizationSection(AcAp.Core.Application.GetSystemVariable("MENUNAME") + ".cuix");

            try
            {
                // Lists every workspace name on the command line, which shows the valid names when
                // m_workSpaceName matches none.
                foreach (Workspace wrks in cs.Workspaces)
                    ed.WriteMessage("<" + wrks.Name + ">\n");

                // Get the Workspaces from the CUI CustomizationSection
                WorkspaceCollection wsCollection = cs.Workspaces;
                if (wsCollection.Count <= 0)
                {
                    ed.WriteMessage("Failed to Get the WorkspaceCollection\n");
                    return;
                }
                // Get the Workspace we want to add the Ribbon Tab to
                for (int i = 0; i < wsCollection.Count; i++)
                {
                    // Exact, case-sensitive match on the workspace name; the first match wins.
                    if (wsCollection[i].Name == wrksName)
                    {
                        wsRoot = wsCollection[i].WorkspaceRibbonRoot;
                        break;
                    }
                }
                if (wsRoot == null)
                {
                    ed.WriteMessage("Workspace WSRibbonRoot Not found\n");
                    return;
                }

                // Get the WSRibbonTabSourceReference
                tabSrcRef = createWSRibbonTabSrcReference(tabName, m_cs);
                if (tabSrcRef == null)
                {
                    ed.WriteMessage("Failed to create WSRibbonTabSourceReference\n");
                    return;
                }
                // Get the WorkspaceRibbonTabCollection from the Workspace
                tabCollection = wsRoot.WorkspaceTabs;
                if (tabCollection.Count <= 0)
                {
                    ed.WriteMessage("Workspace does not currently contain any Tabs\n");
                }
                // Get the number of Tabs currently in the Workspace
                int nTabs = tabCollection.Count;

                // The reference's parent is set to the workspace ribbon root before it is added to
                // the collection and the file is saved.
                tabSrcRef.SetParent(wsRoot);
                tabCollection.Add(tabSrcRef);
                cs.Save();

                // Validate the new Tab is added succesfully
                if (tabCollection.Count != nTabs + 1)
                {
                    ed.WriteMessage("Failed To add WSRibbonTabSourceReference to Workspace");
                }
                return;
            }
            catch (System.Exception e)
            {
                // Any exception is reduced to its message on the command line, and the method
                // returns without rethrowing.
                ed.WriteMessage(e.Message);
                return;
            }
            finally
            {
                if (wsRoot != null)
                    wsRoot = null;
                if (tabSrcRef != null)
                    tabSrcRef = null;
                if (tabCollection != null)
                    tabCollection = null;
            }
        }
        /// <summary>
        /// Resolves sTabId, an element id, to the RibbonTabSource in custSection and wraps it in a
        /// new workspace tab reference; returns null with a message when the root or the tab is
        /// missing.
        /// </summary>
        private WSRibbonTabSourceReference createWSRibbonTabSrcReference(string sTabId, CustomizationSection custSection)
        {
            RibbonTabSource tabSrc = null;
            RibbonRoot ribbRoot = null;

            // Get the RibbonRoot so we can get the Tab matching the TabName
            ribbRoot = custSection.MenuGroup.RibbonRoot;
            if (ribbRoot == null)
            {
                ed.WriteMessage("RibbonRoot Not found\n");
                return null;
            }

            // Find the RibbonTabSource maching the Tab ID from the RibbonRoot
            tabSrc = ribbRoot.FindTab(sTabId);
            if (tabSrc == null)
            {
                ed.WriteMessage("Ribbon Tab Not found\n");
                return null;
            }
            return WSRibbonTabSourceReference.Create(tabSrc);
        }

        /// <summary>
        /// Under Applications in the host's per-user product key, writes a subkey named after this
        /// assembly with DESCRIPTION set to the assembly full name, LOADER to its file path,
        /// MANAGED to 1 and LOADCTRLS to 14; does nothing if a subkey with that name already
        /// exists.
        /// </summary>
        public void RegisterMe() //Register this Application
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(HostApplicationServices.Current.UserRegistryProductRootKey)
                                .OpenSubKey("Applications", true);

            string appName = Assembly.GetExecutingAssembly().GetName().Name;

            foreach (string subkeyName in key.GetSubKeyNames())
            {
                if (subkeyName.Equals(appName))
                {//Already registered.
                    key.Close();
                    return;
                }
            }
            //Register the application.

            string location = Assembly.GetExecutingAssembly().Location;
            string description = Assembly.GetExecutingAssembly().GetName().FullName;

            RegistryKey product = key.CreateSubKey(appName);
            product.SetValue("DESCRIPTION", description, RegistryValueKind.String);
            product.SetValue("LOADCTRLS", 14, RegistryValueKind.DWord);
            product.SetValue("LOADER", location, RegistryValueKind.String);
            product.SetValue("MANAGED", 1, RegistryValueKind.DWord);
            key.Close();
        }
        /// <summary>
        /// Deletes the subkey named after this assembly, with all its values, from the same
        /// Applications key.
        /// </summary>
        public void UnregisterMe()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(HostApplicationServices.Current.UserRegistryProductRootKey)
                                .OpenSubKey("Applications", true);

            string appName = Assembly.GetExecutingAssembly().GetName().Name;
            key.DeleteSubKeyTree(appName);
            key.Close();
        }
    }
}
