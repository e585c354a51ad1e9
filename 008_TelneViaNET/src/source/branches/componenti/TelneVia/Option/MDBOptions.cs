/*
 * Loads user options from the "$$Options" table into this collection, selected either for the
 * current user or by option name, optionally narrowed by user and/or class. Each constructor fills
 * an MDBTable with a where clause whose column names and values pass through
 * DbProvider.ValidateName and ValidateValue, wraps every returned DataRow in an MDBOption, then
 * clears the table rows. The three-key indexer searches only what was loaded, matching on name
 * first and then on user and/or class. DeleteAll removes the loaded options from the database in
 * one transaction and empties the collection only after the commit succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace TelneVia
{
    /// <summary>
    /// Rappresenta la collezione delle impostazioni di MyDataBrid settate dall'utente.
    /// Estende la classe MDBCollection&lt;MDBOption&gt;.
    /// </summary>
    public class MDBOptions : MDBCollection<MDBOption>
    {
        /// <summary>
        /// Applicazione di riferimento
        /// </summary>
        private MDBApplication m_Application;

        /// <summary>
        /// Costruttore.
        /// </summary>
        /// <param name="a_Application">Applicazione di riferimento.</param>
        public MDBOptions(MDBApplication a_Application)
        {
            m_Application = a_Application;
           
            try
            {
                MDBTable tbl = a_Application.GetTable("$$Options", false);
                // The filter keeps rows whose OptUser equals the current user's name, is NULL, or
                // is an empty string, so options with no user come back together with the user's
                // own; for user X, rows with OptUser 'X', NULL or '' all match.
                tbl.Fill(string.Format("( {0}={1} or {0} is null or {0}='' )", a_Application.DbProvider.ValidateName("OptUser"), a_Application.DbProvider.ValidateValue(a_Application.CurrentUser.Name)));
                foreach (DataRow dr in tbl.Rows)
                {
                    MDBOption opt = new MDBOption(a_Application, dr);
                    // This constructor uses AddNoCheck, while the filtered constructors below use
                    // Add.
                    AddNoCheck(opt);
                }
                // The table rows are cleared only after every row has been wrapped in an
                // MDBOption.
                tbl.Rows.Clear();
            }
            catch (MDBException e)
            {
                // Both catch branches wrap the error in an MDBException with the same message and
                // the original exception as inner, so callers only ever see MDBException from
                // construction.
                throw new MDBException(this, "MDBOptions reading error", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
        }

        /// <summary>
        /// Costruttore.
        /// Costruisce gli MDBOption con il nome passato come parametro.
        /// </summary>
        /// <param name="a_Application">Applicazione di riferimento.</param>
        /// <param name="a_sOptionName">Nome dell'opzione da cercare.</param>
        public MDBOptions(MDBApplication a_Application, string a_sOptionName)
        {
            m_Application = a_Application;

            try
            {
                MDBTable tbl = a_Application.GetTable("$$Options", false);
                // Only the name is compared, so the same option comes back once for every user and
                // class that has a row for it.
                tbl.Fill(string.Format("{0}={1}", a_Application.DbProvider.ValidateName("OptName"), a_Application.DbProvider.ValidateValue(a_sOptionName)));
                foreach (DataRow dr in tbl.Rows)
                {
                    MDBOption opt = new MDBOption(a_Application, dr);
                    this.Add(opt);
                }
                tbl.Rows.Clear();
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }

        }

        /// <summary>
        /// Costruttore.
        /// Costruisce gli MDBOption con il nome e l'MDBClasss passati come parametri.
        /// </summary>
        /// <param name="a_Application">Applicazione di riferimento.</param>
        /// <param name="a_sOptionName">Nome dell'opzione da cercare.</param>
        /// <param name="a_Class">MDBClasse da cercare.</param>
        public MDBOptions(MDBApplication a_Application, string a_sOptionName, MDBClass a_Class)
        {
            m_Application = a_Application;

            try
            {
                MDBTable tbl = a_Application.GetTable("$$Options", false);
                // A null a_Class makes a_Class.Code throw inside the try, and that error is
                // rethrown as the wrapped MDBException.
                tbl.Fill(string.Format("{0}={1} and {2}={3}",
                    a_Application.DbProvider.ValidateName("OptName"), a_Application.DbProvider.ValidateValue(a_sOptionName),
                    a_Application.DbProvider.ValidateName("OptClass"), a_Application.DbProvider.ValidateValue(a_Class.Code)));
                foreach (DataRow dr in tbl.Rows)
                {
                    MDBOption opt = new MDBOption(a_Application, dr);
                    this.Add(opt);
                }
                tbl.Rows.Clear();
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
        }
       
        /// <summary>
        /// Costruttore.
        /// Costruisce gli MDBOption con il nome e l'MDBUser passati come parametri.
        /// </summary>
        /// <param name="a_Application">Applicazione di riferimento.</param>
        /// <param name="a_sOptionName">Nome dell'opzione da cercare.</param>
        /// <param name="a_User">MDBUtente da cercare.</param>
        public MDBOptions(MDBApplication a_Application, string a_sOptionName,MDBUser a_User)
        {
            m_Application = a_Application;

            try
            {
                MDBTable tbl = a_Application.GetTable("$$Options", false);
                // The user is matched by MDBUser.Name against OptUser; a null a_User fails inside
                // the try and is wrapped like any other error.
                tbl.Fill(string.Format("{0}={1} and {2}={3}",
                    a_Application.DbProvider.ValidateName("OptName"), a_Application.DbProvider.ValidateValue(a_sOptionName),
                    a_Application.DbProvider.ValidateName("OptUser"), a_Application.DbProvider.ValidateValue(a_User.Name)));
                foreach (DataRow dr in tbl.Rows)
                {
                    MDBOption opt = new MDBOption(a_Application, dr);
                    this.Add(opt);
                }
                tbl.Rows.Clear();
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
        }

        /// <summary>
        /// Costruttore.
        /// Costruisce gli MDBOption con il nome l'MDBUser e l'MDBClasse passati come parametri.
        /// </summary>
        /// <param name="a_Application">Applicazione di riferimento.</param>
        /// <param name="a_sOptionName">Nome dell'opzione da cercare.</param>
        /// <param name="a_User">MDBUtente da cercare.</param>
        /// <param name="a_Class">MDBClasse da cercare.</param>
        public MDBOptions(MDBApplication a_Application, string a_sOptionName, MDBUser a_User,MDBClass a_Class)
        {
            m_Application = a_Application;

            try
            {
                MDBTable tbl = a_Application.GetTable("$$Options", false);
                // The row must match name, user and class together; rows with a NULL or empty user
                // or class are not returned here.
                tbl.Fill(string.Format("{0}={1} and {2}={3} and {4}={5}",
                    a_Application.DbProvider.ValidateName("OptName"), a_Application.DbProvider.ValidateValue(a_sOptionName),
                    a_Application.DbProvider.ValidateName("OptUser"), a_Application.DbProvider.ValidateValue(a_User.Name),
                    a_Application.DbProvider.ValidateName("OptClass"), a_Application.DbProvider.ValidateValue(a_Class.Code)));
                  foreach (DataRow dr in tbl.Rows)
                {
                    MDBOption opt = new MDBOption(a_Application, dr);
                    this.Add(opt);
                }
                tbl.Rows.Clear();
            }
            catch (MDBException e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
            catch (Exception e)
            {
                throw new MDBException(this, "MDBOptions reading error", e);
            }
        }

        /// <summary>
        /// Metodo indicizzatore.
        /// Restituisce un'opzione data utente e classe.
        /// </summary>
        /// <param name="a_sOptionName">Nome dell'opzione da trovare.</param>
        /// <param name="a_User">Utente a cui associare l'opzione.</param>
        /// <param name="a_Class">Classe a cui associare l'opzione.</param>
        /// <returns>La MDBOption trovata.</returns>
        public MDBOption this[string a_sOptionName, MDBUser a_User, MDBClass a_Class]
        {
            get
            {
                // Candidates are gathered in enumeration order, so when several match, the
                // earliest loaded one wins in the searches below.
                List<MDBOption> l_Options=new List<MDBOption>();
                foreach (var item in this)
                {   
                    if(a_sOptionName==item.Name){
                        l_Options.Add(item);
                    }
                }
                // Null means no loaded option has this name at all.
                if(l_Options.Count==0) return null;
                // With neither user nor class given, the first option with the name is returned,
                // whatever its user or class.
                if(a_User==null && a_Class==null){
                    return l_Options[0];
                }else if(a_User==null){
                    foreach(var item in l_Options){
                        if(item.ClassCode==a_Class.Code)return item;
                    }
                }else if(a_Class==null){
                    foreach(var item in l_Options){
                        if(item.UserName==a_User.Name)return item;
                    }
                }else{
                    foreach(var item in l_Options){
                        if(item.UserName==a_User.Name && item.ClassCode==a_Class.Code)return item;
                    }
                }
                // Reached when the name matched but no candidate satisfied the user or class
                // condition.
                return null;
            }
        }
        
        /// <summary>
        /// Delete all Options on the current MDBOptions collection
        /// </summary>
        public void DeleteAll()
        {
            try
            {
                // The transaction wraps every delete, so either all of the collection's rows are
                // removed or none are.
                m_Application.DbProvider.BeginTransaction();
                foreach (var item in this)
                {
                    // The user condition is added only when item.User is set, and the class
                    // condition only when item.Class is set; for name Grid, no user and class C1
                    // the statement becomes "delete from $$Options where OptName='Grid' and
                    // OptClass='C1'", with names and values as returned by the provider, and it
                    // matches rows of that name and class for every user.
                    string l_sQuery = string.Format("delete from {0} where {1}{2}={3}{4}",
                        m_Application.DbProvider.ValidateName("$$Options"),
                        item.User==null?"":m_Application.DbProvider.ValidateName("OptUser") + "=" + m_Application.DbProvider.ValidateValue(item.User.Name) + " and ",
                        m_Application.DbProvider.ValidateName("OptName"),
                        m_Application.DbProvider.ValidateValue(item.Name),
                        item.Class==null?"":" and " + m_Application.DbProvider.ValidateName("OptClass") + "=" + m_Application.DbProvider.ValidateValue(item.Class.Code)
                        );
                    m_Application.DbProvider.ExecuteCommand(l_sQuery);
                }
                m_Application.DbProvider.CommitTransaction();
                // The in-memory items are dropped only after the commit, so a failure leaves the
                // collection matching the rolled-back table.
                base.Clear();
            }
            catch (Exception ex)
            {
                // Any error, including one from the commit, rolls back and is rethrown wrapped,
                // and the collection keeps its items.
                m_Application.DbProvider.RollbackTransaction();
                throw new MDBException(this,"MDBOptions can't be deleted", ex);
            }
        }

        /// <summary>
        /// Metodo indicizzatore.
        /// </summary>
        /// <param name="a_Element">Elemento su cui calcolare l'indice.</param>
        /// <returns>Una stringa contente l'indice.</returns>
        protected override string GetIndexingProperty(MDBOption a_Element)
        {
            // The key joins name, user name and class code with '@'; e.g. Grid, admin, C1 gives
            // "Grid@admin@C1", and a null user name renders as empty, giving "Grid@@C1".
            return string.Format("{0}@{1}@{2}",
                a_Element.Name,
                a_Element.UserName,
                a_Element.ClassCode
                );
        }
    }
}
