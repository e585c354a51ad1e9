/*
 * A Windows Forms dialog that shows the licence model stored in the local-machine registry and
 * lets an administrator switch between a hardware-lock model and an internet model. The
 * constructor fixes the UI culture from the first command-line argument, builds the controls and
 * then fills their texts from the localized resource set. Load checks admin rights, fills the
 * combo box and reads the stored code. The assign button writes the chosen code back through
 * m_regMan, first copying .key and .pwd files when the hardware-lock model is chosen. When the
 * last argument is /r, that button first resets the licence to none, extracts bundled zip archives
 * beside the executable, runs DLL registration, writes an ini file and appends the results to a
 * log, then quits once an assignment succeeds.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Resources;

using System.Globalization;
using System.Threading;  // aggiungo thred per modificare lingua in tempo reale

// license models
internal static class LCModels 
{
    /// <summary>
    /// Numeric codes kept as the LicenseModel registry value and turned into display text by
    /// LCCode2String; 1000 is the value resetLicense writes and the starting value of both model
    /// fields.
    /// </summary>
    public const int CPAK_LICENSE_NONE = 1000;
    public const int CPAK_LICENSE_HWLOCK = 1001;
    public const int CPAK_LICENSE_SW = 1002;
    public const int CPAK_LICENSE_INET = 1003;
}

namespace LCManager
{

    /// <summary>
    /// State is held in CurrentLCModel, the code last read from or written to the registry, and
    /// SelectedLCModel, the combo choice; btnAssegna_Click compares the two to skip a write that
    /// would change nothing.
    /// </summary>
    public class LCManager : Form
    {
        private System.ComponentModel.IContainer components;
        private Button btnChiudi;
        private Label label2;
        private TextBox txtCurrentModel;
        private ComboBox cbLicenceModels;
        private Label label1;
        private Button btnAssegna;
        private PictureBox pictureBox1;

        /// <summary>
        /// GetString calls without an explicit culture use the thread's CurrentUICulture, so
        /// SetLanguage must run before any text is fetched.
        /// </summary>
        ResourceManager rm = new ResourceManager("LCManager.Language.LCManager", typeof(LCManager).Assembly);
        public LCManager()
        {         
            // SetLanguage runs first so the ComponentResourceManager in InitializeComponent loads
            // the image and icon for the chosen culture; SetTextLable runs last because it needs
            // the controls InitializeComponent creates and replaces the key names set there.
            SetLanguage();
            InitializeComponent();
            SetTextLable();
        }

        ObneRex.RegManager m_regMan = new ObneRex.RegManager();
        /// <summary>
        /// Passed to m_regMan on every read and write to locate the LicenseModel entry.
        /// </summary>
        string m_swName = "CADPak";
        int CurrentLCModel = LCModels.CPAK_LICENSE_NONE, SelectedLCModel = LCModels.CPAK_LICENSE_NONE;
        
        private void btnChiudi_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 maps to the hardware-lock code and index 1 to the internet code, matching
            // the order LoadForm adds the items; the list is a DropDownList with only these two
            // items, so the none and software codes can never be selected here.
            switch (cbLicenceModels.SelectedIndex)
            {
                case 0:
                    SelectedLCModel = LCModels.CPAK_LICENSE_HWLOCK;
                    break;
                case 1:
                    SelectedLCModel = LCModels.CPAK_LICENSE_INET;
                    break;
            }
        }

        private void LoadForm(object sender, EventArgs e)
        {
            int i1 = 0;
            string rktxt = ""; 

            if (i1 == 0 && !m_regMan.IsUserAdmin())
            {
                // Application.Exit does not end this method, so the return is needed; without it
                // the combo would still be filled and the registry still read.
                MessageBox.Show(rm.GetString("exec_as_admin"));
                Application.Exit();
                return;
            }

            cbLicenceModels.Items.Add(rm.GetString("cb_set_hwlock"));
            cbLicenceModels.Items.Add(rm.GetString("cb_set_inet"));
            // Setting index 1 raises SelectedIndexChanged, which already picks the internet code;
            // the next line sets it again directly.
            cbLicenceModels.SelectedIndex = 1;
            SelectedLCModel = LCModels.CPAK_LICENSE_INET;

            // If the entry can't be read, the box shows "none" and CurrentLCModel keeps its
            // initial none code; otherwise the stored string, for example "1003", is parsed, shown
            // and kept.
            if (!m_regMan.get(ObneRex.RegManager.RegEntries.localMachine, m_swName, "", "LicenseModel", ref rktxt, true)) 
            {    
                txtCurrentModel.Text = rm.GetString("license_none");
            }
            else 
            {
                txtCurrentModel.Text = LCCode2String(Convert.ToInt32(rktxt));
                CurrentLCModel = Convert.ToInt32(rktxt);
            }

        }

        /// <summary>
        /// Maps a licence code to its localized label; any code outside the four constants gives an
        /// empty string.
        /// </summary>
        string LCCode2String(int Code)
        {
            string ret = "";

            switch (Code)
            {
                case LCModels.CPAK_LICENSE_NONE:
                    ret = rm.GetString("license_none"); 
                    break;

                case LCModels.CPAK_LICENSE_HWLOCK:
                    ret = rm.GetString("license_hwlock");
                    break;

                case LCModels.CPAK_LICENSE_SW:
                    ret = rm.GetString("license_sw");
                    break;

                case LCModels.CPAK_LICENSE_INET:
                    ret = rm.GetString("license_inet");
                    break;
            }

            return ret;
        }

        private void btnAssegna_Click(object sender, EventArgs e)
        {
            // Index 0 holds the program path, so Length > 1 means at least one user argument. The
            // /r flag is tested on the last argument so it can follow a language flag: "/enu /r"
            // gives args[1]="/enu" for SetLanguage and args[^1]="/r" here.
            string[] args = System.Environment.GetCommandLineArgs();

            /* 
             * enterprise-------------------------------------------------------------------------------
             * controlla se è la prima volta che si lancia il LCManager, se sì 
             * resetta la licenza
             */
            if (args.Length > 1 && args[^1].Equals("/r", StringComparison.InvariantCultureIgnoreCase))
            {
                // A failed reset ends the click, so nothing is extracted or assigned. After a
                // successful reset CurrentLCModel is the none code, so the equality check below
                // can't stop the assignment in /r mode; each click in /r mode repeats the reset
                // and the finalization.
                if (resetLicense())
                {
                    // eseguo i comandi necessari alla finalizzazione del setup

                    ObneRex.WaitWndFun ww = new ObneRex.WaitWndFun();

                    ww.Show(this, rm.GetString("wait"));

                    finalizeSetUp();

                    ww.Close();
                }
                else
                {
                    return;
                }
            }
            //fine--------------------------------------------------------------------------------------


            if (CurrentLCModel == SelectedLCModel)
            {
                // Outside /r mode, re-selecting the stored model only shows a message and leaves
                // the registry untouched.
                MessageBox.Show(rm.GetString("license_already_set"));
                return;
            }

            // The hardware-lock model needs the .key and .pwd files from a folder the user picks;
            // cancelling the dialog returns before the registry is touched.
            if (SelectedLCModel == LCModels.CPAK_LICENSE_HWLOCK)
            {
                string lastFolder = "C";
                FolderBrowserDialog FolderInput = new FolderBrowserDialog();

                FolderInput.Description = rm.GetString("select_key_pwd_folder");
                FolderInput.ShowNewFolderButton = false;

                // The loop reopens the dialog at the last folder picked until one holding both
                // files is chosen or the user cancels.
                while (true)
                {
                    FolderInput.SelectedPath = lastFolder;

                    if (FolderInput.ShowDialog() == DialogResult.OK)
                    {
                        string keyFile = Path.Combine(FolderInput.SelectedPath, "CADPak.key");
                        string pwdFile = Path.Combine(FolderInput.SelectedPath, "CADPak.pwd");

                        if (File.Exists(keyFile) && File.Exists(pwdFile))
                        {
                            // Copy licencing SW files
                            string setupPath = System.AppDomain.CurrentDomain.BaseDirectory;

                            // The overwrite flag is true, so files already in the application
                            // directory are replaced.
                            File.Copy(keyFile, Path.Combine(setupPath, "CADPak.key"), true);
                            File.Copy(pwdFile, Path.Combine(setupPath, "CADPak.pwd"), true);

                            MessageBox.Show(rm.GetString("files_copied") + " " + FolderInput.SelectedPath + " --> " + setupPath, rm.GetString("copy_license_file"));
                            break;
                        }
                        MessageBox.Show(rm.GetString("files_not_found1") + " " + FolderInput.SelectedPath, rm.GetString("copy_license_file"));
                        lastFolder = FolderInput.SelectedPath;
                    }
                    else
                        return;
                }
            }

            // The code is passed as its decimal string with DWord kind; the internet model, for
            // example, goes in as "1003". On failure CurrentLCModel keeps its old value, so a
            // retry is not blocked by the equality check.
            if (!m_regMan.set(ObneRex.RegManager.RegEntries.localMachine, m_swName, "", "LicenseModel", SelectedLCModel.ToString(), RegistryValueKind.DWord))
            {
                txtCurrentModel.Text = rm.GetString("unable_set_license") + " " + LCCode2String(Convert.ToInt32(SelectedLCModel));
            }
            else
            {
                txtCurrentModel.Text = LCCode2String(Convert.ToInt32(SelectedLCModel));
                CurrentLCModel = Convert.ToInt32(SelectedLCModel);

                MessageBox.Show(rm.GetString("modell") + " " + LCCode2String(Convert.ToInt32(SelectedLCModel)) + " " + rm.GetString("set"));

                //enterprise
                if (args.Length > 1 && args[^1].Equals("/r", StringComparison.InvariantCultureIgnoreCase))
                {
                    // In /r mode the app closes once the model is written; a failed write leaves
                    // it open for another try.
                    Application.Exit();
                }
            }
        }

        // enterprise---------------------------------------------------------------------------
        private bool resetLicense()
        {
            // reset delle licenze: deve essere eseguita la prima volta che si lancia l'eseguibile
            if (!m_regMan.set(ObneRex.RegManager.RegEntries.localMachine, m_swName, "", "LicenseModel", LCModels.CPAK_LICENSE_NONE.ToString(), RegistryValueKind.DWord))
            {
                // Either a failed write or a failed read-back returns false, which cancels the
                // caller's extraction and assignment steps.
                MessageBox.Show(rm.GetString("unable_reset_license"), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false; // Indicate failure
            }

            string rktxt = string.Empty;
            if (!m_regMan.get(ObneRex.RegManager.RegEntries.localMachine, m_swName, "", "LicenseModel", ref rktxt, true))
            {
                txtCurrentModel.Text = rm.GetString("license_none");
                return false; 
            }

            // CurrentLCModel takes the value read back from the registry, not the constant that
            // was written.
            CurrentLCModel = Convert.ToInt32(rktxt);

            return true;
        }

        /// <summary>
        /// Finalizza il setup
        /// </summary>
        private void finalizeSetUp()
        {
            // Captured by the lambda and set only when STI.zip exists; it later tells the
            // registration call whether that archive was present.
            bool IsSti = false;

            string errMsg = string.Empty;

            // estraggo il file zip dal percorso dove risiede l'eseguibile
            string bundlePath = typeof(LCManager).Assembly.Location;

            // The archives, extraction targets, ini file and log all live in the executable's own
            // directory.
            string zipPath = Path.GetDirectoryName(bundlePath);

            // nrFase counts calls, not extractions: it rises even when an archive is missing, so
            // log phase numbers follow call order; if the second archive is missing the log lists
            // phases 1, 3, 4 and 5.
            int nrFase = 0;

            Func<string, string, bool> ExtractFile = (src, dest) =>
            {
                // Leading backslashes are trimmed because Path.Combine treats a rooted second part
                // as the whole path and would drop zipPath.
                string fullsrc = Path.Combine(zipPath, src.TrimStart('\\'));
                nrFase++;
                try
                {
                    if (File.Exists(fullsrc))
                    {
                        if (src == @"\STI.zip")
                        {
                            IsSti = true;
                        }
                        string fulldest = Path.Combine(zipPath, dest.TrimStart('\\'));
                        if (dest != "")
                        {
                            // A named target is normally extracted only when its directory is
                            // absent, so a rerun does not fail on files that already exist.
                            if (!Directory.Exists(fulldest))
                            {
                                System.IO.Compression.ZipFile.ExtractToDirectory(fullsrc, fulldest);
                            }
                            else if (dest == @"\EXT" && !File.Exists(Path.Combine(fulldest, "DevExpress.Charts.v24.1.Core.dll")))
                            {
                                System.IO.Compression.ZipFile.ExtractToDirectory(fullsrc, fulldest);
                            }
                        }
                        else
                        {
                            // With an empty target, fulldest equals zipPath, so the archive
                            // unpacks straight into the executable's folder with overwrite on,
                            // unless the checked DLL is already there.
                            if (!File.Exists(Path.Combine(fulldest, "DevExpress.Charts.v24.1.Core.dll")))
                            {
                                System.IO.Compression.ZipFile.ExtractToDirectory(fullsrc, fulldest, true);
                            }
                        }
                        errMsg = errMsg + "Estrazione file: fase " + nrFase.ToString() + " avvenuta con successo" + "\n";
                    }
                }
                catch (IOException)
                {
                    // Only IOException is caught: the phase is logged and false is returned. A
                    // missing archive logs nothing and returns true.
                    errMsg = errMsg + "Estrazione file: errore nella fase " + nrFase.ToString() + "\n";
                    return false;
                }

                return true;
            };

            ExtractFile(@"\UserDataCache.zip", @"\UserDataCache_OEM");
            //effettuo l'estrazzione anche per la cartella esempi
            ExtractFile(@"\Esempi.zip", @"\Esempi");

            // STI.zip must be handled before the registration call reads IsSti.
            ExtractFile(@"\STI.zip", @"\STI");
            ExtractFile(@"\FDO.zip", @"\FDO");


            ExtractFile(@"\DevExpress24.1.zip", "");

            ObneRex.COMRegister mDllReg = new ObneRex.COMRegister();
            // errMsg is passed by reference so registration output joins the same log text.
            mDllReg.basicCADPakDLLRegistration(IsSti, ref errMsg);

            makeCADPakOEMini(zipPath,ref errMsg);

            // The ini step always appends a line, so the text is never empty here and every
            // finalization writes a log entry.
            writeLog(Path.GetDirectoryName(bundlePath), ref errMsg);
        }

        private void writeLog(string logPath, ref string errMsg)
        {
            // Nothing is written for an empty message; otherwise an entry is appended to
            // LCManager.log, which is created if needed.
            if (errMsg != string.Empty)
            {
                string logfilePath = Path.Combine(logPath, "LCManager.log");

                DateTime crtDate = DateTime.Now;
                // The timestamp uses the Italian culture whatever UI language SetLanguage chose.
                CultureInfo culture = new CultureInfo("it-IT");

                string logText = "----------------------------------------\n" + crtDate.ToString(culture) + "\n" + "Finalizzazione dell'installazione" + "\n" + errMsg;

                File.AppendAllText(logfilePath, logText);
            }
        }

        // enterprise---------------------------------------------------------------------------

        public void SetLanguage()
        {

            // Recupero della lingua passata tramite riga di comando dal batch
            string lang = "it-IT";

            string[] args = System.Environment.GetCommandLineArgs(); 
            // Only args[1] is checked, case-insensitively: /enu selects English and /deu German;
            // any other argument, or none, keeps Italian.
            if (args.Length > 1)  //i = 1 valore dell'argomento passato al programma
            {
                if(args[1].Equals("/enu", StringComparison.InvariantCultureIgnoreCase))
                    lang = "en";

                if(args[1].Equals("/deu", StringComparison.InvariantCultureIgnoreCase))
                    lang = "de";
            }
            // Culture rappresentativa dell'interfaccia utente
            var culture = new CultureInfo(lang);

            // Both cultures are set so that number and date formatting and the lookups through rm
            // follow the chosen language.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        private void SetTextLable()
        {
            // Replaces the resource key names that InitializeComponent puts on the controls with
            // localized text.
            btnChiudi.Text = rm.GetString("close");
            label2.Text = rm.GetString("current_license_model");
            label1.Text = rm.GetString("new_license_model");
            btnAssegna.Text = rm.GetString("next");
            Text = rm.GetString("license_management");
        }

        private void makeCADPakOEMini(string iniFilePath, ref string logText)
        {
            // per VDCManager
            string NewFileName = "CADPak_OEM.ini";
            // CADPAK and ACPAK point at the directory passed in; the other paths are fixed
            // strings.
            string txt = ";;\n;; CADPak_OEM.ini\n;;\n\n[Environment]\n\nCADPAK=" + iniFilePath +
                        "\nACPAK=" + iniFilePath +
                        "\n\nLIBPAK=C:\\Program Files\\IxraRix\\Block Library\nCOMMON=C:\\Program Files\\Common Files\\IxraRix\n\nVIEWDATACAT=C:\\Program Files\\IxraRix\\VDC\n\n[ViewDataCat]\nProject=Esempio\n\n;;; EOF ;;;\n";
            string fullname = Path.Combine(iniFilePath, NewFileName);

            try
            {
                // WriteAllText replaces any existing ini; any exception is caught and its message
                // added to the log text instead of propagating.
                File.WriteAllText(fullname, txt);
            }
            catch (Exception e)
            {
                logText = logText + "Creazione file ini: errore nella fase 1" + "\n";
                logText = logText + "Error: " + e.Message + "\n";
                return;
            }
            logText = logText + "Creazione file ini: fase 1 andata a buon fine" + "\n";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Placeholder texts here are resource key names that SetTextLable later replaces; Load is
        /// wired to LoadForm here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LCManager));
            btnChiudi = new Button();
            label2 = new Label();
            txtCurrentModel = new TextBox();
            cbLicenceModels = new ComboBox();
            label1 = new Label();
            btnAssegna = new Button();
            pictureBox1 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // btnChiudi
            // 
            btnChiudi.FlatStyle = FlatStyle.System;
            btnChiudi.Location = new System.Drawing.Point(16, 160);
            btnChiudi.Name = "btnChiudi";
            btnChiudi.Size = new System.Drawing.Size(90, 35);
            btnChiudi.TabIndex = 0;
            btnChiudi.Text = "close";
            btnChiudi.UseVisualStyleBackColor = true;
            btnChiudi.Click += new EventHandler(btnChiudi_Click);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(13, 10);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(125, 15);
            label2.TabIndex = 3;
            label2.Text = "current_license_model";
            // 
            // txtCurrentModel
            // 
            txtCurrentModel.Location = new System.Drawing.Point(16, 29);
            txtCurrentModel.Name = "txtCurrentModel";
            txtCurrentModel.ReadOnly = true;
            txtCurrentModel.Size = new System.Drawing.Size(306, 23);
            txtCurrentModel.TabIndex = 4;
            // 
            // cbLicenceModels
            // 
            cbLicenceModels.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLicenceModels.FormattingEnabled = true;
            cbLicenceModels.Location = new System.Drawing.Point(16, 83);
            cbLicenceModels.Name = "cbLicenceModels";
            cbLicenceModels.Size = new System.Drawing.Size(306, 23);
            cbLicenceModels.TabIndex = 5;
            cbLicenceModels.SelectedIndexChanged += new EventHandler(comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(13, 65);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(109, 15);
            label1.TabIndex = 6;
            label1.Text = "new_license_model";
            // 
            // btnAssegna
            // 
            btnAssegna.FlatStyle = FlatStyle.System;
            btnAssegna.Location = new System.Drawing.Point(16, 114);
            btnAssegna.Name = "btnAssegna";
            btnAssegna.Size = new System.Drawing.Size(90, 35);
            btnAssegna.TabIndex = 7;
            btnAssegna.Text = "next";
            btnAssegna.UseVisualStyleBackColor = true;
            btnAssegna.Click += new EventHandler(btnAssegna_Click);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(178, 114);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(145, 88);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            // 
            // LCManager
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(343, 216);
            Controls.Add(pictureBox1);
            Controls.Add(btnAssegna);
            Controls.Add(label1);
            Controls.Add(cbLicenceModels);
            Controls.Add(txtCurrentModel);
            Controls.Add(label2);
            Controls.Add(btnChiudi);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(5, 3, 5, 3);
            Name = "LCManager";
            Text = "license_management";
            Load += new EventHandler(LoadForm);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
namespace LCManager.Properties
{


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// Synchronized wraps the single instance so settings access is serialized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
namespace LCManager.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created on first access and then cached; it reads a different resource set from
                // the rm field the form uses.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LCManager.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // While resourceCulture is null, lookups through this class fall back to the
                // thread's CurrentUICulture.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
