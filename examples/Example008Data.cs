using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TelneVia;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger;
using TelneVia.Trigger.Enum;

// 008 data: trigger rules, e-mail, export, import, copy/sync on a SQLite file made from 008_TelneViaNET/sql/TelneVia.sqlite.sql.
// E-mail goes to an SMTP server on 127.0.0.1:<port>, e.g.  python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525
// Examples.exe 008Data <file.db> <smtp port> [triggers|expiry|mail|export|import|copy]   (all when none is given)
static class Example008Data
{
    public static void Run(string[] args)
    {
        string db = args.Length > 0 ? args[0] : "telnevia-data.db";
        string port = args.Length > 1 ? args[1] : "2525";
        string example = args.Length > 2 ? args[2] : null;
        if (!File.Exists(db)) using (var app = Example008.Open(db, false)) Setup(app, port);
        if (example == null || example == "triggers") using (var app = Example008.Open(db)) TriggerRules(app);
        if (example == null || example == "expiry") using (var app = Example008.Open(db)) ExpiryAndAutomaticMail(app);
        if (example == null || example == "mail") using (var app = Example008.Open(db)) Mail(app, Path.GetDirectoryName(Path.GetFullPath(db)));
        if (example == null || example == "export") using (var app = Example008.Open(db)) Export(app, Path.GetDirectoryName(Path.GetFullPath(db)));
        if (example == null || example == "import") using (var app = Example008.Open(db)) Import(app, Path.GetDirectoryName(Path.GetFullPath(db)));
        if (example == null || example == "copy") using (var app = Example008.Open(db)) CopyAndSync(app, Path.ChangeExtension(Path.GetFullPath(db), ".copy.db"));
    }

    static void Sql(MDBApplication app, string sql) { app.DbProvider.ExecuteCommand(sql); }

    static string Rows(MDBApplication app, string sql)
    {
        return string.Join("; ", app.DbProvider.GetTableData(sql).Rows.Cast<DataRow>().Select(r => string.Join(" | ", r.ItemArray)));
    }

    // database of Example008 (schema script, administrator), e-mail settings, class CL001 on table clienti
    static void Setup(MDBApplication app, string port)
    {
        Example008.Setup(app);
        Sql(app, "update \"$$S_Users\" set EMail = 'admin@example.org' where ID = 1;"
            + "insert into \"$$CONFIG\" (nome, valore) values ('EMailHost', '127.0.0.1'), ('EMailHost_Port', '" + port + "'),"
            + " ('EMailHost_UseSSL', 'false'), ('EMailFrom', 'telnevia@example.org');"
            + "create table clienti (id integer primary key autoincrement, nome varchar(50) not null, email varchar(150), scadenza datetime, geom text);");
        AddClass(app, "CL001", "clienti", "id", "('id', 'Codice', 'INT', null, null), ('nome', 'Nome', 'CHAR', 50, null), ('email', 'E-mail', 'CHAR', 150, null),"
            + " ('scadenza', 'Scadenza', 'DATE', null, null), ('geom', 'Posizione', 'GEOM', null, null)");
    }

    // a class on a table: $$Lista, $$ListaCampi (NomeCampo, LabelCampo, TipoCampo, LunghezzaCampo, ValoreDefault), all rights to Administrators
    static void AddClass(MDBApplication app, string code, string table, string key, string fields)
    {
        Sql(app, "insert into \"$$Lista\" (CodificaElemento, NomeTabella, Descrizione, NomeCampoID, Tipo) values ('" + code + "', '" + table + "', '" + table + "', '" + key + "', 'DAT');"
            + "create temp table f (NomeCampo, LabelCampo, TipoCampo, LunghezzaCampo, ValoreDefault); insert into f values " + fields + ";"
            + "insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, LabelCampo, TipoCampo, LunghezzaCampo, ValoreDefault, TipoVisualizzazioneCampo, OrdineCampo)"
            + " select '" + table + "', NomeCampo, LabelCampo, TipoCampo, LunghezzaCampo, ValoreDefault, 'TEXT', rowid from f;"
            + "insert into \"$$S_Tables\" (Name) values ('" + table + "'); insert into \"$$S_RowSecurity\" select 1, max(ID), '', 1, 1 from \"$$S_Tables\";"
            + "insert into \"$$S_Columns\" (TableID, Name) select (select max(ID) from \"$$S_Tables\"), NomeCampo from f;"
            + "insert into \"$$S_ColumnSecurity\" select 1, c.ID, 1, 1 from \"$$S_Columns\" c join f on f.NomeCampo = c.Name and c.TableID = (select max(ID) from \"$$S_Tables\"); drop table f;");
        app.RefreshAllClasses();
    }

