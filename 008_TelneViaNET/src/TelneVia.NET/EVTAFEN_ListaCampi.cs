/*
 * Describes one record of the "$$ListaCampi" table as a class: the class attribute names the
 * table, and each property carries a column attribute, with string lengths set through Size where
 * given. Both constructors call Initialize(this) after the base constructor has run.
 */
namespace TelneVia
{
    [EVTAFEN_DBClass_Def(TableName = "$$ListaCampi")]
    public class EVTAFEN_ListaCampi : EVTAFEN_DBClass
    {
        [EVTAFEN_DBColumn(Size = 100)]
        public string NomeTabella { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string NomeMaschera { get; set; }

        [EVTAFEN_DBColumn(Size = 64)]
        public string NomeCampo { get; set; }

        /// <summary>
        /// Nullable char with no Size argument, so the column can hold one character or null.
        /// </summary>
        [EVTAFEN_DBColumn()]
        public char? CampoChiave { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string ValoreDefault { get; set; }

        /// <summary>
        /// Nullable bool, so an unset value stays null rather than false, unlike the plain bool
        /// columns such as CampoVisibile.
        /// </summary>
        [EVTAFEN_DBColumn()]
        public bool? CalculateOnInsert { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string LabelCampo { get; set; }

        [EVTAFEN_DBColumn(Size = 255)]
        public string DescrizioneCampo { get; set; }

        [EVTAFEN_DBColumn(Size = 100)]
        public string NomeGruppo { get; set; }

        /// <summary>
        /// Non-nullable int, so a new instance starts at 0 here and in OrdineCampo until a value is
        /// assigned.
        /// </summary>
        [EVTAFEN_DBColumn()]
        public int OrdineGruppo { get; set; }

        [EVTAFEN_DBColumn()]
        public int OrdineCampo { get; set; }

        [EVTAFEN_DBColumn()]
        public bool CampoVisibile { get; set; }

        [EVTAFEN_DBColumn()]
        public bool GruppoVisibile { get; set; }

        [EVTAFEN_DBColumn(Size = 10)]
        public string TipoVisualizzazioneCampo
        {
            get; set;
        }

        [EVTAFEN_DBColumn()]
        public int? LunghezzaCampo { get; set; }

        [EVTAFEN_DBColumn(Size = 5)]
        public string TipoCampo { get; set; }

        /// <summary>
        /// These string columns pass no Size, unlike the string columns above, so no length is
        /// given to the attribute.
        /// </summary>
        [EVTAFEN_DBColumn()]
        public string OrigineValori { get; set; }

        [EVTAFEN_DBColumn()]
        public string OrigineValoriEdit { get; set; }

        [EVTAFEN_DBColumn()]
        public string OrigineValoriOrder { get; set; }

        [EVTAFEN_DBColumn()]
        public bool IsReadOnly { get; set; }

        [EVTAFEN_DBColumn()]
        public bool IsReadOnlyWeb { get; set; }

        [EVTAFEN_DBColumn()]
        public bool IsRequired { get; set; }

        [EVTAFEN_DBColumn()]
        public bool? IsExportable { get; set; }

        [EVTAFEN_DBColumn()]
        public bool? History { get; set; }

        [EVTAFEN_DBColumn()]
        public bool? Publication { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string OutputFormat { get; set; }

        [EVTAFEN_DBColumn()]
        public string OrigineValoriInit { get; set; }

        [EVTAFEN_DBColumn()]
        public bool IsMustBeFilled { get; set; }

        [EVTAFEN_DBColumn()]
        public string TabellaOrigineVista { get; set; }

        [EVTAFEN_DBColumn()]
        public string ChiaveOrigineVista { get; set; }

        /// <summary>
        /// Runs the parameterless base constructor implicitly, then Initialize, with no application
        /// object supplied.
        /// </summary>
        public EVTAFEN_ListaCampi()
        {
            Initialize(this);
        }

        /// <summary>
        /// The base constructor receives the application first, so Initialize runs only after it
        /// has finished.
        /// </summary>
        public EVTAFEN_ListaCampi(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }
    }
}
