/*
 * Declares record classes that derive from MDB_DBClass, with one exception, and bind to a table
 * through MDB_DBClass_Def. Each exposes its columns as properties marked MDB_DBColumn, some with a
 * Size limit. The exception is a small EventArgs subclass that carries an integer percentage. Most
 * constructors hand the application to the base class and then call Initialize on the new
 * instance. FS_Raccoglitori also loads its backing data row lazily and can load itself by id at
 * construction. Nullable property types mark columns that may hold no value.
 */
using System;
using TelneVia.DBClasses.filters;
using TelneVia.DBClasses.carceri;
using TelneVia.DBClasses.dts;
using System.Data.OleDb;
using System.Linq;
using TelneVia.DBClasses.documents;
using System.Security.Cryptography;
using System.Drawing;

namespace TelneVia.DBClasses.filters
{
    /// <summary>
    /// Mapped to the $$FILTER table with ID as the key field.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$FILTER", KeyFieldName = "ID")]
    public class MDB_Filter : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }

        [MDB_DBColumn(Size = 100)]
        public string Description { get; set; }

        [MDB_DBColumn]
        public int Type { get; set; }

        [MDB_DBColumn]
        public string WhereSQL { get; set; }

        [MDB_DBColumn]
        public string ClassID { get; set; }

        [MDB_DBColumn]
        public string InternalState { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string LongDescription { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string LinkID { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string LayersName { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string section { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string table_name { get; set; }

        [MDB_DBColumn]
        public string section_filters { get; set; }

        /// <summary>
        /// Nullable, so a filter may carry no user id.
        /// </summary>
        [MDB_DBColumn]
        public int? userid { get; set; }

        [MDB_DBColumn]
        public bool public_filter { get; set; }

        /// <summary>
        /// sharedFrom has no MDB_DBColumn attribute, so unlike the properties above it is not
        /// declared as a column of the table.
        /// </summary>
        public string sharedFrom { get; set; }

        /// <summary>
        /// Each constructor calls Initialize on the new instance; the second one also passes the
        /// application to the base class.
        /// </summary>
        public MDB_Filter() : base()
        {
            this.Initialize(this);
        }

        public MDB_Filter(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }

    /// <summary>
    /// Maps $$filter_condivisi; each row ties id_filter to a nullable userid and a nullable
    /// groupid.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$filter_condivisi")]
    public class MDB_Filter_Condivisi : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int id_filter { get; set; }

        [MDB_DBColumn]
        public int? userid { get; set; }

        [MDB_DBColumn]
        public int? groupid { get; set; }


        public MDB_Filter_Condivisi() : base()
        {
            this.Initialize(this);
        }

        public MDB_Filter_Condivisi(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }

    /// <summary>
    /// Maps $$filter_preferiti; here userid is non-nullable, unlike in the shared table, so every
    /// row pairs a filter id with a user id.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$filter_preferiti")]
    public class MDB_Filter_Preferiti : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int id_filter { get; set; }

        [MDB_DBColumn]
        public int userid { get; set; }


        public MDB_Filter_Preferiti() : base()
        {
            this.Initialize(this);
        }

        public MDB_Filter_Preferiti(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }
}

namespace TelneVia.DBClasses.email
{
    /// <summary>
    /// Maps log_email_smtp; each row stores the SMTP server, addresses, message text, connection
    /// settings, an error text and a send date.
    /// </summary>
    [MDB_DBClass_Def(TableName = "log_email_smtp")]
    public class log_email_smtp : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string smtp { get; set; }

        [MDB_DBColumn]
        public string from { get; set; }

        [MDB_DBColumn]
        public string fromalias { get; set; }

        [MDB_DBColumn]
        public string to { get; set; }

        [MDB_DBColumn]
        public string cc { get; set; }

        [MDB_DBColumn]
        public string ccn { get; set; }

        [MDB_DBColumn]
        public string subject { get; set; }

        [MDB_DBColumn]
        public string body { get; set; }

        /// <summary>
        /// The nullable flags and counts below can be stored as no value, while data_invio is
        /// non-nullable and always holds a DateTime.
        /// </summary>
        [MDB_DBColumn]
        public bool? ishtml { get; set; }

        [MDB_DBColumn]
        public int? attachments_num { get; set; }

        [MDB_DBColumn]
        public string smtp_username { get; set; }

        [MDB_DBColumn]
        public string smtp_password { get; set; }

        [MDB_DBColumn]
        public bool? usessl { get; set; }

        [MDB_DBColumn]
        public int? port { get; set; }

        [MDB_DBColumn]
        public string error { get; set; }

        [MDB_DBColumn]
        public DateTime data_invio { get; set; }

        public log_email_smtp() : base()
        {
            this.Initialize(this);
        }

        public log_email_smtp(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }

    /// <summary>
    /// Maps modelli_email; nome, nome_tabella and oggetto are limited to 200 characters, while
    /// testo has no Size set.
    /// </summary>
    [MDB_DBClass_Def(TableName = "modelli_email")]
    public class modelli_email : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 200)]
        public string nome { get; set; }

        [MDB_DBColumn(Size = 200)]
        public string nome_tabella { get; set; }

        [MDB_DBColumn]
        public bool template_predefinito { get; set; }

        [MDB_DBColumn(Size = 200)]
        public string oggetto { get; set; }

        [MDB_DBColumn]
        public string testo { get; set; }
        public modelli_email() : base()
        {
            this.Initialize(this);
        }

        public modelli_email(MDBApplication application) : base(application)
        {
            this.Initialize(this);
        }
    }
}

namespace TelneVia.DBClasses.dts
{
    /// <summary>
    /// Maps dts_import: a file path, a destination table, coordinate or geometry column names, a
    /// type id, and options stored as text and as a boolean.
    /// </summary>
    [MDB_DBClass_Def(TableName = "dts_import")]
    public class dts_import : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn(Size = 250)]
        public string filepath { get; set; }

        [MDB_DBColumn(Size = 150)]
        public string tabella_destinazione { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string colonna_lat { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string colonna_lng { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string colonna_geometry { get; set; }

        [MDB_DBColumn]
        public int id_tipologia_import { get; set; }

        [MDB_DBColumn]
        public string destinatari_email_errori { get; set; }

        [MDB_DBColumn]
        public string riga_intestazione { get; set; }

        [MDB_DBColumn]
        public string valori_null { get; set; }

        /// <summary>
        /// Non-nullable, so each row stores an explicit true or false.
        /// </summary>
        [MDB_DBColumn]
        public bool interrompi_al_primo_errore { get; set; }

        public dts_import() : base()
        {
            this.Initialize(this);
        }

        public dts_import(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }

    }

    /// <summary>
    /// Maps dts_import_log; id_dts_import, durata and record_importati are nullable, so a log row
    /// may carry none of them.
    /// </summary>
    [MDB_DBClass_Def(TableName = "dts_import_log")]
    public class dts_import_log : MDB_DBClass
    {
        [MDB_DBColumn]
        public int id { get; set; }

        [MDB_DBColumn]
        public int? id_dts_import { get; set; }

        [MDB_DBColumn]
        public DateTime data_ora { get; set; }

        [MDB_DBColumn]
        public string errori { get; set; }

        [MDB_DBColumn]
        public int? durata { get; set; }

        [MDB_DBColumn]
        public int? record_importati { get; set; }

        public dts_import_log() : base()
        {
            this.Initialize(this);
        }

        public dts_import_log(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }

    }
}

namespace TelneVia.DBClasses.documents
{
    /// <summary>
    /// Maps $$DOCCAT_DOCUMENT_ALIASES with ID as the key field; NAME and TYPE are limited to 50
    /// characters and INFO to 255.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$DOCCAT_DOCUMENT_ALIASES", KeyFieldName = "ID")]
    public class MDBDocumentAlias : MDB_DBClass
    {
        [MDB_DBColumn]
        public int ID { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string NAME { get; set; }

        [MDB_DBColumn]
        public string PATH { get; set; }

        [MDB_DBColumn(Size = 50)]
        public string TYPE { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string INFO { get; set; }

        [MDB_DBColumn]
        public bool hash_structure { get; set; }

        public MDBDocumentAlias() : base()
        {
            this.Initialize(this);
        }

        public MDBDocumentAlias(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }
}

namespace TelneVia.DBClasses.carceri
{
    /// <summary>
    /// Maps FS_Raccoglitori with id_raccoglitore as the key; apart from that key, every value-type
    /// property is nullable.
    /// </summary>
    [MDB_DBClass_Def(TableName = "FS_Raccoglitori", KeyFieldName = "id_raccoglitore")]
    public class FS_Raccoglitori : MDB_DBClass
    {
        #region CAMPI
        [MDB_DBColumn]
        public int id_raccoglitore { get; set; }
        [MDB_DBColumn]
        public int? id_tipo_raccoglitore { get; set; }
        [MDB_DBColumn(Size = 256)]
        public string descrizione { get; set; }
        [MDB_DBColumn]
        public int? id_archivio { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string numero { get; set; }
        [MDB_DBColumn]
        public int? numero_ordine { get; set; }
        [MDB_DBColumn]
        public DateTime? data_documento_iniziale { get; set; }
        [MDB_DBColumn]
        public DateTime? data_documento_finale { get; set; }
        [MDB_DBColumn]
        public int? da_anagrafica_detenuto { get; set; }
        [MDB_DBColumn]
        public int? ad_anagrafica_detenuto { get; set; }
        [MDB_DBColumn(Size = 32)]
        public string codice { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string barcode_39 { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string barcode_128 { get; set; }
        [MDB_DBColumn]
        public int? id_stato_raccoglitore { get; set; }
        [MDB_DBColumn]
        public DateTime? data_scarto { get; set; }
        [MDB_DBColumn]
        public bool? valido { get; set; }
        [MDB_DBColumn]
        public bool? scansionato { get; set; }
        [MDB_DBColumn]
        public DateTime? data_ultima_scansione { get; set; }
        [MDB_DBColumn]
        public bool? scarto_completo { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string Field0 { get; set; }
        [MDB_DBColumn]
        public int? da_attivita { get; set; }
        [MDB_DBColumn]
        public int? ad_attivita { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string Field1 { get; set; }
        [MDB_DBColumn(Size = 30)]
        public string Field2 { get; set; }
        [MDB_DBColumn]
        public int? n_note { get; set; }
        [MDB_DBColumn]
        public int? id_struttura { get; set; }
        [MDB_DBColumn]
        public int? n_doc { get; set; }
        #endregion

        /// <summary>
        /// Backing cache for MDBRow; it stays null until the first read.
        /// </summary>
        MDBDataRow m_MDBRow;
        /// <summary>
        /// On first access it loads the row through the data provider of the class registered under
        /// this record's TableName, using id_raccoglitore converted to text as the key, and later
        /// reads return the cached row. If LoadRow yields null, the next read tries again; a row
        /// cached before id_raccoglitore changes is not reloaded.
        /// </summary>
        public MDBDataRow MDBRow
        {
            get
            {
                if (m_MDBRow == null)
                {
                    m_MDBRow = this.MDBApp.GetClass(this.TableName).DataProvider.LoadRow(this.id_raccoglitore.ToString());
                }
                return m_MDBRow;
            }
        }

        public FS_Raccoglitori() : base() { }

        public FS_Raccoglitori(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }

        /// <summary>
        /// Initialize runs before Load_FromDB, so loading by p_id happens on an instance set up the
        /// same way the one-argument constructor leaves it.
        /// </summary>
        public FS_Raccoglitori(MDBApplication p_Application, int p_id) : base(p_Application)
        {
            this.Initialize(this);
            this.Load_FromDB(p_id, null);
        }
    }
}

namespace TelneVia.DBClasses.carceri
{
    /// <summary>
    /// Event data that carries an integer percentage; the constructor stores the value as given,
    /// with no range check.
    /// </summary>
    public class Import_Scansioni_Progress_EventArgs : EventArgs
    {
        /// <summary>
        /// A public field rather than a property, so handlers can read and overwrite it directly.
        /// </summary>
        public int Percentuale;
        public Import_Scansioni_Progress_EventArgs(int p_Percentuale)
        {
            this.Percentuale = p_Percentuale;
        }
    }
}
