/*
 * Maps cerd_impianto rows, keyed by id_cerd_impianto, and adds helpers that build SQL text and
 * load the results into typed MDB_DBClassList collections or into a DataTable. Every helper except
 * getDetailStoricoTurni filters on this object's id_cerd_impianto, so that field must be set
 * before they are called. getDetailStoricoTurni takes the id as a parameter instead.
 * SalvaTipologieSegnalazioniAbilitate is the only writer: it replaces the rows linking this record
 * to report types inside one transaction on MDBApp.DbProvider. getMasterStoricoTurni and
 * getDetailStoricoTurni both read cerd_eventi_impianto; the first summarises each day and the
 * second lists the rows of one day.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using TelneVia;

namespace TelneVia.DBClasses.cerd
{
    [MDB_DBClass_Def(TableName = "cerd_impianto", KeyFieldName = "id_cerd_impianto")]
    public class MDB_cerd_impianto : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id_cerd_impianto { get; set; }
        [MDB_DBColumn(Size = 80)]
        public string azienda { get; set; }
        [MDB_DBColumn(Size = 20)]
        public string civico { get; set; }
        [MDB_DBColumn(Size = 5)]
        public string cap { get; set; }
        [MDB_DBColumn(Size = 2)]
        public string provincia { get; set; }
        [MDB_DBColumn(Size = 18)]
        public string telefono { get; set; }
        [MDB_DBColumn(Size = 18)]
        public string fax { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string mail { get; set; }
        [MDB_DBColumn(Size = 80)]
        public string responsabile { get; set; }
        [MDB_DBColumn]
        public DateTime? data_autorizzazione { get; set; }
        [MDB_DBColumn]
        public DateTime? data_scadenza_autorizzazione { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string cod_tipo { get; set; }
        [MDB_DBColumn]
        public string memo { get; set; }
        [MDB_DBColumn]
        public DateTime? data_inizio { get; set; }
        [MDB_DBColumn]
        public DateTime? data_fine { get; set; }
        [MDB_DBColumn]
        public bool? vedi { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string codecomune { get; set; }
        [MDB_DBColumn]
        public int? id_tipo_impianto { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string codevia { get; set; }
        [MDB_DBColumn(Size = 20)]
        public string n_autorizzazione { get; set; }
        /// <summary>
        /// Held as a string in the object but declared with the Geometry custom type instead of a
        /// size.
        /// </summary>
        [MDB_DBColumn(CustomDataType = MDB_DBColumn_CustomType.Geometry)]
        public string geom { get; set; }
        [MDB_DBColumn(Size = 10)]
        public string contratto_dbw { get; set; }
        [MDB_DBColumn]
        public int? id_tipo_gestione_accesso { get; set; }
        [MDB_DBColumn(Size = 50)]
        public string id_gestore_esterno { get; set; }
        [MDB_DBColumn]
        public int? id_tipo_gestione_rifiuti { get; set; }


        /// <summary>
        /// From here to the end of the region the properties have no MDB_DBColumn attribute, and no
        /// method in this class reads or assigns them.
        /// </summary>
        public string comune { get; set; }
        public string via { get; set; }
        public List<int> id_tipi_segnalazioni_abilitate { get; set; }
        public string denominazione { get; set; }
        public string id_cliente { get; set; }
        public double? latitudine { get; set; }
        public double? longitudine { get; set; }
        public string descrizione { get; set; }

        #region campi per stato ecocentro
        public int id_tipo_evento { get; set; }
        public int Stato_Impianto { get; set; }
        public string Data_Ultimo_Stato { get; set; }
        public string Operatore_Ultimo_Stato { get; set; } 
        #endregion

        public MDB_cerd_impianto()
        {
            Initialize(this);
        }

        public MDB_cerd_impianto(MDBApplication p_Application) : base(p_Application)
        {
            Initialize(this);
        }

        /// <summary>
        /// Returns only active report types (attivo = 1) that are linked to this record through
        /// cerd_tipi_segnalazioni_impianto. The inner join drops types with no link row, so a
        /// record with no links yields an empty list.
        /// </summary>
        public MDB_DBClassList<MDB_cerd_tipi_segnalazioni> GetTipologieSegnalazioni() {
            MDB_DBClassList<MDB_cerd_tipi_segnalazioni> result = new MDB_DBClassList<MDB_cerd_tipi_segnalazioni>(MDBApp);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select cerd_tipi_segnalazioni.*");
            sb.AppendLine("from cerd_tipi_segnalazioni join cerd_tipi_segnalazioni_impianto");
            sb.AppendLine("	on cerd_tipi_segnalazioni.id = cerd_tipi_segnalazioni_impianto.id_tipo_segnalazione");
            sb.AppendFormat("where cerd_tipi_segnalazioni.attivo = 1 and cerd_tipi_segnalazioni_impianto.id_cerd_impianto = {0}" , id_cerd_impianto);

            result.Load_FromQuery(sb.ToString());
            return result;
        }

        /// <summary>
        /// Replaces the whole set of links for this record. It first deletes every existing link
        /// row one by one, then inserts one row for each comma-separated id in p_id_tipologie. For
        /// example, "3,7" leaves two links, with id_tipo_segnalazione 3 and 7.
        /// </summary>
        public void SalvaTipologieSegnalazioniAbilitate(string p_id_tipologie) {
            try {
                // The transaction is opened before the first delete, so the deletes and the
                // inserts run between the same begin and commit.
                MDBApp.DbProvider.BeginTransaction();

                MDB_DBClassList<MDB_cerd_tipi_segnalazioni_impianto> vecchieTipologie = new MDB_DBClassList<MDB_cerd_tipi_segnalazioni_impianto>(MDBApp);
                vecchieTipologie.Load_FromQuery(string.Format("select * from cerd_tipi_segnalazioni_impianto where id_cerd_impianto={0}", id_cerd_impianto));
                foreach (MDB_cerd_tipi_segnalazioni_impianto row in vecchieTipologie) {
                    row.Delete_FromDB();
                }
                // A null or empty p_id_tipologie skips the inserts, so the record ends with no
                // links at all.
                if (!string.IsNullOrEmpty(p_id_tipologie)) {
                    // The pieces are used exactly as split, without trimming or removing
                    // duplicates, so "3,3" inserts two identical link rows.
                    string[] vSegnalazioni = p_id_tipologie.Split(",");
                    foreach (string id_segnalazione in vSegnalazioni) {
                        MDB_cerd_tipi_segnalazioni_impianto tipiSegnalazioneImpianto = new MDB_cerd_tipi_segnalazioni_impianto(MDBApp);
                        tipiSegnalazioneImpianto.id_cerd_impianto = this.id_cerd_impianto;
                        tipiSegnalazioneImpianto.id_tipo_segnalazione = MDBUtilities.ToInt(id_segnalazione);
                        tipiSegnalazioneImpianto.Save_ToDB();
                    }
                }
                // The commit is reached only after every delete and insert has returned without an
                // exception.
                MDBApp.DbProvider.CommitTransaction();
            } catch (Exception) {
                // Any exception rolls back the transaction, and the bare throw rethrows it with
                // its original stack.
                MDBApp.DbProvider.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Produces one row per calendar day that has events for this record, newest day first. The
        /// inner query groups by day and id_tipo_evento. It keeps the earliest time of type 1
        /// events as apertura and the latest time of type 2 events as chiusura, and null for every
        /// other type. The outer query then collapses each day with min and max, which skip those
        /// nulls.
        /// </summary>
        public MDB_DBClassList<MDB_cerd_eventi_impianto> getMasterStoricoTurni()
        {
            MDB_DBClassList<MDB_cerd_eventi_impianto> result = new MDB_DBClassList<MDB_cerd_eventi_impianto>(MDBApp);

            StringBuilder query = new StringBuilder();
            query.AppendLine("select giornata, min(apertura) as apertura, max(chiusura) as chiusura from (");
                query.AppendLine("	select convert(date, data) as giornata, ");
                query.AppendLine("		 case when id_tipo_evento = 1 then min(cerd_eventi_impianto.data) else null end as apertura, ");
                query.AppendLine("		 case when id_tipo_evento = 2 then max(cerd_eventi_impianto.data) else null end as chiusura, ");
                query.AppendLine("		 id_tipo_evento");
                query.AppendLine("	from cerd_eventi_impianto");
                query.AppendFormat("	where id_cerd_impianto =  {0} ", this.id_cerd_impianto);
                query.AppendLine("	group by convert(date, data), id_tipo_evento");
                query.AppendLine(") q");
            query.AppendLine("group by giornata");
            query.AppendLine("order by q.giornata desc");

            result.Load_FromQuery(query.ToString());

            foreach (MDB_cerd_eventi_impianto riga in result)
            {
                // Computes the hours between opening and closing as a fraction and ignores
                // seconds. For example, 08:30 to 17:15 gives 17 - 8 + (15 - 30) / 60 = 8.75. The
                // float casts keep the minute part from being truncated by integer division.
                riga.oreTotGG = riga.chiusura.Hour - riga.apertura.Hour + (float)(riga.chiusura.Minute - riga.apertura.Minute) / (float)60;
            }

            return result;
        }

        /// <summary>
        /// Lists every event row of p_id_impianto on the date of p_data. CONVERT(date, [data])
        /// drops the time part, so all events of that day match, whatever their hour.
        /// </summary>
        public MDB_DBClassList<MDB_cerd_eventi_impianto> getDetailStoricoTurni(DateTime p_data, int p_id_impianto)
        {
            MDB_DBClassList<MDB_cerd_eventi_impianto> result = new MDB_DBClassList<MDB_cerd_eventi_impianto>(MDBApp);
            result.Load_FromDB(string.Format("CONVERT(date, [data]) = {0} and id_cerd_impianto = {1}", Vv(p_data), Vv(p_id_impianto)));

            return result;
        }

        /// <summary>
        /// Loads the contacts of this record together with their clienti data. The inner join drops
        /// contacts whose id_cliente has no clienti row. The left join to [$$S_Users] keeps
        /// contacts without a user and leaves utente_associato null for them.
        /// </summary>
        public MDB_DBClassList<MDB_cerd_riferimenti_impianto> getRiferimentiImpianto() {
            StringBuilder query = new StringBuilder();
            MDB_DBClassList<MDB_cerd_riferimenti_impianto> result = new MDB_DBClassList<MDB_cerd_riferimenti_impianto>(MDBApp);

            // The coalesce chain builds one display name: cognome, then a space and nome only when
            // nome is not null, then ragione_sociale. For example, cognome 'X', nome 'Y' and a
            // null ragione_sociale give 'X Y'.
            query.AppendLine("select id_cerd_riferimento, id_cerd_impianto, cerd_riferimenti_impianto.id_cliente, coalesce(cognome,'') + coalesce(' ' + nome,'') + coalesce(ragione_sociale,'') as denominazione, id_ruolo, ");
            query.AppendLine("	cerd_riferimenti_impianto.telefono, cerd_riferimenti_impianto.email, cerd_riferimenti_impianto.note, inizio, fine, clienti.cod_fiscale as codice_fiscale,");
            query.AppendLine("	[$$S_Users].Name as utente_associato");
            query.AppendLine("from cerd_riferimenti_impianto ");
            query.AppendLine("inner join clienti on clienti.id_cliente = cerd_riferimenti_impianto.id_cliente ");
            query.AppendLine("left join [$$S_Users] on cerd_riferimenti_impianto.id_utente = [$$S_Users].id");
            query.AppendFormat("	where id_cerd_impianto = {0}", this.id_cerd_impianto);


            result.Load_FromQuery(query.ToString());
            return result;
        }

        /// <summary>
        /// Returns a plain DataTable of the waste codes linked to this record, with the category
        /// name and colore. A null id_tipo_utenza comes back as -1. Rows with no ordine are sorted
        /// as 9999, so they come last. The inner joins drop links whose codice_cer or category has
        /// no matching row.
        /// </summary>
        public DataTable getRifiutiGestiti() {
            string query = @"select cerd_impianto_rifiuti.id, cerd_rifiuti.codice_cer, cerd_rifiuti.descrizione as descrizione, codice_cer_codifica, codice_interno,
							cerd_rifiuti.classe_rifiuto, isnull(cerd_impianto_rifiuti.id_tipo_utenza,-1) as id_tipo_utenza,cerd_impianto_rifiuti.ordine,id_cerd_categoria_rifiuto,
							cerd_categorie_rifiuto.nome as nome_categoria, colore from cerd_impianto_rifiuti 
							join cerd_rifiuti on cerd_impianto_rifiuti.codice_cer = cerd_rifiuti.codice_cer
							join cerd_categorie_rifiuto on cerd_categorie_rifiuto.id = cerd_rifiuti.id_cerd_categoria_rifiuto
							where cerd_impianto_rifiuti.id_cerd_impianto = " + id_cerd_impianto + @" order by isnull(cerd_impianto_rifiuti.ordine,9999) ";

            return this.MDBApp.DbProvider.GetTableData(query);
        }
    }
}
