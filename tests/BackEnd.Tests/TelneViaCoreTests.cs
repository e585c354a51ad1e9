using System;
using System.IO;
using System.Linq;
using LicenseServerStandIn;
using TelneVia;
using TelneVia.DBClasses;
using TelneVia.Security;
using Xunit;

namespace BackEnd.Tests
{
    // Set-up shared by the 008 TelneVia tests (TelneViaCoreTests, TelneViaDataTests, TelneViaDocsTests)
    static class TelneViaDb
    {
        // 008_TelneViaNET/sql/TelneVia.sqlite.sql of the checkout this file was built from
        static string Script([System.Runtime.CompilerServices.CallerFilePath] string a_File = "")
            => Path.Combine(Path.GetDirectoryName(a_File), "..", "..", "008_TelneViaNET", "sql", "TelneVia.sqlite.sql");

        // new database file from the script
        public static MDBApplication Create(string a_File)
        {
            var app = new MDBApplication("Data Source=" + a_File) { ApplicationName = "Fluo" };
            app.DbProvider.ExecuteCommand(File.ReadAllText(Script()));
            return app;
        }

        // ... with an administrator in the Administrators group (both ID 1); logged on
        public static MDBApplication CreateWithAdministrator(string a_File)
        {
            MDBApplication app = Create(a_File);
            var admins = app.Security.CreateUserGroup("Administrators");
            var admin = new EVTAFEN_User(app) { Name = "administrator", Password = "Admin.2024", Enabled = true };
            admin.Save_ToDB();
            admins.AttachUser(new MDBUser(app, admin.ID));
            app.LogonAsync("administrator").GetAwaiter().GetResult();
            return app;
        }

        // all rights to group 1 on the tables and fields of $$ListaCampi (neither a class import nor rows written in $$Lista give any)
        public const string GrantAll = "insert into \"$$S_Tables\" (Name) select distinct NomeTabella from \"$$ListaCampi\" where NomeTabella not in (select Name from \"$$S_Tables\");"
            + "insert or ignore into \"$$S_RowSecurity\" select 1, ID, '', 1, 1 from \"$$S_Tables\"; insert into \"$$S_Columns\" (TableID, Name) select t.ID, l.NomeCampo"
            + " from \"$$ListaCampi\" l join \"$$S_Tables\" t on t.Name = l.NomeTabella where not exists (select 1 from \"$$S_Columns\" c where c.TableID = t.ID and c.Name = l.NomeCampo);"
            + "insert or ignore into \"$$S_ColumnSecurity\" select 1, ID, 1, 1 from \"$$S_Columns\"";
    }

    // an entity of a table in the schema "arch"
    [MDB_DBClass_Def(TableName = "voci", Schema = "arch")]
    public class ArchVoce : MDB_DBClass
    {
        [MDB_DBColumn()] public int id { get; set; }
        [MDB_DBColumn(Size = 50)] public string nome { get; set; }
        public ArchVoce() { }
        public ArchVoce(MDBApplication a_App) : base(a_App) { Initialize(this); }
    }

    // 008 TelneVia on a SQLite file made from 008_TelneViaNET/sql/TelneVia.sqlite.sql
    public class TelneViaCoreTests
    {
        static MDBApplication NewDb() => TelneViaDb.CreateWithAdministrator(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));

        static string[] Col(MDBApplication app, string sql) => app.DbProvider.GetData<string>(sql).ToArray();