    // Rules on new / modified / deleted records and on a user event send their e-mail, logged
    static void TriggerRules(MDBApplication app)
    {
        var modello = new TelneVia.DBClasses.email.modelli_email(app) { nome = "avviso", oggetto = "Cliente $cl.nome$", testo = "Il cliente <b>$cl.nome$</b> ($cl.email$)" };
        modello.Save_ToDB();
        int[] tipi = { (int)EnumTipoRegola.CreazioneRecord, (int)EnumTipoRegola.ModificaRecord,
            (int)EnumTipoRegola.EliminazioneRecord, (int)EnumTipoRegola.EventiUtenti };
        foreach (int tipo in tipi)
        {
            var regola = new TriggerRegoleExtendedApiModel { attiva = true, nome = "regola " + tipo, id_tipo_regola = tipo, nome_tabella = tipo == 6 ? null : "clienti",
                id_tipi_eventi = new List<int> { 1 } };
            new TriggerRegoleUtils(app, tipo).CreateAsync(regola).GetAwaiter().GetResult();
            int id = MDBUtilities.ToInt(app.DbProvider.ExecuteScalar("select max(id) from trigger_regole"));
            TriggerRegoleModelliEmailUtils.CreateAsync(app, new TriggerRegoleModelliEmailApiModel { id_trigger_regola = id, id_modello_email = modello.id,
                mittente = "regole@example.org", id_tipo_destinatario = tipo == 6 ? 1 : 3, expr_destinatari = "ufficio@example.org;capo@example.org",
                id_utenti = tipo == 6 ? new List<int> { 1 } : new List<int>() }).GetAwaiter().GetResult();
        }
        // the code name of a user-event rule is not written by CreateAsync (trigger_regole has no such member): set in the table
        Sql(app, "update trigger_regole set codename = 'login' where id_tipo_regola = 6");
        TriggerUtils.ReloadProvider(app);
        Console.WriteLine("rules: " + Rows(app, "select id, id_tipo_regola, nome, coalesce(codename, '') from trigger_regole"));

        MDBClass cls = app.GetClass("CL001");
        var dp = new MDBClassDataProvider(app, cls);
        MDBDataRow row = dp.NewRow();
        row["nome"] = "Rossi Srl";
        row["email"] = "rossi@example.org";
        row.Update();
        dp = new MDBClassDataProvider(app, cls, "id = " + row.Key, null);
        dp.Load();
        row = dp.Rows[0];
        row["email"] = "info@rossi.example.org";
        row.Update();
        row.Delete();
        new TriggerRegoleUtils(app, (int)EnumTipoRegola.EventiUtenti).ProcessUserEvent(new Dictionary<string, string> { { "nome", "administrator" } }, "login");
        Console.WriteLine("sent: " + Rows(app, "select l.id, l.\"to\", l.subject, coalesce(l.error, 'ok') from log_email_smtp l"));
        Console.WriteLine("rule log: " + Rows(app, "select id_regola, id_log, nome_tabella, nome_campo, vecchio_valore, nuovo_valore from trigger_regole_log_email"));
    }

