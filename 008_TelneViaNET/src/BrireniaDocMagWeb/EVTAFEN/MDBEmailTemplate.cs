/*
 * Maps rows of the MDB_EMAIL_BODY_TEMPLATES and MDB_EMAIL_TEMPLATES tables to objects whose
 * properties write through to the database. Each object is loaded from a DataRow or from a select
 * string that LoadEmailTemplate builds from an integer key. It can also be created by
 * CreateEmailTemplate, which inserts a row and reads back its ID, and removed with Delete. A
 * property setter skips unchanged values and sends a new value to UpdateField, which updates that
 * one column of the row matching m_ID. Only after that write succeeds does the setter store the
 * value in memory. Every failure is rethrown as an MDBException wrapping the cause, and inserts
 * and deletes run in a DbProvider transaction that is rolled back on error.
 */
using System;
using System.Data;
using TelneVia;

namespace TelneVia
{
	// -----------------------------------------------------------
	public class MDBEmailBodyTemplate
	{
		/// <summary>
		/// Source of DbProvider for this object's updates and deletes; the loading constructors and
		/// static methods use the application passed to them.
		/// </summary>
		MDBApplication m_Application;
		/// <summary>
		/// Primary key of the row that UpdateField and Delete act on; it stays 0 when only the
		/// application constructor has run.
		/// </summary>
		int m_ID;
		int m_ID_Model;
		string m_nome;
		string m_classCode;
		string m_mittente;
		string m_oggetto;
		string m_titolo;
		string m_body;
		string m_operatore;
		System.DateTime m_dataora;

		public int ID { get { return m_ID; } }
		public int ID_Model
		{
			get
			{
				return m_ID_Model;
			}
			set
			{
				// Equal values cause no database round trip. The database is written before the
				// field, so if UpdateField throws, the object keeps its old value.
				if( m_ID_Model == value )
					return;

				UpdateField( "ID_MODEL", value );

				m_ID_Model = value;
			}
		}


		public string Nome
		{
			get
			{
				return m_nome;
			}
			set
			{
				// Loaded text is never null, so assigning null to a field loaded as an empty
				// string counts as a change and issues an update.
				if( m_nome == value )
					return;

				UpdateField( "NOME", value );

				m_nome = value;
			}
		}

		public string ClassCode
		{
			get
			{
				return m_classCode;
			}
			set
			{
				if( m_classCode == value )
					return;

				UpdateField( "CLASSCODE", value );

				m_classCode = value;
			}
		}

		public string Mittente
		{
			get
			{
				return m_mittente;
			}
			set
			{
				if( m_mittente == value )
					return;

				UpdateField( "MITTENTE", value );

				m_mittente = value;
			}
		}

		public string Oggetto
		{
			get
			{
				return m_oggetto;
			}
			set
			{
				if( m_oggetto == value )
					return;

				UpdateField( "OGGETTO", value );

				m_oggetto = value;
			}
		}

		public string Titolo
		{
			get
			{
				return m_titolo;
			}
			set
			{
				if( m_titolo == value )
					return;

				UpdateField( "TITOLO", value );

				m_titolo = value;
			}
		}

		public string Body
		{
			get
			{
				return m_body;
			}
			set
			{
				if( m_body == value )
					return;

				UpdateField( "BODY", value );

				m_body = value;
			}
		}

		public string Operatore
		{
			get
			{
				return m_operatore;
			}
			set
			{
				if( m_operatore == value )
					return;

				UpdateField( "OPERATORE", value );

				m_operatore = value;
			}
		}

		public System.DateTime DataOra
		{
			get
			{
				return m_dataora;
			}
			set
			{
				if( m_dataora == value )
					return;

				// DateTime equality compares ticks only, so a value that differs only in Kind
				// counts as equal and is not written.
				UpdateField( "DATAORA", value );

				m_dataora = value;
			}
		}

		// -------------------------------------------------------
		/// <summary>
		/// costruttore: memorizza solo l'applicazione
		/// </summary>
		public MDBEmailBodyTemplate( MDBApplication a_Application )
		{	
			// The other fields keep their defaults, such as ID 0, until a loader or
			// CreateEmailTemplate fills them.
			m_Application = a_Application;
		}