        // Table from an entity and from columns, view, column; class "clienti" imported from XML
        static MDBClass MakeClass(MDBApplication app)
        {
            MDB_DBClassUtils.CreateTable(app, typeof(EVTAFEN_S_LDAP_Hosts), false);
            new EVTAFEN_S_LDAP_Hosts(app) { Url = "ldap://127.0.0.1", UseSSL = true }.Save_ToDB(1);
            app.DbProvider.ExecuteCommand("create table comuni (id integer primary key, nome varchar(50)); insert into comuni values (1, 'Trento')");
            var cols = new EVTAFENColumns(app);
            cols.Add(new MDBColumn("id", EColumnDataType.Int, 0, true, true, false, false));
            cols.Add(new MDBColumn("nome", EColumnDataType.Char, 50, false, false, false, false));
            cols.Add(new MDBColumn("id_comune", EColumnDataType.Int, 0, false, false, true, false));
            cols.Add(new MDBColumn("numero", EColumnDataType.Int, 0, false, false, true, false));
            EVTAFENTable.CreateTable(app, "clienti", cols, false).CreateColumn(new MDBColumn("email", EColumnDataType.Char, 150, false, false, true, false));
            EVTAFENTable.CreateView(app, "v_clienti", "select c.nome, m.nome as comune from clienti c join comuni m on m.id = c.id_comune");
            string xml = Path.GetTempFileName();
            File.WriteAllText(xml, "<I><Service CODE='AN' DESC='A'><Classes><Class CodificaElemento='AN001' NomeTabella='clienti' Descrizione='Clienti' NomeCampoID='id' Tipo='DAT'>"
                + "<Group Nome='Dati' Visibile='true'><Column NomeCampo='id' TipoCampo='INT' /><Column NomeCampo='nome' TipoCampo='CHAR' IsRequired='true' />"
                + "<Column NomeCampo='id_comune' TipoCampo='INT' TipoVisualizzazioneCampo='COMBOBOX' OrigineValori='select id as CODICE, nome as DESCRIZIONE from comuni' />"
                + "<Column NomeCampo='email' TipoCampo='CHAR' /><Column NomeCampo='numero' TipoCampo='INT' ValoreDefault='&lt;INC&gt;' /></Group></Class>"
                + "<Class CodificaElemento='AN002' NomeTabella='comuni' Descrizione='Comuni' NomeCampoID='id' Tipo='DAT'><Group Nome='Dati'><Column NomeCampo='id' /><Column NomeCampo='nome' /></Group></Class>"
                + "<Class CodificaElemento='AN009' NomeTabella='clienti' Descrizione='Doppia' NomeCampoID='id' Tipo='DAT' /></Classes></Service></I>");
            var refused = MDBClassUtils.ImportClassesXml(app, xml);
            Assert.Equal(new[] { "AN009" }, refused.Keys.ToArray());
            app.DbProvider.ExecuteCommand(TelneViaDb.GrantAll);
            app.RemoveTable(app.GetTable("clienti"));   // cached with the columns it was created from: read it again
            app.RefreshAllClasses();
            return app.GetClass("AN001");
        }

        [Fact]
        public void EntityRecords_SaveLoadDelete_WithHistory()
        {
            using (var app = NewDb())
            {
                var a = new EVTAFEN_User(app) { Name = "mario", Enabled = true };
                var b = new EVTAFEN_User(app) { Name = "lucia", Enabled = true };
                a.Save_ToDB(); b.Save_ToDB();
                var loaded = new EVTAFEN_User(app);
                loaded.Load_FromDB(a.ID);
                loaded.LastName = "Bianchi";
                Assert.Equal(1, loaded.Save_ToDB());
                b.Delete_FromDB();
                var list = new MDB_DBClassList<EVTAFEN_User>(app);
                list.Load_FromDB(app.Vn("Name") + " <> 'administrator'");
                Assert.Equal("mario Bianchi", string.Join(";", list.Select(u => u.Name + " " + u.LastName)));
                Assert.Throws<MDBEndUserException>(() => new EVTAFEN_User(app) { Name = new string('x', 51) }.Save_ToDB());
                app.DbProvider.ExecuteCommand("create table voci (id integer primary key, nome varchar(50)); attach database '" + Path.GetTempFileName() + "' as arch; create table arch.voci (id integer primary key, nome varchar(50))");
                new ArchVoce(app) { nome = "carta" }.Save_ToDB(7);   // saved with its own ID, in its schema
                Assert.Equal("7 carta", Col(app, "select id || ' ' || nome from arch.voci").Single());
                Assert.Equal(new[] { "CREATED", "CREATED", "MODIFIED", "DELETED" }, Col(app, "select Action from \"$$HistoryOfValues\" order by ID"));
                Assert.Equal("Bianchi", Col(app, "select newvalue from \"$$HistoryOfValuesDetail\" where fieldname = 'LastName'").Single());
            }
        }

