/*
 * Moves scanned files from a configured source folder into a document catalog, linking each to an
 * attachment record and, depending on flags, to the related document, binder, archive and registry
 * records. The constructor reads every setting through Load_Config and throws if any is missing or
 * invalid, so an instance exists only with a usable configuration. Avvia_Importazione preloads the
 * tables it needs, then handles each file in its own database transaction: on success the file
 * moves to the alias folder, and on failure the work is rolled back, logged, and the file moves to
 * the Errori subfolder. Progress is raised as a percentage event and the totals are returned in
 * risultato_import_scansioni.
 */
using TelneVia.DBClasses.documents;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.carceri
{
    public class Import_Scansioni
    {
        /// <summary>
        /// Raised every m_NumScansioniNotifica processed files with the integer percentage done,
        /// and only when a handler is attached.
        /// </summary>
        public event Import_Scansioni_Progress_Handler Import_Scansioni_Progress_Event;
        public int Num_Scansioni_Importate { get; set; }
        /// <summary>
        /// Settings list filled once in Load_Config and kept for the lifetime of the instance.
        /// </summary>
        IM_ImpostazioniGenerali_List m_ImpostazioniGenerali;
        private MDBApplication m_app;
        private string m_PathSource;
        private string m_PathErrori;
        private int m_ID_Categoria;
        private int m_ID_Tipo;
        private int m_ID_Alias;
        private string m_NoteDocumenti;
        /// <summary>
        /// Catalog alias resolved from ID_Alias_Allegati. Its PATH is the final folder for imported
        /// files, and its ID restricts the catalog lookup in SaveDocInDoccat.
        /// </summary>
        private DBClasses.documents.MDBDocumentAlias m_Alias;
        /// <summary>
        /// Type and category put on every catalog document created by SaveDocInDoccat.
        /// </summary>
        private MDBDocumentType m_Type;
        private MDBDocumentCategory m_Category;
        /// <summary>
        /// Flags set in Load_Config. Each one enables loading one more table up front and linking
        /// each scan to that kind of record.
        /// </summary>
        private bool m_CaricamentoScansioniDocumenti;
        private bool m_CaricamentoScansioniRaccoglitori;
        private bool m_CaricamentoScansioniArchivi;
        private bool m_CaricamentoScansioniDetenuto;
        private bool m_CaricamentoScansioniAnagraficaGenerica;
        private bool m_CaricamentoScansioniMittentiDestinatari;
        private int m_NumScansioniNotifica = 2; //Ogni quante scansioni caricate viene notificato il progresso

        /// <summary>
        /// Load_Config throws on any bad setting, so the constructor never returns a
        /// half-configured instance.
        /// </summary>
        public Import_Scansioni(MDBApplication p_app)
        {
            m_app = p_app;
            Load_Config();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first problem: the source path, then the
        /// category, type and alias ids as integers, then the alias, type and category objects in
        /// the catalog. Each message carries the offending raw value; for example, an
        /// ID_Tipo_Allegati of "abc" ends with "(abc)".
        /// </summary>
        private void Load_Config()
        {
            m_ImpostazioniGenerali = new IM_ImpostazioniGenerali_List(m_app);
            m_PathSource = m_ImpostazioniGenerali.getValore("Path_Origine");
            if (string.IsNullOrEmpty(m_PathSource) || !Directory.Exists(m_PathSource))
            {
                throw new Exception(string.Format("Path di origine non impostato o non corretto"));
            }
            // Failed files go to an Errori folder inside the source folder. It is created here so
            // the move in the error branch always has a target.
            m_PathErrori = Path.Combine(m_PathSource, "Errori");
            if (!Directory.Exists(m_PathErrori))
            {
                Directory.CreateDirectory(m_PathErrori);
            }
            // An absent setting comes back as "", which int.TryParse rejects, so a missing id
            // throws just as a non-numeric one does.
            string s = m_ImpostazioniGenerali.getValore("ID_Categoria_Allegati");
            if (!int.TryParse(s, out m_ID_Categoria))
            {
                throw new Exception(string.Format("Categoria di allegati non impostato o non corretto ({0})", s));
            }
            s = m_ImpostazioniGenerali.getValore("ID_Tipo_Allegati");
            if (!int.TryParse(s, out m_ID_Tipo))
            {
                throw new Exception(string.Format("Tipologia di allegati non impostato o non corretto ({0})", s));
            }
            s = m_ImpostazioniGenerali.getValore("ID_Alias_Allegati");
            if (!int.TryParse(s, out m_ID_Alias))
            {
                throw new Exception(string.Format("Alias per gli allegati non impostato o non corretto ({0})", s));
            }
            // Aliases are searched by ID in memory, while types and categories go through
            // GetItemById. A null result in any of the three throws.
            m_Alias = m_app.DocumentCatalog.Aliases.Where(p => p.ID == m_ID_Alias).FirstOrDefault();
            if (m_Alias == null)
            {
                throw new Exception(string.Format("Alias specificato non valido ({0})", m_ID_Alias));
            }

            m_Type = m_app.DocumentCatalog.Types.GetItemById(m_ID_Tipo);
            if(m_Type == null)
            {
                throw new Exception(string.Format("Tipo di documento specificato non valido ({0})", m_ID_Tipo));
            }

            m_Category = m_app.DocumentCatalog.Categories.GetItemById(m_ID_Categoria);
            if (m_Category == null)
            {
                throw new Exception(string.Format("Categoria di documento specificata non valido ({0})", m_ID_Categoria));
            }

            // Only the exact string "1" turns a flag on, so "true" or a missing setting leaves it
            // off. The sender/recipient flag is read from the key spelled
            // CaricamentoScansioniMittenteDestinatario.
            m_CaricamentoScansioniDocumenti = m_ImpostazioniGenerali.getValore("CaricamentoScansioniDocumenti") == "1";
            m_CaricamentoScansioniRaccoglitori = m_ImpostazioniGenerali.getValore("CaricamentoScansioniRaccoglitori") == "1";
            m_CaricamentoScansioniArchivi = m_ImpostazioniGenerali.getValore("CaricamentoScansioniArchivi") == "1";
            m_CaricamentoScansioniDetenuto = m_ImpostazioniGenerali.getValore("CaricamentoScansioniDetenuto") == "1";
            m_CaricamentoScansioniAnagraficaGenerica = m_ImpostazioniGenerali.getValore("CaricamentoScansioniAnagraficaGenerica") == "1";
            m_CaricamentoScansioniMittentiDestinatari = m_ImpostazioniGenerali.getValore("CaricamentoScansioniMittenteDestinatario") == "1";
        }

        /// <summary>
        /// Counts only the files directly in the source folder, so files already moved into the
        /// Errori subfolder are not included.
        /// </summary>
        public int Get_Num_Scansioni()
        {
            return Directory.GetFiles(m_PathSource).Length;
        }

        /// <summary>
        /// Returns an all-zero result without logging when the folder is empty. Otherwise the
        /// tables are loaded before the loop, so each per-file lookup is an in-memory LINQ search
        /// instead of a query.
        /// </summary>
        public risultato_import_scansioni Avvia_Importazione()
        {
            StringBuilder sb = new StringBuilder();
            risultato_import_scansioni risultato = new risultato_import_scansioni();
            Num_Scansioni_Importate = 0;
            int tot = Get_Num_Scansioni();
            if (tot == 0) { return risultato; }
            Log_Evento("Inizio importazione");
            // This notes text identifies the run. SaveDocInDoccat compares against it to tell
            // catalog entries from earlier runs apart from this one.
            m_NoteDocumenti = "Import scansioni " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            MDB_DBClassList<LG_Allegati> l_Allegati = new MDB_DBClassList<LG_Allegati>(m_app, true); //piu veloce perchè carico solo una volta
            MDB_DBClassList<LG_Documenti> l_Documenti = new MDB_DBClassList<LG_Documenti>(m_app);
            // Each optional list stays empty unless its flag is on, and it loads only the key
            // columns named in Campi that the loop reads.
            if (m_CaricamentoScansioniDocumenti)
            {
                l_Documenti.Load_FromDB(new Load_FromDB_Params { Campi = "id_documento" });
            }
            MDB_DBClassList<FS_Raccoglitori> l_Raccoglitori = new MDB_DBClassList<FS_Raccoglitori>(m_app);
            if (m_CaricamentoScansioniRaccoglitori)
            {
                l_Raccoglitori.Load_FromDB(new Load_FromDB_Params { Campi = "id_raccoglitore,id_archivio" });
            }
            MDB_DBClassList<LG_Archivi> l_Archivi = new MDB_DBClassList<LG_Archivi>(m_app);
            if (m_CaricamentoScansioniArchivi)
            {
                l_Archivi.Load_FromDB(new Load_FromDB_Params { Campi = "id_archivio" });
            }
            MDB_DBClassList<LG_Anagrafiche> l_Anagrafiche = new MDB_DBClassList<LG_Anagrafiche>(m_app);
            // The join yields one row per link between a person and a document, with the document
            // id placed in the non-column id_documento property. A person linked to three
            // documents therefore appears three times.
            if (m_CaricamentoScansioniDetenuto)
            {
                sb.Clear();
                sb.AppendLine("select LG_Anagrafiche.id_anagrafica,LG_AnagraficheDocumenti.id_documento from LG_Anagrafiche");
                sb.AppendLine("join LG_AnagraficheDocumenti on LG_AnagraficheDocumenti.id_anagrafica = LG_Anagrafiche.id_anagrafica");
                l_Anagrafiche.Load_FromQuery(sb.ToString());
            }
            MDB_DBClassList<LG_AnagraficaGenerica> l_AnagraficaGenerica = new MDB_DBClassList<LG_AnagraficaGenerica>(m_app);
            if (m_CaricamentoScansioniAnagraficaGenerica)
            {
                sb.Clear();
                sb.AppendLine("select LG_AnagraficaGenerica.id_anagrafica,LG_AnagraficheGenericheDocumenti.id_documento from LG_AnagraficaGenerica");
                sb.AppendLine("join LG_AnagraficheGenericheDocumenti on LG_AnagraficaGenerica.id_anagrafica = LG_AnagraficheGenericheDocumenti.id_anagrafica");
                l_AnagraficaGenerica.Load_FromQuery(sb.ToString());
            }
            // Rows come from the link table itself. The inner join keeps only links whose
            // sender/recipient exists in LG_AnagraficaMittentiDestinatari.
            MDB_DBClassList<LG_MittentiDestinatariDocumenti> l_MittentiDestinatariDocumenti = new MDB_DBClassList<LG_MittentiDestinatariDocumenti>(m_app);
            if (m_CaricamentoScansioniMittentiDestinatari)
            {
                sb.Clear();
                sb.AppendLine("select LG_MittentiDestinatariDocumenti.id_documento,LG_MittentiDestinatariDocumenti.id_mittentedestinatario from LG_MittentiDestinatariDocumenti");
                sb.AppendLine("join LG_AnagraficaMittentiDestinatari on LG_MittentiDestinatariDocumenti.id_mittentedestinatario = LG_AnagraficaMittentiDestinatari.id_mittente_destinatario");
                l_MittentiDestinatariDocumenti.Load_FromQuery(sb.ToString());
            }
            // Each file is handled on its own: any exception in the try block undoes that file's
            // database work and moves the file aside, and the loop then continues with the next
            // file.
            foreach (string v_FilePath in Directory.GetFiles(m_PathSource))
            {
                FileInfo v_File = new FileInfo(v_FilePath);
                m_app.DbProvider.BeginTransaction();
                try
                {
                    //estraggo ID_Struttura e ID_Allegato dal nome del file
                    string[] b = v_File.Name.Replace(v_File.Extension, "").Split('_');
                    // A name like 12_345.pdf becomes 12_345 and splits into 12 and 345, while a
                    // name with no underscore or with two makes the count differ from 2 and fails.
                    // Both parts must parse as integers, and the second selects the attachment by
                    // id_allegato.
                    if (b.Length != 2) { throw new Exception("Formato del nome file non corretto"); }
                    if (!Int32.TryParse(b[0], out int l_id_struttura))
                    {
                        throw new Exception(string.Format("Id struttura non corretto({0})", b[0]));
                    }
                    if (!Int32.TryParse(b[1], out int l_id_allegato))
                    {
                        throw new Exception(string.Format("Id allegato non corretto({0})", b[1]));
                    }

                    // The attachment must be in the preloaded list and must have a catalog row. A
                    // miss on either throws, which sends the file to Errori.
                    LG_Allegati l_allegato = l_Allegati.Where(p => p.id_allegato == l_id_allegato).FirstOrDefault();
                    if (l_allegato == null) { throw new Exception(string.Format("Allegato con codice {0} non presente in banca dati", l_id_allegato)); }
                    if (l_allegato.MDBRow == null) { throw new Exception(string.Format("Allegato con codice {0} non presente nel catalogo", l_id_allegato)); }
                    //Associo i documenti e il file
                    SaveDocInDoccat(v_File.Name, v_File.Name, "LG_Allegati", l_allegato.id_allegato.ToString());
                    // The attachment record is updated only after its catalog entry has been
                    // refreshed or created.
                    l_allegato.scansionata = true;
                    l_allegato.data_ultimo_caricamento = DateTime.Now;
                    // An existing count goes up by one, so 2 becomes 3, and a null count stays
                    // null.
                    l_allegato.numero_scansioni = (l_allegato.numero_scansioni == null ? null : l_allegato.numero_scansioni + 1);
                    l_allegato.Save_ToDB();
                    // Refreshes the document count on the catalog row. Every record linked below
                    // repeats the same pair of SaveDocInDoccat and UpdateNumDoc.
                    l_allegato.MDBRow.UpdateNumDoc();

                    if (m_CaricamentoScansioniDocumenti)
                    {
                        // The document, detainee, generic-registry and sender/recipient links all
                        // go through the attachment's id_documento and are skipped when it is
                        // null. A missing match or a missing catalog row is skipped without
                        // failing the file.
                        if (l_allegato.id_documento != null)
                        {
                            LG_Documenti l_documento = l_Documenti.Where(p => p.id_documento == l_allegato.id_documento.Value).FirstOrDefault();
                            if (l_documento != null && l_documento.MDBRow != null)
                            {
                                SaveDocInDoccat(v_File.Name, v_File.Name, "LG_Documenti", l_documento.id_documento.ToString());
                                l_documento.MDBRow.UpdateNumDoc();
                            }
                        }
                    }
                    // Declared outside the flag so the archive step can reuse the binder found
                    // here. With binder linking off it stays null, so archives are never reached.
                    FS_Raccoglitori l_raccoglitore = null;
                    if (m_CaricamentoScansioniRaccoglitori)
                    {
                        if (l_allegato.id_raccoglitore != null)
                        {
                            l_raccoglitore = l_Raccoglitori.Where(p => p.id_raccoglitore == l_allegato.id_raccoglitore.Value).FirstOrDefault();
                            if (l_raccoglitore != null && l_raccoglitore.MDBRow != null)
                            {
                                SaveDocInDoccat(v_File.Name, v_File.Name, "FS_Raccoglitori", l_raccoglitore.id_raccoglitore.ToString());
                                l_raccoglitore.MDBRow.UpdateNumDoc();
                            }
                        }
                    }
                    if (m_CaricamentoScansioniArchivi)
                    {
                        if (l_raccoglitore != null)
                        {
                            // The archive is the one referenced by the binder's id_archivio.
                            LG_Archivi l_archivio = l_Archivi.Where(p => p.id_archivio == l_raccoglitore.id_archivio.Value).FirstOrDefault();
                            if (l_archivio != null && l_archivio.MDBRow != null)
                            {
                                SaveDocInDoccat(v_File.Name, v_File.Name, "LG_Archivi", l_archivio.id_archivio.ToString());
                                l_archivio.MDBRow.UpdateNumDoc();
                            }
                        }
                    }
                    if (m_CaricamentoScansioniDetenuto)
                    {
                        if (l_allegato.id_documento != null)
                        {
                            // Every link row for the document is processed, so one scan may be
                            // catalogued under several people.
                            foreach (LG_Anagrafiche l_anagrafica in l_Anagrafiche.Where(p => p.id_documento == l_allegato.id_documento.Value))
                            {
                                if (l_anagrafica.MDBRow != null)
                                {
                                    SaveDocInDoccat(v_File.Name, v_File.Name, "LG_Anagrafiche", l_anagrafica.id_anagrafica.ToString());
                                    l_anagrafica.MDBRow.UpdateNumDoc();
                                }
                            }
                        }
                    }
                    if (m_CaricamentoScansioniAnagraficaGenerica)
                    {
                        if (l_allegato.id_documento != null)
                        {
                            foreach (LG_AnagraficaGenerica l_anagrafica in l_AnagraficaGenerica.Where(p => p.id_documento == l_allegato.id_documento.Value))
                            {
                                if (l_anagrafica.MDBRow != null)
                                {
                                    SaveDocInDoccat(v_File.Name, v_File.Name, "LG_AnagraficaGenerica", l_anagrafica.id_anagrafica.ToString());
                                    l_anagrafica.MDBRow.UpdateNumDoc();
                                }
                            }
                        }
                    }
                    if (m_CaricamentoScansioniMittentiDestinatari)
                    {
                        if (l_allegato.id_documento != null)
                        {
                            foreach (LG_MittentiDestinatariDocumenti l_mittente_destinatario in l_MittentiDestinatariDocumenti.Where(p => p.id_documento == l_allegato.id_documento.Value))
                            {
                                if (l_mittente_destinatario.MDBRow != null)
                                {
                                    // The catalog key uses the table name
                                    // LG_AnagraficaMittentiDestinatari with the sender/recipient
                                    // id, not the link table's name.
                                    SaveDocInDoccat(v_File.Name, v_File.Name, "LG_AnagraficaMittentiDestinatari", l_mittente_destinatario.id_mittentedestinatario.ToString());
                                    l_mittente_destinatario.MDBRow.UpdateNumDoc();
                                }
                            }
                        }
                    }

                    // File.Move throws if the target exists, so an earlier file with the same name
                    // in the alias folder is deleted first; File.Delete does nothing when no file
                    // is there. The move comes before the commit, so a failed move rolls back this
                    // file's database work.
                    string v_Destination = Path.Combine(m_Alias.PATH, v_File.Name);
                    File.Delete(v_Destination);
                    File.Move(v_FilePath, v_Destination);
                    m_app.DbProvider.CommitTransaction();

                    risultato.Importate++;
                }
                catch (Exception ex)
                {
                    // The rollback runs first, so the log row and the file move below happen after
                    // this file's database changes are undone.
                    m_app.DbProvider.RollbackTransaction();
                    Log_Evento(string.Format("File non importato({0})", ex.Message), v_File.Name);
                    // Uses the same delete-then-move as the success path, but into Errori, so a
                    // same-named file left by an earlier failure is replaced.
                    string v_DestinationErrori = Path.Combine(m_PathErrori, v_File.Name);
                    File.Delete(v_DestinationErrori);
                    File.Move(v_FilePath, v_DestinationErrori);
                    risultato.Errori++;
                }
                // Totali counts every attempted file, whether it succeeded or failed.
                risultato.Totali++;
                // The percentage uses integer division over tot: with 5 files and a notification
                // every 2, the events carry 40 and 80.
                if ((risultato.Totali % m_NumScansioniNotifica == 0) && (Import_Scansioni_Progress_Event != null))
                {
                    Import_Scansioni_Progress_Event(this, new Import_Scansioni_Progress_EventArgs(risultato.Totali * 100 / tot));
                }
            }
            Log_Evento(string.Format("Fine importazione (Importati:{0}, Scartate non valide:{1}, Errori:{2})", risultato.Importate, risultato.NonValide, risultato.Errori));
            return risultato;
        }
        /// <summary>
        /// Writes one log_import_scansioni row per call, stamped with the current time. When a file
        /// name is given the message becomes "File: name - message".
        /// </summary>
        private void Log_Evento(string p_msg, string p_nomeFile = null)
        {
            log_import_scansioni l_log = new log_import_scansioni(m_app);
            l_log.data_ora = DateTime.Now;
            if (string.IsNullOrEmpty(p_nomeFile))
            {
                l_log.messaggio = p_msg;
            }
            else
            {
                l_log.messaggio = string.Format("File: {0} - {1}", p_nomeFile, p_msg);
            }
            l_log.Save_ToDB();
        }

        //Salvataggio del riferimento al documento nel catalogo
        private void SaveDocInDoccat(string p_FileName, string p_StoredName, string p_Tabella, string p_ID_Record)
        {
            // The key joins the table and the record id with '!', so LG_Allegati and 345 give
            // LG_Allegati!345.
            string v_DocKey = string.Format("{0}!{1}", p_Tabella, p_ID_Record);

            StringBuilder sb = new StringBuilder();
            // An existing catalog entry with the same alias, key and stored name from another run
            // receives this run's notes, time and creator. It matches only when NOTES differs, so
            // an entry already carrying this run's notes is not counted as updated.
            sb.AppendLine("UPDATE [$$DOCCAT_DOCUMENTS] ");
            sb.AppendLine("SET ");
            sb.AppendFormat("\tNOTES = {0}, ", m_app.Vv(m_NoteDocumenti));
            sb.AppendFormat("\tCREATION_TIME = {0}, ", TimeConverter.DateToSeconds(DateTime.Now).ToInt());
            // With no current user the creator id is 1.
            sb.AppendFormat("\tCREATOR_ID = {0} ", (m_app.CurrentUser != null ? m_app.CurrentUser.ID : 1));

            sb.AppendFormat("WHERE ALIAS_ID = {0} ", m_Alias.ID);
            sb.AppendFormat("AND DOC_KEY = {0} ", m_app.Vv(v_DocKey));
            sb.AppendFormat("AND STORED_NAME = {0} ", m_app.Vv(p_StoredName));
            sb.AppendFormat("AND NOTES <> {0}", m_app.Vv(m_NoteDocumenti));

            // When no row was updated, because none exists or the matching one already has this
            // run's notes, a new catalog document is created with the configured type, alias and
            // single category.
            if (m_app.DbProvider.ExecuteCommand(sb.ToString()) == 0)
            {
                MDBDocumentCatalog v_Doccat = m_app.DocumentCatalog;
                v_Doccat.CreateDocument(new DbProviderModels.Documents.CreateDocumentApiModel() { tableName = p_Tabella, recordKey = p_ID_Record, fileName = p_FileName, notes = m_NoteDocumenti, type = m_Type.ID, aliasId = m_Alias.ID,categories = new int[]{m_Category.ID} });
            }
        }

        /// <summary>
        /// Signature of the progress event. Because the delegate is nested, outside code refers to
        /// it as Import_Scansioni.Import_Scansioni_Progress_Handler.
        /// </summary>
        public delegate void Import_Scansioni_Progress_Handler(object sender, Import_Scansioni_Progress_EventArgs e);
    }

    /// <summary>
    /// Counters filled by Avvia_Importazione. When a run returns, Totali equals Importate plus
    /// Errori.
    /// </summary>
    public class risultato_import_scansioni
    {
        public int Totali { get; set; }
        public int Importate { get; set; }
        public int NonValide { get; set; }
        public int Errori { get; set; }
        public risultato_import_scansioni()
        {
            Totali = 0;
            Importate = 0;
            NonValide = 0;
            Errori = 0;
        }
    }
}
