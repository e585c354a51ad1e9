/*
 * Acts as the document-catalog entry point of an MDBApplication. It lazily builds and caches the
 * document, alias, type, category and authority collections, and offers lookups that read the
 * $$DOCCAT tables and return document objects, row summaries, thumbnails or plain query rows.
 * Single-document creation runs through the private CreateDocumentAsync core. That core validates
 * the request, picks an alias and derives a stored file name. It then inserts the document and its
 * category links, and writes the bytes under the alias folder when there are bytes and the alias
 * has a PATH. All of this runs inside a transaction it opens only when none is already active.
 * Several operations come as a public sync and a public async wrapper over one private core that
 * takes a sync flag. Console routines at the end move stored files into a hash-named folder
 * layout, import files referenced by two specific tables, and flag empty or missing files, working
 * through the rows in batches.
 */
using Dapper;
using TelneVia.DBClasses;
using TelneVia.DBClasses.documents;
using TelneVia.NET.DBClasses.documents;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Documents;
using TelneVia.Fixer;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace TelneVia
{
    /// <summary>
    /// Gestisce il Database Document dal Repository Pattern

    /// </summary>
    public class MDBDocumentCatalog
    {
        #region P.R.I.V.A.T.E.
        /// <summary>
        /// Application whose provider, db connection, current user and name/value validators (Vn,
        /// Vv) every method here relies on; it is also handed to each collection built below.
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// Cache for the Documents property, null until first read; the other m_ fields below
        /// follow the same lazy pattern.
        /// </summary>
        private MDBDocuments m_Documents;
        /// <summary>
        /// Alias cache; unlike the other caches it is filled from the database as soon as it is
        /// created, so later reads see the rows as they were at first access.
        /// </summary>
        private MDB_DBClassList<DBClasses.documents.MDBDocumentAlias> m_DocumentAliases;
        private MDBDocumentTypes m_DocumentTypes;
        private MDBDocumentCategories m_DocumentCategories;
        private MDBDocumentAuthorities m_DocumentAuthorities;
        #endregion
        #region P.U.B.L.I.C.
        /// <summary>
        /// Inizializza una nuova istanza della classe DocumentCatalog
        /// </summary>
        /// <param name="a_Application">Libreria</param>
        public MDBDocumentCatalog(MDBApplication a_Application)
        {
            // Only stores the application; no collection is built or loaded until its property is
            // first read.
            this.m_Application = a_Application;
        }
        /// <summary>
        /// Documenti Libreria
        /// </summary>
        public MDBDocuments Documents
        {
            // Built once per catalog instance and then reused; there is no reset, so a caller that
            // needs fresh data must build its own MDBDocuments.
            get
            {
                //Forma la collezione solo
                //al primo accesso alla proprieta'
                if (this.m_Documents == null)
                    this.m_Documents = new MDBDocuments(this.m_Application);

                return this.m_Documents;
            }
        }
        /// <summary>
        /// Elenco Document Alias di una libreria
        /// </summary>
        public MDB_DBClassList<DBClasses.documents.MDBDocumentAlias> Aliases
        {
            // First access creates the list and runs Load_FromDB right away; every later read,
            // including alias lookups in CreateDocumentAsync and ConvertAliasToHashAsync, reuses
            // this same loaded list.
            get
            {
                //Forma la collezione solo
                //al primo accesso alla proprieta'
                if (this.m_DocumentAliases == null)
                {
                    this.m_DocumentAliases = new MDB_DBClassList<DBClasses.documents.MDBDocumentAlias>(this.m_Application);
                    this.m_DocumentAliases.Load_FromDB();
                }

                return this.m_DocumentAliases;
            }
        }
        /// <summary>
        /// Elenco Tipi di Documenti 
        /// </summary>
        public MDBDocumentTypes Types
        {
            // Lazily built once and reused; CreateDocumentAsync validates the requested type id
            // against it through GetItemById.
            get
            {
                //Forma la collezione solo
                //al primo accesso alla proprieta'
                if (this.m_DocumentTypes == null)
                    this.m_DocumentTypes = new MDBDocumentTypes(this.m_Application);

                return this.m_DocumentTypes;
            }
        }
        /// <summary>
        /// Elenco categorie
        /// </summary>
        public MDBDocumentCategories Categories
        {
            // Lazily built once and reused; CreateDocumentAsync checks each requested category id
            // against it, and GetCategoryDocTotalAsync iterates it.
            get
            {
                //Forma la collezione solo
                //al primo accesso alla proprieta'
                if (this.m_DocumentCategories == null)
                    this.m_DocumentCategories = new MDBDocumentCategories(this.m_Application);

                return this.m_DocumentCategories;
            }
        }
        /// <summary>
        /// Elenco autorizzazioni ai gruppi di utenti
        /// </summary>
        public MDBDocumentAuthorities Authorities
        {
            // Lazily built once and reused; the permission checks in GetAuthorizedRowDocuments and
            // GetCategoryDocTotalAsync filter this list in memory.
            get
            {
                //Forma la collezione solo
                //al primo accesso alla proprieta'
                if (this.m_DocumentAuthorities == null)
                    this.m_DocumentAuthorities = new MDBDocumentAuthorities(this.m_Application);

                return this.m_DocumentAuthorities;
            }
        }
        /// <summary>
        /// Restituisce l'information dal document
        /// </summary>
        /// <param name="a_DocID">Document id</param>
        /// <returns>MDBDocument</returns>
        public MDBDocument GetDocument(Int32 a_DocID)
        {
            // Loads through an MDBDocuments built for a single id and returns null when no row
            // matches, rather than throwing.
            try
            {
                // The MDBDocuments constructor with an id performs the load, so an unknown id
                // yields an empty collection.
                MDBDocuments l_Docs = new MDBDocuments(this.m_Application, a_DocID);
                //Elemento non trovato
                if (l_Docs.Count == 0)
                    return null;
                //Restituisco il primo elemento trovato
                return l_Docs[0];
                // In pratica DocID e' PK quindi 
                // non dovrebbe esistere (in un DB ben progettato) 
                // piu' di un istanza
            }
            catch (MDBException ex)
            {
                // Both catch blocks wrap the failure in a new MDBException with the same message,
                // so callers see one exception type whatever went wrong.
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
        }
        /// <summary>
        /// Restituisce un array di document riferiti ad una stessa chiave logica
        /// </summary>
        /// <param name="a_DocKey">Chiave condivisa da piu' documenti</param>
        /// <returns></returns>
        public MDBDocuments GetDocuments(string a_DocKey)
        {
            try
            {
                // Builds a DOC_KEY equality filter with the provider's name and value validators,
                // e.g. key "pratica!12" becomes DOC_KEY = followed by the validated value of that
                // key.
                string strFilter = string.Format("{0} = {1}",
                                                this.m_Application.DbProvider.ValidateName("DOC_KEY"),
                                                this.m_Application.DbProvider.ValidateValue(a_DocKey));

                // Only the ID column is fetched here; each full document is loaded afterwards by
                // its own query, so n matching rows cost n + 1 queries.
                DataTable dt = m_Application.DbProvider.GetTableData(new DbProviderModels.GetData_Par { TableName = "$$DOCCAT_DOCUMENTS", Filter = strFilter, Fields = new string[] { "ID" } });

                // Starts from an empty collection and sets Application by hand, since the
                // parameterless constructor performs no load.
                MDBDocuments l_Docs = new MDBDocuments();
                l_Docs.Application = m_Application;
                // Each ID is reloaded through a one-id MDBDocuments and its first element taken;
                // if a row disappears between the two queries, [0] throws and the failure is
                // wrapped below.
                foreach (DataRow l_Row in dt.Rows)
                    l_Docs.Add(new MDBDocuments(m_Application, Convert.ToInt32(l_Row["ID"]))[0]);

                return l_Docs;
            }
            catch (MDBException ex)
            {
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
        }

        /// <summary>
        /// Restituisce un array di document in base alla lista degli id
        /// </summary>
        /// <param name="a_DocsId">lista id documento</param>
        /// <returns></returns>
        public MDBDocuments GetDocuments(int[] a_DocsId)
        {
            try
            {
                // The ids are joined with commas into an IN list, e.g. { 3, 7 } gives ID in (3,7);
                // the ints are written directly, without ValidateValue.
                string strFilter = string.Format("{0} in ({1})",
                                                this.m_Application.DbProvider.ValidateName("ID"),
                                                string.Join(",", a_DocsId));

                DataTable dt = this.m_Application.DbProvider.GetTableData(new DbProviderModels.GetData_Par { TableName = "$$DOCCAT_DOCUMENTS", Filter = strFilter, Fields = new string[] { "ID" } }); ;

                MDBDocuments l_Docs = new MDBDocuments();
                l_Docs.Application = m_Application;
                foreach (DataRow l_Row in dt.Rows)
                    l_Docs.Add(new MDBDocuments(this.m_Application, Convert.ToInt32(l_Row["ID"]))[0]);

                return l_Docs;
            }
            catch (MDBException ex)
            {
                // Same wrapping as the key-based overload: any failure surfaces as an MDBException
                // raised by this catalog.
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException(this, "can't form class documents collection.", ex);
            }
        }

        /// <summary>
        /// Recupera lo stored_name più appropriato per salvare un file (attributo 'original_name')
        /// </summary>
        /// <param name="p_fileName">nome del file</param>
        /// <param name="p_id_Alias">identificativo dell'alias</param>
        /// <returns></returns>
        public Task<string> GetAvailableStoredNameAsync(string p_fileName, Int32 p_id_Alias)
            => this.GetAvailableStoredNameAsync(p_fileName, p_id_Alias, false);

        /// <summary>
        /// Recupera lo stored_name più appropriato per salvare un file (attributo 'original_name')
        /// </summary>
        /// <param name="p_fileName">nome del file</param>
        /// <param name="p_id_Alias">identificativo dell'alias</param>
        /// <returns></returns>
        public string GetAvailableStoredName(string p_fileName, Int32 p_id_Alias)
            => this.GetAvailableStoredNameAsync(p_fileName, p_id_Alias, true).GetAwaiter().GetResult();

        /// <summary>
        /// Counts existing documents of the alias whose ORIGINAL_NAME matches the file name
        /// ignoring case, and derives a free stored name from that count.
        /// </summary>
        private async Task<string> GetAvailableStoredNameAsync(string p_fileName, Int32 p_id_Alias, bool p_sync)
        {

            MDB_DBClassList<MDB_Documents> l_docs = new MDB_DBClassList<MDB_Documents>(this.m_Application);
            // LOWER on both sides makes the match case-insensitive, so "Report.PDF" and
            // "report.pdf" count as the same name within one alias.
            Load_FromDB_Params l_params = new Load_FromDB_Params
            {
                Filtro = $" {m_Application.Vn("ALIAS_ID")} = {p_id_Alias} AND LOWER({m_Application.Vn("ORIGINAL_NAME")}) = LOWER({m_Application.Vv(p_fileName)})",
                Campi = "ID"
            };

            // With p_sync true no await is reached, so the task is already complete when the sync
            // wrapper calls GetResult.
            if (p_sync)
                l_docs.Load_FromDB(l_params);
            else
                await l_docs.Load_FromDBAsync(l_params);

            // No match returns the name unchanged; e.g. two existing "a.pdf" rows make it call
            // ComposeFileName("a.pdf", 2).
            if (l_docs.Count == 0)
                return p_fileName;
            else
                return MDBUtilities.ComposeFileName(p_fileName, l_docs.Count);

        }



        /// <summary>
        /// Copia i documenti da una DocKey a un'altra
        /// </summary>
        /// <param name="p_DocKeyFrom">DocKey da cui copiare</param>
        /// <param name="p_DocKeyTo">DocKey a cui copiare</param>
        public Task<int> CopyDocumentsAsync(string p_DocKeyFrom, string p_DocKeyTo)
            => this.CopyDocumentsAsync(p_DocKeyFrom, p_DocKeyTo, false);

        /// <summary>
        /// Copia i documenti da una DocKey a un'altra
        /// </summary>
        /// <param name="p_DocKeyFrom">DocKey da cui copiare</param>
        /// <param name="p_DocKeyTo">DocKey a cui copiare</param>
        public int CopyDocuments(string p_DocKeyFrom, string p_DocKeyTo)
            => this.CopyDocumentsAsync(p_DocKeyFrom, p_DocKeyTo, true).GetAwaiter().GetResult();

        /// <summary>
        /// Copies every document row of one DocKey to another, together with its category links,
        /// and returns how many documents were copied.
        /// </summary>
        private async Task<int> CopyDocumentsAsync(string p_DocKeyFrom, string p_DocKeyTo, bool p_sync)
        {
            MDB_DBClassList<MDB_Documents> l_docsFrom = new MDB_DBClassList<MDB_Documents>(this.m_Application);
            if (p_sync)
                l_docsFrom.Load_FromDB(m_Application.Vn("DOC_KEY") + " = " + m_Application.Vv(p_DocKeyFrom));
            else
                await l_docsFrom.Load_FromDBAsync(m_Application.Vn("DOC_KEY") + " = " + m_Application.Vv(p_DocKeyFrom));
            // The count loaded here is the return value, so a source key with no documents returns
            // 0 before any transaction is touched.
            int l_ret = l_docsFrom.Count;

            if (l_ret == 0)
                return l_ret;

            // Remembers whether a transaction was already open; this method then begins, commits
            // and rolls back only the one it started itself, leaving an outer caller's transaction
            // to that caller.
            bool l_transactionActive = m_Application.db.TransactionActive;
            try
            {
                if (!l_transactionActive)
                    m_Application.db.BeginTransaction();

                foreach (MDB_Documents l_docFrom in l_docsFrom)
                {
                    // The source document's category links are read before the document object is
                    // changed, while its ID still points at the original row.
                    MDB_DBClassList<MDBDocumentCategoriesDocuments> l_cats = new MDB_DBClassList<MDBDocumentCategoriesDocuments>(this.m_Application);

                    if (p_sync)
                        l_cats.Load_FromDB(string.Format("DOCUMENT_ID = {0}", l_docFrom.ID));
                    else
                        await l_cats.Load_FromDBAsync(string.Format("DOCUMENT_ID = {0}", l_docFrom.ID));

                    // The target key must hold a table name and a record key separated by '!'; a
                    // key without '!' makes index 1 throw, and the catch below rolls back the
                    // transaction begun here.
                    string[] l_table_key = p_DocKeyTo.Split('!');
                    // The loaded document object is reused: its ID is reset to -1 and its key
                    // fields rewritten, and its ID as it stands after the save is what the copied
                    // category links point to.
                    l_docFrom.ID = -1;
                    l_docFrom.DOC_KEY = p_DocKeyTo;
                    l_docFrom.table_name = l_table_key[0];
                    l_docFrom.key_value = l_table_key[1];
                    // Copies are attributed to the current user, not to the creator of the source
                    // document.
                    l_docFrom.CREATOR_ID = this.m_Application.CurrentUser.ID;

                    if (p_sync)
                        l_docFrom.Save_ToDB();
                    else
                        await l_docFrom.Save_ToDBAsync();

                    // Each category link is reused the same way: ID reset to -1 and DOCUMENT_ID
                    // moved to the copy before saving.
                    foreach (MDBDocumentCategoriesDocuments l_cat in l_cats)
                    {
                        l_cat.ID = -1;
                        l_cat.DOCUMENT_ID = l_docFrom.ID;

                        if (p_sync)
                            l_cat.Save_ToDB();
                        else
                            await l_cat.Save_ToDBAsync();
                    }
                }

                // Commits only when this method opened the transaction; otherwise the outer caller
                // decides.
                if (!l_transactionActive)
                    m_Application.db.CommitTransaction();

                return l_ret;
            }
            catch
            {
                // Rolls back only a transaction started here, then rethrows so the caller still
                // sees the original exception.
                if (!l_transactionActive)
                    m_Application.db.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Crea un documento con il modello passato
        /// </summary>
        /// <param name="p_model">Modello per creare documento</param>
        /// <returns></returns>
        public Task<MDB_Documents> CreateDocumentAsync(CreateDocumentApiModel p_model)
            => this.CreateDocumentAsync(p_model, false);

        /// <summary>
        /// Crea un documento con il modello passato
        /// </summary>
        /// <param name="p_model">Modello per creare documento</param>
        /// <returns></returns>
        public MDB_Documents CreateDocument(CreateDocumentApiModel p_model)
            => this.CreateDocumentAsync(p_model, true).GetAwaiter().GetResult();

        /// <summary>
        /// Validation, alias choice and stored-name derivation all run before the transaction
        /// begins; the database inserts and the file write follow inside it, so a throwing file
        /// write rolls the inserts back.
        /// </summary>
        private async Task<MDB_Documents> CreateDocumentAsync(CreateDocumentApiModel p_model, bool p_sync)
        {

            bool l_transactionActive = m_Application.db.TransactionActive;
            try
            {

                // A logged-in user is required because CREATOR_ID is taken from it further down.
                if (m_Application.CurrentUser == null)
                    throw new MDBEndUserException("Utente corrente non impostato. Effettuare il login");

                MDBTable l_table = null;
                // The table is looked up only when a name is given; it is the fallback source of
                // the alias when no aliasId is passed.
                if (p_model.tableName.HasValue())
                    l_table = m_Application.GetTable(p_model.tableName, false);

                //controlli parametri
                if (Types.GetItemById(p_model.type) == null)
                    throw new MDBEndUserException($"Tipologia di documento({p_model.type}) non valido");

                // Every category id must exist in Categories; the first unknown one aborts the
                // whole creation before anything is written.
                if (p_model.categories != null)
                {
                    foreach (int cat in p_model.categories)
                    {
                        if (Categories.GetItemById(cat) == null)
                            throw new MDBEndUserException($"Categoria di documento({cat}) non valida");
                    }
                }

                DBClasses.documents.MDBDocumentAlias l_alias;
                // An explicit aliasId wins; otherwise the table's DocumentAlias is used, and with
                // neither the alias stays null and the check below throws.
                if (p_model.aliasId.HasValue)
                    l_alias = this.Aliases.FirstOrDefault(p => p.ID == p_model.aliasId);
                else
                    l_alias = l_table?.DocumentAlias;

                //controllo se l'ID alias passato risulta valido
                if (l_alias == null || !l_alias.ExistInDB || l_alias.ID < 0)
                    throw new MDBEndUserException("Destinazione documento non valida. Contattare il supporto");

                //conversione a byte del file
                byte[] l_bytes = null;
                // Base64 text in fileContent takes priority over the raw fileContentByte array;
                // with neither, l_bytes stays null and no file is written.
                if (p_model.fileContent.HasValue())
                    l_bytes = Convert.FromBase64String(p_model.fileContent);
                else if (p_model.fileContentByte != null)
                    l_bytes = p_model.fileContentByte;

                // A stored name supplied by the caller is used unchanged, and the naming block
                // below runs only when it is empty, the alias has a PATH and there are bytes.
                string l_StoredName = p_model.storedName;
                bool l_SaveFile = true;
                //se c'è il riferimento a cartella fisica e non arriva l'informazione sul nome della storage
                if (l_alias.PATH.HasValue() && !l_StoredName.HasValue() && l_bytes != null)
                {
                    //se utilizzo la directory gestita a hash
                    if (l_alias.hash_structure)
                    {
                        string l_hash = null;
                        // The stored name is derived from a SHA-1 digest of the content, turned
                        // into a 40-character upper-case hex string with the dashes removed.
                        using (var md5 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                        {
                            l_hash = BitConverter.ToString(md5.ComputeHash(l_bytes)).Replace("-", "");
                        }

                        //converto il nome originale nel nome stored da salvare e costruisco il path
                        l_StoredName = System.IO.Path.Combine(
                                            l_hash.Substring(0, 1),
                                            l_hash.Substring(1, 1),
                                            l_hash.Substring(2, 1),
                                            $"{l_hash}.{MDBUtilities.GetExtensionFromFileName(p_model.fileName)}"
                            ) ;

                        //se il file già esiste non lo salvo, ma solo in tabella
                        if (System.IO.File.Exists(System.IO.Path.Combine(l_alias.PATH, l_StoredName)))
                        {
                            // With identical content already stored, only a new row is added and
                            // it points to the existing file, so equal uploads share one file on
                            // disk.
                            l_SaveFile = false;//in tal modo non viene incrementato il nome del file, ma utilizzato l'esistente
                        }
                    }
                    else
                    {
                        //gestisco nome storage da dare a file
                        int l_progressive = 0;
                        // Probes the alias folder for a free name, starting with the plain file
                        // name; progressive 1, 2, ... are tried through ComposeFileName until no
                        // file of that name exists.
                        while (true)
                        {
                            // E.g. if "a.pdf" exists, the next probe is ComposeFileName("a.pdf",
                            // 1), and so on until a name is free.
                            string l_name = l_progressive == 0 ? p_model.fileName : MDBUtilities.ComposeFileName(p_model.fileName, l_progressive);

                            if (!System.IO.File.Exists(System.IO.Path.Combine(l_alias.PATH, l_name)))
                            {
                                l_StoredName = l_name;
                                break;
                            }
                            l_progressive++;
                        }
                    }
                    
                }

                //il file da salvare deve restare all'interno della cartella dell'alias
                if (l_alias.PATH.HasValue() & l_SaveFile && l_bytes != null
                    && !IsInsideFolder(l_alias.PATH, System.IO.Path.Combine(l_alias.PATH, l_StoredName)))
                    throw new MDBEndUserException("Nome del file non valido");

                //inizio eventuale transazione
                if (!l_transactionActive)
                    m_Application.db.BeginTransaction();

                //gestione chiave documental documento
                //la chiave viene formata da nome della tabella e chiave del record, se entrambi passati
                string l_docKey = "";
                // DocKey is "table!record" only when both parts are given, e.g. "pratica" and "12"
                // give "pratica!12"; otherwise it stays an empty string, as for shared documents
                // with no record.
                if (p_model.tableName.HasValue() && p_model.recordKey.HasValue())
                    l_docKey = p_model.tableName + "!" + p_model.recordKey;

                //crazione documento
                MDB_Documents l_doc = new MDB_Documents(m_Application);
                // The row keeps the key both as DOC_KEY and split into table_name and key_value,
                // matching how CopyDocumentsAsync splits the key on '!'.
                l_doc.DOC_KEY = l_docKey;
                l_doc.ALIAS_ID = l_alias.ID;
                l_doc.ORIGINAL_NAME = p_model.fileName;
                // Null, empty or the literal text "null" in any casing is stored as a database
                // null for description and for notes below.
                l_doc.DESCRIPTION = string.IsNullOrEmpty(p_model.description) || p_model.description.ToLower().Equals("null") ? null : p_model.description;
                l_doc.NOTES = string.IsNullOrEmpty(p_model.notes) || p_model.notes.ToLower().Equals("null") ? null : p_model.notes;
                l_doc.STORED_NAME = l_StoredName;
                l_doc.TYPE_ID = p_model.type;
                l_doc.CREATOR_ID = m_Application.CurrentUser.ID;
                l_doc.internal_use = p_model.internalUse;
                l_doc.table_name = p_model.tableName;
                l_doc.key_value = p_model.recordKey;

                // The document row is saved first so that its ID exists before the category links
                // are built from it.
                if (p_sync)
                    l_doc.Save_ToDB();
                else
                    await l_doc.Save_ToDBAsync();

                // Category links are added in one bulk insert, one row per requested category id.
                if (p_model.categories != null && p_model.categories.Any())
                {
                    MDB_DBClassList<MDBDocumentCategoriesDocuments> l_cats = new MDB_DBClassList<MDBDocumentCategoriesDocuments>(this.m_Application);
                    foreach (int cat in p_model.categories)
                    {
                        // Duplicated ids in the request produce duplicated link rows, since
                        // nothing here removes them.
                        l_cats.Add(new MDBDocumentCategoriesDocuments { DOCUMENT_ID = l_doc.ID, CATEGORY_ID = cat });
                    }

                    if (p_sync)
                        l_cats.BulkInsert();
                    else
                        await l_cats.BulkInsertAsync();
                }


                //salvataggio file su file system
                if (l_alias.PATH.HasValue() & l_SaveFile && l_bytes != null)
                {
                    // Written only when the alias has a PATH, the file is not an already stored
                    // hash duplicate, and there are bytes; missing subfolders, such as the three
                    // hash levels, are created first.
                    string l_path = System.IO.Path.Combine(l_alias.PATH, l_StoredName);
                    // CreateDirectory does nothing when the folder already exists, so repeated
                    // hash prefixes need no check.
                    Directory.CreateDirectory(new FileInfo(l_path).DirectoryName);
                    File.WriteAllBytes(l_path, l_bytes);
                }

                //commit eventuale della transazione
                if (!l_transactionActive)
                    m_Application.db.CommitTransaction();

                // Returns the saved document object, whose ID callers such as SaveDocument read.
                return l_doc;
            }
            catch
            {
                // Same transaction ownership as in CopyDocumentsAsync: roll back only when begun
                // here, then rethrow.
                if (!l_transactionActive)
                    m_Application.db.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Tells whether a path, once resolved, lies under a base folder; used before writing so
        /// that a stored name containing ".." cannot place the file outside the alias folder.
        /// </summary>
        private static bool IsInsideFolder(string p_baseFolder, string p_path)
        {
            // The base is normalized to end with exactly one separator, e.g. "C:\docs" or
            // "C:\docs\" both become "C:\docs\", so "C:\docs2\x" does not pass as a prefix match.
            string l_base = Path.GetFullPath(p_baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string l_full = Path.GetFullPath(p_path);
            // Comparison ignores case; e.g. "C:\docs\..\x" resolves to "C:\x", which does not
            // start with "C:\docs\" and returns false.
            return l_full.StartsWith(l_base, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trasforma un alias in stielle hash
        /// </summary>
        /// <param name="p_aliasID">ID Alias</param>
        /// <param name="path">Percorso finale archivio con struttura a hash</param>
        /// <param name="p_logSqlPath">[Opzionale]opzionale, se indicato viene generato file di log</param>
        /// <returns></returns>
        public async Task<List<string>> ConvertAliasToHashAsync(int p_aliasID, string path, string p_logSqlPath)
        {
            // First throws when no alias has the given id; an alias already using the hash layout
            // returns null instead of an error list.
            DBClasses.documents.MDBDocumentAlias l_alias = this.Aliases.First(p => p.ID == p_aliasID);

            if (l_alias.hash_structure)
            {
                Console.WriteLine($"Alias {p_aliasID} già impostato con hash_structure=true");
                return null;
            }

            // Only ID, STORED_NAME and ORIGINAL_NAME are loaded, since nothing else is needed to
            // rename and move the files.
            MDB_DBClassList<MDB_Documents> l_docs = new MDB_DBClassList<MDB_Documents>(this.m_Application);

            await l_docs.Load_FromDBAsync(new Load_FromDB_Params
            {
                Filtro = $"{m_Application.Vn("ALIAS_ID")}={p_aliasID}",
                Campi = "ID,STORED_NAME,ORIGINAL_NAME"
            });

            // Adds the stored_name_bak_hash column once, which the updates below fill with the
            // name each row had before conversion.
            if (!m_Application.db.ColumnExist("$$DOCCAT_DOCUMENTS", "stored_name_bak_hash"))
            {
                // SQL Server receives nvarchar(max) and any other provider receives text.
                if (m_Application.db.DbProvider == EDbProvider.MSSqlServer)
                    m_Application.db.ExecuteCommand($"alter table {m_Application.Vn("$$DOCCAT_DOCUMENTS")} add stored_name_bak_hash nvarchar(max)");//note che postgresql tronca a max 1gb
                else
                    m_Application.db.ExecuteCommand($"alter table {m_Application.Vn("$$DOCCAT_DOCUMENTS")} add stored_name_bak_hash text");
            }



            // l_sql collects update statements for batch execution and l_errori collects one
            // message per failed document; that list is the return value.
            List<string> l_sql = new List<string>();
            List<string> l_errori = new List<string>();
            var l_count = 0;
            var l_fileNonEsistenti = 0;
            // Each document is handled on its own: a failure is recorded in l_errori and the loop
            // moves on to the next row.
            foreach (MDB_Documents d in l_docs)
            {
                try
                {
                    // The old location is the current alias PATH joined with the stored name.
                    string l_path = System.IO.Path.Combine(l_alias.PATH, d.STORED_NAME);
                    if(!File.Exists(l_path))
                    {
                        // A missing file is not moved; its row only gets a note appended so it can
                        // be found later, and it does not count as an error.
                        l_fileNonEsistenti++;
                        //per non perdere traccia di questi file esistenti, segno nelle note del documeto che il file non esiste
                        l_sql.Add(
                            $"update {m_Application.Vn("$$DOCCAT_DOCUMENTS")} set {m_Application.Vn("NOTES")} = concat({m_Application.Vn("NOTES")},' - documento non esistente su fs') where {m_Application.Vn("ID")} = {d.ID}"
                        );
                        continue;//se il file non esiste non gestisco nessuno spostamento
                    }

                    // The whole file is read to hash it, with the same SHA-1 hex scheme as
                    // CreateDocumentAsync so both produce the same layout.
                    var bytes = System.IO.File.ReadAllBytes(l_path);
                    string l_hash = null;
                    using (var md5 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                    {
                        l_hash = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "");
                    }

                    //converto il nome originale nel nome stored da salvare e costruisco il path
                    string l_StoredName = System.IO.Path.Combine(
                                        l_hash.Substring(0, 1),
                                        l_hash.Substring(1, 1),
                                        l_hash.Substring(2, 1),
                                        $"{l_hash}.{MDBUtilities.GetExtensionFromFileName(d.ORIGINAL_NAME)}"
                        );

                    // E.g. a hash starting "3F9C" and original name "a.pdf" gives
                    // "3\F\9\3F9C....pdf" under the new root passed in path.
                    string l_newPath = System.IO.Path.Combine(path, l_StoredName);

                    //se il file non esiste nella nuova posizione -> lo sposto
                    if (!File.Exists(l_newPath))
                    {
                        // A file not yet at the target is moved there, creating the three prefix
                        // folders as needed.
                        Directory.CreateDirectory(new FileInfo(l_newPath).DirectoryName);
                        File.Move(l_path, l_newPath);
                    }
                    else//se nella nuova posizione esiste già un file con lo stesso nome -> elimino il file
                    {
                        // When identical content already sits at the target, the old copy is
                        // deleted and the row is pointed at the existing file.
                        File.Delete(l_path);
                    }

                    //aggiorno i record in tabella
                    l_sql.Add(
                        $@"update {m_Application.Vn("$$DOCCAT_DOCUMENTS")} set 
								{m_Application.Vn("STORED_NAME")} = {m_Application.Vv(l_StoredName)},
								stored_name_bak_hash = {m_Application.Vn("STORED_NAME")}
								where {m_Application.Vn("ID")} = {d.ID}"
                    );
                }
                catch (Exception ex)
                {
                    // Any failure for this document, whether reading, moving or deleting, becomes
                    // one entry holding its ID and the exception text.
                    l_errori.Add($" ID {d.ID} -> {ex.ToString()}");
                }

                // Progress is printed every 200 documents, e.g. at 200, 400, 600.
                if (++l_count % 200 == 0)//sblocco UI ad ogni 200 record
                    Console.WriteLine($"Conversione documenti {l_count}/{l_docs.Count}");

                //se ho concatenato 5000 sql li eseguo
                if (l_sql.Count == 5000)
                {
                    // When a log folder is given, each batch is written to a .sql file named after
                    // the database and the current time to the second.
                    if (p_logSqlPath.HasValue())
                        File.WriteAllLines(System.IO.Path.Combine(p_logSqlPath,m_Application.db.DataBase + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".sql"), l_sql);

                    // Runs the batch, passing 200 along with it and printing progress through the
                    // callback, then clears the list and the console.
                    await m_Application.db.ExecuteBulkCommandAsync(l_sql, 200, (p_progress, p_tot, p_sqlPartExecuted) =>
                    {
                        // Integer percentage, e.g. progress 37 of 200 prints 18%.
                        Console.WriteLine($"Aggiornamento doccat {p_progress}/{p_tot} - {(p_progress * 100) / p_tot}%");
                    }
                    );

                    // At most one statement is added per document and the count is checked after
                    // every one, so batches hold exactly 5000 statements and the remainder runs
                    // after the loop.
                    l_sql.Clear();
                    Console.Clear();
                }
            }

            Console.WriteLine($"{l_fileNonEsistenti} File non esistenti su FS");

            // The final partial batch is logged and executed the same way, even when it is empty.
            if (p_logSqlPath.HasValue())
                File.WriteAllLines(System.IO.Path.Combine(p_logSqlPath, m_Application.db.DataBase + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".sql"), l_sql);

            // Updates for documents after the last full batch of 5000 are only applied here.
            await m_Application.db.ExecuteBulkCommandAsync(l_sql, 200, (p_progress, p_tot, p_sqlPartExecuted) => 
            {
                Console.WriteLine($"Aggiornamento doccat {p_progress}/{p_tot} - {(p_progress * 100) / p_tot}%");
            }
            );

            // The alias is switched to the new root and hash layout only when no document failed;
            // with any error it keeps its old PATH while the converted rows already point to hash
            // names.
            if (!l_errori.Any())
            {
                l_alias.PATH = path;
                l_alias.hash_structure = true;
                await l_alias.Save_ToDBAsync();
            }
            return l_errori;
        }

        /// <summary>
        /// Converte tutti i sistemi di una tabella specifica e li salva su alias
        /// </summary>
        /// <param name="p_aliasID"></param>
        /// <param name="table_name"></param>
        /// <param name="keyDebug">Per debug su chiave specifica</param>
        /// <returns></returns>
        public async Task<List<string>> ConvertTableToHashAsync(int p_aliasID, string table_name, string keyDebug = null)
        {
            // Imports files referenced by rows of movimenti_contabili or pratica into the catalog,
            // batch by batch, through CreateDocumentAsync, and returns one error message per
            // failed row.
            List<string> l_errori = new List<string>();

            List<string> l_fileNonEsistenti = new List<string>();

            var l_count = 0;
            var l_tot = 0;

            StringBuilder sb = new StringBuilder();
            // Counts rows that have both path_file and nome_file, have no catalog document for
            // their key yet and are not flagged as missing; the count is used only for progress
            // messages.
            switch (table_name.ToLower())
            {
                case "movimenti_contabili":
                    // Adds the file_non_esistente flag column when absent; rows flagged with it
                    // are left out of later batches.
                    if (!m_Application.db.ColumnExist("movimenti_contabili", "file_non_esistente"))
                        await m_Application.db.ExecuteCommandAsync("alter table movimenti_contabili add file_non_esistente bit");

                    sb.Clear();
                    sb.AppendLine("select count(1) from (select id_fattura_emessa as id, path_file, nome_file from movimenti_contabili");
                    sb.AppendLine("left join [$$DOCCAT_DOCUMENTS] on [$$DOCCAT_DOCUMENTS].table_name = 'movimenti_contabili' and key_value = id_fattura_emessa");
                    sb.AppendLine("where path_file is not null and nome_file is not null and [$$DOCCAT_DOCUMENTS].ID is null and isnull(movimenti_contabili.file_non_esistente,0) = 0)q");
                    break;
                case "pratica":
                    if (!m_Application.db.ColumnExist("pratica", "file_non_esistente"))
                        await m_Application.db.ExecuteCommandAsync("alter table pratica add file_non_esistente bit");

                    sb.Clear();
                    sb.AppendLine("select count(1) from (select id_pratica as id, path_file, nome_file from pratica ");
                    sb.AppendLine("left join [$$DOCCAT_DOCUMENTS] on [$$DOCCAT_DOCUMENTS].table_name = 'pratica' and key_value = id_pratica");
                    sb.AppendLine("where path_file is not null and nome_file is not null and [$$DOCCAT_DOCUMENTS].ID is null and isnull(pratica.file_non_esistente,0) = 0)q");

                    break;
            }
            
            // Reads the single count value computed by the query built above.
            l_tot =  await m_Application.db.GetDataSingleAsync<int>(sb.ToString());

            Console.WriteLine($"{l_tot} files da elaborare su tabella {table_name}");

            // Each pass selects up to 20000 rows still lacking a document; imported rows gain one
            // and missing files are flagged, so both drop out of the next pass and the loop ends
            // when a pass returns nothing.
            while (true)
            {
                // Any table name other than the two handled returns the still-empty error list
                // here.
                switch (table_name.ToLower())
                {
                    case "movimenti_contabili":
                        sb.Clear();
                        sb.AppendLine("select top 20000 id_fattura_emessa as id, path_file, nome_file from movimenti_contabili");
                        sb.AppendLine("left join [$$DOCCAT_DOCUMENTS] on [$$DOCCAT_DOCUMENTS].table_name = 'movimenti_contabili' and key_value = id_fattura_emessa");
                        sb.AppendLine("where path_file is not null and nome_file is not null and [$$DOCCAT_DOCUMENTS].ID is null and isnull(movimenti_contabili.file_non_esistente,0) = 0");
                        break;
                    case "pratica":
                        sb.Clear();
                        sb.AppendLine("select top 20000 id_pratica as id, path_file, nome_file from pratica ");
                        sb.AppendLine("left join [$$DOCCAT_DOCUMENTS] on [$$DOCCAT_DOCUMENTS].table_name = 'pratica' and key_value = id_pratica");
                        sb.AppendLine("where path_file is not null and nome_file is not null and [$$DOCCAT_DOCUMENTS].ID is null and isnull(pratica.file_non_esistente,0) = 0");

                        break;
                    default:
                        return l_errori;
                }

                // Each row carries the record id, the folder and the file name.
                var l_files = await m_Application.db.GetDataAsync<fileData>(sb.ToString());
                if (keyDebug.HasValue())
                {
                    if (l_files.Any(p => p.id == keyDebug)) { Console.WriteLine($"Debug -> Pacchetto contiene il file di debug"); }
                }

                // An empty batch ends the loop; in debug mode a message is printed first.
                if (l_files.Count() == 0)
                {
                    if (!keyDebug.HasValue()) break;
                    else { Console.WriteLine($"Debug -> Nessun file da elaborare"); break; }
                }


                foreach (fileData file in l_files)
                {
                    bool l_debug = false;
                    // With keyDebug matching this row's id, extra console messages are printed and
                    // some steps wait for Enter.
                    if (file.id == keyDebug)
                    {
                        Console.WriteLine($"Debug -> Inizio gestione file debug");
                        l_debug = true;
                    }

                    bool l_isFtp = false;
                    // Paths containing "ftp:" are accepted only for one known server prefix, which
                    // is rewritten to a network share path with backslashes; any other FTP source
                    // throws.
                    if (file.path_file.ToLower().Contains("ftp:"))
                    {
                        l_isFtp = true;
                        if (file.path_file.ToLower().Contains(@"ftp://files.example/"))
                        {
                            // The whole path is lower-cased during the rewrite, not only the
                            // prefix.
                            file.path_file = file.path_file.ToLower().Replace(@"ftp://files.example/",@"\\files.example\archive\").Replace("/","\\");
                        }
                        else
                        {
                            if (l_debug) { Console.WriteLine($"Debug -> sorgente ftp non riconosciuta"); }
                            // This throw is outside the try below, so it ends the whole import
                            // instead of being recorded in l_errori.
                            throw new Exception($"sorgente ftp non riconosciuta: {file.path_file}");
                        }
                    }

                    try
                    {

                        // The full source path is the stored folder joined with the stored file
                        // name.
                        string l_fullPath = System.IO.Path.Combine(file.path_file, file.nome_file);
                        if (!File.Exists(l_fullPath))
                        {
                            if (l_debug) { Console.WriteLine($"Debug -> file non presente {l_fullPath}"); Console.ReadLine();  }

                            // A missing source file flags its row with file_non_esistente = 1 so
                            // later batches skip it, and its id is recorded.
                            switch (table_name.ToLower())
                            {
                                case "movimenti_contabili":
                                    await m_Application.db.ExecuteCommandAsync($"update movimenti_contabili set file_non_esistente = 1 where id_fattura_emessa = {m_Application.Vv(file.id)}");
                                    break;
                                case "pratica":
                                    await m_Application.db.ExecuteCommandAsync($"update pratica set file_non_esistente = 1 where id_pratica = {m_Application.Vv(file.id)}");
                                    break;
                            }

                            // Missing files are collected only for the count printed at the end,
                            // not returned as errors.
                            l_fileNonEsistenti.Add(file.id);

                            if (++l_count % 50 == 0) //per sbloccare la UI
                                Console.WriteLine($"Conversione documenti {l_count}/{l_tot}");


                            // The progress counter was already advanced for this row, so skipping
                            // the rest of the body does not lose a step.
                            continue;//se il file non esiste non gestisco nessuno spostamento
                        }

                        // Bytes are handed over directly as fileContentByte, so
                        // CreateDocumentAsync skips the Base64 step.
                        var l_bytes = System.IO.File.ReadAllBytes(l_fullPath);

                        // Type 1 is used for every imported file, and the catalog key is built
                        // from the table name and the record id.
                        await this.CreateDocumentAsync(new CreateDocumentApiModel
                        {
                            tableName = table_name,
                            recordKey = file.id,
                            type = 1,
                            aliasId = p_aliasID,
                            fileName = file.nome_file,
                            fileContentByte = l_bytes
                        });

                        // The source is deleted only for non-FTP paths and only when a fresh read
                        // of the file still has the same length as the bytes just stored.
                        if (!l_isFtp && File.ReadAllBytes(l_fullPath).Length == l_bytes.Length)//effettuo la cancellazione solo nel caso di file di rete
                            System.IO.File.Delete(l_fullPath);
                    }
                    catch (Exception ex)
                    {
                        // A failed row is recorded with its id and full exception text; the batch
                        // continues with the next row.
                        l_errori.Add($" ID {file.id} -> {ex.ToString()}");
                        if (l_debug) { Console.WriteLine($"Debug -> error: {ex.ToStringWithData()}"); Console.ReadLine(); }
                    }

                    // Progress is printed every 50 rows, counting imported and failed rows.
                    if (++l_count % 50 == 0)//sblocco UI ad ogni 50 record
                        Console.WriteLine($"Conversione documenti {l_count}/{l_tot}");

                }


            }

            // Prints how many source files were missing; their ids are not returned.
            if (l_fileNonEsistenti.Any())
            {
                Console.WriteLine($"File non presenti a FS: {l_fileNonEsistenti.Count}");
            }


            return l_errori;
        }

        /// <summary>
        /// Restituisce i documenti di un record informativo
        /// </summary>
        /// <param name="id">Id documento</param>
        /// <param name="get_thumbnails">gestisci thumbnail</param>
        /// <param name="width">Larghezza immagine</param>
        /// <param name="height">altezza immagine</param>
        /// <returns></returns>
        public RowDocuments_Res GetRowDocuments(int id, bool get_thumbnails, int width = 200, int height = 200)
        {
            // Loads the documents for this id and shapes them with CreateObjectRowDocument.
            MDBDocuments l_Docs = new MDBDocuments(this.m_Application, id);

            return CreateObjectRowDocument(l_Docs, get_thumbnails, width, height);
        }

        /// <summary>
        /// Restituisce i documenti in base a estrazione di tabella e chiave primaria
        /// </summary>
        /// <param name="p_tableName">Nome Tabella</param>
        /// <param name="p_recordKey">Valore chiave</param>
        /// <param name="p_get_thumbnails">gestisci thumbnails</param>
        /// <param name="p_width">Larghezza immagine</param>
        /// <param name="p_height">Altezza immagine</param>
        /// <returns></returns>
        public RowDocuments_Res GetRowDocuments(string p_tableName, string p_recordKey, bool p_get_thumbnails, int p_width = 200, int p_height = 200)
        {
            // The document list comes from the table's data provider for the given record key.
            MDBDocuments l_Docs = this.m_Application.GetTable(p_tableName, false).DataProvider.GetRowDocuments(p_recordKey);

            return this.CreateObjectRowDocument(l_Docs, p_get_thumbnails, p_width, p_height);
        }

        /// <summary>
        /// Returns only documents the current user may see or edit through category authorities,
        /// plus documents with no category at all.
        /// </summary>
        public RowDocuments_Res GetAuthorizedRowDocuments(string p_tableName, string p_recordKey, bool p_get_thumbnails, int p_width = 200, int p_height = 200)
        {
            MDBDocuments l_docsAccessible = new MDBDocuments();

            // The ids of the current user's groups, matched against each authority's UserGroup
            // below.
            var l_groupsID = this.m_Application.CurrentUser.GetGroups().Select(g => g.ID);

            var l_allAuth = this.m_Application.DocumentCatalog.Authorities;

            string l_database = null;
            // A name like "db.table" is split into database and table; a name without a dot keeps
            // l_database null.
            if (p_tableName.Contains("."))
            {
                l_database = p_tableName.Split('.').FirstOrDefault();
                p_tableName = p_tableName.Split('.').Skip(1).FirstOrDefault();
            }

            // Only documents that have an alias whose TYPE is "MDBW" are considered.
            var l_docs = this.m_Application.GetTable(p_tableName, l_database, false).DataProvider.GetRowDocuments(p_recordKey).Where(d => d.Alias != null && d.Alias.TYPE == "MDBW");
            foreach (MDBDocument l_doc in l_docs)
            {
                var l_state_edit = ESecurityState.Denied;
                var l_state_view = ESecurityState.Denied;

                // Matches authorities whose category is one of the document's categories and whose
                // group is one of the user's groups; entries with a null group or category are
                // skipped.
                var l_documentAuth = l_allAuth.Where(a =>
                                            a.UserGroup != null
                                            && a.Category != null
                                            && l_doc.Categories.Select(t => t.ID).Contains(a.Category.ID)
                                            && l_groupsID.Contains(a.UserGroup.ID)
                                        );

                // With no match both states stay Denied; otherwise the highest enum value among
                // the matches is taken for edit and for view separately.
                if (l_documentAuth.Count() > 0)
                {
                    l_state_edit = l_documentAuth.Max(t => t.Edit);
                    l_state_view = l_documentAuth.Max(t => t.View);
                }


                // Either state being Allowed is enough, and a document with no categories is
                // always included.
                if (l_state_edit == ESecurityState.Allowed || l_state_view == ESecurityState.Allowed || l_doc.Categories.Count == 0)
                    l_docsAccessible.Add(l_doc);


            }

            return CreateObjectRowDocument(l_docsAccessible, p_get_thumbnails, p_width, p_height);
        }



        /// <summary>
        /// Gathers documents for several record keys of one table and shapes them into a single
        /// result.
        /// </summary>
        public RowDocuments_Res GetRowDocuments(string p_tableName, List<string> p_recordKeys, bool p_get_thumbnails, string p_schema, int p_width = 200, int p_height = 200)
        {

            MDBTableDataProvider l_provider;

            // An empty schema uses the plain table lookup; otherwise the schema is passed to
            // GetTable as well.
            if (string.IsNullOrEmpty(p_schema))
            {
                l_provider = this.m_Application.GetTable(p_tableName, false).DataProvider;
            }
            else
            {
                l_provider = this.m_Application.GetTable(p_tableName, p_schema, false).DataProvider;
            }

            MDBDocuments l_Docs = new MDBDocuments();
            // Documents are appended in key order; a document returned for two keys appears twice.
            foreach (string l_key in p_recordKeys)
            {
                foreach (MDBDocument l_row in l_provider.GetRowDocuments(l_key))
                {
                    l_Docs.Add(l_row);
                }
            }

            return CreateObjectRowDocument(l_Docs, p_get_thumbnails, p_width, p_height);
        }


        /// <summary>
        /// Turns documents into RowDocument entries of a Success response; thumbnails are added
        /// only when asked for and only for images.
        /// </summary>
        public RowDocuments_Res CreateObjectRowDocument(MDBDocuments p_docs, bool p_get_thumbnails, int p_width, int p_height)
        {
            RowDocuments_Res l_RetObj = new RowDocuments_Res() { Code = ResponseValue.Success, Message = "OK" };

            foreach (MDBDocument l_Doc in p_docs)
            {
                string creatorName = "";
                // Any exception while reading the creator, such as a missing user, falls back to
                // the name "Sconosciuto" instead of failing the whole list.
                try
                {
                    creatorName = l_Doc.Creator.Name;
                }
                catch { creatorName = "Sconosciuto"; }
                RowDocument l_RowDoc = new RowDocument()
                {
                    Id = l_Doc.ID,
                    FileName = l_Doc.OriginalName,
                    TypeID = l_Doc.Type.ID,
                    Notes = l_Doc.Notes,
                    Categories = l_Doc.Categories.Select(p => p.ID).ToList(),
                    IsImage = l_Doc.IsImage,
                    CreationTime = l_Doc.CreationTime,
                    CreatorName = creatorName,
                    RecordKey = l_Doc.RecordKey,
                    Description = l_Doc.Description
                };

                // The full path is resolved for every document, even when no thumbnail is built.
                string l_path = l_Doc.GetFullPath();

                // Thumbnails come from GetBase64Image with its default 800-pixel limit; a null
                // result leaves ThumbContent empty.
                if (p_get_thumbnails && l_Doc.IsImage)
                {
                    l_RowDoc.ThumbContent = GetBase64Image(l_path);
                }

                l_RetObj.Documents.Add(l_RowDoc);
            }
            return l_RetObj;
        }
        /// <summary>
        /// Recupera i documenti in base a nome tabella, chiave primaria e chiavi secondarie del documenti
        /// </summary>
        /// <param name="table_name">Nome Tabella</param>
        /// <param name="key_values">Chiavi del documenti</param>
        /// <returns></returns>
        public async Task<IEnumerable<FilePathDocument>> GetDocumentsWithListKeysAsync(string table_name, List<string> key_values)
        {
            // Joins each document with its alias to return folder, stored name, original name,
            // description, TYPE_ID as category, and key_value, for the given table and a list of
            // keys.
            string l_sql = $@"select alias.{m_Application.Vn("PATH")} as path, {m_Application.Vn("STORED_NAME")} as filename, {m_Application.Vn("ORIGINAL_NAME")} as original_name,
			 {m_Application.Vn("DESCRIPTION")} as description, {m_Application.Vn("TYPE_ID")} as category, {m_Application.Vn("key_value")}
			from {m_Application.Vn("$$DOCCAT_DOCUMENTS")} doc
			join {m_Application.Vn("$$DOCCAT_DOCUMENT_ALIASES")} alias on doc.{m_Application.Vn("ALIAS_ID")} = alias.{m_Application.Vn("ID")}
			where {m_Application.Vn("table_name")} = {m_Application.Vv(table_name)} and {m_Application.Vn("key_value")} in ({m_Application.ValidateValueList(key_values)})";
            return await m_Application.db.GetDataAsync<FilePathDocument>(l_sql);
        }
        /// <summary>
        /// recupera tabelle e classi derivate dal documental
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<ClassWithTables>> GetTablesAndClassesAsync()
        {
            // Lists each table that has documents, with its code and description from $$Lista when
            // present, falling back to an empty code and to the table name as description.
            string l_sql = $@"select distinct coalesce(l.{m_Application.Vn("CodificaElemento")}, '') as code, coalesce(l.{m_Application.Vn("Descrizione")}, dd.table_name) as descrizione, dd.table_name 
			from {m_Application.Vn("$$DOCCAT_DOCUMENTS")} dd
			left join {m_Application.Vn("$$Lista")} l on l.{m_Application.Vn("NomeTabella")} = dd.table_name
			where dd.table_name is not null";
            return await m_Application.DbProvider.GetDataAsync<ClassWithTables>(l_sql.ToString());
        }
        /// <summary>
        /// Recupera i documenti e li ritorna fixati della rotazione
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public async Task<List<ImageRotated_Res>> GetDocumentByteRotatedAsync(int[] ids)
        {
            StringBuilder sb = new StringBuilder();

            // Builds the full path by joining the alias PATH and the stored name with a backslash
            // in SQL.
            sb.AppendFormatNewLine($"SELECT concat({m_Application.Vn("PATH")},'\\',{m_Application.Vn("STORED_NAME")}) as fullpath,{m_Application.Vn("$$DOCCAT_DOCUMENTS")}.{m_Application.Vn("ID")} FROM {m_Application.Vn("$$DOCCAT_DOCUMENTS")} ");
            sb.AppendFormatNewLine($" inner join {m_Application.Vn("$$DOCCAT_DOCUMENT_ALIASES")} on {m_Application.Vn("$$DOCCAT_DOCUMENT_ALIASES")}.{m_Application.Vn("ID")}={m_Application.Vn("$$DOCCAT_DOCUMENTS")}.{m_Application.Vn("ALIAS_ID")}");
            sb.AppendFormatNewLine($" where {m_Application.Vn("$$DOCCAT_DOCUMENTS")}.{m_Application.Vn("ID")} in({string.Join(",", ids.Select(a => m_Application.Vv(a)))})");

            var l_utilities = await m_Application.DbProvider.GetDataAsync<ImageRotated_Res>(sb.ToString());

            // Each returned row then gets its image re-encoded through GetBase64Image; rows that
            // are not images get null.
            List<ImageRotated_Res> l_ret = l_utilities.ToList();

            foreach (var td in l_ret)
            {
                td.base64rotated = GetBase64Image(td.fullpath);
            }

            return l_ret;
        }
        /// <summary>
        /// Produces a Base64 image limited to p_max_dimension pixels per side (800 by default), or
        /// null when the file is missing, has another extension, or anything fails.
        /// </summary>
        public string GetBase64Image(string path, float? p_max_dimension = null)
        {
            try
            {
                // The limit applies to the longer side in effect, since the smaller of the two
                // ratios is used below.
                float l_maxDimension = p_max_dimension.HasValue ? p_max_dimension.Value : 800;
                List<string> extList = new List<string> { ".jpg", ".jpeg" , ".png", ".bmp", ".gif", ".tiff" };
                // Missing files return null before any decoding.
                if (!File.Exists(path))
                {
                    return null;
                }

                // Only the six listed extensions, compared in lower case, are handled; anything
                // else returns null.
                if (!extList.Contains(Path.GetExtension(path).ToLower()))
                {
                    return null;
                }

                // GIFs are returned as their raw bytes, so they are neither rotated nor resized
                // and keep any animation.
                if (System.IO.Path.GetExtension(path).ToLower() == ".gif")
                    return Convert.ToBase64String(System.IO.File.ReadAllBytes(path));

                // Decoding happens in a using block so the file handle is released once the
                // thumbnail is encoded.
                using (System.Drawing.Image l_image = System.Drawing.Image.FromFile(path))
                {
                    if (l_image == null)
                    {
                        return null;
                    }
                    //ottimizzazione

                    imageRotated(l_image);

                    // E.g. 1600x1200 with limit 800 gives ratios 0.5 and 0.667; the smaller, 0.5,
                    // scales it to 800x600, while an image within the limit keeps ratio 1 and its
                    // size.
                    float l_RapportoLarghezza = (float)(l_image.Width > l_maxDimension ? l_maxDimension / l_image.Width : 1);
                    float l_RapportoAltezza = (float)(l_image.Height > l_maxDimension ? l_maxDimension / l_image.Height : 1);

                    // The same factor is used for both sides so the aspect ratio is kept.
                    float l_ScaledWidth = l_image.Width * Math.Min(l_RapportoLarghezza, l_RapportoAltezza);
                    float l_ScaledHeight = l_image.Height * Math.Min(l_RapportoLarghezza, l_RapportoAltezza);

                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        // The sizes are truncated to int when creating the bitmap, so a scaled
                        // 533.3 pixels becomes 533.
                        using (System.Drawing.Bitmap thumbnail = new System.Drawing.Bitmap((int)l_ScaledWidth, (int)l_ScaledHeight))
                        {
                            using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(thumbnail))
                            {
                                graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, (int)l_ScaledWidth, (int)l_ScaledHeight);

                                graphic.DrawImage(l_image, rectangle);

                                // Ottieni l'encoder per il formato JPEG
                                var encoder = GetEncoderByMimeType("image/jpeg");

                                // JPEG is used when an encoder for image/jpeg is installed;
                                // otherwise the original format of the loaded image is used.
                                if (encoder != null)
                                {
                                    // Salva l'immagine come JPEG
                                    thumbnail.Save(memoryStream, encoder, null);
                                }
                                else
                                {
                                    // Se l'encoder per JPEG non è disponibile, salva l'immagine come è stata caricata
                                    thumbnail.Save(memoryStream, l_image.RawFormat);
                                }

                                // Rewinding the stream does not change the result, because ToArray
                                // copies the whole buffer whatever the position.
                                memoryStream.Position = 0;
                                return Convert.ToBase64String(memoryStream.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a corrupt image, yields null instead of an exception.
                return null;
            }
        }
        /// <summary>
        /// Finds the first installed image encoder with this MIME type, or null.
        /// </summary>
        private static ImageCodecInfo GetEncoderByMimeType(string mimeType)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.MimeType == mimeType);
        }
        /// <summary>
        /// Same orientation and downscaling as GetBase64Image, but it returns raw bytes, always
        /// JPEG, and decodes GIFs too instead of passing them through.
        /// </summary>
        public byte[] GetByteImage(string path, float? p_maxDimension)
        {
            try
            {
                float l_maxDimension = p_maxDimension.HasValue ? p_maxDimension.Value : 800;
                List<string> extList = new List<string> { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tiff" };
                if (!File.Exists(path))
                {
                    return null;
                }

                if (!extList.Contains(Path.GetExtension(path).ToLower()))
                {
                    return null;
                }

                using (System.Drawing.Image l_image = System.Drawing.Image.FromFile(path))
                {
                    if (l_image == null)
                    {
                        return null;
                    }
                    //ottimizzazione

                    imageRotated(l_image);

                    float l_RapportoLarghezza = (float)(l_image.Width > l_maxDimension ? l_maxDimension / l_image.Width : 1);
                    float l_RapportoAltezza = (float)(l_image.Height > l_maxDimension ? l_maxDimension / l_image.Height : 1);

                    float l_ScaledWidth = l_image.Width * Math.Min(l_RapportoLarghezza, l_RapportoAltezza);
                    float l_ScaledHeight = l_image.Height * Math.Min(l_RapportoLarghezza, l_RapportoAltezza);

                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        using (System.Drawing.Bitmap thumbnail = new System.Drawing.Bitmap((int)l_ScaledWidth, (int)l_ScaledHeight))
                        {
                            using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(thumbnail))
                            {
                                graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, (int)l_ScaledWidth, (int)l_ScaledHeight);

                                graphic.DrawImage(l_image, rectangle);



                                // Saves as JPEG through the format constant, without looking up an
                                // encoder first.
                                thumbnail.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);

                                memoryStream.Position = 0;
                                return memoryStream.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Rotates the image in place according to property item 274 and returns the same instance;
        /// images without that property are returned unchanged.
        /// </summary>
        public System.Drawing.Image imageRotated(System.Drawing.Image image)
        {
            if (image.PropertyIdList.Contains(274))
            {
                var l_orient = image.GetPropertyItem(274);
                // The property must have Type 3 and Len 2 so its value can be read as one unsigned
                // 16-bit number.
                if (l_orient.Type == 3 && l_orient.Len == 2)
                {
                    ushort orientation = BitConverter.ToUInt16(image.GetPropertyItem(274).Value, 0);
                    // Value 8 rotates 270 degrees, 3 rotates 180 and 6 rotates 90; any other
                    // value, mirrored ones included, leaves the image as it is.
                    if (orientation == 8)
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    else if (orientation == 3)
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    else if (orientation == 6)
                        image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
            }
            // The caller's image object is the one modified, so callers may ignore the return
            // value.
            return image;
        }

        /// <summary>
        /// Recupera le categorie cliccabili dell'utente corrente
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Category_Res>> GetCategoryDocTotalAsync()
        {
            // Builds the list of shared-document categories the current user may see or edit, each
            // with its document count, sorted by name.
            var l_gruppi = await m_Application.CurrentUser.GetGroupsAsync();
            var l_lst_categories = m_Application.DocumentCatalog.Categories;
            var auth = m_Application.DocumentCatalog.Authorities;
            List<Category_Res> l_lst_cat_ret = new List<Category_Res>();
            var lst_gruppi = l_gruppi.Select(g => g.ID);
            StringBuilder sb = new StringBuilder();

            // Counts category links of documents with an empty or null DOC_KEY, joined to
            // authority rows of the user's groups whose PERMISSION_ID is 1 or 2.
            sb.AppendFormatNewLine($"SELECT count({m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}.id) num_doc,{m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}.{m_Application.Vn("CATEGORY_ID")} id_cat");
            sb.AppendFormatNewLine($"FROM {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}");
            sb.AppendFormatNewLine($"JOIN {m_Application.Vn("$$DOCCAT_DOCUMENTS")} on {m_Application.Vn("$$DOCCAT_DOCUMENTS")}.{m_Application.Vn("ID")}={m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}.{m_Application.Vn("DOCUMENT_ID")}");
            sb.AppendFormatNewLine($"JOIN {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")} on {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}.{m_Application.Vn("CATEGORY_ID")}={m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")}.{m_Application.Vn("CATEGORY_ID")} ");
            sb.AppendFormatNewLine($"and {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")}.{m_Application.Vn("GROUP_ID")} in ({string.Join(",", l_gruppi.Select(i => m_Application.Vv(i.ID)))}) and ( {m_Application.Vn("PERMISSION_ID")}=1 or {m_Application.Vn("PERMISSION_ID")}=2 )");
            // Only documents not bound to a record, with an empty or null key, are counted.
            sb.AppendFormatNewLine($"where {m_Application.Vn("DOC_KEY")}='' or {m_Application.Vn("DOC_KEY")} is null");
            sb.AppendFormatNewLine($"  group by {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")}.{m_Application.Vn("CATEGORY_ID")}");

            var l_lst_num_doc = await m_Application.DbProvider.GetDataAsync<Category_Res>(sb.ToString());

            sb = new StringBuilder();
            sb.AppendFormatNewLine($"select * from {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_CLASSES")}");
            // Category-to-class rows are read as dynamic objects, so Category_ID and NomeTabella
            // below are resolved at run time.
            var l_cat_class = await m_Application.DbProvider.GetDataAsync<dynamic>(sb.ToString());

            foreach (MDBDocumentCategory cat in l_lst_categories)
            {
                // Only categories having at least one class row whose NomeTabella is
                // "<shared_doc>" are considered.
                if (l_cat_class.Where(c => c.Category_ID == cat.ID && c.NomeTabella == "<shared_doc>").Count() >= 1
                    )
                {
                    var edit_permission = ESecurityState.Denied;
                    var view_permission = ESecurityState.Denied;

                    // Authorities are matched by category and by the user's groups; entries with a
                    // null category or group are ignored.
                    var l_Auth = auth.Where(a => a.Category != null && a.UserGroup != null && a.Category.ID == cat.ID && lst_gruppi.Contains(a.UserGroup.ID));
                    if (l_Auth.Any())
                    {
                        edit_permission = l_Auth.Max(t => t.Edit);
                        view_permission = l_Auth.Max(t => t.View);
                    }

                    // A category is returned unless both edit and view end up Denied.
                    if (!(edit_permission == ESecurityState.Denied && view_permission == ESecurityState.Denied))
                    {
                        // Category id 0 is never returned, even when permitted.
                        if (cat.ID != 0)
                        {
                            Category_Res res = new Category_Res();
                            res.nome = cat.Name;
                            res.parent_id = cat.Parent_ID;
                            res.edit = edit_permission;
                            res.id_cat = cat.ID;
                            res.view = view_permission;
                            // Categories without counted documents get the default 0 from
                            // FirstOrDefault.
                            res.num_doc = l_lst_num_doc.Where(a => a.id_cat == cat.ID).Select(a => a.num_doc).FirstOrDefault();
                            l_lst_cat_ret.Add(res);
                        }
                    }
                }
            }
            // Sorted by name; the sequence is returned lazily without being copied into a list.
            return l_lst_cat_ret.OrderBy(i => i.nome);
        }

        /// <summary>
        /// Recupera i documenti condivisi con le relative miniature
        /// </summary>
        /// <param name="p_app">Applicazione</param>
        /// <param name="model">Parametri di filtro e ordinamento</param>
        /// <returns></returns>
        public async Task<BaseQueryRespApiModel> GetDocumentAndThumbsAsync(MDBApplication p_app, Data_Req model)
        {
            // Returns a page of shared-category documents shaped by the request's filter and sort,
            // with thumbnails for images and categories parsed into lists.
            List<int> l_gruppi = (await m_Application.CurrentUser.GetGroupsAsync()).Select(g => g.ID).ToList();
            string l_gruppiList = string.Join(",", l_gruppi);

            StringBuilder sb = new StringBuilder();
            // The positional placeholders are the validated column names passed after the
            // template, e.g. {1} is ORIGINAL_NAME and {8} its FileName alias.
            sb.AppendFormat(@"SELECT  * 
							FROM ( 
								SELECT	d.{0}, 
										d.{1} AS {8},
										d.{2}, 
										d.{3} AS {9},
										d.{4},
										d.{5},
										d.{6}, 
										d.{7}, 
										c.{11} as serviceCode, 
										d.{12} as NomeTabella,  
										{1},", m_Application.Vn("DOC_KEY"), m_Application.Vn("ORIGINAL_NAME"), m_Application.Vn("TYPE_ID"), m_Application.Vn("ID"), m_Application.Vn("CREATOR_ID"), m_Application.Vn("CREATION_TIME"), m_Application.Vn("DESCRIPTION"), m_Application.Vn("NOTES"), m_Application.Vn("FileName"), m_Application.Vn("Id"), m_Application.Vn("creation_time_date"), m_Application.Vn("CODE"), m_Application.Vn("table_name"));
            // PostgreSQL needs CATEGORY_ID cast to text before string_agg; other providers
            // aggregate the value directly.
            if (m_Application.db.DbProvider == EDbProvider.PostgreSql)
            {
                sb.Append($"string_agg(dcd.{m_Application.Vn("CATEGORY_ID")}::text,',') as {m_Application.Vn("CATEGORY_ID")}");
            }
            else
            {
                sb.Append($"string_agg(dcd.{m_Application.Vn("CATEGORY_ID")},',') as {m_Application.Vn("CATEGORY_ID")}");
            }

            // The WHERE keeps only documents in categories whose gestione_auth is false, and the
            // GROUP BY folds the category links of each document into one row.
            sb.Append($@"FROM {m_Application.Vn("$$DOCCAT_DOCUMENTS")} AS d
				LEFT JOIN {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS")} dcd ON d.{m_Application.Vn("ID")} = dcd.{m_Application.Vn("DOCUMENT_ID")}
				LEFT JOIN {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES")} AS cat on cat.{m_Application.Vn("ID")} = dcd.{m_Application.Vn("CATEGORY_ID")} 
				LEFT JOIN {m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")} AS auth on 
					auth.{m_Application.Vn("CATEGORY_ID")} = cat.{m_Application.Vn("ID")} 
					and auth.{m_Application.Vn("GROUP_ID")} in ({l_gruppiList}) AND auth.{m_Application.Vn("PERMISSION_ID")} >= 1
				LEFT JOIN {m_Application.Vn("$$Lista")} AS l ON l.{m_Application.Vn("NomeTabella")} = d.table_name
				LEFT JOIN {m_Application.Vn("$$CATEGORIAELEMENTO")} AS c on c.{m_Application.Vn("CODE")} = left(l.{m_Application.Vn("CodificaElemento")}, 2)
				WHERE cat.{m_Application.Vn("gestione_auth")}= {m_Application.Vv(false)}
				group by	d.{m_Application.Vn("DOC_KEY")}, 
							d.{m_Application.Vn("ORIGINAL_NAME")},
							d.{m_Application.Vn("TYPE_ID")}, 
							d.{m_Application.Vn("ID")},
							d.{m_Application.Vn("CREATOR_ID")},
							d.{m_Application.Vn("CREATION_TIME")},
							d.{m_Application.Vn("DESCRIPTION")}, 
							d.{m_Application.Vn("NOTES")}, 
							c.{m_Application.Vn("CODE")},  
							d.{m_Application.Vn("table_name")},
							{m_Application.Vn("ORIGINAL_NAME")}
			) AS a ");

            // A filter written against creation_time_date is rewritten to CREATION_TIME, and date
            // parameters become seconds so they compare against the stored values.
            if (model.filter != null && model.filter != "")
            {
                model.filter = model.filter.Replace("creation_time_date", "CREATION_TIME");
                // Both DateTime values and strings that parse as dates are converted through
                // TimeConverter.DateToSeconds; other parameters pass through unchanged.
                model.filterParams = model.filterParams.Select(p =>
                {
                    if (p is DateTime dt)
                    {
                        return TimeConverter.DateToSeconds(dt);
                    }
                    else if (p is string dateString && DateTime.TryParse(dateString, out DateTime parsedDate))
                    {
                        return TimeConverter.DateToSeconds(parsedDate);
                    }
                    return p;
                }).ToList();
                sb.Append("where " + m_Application.handleFilter(model.filter, model.filterParams) + " ");
            }

            // Without sort info the query is sorted by id.
            if (!model.hasSort)
            {
                model.sortInfo = new List<SortInfo>() { new SortInfo() {
					selector = "id"
				}
                };
            }

            // Sort selectors get the same creation_time_date to CREATION_TIME rewrite as the
            // filter.
            foreach (var item in model.sortInfo)
            {
                item.selector = item.selector.Replace("creation_time_date", "CREATION_TIME");
            }
            // The query helper applies the request's paging, sorting and filter to the built SQL
            // and returns Data as a List of DocumentShared_Res, which the casts below rely on.
            var l_docs = await m_Application.db.GetCustomQueryRespAsync<DocumentShared_Res>(model, sb);
            var l_imgExts = new List<string> { "jpg", "jpeg", "png", "bmp", "gif", "tiff" };
            var l_imgRotated = new List<ImageRotated_Res>();
            // Thumbnails for the whole page are fetched in one call, only when the page has rows.
            if (l_docs.Total > 0 && ((List<DocumentShared_Res>)l_docs.Data).Any())
            {
                l_imgRotated = await GetDocumentByteRotatedAsync(((List<DocumentShared_Res>)l_docs.Data).Select(d => d.Id).ToArray());
            }
            foreach (DocumentShared_Res doc in (List<DocumentShared_Res>)l_docs.Data)
            {
                // A name counts as an image when it contains one of the extensions anywhere, e.g.
                // "bmp.txt" also matches; such rows get the rotated thumbnail of the same id.
                if (doc.FileName != null && l_imgExts.Any(t => doc.FileName.ToLower().Contains(t.ToLower())))
                {
                    doc.file_type = "img";
                    doc.IsImage = true;

                    doc.ThumbContent = l_imgRotated.Where(i => i.id == doc.Id).Select(i => i.base64rotated).FirstOrDefault();
                }
                else
                {
                    // Other names containing "http" are marked as links, and everything else as
                    // plain documents.
                    if (doc.ORIGINAL_NAME.Contains("http"))
                    {
                        doc.file_type = "link";
                    }
                    else
                    {
                        doc.file_type = "doc";
                    }

                    doc.IsImage = false;
                }

                // The comma-separated category string is parsed into ints, e.g. "3,7" adds 3 and
                // 7.
                if ((doc.CATEGORY_ID.HasValue() && doc.CATEGORY_ID.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Count() > 0))
                {
                    doc.Categories.AddRange(doc.CATEGORY_ID.Split(',').Select(s => int.Parse(s)).ToList());
                }

                // A creation_time of 0 leaves the date null; any other value is converted from
                // seconds.
                doc.creation_time_date = doc.creation_time == 0 ? null : TimeConverter.SecondsToDate(doc.creation_time);


            }

            return l_docs;
        }

        /// <summary>
        /// Recupera i documenti associati a un token di condivisione
        /// </summary>
        /// <param name="p_app">Applicazione</param>
        /// <param name="p_token">Token di condivisione</param>
        /// <returns></returns>
        public async Task<BaseQueryRespApiModel> GetDocumentByTokenAsync(MDBApplication p_app, string p_token)
        {
            // Loads the token row by its value, rejects it once expired, and records the time of
            // use before reading its documents.
            MDBDocumentToken l_token = new MDBDocumentToken(m_Application);
            await l_token.Load_FromDBFilterAsync($"TOKEN={m_Application.Vv(p_token)}");

            // Compares against the database's current time; a token expiring later stays valid.
            if (l_token.EXPIRACY_DATE < m_Application.db.Now)
                throw new MDBEndUserException("Link scaduto e non più valido");

            // The use time is saved on every successful call, so it holds the latest access.
            l_token.USED_DATE = m_Application.db.Now;

            await l_token.Save_ToDBAsync();
            MDB_DBClassList<MDBDocumentTokenDocuments> l_lst_token_doc = new MDB_DBClassList<MDBDocumentTokenDocuments>(m_Application);
            await l_lst_token_doc.Load_FromDBAsync(new Load_FromDB_Params { Filtro = $"ID_TOKEN={l_token.ID}" });


            Data_Req l_model = new Data_Req();
            // Document ids of the token become string filter parameters.
            List<string> l_documents = l_lst_token_doc.Select(t => t.DOCUMENT_ID.ToString()).ToList();
            // A token without documents gets the single id -1 so the filter below is never empty.
            if (!l_documents.Any())
                l_documents.Add("-1");
            l_model.filterParams.AddRange(l_documents);

            List<string> l_filters = new List<string>();
            // Builds one placeholder per id, e.g. two ids give "ID={0} or ID={1}".
            for (int i = 0; i < l_documents.Count(); i++)
            {
                l_filters.Add($"ID={{{i}}}");
            }

            l_model.filter = string.Join(" or ", l_filters);
            // The listing reuses GetDocumentAndThumbsAsync, so its shared-category restriction
            // also applies to token documents.
            var l_ret = await GetDocumentAndThumbsAsync(p_app, l_model);
            return l_ret;
        }

        /// <summary>
        /// Recupera i record dei documenti chiave determinata
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Task<IEnumerable<InsertDocument_Req>> GetDocumentsByKeyAsync(string key)
            => this.GetDocumentsByKeyAsync(key, false);

        /// <summary>
        /// Sync wrapper; with sync true the core reaches no await, so GetResult returns at once.
        /// </summary>
        public IEnumerable<InsertDocument_Req> GetDocumentsByKey(string key)
            => this.GetDocumentsByKeyAsync(key, true).GetAwaiter().GetResult();

        /// <summary>
        /// Returns id, original name as FileName, and the full path built from alias PATH and
        /// stored name for every document with the given DOC_KEY.
        /// </summary>
        private async Task<IEnumerable<InsertDocument_Req>> GetDocumentsByKeyAsync(string key, bool sync)
        {
            StringBuilder sb = new StringBuilder();
            // In this verbatim string the single backslash is the separator put between PATH and
            // STORED_NAME by CONCAT.
            sb.AppendFormatNewLine(@"SELECT d.{0}, d.{1} AS FileName, CONCAT(da.{2},'\',d.{3}) AS FullPath
									FROM {4} AS d
									JOIN {5} AS da ON d.{6} = da.{0}
									WHERE d.{7} = {8}",
                                    m_Application.Vn("ID"),
                                    m_Application.Vn("ORIGINAL_NAME"),
                                    m_Application.Vn("PATH"),
                                    m_Application.Vn("STORED_NAME"),
                                    m_Application.Vn("$$DOCCAT_DOCUMENTS"),
                                    m_Application.Vn("$$DOCCAT_DOCUMENT_ALIASES"),
                                    m_Application.Vn("ALIAS_ID"),
                                    m_Application.Vn("DOC_KEY"),
                                    m_Application.Vv(key));
            // The sync flag chooses between the blocking and the awaited query.
            if (sync)
                return this.m_Application.db.GetData<InsertDocument_Req>(sb.ToString());
            else
                return await this.m_Application.db.GetDataAsync<InsertDocument_Req>(sb.ToString());
        }

        /// <summary>
        /// Inserisce da modello un nuovo documento in catalogo
        /// </summary>
        /// <param name="p_req"></param>
        /// <returns></returns>
        public int SaveDocument(InsertDocument_Req p_req)
        {
            // Maps the insert request onto a creation model, defaulting the type to 1 when TypeID
            // is null; no aliasId is set, so the alias comes from the table.
            CreateDocumentApiModel p_doc = new CreateDocumentApiModel
            {
                tableName = p_req.TableName,
                recordKey = p_req.RecordKey,
                type = p_req.TypeID ?? 1,
                categories = p_req.Categories,
                notes = p_req.Notes,
                fileName = p_req.FileName,
                fileContent = p_req.FileContent,
                fileContentByte = p_req.FileContentByte
            };
            // Runs the sync CreateDocument and returns the new document's ID.
            return CreateDocument(p_doc).ID;


        }

        /// <summary>
        /// Copia il documento
        /// </summary>
        /// <param name="p_path">Path</param>
        /// <param name="p_original_name">Nome Originale</param>
        /// <param name="p_stored_name">Nome Memoria</param>
        /// <returns></returns>
        public string CopyFile(string p_path, string p_original_name, string p_stored_name)
        {
            // Copies a stored file to a new free name within p_path and returns that name; when
            // p_path names an existing file nothing is copied and an empty string is returned.
            try
            {
                string l_ret = "";

                if (!File.Exists(p_path))
                {
                    // The free name is computed against the default alias, by counting documents
                    // with the same original name.
                    l_ret = GetAvailableStoredName(p_original_name, m_Application.DocumentDefaultAlias.ID);

                    // Copies only when no file already has the new name, so an existing file is
                    // never overwritten.
                    if (!File.Exists(Path.Combine(p_path, l_ret)))
                    {
                        File.Copy(Path.Combine(p_path, p_stored_name), Path.Combine(p_path, l_ret));
                    }
                }

                return l_ret;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Controlla se una stringa è un link a un video
        /// </summary>		
        /// <returns></returns>
        public bool IsVideoLink(string path)
        {
            // Returns true for paths mentioning youtube or youtu.be, or a Google Drive address
            // that also contains "preview"; checks are case-sensitive substring matches.
            bool l_ret = false;
            //controllo se il path del documento è un URL o no
            string l_path = path;
            //Per youtube: se in path compare youtube
            if (path.Contains("youtube"))
            {
                l_ret = true;
            }
            else if (path.Contains("youtu.be"))
            {
                l_ret = true;
            }
            //Per drive bisogna avere un preview nel link
            else if (path.Contains("https://drive.google.com/") && path.Contains("preview"))
            {
                l_ret = true;
            }
            else
            {
                l_ret = false;
            }
            return l_ret;
        }

        /// <summary>
        /// Crea nuovo documento di tipo video sfruttando l'alias URL
        /// </summary>
        /// <param name="p_req">parametri di creazione</param>
        public async Task UploadAndCreateSharedVideoAsync(UploadAndCreateShared_Req p_req)
        {
            // Paths that are not video links are ignored without error and nothing is created.
            if (IsVideoLink(p_req.FileName))
            {
                //recupero l'alias corretto
                DBClasses.documents.MDBDocumentAlias l_alias = m_Application.DocumentCatalog.Aliases.Where(a => a.NAME == "URL").FirstOrDefault();
                // Aliases are matched by the exact name "URL"; without such an alias the upload
                // fails.
                if (l_alias == null)
                {
                    throw new Exception("Alias URL non impostato");
                }

                //recupero il tipo documento url
                int l_typeId = m_Application.DocumentCatalog.Types.GetByExtension("http").ID;

                // No tableName or recordKey is passed, so the document gets an empty DOC_KEY, and
                // with no bytes no file is written.
                await this.CreateDocumentAsync(new CreateDocumentApiModel
                {
                    aliasId = l_alias.ID,
                    categories = p_req.Categories,
                    fileName = p_req.FileName,
                    description = p_req.Description,
                    notes = p_req.Notes,
                    type = l_typeId
                });
            }
        }
        /// <summary>
        /// Crea un nuovo modello di documento associato alla tabella e all'alias passati come parametro
        /// </summary>
        /// <param name="sharedData"></param>
        /// <param name="allegati"></param>
        /// <returns></returns>
        public async Task CreateSharedRecordAsync(UploadAndCreate_Req sharedData, IEnumerable<FilePathDocument> allegati)
        {
            // Registers already stored files as documents of one record, all inside one
            // transaction that is owned by this method only when none was active.
            bool l_transactionActive = m_Application.db.TransactionActive;
            try
            {
                if (!l_transactionActive)
                    m_Application.db.BeginTransaction();

                MDB_DBClassList<MDB_Documents> l_docs = new MDB_DBClassList<MDB_Documents>(m_Application);
                foreach (FilePathDocument allegato in allegati)
                {
                    // Each attachment's alias is found by comparing its folder with alias PATH,
                    // ignoring case; attachments with no matching alias are skipped.
                    DBClasses.documents.MDBDocumentAlias l_alias = m_Application.DocumentCatalog.Aliases.FirstOrDefault(p => string.Equals(p.PATH, allegato.path, StringComparison.OrdinalIgnoreCase));
                    if (l_alias != null)
                    {
                        MDB_Documents l_doc = new MDB_Documents(m_Application)
                        {
                            DOC_KEY = sharedData.TableName + "!" + sharedData.RecordKey,
                            SHARED_FILE = false,
                            NETWORK_FILE = false,
                            TYPE_ID = 1,
                            ALIAS_ID = l_alias.ID,
                            ORIGINAL_NAME = allegato.original_name,
                            STORED_NAME = allegato.filename,
                            CREATOR_ID = m_Application.CurrentUser.ID,
                            MODIFIER_ID = 0,
                            SYNCRONIZER_ID = 0,
                            internal_use = false,
                            table_name = sharedData.TableName,
                            key_value = sharedData.RecordKey,
                            NOTES = sharedData.Notes
                        };
                        l_docs.Add(l_doc);
                    }
                }
                // All collected documents are saved together, and the loop below reads their IDs
                // after this save.
                if (l_docs.Any())
                {
                    await l_docs.SaveToDbAsync();
                }

                // Every registered document is linked to category 1.
                MDB_DBClassList<MDBDocumentCategoriesDocuments> l_cats = new MDB_DBClassList<MDBDocumentCategoriesDocuments>(m_Application);
                foreach (var l_doc in l_docs)
                {
                    l_cats.Add(new MDBDocumentCategoriesDocuments { DOCUMENT_ID = l_doc.ID, CATEGORY_ID = 1 });
                }

                // Runs even when the list is empty, as no check guards it.
                await l_cats.BulkInsertAsync();

                if (!l_transactionActive)
                    m_Application.db.CommitTransaction();
            }
            catch
            {
                if (!l_transactionActive)
                    m_Application.db.RollbackTransaction();
                throw;
            }
        }

        public async Task CheckFilesEmptyAsync()
        {
            // Flags each document's file as present (0), zero-length (1) or missing (2) in
            // file_empty, processing rows with no flag yet in batches of up to 50000.
            int l_count = await m_Application.db.GetDataSingleAsync<int>("select COUNT(1) from [$$DOCCAT_DOCUMENTS] ");
            int l_progress = 0;
            // Every processed row gets a non-null file_empty, so it drops out of the next batch
            // and the loop ends once none are left.
            while (true)
            {

                Console.Clear();

                StringBuilder sb = new StringBuilder();
                // The path joins alias PATH and stored name with a backslash, as in the other path
                // queries.
                sb.AppendLine("select top 50000 doc.id,CONCAT(al.PATH,'\\',stored_name) as path");
                sb.AppendLine("from [$$DOCCAT_DOCUMENTS] doc join [$$DOCCAT_DOCUMENT_ALIASES] al on al.ID = doc.ALIAS_ID");
                sb.AppendLine("where file_empty is null");

                var l_docs = await m_Application.db.GetDataAsync<checkDoc>(sb.ToString());

                if (l_docs.Count() == 0)//finito di elaborare tutti i file
                {
                    break;
                }

                Console.WriteLine($"{l_docs.Count()} docs da elaborare");

                List<string> l_sql = new List<string>();
                int l_count2 = 0;
                foreach (var doc in l_docs)
                {
                    // A missing file is marked 2 before the length is read, so FileInfo.Length is
                    // never queried for a file that does not exist.
                    int l_isEmpty = 0;
                    if (!File.Exists(doc.path))
                        l_isEmpty = 2;
                    else if(new FileInfo(doc.path).Length == 0)
                        l_isEmpty = 1;

                    // Ids are written directly into the statement as ints.
                    l_sql.Add($"update [$$DOCCAT_DOCUMENTS] set file_empty = {l_isEmpty} where id = {doc.id}");
                    l_count2++;
                    if (l_count2 % 1000 == 0)
                        Console.WriteLine($"Progress INT {l_count2} / {l_docs.Count()}");

                }

                // The batch's updates run together, passing 200 and printing percentage progress
                // through the callback.
                await m_Application.db.ExecuteBulkCommandAsync(l_sql, 200, (p_progress, p_tot, p_sqlPartExecuted) =>
                {
                    Console.WriteLine($"Aggiornamento doccat {p_progress}/{p_tot} - {(p_progress * 100) / p_tot}%");
                }
                );
                l_progress += l_docs.Count();
                Console.WriteLine($"Avanzamento {l_progress} / {l_count}");
            }
        }

        /// <summary>
        /// Row shape for CheckFilesEmptyAsync, holding the id and path columns selected there.
        /// </summary>
        public class checkDoc
        {
            public int id { get; set; }
            public string path { get;set; }
        }

        public async Task SetAuthViewAsync()
        {
            // Runs the fixer's document-security pass synchronously; no await occurs in this
            // method.
            MDBFixer l_fix = new MDBFixer(m_Application);

            l_fix.FixDocumentSecurity();          
        }

        public async Task<IEnumerable<DocumentAuthApiModel>> GetAuthCatByGroupAsync()
        {
            StringBuilder sb = new StringBuilder();

            // Returns, per category, the highest PERMISSION_ID among the user's groups, 0 when
            // none applies, forced to 2 when gestione_auth is false.
            var l_gruppi = (await m_Application.CurrentUser.GetGroupsAsync()).Select(p => p.ID);

            sb.AppendFormat("select {0}.{1}, ", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES"), m_Application.Vn("ID"));
            // Categories with gestione_auth false are always reported with permission 2, whatever
            // their authority rows say.
            sb.AppendFormat("case when {0}.{2} = {3} then 2 else coalesce(max({1}), 0) end as id_permission,", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES"), m_Application.Vn("PERMISSION_ID"), m_Application.Vn("gestione_auth"), m_Application.Vv(false));
            sb.AppendFormat("{0}.{1} from {2}", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES"), m_Application.Vn("NAME"), m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY"));
            // The right join keeps every category, even those with no authority row for the user's
            // groups.
            sb.AppendFormat("right join {0} on {0}.{1} = {2}.{3} ", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES"), m_Application.Vn("ID"), m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY"), m_Application.Vn("CATEGORY_ID"));
            sb.AppendFormat("and {0}.{1} in ({2})", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY"), m_Application.Vn("GROUP_ID"), string.Join(",", l_gruppi));
            sb.AppendFormat("group by {0}.{1} ,{0}.{2}, {0}.{3} ", m_Application.Vn("$$DOCCAT_DOCUMENT_CATEGORIES"), m_Application.Vn("ID"), m_Application.Vn("NAME"), m_Application.Vn("gestione_auth"));

            return await m_Application.db.GetDataAsync<DocumentAuthApiModel>(sb.ToString());
        }


        /// <summary>
        /// Deletes only document rows with the given DOC_KEY; no file on disk is touched here.
        /// </summary>
        public Task DeleteFromDocKeyAsync(string key)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormatNewLine($"DELETE FROM {m_Application.Vn("$$DOCCAT_DOCUMENTS")} WHERE {m_Application.Vn("DOC_KEY")} = {m_Application.Vv(key)}");
            return m_Application.db.ExecuteCommandAsync(sb.ToString());
        }

        public Task<IEnumerable<FilePathDocument>> GetRecordPathsAsync(string p_docKey)
        {
            // Returns alias folder, stored name and original name for each document with the given
            // DOC_KEY.
            string l_sql = $@"select alias.{m_Application.Vn("PATH")} as path, {m_Application.Vn("STORED_NAME")} as filename, {m_Application.Vn("ORIGINAL_NAME")} as original_name 
			from {m_Application.Vn("$$DOCCAT_DOCUMENTS")} doc
			join {m_Application.Vn("$$DOCCAT_DOCUMENT_ALIASES")} alias on doc.{m_Application.Vn("ALIAS_ID")} = alias.{m_Application.Vn("ID")}
			where {m_Application.Vn("DOC_KEY")} = {m_Application.Vv(p_docKey)}";
            return m_Application.db.GetDataAsync<FilePathDocument>(l_sql);
        }

        public async Task<IEnumerable<MDB_Documents>> GetDocumentsByTableAsync(string p_tableName)
        {
            StringBuilder sb = new StringBuilder();

            // Reads full document rows with the creator's name and a comma-separated list of their
            // category ids.
            sb.AppendLine(@"select d.*,s.""Name"" as creator_name,cat.categories");
            sb.AppendLine(@"From ""$$DOCCAT_DOCUMENTS"" d");
            sb.AppendLine(@"left join ""$$S_Users"" s on s.""ID"" = d.""CREATOR_ID""");
            sb.AppendLine(@"left join (");
            sb.AppendLine(@"	select ");
            // PostgreSQL needs the ::text cast inside STRING_AGG; other providers get no cast.
            sb.AppendFormatNewLine(@"""DOCUMENT_ID"",STRING_AGG(""CATEGORY_ID""{0},',') as categories", m_Application.db.DbProvider == EDbProvider.PostgreSql ? "::text" : "");
            sb.AppendLine(@"	from ""$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS""");
            sb.AppendLine(@"	group by ""DOCUMENT_ID""");
            sb.AppendLine(@")cat");
            sb.AppendLine(@"on cat.""DOCUMENT_ID"" = d.""ID""");
            sb.AppendFormatNewLine("where table_name = {0}", m_Application.Vv(p_tableName));

            var l_docs = await m_Application.db.GetDataAsync<MDB_Documents>(sb.ToString());

            foreach (var doc in l_docs)
            {

                // The aggregated string is parsed into categories_ids, e.g. "2,5" gives [2, 5];
                // documents without categories keep the default list.
                if (doc.categories.HasValue())
                {
                    doc.categories_ids = doc.categories.Split(',').Select(int.Parse).ToList();
                }
            }
            return l_docs;
        }

        /// <summary>
        /// Crea e restituisce il path generico per i documenti generici che non hanno una collocazione specifica nell'azienda
        /// N.b. Se il path è già presente non lo ricostruisce
        /// </summary>
        /// <param name="p_subdir">sottocartella</param>
        /// <returns></returns>
        public string GetPathDocumentiGenerici(string p_subdir = null)
        {
            // The folder is "DocumentiGenerici" under the default alias PATH, plus the optional
            // subfolder.
            string l_path = Path.Combine(m_Application.DocumentDefaultAlias.PATH, "DocumentiGenerici");
            if (p_subdir.HasValue())
                l_path = Path.Combine(l_path, p_subdir);

            // Creates the folder when absent; an existing one is left as it is.
            Directory.CreateDirectory(l_path);

            return l_path;
        }
        public static async Task ConversioneDocumentiAsync()
        {
            try
            {
                // Connects with the "main" connection string and logs on as administrator before
                // any conversion.
                MDBApplication app = new MDBApplication(ConfigurationManager.ConnectionStrings["main"].ConnectionString);
                await app.LogonAsync("administrator");

                // Alias conversion runs only when ConvertAlias_PathHash is set; it uses
                // ConvertAlias_IdAlias and the optional ConvertAlias_LogSqlPath.
                if (ConfigurationManager.AppSettings["ConvertAlias_PathHash"].HasValue())
                {
                    Console.WriteLine("Inizio ConvertAliasToHashAsync");
                    await app.DocumentCatalog.ConvertAliasToHashAsync(
                        ConfigurationManager.AppSettings["ConvertAlias_IdAlias"].ToInt(),
                        ConfigurationManager.AppSettings["ConvertAlias_PathHash"],
                        ConfigurationManager.AppSettings["ConvertAlias_LogSqlPath"]
                    );
                    Console.WriteLine("Fine ConvertAliasToHashAsync");
                }

                // Table import runs only when ConvertAlias_TableName is set, using the same alias
                // id and the optional debug key; any exception is printed instead of being
                // rethrown.
                if (ConfigurationManager.AppSettings["ConvertAlias_TableName"].HasValue())
                {
                    Console.WriteLine("Inizio ConvertTableToHashAsync");
                    await app.DocumentCatalog.ConvertTableToHashAsync(
                        ConfigurationManager.AppSettings["ConvertAlias_IdAlias"].ToInt(),
                        ConfigurationManager.AppSettings["ConvertAlias_TableName"],
                        ConfigurationManager.AppSettings["ConvertAlias_KeyValueDebug"]
                    );
                    Console.WriteLine("Fine ConvertTableToHashAsync");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToStringWithData());
            }

        }
        #endregion
    }
}
