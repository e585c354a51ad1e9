/*
 * Maps the IM_ImpostazioniGenerali table of named string settings and wraps it in a list that
 * loads its rows at construction and answers lookups by name in memory. Import_Scansioni reads its
 * paths, ids and flags through getValore, while SalvaImpostazione writes one value back, adding
 * the row first when the name is new.
 */
using System;
using System.Data.OleDb;
using System.Linq;

namespace TelneVia.DBClasses.carceri
{
    [MDB_DBClass_Def(TableName = "IM_ImpostazioniGenerali", KeyFieldName = "id_impostazione")]
    public class IM_ImpostazioniGenerali : MDB_DBClass
    {
        [MDB_DBColumn()]
        public int id_impostazione { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string nome { get; set; }
        [MDB_DBColumn(Size = 400)]
        public string valore { get; set; }
        [MDB_DBColumn(Size = 100)]
        public string tipo { get; set; }



        public IM_ImpostazioniGenerali() : base() { }
        public IM_ImpostazioniGenerali(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }

    public class IM_ImpostazioniGenerali_List : MDB_DBClassList<IM_ImpostazioniGenerali>
    {
        public IM_ImpostazioniGenerali_List(MDBApplication p_Application)
        {
            EVTAFENApp = p_Application;
            Load_FromDB();
        }
        /// <summary>
        /// The match ignores case, so "path_origine" finds "Path_Origine". With duplicate names the
        /// first one loaded wins, and an absent name yields "" rather than null.
        /// </summary>
        public string getValore(string p_nome)
        {
            IM_ImpostazioniGenerali l_impostazione = this.Where(p => p.nome.ToLower() == p_nome.ToLower()).FirstOrDefault();
            if (l_impostazione == null) { return ""; }
            return l_impostazione.valore;
        }
        public void SalvaImpostazione(string p_nome, string p_valore)
        {
            IM_ImpostazioniGenerali l_impostazione = this.Where(p => p.nome.ToLower() == p_nome.ToLower()).FirstOrDefault();
            // The new setting is added to this list before saving, so later getValore calls on the
            // same instance find it.
            if (l_impostazione == null)
            {
                l_impostazione = new IM_ImpostazioniGenerali(EVTAFENApp);
                l_impostazione.nome = p_nome;
                this.Add(l_impostazione);
            }
            l_impostazione.valore = p_valore;
            l_impostazione.Save_ToDB();
        }
    }
}