    // An expiry rule with its digest mail model (the digest needs get_trigger_regole_scadenza: SQL Server / PostgreSQL only);
    // automatic mail rules on a field change
    static void ExpiryAndAutomaticMail(MDBApplication app)
    {
        var utils = new TriggerRegoleUtils(app, (int)EnumTipoRegola.Scadenza);
        Console.WriteLine("date fields of clienti: " + string.Join(", ", utils.GetListaCampiAsync("clienti").GetAwaiter().GetResult().Select(c => c.id)));
        utils.CreateAsync(new TriggerRegoleExtendedApiModel { attiva = true, nome = "contratti in scadenza", id_tipo_regola = (int)EnumTipoRegola.Scadenza, nome_tabella = "clienti",
            id_tipi_eventi = new List<int> { (int)EnumTipoEvento.InvioMailProgrammata },
            detail = new TriggerRegoleScadenzaApiModel { nome_campo = "scadenza", giorni_anticipo = 30, id_tipo_regola_scadenza = (int)EnumTipoRegolaScadenza.Giornaliera, intervallo = 1 } }).GetAwaiter().GetResult();
        int id = MDBUtilities.ToInt(app.DbProvider.ExecuteScalar("select max(id) from trigger_regole"));
        TriggerRegoleModelliEmailUtils.CreateAsync(app, new TriggerRegoleModelliEmailApiModel { id_trigger_regola = id, mittente = "regole@example.org", oggetto = "Contratti in scadenza",
            id_tipo_destinatario = 3, expr_destinatari = "ufficio@example.org" }).GetAwaiter().GetResult();
        Console.WriteLine("expiry rule: " + Rows(app, "select r.id, r.nome, s.nome_campo, s.giorni_anticipo from trigger_regole r join trigger_regole_scadenza s on s.id_regola = r.id"));
        try { TelneVia.Trigger.Detail.TriggerRegoleScadenzaUtils.InvioMailProgrammataAsync(app.ConnectionString, id).GetAwaiter().GetResult(); }
        catch (Exception ex) { Console.WriteLine("digest: " + ex.Message.Replace("\n", " ")); }

        var regola = new TelneVia.MailAutomatiche.MDB_ma_regole(app) { nome_regola = "stato cliente", nometabella = "clienti", nomecampo = "email", nuovo_valore = "", id_tipo_destinatario = 3, utente_creazione = app.CurrentUser.Name };
        regola.Save_ToDB();
        TelneVia.MailAutomatiche.MDB_ma_utils.saveAuthUserAsync(new[] { 1 }, regola.id, app).GetAwaiter().GetResult();
        TelneVia.MailAutomatiche.MDB_ma_utils.ReloadProvider(app);
        var provider = TelneVia.MailAutomatiche.MDB_ma_utils.GetProvider(app);
        Console.WriteLine("automatic mail rules on clienti.email: " + string.Join(", ", provider.GetRegole("clienti", "email").Select(r => r.nome_regola))
            + "; recipients " + string.Join(",", provider.Destinatari.Select(d => "user " + d.user_id))
            + "; manual recipients asked for a change: " + TelneVia.MailAutomatiche.MDB_ma_utils.Richiesta_Destinatari_Manuali(app, "clienti", "email", "a@example.org", "b@example.org")
            + ", for no change: " + TelneVia.MailAutomatiche.MDB_ma_utils.Richiesta_Destinatari_Manuali(app, "clienti", "email", "a@example.org", "a@example.org"));
    }

    // One e-mail over SMTP with its log, a failed one resent, e-mail templates
    static void Mail(MDBApplication app, string dir)
    {
        MDBEmailTemplate modello = MDBEmailTemplate.CreateEmailTemplate(app, "scadenze", "CL001", "ufficio@example.org", "Scadenze", "<h1>Scadenze</h1>", "<p>Ufficio</p>", "administrator", DateTime.Now);
        MDBEmailBodyTemplate corpo = MDBEmailBodyTemplate.CreateEmailTemplate(app, modello.ID, "promemoria", "CL001", modello.Mittente, "Promemoria", "Promemoria", "Il contratto scade domani.", "administrator", DateTime.Now);
        corpo.Oggetto = "Promemoria scadenza";
        corpo = MDBEmailBodyTemplate.LoadEmailTemplate(app, corpo.ID);
        Console.WriteLine("templates: " + Rows(app, "select ID, NOME, OGGETTO from MDB_EMAIL_TEMPLATES") + " / " + Rows(app, "select ID, ID_MODEL, NOME, OGGETTO from MDB_EMAIL_BODY_TEMPLATES"));
        string allegato = Path.Combine(dir, "contratto.txt");
        File.WriteAllText(allegato, "contratto n. 1");
        int id = TelneVia.Email.MDBEMailUtils.Send(new TelneVia.DbProviderModels.Email.MDBEmailModel { EVTAFENApp = app, From = corpo.Mittente, To = "cliente@example.org;copia@example.org",
            Subject = corpo.Oggetto, Body = modello.Header + corpo.Body + modello.Footer, Attachments = new List<string> { allegato } });
        Console.WriteLine("sent, log " + id + ": " + Rows(app, "select \"to\", subject, attachments_num, port, coalesce(error, 'ok') from log_email_smtp where id = " + id));
        try { TelneVia.Email.MDBEMailUtils.Send(new TelneVia.DbProviderModels.Email.MDBEmailModel { EVTAFENApp = app, To = "cliente@example.org", Subject = "Prova", Body = "porta sbagliata", Port = 1 }); }
        catch (Exception ex) { Console.WriteLine("failed: " + ex.GetType().Name + ": " + ex.Message); }
        // the server port is mended in the log, then the failed mails of the day are sent again
        Sql(app, "update log_email_smtp set port = " + app.EMailHost_Port + " where port = 1");
        var res = TelneVia.Email.MDBEMailUtils.ResendMailErrorsFromLogAsync(app, DateTime.Today, DateTime.Today.AddDays(1)).GetAwaiter().GetResult();
        Console.WriteLine("resent: " + res.numToResend + " to resend, " + res.numOk + " ok, " + res.numErrors + " errors; log: " + Rows(app, "select id, subject, port, case when error is null then 'ok' else 'error' end from log_email_smtp where subject = 'Prova'"));
        modello.Delete();
        Console.WriteLine("templates left: " + app.DbProvider.ExecuteScalar("select count(*) from MDB_EMAIL_TEMPLATES"));
    }

