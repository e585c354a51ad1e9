using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TelneVia;
using System.Threading.Tasks;

namespace TelneVia
{
    /// <summary>
    /// This class provides functions that let you manage user security
    /// </summary>
    public class MDBSecurity
    {
        /// <summary>
        /// This property contains the MDBApplication object
        /// </summary>
        private MDBApplication m_Application;
        /// <summary>
        /// This property contains the MDBUsers object
        /// </summary>
        private MDBUsers m_Users = null;
        /// <summary>
        /// This property contains the MDBUserGroup object
        /// </summary>
        private MDBUserGroups m_UserGroups = null;
        /// <summary>
        /// This property contains the MDBLanguage object
        /// </summary>
        private MDBLanguages m_Languages = null;
        /// <summary>
        /// This property contains the MDBDocumentAuthorities object
        /// </summary>
        private MDBDocumentAuthorities m_Authorities = null;

        /// <summary>
        /// Create the MDBSecurity object
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        public MDBSecurity(MDBApplication a_Application)
        {
            m_Application = a_Application;
        }

        /// <summary>
        /// This function lets you return the users collection
        /// </summary>
        public MDBUsers Users
        {
            // The users are loaded on first access and the same collection is returned afterwards.
            get
            {
                if (m_Users == null)
                    m_Users = this.GetAllUsers();

                return m_Users;
            }
        }

        public MDBUserGroups UserGroups
        {
            get
            {
                // Created on first access and reused afterwards.
                if (m_UserGroups == null)
                    m_UserGroups = new MDBUserGroups(this.m_Application);

                return this.m_UserGroups;
            }
        }

        /// <summary>
        /// Restituisce la collezione dei linguaggi disponibili nel database e
        /// configurati tramite il cms
        /// </summary>
        /// <exception cref="MDBException">Eccezione rilanciata dai livelli inferiori</exception>
        public MDBLanguages Languages
        {
            get
            {
                if (m_Languages == null)
                {
                    m_Languages = new MDBLanguages(this.m_Application);
                }

                return m_Languages;
            }
        }

        /// <summary>
        /// This function lets you return the authorities collection
        /// </summary>
        public MDBDocumentAuthorities DocumentPermissions
        {
            get
            {
                // Taken from the document catalog on first access; later reads return that same
                // reference.
                if (m_Authorities == null)
                    m_Authorities = this.m_Application.DocumentCatalog.Authorities;
                return m_Authorities;
            }
        }

        /// <summary>
        /// This function lets you create a user group
        /// </summary>
        /// <param name="a_sGroupName">the user group name</param>
        public MDBUserGroup CreateUserGroup(string a_sGroupName)
        {
            return MDBUserGroup.CreateUserGroup(a_sGroupName, this.m_Application);
        }

        /// <summary>
        /// Permette la creazione di un nuovo linguaggio definito da un nome. Il
        /// nome non ha altre restrizioni oltre a quella di essere una stringa non
        /// vuota e di non avere un nome uguale a quelle di altri linguaggi gi
        /// presenti all'interno dell'archivio
        /// </summary>
        /// <param name="a_sLanguageName">Nome del linguaggio da creare</param>
        public void CreateLanguage(string a_sLanguageName)
        {
            // Empty names are rejected. Duplicates are checked case-insensitively against the
            // loaded languages before the database is touched.
            if (String.IsNullOrEmpty(a_sLanguageName))
                throw new MDBException(this, "Language name can not be empty");

            foreach (MDBLanguage l_Language in this.Languages)
                if (String.Compare(l_Language.Name, a_sLanguageName, true) == 0)
                    throw new MDBException(this, String.Format("The language with name '{0}' already exist", a_sLanguageName));

            MDBMap l_oMap = new MDBMap();
            l_oMap.Add("Name", a_sLanguageName);
            DbBaseProvider l_DBProv = this.m_Application.DbProvider;
            try
            {
                // The insert, the ID read-back and the cache update run in one transaction. The
                // new ID is found by name, which the duplicate check above makes unique among the
                // loaded languages.
                l_DBProv.BeginTransaction();
                l_DBProv.ExecuteInsert("$$S_Languages", l_oMap);
                string sSQL = String.Format("select {0} from {1} where {2}={3}"
                    , l_DBProv.ValidateName("ID")
                    , l_DBProv.ValidateName("$$S_Languages")
                    , l_DBProv.ValidateName("Name")
                    , l_DBProv.ValidateValue(a_sLanguageName));
                int l_nPrimaryKey = Convert.ToInt32(l_DBProv.ExecuteScalar(sSQL));
                this.Languages.Add(new MDBLanguage(m_Application, l_nPrimaryKey, a_sLanguageName));
                l_DBProv.CommitTransaction();
            }
            catch (MDBException ex)
            {
                // Undoes the insert and rethrows with the language name attached.
                l_DBProv.RollbackTransaction();
                throw new MDBException("Language '" + a_sLanguageName + "' was not added",ex);
            }
        }