        [Fact]
        public void Schema_TablesViewColumn_AndClassImport()
        {
            using (var app = NewDb())
            {
                MDBClass cls = MakeClass(app);
                Assert.Equal("ldap://127.0.0.1", app.DbProvider.ExecuteScalar("select Url from \"$$S_LDAP_Hosts\" where ID = 1 and UseSSL = 1"));
                Assert.True(app.DbProvider.CheckIfObjectIsView("v_clienti", null));
                Assert.Equal("clienti", cls.TableName);
                Assert.Equal(5, cls.GetColumns().Count);
                Assert.Equal("", string.Join(",", cls.WildcharLayerNames));   // a class without layers
                var cols = new EVTAFENColumns(app);
                cols.Add(new MDBColumn("id", EColumnDataType.Int, 0, true, true, false, false));
                EVTAFENTable.CreateTable(app, "fornitori", cols, true);   // a class table: its rights are written
                cls.Table.CreateColumn(new MDBColumn("tel", "Telefono", "", "", "", EColumnVisualizationType.ComboBox, EColumnDataType.Char, new EVTAFENColumnGroup(app, "Dati"), 20, true, true, true));
                Assert.Equal("id,nome,id_comune,numero,email,tel", string.Join(",", app.DbProvider.GetDBTableColumns("clienti", null).Select(c => c.ColumnName)));
                Assert.Equal(new[] { "fornitori", "tel" }, Col(app, "select t.Name from \"$$S_Tables\" t join \"$$S_RowSecurity\" r on r.TableID = t.ID where t.Name = 'fornitori'"
                    + " union all select Name from \"$$S_Columns\" where Name = 'tel'"));
                new MDBReportParameter(app, 0, "G_anno", "", EReportParameterType.String, "2024").Save();   // the enums' own names are stored
                Assert.Equal("COMBOBOX String SQLite", Col(app, "select TipoVisualizzazioneCampo from \"$$ListaCampi\" where NomeCampo = 'tel'").Single() + " " + Col(app, "select datatype from \"$$reports_parameters\"").Single() + " " + app.TypeProvider);
                app.RemoveTable(app.GetTable("clienti"));
                Assert.Equal(EColumnVisualizationType.ComboBox, app.RefreshAllClasses().First(c => c.Code == "AN001").GetColumns()["tel"].VisualizationType);
            }
        }

        [Fact]
        public void ClassRows_FillFilterUpdateDelete_LookupAndLink()
        {
            using (var app = NewDb())
            {
                MDBClass cls = MakeClass(app);
                var dp = new MDBClassDataProvider(app, cls);
                foreach (string n in new[] { "Rossi", "Verdi", "Bianchi" })
                {
                    MDBDataRow r = dp.NewRow();
                    r["nome"] = n; r["id_comune"] = 1;
                    r.Update();
                }
                Assert.Equal(new[] { "1", "2", "3" }, Col(app, "select cast(numero as text) from clienti order by id"));   // <INC>
                Assert.Empty(cls.GetFilters());
                cls.CreateFilter("f1", "", "", "", "1 = 1", "");
                Assert.Equal(2, cls.CreateFilter("f2", "", "", "", "1 = 1", "").ID);
                MDBDataRow bad = dp.NewRow();
                var ex = Assert.Throws<EVTAFENException>(() => bad.Update());
                Assert.Contains("required field [nome]", ex.Message);
                dp = new MDBClassDataProvider(app, cls, app.Vn("nome") + " = 'Verdi'", null);
                dp.Load();
                MDBDataRow verdi = dp.Rows[0];
                verdi["email"] = "v@example.org";
                Assert.True(verdi.Update());
                EVTAFENTable t = app.GetTable("clienti");
                t.Fill();
                var rossi = new MDBDataRow(app, cls, t.DataSource.Rows[0]);   // a row built by the caller from a table row
                rossi["email"] = "r@example.org";
                Assert.True(rossi.Update());
                Assert.Equal("r@example.org", app.DbProvider.ExecuteScalar("select email from clienti where nome = 'Rossi'"));
                Assert.Equal(-10.0, MathParser.Evaluate("-(2+3)*2"));   // calculated default values: a minus before a bracket group
                Assert.Equal("Trento", app.DbProvider.GetTableData(new MDBClassDataProvider(app, cls).GetLookupDecodedQuery("nome,id_comune")).Rows[1]["id_comune_LOOKUP"]);
                var from = new EVTAFENColumns(); from.Add(cls.GetColumns()["id_comune"]);
                var to = new EVTAFENColumns(); to.Add(app.GetClass("AN002").GetColumns()["id"]);
                MDBLink link = MDBLink.CreateLink("cl_co", cls.Table, from, app.GetTable("comuni"), to, app);
                Assert.Equal(1, verdi.GetLinkedRecordsDataTable(link).Rows.Count);
                verdi.Delete();
                t.Fill();
                Assert.Equal("Rossi,Bianchi", string.Join(",", t.DataSource.Rows.Cast<System.Data.DataRow>().Select(r => r["nome"])));
            }
        }