    // A query to csv / xlsx / ods; class CL001 (with its WKT geometry) to csv in chunks, shp.zip, kml, geojson
    static void Export(MDBApplication app, string dir)
    {
        Sql(app, "insert into clienti (nome, email, scadenza, geom) values ('Rossi Srl', 'rossi@example.org', '2025-03-01', 'POINT(11.12 46.07)'),"
            + " ('Verdi Spa', 'verdi@example.org', '2025-06-30', 'POINT(11.35 46.50)'), ('Bianchi Snc', null, null, 'POINT(10.90 45.89)')");
        foreach (string fmt in new[] { "csv", "xlsx", "ods" })
        {
            string file = Path.Combine(dir, "clienti." + fmt);
            int n = MDBExportUtils.QueryToFile(new QueryToFile_Par { mdbApplication = app, query = "select id, nome, email from clienti order by nome", filePath = file, format = fmt });
            Console.WriteLine("query -> " + Path.GetFileName(file) + ": " + n + " rows, " + new FileInfo(file).Length + " bytes");
        }
        Console.WriteLine(File.ReadAllText(Path.Combine(dir, "clienti.csv")).TrimEnd());
        MDBClass cls = app.GetClass("CL001");
        foreach (string fmt in new[] { "csv", "shp.zip", "kml", "geojson" })
        {
            var res = cls.ExportToFileAsync(dir, new EVTAFENClass_ExportToFilePar { format = fmt, chunkSize = fmt == "csv" ? 2 : (int?)null, filter = "geom is not null" }, (p, c) => { }).GetAwaiter().GetResult();
            Console.WriteLine("class -> " + string.Join(", ", res.files.Select(f => Path.GetFileName(f) + " (" + new FileInfo(f).Length + " bytes)")) + ", " + res.totalCount + " rows");
        }
        Console.WriteLine(File.ReadAllText(Directory.GetFiles(dir, "clienti_*.geojson").First()));
        // a class with lookups: contracts of a customer (combo box) on several zones (tag box), exported with the descriptions, then with the codes
        Sql(app, "create table zone (id integer primary key, nome varchar(20)); insert into zone values (1, 'Nord'), (2, 'Centro'), (3, 'Sud');"
            + "create table contratti (id integer primary key autoincrement, numero varchar(10), id_cliente int, zone varchar(20)); insert into contratti (numero, id_cliente, zone) values ('C-1', 1, '1,3'), ('C-2', 2, '2')");
        AddClass(app, "CL002", "contratti", "id", "('id', 'Codice', 'INT', null, null), ('numero', 'Numero', 'CHAR', 10, null), ('id_cliente', 'Cliente', 'INT', null, null), ('zone', 'Zone', 'CHAR', 20, null)");
        Sql(app, "update \"$$ListaCampi\" set TipoVisualizzazioneCampo = 'COMBOBOX', OrigineValori = 'select id as CODICE, nome as DESCRIZIONE from clienti' where NomeTabella = 'contratti' and NomeCampo = 'id_cliente';"
            + "update \"$$ListaCampi\" set TipoVisualizzazioneCampo = 'TAGBOX', OrigineValori = 'select id as CODICE, nome as DESCRIZIONE from zone' where NomeTabella = 'contratti' and NomeCampo = 'zone'");
        app.RefreshAllClasses();
        foreach (var g in new[] { TelneVia.Export.EnumGestioneLookup.lookup, TelneVia.Export.EnumGestioneLookup.realvalue })
            Console.WriteLine("contratti, " + (g == TelneVia.Export.EnumGestioneLookup.lookup ? "lookup" : "realvalue") + ": " + string.Join(" | ",
                File.ReadAllLines(app.GetClass("CL002").ExportToFileAsync(dir, new EVTAFENClass_ExportToFilePar { gestioneLookup = g }, null).GetAwaiter().GetResult().files.Single())));
    }