        /// <summary>
        /// This function lets you create a new document constraint
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        /// <param name="a_nUserGroupID">the user group ID</param>
        /// <param name="a_nCategoryID">the category ID</param>
        /// <param name="a_nTypeID">the type ID</param>
        public MDBDocumentAuthority CreateDocumentConstraint(MDBApplication a_Application, int a_nUserGroupID, int a_nCategoryID, int a_nTypeID)
        {
            return MDBDocumentAuthority.CreateAuthority(a_Application, a_nUserGroupID, a_nCategoryID, a_nTypeID);
        }

        /// <summary>
        /// This function lets you create a new document constraint
        /// </summary>
        /// <param name="a_Application">the MDBApplication object</param>
        /// <param name="a_UserGroup">the user group object</param>
        /// <param name="a_Category">the category object</param>
        /// <param name="a_Type">the type object</param>
        public MDBDocumentAuthority CreateDocumentConstraint(MDBApplication a_Application, MDBUserGroup a_UserGroup, MDBDocumentCategory a_Category, MDBDocumentType a_Type)
        {
            return MDBDocumentAuthority.CreateAuthority(a_Application, a_UserGroup, a_Category, a_Type);
        }

        /// <summary>
        /// This function lets you return all users
        /// </summary>
        public MDBUsers GetAllUsers()
        {
            // Reads the whole $$S_Users table into a new collection on every call; only the Users
            // property keeps a result.
            MDBUsers l_ret = new MDBUsers(this.m_Application);
            MDBTable l_Table = new MDBTable(this.m_Application, "$$S_Users", false);
            l_Table.Fill();

            foreach (DataRow l_Row in l_Table.DataSource.Rows)
            {
                l_ret.Add(new MDBUser(m_Application, l_Row));
            }

            return l_ret;
        }

        /// <summary>
        /// This function returns a user
        /// </summary>
        /// <param name="p_field">the field name</param>
        /// <param name="p_value">the field value</param>
        private async Task<MDBUser> getUserByField(string p_field, object p_value, bool p_sync)
        {
            // Both sides go through lower(), so the match ignores case.
            string sql = string.Format("select * from {0} where lower({1}) = lower({2})",
                                            m_Application.Vn("$$S_Users"),
                                            m_Application.Vn(p_field),
                                            m_Application.Vv(p_value));
            DataTable l_DT;
            // With p_sync the method never awaits and completes synchronously. The blocking
            // wrappers can therefore call GetResult on a task that has already finished.
            if (p_sync)
                l_DT = m_Application.DbProvider.GetTableData(sql);
            else
                l_DT = await m_Application.DbProvider.GetTableDataAsync(sql);

            // Returns null unless exactly one row matches, so several matching rows also give
            // null.
            if (l_DT.Rows.Count.Equals(1))
                return new MDBUser(this.m_Application, l_DT.Rows[0]);
            return null;
        }

        /// <summary>
        /// This function returns a user
        /// </summary>
        /// <param name="a_sToken">the user token</param>
        public Task<MDBUser> getUserByTokenAsync(string a_sToken)
        {
            return getUserByField("Token", a_sToken, false);
        }

