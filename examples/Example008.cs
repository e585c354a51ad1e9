using System;
using System.IO;
using System.Linq;
using TelneVia;

// 008: TelneVia on a SQLite file made from 008_TelneViaNET/sql/TelneVia.sqlite.sql
// Examples.exe 008 <file.db> [records|classes|schema|config|security]   (all when none is given)
static class Example008
{
    public static void Run(string[] args)
    {
        string db = args.Length > 0 ? args[0] : "telnevia.db";
        string example = args.Length > 1 ? args[1] : null;
        if (!File.Exists(db)) using (var app = Open(db, false)) Setup(app);
        // each on its own application, as a caller would open it
        if (example == null || example == "records") using (var app = Open(db)) Records(app);
        if (example == null || example == "schema") using (var app = Open(db)) Schema(app, Path.ChangeExtension(db, ".classes.xml"));
        if (example == null || example == "classes") using (var app = Open(db)) Classes(app);
        if (example == null || example == "config") using (var app = Open(db)) Configuration(app);
        if (example == null || example == "security") using (var app = Open(db)) Security(app);
    }

    internal static MDBApplication Open(string db, bool logon = true)
    {
        var app = new MDBApplication("Data Source=" + db) { ApplicationName = "Fluo" };
        if (logon) app.LogonAsync("administrator").GetAwaiter().GetResult();
        return app;
    }

    // database from the schema script, one administrator in the Administrators group (both ID 1)
    internal static void Setup(MDBApplication app)
    {
        app.DbProvider.ExecuteCommand(File.ReadAllText(Path.Combine("008_TelneViaNET", "sql", "TelneVia.sqlite.sql")));
        MDBUserGroup admins = app.Security.CreateUserGroup("Administrators");
        var admin = new EVTAFEN_User(app) { Name = "administrator", Password = "Admin.2024", Enabled = true, FirstName = "Ada", LastName = "Rossi" };
        admin.Save_ToDB();
        admins.AttachUser(new MDBUser(app, admin.ID));
        Console.WriteLine("database created: " + string.Join(", ", app.DbProvider.GetAllTables().Take(5)) + "...");
    }

    // Entity records (MDB_DBClass / MDB_DBClassList), history of values
    static void Records(MDBApplication app)
    {
        var u1 = new EVTAFEN_User(app) { Name = "mario", Password = "Pwd.Mario1", Enabled = true, EMail = "mario@example.org" };
        var u2 = new EVTAFEN_User(app) { Name = "lucia", Password = "Pwd.Lucia1", Enabled = true };
        Console.WriteLine("saved: " + u1.Save_ToDB() + " and " + u2.Save_ToDB() + " fields, ids " + u1.ID + ", " + u2.ID);
        var list = new MDB_DBClassList<EVTAFEN_User>(app);
        list.Load_FromDB(app.Vn("Name") + " in ('mario','lucia')");
        Console.WriteLine("loaded: " + string.Join(", ", list.Select(u => u.Name + "#" + u.ID)));
        var mario = new EVTAFEN_User(app);
        mario.Load_FromDB(u1.ID);
        mario.LastName = "Bianchi";
        Console.WriteLine("updated: " + mario.Save_ToDB() + " field(s)");
        u2.Delete_FromDB();
        try { new EVTAFEN_User(app) { Name = new string('x', 60) }.Save_ToDB(); }
        catch (MDBEndUserException ex) { Console.WriteLine("refused: " + ex.Message); }
        Console.WriteLine("history: " + string.Join("; ", app.DbProvider.GetTableData(
            "select h.Action, h.Key, count(d.id) n from \"$$HistoryOfValues\" h left join \"$$HistoryOfValuesDetail\" d on d.id_hov = h.ID group by h.ID")
            .Rows.Cast<System.Data.DataRow>().Select(r => r["Action"] + " " + r["Key"] + " (" + r["n"] + " values)")));
    }

    [MDB_DBClass_Def(TableName = "comuni", KeyFieldName = "id")]
    public class Comune : MDB_DBClass
    {
        [MDB_DBColumn] public int id { get; set; }
        [MDB_DBColumn(Size = 50)] public string nome { get; set; }
        public Comune() { Initialize(this); }
        public Comune(MDBApplication app) : base(app) { Initialize(this); }
    }