		// -------------------------------------------------------
		/// <summary>
		/// Carica un modello mail a partire da una data row
		/// </summary>
		public MDBEmailBodyTemplate( MDBApplication a_Application, DataRow a_Row )
			: this( a_Application )
		{
			try
			{
				// The value goes through ToString, so a numeric or text ID both parse; a DBNull
				// gives an empty string, and Convert.ToInt32 then throws FormatException, which is
				// wrapped below.
				m_ID = System.Convert.ToInt32( a_Row["ID"].ToString() );
				m_ID_Model = System.Convert.ToInt32( a_Row["ID_MODEL"].ToString() );
				// A DBNull in a text column becomes an empty string, so these fields are never
				// null after loading.
				m_nome = a_Row["NOME"].ToString();
				m_classCode = a_Row["CLASSCODE"].ToString();
				m_mittente = a_Row["MITTENTE"].ToString();
				m_oggetto = a_Row["OGGETTO"].ToString();
				m_titolo = a_Row["TITOLO"].ToString();
				m_body = a_Row["BODY"].ToString();
				m_operatore = a_Row["OPERATORE"].ToString();
				// A DBNull date makes Convert.ToDateTime throw InvalidCastException, which is
				// wrapped below.
				m_dataora = System.Convert.ToDateTime( a_Row["DATAORA"] );
			}
			catch( MDBException mdbe )
			{
				// Both branches wrap the cause in a new MDBException with the same message, so an
				// MDBException raised inside becomes the inner exception instead of passing
				// through unchanged.
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", e );
			}
		}

		public MDBEmailBodyTemplate( MDBApplication a_Application, string select )
			: this( a_Application )
		{
			DataRow Row = null;

			try
			{
				// Only the first row is read and any others are ignored; an empty result makes
				// Rows[0] throw, which reaches the caller as an MDBException.
				Row = a_Application.DbProvider.GetTableData( select ).Rows[0];

				// The boxed value is converted directly, so an ID above Int32.MaxValue throws
				// OverflowException.
				m_ID = System.Convert.ToInt32( Row["ID"] ); // SQLite: Int64
				m_ID_Model = System.Convert.ToInt32( Row["ID_MODEL"] );
				m_nome = Row["NOME"].ToString();
				m_classCode = Row["CLASSCODE"].ToString();
				m_mittente = Row["MITTENTE"].ToString();
				m_oggetto = Row["OGGETTO"].ToString();
				m_titolo = Row["TITOLO"].ToString();
				m_body = Row["BODY"].ToString();
				m_operatore = Row["OPERATORE"].ToString();
				m_dataora = System.Convert.ToDateTime( Row["DATAORA"] );
			}
			catch( MDBException mdbe )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", e );
			}
		}

		// -------------------------------------------------------
		/// <summary>
		/// crea un nuovo recordl in emailtemplate e ritorna un oggetto
		/// con i dati del recordnuovo
		/// </summary>
		public static MDBEmailBodyTemplate CreateEmailTemplate( MDBApplication a_Application, int a_id_model, string a_sNome, string a_classCode, string a_mittente, string a_oggetto, string a_titolo, string a_body, string a_operatore, DateTime a_dataOra )
		{
			try
			{
				// The insert and the ID query share one transaction.
				a_Application.DbProvider.BeginTransaction();

				// ID is not among the columns, so the database supplies it.
				MDBMap record = new MDBMap();
				record.Add( "ID_MODEL", a_id_model );
				record.Add( "NOME", a_sNome );
				record.Add( "CLASSCODE", a_classCode );
				record.Add( "MITTENTE", a_mittente );
				record.Add( "OGGETTO", a_oggetto );
				record.Add( "TITOLO", a_titolo );
				record.Add( "BODY", a_body );
				record.Add( "OPERATORE", a_operatore );
				record.Add( "DATAORA", a_dataOra );

				a_Application.DbProvider.ExecuteInsert( "MDB_EMAIL_BODY_TEMPLATES", record );

				//leggo subito il record appena creato
				MDBEmailBodyTemplate newEmail = new MDBEmailBodyTemplate( a_Application );
				// The new ID is taken as the largest ID in the table: if the table held 3 and 7
				// and the insert produced 8, the query returns 8.
				string sSelect = String.Format( "select max({0}) from {1}",
					a_Application.DbProvider.ValidateName( "ID" ),
					a_Application.DbProvider.ValidateName( "MDB_EMAIL_BODY_TEMPLATES" ) );
				newEmail.m_ID = System.Convert.ToInt32( a_Application.DbProvider.ExecuteScalar( sSelect ) );
				// Fields are set directly, because the property setters would each send an UPDATE.
				// They copy the arguments and are not read back from the row.
				newEmail.m_ID_Model = a_id_model;
				newEmail.m_nome = a_sNome;
				newEmail.m_classCode = a_classCode;
				newEmail.m_mittente = a_mittente;
				newEmail.m_oggetto = a_oggetto;
				newEmail.m_titolo = a_titolo;
				newEmail.m_body = a_body;
				newEmail.m_operatore = a_operatore;
				newEmail.m_dataora = a_dataOra;

				// The commit comes after the ID query, so a failure there rolls back the insert
				// too.
				a_Application.DbProvider.CommitTransaction();

				return newEmail;
			}
			catch( MDBException mdbe )
			{
				// Rolling back undoes the insert, so a failed creation leaves no row.
				a_Application.DbProvider.RollbackTransaction();

				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't create new email Template", mdbe );
			}
			catch( System.Exception e )
			{
				a_Application.DbProvider.RollbackTransaction();

				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't create new email Template", e );
			}
		}