        [Fact]
        public void Config_MergesSources_AndFallsBackToCachedLcConfig()
        {
            using (new RefusingLicenseServer("http://127.0.0.1:8771/LC/"))
            using (var app = NewDb())
            {
                Environment.SetEnvironmentVariable("LICENSECHECKER_URL", "http://127.0.0.1:8771/LC/");
                new EVTAFENConfig(app) { nome = "LC_LicenseID", valore = "42" }.Save_ToDB();
                new EVTAFENConfig(app) { nome = "ClientName", valore = "ACME" }.Save_ToDB();
                new TelneVia.DBClasses.lc.LC_Config(app) { id_application = 2, nome = "InitialPage", valore = "cached.aspx", data_ins = DateTime.Now }.Save_ToDB();
                new TelneVia.DBClasses.lc.LC_Config(app) { id_application = 2, nome = "Extra", valore = "lc", data_ins = DateTime.Now }.Save_ToDB();
                app.RefreshProvider();
                Environment.SetEnvironmentVariable("LICENSECHECKER_URL", null);
                Assert.Equal("FLUO", app.GetConfigValue("ApplicationTitle"));      // default of the application
                Assert.Equal("cached.aspx", app.GetConfigValue("InitialPage"));    // cached licence value replaces the default
                Assert.Equal("lc", app.GetConfigValue("Extra"));
                Assert.Equal("ACME", app.GetConfigValue("ClientName"));            // $$CONFIG
                Assert.StartsWith("Error", app.GetConfigProvider().OriginStatus[MDBConfigOrigin.LicenseChecker]);
                Assert.Equal(2, Col(app, "select nome from lc_config").Length);    // refusal keeps the cache
            }
        }