    // Csv files imported into a table (append, append of new keys, rows with errors mailed); scanned documents
    static void Import(MDBApplication app, string dir)
    {
        Sql(app, "create table letture (contatore varchar(10) primary key, valore float not null, data datetime, nota varchar(20))");
        string csv = Path.Combine(dir, "letture.csv");
        var import = new TelneVia.DBClasses.dts.dts_import(app) { filepath = csv, tabella_destinazione = "letture", id_tipologia_import = 2, valori_null = "NULL",
            riga_intestazione = "contatore;valore;data;nota" };
        import.Save_ToDB();
        File.WriteAllLines(csv, new[] { "contatore;valore;data;nota", "C001;12.5;2024-01-31;NULL", "C002;7;2024-01-31;ok" });
        Print(MDBDTSUtils.DTSImportAsync(app, import).GetAwaiter().GetResult());
        // append only new keys: C002 is there already
        import.id_tipologia_import = 3;
        File.WriteAllLines(csv, new[] { "contatore;valore;data;nota", "C002;8;2024-02-29;doppia", "C003;3.25;2024-02-29;nuova" });
        Print(MDBDTSUtils.DTSImportAsync(app, import).GetAwaiter().GetResult());
        // rows with errors: the log file goes to dts_import_error_logs and by e-mail
        import.destinatari_email_errori = "ced@example.org";
        File.WriteAllLines(csv, new[] { "contatore;valore;data;nota", "C004;;2024-03-31;manca il valore", "C005;1;2024-03-31;nota troppo lunga per la colonna", "C006;2;2024-03-31" });
        Print(MDBDTSUtils.DTSImportAsync(app, import).GetAwaiter().GetResult());
        Console.WriteLine("letture: " + Rows(app, "select contatore, valore, data, coalesce(nota, 'null') from letture order by contatore")
            + "; error logs: " + string.Join(", ", Directory.GetFiles(Path.Combine(dir, "dts_import_error_logs")).Select(Path.GetFileName))
            + "; mail: " + Rows(app, "select \"to\", subject, attachments_num from log_email_smtp where subject like '%importazione%'"));

        // scanned files <struttura>_<allegato>.pdf: stored as documents of their LG_Allegati record, then moved under the alias path
        string scans = Directory.CreateDirectory(Path.Combine(dir, "scansioni")).FullName, archive = Directory.CreateDirectory(Path.Combine(dir, "archivio")).FullName;
        Sql(app, "insert into \"$$DOCCAT_DOCUMENT_ALIASES\" (ID, NAME, PATH) values (1, 'scansioni', '" + archive + "');"
            + "insert into \"$$DOCCAT_DOCUMENT_TYPES\" (ID, NAME, EXTENSIONS) values (1, 'PDF', 'pdf'); insert into \"$$DOCCAT_DOCUMENT_CATEGORIES\" (ID, NAME) values (1, 'Allegati');"
            + "insert into IM_ImpostazioniGenerali (nome, valore) values ('Path_Origine', '" + scans + "'), ('ID_Categoria_Allegati', '1'), ('ID_Tipo_Allegati', '1'), ('ID_Alias_Allegati', '1');"
            + "insert into LG_Allegati (id_allegato, codice, numero_scansioni) values (10, 'A-10', 0), (11, 'A-11', null);");
        AddClass(app, "LG001", "LG_Allegati", "id_allegato", "('id_allegato', 'Codice', 'INT', null, null), ('codice', 'Allegato', 'CHAR', 50, null), ('n_documenti', 'Documenti', 'INT', null, '<NDOC>')");
        foreach (string name in new[] { "1_10.pdf", "1_11.pdf", "1_99.pdf", "scansione.pdf" })
            File.WriteAllText(Path.Combine(scans, name), "%PDF-1.4 " + name);
        var risultato = new TelneVia.DBClasses.carceri.Import_Scansioni(app).Avvia_Importazione();
        Console.WriteLine("scans: " + risultato.Totali + " files, " + risultato.Importate + " imported, " + risultato.Errori + " errors; allegati: "
            + Rows(app, "select id_allegato, scansionata, numero_scansioni, n_documenti from LG_Allegati"));
        Console.WriteLine("documents: " + Rows(app, "select ID, DOC_KEY, STORED_NAME, NOTES from \"$$DOCCAT_DOCUMENTS\"") + "; archive: "
            + string.Join(", ", Directory.GetFiles(archive, "*", SearchOption.AllDirectories).Select(f => f.Substring(archive.Length + 1))));
        Console.WriteLine("log: " + Rows(app, "select messaggio from log_import_scansioni") + "; refused in " + Path.Combine(scans, "Errori") + ": "
            + string.Join(", ", Directory.GetFiles(Path.Combine(scans, "Errori")).Select(Path.GetFileName).OrderBy(f => f)));
    }

