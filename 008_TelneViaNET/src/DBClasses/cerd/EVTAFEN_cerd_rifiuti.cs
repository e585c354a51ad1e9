/*
 * Maps rows of the CERD_Rifiuti waste-code table to objects, plus two companion classes for the
 * per-code units of measure and the unit table itself. Each class is built with the application,
 * then filled by Initialize followed by Load_FromDB, either by key or from a DataRow. A waste
 * record reads its unit-of-measure rows only on the first access to UnitaMisura, filtering
 * cerd_rifiuti_unita_misura by codice_cer. getCausaliAbilitate loads every causale, sorts them by
 * type and then by description, and flags each one as enabled or not for this waste code.
 */
using TelneVia.DbProviderModels;
using System;
using System.Collections.Generic;

namespace TelneVia.DBClasses.cerd
{
    /// <summary>
    /// KeyFieldName makes CODICE_CER the key, so the string passed to the id constructor is matched
    /// against codice_cer.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "CERD_Rifiuti", KeyFieldName = "CODICE_CER")]
    public class EVTAFEN_cerd_rifiuti : EVTAFEN_DBClass
    {
        #region Fields
        /// <summary>
        /// Backing cache for UnitaMisura: null means not loaded yet, and any non-null list, even an
        /// empty one, is returned as it is.
        /// </summary>
        private List<EVTAFEN_cerd_rifiuti_unita_misura> m_UnitaMisura;
        #endregion

        #region Properties
        [EVTAFEN_DBColumn(Size = 6)]
        public string codice_cer { get; set; }

        [EVTAFEN_DBColumn(Size = 6)]
        public string codice_cer_codifica { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string codice_interno { get; set; }

        [EVTAFEN_DBColumn(Size = 2)]
        public string classe_rifiuto { get; set; }

        [EVTAFEN_DBColumn]
        public string descrizione { get; set; }

        [EVTAFEN_DBColumn]
        public bool enabled { get; set; }

        [EVTAFEN_DBColumn]
        public bool pericoloso { get; set; }

        [EVTAFEN_DBColumn]
        public float max_mese_d { get; set; }

        [EVTAFEN_DBColumn]
        public float max_giorno_d { get; set; }

        [EVTAFEN_DBColumn]
        public float max_mese_nd { get; set; }

        [EVTAFEN_DBColumn]
        public float max_giorno_nd { get; set; }

        [EVTAFEN_DBColumn(Size = 50)]
        public string id_cerd_materiale { get; set; }

        /// <summary>
        /// This property and the ones below up to id_cerd_categoria_rifiuto carry no
        /// EVTAFEN_DBColumn attribute, unlike the mapped columns above; um is in the same case.
        /// </summary>
        public string desc_classe_rifiuto { get; set; }

        public string num_um { get; set; }

        public string colore { get; set; }

        public string nome_categoria { get; set; }

        [EVTAFEN_DBColumn]
        public int id_cerd_categoria_rifiuto { get; set; }

        public List<EVTAFEN_cerd_rifiuti_unita_misura> UnitaMisura
        {
            get
            {
                // The query runs only when the cache is null, so a waste code with no unit rows
                // caches an empty list and is not queried again.
                if (m_UnitaMisura == null)
                {
                    m_UnitaMisura = new List<EVTAFEN_cerd_rifiuti_unita_misura>();
                    var g = m_mdbApplication.DbProvider;
					var l_parameters = new GetData_Par()
					{
						TableName= "cerd_rifiuti_unita_misura",
						Filter = $"codice_cer = { m_mdbApplication.DbProvider.ValidateValue(codice_cer) }"
					};
					var l_tbl = g.GetTableData(l_parameters);
                    foreach (System.Data.DataRow dr in l_tbl.Rows)
                    {
                        // Each row is wrapped through the DataRow constructor of
                        // EVTAFEN_cerd_rifiuti_unita_misura, in the order the provider returns the
                        // rows.
                        m_UnitaMisura.Add(new EVTAFEN_cerd_rifiuti_unita_misura(m_mdbApplication, dr));
                    }
                }
                return m_UnitaMisura;
            }
            // Assigning a list replaces the cache, and assigning null makes the next read query
            // the database again.
            set { m_UnitaMisura = value; }
        }

        public int um { get; set; }
        #endregion

        #region Constructors
        public EVTAFEN_cerd_rifiuti()
        { }

        public EVTAFEN_cerd_rifiuti(EVTAFENApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        /// <summary>
        /// Initialize runs before Load_FromDB, as it does in every loading constructor in this
        /// document.
        /// </summary>
        public EVTAFEN_cerd_rifiuti(EVTAFENApplication p_Application, string p_id) : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns every causale, sorted by CompareCausali, with abilitata_su_rifiuto set for this
        /// waste code; the flags are set on the newly loaded instances only.
        /// </summary>
        public MDB_DBClassList<EVTAFEN_cerd_causali> getCausaliAbilitate()
        {
            var causaliRifiuto = new MDB_DBClassList<EVTAFEN_cerd_causali_rifiuto>(MDBApp);
            // Loads the link rows that tie causali to this codice_cer; only their cod_segnalazione
            // is used below.
            causaliRifiuto.Load_FromDB($"codice_cer = {Vv(codice_cer)}");

            //carico la lista di tutte le causali
            var listCausali = new MDB_DBClassList<EVTAFEN_cerd_causali>(MDBApp);
            listCausali.Load_FromDB();
            listCausali.Sort(CompareCausali);

            //controllo quali di queste causali sono abilitate
            foreach (var l_causale in listCausali)
            {
                //se causale manuale la abilito sempre
                if (l_causale.id_tipo_causale == 1)
                {
                    l_causale.abilitata_su_rifiuto = true;
                }
                else
                {
                    //se il codice_segnalazione è nella lista delle causali abilitate allora è abilitata per questo rifiuto
                    if (causaliRifiuto.Exists(p => p.cod_segnalazione == l_causale.cod_segnalazione))
                        l_causale.abilitata_su_rifiuto = true;
                    else
                        l_causale.abilitata_su_rifiuto = false;
                }
            }

            return listCausali;
        }

        /// <summary>
        /// Orders by id_tipo_causale ascending and breaks ties by descrizione. For example, type 1
        /// "Zeta" comes before type 2 "Alfa", and within type 2 "Alfa" comes before "Beta".
        /// </summary>
        private static int CompareCausali(EVTAFEN_cerd_causali x, EVTAFEN_cerd_causali y)
        {
            if (x.id_tipo_causale > y.id_tipo_causale)
            {
                return 1;
            }
            else if (x.id_tipo_causale < y.id_tipo_causale)
            {
                return -1;
            }
            // string.CompareTo is culture-sensitive, so the order of descriptions follows the
            // current culture.
            if (x.descrizione.CompareTo(y.descrizione) > 0)
            {
                return 1;
            }
            else if (x.descrizione.CompareTo(y.descrizione) < 0)
            {
                return -1;
            }
            return 0;
        }
		#endregion
	}

    /// <summary>
    /// One row per pairing of a waste code with a unit of measure, holding the conversion
    /// coefficient, an enabled flag and optional alert bounds.
    /// </summary>
    [EVTAFEN_DBClass_Def(TableName = "cerd_rifiuti_unita_misura")]
    public class EVTAFEN_cerd_rifiuti_unita_misura : EVTAFEN_DBClass
    {
        #region Properties
        [EVTAFEN_DBColumn]
        public int id { get; set; }

        [EVTAFEN_DBColumn(Size = 6)]
        public string codice_cer { get; set; }

		[EVTAFEN_DBColumn]
        public int id_cerd_unita_misura { get; set; }

        [EVTAFEN_DBColumn]
        public float coefficente_conversione { get; set; }

        [EVTAFEN_DBColumn]
        public bool abilitata { get; set; }

        /// <summary>
        /// Nullable, so a missing bound reads as null rather than zero.
        /// </summary>
        [EVTAFEN_DBColumn]
        public int? min_quantita_alert { get; set; }

        [EVTAFEN_DBColumn]
        public int? max_quantita_alert { get; set; }
        #endregion

        #region Constructors
        public EVTAFEN_cerd_rifiuti_unita_misura()
        { }

        public EVTAFEN_cerd_rifiuti_unita_misura(EVTAFENApplication p_Application)
            : base(p_Application)
        {
            Initialize(this);
        }

        public EVTAFEN_cerd_rifiuti_unita_misura(EVTAFENApplication p_Application, int p_id)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_id);
        }

