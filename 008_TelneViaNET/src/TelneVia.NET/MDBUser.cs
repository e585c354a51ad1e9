/*
 * Holds one user of the $$S_Users table in memory and handles logging that user on, locking,
 * password changes, deletion and the permission checks that build on the user's groups.
 * Constructors and the Logon overloads fill the fields through InstantiateFromDataRow. Most
 * property setters write their own column to the database at once through UpdateField, so the ID
 * must be set before any setter runs. Credential logon loads the row through MDB_User and then
 * checks the password against LDAP hosts or against the stored value. It counts failures and, at a
 * configured limit, locks the account through SetLock, which also sends an email. Most operations
 * are a private method with a p_sync flag plus public sync and async wrappers, so both paths run
 * the same steps, and the nested classes work out view, edit, create and delete states by
 * combining every group the user belongs to.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.DirectoryServices.Protocols;
using System.Net;
using TelneVia.Email;
using System.Text;
using Renci.SshNet;
using System;
using System.Text.RegularExpressions;
using TelneVia.DBClasses;
using TelneVia.Security;

namespace TelneVia {
    public class MDBUser {
        /// <summary>
        /// Supplies the database provider, the configuration values, the caches and the security
        /// catalogues that every method here relies on.
        /// </summary>
        private MDBApplication m_Application;

        private string m_sUserName;

        /// <summary>
        /// Holds the Password column exactly as stored. LogonAsync compares it either with the
        /// SHA-1 hex from EncryptPassword or with the plain typed value.
        /// </summary>
        private string m_sPassword;
        private int m_nLanguageID;
        private string m_sFirstName;
        private string m_sLastName;
        private bool m_bEnabled;
        private string m_sEMail;
        private System.DateTime? m_dtPassword;
        private System.DateTime? m_dLastLogon;
        private int? m_id_auth_provider;
        private string m_sToken;
        private string m_sMfaGuid;
        private int m_nAttemptsIncorrectPassword;
        private bool m_bIsLocked;
        private System.DateTime? m_dCreationDate;
        private System.DateTime? m_dDisablingDate;
        private string m_sPassword_history;
        private string m_sLocked_note;
        private int? m_id_entity_category;
        /// <summary>
        /// Null until GetGroups, GetGroupsAsync, the setter or the MDB_User constructor fills it.
        /// Once set, this class never reloads it by itself.
        /// </summary>
        private MDBUserGroups m_UserGroups;
        private MDBUserTheme m_UserTheme;

        /// <summary>
        /// Copies the fields from the MDB_User's data row through the DataRow constructor. Only
        /// when the object carries its groups does it wrap each one in an MDBUserGroup, so
        /// GetGroups returns them without a query. When groups is null, the groups are loaded
        /// lazily on first use.
        /// </summary>
        public MDBUser(MDBApplication a_Application, MDB_User a_obj)
            : this(a_Application, a_obj.GetDataRow()) {
            if (a_obj.groups != null) {
                MDBUserGroups l_myGrouos = new MDBUserGroups();
                foreach (MDB_Group a_group in a_obj.groups) 
                    l_myGrouos.Add(new MDBUserGroup(a_Application, a_group));

                this.UserGroups = l_myGrouos;
            }
        }

        /// <summary>
        /// -1 marks an instance not yet bound to a row. UpdateField puts this value in its WHERE
        /// clause, so a setter on an unbound instance targets ID = -1.
        /// </summary>
        private int m_nID = -1;

        /// <summary>
        /// Leaves every field at its default; the fields are filled later through the Logon
        /// overloads or InstantiateFromDataRow.
        /// </summary>
        internal MDBUser(MDBApplication a_Application) {
            m_Application = a_Application;
        }

        /// <summary>
        /// Sets only ID, name, password and language without reading the database; every other
        /// field keeps its default.
        /// </summary>
        internal MDBUser(MDBApplication a_Application, int a_nID, string a_sUserName, string a_sPassword, int a_nLanguageID) {
            m_Application = a_Application;
            m_nID = a_nID;
            m_sUserName = a_sUserName;
            m_sPassword = a_sPassword;
            m_nLanguageID = a_nLanguageID;
        }

        internal MDBUser(MDBApplication a_Application, System.Data.DataRow a_Row) {
            m_Application = a_Application;
            InstantiateFromDataRow(a_Row);
        }

        /// <summary>
        /// Loads the user whose name matches without regard to case and whose Password column
        /// equals the given value exactly, so with hashed storage the caller must pass the hash.
        /// Zero matching rows and several matching rows both throw MDBException.
        /// </summary>
        internal MDBUser(MDBApplication a_Application, string userName, string password) {
            m_Application = a_Application;
            MDBTable l_TableUsers = a_Application.GetTable("$$S_Users", false);
            l_TableUsers.Fill(string.Format(" lower({0}) = lower({1}) AND {2} = {3}", a_Application.DbProvider.ValidateName("Name"), a_Application.DbProvider.ValidateValue(userName), a_Application.DbProvider.ValidateName("Password"), a_Application.DbProvider.ValidateValue(password)));
            if (l_TableUsers.Rows.Count == 1) {
                InstantiateFromDataRow(l_TableUsers.Rows[0]);
            } else {
                throw new MDBException(this, "[MDBUser]: user not find");
            }
        }

        /// <summary>
        /// Exactly one row with this ID must exist; otherwise MDBException is thrown.
        /// </summary>
        public MDBUser(MDBApplication a_Application, int a_UserID) {
            m_Application = a_Application;
            MDBTable l_TableUsers = a_Application.GetTable("$$S_Users", false);
            l_TableUsers.Fill(string.Format(" {0} = {1} ", a_Application.DbProvider.ValidateName("ID"), a_Application.DbProvider.ValidateValue(a_UserID)));
            if (l_TableUsers.Rows.Count == 1) {
                InstantiateFromDataRow(l_TableUsers.Rows[0]);
            } else {
                throw new MDBException(this, "[MDBUser]: user not find");
            }
        }

        /// <summary>
        /// Unlike the credential lookups, the name comparison here has no lower() or UPPER()
        /// wrapping, so case handling depends on the database collation. Duplicate rows throw just
        /// as a missing user does.
        /// </summary>
        public MDBUser(MDBApplication a_Application, string a_UserName) {
            m_Application = a_Application;
            MDBTable l_TableUsers = a_Application.GetTable("$$S_Users", false);
            l_TableUsers.Fill(string.Format(" {0} = {1} ", a_Application.DbProvider.ValidateName("Name"), a_Application.DbProvider.ValidateValue(a_UserName)));
            if (l_TableUsers.Rows.Count == 1) {
                InstantiateFromDataRow(l_TableUsers.Rows[0]);
            } else {
                throw new MDBException(this, "[MDBUser]: user not find");
            }
        }

        /// <summary>
        /// Checks a user name and password and returns a LoginResponse. A missing or locked user
        /// stops at once. Users with an id_auth_provider are checked against LDAP hosts, all others
        /// against the stored password. Each failed attempt increments attempts_incorrect_password
        /// and saves it, and reaching the configured maximum locks the account. Only on success
        /// does this instance receive the row's values; LastLogon and the counter are then updated.
        /// </summary>
        private async Task<LoginResponse> LogonAsync(string p_userName, string p_password, bool p_sync) {
            // Both sides go through lower(), so 'MRossi' and 'mrossi' find the same row; the
            // password is not part of this filter.
            string l_Filter = $" lower({m_Application.Vn("Name")}) = lower({m_Application.Vv(p_userName)}) ";
            MDB_User l_user = new MDB_User(m_Application);
            
            // The limit comes from the PasswordErrorControl value in the security section and is 5
            // when that value is empty. A value that is not an integer makes Convert.ToInt32
            // throw.
            var max_attempts_incorrect_password_ = m_Application.GetConfigValue("PasswordErrorControl", "security");
            int max_attempts_incorrect_password = max_attempts_incorrect_password_.HasValue() ? Convert.ToInt32(max_attempts_incorrect_password_) : 5;


            // With p_sync true every awaited branch is skipped, so the task is already complete
            // when it returns and the blocking wrappers never wait on another thread.
            if (p_sync)
                l_user.Load_FromDBFilter(l_Filter);
            else
                await l_user.Load_FromDBFilterAsync(l_Filter);

            // A missing user and a wrong password both give INVALID_CREDENTIAL, so the response
            // does not reveal which one happened; an unknown name touches no counter.
            if (!l_user.ExistInDB) // se non trovo l'utente
                return new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);

            // A locked user is rejected before any password check, so failed attempts stop
            // counting once the lock is on.
            if (l_user.is_locked)
                return new LoginResponse(false, EnumLoginResponse.USER_BLOCKED);

            if (l_user.id_auth_provider != null) { // se provider ldap contatto i server di autenticazione
                MDB_DBClassList<MDB_S_LDAP_Hosts> l_hosts = new MDB_DBClassList<MDB_S_LDAP_Hosts>(m_Application);
                // l_Filter is reused here to select the LDAP hosts that belong to the user's
                // provider.
                l_Filter = $" {m_Application.Vn("id_auth_provider")} = {m_Application.Vv(l_user.id_auth_provider)}";

                bool l_authenticated = false;

                if (p_sync)
                    l_hosts.Load_FromDB(l_Filter);
                else
                    await l_hosts.Load_FromDBAsync(l_Filter);

                // Starts as SUCCESS. Only l_authenticated decides whether the login passed;
                // afterwards this value is used just to detect NO_CONNECTION_LDAP_SERVER.
                LoginResponse l_loginResponse = new LoginResponse(true, EnumLoginResponse.SUCCESS);

                // Hosts are tried in ascending PriorityOrder. An exception caught by the outer
                // handler is logged and the next host is tried. Every other outcome, whether the
                // user was found or not, breaks out of the loop, so a later host is consulted only
                // after such a failure.
                foreach (MDB_S_LDAP_Hosts host in l_hosts.OrderBy(p => p.PriorityOrder)) {
                    try {
                        // The host's own Username and Password are bound first so that the
                        // directory can be searched for the user's entry.
                        LdapConnection ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(host.Url));

                        if (host.UseSSL) {
                            ldapConnection.SessionOptions.SecureSocketLayer = true;
                        }

                        ldapConnection.AuthType = AuthType.Basic;

                        ldapConnection.Bind(new NetworkCredential(host.Username, host.Password));

                        // The user name is escaped before it goes into the filter template, so
                        // characters such as * or ( in the typed name cannot change the structure
                        // of the LDAP filter.
                        string filter = MDBUtilities.ParseTemplateText(host.FilterUserTemplate, new Dictionary<string, object>() { { "username", EscapeLdapFilterValue(p_userName) } });

                        var searchRequest = new SearchRequest(host.FilterDN, filter, SearchScope.Subtree, "*");
                        SearchResponse res = (SearchResponse)ldapConnection.SendRequest(searchRequest);

                        // No entry, or more than one, ends the loop with l_authenticated still
                        // false, and below that counts as a wrong password.
                        if (res.Entries.Count == 0)
                            break;

                        if (res.Entries.Count > 1)
                            break;

                        try {
                            var user             = res.Entries[0];
                            // An empty password is refused before the bind because LDAP treats a
                            // simple bind with a name and an empty password as an unauthenticated
                            // bind, which can succeed without any password check.
                            if (string.IsNullOrEmpty(p_password)) {
                                l_loginResponse = new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);
                                break;
                            }
                            // Binding again with the found entry's distinguished name and the
                            // typed password is the actual credential check; a wrong password
                            // raises LdapException.
                            ldapConnection.Bind(new NetworkCredential(user.DistinguishedName, p_password));
                            l_authenticated      = true;
                            l_loginResponse      = new LoginResponse(true, EnumLoginResponse.SUCCESS);
                            break;

                        }
                        catch (System.DirectoryServices.Protocols.LdapException ex_ldap) {
                            // Error code 49 is LDAP invalidCredentials. Any other LDAP error also
                            // ends the loop but leaves the response as it was.
                            if(ex_ldap.ErrorCode == 49)
                                l_loginResponse = new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);
                            break;
                        }

                    }
                    catch (Exception ex) {
                        // A failure to reach or search this host is recorded as
                        // NO_CONNECTION_LDAP_SERVER and the loop goes on; a later host that
                        // succeeds overwrites it.
                        Application.Log_Error(ex);
                        l_loginResponse = new LoginResponse(false, EnumLoginResponse.NO_CONNECTION_LDAP_SERVER);
                    }
                }

                // When the last recorded outcome is a connection failure, the method returns
                // without counting a failed attempt, because the password was never checked.
                if (l_loginResponse.loginResponse == EnumLoginResponse.NO_CONNECTION_LDAP_SERVER)
                    return l_loginResponse;

                // All three failure branches handle the counter the same way: increment it, lock
                // when it equals the limit, then save. The test is for equality, so with a limit
                // of 5 the fifth failure locks. Because locked users return early, the count does
                // not normally go past the limit.
                if (!l_authenticated) {
                    l_user.attempts_incorrect_password++;
                    if (l_user.attempts_incorrect_password == max_attempts_incorrect_password) {
                        // SetLock toggles is_locked; the user is known to be unlocked here, so the
                        // toggle locks it. SetLock saves the row first and then throws
                        // MDBEndUserException when no email or ApplicationUrl is set. In that case
                        // the exception leaves this method after the lock and the counter are
                        // already stored.
                        string note = $"Bloccato dopo {max_attempts_incorrect_password} tentativi inserimento password, in data {DateTime.Now.ToStringITA()}";
                        if (p_sync)
                            SetLock(l_user, note);
                        else
                            await SetLockAsync(l_user, note);
                    }

                    // Saves the incremented counter whether or not the lock was set.
                    if (p_sync)
                        l_user.Save_ToDB();
                    else
                        await l_user.Save_ToDBAsync();
                            
                    return new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);
                }
            }
            else {
                // An empty password for a local user counts as a failed attempt without anything
                // being compared.
                if (string.IsNullOrEmpty(p_password)) {
                    l_user.attempts_incorrect_password++;
                    if (l_user.attempts_incorrect_password == max_attempts_incorrect_password) {
                        string note = $"Bloccato dopo {max_attempts_incorrect_password} tentativi inserimento password, in data {DateTime.Now.ToStringITA()}";
                        if (p_sync)
                            SetLock(l_user, note);
                        else
                            await SetLockAsync(l_user, note);
                    }

                    if (p_sync)
                        l_user.Save_ToDB();
                    else
                        await l_user.Save_ToDBAsync();

                    return new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);
                }

                // With EncryptPassword configured, the typed password is hashed the same way it is
                // stored; otherwise it is compared as typed.
                string l_Password = m_Application.GetConfigValueBool("EncryptPassword") ? EncryptPassword(p_password) : p_password;
                // The check fails unless the prepared value equals the stored one, or the plain
                // typed value equals a stored value that is not a 40-character uppercase hex
                // string. Example: with encryption on and 'secret123' stored, typing secret123
                // hashes to something else but still passes through the plain branch. When the
                // stored value looks like such a hex digest, only l_Password can match it.
                if (l_Password != l_user.Password && (p_password != l_user.Password || Regex.IsMatch(l_user.Password, "^[0-9A-F]{40}$"))) {
                    l_user.attempts_incorrect_password++;
                    if (l_user.attempts_incorrect_password == max_attempts_incorrect_password) {
                        string note = $"Bloccato dopo {max_attempts_incorrect_password} tentativi inserimento password, in data {DateTime.Now.ToStringITA()}";
                        if (p_sync)
                            SetLock(l_user, note);
                        else
                            await SetLockAsync(l_user, note);
                    }

                    if (p_sync)
                        l_user.Save_ToDB();
                    else
                        await l_user.Save_ToDBAsync();


                    return new LoginResponse(false, EnumLoginResponse.INVALID_CREDENTIAL);
                }
            }


            // This instance takes the user's values before LastLogon and the counter change, so
            // afterwards it still holds the previous LastLogon and the old attempt count.
            InstantiateFromDataRow(l_user.GetDataRow());
            // SkipHistoryOfValues is set only around this save and is reset right after it.
            m_Application.SkipHistoryOfValues = true;
            l_user.LastLogon = m_Application.db.Now;
            l_user.attempts_incorrect_password = 0;
            if (p_sync)
                l_user.Save_ToDB();
            else
                await l_user.Save_ToDBAsync();
            m_Application.SkipHistoryOfValues = false;

            return new LoginResponse(true, EnumLoginResponse.SUCCESS);
        }

        /// <summary>
        /// Escapes the characters that have special meaning in an LDAP search filter value as a
        /// backslash plus two hex digits, following the RFC 4515 rules. Each character is replaced
        /// on its own, so 'a*b(c)' becomes 'a\2ab\28c\29' and a backslash in the input is never
        /// escaped twice. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string p_value) {
            if (string.IsNullOrEmpty(p_value))
                return p_value;

            StringBuilder l_sb = new StringBuilder();
            foreach (char l_char in p_value) {
                switch (l_char) {
                    case '\\':
                        l_sb.Append("\\5c");
                        break;
                    case '*':
                        l_sb.Append("\\2a");
                        break;
                    case '(':
                        l_sb.Append("\\28");
                        break;
                    case ')':
                        l_sb.Append("\\29");
                        break;
                    case '\0':
                        l_sb.Append("\\00");
                        break;
                    default:
                        l_sb.Append(l_char);
                        break;
                }
            }
            return l_sb.ToString();
        }

        /// <summary>
        /// Returns the whole LoginResponse, including the reason for a failure.
        /// </summary>
        public Task<LoginResponse> LogonAsync(string p_userName, string p_password) {
            return LogonAsync(p_userName, p_password, false);
        }

        /// <summary>
        /// Runs the synchronous path and keeps only the loginSuccess flag of the response.
        /// </summary>
        public bool Logon(string p_userName, string p_password) {
            return LogonAsync(p_userName, p_password, true).GetAwaiter().GetResult().loginSuccess;
        }

        /// <summary>
        /// Loads the user by ID and fills this instance without checking any password or lock
        /// state. It returns false, and leaves the fields unchanged, when no row or several rows
        /// match.
        /// </summary>
        private async Task<bool> LogonAsync(int p_userID, bool p_sync) {

            string l_field = $"{m_Application.Vn("ID")} = {m_Application.Vv(p_userID)}";
            string l_cmdSQL = $"select * from {m_Application.Vn("$$S_Users")} where {l_field}";

            DataTable l_DataTable;
            if (p_sync)
                l_DataTable = m_Application.DbProvider.GetTableData(l_cmdSQL);
            else
                l_DataTable = await m_Application.DbProvider.GetTableDataAsync(l_cmdSQL);

            if (l_DataTable.Rows.Count == 1) {
                InstantiateFromDataRow(l_DataTable.Rows[0]);
                return true;
            }
            return false;
            
        }

        public Task<bool> LogonAsync(int p_userID) {
            return LogonAsync(p_userID, false);
        }

        public bool Logon(int p_userID) {
            return LogonAsync(p_userID, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Works like the ID overload but matches the name through UPPER. Two names that differ
        /// only in case give two rows and therefore a false result.
        /// </summary>
        private async Task<bool> LogonAsync(string p_userName, bool p_sync) {
            string l_strField = $"UPPER({m_Application.Vn("Name")}) = UPPER({m_Application.Vv(p_userName)})";
            string l_cmdSQL =$"select * from {m_Application.Vn("$$S_Users")} where {l_strField}";

            DataTable l_DataTable;
            if (p_sync)
                l_DataTable = m_Application.DbProvider.GetTableData(l_cmdSQL);
            else
                l_DataTable = await m_Application.DbProvider.GetTableDataAsync(l_cmdSQL);

            if (l_DataTable.Rows.Count == 1) {
                InstantiateFromDataRow(l_DataTable.Rows[0]);
                return true;
            }
            return false;
            
        }

        public Task<bool> LogonAsync(string p_userName) {
            return LogonAsync(p_userName, false);
        }

        public bool Logon(string p_userName) {
            return LogonAsync(p_userName, true).GetAwaiter().GetResult();
        }

        public MDBApplication Application {
            get { return m_Application; }
        }

        public int ID {
            get { return m_nID; }
            set { m_nID = value; }
        }

        /// <summary>
        /// The setters that call UpdateField write their column to $$S_Users right away. An
        /// unchanged value is skipped, so no update statement runs for it.
        /// </summary>
        public string Name
        {
            get { return m_sUserName; }
            set
            {
                if (m_sUserName == value)
                    return;
                // The field is assigned only after the update succeeds, so when UpdateField
                // throws, the in-memory value stays as it was.
                UpdateField("Name", value);
                m_sUserName = value;
            }
        }

        public string EMail
        {
            get { return m_sEMail; }
            set
            {
                if (m_sEMail == value)
                    return;
                UpdateField("EMail", value);
                m_sEMail = value;
            }
        }

        /// <summary>
        /// This setter and LastLogon have no equality check, so every assignment issues an update
        /// even when the value is the same.
        /// </summary>
        public System.DateTime? DateChangePassword
        {
            get => m_dtPassword;
            set {
                UpdateField("DateChangePassword", value);
                m_dtPassword = value;
            }
        }

        public System.DateTime? LastLogon
        {
            get { return m_dLastLogon; }
            set {
                UpdateField("LastLogon", value);
                m_dLastLogon = value;
            }
        }

        public string FirstName
        {
            get { return m_sFirstName; }
            set
            {
                if (m_sFirstName == value)
                    return;
                UpdateField("FirstName", value);
                m_sFirstName = value;
            }
        }

        public string LastName
        {
            get { return m_sLastName; }
            set
            {
                if (m_sLastName == value)
                    return;
                UpdateField("LastName", value);
                m_sLastName = value;
            }
        }

        /// <summary>
        /// Looks the language up in the security catalogue on every read using the stored ID.
        /// Assigning null is ignored rather than clearing the ID.
        /// </summary>
        public MDBLanguage Language
        {
            get { return m_Application.Security.Languages.GetItemById(m_nLanguageID); }
            set
            {
                if (value == null || m_nLanguageID == value.ID)
                    return;
                UpdateField("LanguageID", value.ID);
                m_nLanguageID = value.ID;
            }
        }

        /// <summary>
        /// The value is written exactly as given; callers such as SetNewPassword do the hashing.
        /// </summary>
        public string Password
        {
            get { return m_sPassword; }
            set
            {
                if (m_sPassword == value)
                    return;
                UpdateField("Password", value);
                m_sPassword = value;
            }
        }

        public bool Enabled
        {
            get => m_bEnabled;
            set {
                if (m_bEnabled == value)
                    return;
                UpdateField("Enabled", value);
                m_bEnabled = value;
            }
        }

        public string Token
        {
            get { return m_sToken; }
            set
            {
                if (m_sToken == value)
                    return;
                UpdateField("Token", value);
                m_sToken = value;
            }
        }

        /// <summary>
        /// Only the in-memory field changes here, and nothing is written to the database, unlike
        /// most other setters.
        /// </summary>
        public int? id_auth_provider
        {
            get { return m_id_auth_provider; }
            set
            {
                m_id_auth_provider = value;
            }
        }

        public string Mfa_Guid
        {
            get { return m_sMfaGuid; }
            set
            {
                if (m_sMfaGuid == value)
                    return;
                UpdateField("mfa_guid", value);
                m_sMfaGuid = value;
            }
        }

        public int AttemptsIncorrectPassword
        {
            get { return m_nAttemptsIncorrectPassword; }
            set
            {
                if (m_nAttemptsIncorrectPassword == value)
                    return;
                UpdateField("attempts_incorrect_password", value);
                m_nAttemptsIncorrectPassword = value;
            }
        }

        public bool IsLocked
        {
            get { return m_bIsLocked; }
            set
            {
                if (m_bIsLocked == value)
                    return;
                UpdateField("is_locked", value);
                m_bIsLocked = value;
            }
        }

        public System.DateTime? CreationDate
        {
            get { return m_dCreationDate; }
            set
            {
                if (m_dCreationDate == value)
                    return;
                UpdateField("creation_date", value);
                m_dCreationDate = value;
            }
        }

        public System.DateTime? DisablingDate
        {
            get { return m_dDisablingDate; }
            set
            {
                if (m_dDisablingDate == value)
                    return;
                UpdateField("disabling_date", value);
                m_dDisablingDate = value;
            }
        }

        public string Password_history
        {
            get { return m_sPassword_history; }
            set
            {
                if (m_sPassword_history == value)
                    return;
                UpdateField("password_history", value);
                m_sPassword_history = value;
            }
        }

        public string Locked_note
        {
            get { return m_sLocked_note; }
            set
            {
                if (m_sLocked_note == value)
                    return;
                UpdateField("locked_note", value);
                m_sLocked_note = value;
            }
        }

        /// <summary>
        /// As with id_auth_provider, this setter does not call UpdateField.
        /// </summary>
        public int? id_entity_category
        {
            get { return m_id_entity_category; }
            set
            {
                m_id_entity_category = value;
            }
        }



        /// <summary>
        /// Assigning replaces the cached groups; assigning null makes the next GetGroups call load
        /// them again.
        /// </summary>
        public MDBUserGroups UserGroups
        {
            get => m_UserGroups;
            set => m_UserGroups = value;
        }

        /// <summary>
        /// Loads the groups through Security only the first time. An empty collection is still
        /// cached, because only null triggers a load.
        /// </summary>
        private async Task<MDBUserGroups> GetGroupsAsync(bool p_sync) {
            if (m_UserGroups == null) {
                if (p_sync)
                    m_UserGroups = m_Application.Security.GetUserGroups(ID);
                else
                    m_UserGroups = await m_Application.Security.GetUserGroupsAsync(ID);
            }
            return m_UserGroups;
        }

        public Task<MDBUserGroups> GetGroupsAsync() {
            return GetGroupsAsync(false);
        }

        public MDBUserGroups GetGroups() {
            return GetGroupsAsync(true).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Created on first read for the current m_nID. Reading it before the ID is set ties the
        /// theme to -1, and later ID changes do not refresh it.
        /// </summary>
        public MDBUserTheme UserTheme
        {
            get
            {
                if (m_UserTheme == null)
                {
                    m_UserTheme = new MDBUserTheme(this.Application, this.m_nID);
                }

                return m_UserTheme;
            }
            set
            {
                m_UserTheme = value;
            }
        }

        /// <summary>
        /// Maps each document category the user may use to the highest PERMISSION_ID that any of
        /// the user's groups holds for it. For example, if group 3 has permission 1 and group 7 has
        /// permission 2 on category 10, the grouped max gives 2 for category 10. Rows with a
        /// permission below 1, or with a category ID not found in the document catalogue, are left
        /// out.
        /// </summary>
        public Dictionary<MDBDocumentCategory, EDocumentPermission> GetEnabledDocumentCategories()
        {
            Dictionary<MDBDocumentCategory, EDocumentPermission> l_Ret = new Dictionary<MDBDocumentCategory, EDocumentPermission>();
            StringBuilder l_sbSQL = new StringBuilder();

            l_sbSQL.AppendFormat("select {0},max({1}) as PERMISSION_ID "
                , m_Application.DbProvider.ValidateName("CATEGORY_ID")
                , m_Application.DbProvider.ValidateName("PERMISSION_ID")
                );
            l_sbSQL.AppendFormat("from {0} "
                    , m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")
                );
            // The group IDs come from GetGroups, so the first call may load the groups.
            l_sbSQL.AppendFormat("where {0} in ({1}) "
                , m_Application.DbProvider.ValidateName("GROUP_ID")
                , GetGroups().get_CommaSeparatedIds()
                );
            l_sbSQL.AppendFormat("group by {0} "
                    , m_Application.DbProvider.ValidateName("CATEGORY_ID")
                );



            foreach (DataRow l_Row in m_Application.DbProvider.GetTableData(l_sbSQL.ToString()).Rows)
            {
                MDBDocumentCategory l_Category = m_Application.DocumentCatalog.Categories.GetItemById(l_Row["CATEGORY_ID"].ToInt());
                int l_Permission = l_Row["PERMISSION_ID"].ToInt();
                // The integer is cast straight to EDocumentPermission.
                if (l_Permission >= 1 && l_Category != null)
                    l_Ret.Add(l_Category, (EDocumentPermission)l_Permission);
            }
            return l_Ret;
        }

        /// <summary>
        /// Runs the same grouped query, then keeps only the categories that the given class lists
        /// in DocumentCategories.
        /// </summary>
        public Dictionary<MDBDocumentCategory, EDocumentPermission> GetEnabledDocumentCategoriesClass(MDBClass p_class)
        {
            Dictionary<MDBDocumentCategory, EDocumentPermission> l_Ret = new Dictionary<MDBDocumentCategory, EDocumentPermission>();
            StringBuilder l_sbSQL = new StringBuilder();

            l_sbSQL.AppendFormat("select {0},max({1}) as PERMISSION_ID "
                , m_Application.DbProvider.ValidateName("CATEGORY_ID")
                , m_Application.DbProvider.ValidateName("PERMISSION_ID")
                );
            l_sbSQL.AppendFormat("from {0} "
                    , m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY")
                );
            l_sbSQL.AppendFormat("where {0} in ({1}) "
                , m_Application.DbProvider.ValidateName("GROUP_ID")
                , GetGroups().get_CommaSeparatedIds()
                );
            l_sbSQL.AppendFormat("group by {0} "
                    , m_Application.DbProvider.ValidateName("CATEGORY_ID")
                );
            
            foreach (DataRow l_Row in m_Application.DbProvider.GetTableData(l_sbSQL.ToString()).Rows)
            {
                MDBDocumentCategory l_cat =  m_Application.DocumentCatalog.Categories.GetItemById(l_Row["CATEGORY_ID"].ToInt());
                if (l_cat != null && p_class.DocumentCategories.Any(p => p.ID == l_cat.ID))
                {
                    int l_Permission = l_Row["PERMISSION_ID"].ToInt();
                    if (l_Permission >= 1 && l_cat != null)
                        l_Ret.Add(l_cat, (EDocumentPermission)l_Permission);
                }
            }
            return l_Ret;
        }

        /// <summary>
        /// Hashes the password with SHA-1 after prefixing a fixed salt and returns the digest as
        /// uppercase hex without dashes, which is 40 characters. That is the form LogonAsync
        /// recognises by regex. An empty password is hashed without the salt, and a null password
        /// throws on psw.Equals.
        /// </summary>
        public static string EncryptPassword(string psw) {
            string salt = "<PASSWORD_SALT>";
            string psw_salted = psw.Equals(string.Empty) ? string.Empty : salt + psw;

            var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(psw_salted);
            return BitConverter.ToString(sha1.ComputeHash(inputBytes)).Replace("-", "");
        }

        #region Security
        /// <summary>
        /// Returns a holder whose View and Edit start as Undefined; nothing is read from the
        /// database.
        /// </summary>
        [System.ComponentModel.Description("ColumnPermissions")]
        public MDBUser.MDBColumnPermissions GetColumnPermissions(MDBColumn a_Column) {
            return new MDBUser.MDBColumnPermissions(a_Column, this);
        }

        /// <summary>
        /// The returned object queries the database in its constructor.
        /// </summary>
        [System.ComponentModel.Description("ColumnGroupPermissions")]
        public MDBColumnGroupPermissions ColumnGroupPermissions(MDBColumnGroup a_ColumnGroup) {
            return new MDBColumnGroupPermissions(a_ColumnGroup, this);
        }

        /// <summary>
        /// Loads view and edit synchronously before returning, so every call runs a query.
        /// </summary>
        [System.ComponentModel.Description("ClassPermissions")]
        public MDBClassPermissions ClassPermissions(MDBClass a_Class) {
            MDBClassPermissions l_Ret = new MDBClassPermissions(a_Class, this);
            l_Ret.LoasPermissions();
            return l_Ret;
        }

        [System.ComponentModel.Description("ServicePermissions")]
        public MDBServicePermissions ServicePermissions(MDBService a_Service) {
            return new MDBServicePermissions(a_Service, this);
        }

        /// <summary>
        /// Document permissions are worked out on demand by the View and Edit getters of the
        /// returned object.
        /// </summary>
        [System.ComponentModel.Description("DocumentPermissions")]
        public MDBDocumentPermissions DocumentPermissions(MDBDocument a_Document) {
            return new MDBDocumentPermissions(a_Document, this);
        }

        /// <summary>
        /// Uses the application passed in rather than this user's; the documents are filtered
        /// through each document's own Permission.
        /// </summary>
        public MDBUserDocuments Documents(MDBApplication a_Application) {
            return new MDBUserDocuments(a_Application);
        }

        /// <summary>
        /// Checks only that the password has at least 8 characters and contains none of Name,
        /// FirstName or LastName, compared without case. With Name 'mrossi', 'XMRossi99' is refused
        /// even though it is long enough. Empty name parts are skipped.
        /// </summary>
        public bool CheckPasswordComplexity(string password) {
            // Le regole sono: 1)8 caratteri minimi; 2)non può contenere le parti del suo username oppure del nome o del cognome.

            if (password.Length < 8)
                return false;

            if ((!string.IsNullOrEmpty(Name) && password.ToLower().Contains(Name.ToLower())) ||
               (!string.IsNullOrEmpty(FirstName) && password.ToLower().Contains(FirstName.ToLower())) ||
               (!string.IsNullOrEmpty(LastName) && password.ToLower().Contains(LastName.ToLower())))
                return false;

            return true;
        }



        /// <summary>
        /// Walks the cached group list from the last index down, so the positions still to be
        /// visited stay valid if DettachUser removes entries during the loop. Any failure is
        /// wrapped in an MDBException.
        /// </summary>
        public void DettachAllGroups() {
            try {
                if (GetGroups().Count == 0)
                    return;
                
                for (int i = GetGroups().Count -1; i >=0 ; i--) {
                    GetGroups()[i].DettachUser(this);
                }
            }
            catch (MDBException l_exc) {
                throw new MDBException(this, "All groups dettaching error", l_exc);
            }
            catch (System.Exception exc) {
                throw new MDBException(this, "All groups dettaching error", exc);
            }
        }

        /// <summary>
        /// Deletes the user's rows from the listed tables and then the user record through
        /// Security.Users, all inside one transaction. When a transaction is already active, the
        /// method joins it and leaves the commit or rollback to whoever opened it. Tables that do
        /// not exist are skipped and their names returned, so an empty list means every table was
        /// present.
        /// </summary>
        public List<string> Delete() {
            DbBaseProvider l_pr = m_Application.DbProvider;
            bool l_bTransActiveOld = l_pr.TransactionActive;
            List<string> l_RemMessages = new List<string>();
            try {
                if (!l_bTransActiveOld)
                    l_pr.BeginTransaction();

                // Maps each table to the column that holds the user ID; for $$S_Users that is its
                // own ID column.
                var l_listOfTablesAndFields = new Dictionary<string, string>() {
                    { "$$CAMPISUMMARY", "USERID" }
                    , { "$$CHARTS", "USERID" }
                    , { "$$ClassLayouts", "UserID" }
                    , { "$$CONFIG_SOMMARIO_VALORI", "UserID" }
                    , { "$$FDOStyles", "UserID" }
                    , { "$$GridLayouts", "UserID" }
                    , { "$$GroupLayouts", "UserID" }
                    , { "$$MAPLOCATIONS", "UserID" }
                    , { "$$Redlines", "UserID" }
                    , { "$$USER_THEME", "USERID" }
                    , { "$$NOTES_REMINDERS_DESTINATARI", "user_id" }
                    , { "wf_notifiche_destinatari", "user_id" }
                    , { "wf_user_layouts", "user_id" }
                    , { "$$S_Authority", "UserID" }
                    , { "$$S_Sessions", "UserID" }
                    , { "$$S_Users", "ID" }
                };


                foreach (KeyValuePair<string, string> kv in l_listOfTablesAndFields) {
                    if (m_Application.DbProvider.TableExist(kv.Key)) {
                        string l_cmdSQL = $"delete from {m_Application.DbProvider.ValidateName(kv.Key)} where {m_Application.DbProvider.ValidateName(kv.Value)}={l_pr.ValidateValue(m_nID)}";
                        l_pr.ExecuteCommand(l_cmdSQL);
                    }
                    else
                        l_RemMessages.Add(kv.Key);
                }

                // The in-memory users collection is updated after the SQL deletes and inside the
                // same try, so a failure here also rolls back a transaction this method opened.
                m_Application.Security.Users.Delete(this);

                if (!l_bTransActiveOld)
                    l_pr.CommitTransaction();
            }
            catch (MDBException exc) {
                // The rollback runs only when this method began the transaction; either way the
                // error is rethrown with the user name.
                if (!l_bTransActiveOld)
                    l_pr.RollbackTransaction();
                throw new MDBException("Can't delete user '" + m_sUserName + "'", exc);
            }
            catch (System.Exception exc) {
                if (!l_bTransActiveOld)
                    l_pr.RollbackTransaction();
                throw new MDBException("Can't delete user '" + m_sUserName + "'", exc);
            }
            return l_RemMessages;
        }
        #endregion


        /// <summary>
        /// Updates one column of $$S_Users for the row whose ID equals m_nID and wraps any failure
        /// in an MDBException that names the field.
        /// </summary>
        private void UpdateField(string a_sField, object a_Value) {
            try {
                m_Application.DbProvider.UpdateField("$$S_Users", a_sField,  a_Value, string.Format("{0}={1}", m_Application.DbProvider.ValidateName("ID"), m_Application.DbProvider.ValidateValue(m_nID)));
            }
            catch (MDBException exc) {
                throw new MDBException(this, string.Format("updating error: table [$$S_Users], field [{0}]", a_sField), exc);
            }
            catch (System.Exception exc) {
                throw new MDBException(this, string.Format("updating error: table [$$S_Users], field [{0}]", a_sField), exc);
            }
        }

        /// <summary>
        /// Copies every user column from the row into the fields, so the row must contain all of
        /// these columns. Nullable columns keep their null through the ...Null conversions. The
        /// cached groups and theme are not reset.
        /// </summary>
        internal void InstantiateFromDataRow(DataRow a_Row) {
            m_nID = a_Row["ID"].ToInt();
            m_sUserName = MDBUtilities.ToString(a_Row["Name"]);
            m_sPassword = MDBUtilities.ToString(a_Row["Password"]);
            m_nLanguageID = a_Row["LanguageID"].ToInt();
            m_sFirstName = MDBUtilities.ToString(a_Row["FirstName"]);
            m_sLastName = MDBUtilities.ToString(a_Row["LastName"]);
            m_bEnabled = a_Row["Enabled"].ToBool();
            m_sEMail = MDBUtilities.ToString(a_Row["EMail"]);
            m_dtPassword = a_Row["DateChangePassword"].ToDateTimeNull();
            m_dLastLogon = a_Row["LastLogon"].ToDateTimeNull();
            m_sToken = MDBUtilities.ToString(a_Row["Token"]);
            m_id_auth_provider = a_Row["id_auth_provider"].ToIntNull();
            m_sMfaGuid = MDBUtilities.ToString(a_Row["mfa_guid"]);
            m_nAttemptsIncorrectPassword = a_Row["attempts_incorrect_password"].ToInt();
            m_bIsLocked = a_Row["is_locked"].ToBool();
            m_dCreationDate = a_Row["creation_date"].ToDateTimeNull();
            m_dDisablingDate = a_Row["disabling_date"].ToDateTimeNull();
            m_sPassword_history = MDBUtilities.ToString(a_Row["password_history"]);
            m_sLocked_note = MDBUtilities.ToString(a_Row["locked_note"]);
            m_id_entity_category = a_Row["id_entity_category"].ToIntNull();
        }



        #region Helpers
        /// <summary>
        /// True when any of the user's groups is named administrators, ignoring case; the first
        /// read loads the groups.
        /// </summary>
        public bool IsAdministrator {
            get {
                foreach (MDBUserGroup l_group in GetGroups()) {
                    if (l_group.Name.ToLower() == "administrators")
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Decided from the user name alone, not from any group.
        /// </summary>
        public bool IsSuperAdmin {
            get {
                return Name.ToLower() == "administrator" || Name.ToLower() == "supportadmin";
            }
        }

        /// <summary>
        /// Maps the language name to a culture code. A missing language, or any name not listed,
        /// falls back to it-IT.
        /// </summary>
        public string GetCulture() {
            switch (Language != null ? Language.Name.ToLower() : string.Empty) {
                case "english":
                    return "en-EN";
                case "deutsch":
                    return "de-DE";
                case "italiano":
                    return "it-IT";
                case "portugues":
                    return "pt-PT";
                case "espanol":
                    return "es-ES";
                default:
                    return "it-IT";
            }
        }

        /// <summary>
        /// Loads the API paths granted to every user through their groups, each row tagged with its
        /// user ID, and stores them in the application cache under EnabledApiPaths. Later calls
        /// reuse the cached list. The result is filtered by the application's CurrentUser.ID, not
        /// by this instance's ID.
        /// </summary>
        private async Task<IEnumerable<global::DbProviderModels.Security.ApiPathUserApiModel>> Get_Enabled_Api_PathsAsync(bool p_sync) {
            var enabledApiPath = m_Application.GetCacheValue<IEnumerable<global::DbProviderModels.Security.ApiPathUserApiModel>>("EnabledApiPaths");
            if (enabledApiPath == null) {
                var l_stable_api_path = m_Application.Vn("$$S_Api_Paths");
                var l_stable_api_authority = m_Application.Vn("$$S_Api_Authority");
                var l_stable_group = m_Application.Vn("$$S_Groups");
                var l_stable_authority = m_Application.Vn("$$S_Authority");


                StringBuilder l_sb = new StringBuilder();
                // distinct drops the duplicate rows that appear when a user reaches the same path
                // through several groups.
                l_sb.AppendFormatNewLine("select distinct {0}.*,{1}.{2} as userid ", l_stable_api_path, l_stable_authority, m_Application.Vn("UserID"));
                l_sb.AppendFormatNewLine("from {0} join {1} on {0}.id = {1}.id_path ", l_stable_api_path, l_stable_api_authority);
                l_sb.AppendFormatNewLine("join {0} on {0}.{2} = {1}.{3} ", l_stable_group, l_stable_api_authority, m_Application.Vn("ID"), m_Application.Vn("GroupID"));
                l_sb.AppendFormatNewLine("join {0} on {1}.{2} = {0}.{3} ", l_stable_authority, l_stable_group, m_Application.Vn("ID"), m_Application.Vn("GroupID"));

                if (p_sync)
                    enabledApiPath = m_Application.db.GetData<global::DbProviderModels.Security.ApiPathUserApiModel>(l_sb.ToString());
                else
                    enabledApiPath = await m_Application.db.GetDataAsync<global::DbProviderModels.Security.ApiPathUserApiModel>(l_sb.ToString());

                m_Application.SetCacheValue("EnabledApiPaths", enabledApiPath);
            }

            return enabledApiPath.Where(p => p.userid == m_Application.CurrentUser.ID);
        }

        public Task<IEnumerable<global::DbProviderModels.Security.ApiPathUserApiModel>> Get_Enabled_Api_PathsAsync() {
            return Get_Enabled_Api_PathsAsync(false);
        }

        public IEnumerable<global::DbProviderModels.Security.ApiPathUserApiModel> Get_Enabled_Api_Paths() {
            return Get_Enabled_Api_PathsAsync(true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns true when no API path is enabled for the current user at all, so restrictions
        /// apply only once at least one path has been granted.
        /// </summary>
        private async Task<bool> CheckApiPathAsync(string p_path, string p_action, bool p_sync) {
            IEnumerable<global::DbProviderModels.Security.ApiPathUserApiModel> enabled_paths;

            if (p_sync)
                enabled_paths = Get_Enabled_Api_Paths();
            else
                enabled_paths = await Get_Enabled_Api_PathsAsync();

            if (enabled_paths.Count() == 0)
                return true;

            // Drops everything up to and including the first '~', so '~/api/items' becomes
            // '/api/items'.
            if (p_path.Contains("~"))
                p_path = p_path.Substring(p_path.IndexOf('~') + 1);

            foreach (global::DbProviderModels.Security.ApiPathUserApiModel l_enabled_path in enabled_paths) {
                // Placeholders in braces and '*' are removed from both sides, and the results are
                // compared without case. For example, stored '/api/items/{id}' and request
                // '/api/items/{itemId}' both become '/api/items/' and match, while a request for
                // '/api/items/5' stays different. The action must match as well.
                var l_apipathtoCheck = System.Text.RegularExpressions.Regex.Replace(l_enabled_path.path, @"\{[^{}]*\}|\*", "");
                var l_requestpath = System.Text.RegularExpressions.Regex.Replace(p_path, @"\{[^{}]*\}|\*", "");

                if (string.Equals(l_enabled_path.action, p_action, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(l_apipathtoCheck, l_requestpath, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        public Task<bool> CheckApiPathAsync(string p_path, string p_action) {
            return CheckApiPathAsync(p_path, p_action, false);
        }

        public bool CheckApiPath(string p_path, string p_action) {
            return CheckApiPathAsync(p_path, p_action, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Loads the layouts of the given grid that belong to this instance's ID or are shared
        /// (UserID null). When the argument names a known class, the filter uses the class code;
        /// otherwise the argument is taken as a grid name.
        /// </summary>
        public async Task<MDB_DBClassList<DBClasses.EVTAFENGridLayouts>> GetGridLayoutsAsync(string p_TableNameOrClassCode) {
            var l_ret = new MDB_DBClassList<DBClasses.EVTAFENGridLayouts>(m_Application);

            var l_class = await m_Application.GetClassAsync(p_TableNameOrClassCode);

            if (l_class==null)
                await l_ret.Load_FromDBAsync($"({m_Application.Vn("UserID")}={m_Application.Vv(ID)} or {m_Application.Vn("UserID")} is null) and {m_Application.Vn("GridName")}={m_Application.Vv(p_TableNameOrClassCode)}");
            else
                await l_ret.Load_FromDBAsync($"({m_Application.Vn("UserID")}={m_Application.Vv(ID)} or {m_Application.Vn("UserID")} is null) and {m_Application.Vn("CodificaElemento")}={m_Application.Vv(l_class.Code)}");

            return l_ret;
        }

        /// <summary>
        /// Picks a layout in this order: the current user's layout marked Default, then any layout
        /// of the current user, then the first shared one. Returns null when none exists. Ownership
        /// is compared with the application's CurrentUser.ID.
        /// </summary>
        public async Task<DBClasses.EVTAFENGridLayouts> GetGridDefaultLayoutAsync(string p_TableNameOrClassCode) {
            MDB_DBClassList<DBClasses.EVTAFENGridLayouts> l_layouts = await GetGridLayoutsAsync(p_TableNameOrClassCode);

            // CICLO I LAYOUT CERCANDO PER UTENTE E DEFAULT
            if (l_layouts.Count == 0)
                return null;

            DBClasses.EVTAFENGridLayouts l_result = l_layouts.FirstOrDefault(p => p.Default==true && p.UserID==m_Application.CurrentUser.ID);

            if (l_result != null)
                return l_result;

            l_result = l_layouts.FirstOrDefault(p => p.UserID == m_Application.CurrentUser.ID);

            if (l_result != null)
                return l_result;

            l_result = l_layouts.FirstOrDefault(p => p.UserID == null);

            if (l_result != null)
                return l_result;



            return null;
        }

        /// <summary>
        /// Returns the classes where at least one column can be viewed through any group of the
        /// application's current user. ABS turns a stored -1 into a positive value before the max,
        /// so a max above 0 means some group allows viewing. A class passes the application filter
        /// when its gestione_visibilita_applicazioni flag is null or false, or when
        /// $$table_application_access has a row for its table and this application.
        /// </summary>
        public async Task<MDBClasses> GetEnabledClassesAsync(EApplication p_application) {
            MDBClasses l_CustomClasses = new MDBClasses();

            var l_strSQL = new StringBuilder();
            l_strSQL.Append($"select ");
            l_strSQL.AppendFormatNewLine(" {0}.{1} , {0}.{2} , {0}.{3}, {0}.{4}, {0}.{5}, {0}.{6}, {0}.{7}, {0}.{8} "
                , m_Application.Vn("$$Lista")
                , m_Application.Vn("NomeTabella")
                , m_Application.Vn("Descrizione")
                , m_Application.Vn("CodificaElemento")
                , m_Application.Vn("Services")
                , m_Application.Vn("NomeCampoID")
                , m_Application.Vn("OrderNumber")
                , m_Application.Vn("Tipo")
                , m_Application.Vn("Provider")
                );
            l_strSQL.AppendFormatNewLine(" from {0} ", m_Application.Vn("$$S_Tables"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{3} ", m_Application.Vn("$$Lista"), m_Application.Vn("$$S_Tables"), m_Application.Vn("Name"), m_Application.Vn("NomeTabella"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{3} ", m_Application.Vn("$$S_Columns"), m_Application.Vn("$$S_Tables"), m_Application.Vn("ID"), m_Application.Vn("TableID"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {0}.{1} = {2}.{3} ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("ColumnID"), m_Application.Vn("$$S_Columns"), m_Application.Vn("ID"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{2}", m_Application.Vn("$$S_Authority"), m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("GroupID"));
            
            // The left join picks the access row for the requested application; its id is null
            // when the table is not granted to that application.
            l_strSQL.AppendFormatNewLine(" left join {0} on lower({0}.table_name) = lower({1}.{2}) and {0}.id_application = {3}", m_Application.Vn("$$table_application_access"), m_Application.Vn("$$Lista"), m_Application.Vn("NomeTabella"), ((int)p_application));
            
            l_strSQL.AppendFormatNewLine(" where {0}.{1}={2}  ", m_Application.Vn("$$S_Authority"), m_Application.Vn("UserID"), m_Application.CurrentUser.ID);
            l_strSQL.AppendFormatNewLine(" and ( coalesce({0}.gestione_visibilita_applicazioni,{2})={2} or {1}.id is not null ) ", m_Application.Vn("$$Lista"), m_Application.Vn("$$table_application_access"), m_Application.Vv(false));
            
            // Grouping by the class columns collapses the many column and group rows into one row
            // per class.
            l_strSQL.AppendFormatNewLine(" group by {0}.{1},{0}.{2},{0}.{3},{0}.{4},{0}.{5},{0}.{6},{0}.{7},{0}.{8} "
                , m_Application.Vn("$$Lista")
                , m_Application.Vn("NomeTabella")
                , m_Application.Vn("Descrizione")
                , m_Application.Vn("CodificaElemento")
                , m_Application.Vn("Services")
                , m_Application.Vn("NomeCampoID")
                , m_Application.Vn("OrderNumber")
                , m_Application.Vn("Tipo")
                , m_Application.Vn("Provider")
                );

            // PostgreSQL needs the boolean cast to int before ABS; the other providers take the
            // column directly.
            if (m_Application.DbProvider.DbProvider==EDbProvider.PostgreSql)
                l_strSQL.AppendFormatNewLine(" having max(ABS({0}.{1}::int))>0 ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));
            else
                l_strSQL.AppendFormatNewLine(" having max(abs({0}.{1}))>0 ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("AllowToView"));

            l_strSQL.AppendFormatNewLine(" order by {0}.{1}", m_Application.Vn("$$Lista"), m_Application.Vn("Descrizione"));

            MDB_DBClassList<MDB_Lista> l_ret = new MDB_DBClassList<MDB_Lista>(m_Application);
            await l_ret.Load_FromQueryAsync(l_strSQL.ToString());

            foreach (MDB_Lista item in l_ret) {
                l_CustomClasses.Add(new MDBClass(m_Application, item));
            }

            return l_CustomClasses;
        }

        /// <summary>
        /// Uses the same joins and application filter as GetEnabledClassesAsync but has no HAVING
        /// clause. Every class with column security for the user is returned, with its max view
        /// flag in AppVisibility and with VisibleInMapGuide added.
        /// </summary>
        public async Task<List<MDB_Lista>> GetListaClassiAsync(EApplication p_application) {
            StringBuilder l_strSQL = new StringBuilder();

            string l_maxstring;

            if (m_Application.db.DbProvider == EDbProvider.PostgreSql)
                l_maxstring = $"max(ABS({m_Application.Vn("$$S_ColumnSecurity")}.{m_Application.Vn("AllowToView")}::int))";
            else
                l_maxstring = $"max(ABS({m_Application.Vn("$$S_ColumnSecurity")}.{m_Application.Vn("AllowToView")}))";

            l_strSQL.Append($"select ");
            l_strSQL.AppendFormatNewLine(" {0}.{1} , {0}.{2} , {0}.{3}, {0}.{4}, {0}.{5}, {0}.{6}, {0}.{7}, {0}.{8}, {9} AS AppVisibility, {0}.{10} "
                , m_Application.Vn("$$Lista")
                , m_Application.Vn("NomeTabella")
                , m_Application.Vn("Descrizione")
                , m_Application.Vn("CodificaElemento")
                , m_Application.Vn("Services")
                , m_Application.Vn("NomeCampoID")
                , m_Application.Vn("OrderNumber")
                , m_Application.Vn("Tipo")
                , m_Application.Vn("Provider")
                , l_maxstring
                , m_Application.Vn("VisibleInMapGuide")
                );
            l_strSQL.AppendFormatNewLine(" from {0} ", m_Application.Vn("$$S_Tables"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{3} ", m_Application.Vn("$$Lista"), m_Application.Vn("$$S_Tables"), m_Application.Vn("Name"), m_Application.Vn("NomeTabella"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{3} ", m_Application.Vn("$$S_Columns"), m_Application.Vn("$$S_Tables"), m_Application.Vn("ID"), m_Application.Vn("TableID"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {0}.{1} = {2}.{3} ", m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("ColumnID"), m_Application.Vn("$$S_Columns"), m_Application.Vn("ID"));
            l_strSQL.AppendFormatNewLine(" inner join {0} on {1}.{2} = {0}.{2}", m_Application.Vn("$$S_Authority"), m_Application.Vn("$$S_ColumnSecurity"), m_Application.Vn("GroupID"));
            l_strSQL.AppendFormatNewLine(" left join {0} on lower({0}.table_name) = lower({1}.{2}) and {0}.id_application = {3}", m_Application.Vn("$$table_application_access"), m_Application.Vn("$$Lista"), m_Application.Vn("NomeTabella"), ((int)p_application));
            l_strSQL.AppendFormatNewLine(" where {0}.{1}={2}  ", m_Application.Vn("$$S_Authority"), m_Application.Vn("UserID"), m_Application.CurrentUser.ID);
            l_strSQL.AppendFormatNewLine(" and ( coalesce({0}.gestione_visibilita_applicazioni,{2})={2} or {1}.id is not null ) ", m_Application.Vn("$$Lista"), m_Application.Vn("$$table_application_access"), m_Application.Vv(false));
            l_strSQL.AppendFormatNewLine(" group by {0}.{1},{0}.{2},{0}.{3},{0}.{4},{0}.{5},{0}.{6},{0}.{7},{0}.{8},{0}.{9} "
                , m_Application.Vn("$$Lista")
                , m_Application.Vn("NomeTabella")
                , m_Application.Vn("Descrizione")
                , m_Application.Vn("CodificaElemento")
                , m_Application.Vn("Services")
                , m_Application.Vn("NomeCampoID")
                , m_Application.Vn("OrderNumber")
                , m_Application.Vn("Tipo")
                , m_Application.Vn("Provider")
                , m_Application.Vn("VisibleInMapGuide")
                );
            l_strSQL.AppendFormatNewLine(" order by {0}.{1}", m_Application.Vn("$$Lista"), m_Application.Vn("Descrizione"));

            MDB_DBClassList<MDB_Lista> l_ret = new MDB_DBClassList<MDB_Lista>(m_Application);
            await l_ret.Load_FromQueryAsync(l_strSQL.ToString());

            return l_ret.ToList();
        }

        /// <summary>
        /// Returns the element categories whose CODE is a prefix of the CodificaElemento of at
        /// least one class where the current user has column security, under the same application
        /// filter. No view flag is tested here.
        /// </summary>
        public async Task<MDBServices> GetServiziAbilitatiAsync(EApplication p_application) {
            MDBServices l_CustomClasses = new MDBServices();
            MDB_DBClassList<MDB_CategoriaElemento> l_ret = new MDB_DBClassList<MDB_CategoriaElemento>(m_Application);
            StringBuilder l_strSQL = new StringBuilder();
            l_strSQL.AppendFormatNewLine("select {0}.{1},{0}.{2},{0}.{3} "
                , m_Application.Vn("$$CATEGORIAELEMENTO")
                , m_Application.Vn("CODE")
                , m_Application.Vn("DESC")
                , m_Application.Vn("OrderNumber"));
            l_strSQL.AppendFormatNewLine("  from {0}", m_Application.Vn("$$CATEGORIAELEMENTO"));

            // Only the length function differs: LENGTH on PostgreSQL, Len on the other providers.
            if (m_Application.DbProvider.DbProvider == EDbProvider.PostgreSql)
                l_strSQL.AppendFormatNewLine("  inner join {0} on Substring({0}.{1},1,LENGTH({2}.{3}))={2}.{3} "
                    , m_Application.Vn("$$Lista")
                    , m_Application.Vn("CodificaElemento")
                    , m_Application.Vn("$$CATEGORIAELEMENTO")
                    , m_Application.Vn("CODE"));
            else
                l_strSQL.AppendFormatNewLine("  inner join {0} on Substring({0}.{1},1,Len({2}.{3}))={2}.{3} "
                    , m_Application.Vn("$$Lista")
                    , m_Application.Vn("CodificaElemento")
                    , m_Application.Vn("$$CATEGORIAELEMENTO")
                    , m_Application.Vn("CODE"));

            l_strSQL.AppendFormatNewLine("  inner join {0} on {0}.{1}={2}.{3}"
                , m_Application.Vn("$$S_Tables")
                , m_Application.Vn("Name")
                , m_Application.Vn("$$Lista")
                , m_Application.Vn("NomeTabella"));
            l_strSQL.AppendFormatNewLine("  inner join {0} on {1}.{2}={0}.{3}"
                , m_Application.Vn("$$S_Columns")
                , m_Application.Vn("$$S_Tables")
                , m_Application.Vn("ID")
                , m_Application.Vn("TableID"));
            l_strSQL.AppendFormatNewLine("  inner join {0} on {0}.{1}={2}.{3}"
                , m_Application.Vn("$$S_ColumnSecurity")
                , m_Application.Vn("ColumnID")
                , m_Application.Vn("$$S_Columns")
                , m_Application.Vn("ID"));
            l_strSQL.AppendFormatNewLine("  inner join {0} on {0}.{1}={2}.{1}"
                , m_Application.Vn("$$S_Authority")
                , m_Application.Vn("GroupID")
                , m_Application.Vn("$$S_ColumnSecurity"));
            l_strSQL.AppendFormatNewLine("  left join {0} on lower({0}.table_name) = lower({1}.{2}) and {0}.id_application = {3}", m_Application.Vn("$$table_application_access"), m_Application.Vn("$$Lista"), m_Application.Vn("NomeTabella"), ((int)p_application));
            l_strSQL.AppendFormatNewLine("  where {0}.{1}={2}"
                , m_Application.Vn("$$S_Authority")
                , m_Application.Vn("UserID")
                , m_Application.CurrentUser.ID);
            l_strSQL.AppendFormatNewLine(" and ( coalesce({0}.gestione_visibilita_applicazioni,{2})={2} or {1}.id is not null ) ", m_Application.Vn("$$Lista"), m_Application.Vn("$$table_application_access"), m_Application.Vv(false));
            l_strSQL.AppendFormatNewLine("  group by {0}.{1},{0}.{2},{0}.{3}"
                , m_Application.Vn("$$CATEGORIAELEMENTO")
                , m_Application.Vn("CODE")
                , m_Application.Vn("DESC")
                , m_Application.Vn("OrderNumber"));

            await l_ret.Load_FromQueryAsync(l_strSQL.ToString());
            foreach (var item in l_ret) {
                l_CustomClasses.Add(new MDBService(m_Application, item));
            }

            return l_CustomClasses;
        }

        /// <summary>
        /// Sets a new password for a local user. Users with an auth provider are refused, and so
        /// are passwords that fail MDBPasswordUtility, whose messages are joined into one HTML
        /// list. Each property assignment below is a separate database update that runs at once.
        /// </summary>
        public void SetNewPassword(string p_password) {
            if (id_auth_provider != null)
                throw new MDBEndUserException("Per il recupero della password degli utenti di dominio rivolgersi al proprio amministratore di sistema.");

            MDBPasswordUtility pass_util = new MDBPasswordUtility(Application);
            var v_ret = pass_util.CheckPassword(p_password);
            if (!v_ret.IsValid) {
                throw new MDBEndUserException("La password non rispetta i seguenti requisiti:<br>- "+ string.Join("<br>- ", v_ret.ResultStrings));
            }

            bool l_EncryptPassword = Application.GetConfigValueBool("EncryptPassword");

            // The stored form is kept, hashed when encryption is on, and the history below records
            // that same form.
            Password = l_EncryptPassword ? EncryptPassword(p_password) : p_password;

            // The history is a list separated by ', ' with the newest entry first.
            var l_password_hist = (Password_history.HasValue()) ? Password_history.Split(", ").ToList() : new List<string>();

            // Keeps the four newest entries. With history [d, c, b, a] and new entry e, index 3
            // (a) is removed and e is inserted first, giving [e, d, c, b]. A shorter list just
            // gains the new entry at the front.
            if (l_password_hist.Count() >=4) {
                l_password_hist.RemoveAt(3);
                l_password_hist.Insert(0, Password);
            } else {
                l_password_hist.Insert(0, Password);
            }

            Password_history = string.Join(", ", l_password_hist);
            // Clearing Token and stamping DateChangePassword are the last updates.
            Token = null;
            DateChangePassword = DateTime.Now;
        }


        /// <summary>
        /// Toggles the lock on the given MDB_User and sends the matching email; see the private
        /// overload.
        /// </summary>
        public async Task SetLockAsync(MDB_User l_user, string note) {
            await SetLockAsync(l_user, note, false);
        }


        public void SetLock(MDB_User l_user, string note) {
            SetLockAsync(l_user, note, true).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Toggles the lock of the given MDB_User, not of this instance. Locking stores the note;
        /// unlocking resets the failed-attempt counter and clears the note. The row is saved before
        /// the email checks, so the change persists even when the method then throws for a missing
        /// email or ApplicationUrl.
        /// </summary>
        private async Task SetLockAsync(MDB_User l_user, string note, bool p_sync) {
            l_user.is_locked = !l_user.is_locked;
            if (l_user.is_locked) {
                l_user.locked_note = note;
            }
            else {
                l_user.attempts_incorrect_password = 0; 
                l_user.locked_note = null;
            }

            if (p_sync)
                l_user.Save_ToDB();
            else
                await l_user.Save_ToDBAsync();

            if (!l_user.EMail.HasValue()) {
                throw new MDBEndUserException("Impossibile procedere all'invio dell'email in quanto non è presente un Email");
            }

            if (string.IsNullOrEmpty(m_Application.GetConfigValue("ApplicationUrl"))) {
                throw new MDBEndUserException("Indirizzo dell'applicazione non configurato. Contattare il supporto");

            }

            string l_mailBody;
            string email_subject;

            // The body and the subject follow the new state, blocked or unblocked.
            if (l_user.is_locked) {
                l_mailBody = MDBUtilities.Get_Email_Block_User(m_Application, l_user.Name);
                email_subject = "Blocco utente " + m_Application.ApplicationName;
            }
            else {
                l_mailBody = MDBUtilities.Get_Email_Sblock_User(m_Application, l_user.Name);
                email_subject = "Sblocco utente " + m_Application.ApplicationName;
            }


            // When ClientName is set, it is appended to the subject in brackets.
            if (m_Application.GetConfigValue("ClientName") != "") {
                email_subject = email_subject + " [" + m_Application.GetConfigValue("ClientName") + "]";
            }
            
            // Any failure while sending becomes an MDBEndUserException with a general message, and
            // the original exception is not kept.
            try {
                MDBEMailUtils.Send(new DbProviderModels.Email.MDBEmailModel() { Body=l_mailBody, EVTAFENApp=m_Application, Subject= email_subject, To= l_user.EMail });
            }
            catch {
                throw new MDBEndUserException("Impossibile procedere all'invio dell'email. Contattare il supporto");
            }

        }
        #endregion
        #region Helper classi

        /// <summary>
        /// A plain holder for view and edit states; both stay Undefined until a caller sets them.
        /// </summary>
        public class MDBColumnPermissions {
            private MDBColumn m_Column;
            private MDBUser m_User;
            private ESecurityState eViewState = ESecurityState.Undefined;
            private ESecurityState eEditState = ESecurityState.Undefined;

            internal MDBColumnPermissions(MDBColumn a_Column, MDBUser a_User) {
                m_Column = a_Column;
                m_User = a_User;
            }

            public ESecurityState View {
                get { return eViewState; }
                set { eViewState = value; }
            }

            public ESecurityState Edit {
                get { return eEditState; }
                set { eEditState = value; }
            }
        }

        /// <summary>
        /// Works out view and edit for one column group of a class in its constructor. The query
        /// takes the max, over all the user's groups, of the flags on the columns in that group, so
        /// one allowing group is enough. For example, flags 0 and 1 give 1, which is Allowed, while
        /// only 0 values give Denied.
        /// </summary>
        public class MDBColumnGroupPermissions {
            private MDBColumnGroup m_ColumnGroup;
            private MDBUser m_User;
            private ESecurityState eViewState = ESecurityState.Undefined;
            private ESecurityState eEditState = ESecurityState.Undefined;


            internal MDBColumnGroupPermissions(MDBColumnGroup a_ColumnGroup, MDBUser a_User) {
                m_ColumnGroup = a_ColumnGroup;
                m_User = a_User;

                DbBaseProvider l_pr = m_User.Application.DbProvider;
                string l_sbSQL = $@"select  
                                        MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToView")} as int))) as {l_pr.ValidateName("AllowToView")}
                                        ,MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToEdit")} as int))) as {l_pr.ValidateName("AllowToEdit")}
                                from {l_pr.ValidateName("$$S_Tables")} 
                                inner join {l_pr.ValidateName("$$Lista")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("Name")} = {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("NomeTabella")} 
                                inner join {l_pr.ValidateName("$$S_Columns")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("ID")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("TableID")} 
                                inner join {l_pr.ValidateName("$$S_ColumnSecurity")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("ColumnID")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("ID")} 
                                inner join {l_pr.ValidateName("$$S_Authority")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("GroupID")} = {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("GroupID")} 
                                inner join {l_pr.ValidateName("$$ListaCampi")} on {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("NomeTabella")} = {l_pr.ValidateName("$$ListaCampi")}.{l_pr.ValidateName("NomeTabella")} and {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("Name")} = {l_pr.ValidateName("$$ListaCampi")}.{l_pr.ValidateName("NomeCampo")} 
                                where  {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("UserID")} = {l_pr.ValidateValue(a_User.ID)} 
                                and {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("CodificaElemento")} = {l_pr.ValidateValue(m_ColumnGroup.Class.Code)}  
                                and {l_pr.ValidateName("$$ListaCampi")}.{l_pr.ValidateName("NomeGruppo")} = {l_pr.ValidateValue(m_ColumnGroup.Name)}";
                
                // An aggregate without GROUP BY returns exactly one row. Its values are NULL when
                // no column matched, and then the states stay Undefined.
                foreach (DataRow l_Row in m_User.Application.DbProvider.GetTableData(l_sbSQL).Rows) {
                    if (l_Row["AllowToView"] != System.DBNull.Value) {
                        if (Convert.ToBoolean(l_Row["AllowToView"]))
                            eViewState = ESecurityState.Allowed;
                        else
                            eViewState = ESecurityState.Denied;
                    }

                    if (l_Row["AllowToEdit"] != System.DBNull.Value) {
                        if (Convert.ToBoolean(l_Row["AllowToEdit"]))
                            eEditState = ESecurityState.Allowed;
                        else
                            eEditState = ESecurityState.Denied;
                    }
                }
            }
            public ESecurityState View {
                get { return eViewState; }
            }

            public ESecurityState Edit {
                get { return eEditState; }
            }
        }

        /// <summary>
        /// Class-level permissions. View and Edit are Undefined until LoasPermissions runs, which
        /// ClassPermissions does before handing the object back.
        /// </summary>
        public class MDBClassPermissions {
            private MDBClass m_Class;
            private MDBUser m_User;
            private ESecurityState eViewState = ESecurityState.Undefined;
            private ESecurityState eEditState = ESecurityState.Undefined;


            internal MDBClassPermissions(MDBClass a_Class, MDBUser a_User) {
                m_Class = a_Class;
                m_User = a_User;
            }

            /// <summary>
            /// A user without groups is denied both view and edit. Otherwise each state is the max
            /// of the column flags over all columns of the class and all the user's groups; a NULL
            /// result, which means no column security rows, leaves the state Undefined.
            /// </summary>
            private async Task LoasPermissionsAsync(bool p_sync) {
                if (m_User.GetGroups().Count == 0) {
                    eViewState = ESecurityState.Denied;
                    eEditState = ESecurityState.Denied;
                }
                else {
                    DbBaseProvider l_pr = m_User.Application.DbProvider;
                    string l_sbSQL = $@"select  
                                        MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToView")} as int))) as {l_pr.ValidateName("AllowToView")}
                                        ,MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToEdit")} as int))) as {l_pr.ValidateName("AllowToEdit")}
                                from {l_pr.ValidateName("$$S_Tables")} 
                                inner join {l_pr.ValidateName("$$Lista")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("Name")} = {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("NomeTabella")} 
                                inner join {l_pr.ValidateName("$$S_Columns")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("ID")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("TableID")} 
                                inner join {l_pr.ValidateName("$$S_ColumnSecurity")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("ColumnID")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("ID")} 
                                inner join {l_pr.ValidateName("$$S_Authority")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("GroupID")} = {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("GroupID")} 
                                where  {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("UserID")} = {l_pr.ValidateValue(m_User.ID)}  
                                and {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("CodificaElemento")} = {l_pr.ValidateValue(m_Class.Code)}";
                    
                    DataTable l_DataTable;
                    
                    if (p_sync)
                        l_DataTable = m_User.Application.DbProvider.GetTableData(l_sbSQL);
                    else
                        l_DataTable = await m_User.Application.DbProvider.GetTableDataAsync(l_sbSQL);

                    foreach (DataRow l_Row in l_DataTable.Rows) {
                        if (l_Row["AllowToView"] != System.DBNull.Value) {
                            if (Convert.ToBoolean(l_Row["AllowToView"]))
                                eViewState = ESecurityState.Allowed;
                            else
                                eViewState = ESecurityState.Denied;
                        }

                        if (l_Row["AllowToEdit"] != System.DBNull.Value) {
                            if (Convert.ToBoolean(l_Row["AllowToEdit"]))
                                eEditState = ESecurityState.Allowed;
                            else
                                eEditState = ESecurityState.Denied;
                        }
                    }
                }
            }
            public Task LoasPermissionsAsync() {
                return LoasPermissionsAsync(false);
            }
            public void LoasPermissions() {
                LoasPermissionsAsync(true).GetAwaiter().GetResult();
            }

            internal bool CheckColumnGroups() {
                return (m_Class.ColumnGroups != null && m_Class.ColumnGroups.Count > 0);
            }

            /// <summary>
            /// Joins each group's row filter for the class with ' or ', skipping groups that have
            /// none, and trims the trailing separator. For filters 'a=1', '' and 'b=2' the builder
            /// holds 'a=1 or b=2 or ' and returns 'a=1 or b=2'. An empty string means no group
            /// defines a filter.
            /// </summary>
            private async Task<string> GetFilterAsync(bool p_sync) {
                try {
                    StringBuilder filter = new StringBuilder();

                    MDBUserGroups l_groups;
                    if (p_sync)
                        l_groups = m_User.GetGroups();
                    else
                        l_groups = await m_User.GetGroupsAsync();

                    foreach (MDBUserGroup l_group in l_groups) {

                        string l_FilterForGroup;
                        if (p_sync)
                            l_FilterForGroup = l_group.GetPermissions(m_Class).Filter;
                        else
                            l_FilterForGroup = (await l_group.GetPermissionsAsync(m_Class)).Filter;

                        filter.Append(string.IsNullOrEmpty(l_FilterForGroup) ? string.Empty : l_FilterForGroup + " or ");
                    }
                    if (filter.Length > 0)
                        filter.Remove(filter.Length - " or ".Length, " or ".Length);
                    return filter.ToString();
                }
                catch (MDBException exc) {
                    throw new MDBException(this, "Security filter reading error.", exc);
                }
                catch (System.Exception exc) {
                    throw new MDBException(this, "Security filter reading error.", exc);
                }
            }
            public Task<string> GetFilterAsync() {
                return GetFilterAsync(false);
            }
            public string GetFilter() {
                return GetFilterAsync(true).GetAwaiter().GetResult();

            }

            public ESecurityState View {
                get { return eViewState; }
            }

            public ESecurityState Edit {
                get { return eEditState; }
            }

            /// <summary>
            /// Allowed as soon as one group has a table security entry with AllowToCreate. Groups
            /// without an entry are skipped, and no match gives Denied.
            /// </summary>
            public ESecurityState Create {
                get {
                    foreach (MDBUserGroup l_Group in m_User.GetGroups()) {
                        if (m_Class.Table.Security[l_Group] != null && m_Class.Table.Security[l_Group].AllowToCreate)
                            return ESecurityState.Allowed;
                    }
                    return ESecurityState.Denied;
                }
            }

            /// <summary>
            /// Same rule as Create, using AllowToDelete.
            /// </summary>
            public ESecurityState Delete {
                get {
                    foreach (MDBUserGroup l_Group in m_User.GetGroups()) {
                        if (m_Class.Table.Security[l_Group] != null && m_Class.Table.Security[l_Group].AllowToDelete)
                            return ESecurityState.Allowed;
                    }
                    return ESecurityState.Denied;
                }
            }
        }

        /// <summary>
        /// Service permissions. A service is matched to classes by comparing the first two
        /// characters of CodificaElemento with the category Code, and View and Edit are read in the
        /// constructor.
        /// </summary>
        public class MDBServicePermissions {
            private MDBService m_Service;
            private MDBUser m_User;
            private ESecurityState eViewState = ESecurityState.Undefined;
            private ESecurityState eEditState = ESecurityState.Undefined;

            internal MDBServicePermissions(MDBService a_Service, MDBUser a_User) {
                m_Service = a_Service;
                m_User = a_User;

                DbBaseProvider l_pr = m_User.Application.DbProvider;
                string l_sbSQL = $@"select  
                                        MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToView")} as int))) as {l_pr.ValidateName("AllowToView")}
                                        ,MAX(ABS(cast({l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("AllowToEdit")} as int))) as {l_pr.ValidateName("AllowToEdit")}
                                from   {l_pr.ValidateName("$$S_Tables")} 
                                inner join {l_pr.ValidateName("$$Lista")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("Name")} = {l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("NomeTabella")} 
                                inner join {l_pr.ValidateName("$$S_Columns")} on {l_pr.ValidateName("$$S_Tables")}.{l_pr.ValidateName("Id")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("TableID")} 
                                inner join {l_pr.ValidateName("$$S_ColumnSecurity")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("ColumnID")} = {l_pr.ValidateName("$$S_Columns")}.{l_pr.ValidateName("Id")} 
                                inner join {l_pr.ValidateName("$$S_Authority")} on {l_pr.ValidateName("$$S_ColumnSecurity")}.{l_pr.ValidateName("GroupID")} = {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("GroupID")}
                                inner join {l_pr.ValidateName("$$CATEGORIAELEMENTO")} on {l_pr.ValidateName("$$CATEGORIAELEMENTO")}.{l_pr.ValidateName("Code")} = LEFT({l_pr.ValidateName("$$Lista")}.{l_pr.ValidateName("CodificaElemento")},2) 
                                where  {l_pr.ValidateName("$$S_Authority")}.{l_pr.ValidateName("UserId")} = {l_pr.ValidateValue(a_User.ID)} 
                                and {l_pr.ValidateName("$$CATEGORIAELEMENTO")}.{l_pr.ValidateName("Code")} = {l_pr.ValidateValue(m_Service.Code)}";
               
                foreach (DataRow l_Row in m_User.Application.DbProvider.GetTableData(l_sbSQL).Rows) {
                    if (l_Row["AllowToView"] != System.DBNull.Value) {
                        // The aggregated value is compared with 1 after its text is parsed; any
                        // other number gives Denied.
                        if (int.Parse(l_Row["AllowToView"].ToString()) == 1)
                            eViewState = ESecurityState.Allowed;
                        else
                            eViewState = ESecurityState.Denied;
                    }

                    if (l_Row["AllowToEdit"] != System.DBNull.Value) {
                        if (int.Parse(l_Row["AllowToEdit"].ToString()) == 1)
                            eEditState = ESecurityState.Allowed;
                        else
                            eEditState = ESecurityState.Denied;
                    }
                }
            }

            /// <summary>
            /// Lets Create and Delete return Undefined for a service that has no classes.
            /// </summary>
            internal bool CheckClasses() {
                return m_Service.Classes.Count > 0;
            }
            public ESecurityState View {
                get { return eViewState; }
            }

            public ESecurityState Edit {
                get { return eEditState; }
            }

            /// <summary>
            /// Reports Allowed or Denied only when every class of the service agrees; mixed
            /// results, or a service without classes, give Undefined. For example, class A Allowed
            /// and class B Denied give Undefined. Each ClassPermissions call runs a query, so the
            /// cost grows with the number of classes.
            /// </summary>
            public ESecurityState Create {
                get {
                    if (!CheckClasses())
                        return ESecurityState.Undefined;
                    ESecurityState l_FirstClassPermission = m_User.ClassPermissions(m_Service.Classes[0]).Create;
                    foreach (MDBClass l_Class in m_Service.Classes) {
                        if (l_FirstClassPermission != m_User.ClassPermissions(l_Class).Create)
                            return ESecurityState.Undefined;
                    }
                    return l_FirstClassPermission;
                }
            }

            /// <summary>
            /// Same agreement rule as Create, applied to Delete.
            /// </summary>
            public ESecurityState Delete {
                get {
                    if (!CheckClasses())
                        return ESecurityState.Undefined;
                    ESecurityState l_FirstClassPermission = m_User.ClassPermissions(m_Service.Classes[0]).Delete;
                    foreach (MDBClass l_Class in m_Service.Classes) {
                        if (l_FirstClassPermission != m_User.ClassPermissions(l_Class).Delete)
                            return ESecurityState.Undefined;
                    }
                    return l_FirstClassPermission;
                }
            }
        }

        /// <summary>
        /// Checks document permissions for each group against four type and category pairs, where
        /// the '*' entries stand for any category or any type.
        /// </summary>
        public class MDBDocumentPermissions {
            private MDBDocument m_Document;
            private MDBUser m_User;
            private MDBDocumentCategory _spAsteriskCategory;
            private MDBDocumentType _spAsteriskType;

            internal MDBDocumentPermissions(MDBDocument a_Document, MDBUser a_User) {
                m_Document = a_Document;
                m_User = a_User;
                // The '*' category and type are looked up once, when the object is built.
                _spAsteriskCategory = m_User.Application.DocumentCatalog.Categories["*"];
                _spAsteriskType = m_User.Application.DocumentCatalog.Types["*"];
            }

            /// <summary>
            /// Starts at Denied and becomes Allowed when any group grants view for (any type, any
            /// category), (any type, one of the document's categories), (the document type, one of
            /// its categories) or (the document type, any category). Only Allowed values are
            /// copied, so the result is never Undefined.
            /// </summary>
            public ESecurityState View {
                get {
                    ESecurityState l_ReturValue = ESecurityState.Denied;

                    foreach (MDBUserGroup l_Group in m_User.GetGroups()) {
                        MDBUserGroup.MDBDocumentPermissions l_Permit;

                        l_Permit = l_Group.GetPermissions(_spAsteriskType, _spAsteriskCategory);
                        if (l_Permit != null && l_Permit.View == ESecurityState.Allowed)
                            l_ReturValue = l_Permit.View;

                        foreach (MDBDocumentCategory l_Category in m_Document.Categories) {
                            l_Permit = l_Group.GetPermissions(_spAsteriskType, l_Category);
                            if (l_Permit != null && l_Permit.View == ESecurityState.Allowed)
                                l_ReturValue = l_Permit.View;

                            l_Permit = l_Group.GetPermissions(m_Document.Type, l_Category);
                            if (l_Permit != null && l_Permit.View == ESecurityState.Allowed)
                                l_ReturValue = l_Permit.View;
                        }


                        l_Permit = l_Group.GetPermissions(m_Document.Type, _spAsteriskCategory);
                        if (l_Permit != null && l_Permit.View == ESecurityState.Allowed)
                            l_ReturValue = l_Permit.View;
                            
            
                    }

                    return l_ReturValue;

                }
            }

            /// <summary>
            /// Uses the same four pairs as View, reading each permission's Edit state.
            /// </summary>
            public ESecurityState Edit {
                get {
                    ESecurityState l_ReturValue = ESecurityState.Denied;
                    foreach (MDBUserGroup l_Group in m_User.GetGroups()) {

                        MDBUserGroup.MDBDocumentPermissions l_Permit;

                        l_Permit = l_Group.GetPermissions(_spAsteriskType, _spAsteriskCategory);
                        if (l_Permit != null && l_Permit.Edit == ESecurityState.Allowed)
                            l_ReturValue = l_Permit.Edit;

                        foreach (MDBDocumentCategory l_Category in m_Document.Categories) {

                            l_Permit = l_Group.GetPermissions(_spAsteriskType, l_Category);
                            if (l_Permit != null && l_Permit.Edit == ESecurityState.Allowed)
                                l_ReturValue = l_Permit.Edit;

                            l_Permit = l_Group.GetPermissions(m_Document.Type, l_Category);
                            if (l_Permit != null && l_Permit.Edit == ESecurityState.Allowed)
                                l_ReturValue = l_Permit.Edit;
                        }

                        
                        l_Permit = l_Group.GetPermissions(m_Document.Type, _spAsteriskCategory);
                        if (l_Permit != null && l_Permit.Edit == ESecurityState.Allowed)
                            l_ReturValue = l_Permit.Edit;

                    }

                    return l_ReturValue;
                }
            }

        }

        /// <summary>
        /// Holds the documents whose own Permission.View is Allowed, indexed by the document ID as
        /// text.
        /// </summary>
        public class MDBUserDocuments : MDBCollection<MDBDocument> {
            internal MDBUserDocuments(MDBApplication a_Application) {
                foreach (MDBDocument l_Document in new MDBDocuments(a_Application)) {
                    if (l_Document.Permission.View == ESecurityState.Allowed)
                        this.Add(l_Document);
                }
            }

            /// <summary>
            /// Applies the same filter to the documents selected by key and type.
            /// </summary>
            internal MDBUserDocuments(MDBApplication a_Application, string a_sKey, MDBDocumentType a_Type) {
                foreach (MDBDocument l_Document in new MDBDocuments(a_Application, a_sKey, a_Type)) {
                    if (l_Document.Permission.View == ESecurityState.Allowed)
                        this.Add(l_Document);
                }
            }

            protected override string GetIndexingProperty(MDBDocument a_MDBDocumnet) {
                return a_MDBDocumnet.ID.ToString();
            }
        }
        #endregion
    }
}
