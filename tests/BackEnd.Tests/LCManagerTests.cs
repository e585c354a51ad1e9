using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ObneRex;
using Xunit;

namespace BackEnd.Tests
{
    public class LCManagerTests
    {
        const BindingFlags Priv = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly RegManager Reg = new RegManager();

        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Priv).GetValue(o);

        static string Model()
        {
            string v = null;
            Reg.get(RegManager.RegEntries.localMachine, "CADPak", "", "LicenseModel", ref v, true);
            return v;
        }

        // Clicks a button and counts (and closes) the message boxes it shows
        static int ClickCountingMessages(Button b)
        {
            int shown = 0;
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName.Contains("MessageBox")).ToList())
                {
                    shown++;
                    f.Close();
                }
            };
            t.Start();
            b.PerformClick();
            t.Stop();
            return shown;
        }

        // The window shows the model read from the registry, sets a new one, refuses the same one again
        [Fact]
        public void Window_ShowsAndSetsLicenceModel()
        {
            Assert.True(Reg.set(RegManager.RegEntries.localMachine, "CADPak", "", "LicenseModel", "1001", RegistryValueKind.DWord));
            using (var form = new LCManager.LCManager())
            {
                form.Show();
                var txt = Get<TextBox>(form, "txtCurrentModel");
                Assert.Equal("Chiave hardware", txt.Text);
                var next = Get<Button>(form, "btnAssegna");
                Assert.Equal(1, ClickCountingMessages(next));   // Internet is the preselected model
                Assert.Equal("1003", Model());
                Assert.Equal("Internet", txt.Text);
                Reg.set(RegManager.RegEntries.localMachine, "CADPak", "", "LicenseModel", "1001", RegistryValueKind.DWord);
                Assert.Equal(1, ClickCountingMessages(next));   // already set: refused, registry untouched
                Assert.Equal("1001", Model());
            }
        }

        // Enterprise setup (/r) in a program folder holding the packages; Esempi.zip's entry leaves its folder
        [Fact]
        public void EnterpriseSetup_UnpacksPackagesWritesIniAndLog()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lcm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string bin = Path.GetDirectoryName(typeof(LCManagerTests).Assembly.Location);
            foreach (string f in Directory.GetFiles(bin).Where(f => new[] { "LCManager.", "ObneRex.", "IndexRange.", "System.", "BackEnd.Tests.", "xunit." }.Any(Path.GetFileName(f).StartsWith)))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            foreach (string zip in new[] { "UserDataCache", "Esempi", "STI" })
                using (var a = ZipFile.Open(Path.Combine(dir, zip + ".zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(a.CreateEntry((zip == "Esempi" ? "../" : "sub/") + zip + ".txt").Open()))
                    w.Write(zip);
            try
            {
                AppDomain domain = AppDomain.CreateDomain("lcm", null, new AppDomainSetup { ApplicationBase = dir });
                domain.DoCallBack(RunSetup);
                AppDomain.Unload(domain);
                Assert.Equal("UserDataCache", File.ReadAllText(Path.Combine(dir, "UserDataCache_OEM", "sub", "UserDataCache.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "STI", "sub", "STI.txt")));
                Assert.False(Directory.Exists(Path.Combine(dir, "FDO")));
                Assert.Contains("CADPAK=" + dir, File.ReadAllText(Path.Combine(dir, "CADPak_OEM.ini")));
                string log = File.ReadAllText(Path.Combine(dir, "LCManager.log"));
                Assert.Contains("Estrazione file: fase 3 avvenuta con successo", log);
                Assert.Contains("Estrazione file: errore nella fase 2", log);
                Assert.False(File.Exists(Path.Combine(dir, "Esempi.txt")));
                Assert.Contains("Registrazione dll: errore nella fase: 2", log);   // regsvr32 is Windows-only
                Assert.Equal("1000", Model());
            }
            finally { Directory.Delete(dir, true); }
        }

        static void RunSetup()
        {
            var form = new LCManager.LCManager();
            Assert.True((bool)typeof(LCManager.LCManager).GetMethod("resetLicense", Priv).Invoke(form, null));
            typeof(LCManager.LCManager).GetMethod("finalizeSetUp", Priv).Invoke(form, null);
        }
    }
}