        [Fact]
        public void Logon_LockOut_PasswordRules_Permissions_ApiPaths()
        {
            using (var app = NewDb())
            {
                MDBClass cls = MakeClass(app);
                app.DbProvider.ExecuteCommand("insert into \"$$applications_sections\" values (1, 2, 'security', 'Sicurezza');"
                    + "insert into \"$$CONFIG\" (nome, valore, id_application_section) values ('PasswordErrorControl', '3', 1), ('PasswordStrength', '1111', 1), ('EncryptPassword', '1', null);"
                    + "insert into \"$$S_Api_Paths\" (id, path, action) values (1, 'api/clienti/{id}', 'GET'); insert into \"$$S_Api_Authority\" (id_path, GroupID) values (1, 1)");
                new EVTAFEN_User(app) { Name = "mario", Password = "Pwd.Mario1", Enabled = true }.Save_ToDB();
                new EVTAFEN_User(app) { Name = "luigi", Password = MDBUser.EncryptPassword("Pwd.Luigi1"), Enabled = true }.Save_ToDB();
                app.RefreshProvider();
                MDBUser admin = app.CurrentUser;
                Assert.True(admin.IsAdministrator);
                Assert.Equal(ESecurityState.Allowed, admin.ClassPermissions(cls).Edit);
                Assert.True(admin.CheckApiPath("api/clienti/{id}", "GET"));
                Assert.False(admin.CheckApiPath("api/clienti/{id}", "DELETE"));
                Assert.True(new MDBPasswordUtility(app).CheckPassword("Abc123!x").IsValid);
                Assert.Equal(3, new MDBPasswordUtility(app).CheckPassword("administrator1").ResultStrings.Count);
                Assert.False(admin.CheckPasswordComplexity("short"));
                app.Security.CreateLanguage("Italiano");
                Assert.Equal("Italiano", Col(app, "select Name from \"$$S_Languages\"").Single());

                Func<string, EnumLoginResponse> logon = p => new MDBUser(app, "mario").LogonAsync("mario", p).GetAwaiter().GetResult().loginResponse;
                Assert.Equal(EnumLoginResponse.SUCCESS, logon("Pwd.Mario1"));   // stored before EncryptPassword: the plain password still signs in
                Assert.Equal(EnumLoginResponse.INVALID_CREDENTIAL, new MDBUser(app, "luigi").LogonAsync("luigi", MDBUser.EncryptPassword("Pwd.Luigi1")).GetAwaiter().GetResult().loginResponse);   // the stored hash is no password
                Assert.Equal(EnumLoginResponse.SUCCESS, new MDBUser(app, "luigi").LogonAsync("luigi", "Pwd.Luigi1").GetAwaiter().GetResult().loginResponse);
                Assert.Equal(EnumLoginResponse.INVALID_CREDENTIAL, logon("wrong"));
                Assert.Equal(EnumLoginResponse.INVALID_CREDENTIAL, logon("wrong"));
                Assert.Throws<MDBEndUserException>(() => { logon("wrong"); });       // third try locks, then the notice mail cannot go
                Assert.Equal(EnumLoginResponse.USER_BLOCKED, logon("Pwd.Mario1"));
                Assert.Equal("1", Col(app, "select cast(is_locked as text) from \"$$S_Users\" where Name = 'mario'").Single());

                // a task of the section "security": created, granted to Administrators, listed, checked, deleted
                app.DbProvider.ExecuteCommand("insert into \"$$s_tasktype\" (name, description) values ('azione', 'Azione')");
                new MDBTaskSection(app);
                Assert.False(app.DbProvider.SkipSecurity);   // a task section leaves the permission filters on
                int task = MDBTaskSecurityUtils.Create(app, new TelneVia.DbProviderModels.EVTAFENTaskModel { id_application_section = 1, name = "Esporta", tasktypeid = 1, gestione_auth = true });
                Assert.False(MDBTaskSecurityUtils.Check_TaskAuthorization(app, "security", "Esporta"));
                MDBTaskSecurityUtils.UpdateSecurity(app, new TelneVia.DbProviderModels.EVTAFENTaskModel { id = task, id_gruppi = new System.Collections.Generic.List<int> { 1 } });
                var listed = (System.Collections.Generic.IEnumerable<TelneVia.DbProviderModels.EVTAFENTaskModel>)MDBTaskSecurityUtils.GetDataAsync(app, new TelneVia.DbProviderModels.DataParams()).GetAwaiter().GetResult().Data;
                Assert.Equal("security Azione Esporta: Administrators", listed.Select(t => t.sezione + " " + t.tipo + " " + t.name + ": " + t.gruppi).Single());
                Assert.True(MDBTaskSecurityUtils.Check_TaskAuthorization(app, "security", "Esporta"));
                MDBTaskSecurityUtils.DeleteAsync(app, task).GetAwaiter().GetResult();
                Assert.Empty(Col(app, "select name from \"$$s_tasks\" union all select groupid from \"$$s_tasksecurity\""));
            }
        }
    }
}