    static void Print(TelneVia.DBClasses.dts.dts_import_log log)
    {
        Console.WriteLine("import log " + log.id + ": " + log.record_importati + " rows" + (string.IsNullOrEmpty(log.errori) ? "" : ", errors: " + log.errori.Replace(Environment.NewLine, " | ")));
    }

    // A table copied in chunks to a second database; a db sync transaction of two operations on it, then a failing one
    static void CopyAndSync(MDBApplication app, string copy)
    {
        Sql(app, "create table comuni (id integer primary key, nome varchar(50), abitanti int, geom text);"
            + "insert into comuni values (1, 'Trento', 118000, 'POINT(11.12 46.07)'), (2, 'Bolzano', 107000, 'POINT(11.35 46.5)'), (3, 'Rovereto', 40000, null)");
        File.Delete(copy);
        using (var dest = new MDBApplication("Data Source=" + copy))
        {
            Sql(dest, "create table comuni (id integer primary key, nome varchar(50), abitanti int, geom text); create table comuni_grandi as select * from comuni");
            DbDataMigrationUtils.MigrateTableAsync(new MigrateTable_Par { appSource = app, appDest = dest, table = "comuni", schemaFrom = null, schemaTo = null, chunkSize = 2 }).GetAwaiter().GetResult();
            Console.WriteLine("copied to " + Path.GetFileName(copy) + ": " + Rows(dest, "select id, nome, abitanti, geom from comuni"));
        }
        Sql(app, "insert into dbsync_datasource (id, nome, connectionstring, id_datasource_type) values (1, 'copia', 'Data Source=" + copy + "', 1);"
            + "insert into dbsync_transazioni (id, nome) values (1, 'comuni grandi'), (2, 'errata');"
            + "insert into dbsync_operazioni (id_transazione, nome, ordine, id_tipo_operazione, id_datasource_a, id_datasource_b, tabella_a, tabella_b, filtro) values"
            + " (1, 'sopra 100000', 1, 1, 1, 1, 'comuni_grandi', 'comuni', 'abitanti > 100000'),"
            + " (1, 'accoda Rovereto', 2, 2, 1, 1, 'comuni_grandi', 'comuni', 'id = 3'),"
            + " (2, 'svuota', 1, 1, 1, 1, 'comuni_grandi', 'comuni', 'abitanti > 0'),"
            + " (2, 'tabella mancante', 2, 2, 1, 1, 'comuni_grandi', 'comuni_mancanti', null);"
            + "insert into dbsync_sessioni (id, utente, inizio, id_stato) values (1, 'administrator', datetime('now'), 1)");
        // no session runner in 008: the caller gives each transaction its operations, in order
        foreach (var tr in new[] { 1, 2 }.Select(t => new TelneVia.dbsync.EVTAFEN_dbsync_transazioni(app, t) { Operazioni = app.DbProvider.GetTableData(
            "select * from dbsync_operazioni where id_transazione = " + t + " order by ordine").Rows.Cast<DataRow>().Select(r => new TelneVia.dbsync.EVTAFEN_dbsync_operazioni(app, r)).ToList() }))
            Console.WriteLine("transaction " + tr.nome + ": " + tr.Esegui_Transazione(1));
        Console.WriteLine("dbsync_log: " + Rows(app, "select id_operazione, id_stato, numero_record, testo from dbsync_log"));
        using (var dest = new MDBApplication("Data Source=" + copy))
            Console.WriteLine("comuni_grandi: " + Rows(dest, "select id, nome from comuni_grandi"));
    }
}
