/*
 * Maps one row of LG_Allegati, the attachment record that Import_Scansioni finds by id_allegato
 * and marks as scanned, and exposes its catalog row for document counts.
 */
using System;

namespace TelneVia.DBClasses.carceri
{
    [MDB_DBClass_Def(TableName = "LG_Allegati", KeyFieldName = "id_allegato")]
    public class LG_Allegati : MDB_DBClass
    {
        private MDBDataRow m_MDBRow;
        /// <summary>
        /// Loaded on first access through the application class for the same table, keyed by
        /// id_allegato as text, and then cached. A null result is not cached, so the next access
        /// queries again. Import_Scansioni treats null as the attachment being absent from the
        /// catalog.
        /// </summary>
        public MDBDataRow MDBRow
        {
            get
            {
                if (m_MDBRow == null)
                {
                    m_MDBRow = MDBApp.GetClass(this.TableName).DataProvider.LoadRow(id_allegato.ToString());
                }
                return m_MDBRow;
            }
        }



        [MDB_DBColumn()]
        public int id_allegato { get; set; }
        [MDB_DBColumn()]
        public int? id_documento { get; set; }
        [MDB_DBColumn()]
        public int? id_struttura { get; set; }
        [MDB_DBColumn()]
        public int? id_riservatezza { get; set; }
        [MDB_DBColumn()]
        public int? id_tipo_allegato { get; set; }
        [MDB_DBColumn()]
        public int? id_raccoglitore { get; set; }
        [MDB_DBColumn(Size = 64)]
        public string codice { get; set; }
        [MDB_DBColumn()]
        public int? numero_pagine { get; set; }
        [MDB_DBColumn()]
        public bool? scansionata { get; set; }
        /// <summary>
        /// The import increments this only when it already holds a value.
        /// </summary>
        [MDB_DBColumn()]
        public int? numero_scansioni { get; set; }
        [MDB_DBColumn()]
        public DateTime? data_ultimo_caricamento { get; set; }
        [MDB_DBColumn()]
        public bool? valido { get; set; }
        [MDB_DBColumn()]
        public DateTime? data_creazione { get; set; }
        [MDB_DBColumn()]
        public int? n_documenti { get; set; }
        [MDB_DBColumn()]
        public int? n_note { get; set; }

        public LG_Allegati() : base() { }
        public LG_Allegati(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
