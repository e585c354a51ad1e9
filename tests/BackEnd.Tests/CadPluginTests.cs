using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Customization;
using LicenseServerStandIn;
using Xunit;
using AcadRunner = Autodesk.AutoCAD.Runtime.HostRunner;
using ZwcadRunner = ZwSoft.ZwCAD.Runtime.HostRunner;

namespace BackEnd.Tests
{
    // The CAD plug-ins run as their host runner runs them: load, Initialize, command; a dialog is driven once it shows.
    public class CadPluginTests
    {
        private static string Support()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Italiano"));
            File.WriteAllText(Path.Combine(dir, "Italiano", "TOPak.cuix"), "MACRO\tID_P\tPunti\t^C^CPUNTI\t\tP16\tP32\t\nMACRO\tID_Q\tQuote\t^C^CQUOTE\t\tQ16\tQ32\t\n"
                + "MACRO\tID_S\tSezioni\t^C^CSEZ\t\tS16\tS32\t\nTOOLBAR\tRilievo\nBUTTON\tPunti\tID_P\nBUTTON\tQuote\tID_Q\nBUTTON\tSezioni\tID_S\n");
            File.WriteAllText(Path.Combine(dir, "acad.cuix"), "WORKSPACE\tArea di lavoro Map Classic\n");
            File.WriteAllText(Path.Combine(dir, "provinceOA.csv"), "TO;Torino\nMI;Milano\n");
            File.WriteAllText(Path.Combine(dir, "CODICI1.TXT"), "100 PUNTO\n");
            return dir;
        }

        private static string Run(Func<string, string, string, TextWriter, bool> a_Runner, string plugin, string command, string support, Action<Form> drive)
        {
            var output = new StringWriter();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                if (dlg == null) return;
                timer.Stop();
                drive(dlg);
            };
            timer.Start();
            Assert.True(a_Runner(Path.Combine(Path.GetDirectoryName(typeof(CadPluginTests).Assembly.Location), plugin), command, support, output));
            timer.Dispose();
            return output.ToString();
        }

        private static Action<Form> Press(string button, params string[] menus) => dlg =>
        {
            var list = (ListBox)dlg.Controls["MenuList"];
            list.ClearSelected();
            foreach (string m in menus) list.SetSelected(list.Items.IndexOf(m), true);
            ((Button)dlg.Controls[button]).PerformClick();
        };

        // A tab made from TOPak's toolbar (2 rows at most), saved, read back, then removed; ARCPak has no file
        [Fact]
        public void RuntimeRibbon_CreatesAndRemovesTab()
        {
            string dir = Support(), cuix = Path.Combine(dir, "Italiano", "TOPak.cuix");
            string text = Run(AcadRunner.Run, "RuntimeRibbon.dll", "BRAVOLIN_RIBBON", dir, Press("btnCreateRibbon", "ARCPak", "TOPak"));
            Assert.Contains("Menu ARCPak non trovato!", text);
            var root = new CustomizationSection(cuix).MenuGroup.RibbonRoot;
            RibbonPanelSource panel = root.RibbonPanelSources.Single();
            Assert.Equal(panel.ElementID, root.RibbonTabSources.Single(t => t.Name == "TOPak").Items.Single().PanelId);
            Assert.Equal(new[] { "Punti Quote", "Sezioni" }, panel.Items.Select(r => string.Join(" ", r.Items.Select(b => b.Text))));

            Run(AcadRunner.Run, "RuntimeRibbon.dll", "BRAVOLIN_RIBBON", dir, Press("btnDeleteRibbon", "TOPak"));
            root = new CustomizationSection(cuix).MenuGroup.RibbonRoot;
            Assert.Empty(root.RibbonTabSources);
            Assert.Empty(root.RibbonPanelSources);
        }

        // Initialize, then CPAK_LandXML stops at the licence refusal (the dialog never opens)
        [Fact]
        public void ACStart_LandXML_IsRefused()
        {
            string old = Environment.GetEnvironmentVariable("LICENSECHECKER_URL");
            Environment.SetEnvironmentVariable("LICENSECHECKER_URL", "http://127.0.0.1:8771/LC/");
            try
            {
                using (new RefusingLicenseServer("http://127.0.0.1:8771/LC/"))
                {
                    bool opened = false;
                    string text = Run(AcadRunner.Run, "ACStart.dll", "CPAK_LandXML", Support(), dlg => { opened = true; dlg.Close(); });
                    Assert.Contains("Modulo aggiuntivo TOPak (AC), caricato", text);
                    Assert.Contains("Modulo 'TOPak' Non abilitato (AC).!", text);
                    Assert.False(opened);
                }
            }
            finally { Environment.SetEnvironmentVariable("LICENSECHECKER_URL", old); }
        }

        // HW, then CPAK_LandXML shows the province and codes files found on the support path
        [Fact]
        public void ZWStart_LandXML_ShowsSupportFiles()
        {
            string dir = Support();
            Assert.Contains("Hallo ZRX Net 2027 Module!", Run(ZwcadRunner.Run, "ZWStart.dll", "HW", dir, dlg => dlg.Close()));
            string[] shown = null;
            Run(ZwcadRunner.Run, "ZWStart.dll", "CPAK_LandXML", dir, dlg =>
            {
                shown = new[] { "lstProvince", "lstCodici" }.SelectMany(n => ((ListBox)dlg.Controls.Find(n, true)[0]).Items.Cast<string>()).ToArray();
                dlg.Close();
            });
            Assert.Equal(new[] { "TO;Torino", "MI;Milano", "100 PUNTO" }, shown);
        }
    }
}
