/*
 * Maps rows of filtri_personalizzati, a table named without the $$ prefix of the other DBClasses
 * tables, each holding an id_tipologia, a descrizione of up to 150 characters and filtro_sql text
 * with no Size.
 */
namespace TelneVia.DBClasses
{
    [EVTAFEN_DBClass_Def(TableName = "filtri_personalizzati")]
    public class filtri_personalizzati : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn]
        public int id_tipologia { get; set; }

        [EVTAFEN_DBColumn(Size = 150)]
        public string descrizione { get; set; }

        [EVTAFEN_DBColumn]
        public string filtro_sql { get; set; }

        public filtri_personalizzati() : base()
        {
            Initialize(this);
        }

        public filtri_personalizzati(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
