/*
 * Maps a row of the LC_AggiornamentiProdotti table, pairing a Prodotto name of up to 30 characters
 * with its UltimaVersione and a notice text and link. Each constructor passes the new instance to
 * Initialize.
 */
using TelneVia;
using System;

namespace TelneVia.DBClasses.lc
{
    /// <summary>
    /// No KeyFieldName is set here, unlike the LC_Customer, LC_Device and LC_Bug_Report
    /// definitions.
    /// </summary>
    [MDB_DBClass_Def(TableName = "LC_AggiornamentiProdotti")]
    public class LC_AggiornamentiProdotti : MDB_DBClass
    {
        [MDB_DBColumn()]
        public Int32 id { get; set; }
        [MDB_DBColumn(Size = 30)]
        public String Prodotto { get; set; }
        [MDB_DBColumn()]
        public float? UltimaVersione { get; set; }
        [MDB_DBColumn()]
        public String TestoAvviso { get; set; }
        [MDB_DBColumn()]
        public String LinkAvviso { get; set; }
        [MDB_DBColumn()]
        public String Note { get; set; }

        public LC_AggiornamentiProdotti() { this.Initialize(this); }
        public LC_AggiornamentiProdotti(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
    }
}
