/*
 * Adds a TOPak add-in to AutoCAD: when it loads it prints a notice, and its CPAK_LandXML command
 * opens a LandXML dialog. The command first checks that the TOPak module is enabled. It then looks
 * up a province CSV and a code file on AutoCAD's search paths and passes their full paths to a new
 * dialog before showing it.
 */
using TOPak.Net.dll;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;

namespace ACStart
{
    public static class Globals
    {
        public static LandXMLDlg? LandXMLDlg = new LandXMLDlg();
    }

    // Declare Application as an Extension Application. The class must implement IExtensionApplication interface
    public class AdskApplication : IExtensionApplication
    {
        /// <summary>
        /// The editor is fetched from the active document on every access, so it is null when no
        /// drawing is open.
        /// </summary>
        Editor ed => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;

        // Explicit Application initialization handler
        public void Initialize()
        {
            ed?.WriteMessage("Modulo aggiuntivo TOPak (AC), caricato - (2027)!\n");
        }

        // Application Termination handler - once called memebers can return fail if accessed
        public void Terminate()
        {
        }

        private static string? TrovaFile(string name, Database db)
        {
            try
            {
                // A file that cannot be found raises an AutoCAD runtime exception, which is turned
                // into null here so callers can fall back with ??.
                return HostApplicationServices.Current.FindFile(name, db, FindFileHint.Default);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                return null;
            }
        }

        // Expose the CommandMethod attribute to the user
        [CommandMethod("CPAK_LandXML")]
        public void CPAK_LandXML()
        {
            //* Si controlla se il modulo e' abilitato...
            if (!CADPak.Util.Abilita("TOPak"))
            {
                ed.WriteMessage("Modulo 'TOPak' Non abilitato (AC).!\n");
                return;
            };

            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            string fileProvinceName = "provinceOA.csv";
            // If the file is not found, the dialog gets an empty path instead of null.
            string fileProvinceNamePath = TrovaFile(fileProvinceName, db) ?? string.Empty;

            LandXMLDlg? _LandXMLDlg = new LandXMLDlg
            {
                m_Province = fileProvinceNamePath
            };

            string fileCodiciName = "CODICI1.TXT";
            // The same variable is reused to hold the resolved full path, or null if the file was
            // not found.
            fileCodiciName = TrovaFile(fileCodiciName, db);
            _LandXMLDlg.m_Codici = fileCodiciName ?? string.Empty;

            _LandXMLDlg.ShowDialog();
        }
    }
}