        public MDBUser getUserByToken(string a_sToken)
        {
            // GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in
            // an AggregateException.
            return getUserByField("Token", a_sToken, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This function returns a user
        /// </summary>
        /// <param name="a_nID">the user ID</param>
        public Task<MDBUser> getUserAsync(int a_nID)
        {
            return getUserByField("ID", a_nID, false);
        }
        public MDBUser getUser(int a_nID)
        {
            return getUserByField("ID", a_nID, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// This function returns a user
        /// </summary>
        /// <param name="a_sUserName">the user name</param>
        public MDBUser getUser(string a_sUserName)
        {
            return getUserByField("Name", a_sUserName, true).GetAwaiter().GetResult();
        }
        public Task<MDBUser> getUserAsync(string a_sUserName)
        {
            return getUserByField("Name", a_sUserName, false);
        }

        public MDBUser getUserByPassword(string p_password)
        {
            return getUserByField("Password", p_password, true).GetAwaiter().GetResult();
        }

        public Task<MDBUser> getUserByPasswordAsync(string p_password)
        {
            return getUserByField("Password", p_password, false);
        }


        /// <summary>
        /// This function returns a user
        /// </summary>
        /// <param name="a_sEmail">the user e-mail</param>
        private async Task<List<MDBUser>> getUsersByEmailAsync(string a_sEmail, bool p_sync)
        {
            // Several users may share an e-mail address, so a list is returned. The comparison
            // ignores case.
            string sql = string.Format("select * from {0} where lower({1}) = lower({2})",
                                            m_Application.Vn("$$S_Users"),
                                            m_Application.Vn("EMail"),
                                            m_Application.Vv(a_sEmail));
            DataTable l_DT;
            if(p_sync)
                l_DT = m_Application.DbProvider.GetTableData(sql);
            else
                l_DT = await m_Application.DbProvider.GetTableDataAsync(sql);

            // Returns null, not an empty list, when no user matches.
            if (l_DT.Rows.Count == 0)
                return null;
            
            List<MDBUser> l_oUser = new List<MDBUser>();
            foreach (DataRow l_DR in l_DT.Rows)
            {
                l_oUser.Add(new MDBUser(this.m_Application, l_DR));
            }
            return l_oUser;
        }
        public Task<List<MDBUser>> getUsersByEmailAsync(string a_sEmail)
        {
            return getUsersByEmailAsync(a_sEmail, false);
        }
        public List<MDBUser> getUsersByEmail(string a_sEmail)
        {
            return getUsersByEmailAsync(a_sEmail, true).GetAwaiter().GetResult();
        }
        private async Task<MDBUserGroups> GetUserGroupsAsync (int p_userId, bool p_sync)
        {
            // The groups the user belongs to, through the $$S_Authority links. Only Name and ID
            // are selected.
            string sql = string.Format("select {0},{3} from {1},{2} where {1}.{3}={2}.{4} and {2}.{5}={6}"
                , m_Application.Vn("Name")
                , m_Application.Vn("$$S_Groups")
                , m_Application.Vn("$$S_Authority")
                , m_Application.Vn("ID")
                , m_Application.Vn("GroupID")
                , m_Application.Vn("UserID")
                , m_Application.Vv(p_userId));

            DataTable l_DT;
            if (p_sync)
                l_DT = m_Application.DbProvider.GetTableData(sql);
            else
                l_DT = await m_Application.DbProvider.GetTableDataAsync(sql);

            MDBUserGroups l_ret = new MDBUserGroups();
            foreach (DataRow dr in l_DT.Rows)
                l_ret.Add(new MDBUserGroup(this.m_Application, dr));
            return l_ret;
        }
        public Task<MDBUserGroups> GetUserGroupsAsync(int p_userId)
        {
            return GetUserGroupsAsync(p_userId, false);
        }
        public MDBUserGroups GetUserGroups(int p_userId)
        {
            return GetUserGroupsAsync(p_userId, true).GetAwaiter().GetResult();
        }

        public async Task<MDBUserGroups> GetGroupsAsync()
        {
            MDBUserGroups l_group = new MDBUserGroups();
            // select $$S_Groups.ID, $$S_Groups.Name,  $$S_Groups.ExpirationPassword
            // from $$S_Groups
            // order by $$S_Groups.Name
            StringBuilder sb = new StringBuilder();
            // All groups, ordered by name.
            sb.AppendFormat("select {0}.{1},{0}.{2},{0}.{3}"
                            , m_Application.Vn("$$S_Groups")
                            , m_Application.Vn("ID")
                            , m_Application.Vn("Name")
                            , m_Application.Vn("ExpirationPassword"));
                           
            sb.AppendFormat(" from {0}", m_Application.Vn("$$S_Groups"));

            sb.AppendFormat(" order by {0}.{1}", m_Application.Vn("$$S_Groups"), m_Application.Vn("Name"));

            await m_Application.DbProvider.ExecuteCommandAsync(sb.ToString());
            MDB_DBClassList<MDB_Group> l_ret = new MDB_DBClassList<MDB_Group>(m_Application);
            await  l_ret.Load_FromQueryAsync(sb.ToString());
            
            foreach (MDB_Group row in l_ret)
                l_group.Add(new MDBUserGroup(this.m_Application, row));

            return l_group;
        }

        public async Task<MDBUserGroup> GetGroupAsync(int p_groupId)
        {
            MDB_Group l_group = new MDB_Group(m_Application);
            await l_group.Load_FromDBAsync(p_groupId);

            return new MDBUserGroup (this.m_Application, l_group);
        }
        public async Task<IEnumerable<string>> GetGroupsPermissionAsync(string p_nome_tabella, string p_id_gruppo)
        {
            int l_idGruppo;
            // A value that does not parse leaves l_idGruppo at 0, so the query then looks for
            // group ID 0.
            int.TryParse(p_id_gruppo, out l_idGruppo);

            StringBuilder l_sb = new StringBuilder();
            //                                                            TS_ColumnSecurity   AllowToView
            l_sb.AppendFormat("select {0}.{1} ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));
            l_sb.AppendFormat("from {0} ", m_Application.Vn("$$S_ColumnSecurity"));
            l_sb.AppendFormat(" inner join {0} on {0}.{1}={2}.{3}", m_Application.Vn("$$S_Groups"), m_Application.Vn("ID"), m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("GroupID"));
            l_sb.AppendFormat(" inner join {0} on {0}.{1}={2}.{3}", m_Application.Vn("$$S_Columns"), m_Application.Vn("ID"), m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("ColumnID"));
            l_sb.AppendFormat(" inner join {0} on {0}.{1}={2}.{3}", m_Application.Vn("$$S_Tables"), m_Application.Vn("ID"), m_Application.Vn("$$S_Columns"), m_Application.Vn("TableID"));
            l_sb.AppendFormat(" where {0}.{1}={2} and {3}.{4}={5}", m_Application.Vn("$$S_Tables"), m_Application.Vn("Name"), m_Application.Vv(p_nome_tabella), m_Application.Vn("$$S_Groups"), m_Application.Vn("ID"), m_Application.Vv(l_idGruppo));
            
            l_sb.AppendFormat(" group by {0}.{1} ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));
            // AllowToView is in the GROUP BY, so HAVING can refer to it. On PostgreSQL the boolean
            // is tested directly. Other providers use max(abs(...))>0, so any non-zero flag counts
            // as allowed.
            if (m_Application.DbProvider.DbProvider == EDbProvider.PostgreSql)
                //p: aggiunta in group by
                l_sb.AppendFormat(" having {0}.{1}", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));
            else
                l_sb.AppendFormat(" having max(abs({0}.{1}))>0", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));
            

            IEnumerable<string> l_ret = await m_Application.DbProvider.GetDataAsync <string>(l_sb.ToString());
            return l_ret;
        }

        /// <summary>
        /// Creates an enabled user with LanguageID 1, stores it, adds it to Users and attaches it
        /// to the given group. Only the columns put into the map are written.
        /// </summary>
        public MDBUser CreateLDAPUser(string p_username, string p_email, int p_id_auth_provider, MDBUserGroup p_Group)
        {
            MDBUser l_NewUtente = new MDBUser(this.m_Application);

            l_NewUtente.Name = p_username;
            l_NewUtente.Enabled = true;
            l_NewUtente.EMail = p_email;
            l_NewUtente.id_auth_provider = p_id_auth_provider;

            MDBMap l_oMap = new MDBMap();

            l_oMap.Add("Name", l_NewUtente.Name);
            l_oMap.Add("Enabled", l_NewUtente.Enabled);
            l_oMap.Add("Email", l_NewUtente.EMail);
            l_oMap.Add("id_auth_provider", l_NewUtente.id_auth_provider);
            l_oMap.Add("LanguageID", 1);



            // The identity returned by the insert becomes the object's ID before the user is
            // cached and attached, so the group link uses the stored key.
            l_NewUtente.ID = this.m_Application.DbProvider.ExecuteInsert_GetIdentity("$$S_Users", l_oMap);
            m_Application.Security.Users.Add(l_NewUtente);

            p_Group.AttachUser(l_NewUtente);

            return l_NewUtente;
        }
    }
}