		#region delete
		/// <summary>
		/// cancella questo modello
		/// </summary>
		public void Delete()
		{
			try
			{
				m_Application.DbProvider.BeginTransaction();
				// m_ID is written as a plain integer literal, e.g. ID=42.
				string sCommand = String.Format( "delete from {0} where {1}={2}",
					m_Application.DbProvider.ValidateName( "MDB_EMAIL_BODY_TEMPLATES" ),
					m_Application.DbProvider.ValidateName( "ID" ),
					m_ID.ToString() );

				m_Application.DbProvider.ExecuteCommand( sCommand );
				// The object keeps its fields and ID after the row is gone, so a later setter call
				// targets an ID that no longer exists.
				m_Application.DbProvider.CommitTransaction();
			}
			catch( MDBException mdbe )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't delete email Template", mdbe );
			}
			catch( System.Exception e )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't delete email Template", e );
			}
		}
		#endregion

		public static MDBEmailBodyTemplate LoadEmailTemplate( MDBApplication a_Application, int key )
		{
			// The key is an int, so it is formatted as digits. The column list matches what the
			// select constructor reads, and a missing ID ends as an MDBException from Rows[0].
			string selectQuery = String.Format( "select [ID], [ID_MODEL], [NOME], " +
													"[CLASSCODE], [MITTENTE], [OGGETTO], " +
													"[TITOLO], [BODY], [OPERATORE], [DATAORA] " +
													"from {0} where id = {1}",
												a_Application.DbProvider.ValidateName( "MDB_EMAIL_BODY_TEMPLATES" ),
												key );
			return new MDBEmailBodyTemplate( a_Application, selectQuery );
		}

		// -------------------------------------------------------
		/// <summary>
		/// Aggiorna un campo specifico
		/// </summary>
		private void UpdateField( string a_sField, object a_Value )
		{
			try
			{
				// Builds the filter from m_ID, e.g. ID=42 with the column name passed through
				// ValidateName.
				string sWhere = String.Format( "{0}={1}",
					m_Application.DbProvider.ValidateName( "ID" ),
					m_ID.ToString() );

				// No transaction is opened here, unlike create and delete, so each setter call is
				// its own statement with no rollback.
				m_Application.DbProvider.UpdateField( "MDB_EMAIL_BODY_TEMPLATES", a_sField, a_Value, sWhere );
			}
			catch( MDBException mdbe )
			{
				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't update field [" + a_sField + "]", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDB_EMAIL_BODY_TEMPLATES]: can't update field [" + a_sField + "]", e );
			}
		}
	}


	// -----------------------------------------------------------
	public class MDBEmailTemplate
	{
		MDBApplication m_Application;
		/// <summary>
		/// Key used by UpdateField and Delete; 0 until loaded or created.
		/// </summary>
		int m_ID;
		string m_nome;
		string m_classCode;
		string m_mittente;
		string m_oggetto;
		string m_header;
		string m_footer;
		string m_operatore;
		System.DateTime m_dataora;

		public int ID { get { return m_ID; } }

		public string Nome
		{
			get
			{
				return m_nome;
			}
			set
			{
				// Same write-then-store order as the body template: if the update throws, the old
				// value stays.
				if( m_nome == value )
					return;

				UpdateField( "NOME", value );

				m_nome = value;
			}
		}

		public string ClassCode
		{
			get
			{
				return m_classCode;
			}
			set
			{
				if( m_classCode == value )
					return;

				UpdateField( "CLASSCODE", value );

				m_classCode = value;
			}
		}

		public string Mittente
		{
			get
			{
				return m_mittente;
			}
			set
			{
				if( m_mittente == value )
					return;

				UpdateField( "MITTENTE", value );

				m_mittente = value;
			}
		}

		public string Oggetto
		{
			get
			{
				return m_oggetto;
			}
			set
			{
				if( m_oggetto == value )
					return;

				UpdateField( "OGGETTO", value );

				m_oggetto = value;
			}
		}

		public string Header
		{
			get
			{
				return m_header;
			}
			set
			{
				if( m_header == value )
					return;

				UpdateField( "HEADER", value );

				m_header = value;
			}
		}

		public string Footer
		{
			get
			{
				return m_footer;
			}
			set
			{
				if( m_footer == value )
					return;

				UpdateField( "FOOTER", value );

				m_footer = value;
			}
		}

		public string Operatore
		{
			get
			{
				return m_operatore;
			}
			set
			{
				if( m_operatore == value )
					return;

				UpdateField( "OPERATORE", value );

				m_operatore = value;
			}
		}

		public System.DateTime DataOra
		{
			get
			{
				return m_dataora;
			}
			set
			{
				if( m_dataora == value )
					return;

				UpdateField( "DATAORA", value );

				m_dataora = value;
			}
		}

		// -------------------------------------------------------
		/// <summary>
		/// costruttore: memorizza solo l'applicazione
		/// </summary>
		public MDBEmailTemplate( MDBApplication a_Application )
		{	
			m_Application = a_Application;
		}

		// -------------------------------------------------------
		/// <summary>
		/// Carica un modello mail a partire da una data row
		/// </summary>
		public MDBEmailTemplate( MDBApplication a_Application, DataRow a_Row )
			: this( a_Application )
		{
			try
			{
				// Parsed through ToString, so a DBNull ID throws FormatException and is wrapped.
				m_ID = System.Convert.ToInt32( a_Row["ID"].ToString() );
				m_nome = a_Row["NOME"].ToString();
				m_classCode = a_Row["CLASSCODE"].ToString();
				m_mittente = a_Row["MITTENTE"].ToString();
				m_oggetto = a_Row["OGGETTO"].ToString();
				// Unlike the body template, this table has HEADER and FOOTER columns and no
				// ID_MODEL, TITOLO or BODY.
				m_header = a_Row["HEADER"].ToString();
				m_footer = a_Row["FOOTER"].ToString();
				m_operatore = a_Row["OPERATORE"].ToString();
				m_dataora = System.Convert.ToDateTime( a_Row["DATAORA"] );
			}
			catch( MDBException mdbe )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", e );
			}
		}

		public MDBEmailTemplate( MDBApplication a_Application, string select )
			: this( a_Application )
		{
			DataRow Row = null;

			try
			{
				// An empty result makes Rows[0] throw, which surfaces as an MDBException; extra
				// rows are ignored.
				Row = a_Application.DbProvider.GetTableData( select ).Rows[0];

				m_ID = System.Convert.ToInt32( Row["ID"] ); // SQLite: Int64
				m_nome = Row["NOME"].ToString();
				m_classCode = Row["CLASSCODE"].ToString();
				m_mittente = Row["MITTENTE"].ToString();
				m_oggetto = Row["OGGETTO"].ToString();
				m_header = Row["HEADER"].ToString();
				m_footer = Row["FOOTER"].ToString();
				m_operatore = Row["OPERATORE"].ToString();
				m_dataora = System.Convert.ToDateTime( Row["DATAORA"] );
			}
			catch( MDBException mdbe )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't load email Template", e );
			}
		}

		// -------------------------------------------------------
		/// <summary>
		/// crea un nuovo recordl in emailtemplate e ritorna un oggetto
		/// con i dati del recordnuovo
		/// </summary>
		public static MDBEmailTemplate CreateEmailTemplate( MDBApplication a_Application, string a_sNome, string a_classCode, string a_mittente, string a_oggetto, string a_header, string a_footer, string a_operatore, DateTime a_dataOra )
		{
			try
			{
				a_Application.DbProvider.BeginTransaction();

				// ID is left for the database to assign.
				MDBMap record = new MDBMap();
				record.Add( "NOME", a_sNome );
				record.Add( "CLASSCODE", a_classCode );
				record.Add( "MITTENTE", a_mittente );
				record.Add( "OGGETTO", a_oggetto );
				record.Add( "HEADER", a_header );
				record.Add( "FOOTER", a_footer );
				record.Add( "OPERATORE", a_operatore );
				record.Add( "DATAORA", a_dataOra );

				a_Application.DbProvider.ExecuteInsert( "MDB_EMAIL_TEMPLATES", record );

				//leggo subito il record appena creato
				MDBEmailTemplate newEmail = new MDBEmailTemplate( a_Application );
				// Takes the largest ID in MDB_EMAIL_TEMPLATES as the new row's ID, within the same
				// transaction as the insert.
				string sSelect = String.Format( "select max({0}) from {1}",
					a_Application.DbProvider.ValidateName( "ID" ),
					a_Application.DbProvider.ValidateName( "MDB_EMAIL_TEMPLATES" ) );
				newEmail.m_ID = System.Convert.ToInt32( a_Application.DbProvider.ExecuteScalar( sSelect ) );
				// Copied from the arguments so that no per-field UPDATE is issued.
				newEmail.m_nome = a_sNome;
				newEmail.m_classCode = a_classCode;
				newEmail.m_mittente = a_mittente;
				newEmail.m_oggetto = a_oggetto;
				newEmail.m_header = a_header;
				newEmail.m_footer = a_footer;
				newEmail.m_operatore = a_operatore;
				newEmail.m_dataora = a_dataOra;

				// Committed only after the ID has been read.
				a_Application.DbProvider.CommitTransaction();

				return newEmail;
			}
			catch( MDBException mdbe )
			{
				a_Application.DbProvider.RollbackTransaction();

				throw new MDBException( "[MDBEmailTemplate]: can't create new email Template", mdbe );
			}
			catch( System.Exception e )
			{
				a_Application.DbProvider.RollbackTransaction();

				throw new MDBException( "[MDBEmailTemplate]: can't create new email Template", e );
			}
		}


		public static MDBEmailTemplate LoadEmailTemplate( MDBApplication a_Application, int key )
		{
			// A key with no matching row throws through Rows[0] and is reported as an
			// MDBException.
			string selectQuery = String.Format( "select [ID], [NOME], " +
													"[CLASSCODE], [MITTENTE], [OGGETTO], " +
													"[HEADER], [FOOTER], [OPERATORE], [DATAORA] " +
													"from {0} where id = {1}",
												a_Application.DbProvider.ValidateName( "MDB_EMAIL_TEMPLATES" ),
												key );
			return new MDBEmailTemplate( a_Application, selectQuery );
		}


		#region delete

		/// <summary>
		/// cancella questo modello
		/// </summary>
		public void Delete()
		{
			try
			{
				m_Application.DbProvider.BeginTransaction();
				// Deletes by m_ID only; the in-memory object keeps its values afterwards.
				string sCommand = String.Format( "delete from {0} where {1}={2}",
					m_Application.DbProvider.ValidateName( "MDB_EMAIL_TEMPLATES" ),
					m_Application.DbProvider.ValidateName( "ID" ),
					m_ID.ToString() );

				m_Application.DbProvider.ExecuteCommand( sCommand );
				m_Application.DbProvider.CommitTransaction();
			}
			catch( MDBException mdbe )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDBEmailTemplate]: can't delete email Template", mdbe );
			}
			catch( System.Exception e )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDBEmailTemplate]: can't delete email Template", e );
			}
		}
		#endregion

		// -------------------------------------------------------
		/// <summary>
		/// Aggiorna un campo specifico
		/// </summary>
		private void UpdateField( string a_sField, object a_Value )
		{
			try
			{
				// Filter on the row's own key, e.g. ID=42.
				string sWhere = String.Format( "{0}={1}",
					m_Application.DbProvider.ValidateName( "ID" ),
					m_ID.ToString() );

				// Each call is a standalone update with no transaction.
				m_Application.DbProvider.UpdateField( "MDB_EMAIL_TEMPLATES", a_sField, a_Value, sWhere );
			}
			catch( MDBException mdbe )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't update field [" + a_sField + "]", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEmailTemplate]: can't update field [" + a_sField + "]", e );
			}
		}
	}
}
