/*
 * Represents one note stored in $$NOTES and attached to a record of another table through
 * $$NOTES_DETAIL, with its changes logged as rows of $$NOTES_HISTORY. A note can be built from
 * values, from a DataRow, from an MDB_Note object, or by reading its row by ID. Insert, Delete and
 * Update switch the provider's SkipSecurity on and restore it in a finally block. Each opens its
 * own transaction only when none is active, so it can join a caller's transaction.
 */
using System;
using System.Data;


namespace TelneVia
{
  //========================================================================================================
  public class MDBNote
  {
    //----------------------------------------------------------------------------------------------------
    private MDBApplication m_Application;
    /// <summary>
    /// Stays -1 until the note is read from the database or Insert stores the identity returned for
    /// the new $$NOTES row.
    /// </summary>
    private int m_nId = -1; // autonumber
    /// <summary>
    /// Name of the table whose record the note is attached to; Insert and Delete use it to find
    /// that table's class and reload the record.
    /// </summary>
    private string m_sNomeTabella;
    /// <summary>
    /// Both type IDs start at -1, and they keep that value when the ID constructor finds no
    /// matching row.
    /// </summary>
    private int m_nIdTipoNota = -1;
    private int m_nIdTipoTesto = -1;
    private string m_sTesto;
    private string m_sOperatore;
    private DateTime m_dDataOra;

    //Metodi e proprietà

    //----------------------------------------------------------------------------------------------------
    public MDBApplication Application
    {
      get { return m_Application; }
    }
    //----------------------------------------------------------------------------------------------------
    public int Id
    {
      get { return m_nId; }
    }