        /// <summary>
        /// Used by UnitaMisura to build each entry straight from a row that has already been
        /// fetched.
        /// </summary>
        public EVTAFEN_cerd_rifiuti_unita_misura(EVTAFENApplication p_Application, System.Data.DataRow p_dr)
            : base(p_Application)
        {
            Initialize(this);
            Load_FromDB(p_dr);
        }
        #endregion
    }

	/// <summary>
	/// Unit-of-measure table; here the alert bounds are plain ints, unlike the nullable bounds in
	/// the link class.
	/// </summary>
	[EVTAFEN_DBClass_Def(TableName = "cerd_unita_misura")]
	public class EVTAFEN_cerd_unita_misura : EVTAFEN_DBClass
	{
		[EVTAFEN_DBColumn]
		public int id { get; set; }

		[EVTAFEN_DBColumn(Size = 50)]
		public string descrizione { get; set; }

		[EVTAFEN_DBColumn]
		public int min_quantita_alert { get; set; }

		[EVTAFEN_DBColumn]
		public int max_quantita_alert { get; set; }

		#region Constructors
		public EVTAFEN_cerd_unita_misura()
		{ }

		public EVTAFEN_cerd_unita_misura(EVTAFENApplication p_Application)
			: base(p_Application)
		{
			Initialize(this);
		}

		public EVTAFEN_cerd_unita_misura(EVTAFENApplication p_Application, System.Data.DataRow p_dr)
			: base(p_Application)
		{
			Initialize(this);
			Load_FromDB(p_dr);
		}
		#endregion
	}

}
