/*
 * Extension for the ZWCAD host that prints a load message to the active document's command line
 * and adds two commands. HW echoes a greeting, and CPAK_LandXML looks up two data files through
 * the host's file search for the active drawing, passes their paths to a new LandXMLDlg and shows
 * it.
 */
using ZW = ZwSoft.ZwCAD;
using TOPak.Net.dll;

namespace ZWStart
{
    public class ZWStart : ZW.Runtime.IExtensionApplication
    {
        public static class Globals
        {
            /// <summary>
            /// Created once when Globals is first used; CPAK_LandXML builds its own dialog instead
            /// of using this one.
            /// </summary>
            public static LandXMLDlg LandXMLDlg = new LandXMLDlg();
        }
        /// <summary>
        /// Yields null when no document is active, which is why Initialize writes through ?.
        /// </summary>
        ZW.EditorInput.Editor ed { get { return ZW.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor; } }
        public void Initialize()
        {
            ed?.WriteMessage("Modulo aggiuntivo TOPak (ZW), caricato - (2027)!\n");
        }
        public void Terminate() { }

        [ZW.Runtime.CommandMethod("HW")]
        public void HW()
        {
            ed.WriteMessage("Hallo ZRX Net 2027 Module!\n");
        }

        [ZW.Runtime.CommandMethod("CPAK_LandXML")]
        public void CPAK_LandXML()
        {
            ZW.DatabaseServices.Database db = ZW.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            string Pfn = "provinceOA.csv";
            string file = ZW.DatabaseServices.HostApplicationServices.Current.FindFile(Pfn, db, ZW.DatabaseServices.FindFileHint.Default);
            LandXMLDlg dlg = new LandXMLDlg { m_Province = file };

            string code_list = "CODICI1.TXT";
            file = ZW.DatabaseServices.HostApplicationServices.Current.FindFile(code_list, db, ZW.DatabaseServices.FindFileHint.Default);

            // A code list that was not found is passed to the dialog as an empty string rather
            // than null.
            if (file == null)
            {
                file = string.Empty;
            }
            dlg.m_Codici = file;
            dlg.ShowDialog(); // avvio la dialog 
        }
    }
}