    // Tables, view and column on SQLite; classes imported from XML
    static void Schema(MDBApplication app, string xml)
    {
        MDB_DBClassUtils.CreateTable(app, typeof(Comune), false);
        new Comune(app) { nome = "Trento" }.Save_ToDB(1);
        new Comune(app) { nome = "Bolzano" }.Save_ToDB(2);
        var cols = new EVTAFENColumns(app);
        cols.Add(new MDBColumn("id", EColumnDataType.Int, 0, true, true, false, false));
        cols.Add(new MDBColumn("nome", EColumnDataType.Char, 50, false, false, false, false));
        cols.Add(new MDBColumn("id_comune", EColumnDataType.Int, 0, false, false, true, false));
        EVTAFENTable clienti = EVTAFENTable.CreateTable(app, "clienti", cols, false);
        clienti.CreateColumn(new MDBColumn("email", EColumnDataType.Char, 150, false, false, true, false));
        EVTAFENTable.CreateView(app, "v_clienti", "select c.id, c.nome, m.nome as comune from clienti c left join comuni m on m.id = c.id_comune");
        Console.WriteLine("created: " + string.Join(", ", app.DbProvider.GetDBTableColumns("clienti", null).Select(c => c.ColumnName + " " + c.DataType))
            + "; view v_clienti: " + app.DbProvider.CheckIfObjectIsView("v_clienti", null));
        File.WriteAllText(xml, @"<Import><Service CODE=""AN"" DESC=""Anagrafiche""><Classes>
  <Class CodificaElemento=""AN001"" NomeTabella=""clienti"" Descrizione=""Clienti"" NomeCampoID=""id"" Tipo=""DAT"" OrderNumber=""1"">
    <Group Nome=""Dati"" Visibile=""true"" Ordine=""0"">
      <Column NomeCampo=""id"" OrdineCampo=""0"" LabelCampo=""Codice"" TipoCampo=""INT"" IsReadOnly=""true"" TipoVisualizzazioneCampo=""TEXT"" />
      <Column NomeCampo=""nome"" OrdineCampo=""1"" LabelCampo=""Nome"" TipoCampo=""CHAR"" LunghezzaCampo=""50"" IsRequired=""true"" TipoVisualizzazioneCampo=""TEXT"" />
      <Column NomeCampo=""id_comune"" OrdineCampo=""2"" LabelCampo=""Comune"" TipoCampo=""INT"" TipoVisualizzazioneCampo=""COMBOBOX""
              OrigineValori=""select id as CODICE, nome as DESCRIZIONE from comuni"" />
      <Column NomeCampo=""email"" OrdineCampo=""3"" LabelCampo=""E-mail"" TipoCampo=""CHAR"" LunghezzaCampo=""150"" TipoVisualizzazioneCampo=""TEXT"" />
    </Group>
  </Class>
  <Class CodificaElemento=""AN002"" NomeTabella=""comuni"" Descrizione=""Comuni"" NomeCampoID=""id"" Tipo=""DAT"" OrderNumber=""2"">
    <Group Nome=""Dati"" Visibile=""true"" Ordine=""0""><Column NomeCampo=""id"" TipoCampo=""INT"" /><Column NomeCampo=""nome"" OrdineCampo=""1"" TipoCampo=""CHAR"" LunghezzaCampo=""50"" /></Group>
  </Class>
  <Class CodificaElemento=""AN003"" NomeTabella=""clienti"" Descrizione=""Clienti (doppia)"" NomeCampoID=""id"" Tipo=""DAT"" />
</Classes></Service></Import>");
        var errors = MDBClassUtils.ImportClassesXml(app, xml);
        Console.WriteLine("imported: " + string.Join(", ", app.RefreshAllClasses().Select(c => c.Code + "=" + c.TableName))
            + "; refused: " + string.Join("; ", errors.Select(e => e.Key + ": " + e.Value)));
        // the import writes no rights: the Administrators group gets view/edit/create/delete on the new classes
        app.DbProvider.ExecuteCommand("insert into \"$$S_ColumnSecurity\" select g.ID, c.ID, 1, 1 from \"$$S_Groups\" g, \"$$S_Columns\" c where g.Name = 'Administrators'");
        app.DbProvider.ExecuteCommand("insert or ignore into \"$$S_RowSecurity\" select g.ID, t.ID, '', 1, 1 from \"$$S_Groups\" g, \"$$S_Tables\" t where g.Name = 'Administrators'");
    }

    // A class from $$Lista/$$ListaCampi: rows filled, filtered, updated, deleted; lookups and links
    static void Classes(MDBApplication app)
    {
        MDBClass cls = app.GetClass("AN001");
        Console.WriteLine("class " + cls.Code + " on " + cls.Table.Name + ": " + string.Join(", ", cls.GetColumns().Cast<MDBColumn>().Select(c => c.Name + ":" + c.DataType + (c.Required ? "*" : ""))));
        var dp = new MDBClassDataProvider(app, cls);
        foreach (var v in new[] { new object[] { "Rossi Srl", 1 }, new object[] { "Verdi Spa", 2 } })
        {
            MDBDataRow row = dp.NewRow();
            row["nome"] = v[0];
            row["id_comune"] = v[1];
            row.Update();
        }
        MDBDataRow bad = dp.NewRow();
        bad["id_comune"] = 1;
        try { bad.Update(); } catch (EVTAFENException ex) { Console.WriteLine("refused: " + ex.Message.Replace("\n", " ")); }
        dp = new MDBClassDataProvider(app, cls, app.Vn("id_comune") + " = 2", null);
        dp.Load();
        MDBDataRow verdi = dp.Rows[0];
        verdi["email"] = "info@verdi.example";
        verdi.Update();
        Console.WriteLine("filtered: " + verdi["nome"] + " " + verdi["email"] + " (key " + verdi.Key + ")");
        var from = new EVTAFENColumns(); from.Add(cls.GetColumns()["id_comune"]);
        var to = new EVTAFENColumns(); to.Add(app.GetClass("AN002").GetColumns()["id"]);
        MDBLink link = MDBLink.CreateLink("clienti_comune", cls.Table, from, app.GetClass("AN002").Table, to, app);
        Console.WriteLine("link " + link.Name + ": " + string.Join(", ", verdi.GetLinkedRecords(link).Select(r => r["nome"])));
        Console.WriteLine("lookup: " + string.Join("; ", app.DbProvider.GetTableData(new MDBClassDataProvider(app, cls).GetLookupDecodedQuery("nome,id_comune"))
            .Rows.Cast<System.Data.DataRow>().Select(r => r["nome"] + " in " + r["id_comune_LOOKUP"])));
        verdi.Delete();
        EVTAFENTable t = app.GetTable("clienti");
        t.Fill();
        Console.WriteLine("rows left: " + t.DataSource.Rows.Count);
    }

    // Configuration = application defaults + $$CONFIG + licence-server extra data (cached in lc_config)
    static void Configuration(MDBApplication app)
    {
        if (Environment.GetEnvironmentVariable("LICENSECHECKER_URL") == null)
            Environment.SetEnvironmentVariable("LICENSECHECKER_URL", "http://127.0.0.1:8765/LicenseChecker/");
        if (!app.DbProvider.GetData<string>("select nome from \"$$CONFIG\"").Any())
        {
            app.DbProvider.ExecuteCommand("insert into \"$$applications\" (id, name) values (2, 'Fluo'); insert into \"$$applications_sections\" (id, id_application, name) values (1, 2, 'security')");
            new TelneVia.DBClasses.EVTAFENConfig(app) { nome = "LC_LicenseID", valore = "42" }.Save_ToDB();
            new TelneVia.DBClasses.EVTAFENConfig(app) { nome = "ClientName", valore = "ACME" }.Save_ToDB();
            new TelneVia.DBClasses.EVTAFENConfig(app) { nome = "PasswordErrorControl", valore = "3", id_application_section = 1 }.Save_ToDB();
            new TelneVia.DBClasses.EVTAFENConfig(app) { nome = "PasswordStrength", valore = "1111", id_application_section = 1 }.Save_ToDB();
            new TelneVia.DBClasses.lc.LC_Config(app) { id_application = 2, nome = "InitialPage", valore = "Home/Cached.aspx", data_ins = DateTime.Now }.Save_ToDB();
        }
        app.RefreshProvider();
        var provider = app.GetConfigProvider();
        Console.WriteLine("configs: " + string.Join("; ", provider.AllConfigs.Select(c => (c.Section == null ? "" : c.Section + "/") + c.Name + "=" + c.Value + " [" + c.Origin + "]")));
        Console.WriteLine("sources: " + string.Join("; ", provider.OriginStatus.Select(o => o.Key + " " + o.Value)));
        Console.WriteLine("InitialPage=" + app.GetConfigValue("InitialPage") + ", ClientName=" + app.GetConfigValue("ClientName")
            + ", security/PasswordErrorControl=" + app.GetConfigValue("PasswordErrorControl", "security") + ", Missing='" + app.GetConfigValue("Missing") + "'");
    }

    // Logon, wrong passwords and lock-out, password rules, groups, class permissions, API paths
    static void Security(MDBApplication app)
    {
        app.RefreshProvider();
        MDBUser admin = app.CurrentUser;
        Console.WriteLine("administrator: groups " + string.Join(",", admin.GetGroups().Select(g => g.Name)) + ", IsAdministrator " + admin.IsAdministrator);
        MDBUser.MDBClassPermissions perm = admin.ClassPermissions(app.GetClass("AN001"));
        Console.WriteLine("AN001 permissions: view " + perm.View + ", edit " + perm.Edit + ", create " + perm.Create + ", delete " + perm.Delete
            + "; enabled classes " + string.Join(",", admin.GetEnabledClassesAsync(EApplication.Fluo).GetAwaiter().GetResult().Select(c => c.Code)));
        Console.WriteLine("password 'Abc123!x' ok: " + new MDBPasswordUtility(app).CheckPassword("Abc123!x").IsValid
            + "; 'administrator1' refused: " + string.Join(", ", new MDBPasswordUtility(app).CheckPassword("administrator1").ResultStrings));
        if (!app.DbProvider.GetData<string>("select path from \"$$S_Api_Paths\"").Any())
            app.DbProvider.ExecuteCommand("insert into \"$$S_Api_Paths\" (id, path, action) values (1, 'api/clienti/{id}', 'GET'); insert into \"$$S_Api_Authority\" (id_path, GroupID) select 1, ID from \"$$S_Groups\" where Name = 'Administrators'");
        Console.WriteLine("API GET api/clienti/5: " + admin.CheckApiPath("~api/clienti/{id}", "GET") + ", DELETE: " + admin.CheckApiPath("~api/clienti/{id}", "DELETE"));
        var mario = new MDBUser(app, "mario");
        Console.WriteLine("mario, right password: " + mario.LogonAsync("mario", "Pwd.Mario1").GetAwaiter().GetResult().loginResponse);
        for (int i = 1; i <= 4; i++)
        {
            try { Console.WriteLine("mario, wrong password " + i + ": " + new MDBUser(app, "mario").LogonAsync("mario", "wrong").GetAwaiter().GetResult().loginResponse); }
            catch (MDBEndUserException ex) { Console.WriteLine("mario, wrong password " + i + ": " + ex.Message); }
        }
        Console.WriteLine("mario, right password again: " + new MDBUser(app, "mario").LogonAsync("mario", "Pwd.Mario1").GetAwaiter().GetResult().loginResponse
            + " (" + app.DbProvider.ExecuteScalar("select locked_note from \"$$S_Users\" where Name = 'mario'") + ")");
        // a task of the section "security": created, granted to the administrator's groups, listed, checked, deleted
        app.DbProvider.ExecuteCommand("insert into \"$$s_tasktype\" (name, description) values ('azione', 'Azione')");
        var task = new TelneVia.DbProviderModels.EVTAFENTaskModel { id_application_section = 1, name = "Esporta", description = "esporta i clienti", gestione_auth = true,
            tasktypeid = Convert.ToInt32(app.DbProvider.ExecuteScalar("select max(id) from \"$$s_tasktype\"")) };
        task.id = MDBTaskSecurityUtils.Create(app, task);
        Console.Write("task " + task.id + " " + task.name + ": allowed " + MDBTaskSecurityUtils.Check_TaskAuthorization(app, "security", "Esporta"));
        task.id_gruppi = admin.GetGroups().Select(g => g.ID).ToList();
        MDBTaskSecurityUtils.UpdateSecurity(app, task);
        var listed = ((System.Collections.Generic.IEnumerable<TelneVia.DbProviderModels.EVTAFENTaskModel>)MDBTaskSecurityUtils.GetDataAsync(app,
            new TelneVia.DbProviderModels.DataParams { filter = "id = " + task.id }).GetAwaiter().GetResult().Data).Single();
        Console.WriteLine("; listed " + listed.sezione + "/" + listed.tipo + "/" + listed.name + " for " + listed.gruppi + ": allowed " + MDBTaskSecurityUtils.Check_TaskAuthorization(app, "security", "Esporta")
            + "; enabled in security: " + string.Join(",", MDBTaskSecurityUtils.GetEnabledTasks(app, "security")));
        MDBTaskSecurityUtils.DeleteAsync(app, task.id).GetAwaiter().GetResult();
        Console.WriteLine("tasks left: " + app.DbProvider.ExecuteScalar("select count(*) from \"$$s_tasks\"") + ", grants left: " + app.DbProvider.ExecuteScalar("select count(*) from \"$$s_tasksecurity\""));
    }
}