    //----------------------------------------------------------------------------------------------------
    public string Nome_Tabella
    {
      get { return m_sNomeTabella; }
      set { m_sNomeTabella = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public int Id_tipo_nota
    {
      get { return m_nIdTipoNota; }
      set { m_nIdTipoNota = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public int Id_tipo_testo
    {
      get { return m_nIdTipoTesto; }
      set { m_nIdTipoTesto = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public string Testo
    {
      get { return m_sTesto; }
      set { m_sTesto = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public string Operatore
    {
      get { return m_sOperatore; }
      set { m_sOperatore = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public DateTime Data_ora
    {
      get { return m_dDataOra; }
      set { m_dDataOra = value; }
    }

    //----------------------------------------------------------------------------------------------------
    public MDBNote(MDBApplication a_Application, int a_id, string a_NomeTabella, int a_idtipoNota, int a_idTipoTesto, string a_testo, string a_operatore, DateTime a_dataOra)
    {
      // Values are stored as given, including a_id; Insert later overwrites the ID with the new
      // identity.
      m_Application = a_Application;
      m_nId = a_id;
      m_sNomeTabella  = a_NomeTabella;
      m_nIdTipoNota   = a_idtipoNota;
      m_nIdTipoTesto  = a_idTipoTesto;
      m_sTesto        = a_testo;
      m_sOperatore    = a_operatore;
      m_dDataOra      = a_dataOra;
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNote(MDBApplication a_Application, DataRow a_row)
    {
      m_Application = a_Application;
      // Each column is read through ToString and parsed again, so ID, ID_Tipo_Nota and
      // ID_Tipo_Testo must hold integer text, and a DBNull in any of them makes int.Parse throw.
      // Data_Ora is parsed back from its text form with Convert.ToDateTime.
      m_nId = int.Parse(a_row["ID"].ToString());
      m_sNomeTabella  = a_row["NomeTabella"].ToString(); 
      m_nIdTipoNota   = int.Parse(a_row["ID_Tipo_Nota"].ToString());
      m_nIdTipoTesto  = int.Parse(a_row["ID_Tipo_Testo"].ToString());
      m_sTesto        = a_row["Testo"].ToString();
      m_sOperatore    = a_row["Operatore"].ToString();
      m_dDataOra      = Convert.ToDateTime(a_row["Data_Ora"].ToString());
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNote(MDBApplication a_Application, int p_ID_Nota)
    {
      m_Application = a_Application;

      // The ID goes through ValidateValue before being placed in the SQL text.
      String SQLstr = String.Format("SELECT * FROM [$$NOTES] WHERE ID = {0}", m_Application.DbProvider.ValidateValue(p_ID_Nota));
      DataTable Table;
      // Security checks are switched off only around the read, and the previous setting is
      // restored even if the query throws.
      bool PreviousSkipSecurity = m_Application.DbProvider.SkipSecurity;
      m_Application.DbProvider.SkipSecurity = true;
      try
      {
        Table = m_Application.DbProvider.GetTableData(SQLstr);
      }
      finally
      {
        m_Application.DbProvider.SkipSecurity = PreviousSkipSecurity;
      }

      // If no row matches, the object keeps its defaults: Id and both type IDs stay -1 and the
      // strings stay null.
      if (Table.Rows.Count > 0)
      {
        DataRow row = Table.Rows[0];
        m_nId = int.Parse(row["ID"].ToString());
        m_sNomeTabella = row["NomeTabella"].ToString(); 
        m_nIdTipoNota = int.Parse(row["ID_Tipo_Nota"].ToString());
        m_nIdTipoTesto = int.Parse(row["ID_Tipo_Testo"].ToString());
        m_sTesto       = row["Testo"].ToString();
        m_sOperatore   = row["Operatore"].ToString();
        m_dDataOra     = Convert.ToDateTime(row["Data_Ora"].ToString());
      }
    }

    /// <summary>
    /// Reads its data from the row that the MDB_Note object returns through GetDataRow, so the
    /// column names must match those the DataRow constructor reads.
    /// </summary>
    public MDBNote(MDBApplication a_Application, MDB_Note a_obj) : this(a_Application, a_obj.GetDataRow())
    { }



    //----------------------------------------------------------------------------------------------------

    public void Insert(string keyTable)
    {
      string SQLstr = null;

      // The insert map holds every column except ID, which the database assigns and
      // ExecuteInsert_GetIdentity returns.
      MDBMap Map = new MDBMap();
      Map.Add("NomeTabella", Nome_Tabella);
      Map.Add("ID_Tipo_Nota", Id_tipo_nota);
      Map.Add("ID_Tipo_Testo", Id_tipo_testo);
      Map.Add("Operatore", Operatore);
      Map.Add("Data_Ora", Data_ora);
      Map.Add("Testo", Testo);
      

      DbBaseProvider Provider = Application.DbProvider;
      // The transaction state is read before anything starts, so the method commits or rolls back
      // only a transaction it opened itself.
      bool TransactionActive = Provider.TransactionActive;
      bool PreviousSkipSecurity = Provider.SkipSecurity;
      Provider.SkipSecurity = true;

      try
      {
        // Se non ho attiva una transazione allora faccio partire il begin transaction...
        if ( !TransactionActive )
          Provider.BeginTransaction();


        // Aggiorno l'ID della nota
        m_nId = Provider.ExecuteInsert_GetIdentity("$$NOTES", Map);

        // Prepara l'inseirimento del riferimento ai dettagli
        SQLstr = String.Format("INSERT INTO [$$NOTES_DETAIL] (ID_Nota, Record_Key) VALUES ({0}, '{1}')",
                                 Id, keyTable.Replace("'", "''"));
        // The detail row links the new note ID to the record key, with quotes in the key doubled
        // for the SQL literal; the value ExecuteScalar returns is discarded.
        Provider.ExecuteScalar(SQLstr);

        // Prepara l'inserimento degli eventi di creazione comprensivi della data
        foreach (System.Reflection.PropertyInfo pinfo in this.GetType().GetProperties())
        {
          // The loop writes one CREATED history row for each public property other than
          // Application and Id, with OldValue null and NewValue the current value. For a plain
          // MDBNote that is six rows: Nome_Tabella, Id_tipo_nota, Id_tipo_testo, Testo, Operatore
          // and Data_ora.
          if (!pinfo.Name.Equals("Application") && (!pinfo.Name.Equals("Id")))
          {
            Map = new MDBMap();
            Map.Add("NoteID", Id);
            Map.Add("Record_Key", keyTable.Replace("'", "''"));
            Map.Add("Date", DateTime.Now);
            Map.Add("UserID", m_Application.CurrentUser.Name);
            Map.Add("Action", "CREATED");
            Map.Add("FieldName", pinfo.Name);
            Map.Add("OldValue", null);
            Map.Add("NewValue", pinfo.GetValue(this, null));
            Map.Add("NomeTabella", Nome_Tabella);

            // The row goes through the same provider, so it belongs to the transaction opened
            // above or to the caller's.
            Provider.InsertDataRow("$$NOTES_HISTORY", Map);
          }
        }

        // Se non ero in transazione faccio "salvare" le modifiche...
        if ( !TransactionActive )
          Provider.CommitTransaction();

        // Aggiorno il nome colonna sulla riga che ho aggiornato
        Application.GetClass(Nome_Tabella).DataProvider.LoadRow(keyTable).Update();

      }
      catch( MDBException MDBE )
      {
        // Se non ero in transazione faccio fare il "roll back" delle modifiche...
        if ( !TransactionActive )
          Provider.RollbackTransaction();

        // The error is rethrown with the original exception as its inner cause.
        throw new MDBException("[MDBNote]: Impossibile aggiungere la nota", MDBE);
      }
      catch
      {
        // Se non ero in transazione faccio fare il "roll back" delle modifiche...
        if ( !TransactionActive && Provider.TransactionActive )
          Provider.RollbackTransaction();

        // Other exceptions are rethrown unchanged; here the rollback also requires the provider to
        // still report an active transaction.
        throw;
      }
      finally
      {
        // Restores the caller's SkipSecurity value whether the method succeeds or fails.
        Provider.SkipSecurity = PreviousSkipSecurity;
      }
    }

    //----------------------------------------------------------------------------------------------------

    public void Delete(string keyTable)
    {
      string SQLstr = null;

      MDBMap Map;

      DbBaseProvider Provider = m_Application.DbProvider;
      // Same pattern as Insert: the transaction state and the SkipSecurity value are saved first,
      // so both can be handled and restored correctly.
      bool TransactionActive = Provider.TransactionActive;
      bool PreviousSkipSecurity = Provider.SkipSecurity;
      Provider.SkipSecurity = true;

      try
      {
        // Se non ho attiva una transazione allora faccio partire il begin transaction...
        if ( !TransactionActive )
          Provider.BeginTransaction(); 


        // Elimino il riferimento ai dettagli
        SQLstr = String.Format("DELETE FROM [$$NOTES_DETAIL] WHERE [ID_Nota] = {0} AND [Record_Key] = '{1}'",
                                  Id.ToString().Replace("'", "''"), keyTable.Replace("'", "''"));
        // The detail link is removed first, then the note row itself. The history rows that follow
        // still read Id and the other fields from memory.
        Application.DbProvider.ExecuteScalar(SQLstr);

        // Prepara la cancellazione dell'evento
        SQLstr = String.Format("DELETE FROM [$$NOTES] WHERE [ID] = {0}", Id);
        // Id is an int, so it is formatted straight into the statement.
        Application.DbProvider.ExecuteScalar(SQLstr);



        // Prepara l'inserimento degli eventi di cancellazione comprensivi della data
        foreach (System.Reflection.PropertyInfo pinfo in this.GetType().GetProperties())
        {
          // Mirrors Insert: one DELETED row for each public property except Application and Id,
          // with the current value as OldValue and NewValue null.
          if (!pinfo.Name.Equals("Application") && (!pinfo.Name.Equals("Id")))
          {
            Map = new MDBMap();
            Map.Add("NoteID", Id);
            Map.Add("Record_Key", keyTable.Replace("'", "''"));
            Map.Add("Date", DateTime.Now);
            Map.Add("UserID", m_Application.CurrentUser.Name);
            Map.Add("Action", "DELETED");
            Map.Add("FieldName", pinfo.Name);
            Map.Add("OldValue", pinfo.GetValue(this, null));
            Map.Add("NewValue", null);
            Map.Add("NomeTabella", Nome_Tabella);

            Provider.InsertDataRow("$$NOTES_HISTORY", Map);
          }
        }

        // preparo le cancellazioni per i singoli campi
        Map = new MDBMap();
        // Two more DELETED rows follow, under the field names Data_Creazione and
        // Operatore_Creazione, carrying Data_ora and Operatore as old values; they come on top of
        // the rows the loop already wrote for those properties.
        Map.Add("NoteID", Id);
        Map.Add("Record_Key", keyTable.Replace("'", "''"));
        Map.Add("Date", DateTime.Now);
        Map.Add("UserID", m_Application.CurrentUser.Name);
        Map.Add("Action", "DELETED");
        Map.Add("FieldName", "Data_Creazione");
        Map.Add("OldValue", Data_ora);
        Map.Add("NewValue", null);
        Map.Add("NomeTabella", Nome_Tabella);
        Application.DbProvider.InsertDataRow("$$NOTES_HISTORY", Map);

        //Inserisco le modifiche
        Map = new MDBMap();
        Map.Add("NoteID", Id);
        Map.Add("Record_Key", keyTable.Replace("'", "''"));
        Map.Add("Date", DateTime.Now);
        Map.Add("UserID", m_Application.CurrentUser.Name);
        Map.Add("Action", "DELETED");
        Map.Add("FieldName", "Operatore_Creazione");
        Map.Add("OldValue", Operatore);
        Map.Add("NewValue", null);
        Map.Add("NomeTabella", Nome_Tabella);
        Application.DbProvider.InsertDataRow("$$NOTES_HISTORY", Map);

        // Se non ero in transazione faccio "salvare" le modifiche...
        if ( !TransactionActive )
          Provider.CommitTransaction();

        // Aggiorno il nome colonna sulla riga che ho aggiornato
        if (!String.IsNullOrEmpty(keyTable))
        {
          // Unlike Insert, the attached record is reloaded and updated only when a key was given.
          Application.GetClass(Nome_Tabella).DataProvider.LoadRow(keyTable).Update();
        }
      }
      catch (MDBException MDBE)
      {
        // Se non ero in transazione faccio fare il "roll back" delle modifiche...
        if ( !TransactionActive )
          Provider.RollbackTransaction();

        // The error is rethrown with the original exception as its inner cause.
        throw new MDBException("Non è possibile eliminare la nota", MDBE);
      }
      catch
      {
        // Se non ero in transazione faccio fare il "roll back" delle modifiche...
        if ( !TransactionActive && Provider.TransactionActive )
          Provider.RollbackTransaction();

        throw;
      }
      finally
      {
        Provider.SkipSecurity = PreviousSkipSecurity;
      }
    }

    //----------------------------------------------------------------------------------------------------

    public void Update(string keyTable)
    {
      MDBMap Map = new MDBMap();

      // Same pattern as Insert: a transaction is opened only if none is active, and SkipSecurity
      // is forced on and restored in the finally block.
      bool TransactionActive = m_Application.DbProvider.TransactionActive;
      bool PreviousSkipSecurity = m_Application.DbProvider.SkipSecurity;
      m_Application.DbProvider.SkipSecurity = true;

      try
      {
        if (!TransactionActive)
          m_Application.DbProvider.BeginTransaction();

        

        // Confronta l'oggetto Note con il dato sbrivivia sul DB e aggiunge le eventuali differenze
        // alle azioni in object storing
        ModifiedValues values;
        string v;
        string value;
        // The stored copy is read through the ID constructor while SkipSecurity is on. Both values
        // of each reported difference are converted to text with MDBUtilities.ToString before they
        // are used.
        foreach (ModifiedValues value_loopVariable in MDBUtilities.GetModifiedPropertyValues(new MDBNote(m_Application, System.Convert.ToInt32(Id)), this))
        {
          values = value_loopVariable;
          v = MDBUtilities.ToString(values.NewValue);
          value = MDBUtilities.ToString(values.OldValue);
          // The update map is keyed by the field name reported for the difference, and its value
          // is always the text form.
          Map.Add(values.FieldName, v);
          MDBMap map2 = new MDBMap();
          map2.Add("NoteID", Id);
          map2.Add("Record_Key", keyTable.Replace("'", "''"));
          map2.Add("Date", DateTime.Now);
          map2.Add("UserID", m_Application.CurrentUser.Name);
          map2.Add("Action", "MODIFIED");
          map2.Add("FieldName", values.FieldName);
          map2.Add("OldValue", value);
          map2.Add("NewValue", v);
          map2.Add("NomeTabella", Nome_Tabella);

          // One history row per changed field, written before the $$NOTES row itself is updated.
          m_Application.DbProvider.InsertDataRow("$$NOTES_HISTORY", map2);
        }
        //Aggiorno la riga solo se è stato rilevato qualche campo modificato
        //---------------------------------------------------------------------
        if (Map.Count > 0)
        {
          // The row is selected by ID alone.
          MDBMap whereMap = new MDBMap();
          whereMap.Add( "ID", Id );

          //Forzo il tipo di dato dei campi per evitare problemi di formati delle date
          foreach(MDBMapSingle item in Map)
          {
            // Only an entry keyed exactly "Data_ora" gets its data type forced to DateTime, so its
            // text value is sent as a date.
            if (item.Key == "Data_ora")
              item.CustomDataType = EColumnDataType.DateTime;
          }

          // All collected changes are written in one call; when no difference is found, nothing is
          // written to $$NOTES or to history.
          m_Application.DbProvider.UpdateFields("$$NOTES", Map, whereMap);
        }
    
    
      
        if ( !TransactionActive )
          m_Application.DbProvider.CommitTransaction();
      }
      catch (System.Exception e)
      {
        // On any failure the method rolls back only a transaction it opened itself.
        if ( !TransactionActive )
          m_Application.DbProvider.RollbackTransaction();

        throw new System.Exception("Impossibile aggiornare la nota.", e.InnerException);
      }
      finally
      {
        // Restores the caller's SkipSecurity value on every exit path.
        m_Application.DbProvider.SkipSecurity = PreviousSkipSecurity;
      }
    }

    


  }// chiusura classe
}//chiusura namespace
