using System;

using System.Data;

namespace TelneVia
{
    /// <summary>
    /// This class provides functions that let you manage an MDBService.<br />
    /// An MDBService is a macro grouping of MDBClasses.
    /// </summary>
    public class MDBService
    {
        /// <summary>
        /// This member variable contains the MDBApplication that created this object
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// This variable contains the code of the service
        /// </summary>
        private string m_sCode;
        /// <summary>
        /// This variable contains the description of the service
        /// </summary>
        private string m_sDescription;
        /// <summary>
        /// This variable contains the MDBClasss that belong to this MDBService
        /// </summary>
        private MDBClasses m_Classes = null;
        /// <summary>
        /// This variable the number number of the service, used to sort the services
        /// </summary>
        private int m_nOrderNumber;
        /// <summary>
        /// Filled lazily by the Permissions property.
        /// </summary>
        private MDBUser.MDBServicePermissions m_Permissions;

        /// <summary>
        /// This function initialize the object
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        public MDBService(MDBApplication a_Application)
        {
            m_Application = a_Application;
        }
        /// <summary>
        /// This function initialize the object
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        /// <param name="a_row">a DataRow that contains all information about the service</param>
        public MDBService(MDBApplication a_Application, System.Data.DataRow a_row)
            : this(a_Application)
        {
            // Any failure reading the row is wrapped in an MDBException. OrderNumber is optional
            // and stays 0 when the column is absent.
            try
            {
                m_sCode = a_row["CODE"].ToString();
                m_sDescription = a_row["DESC"].ToString();
                if (a_row.Table.Columns.Contains("OrderNumber"))
                {
                    m_nOrderNumber = MDBUtilities.ToInt(a_row["OrderNumber"]);
                }
            }
            catch (MDBException ex)
            {
                throw new MDBException("MDBService load error", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("MDBService load error", ex);
            }
        }
        public MDBService(MDBApplication a_Application, MDB_CategoriaElemento a_obj)
            : this(a_Application, a_obj.GetDataRow())
        {

        }
        /// <summary>
        /// This function lets you update a table
        /// </summary>
        /// <param name="a_sField">The field that you will update</param>
        /// <param name="a_Value">The new value</param>
        private void UpdateField(string a_sField, object a_Value)
        {
            try
            {
                string sWhere = string.Format("{0}={1}",
                    m_Application.DbProvider.ValidateName("CODE"),
                    m_Application.DbProvider.ValidateValue(m_sCode));
                m_Application.DbProvider.UpdateField("$$CATEGORIAELEMENTO", a_sField, a_Value, sWhere);
            }
            catch (MDBException ex)
            {
                throw new MDBException("Can't update field [" + a_sField + "] in table [$$CATEGORIAELEMENTO]", ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("Can't update field [" + a_sField + "] in table [$$CATEGORIAELEMENTO]", ex);
            }
        }
        private static bool CheckExistField(MDBApplication a_Application, string a_sFieldName)
        {
            return (a_Application.DbProvider.ColumnExist("$$CATEGORIAELEMENTO", a_sFieldName));
        }
        /// <summary>
        /// Crea un nuovo servizio all'interno di una applicazione.
        /// Se il servizio esiste gi nell'applicazione il metodo ritorna
        /// semplicemente il riferimento al servizio gi esistente.<br />
        /// Se il servizio non esiste il metodo crea un nuovo servizio e aggiorna 
        /// la collezione MDBApplication.Services.
        /// </summary>
        /// <param name="a_Application"> l'istanza di MDBApplication a cui affidare il servizio
        /// </param>
        /// <param name="a_sCode">Il codice del servizio
        /// </param>
        /// <param name="a_sDescription">La descrizione del servizio
        /// </param>
        public static MDBService CreateService(MDBApplication a_Application, string a_sCode, string a_sDescription)
        {
            try
            {
                // The code must be exactly two characters; class codes begin with it, as Classes
                // shows.
                if (a_sCode == null || a_sCode.Length != 2)
                {
                    throw new MDBException("[Code] value must have length 2 symbols."); //codice non valido
                }

                //controllo se il servizio esiste gi
                String l_sql = String.Format("select count({0}) from {1} where {0}={2}"
                    , a_Application.DbProvider.ValidateName("Code")
                    , a_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO")
                    , a_Application.DbProvider.ValidateValue(a_sCode));

                object l_Count = a_Application.DbProvider.ExecuteScalar(l_sql);
                // If the code already exists, the cached service is returned and nothing is
                // inserted. A NULL count counts as absent.
                if (l_Count != DBNull.Value && l_Count.ToString() != "0")
                    return a_Application.Services[a_sCode];

                MDBMap l_map = new MDBMap();
                l_map.Add("Code", a_sCode);
                l_map.Add("Desc", a_sDescription);

                int l_nNum = -1;

                // The OrderNumber column is optional. When it exists, the new service gets max+1:
                // a maximum of 4 gives 5, and an empty table gives 1. Otherwise l_nNum stays -1
                // and the new service keeps Position 0.
                if (CheckExistField(a_Application, "OrderNumber"))
                {
                    // calcolo dell'ultimo numero di ordinamento...
                    string l_sQuery = string.Format("select max({0}) from {1}"
                        , a_Application.DbProvider.ValidateName("OrderNumber")
                        , a_Application.DbProvider.ValidateName("$$CATEGORIAELEMENTO"));
                    object l_oTemp = a_Application.DbProvider.ExecuteScalar(l_sQuery);
                    l_nNum = ((l_oTemp == DBNull.Value) ? 0 : Convert.ToInt32(l_oTemp));

                    // "incremento" dell'ultimo numero di ordinamento...
                    l_map.Add("OrderNumber", ++l_nNum);
                }

                a_Application.DbProvider.ExecuteInsert("$$CATEGORIAELEMENTO", l_map);

                MDBService l_Service = new MDBService(a_Application);
                l_Service.m_sCode = a_sCode;
                l_Service.m_sDescription = a_sDescription;
                if (l_nNum != -1)
                    l_Service.m_nOrderNumber = l_nNum;
                a_Application.Services.Add(l_Service);
                return l_Service;
            }
            catch (MDBException ex)
            {
                throw new MDBException("[MDBService]: can't create new service. " + ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new MDBException("[MDBService]: can't create new service.", ex);
            }
        }
        /// <summary>
        /// Permette di ottenere l'instanza di MDBApplication sul quale  stato
        /// definito questo servizio
        /// </summary>
        /// <value>L'instanza di MDBApplication utilizzata da questo servizio</value>
        public MDBApplication Application
        {
            get
            {
                return m_Application;

            }

        }
        /// <summary>
        /// Consente di ottenere e ridefinire il nome univoco del servizio
        /// </summary>
        /// <remarks>Il nome di un servizio deve:
        /// <ol>
        /// <li>avere una lunghezza di 2 caratteri</li>
        /// <li>non devono esistere altri servizi con lo stesso nome</li>
        /// </ol>
        /// Se una delle condizioni non  verificata, viene rilanciata
        /// una MDBException
        /// </remarks>
        public string Code
        {
            get
            {
                return m_sCode;
            }

            set
            {
                // Assigning the same code does nothing. This check is ordinal, but the duplicate
                // check below ignores case and also meets this service. A rename that only changes
                // case is therefore rejected.
                if (value == this.m_sCode)
                    return;

                DbBaseProvider l_DBProv = this.m_Application.DbProvider;

                try
                {
                    if ((value == null) || (value.Length != 2))
                    {
                        throw new MDBException("[MDBService] : can't rename service to [" + value + "]. The name must be 2 symbols long");
                    }


                    foreach (MDBService oService in m_Application.Services)
                    {
                        if (string.Compare(value, oService.Code, true) == 0)
                        {
                            throw new MDBException("[MDBService] : can't rename service to [" + value + "]. Service with such code already exists");
                        }
                    }

                    // Class codes are rewritten in the same transaction as the service row, so the
                    // two-character prefix stays in step. Any failure rolls back both.
                    l_DBProv.BeginTransaction();

                    // cambio nome servizio per ogni classe appartenente al servizio
                    foreach (MDBClass l_oClass in this.Classes)
                        l_oClass.Code = value + l_oClass.Code.Substring(2);
                    // UpdateField finds the row by the old m_sCode, so this call must come before
                    // m_sCode is assigned.
                    this.UpdateField("CODE", value);
                    m_sCode = value;

                    l_DBProv.CommitTransaction();
                }
                catch (MDBException ex)
                {
                    l_DBProv.RollbackTransaction();
                    throw new MDBException("[MDBService] : can't rename service", ex);
                }
                catch (Exception ex)
                {
                    l_DBProv.RollbackTransaction();
                    throw new MDBException("[MDBService] : can't rename service", ex);
                }
            }
        }
        /// <summary>
        /// This property lets you return and set the service description
        /// </summary>
        public string Description
        {
            get
            {
                return m_sDescription;

            }

            set
            {
                if (m_sDescription == value)
                    return;
                this.UpdateField("DESC", value);
                m_sDescription = value;
            }
        }

        /// <summary>
        /// This property lets you return the MDBClasss collection for this service
        /// </summary>
        public MDBClasses Classes
        {
            get
            {
                try
                {
                    // Built once from all the application's classes whose first two characters
                    // match the code, ignoring case. A class code shorter than two characters
                    // throws here and is wrapped.
                    if (m_Classes == null)
                    {
                        m_Classes = new MDBClasses();
                        foreach (MDBClass oClass in m_Application.GetAllClasses())
                        {
                            if (String.Compare(m_sCode, oClass.Code.Substring(0,2), true) == 0)
                                m_Classes.Add(oClass);
                        }
                    }
                    return m_Classes;
                }
                catch (MDBException ex)
                {
                    throw new MDBException("[MDBService]: Can't read classes", ex);
                }
                catch (Exception ex)
                {
                    throw new MDBException("[MDBService]: Can't read classes", ex);
                }
            }
        }

        /// <summary>
        /// This function lets you return the position of this service
        /// </summary>
        public int Position
        {
            get
            {
                return m_nOrderNumber;
            }
            internal set
            {
                m_nOrderNumber = value;
            }
        }

        /// <summary>
        /// Indica se il servizio  il primo dell'applicazione
        /// </summary>
        public bool IsFirst
        {
            get
            {
                // True when no service has a lower OrderNumber; every service tied at the lowest
                // number counts as first.
                foreach (MDBService oService in m_Application.Services)
                {
                    if (m_nOrderNumber > oService.Position)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Indica se il servizio  l'ultimo dell'applicazione
        /// </summary>
        public bool IsLast
        {
            get
            {
                // True when no service has a higher OrderNumber; every service tied at the highest
                // number counts as last.
                foreach (MDBService oService in m_Application.Services)
                {
                    if (m_nOrderNumber < oService.Position)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Consente di rendere questo servizio il precedente di quello attuale
        /// </summary>
        public void MovePrevious()
        {
            // Swaps OrderNumber with the nearest lower service, first in the database and then in
            // memory, and swaps the two entries in Services.
            if (IsFirst)
                return;
            DataTable l_dt = null;
            DbBaseProvider l_dbprovider = this.m_Application.DbProvider;
            try
            {
                l_dbprovider.BeginTransaction();

                string l_sql = string.Format("select top 1 {0} from {1} where {2}<{3} order by {2} desc"
                    , l_dbprovider.ValidateName("CODE")
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(m_nOrderNumber));

                l_dt = l_dbprovider.GetTableData(l_sql);
                MDBService l_service = null;

                if (l_dt.Rows.Count > 0)
                {
                    //trovato il servizio
                    l_service = this.m_Application.Services[l_dt.Rows[0][0].ToString()];
                }
                else //resource not exists
                {
                    // There is no lower row, so there is nothing to swap; the empty transaction is
                    // committed.
                    l_dbprovider.CommitTransaction();
                    return;
                }

                l_sql = string.Format("update {0} set {1}={2} where {3}={4}"
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(m_nOrderNumber)
                    , l_dbprovider.ValidateName("Code")
                    , l_dbprovider.ValidateValue(l_service.Code));
                l_dbprovider.ExecuteCommand(l_sql);
                // l_service.Position still holds the neighbour's old number here, because the
                // in-memory swap happens only afterwards.
                l_sql = string.Format("update {0} set {1}={2} where {3}={4}"
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(l_service.Position)
                    , l_dbprovider.ValidateName("Code")
                    , l_dbprovider.ValidateValue(m_sCode));
                l_dbprovider.ExecuteCommand(l_sql);

                int l_nNum = l_service.Position;
                l_service.Position = this.m_nOrderNumber;
                this.m_nOrderNumber = l_nNum;

                // aggiorna ordine di lettura collezione classi servizi
                m_Application.Services.Reverse(m_Application.Services.IndexByCode(l_service.Code), 2);

                l_dbprovider.CommitTransaction();
            }
            catch
            {
                // Any failure rolls back both updates. The in-memory positions are changed only
                // after both updates have run.
                l_dbprovider.RollbackTransaction();
                throw new MDBException(this, "can't write new position");
            }
        }


        /// <summary>
        /// Consente di rendere questo servizio il successivo di quello attuale
        /// </summary>
        public void MoveNext()
        {
            // The same swap as MovePrevious, with the nearest higher service.
            if (IsLast)
                return;

            DataTable l_dt = null;
            DbBaseProvider l_dbprovider = this.m_Application.DbProvider;
            MDBService l_service = null;
            try
            {
                l_dbprovider.BeginTransaction();

                string l_sql = string.Format("select top 1 {0} from {1} where {2}>{3} order by {2}"
                    , l_dbprovider.ValidateName("CODE")
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(m_nOrderNumber));

                l_dt = l_dbprovider.GetTableData(l_sql);

                if (l_dt.Rows.Count > 0)
                {
                    //trovato il servizio
                    l_service = this.m_Application.Services[l_dt.Rows[0][0].ToString()];
                }
                else //resource not exists
                {
                    l_dbprovider.CommitTransaction();
                    return;
                }

                l_sql = string.Format("update {0} set {1}={2} where {3}={4}"
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(m_nOrderNumber)
                    , l_dbprovider.ValidateName("Code")
                    , l_dbprovider.ValidateValue(l_service.Code));
                l_dbprovider.ExecuteCommand(l_sql);

                l_sql = string.Format("update {0} set {1}={2} where {3}={4}"
                    , l_dbprovider.ValidateName("$$CATEGORIAELEMENTO")
                    , l_dbprovider.ValidateName("OrderNumber")
                    , l_dbprovider.ValidateValue(l_service.Position)
                    , l_dbprovider.ValidateName("Code")
                    , l_dbprovider.ValidateValue(m_sCode));
                l_dbprovider.ExecuteCommand(l_sql);

                int l_nNum = l_service.Position;
                l_service.Position = this.m_nOrderNumber;
                this.m_nOrderNumber = l_nNum;

                // aggiorna ordine di lettura collezione classi servizi
                m_Application.Services.Reverse(m_Application.Services.IndexByCode(this.Code), 2);

                l_dbprovider.CommitTransaction();
            }
            catch
            {
                l_dbprovider.RollbackTransaction();
                throw new MDBException(this, "can't write new position");
            }
        }
        public MDBUser.MDBServicePermissions Permissions
        {
            get
            {
                // Taken from the user who is current at first access and cached afterwards.
                if (m_Permissions == null)
                    m_Permissions = m_Application.CurrentUser.ServicePermissions(this);
                return m_Permissions;
            }
        }
    }

    /// <summary>
    /// Row mapping of $$CATEGORIAELEMENTO, keyed by CODE. OrderNumber is nullable because that
    /// column is optional.
    /// </summary>
    [MDB_DBClass_Def(TableName = "$$CATEGORIAELEMENTO", KeyFieldName = "CODE")]
    public class MDB_CategoriaElemento : MDB_DBClass
    {
        [MDB_DBColumn]
        public string CODE { get; set; }

        [MDB_DBColumn(Size = 255)]
        public string DESC { get; set; }

        [MDB_DBColumn]
        public int? OrderNumber { get; set; }

        public MDB_CategoriaElemento()
        {
            Initialize(this);
        }
        public MDB_CategoriaElemento(MDBApplication p_Application)
            : base (p_Application)
        {
            Initialize(this);
        }
    }
}
