using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TelneVia;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Email;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Email;
using TelneVia.Trigger;
using TelneVia.Trigger.Enum;
using Xunit;

namespace BackEnd.Tests
{
    // 008 TelneVia (trigger rules, e-mail, export, import, copy/sync) on SQLite, e-mail to an SMTP sink on 127.0.0.1
    public class TelneViaDataTests : IDisposable
    {
        readonly string m_Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tvdata-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly TcpListener m_Smtp = new TcpListener(IPAddress.Loopback, 0);
        readonly List<string> m_Mails = new List<string>();
        int Port => ((IPEndPoint)m_Smtp.LocalEndpoint).Port;

        public TelneViaDataTests()
        {
            m_Smtp.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_Smtp.Stop();
            try { Directory.Delete(m_Dir, true); } catch (IOException) { }
        }

        // minimal SMTP server: accepts every command, keeps the DATA of each message
        void Serve()
        {
            try
            {
                while (true)
                    using (var c = m_Smtp.AcceptTcpClient())
                    using (var r = new StreamReader(c.GetStream()))
                    using (var w = new StreamWriter(c.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        w.WriteLine("220 sink");
                        for (string l; (l = r.ReadLine()) != null && !l.StartsWith("QUIT");)
                        {
                            if (!l.StartsWith("DATA")) { w.WriteLine("250 ok"); continue; }
                            w.WriteLine("354 go");
                            var sb = new StringBuilder();
                            for (string d; (d = r.ReadLine()) != "."; ) sb.AppendLine(d);
                            lock (m_Mails) m_Mails.Add(sb.ToString());
                            w.WriteLine("250 ok");
                        }
                        w.WriteLine("221 bye");
                    }
            }
            catch (Exception) { }   // listener stopped
        }

        // database from the script: administrator (group 1), e-mail settings to the sink, class CL001 on "clienti" with all rights
        MDBApplication NewDb()
        {
            var app = TelneViaDb.Create(Path.Combine(m_Dir, Guid.NewGuid() + ".db"));
            Sql(app, "insert into \"$$S_Groups\" (ID, Name) values (1, 'Administrators'); insert into \"$$S_Users\" (ID, Name, EMail) values (1, 'administrator', 'admin@example.org');"
                + "insert into \"$$S_Authority\" values (1, 1); insert into \"$$CONFIG\" (nome, valore) values ('EMailHost', '127.0.0.1'), ('EMailHost_Port', '" + Port + "'),"
                + " ('EMailHost_UseSSL', 'false'), ('EMailFrom', 'tv@example.org');"
                + "create table clienti (id integer primary key autoincrement, nome varchar(50) not null, email varchar(150), geom text);"
                + "insert into \"$$Lista\" (CodificaElemento, NomeTabella, Descrizione, NomeCampoID, Tipo) values ('CL001', 'clienti', 'Clienti', 'id', 'DAT');"
                + "insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, TipoCampo, LunghezzaCampo, OrdineCampo) values ('clienti', 'id', 'INT', null, 0),"
                + " ('clienti', 'nome', 'CHAR', 50, 1), ('clienti', 'email', 'CHAR', 150, 2), ('clienti', 'geom', 'GEOM', null, 3);"
                + TelneViaDb.GrantAll);
            app.LogonAsync("administrator").GetAwaiter().GetResult();
            return app;
        }

        static void Sql(MDBApplication app, string sql) => app.DbProvider.ExecuteCommand(sql);
        static string[] Col(MDBApplication app, string sql) => app.DbProvider.GetData<string>(sql).ToArray();

        static void AddRule(MDBApplication app, EnumTipoRegola tipo, TriggerRegoleModelliEmailApiModel modello, object detail = null, int evento = 1)
        {
            new TriggerRegoleUtils(app, (int)tipo).CreateAsync(new TriggerRegoleExtendedApiModel { attiva = true, nome = tipo.ToString(), id_tipo_regola = (int)tipo,
                nome_tabella = "clienti", detail = detail, id_tipi_eventi = new List<int> { evento } }).GetAwaiter().GetResult();
            modello.id_trigger_regola = int.Parse(Col(app, "select max(id) from trigger_regole")[0]);
            modello.mittente = "regole@example.org";
            TriggerRegoleModelliEmailUtils.CreateAsync(app, modello).GetAwaiter().GetResult();
        }

        [Fact]
        public void TriggerRules_OnNewModifiedDeletedRecordAndUserEvent_SendLoggedMail()
        {
            using (var app = NewDb())
            {
                var modello = new TelneVia.DBClasses.email.modelli_email(app) { oggetto = "Cliente $cl.nome$", testo = "<b>$cl.nome$</b> $cl.email$" };
                modello.Save_ToDB();
                foreach (var tipo in new[] { EnumTipoRegola.CreazioneRecord, EnumTipoRegola.ModificaRecord, EnumTipoRegola.EliminazioneRecord })
                    AddRule(app, tipo, new TriggerRegoleModelliEmailApiModel { id_modello_email = modello.id, id_tipo_destinatario = 3, expr_destinatari = "a@example.org;b@example.org" });
                AddRule(app, EnumTipoRegola.EventiUtenti, new TriggerRegoleModelliEmailApiModel { id_modello_email = modello.id, id_tipo_destinatario = 1, id_utenti = new List<int> { 1 } });
                Sql(app, "update trigger_regole set codename = 'login' where id_tipo_regola = 6");   // not written by CreateAsync
                TriggerUtils.ReloadProvider(app);

                var dp = new MDBClassDataProvider(app, app.GetClass("CL001"));
                MDBDataRow row = dp.NewRow();
                row["nome"] = "Rossi";
                row["email"] = "r@example.org";
                row.Update();
                dp = new MDBClassDataProvider(app, app.GetClass("CL001"), "id = " + row.Key, null);
                dp.Load();
                dp.Rows[0]["email"] = "info@example.org";
                dp.Rows[0].Update();
                dp.Rows[0].Delete();
                new TriggerRegoleUtils(app, (int)EnumTipoRegola.EventiUtenti).ProcessUserEvent(new Dictionary<string, string> { { "nome", "administrator" } }, "login");

                Assert.Equal(new[] { "a@example.org", "b@example.org", "a@example.org", "b@example.org", "a@example.org", "b@example.org", "admin@example.org" },
                    Col(app, "select \"to\" from log_email_smtp where error is null order by id"));
                Assert.Equal(7, m_Mails.Count);
                Assert.Contains("<b>Rossi</b> info@example.org", m_Mails[2]);
                Assert.Contains("Subject: Cliente administrator", m_Mails[6]);
                Assert.Equal(new[] { "1", "1", "2|email|r@example.org|info@example.org", "2|email|r@example.org|info@example.org", "3", "3", "4" },
                    Col(app, "select id_regola || coalesce('|' || nome_campo || '|' || vecchio_valore || '|' || nuovo_valore, '') from trigger_regole_log_email order by id"));
            }
        }

        [Fact]
        public void ExpiryRuleAndDigest_StopsAtSqlServerProcedure_AutomaticMailRules()
        {
            using (var app = NewDb())
            {
                Sql(app, "alter table clienti add column scadenza datetime; insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, TipoCampo) values ('clienti', 'scadenza', 'DATE')");
                var utils = new TriggerRegoleUtils(app, (int)EnumTipoRegola.Scadenza);
                Assert.Equal(new[] { "scadenza" }, utils.GetListaCampiAsync("clienti").GetAwaiter().GetResult().Select(c => c.id).ToArray());
                AddRule(app, EnumTipoRegola.Scadenza, new TriggerRegoleModelliEmailApiModel { oggetto = "Scadenze", id_tipo_destinatario = 3, expr_destinatari = "a@example.org" },
                    new TriggerRegoleScadenzaApiModel { nome_campo = "scadenza", giorni_anticipo = 30, id_tipo_regola_scadenza = 1 }, (int)EnumTipoEvento.InvioMailProgrammata);
                Assert.Equal(new[] { "scadenza 30" }, Col(app, "select nome_campo || ' ' || giorni_anticipo from trigger_regole_scadenza"));
                // the digest reads get_trigger_regole_scadenza, a SQL Server procedure / PostgreSQL function: no such thing in SQLite
                var ex = Assert.Throws<EVTAFENException>(() => TelneVia.Trigger.Detail.TriggerRegoleScadenzaUtils.InvioMailProgrammataAsync(app.ConnectionString, 1).GetAwaiter().GetResult());
                Assert.Contains("EXEC get_trigger_regole_scadenza 7,1", ex.Message);

                var regola = new TelneVia.MailAutomatiche.MDB_ma_regole(app) { nome_regola = "email", nometabella = "clienti", nomecampo = "email", nuovo_valore = "x@example.org", id_tipo_destinatario = 3 };
                regola.Save_ToDB();
                TelneVia.MailAutomatiche.MDB_ma_utils.saveAuthUserAsync(new[] { 1 }, regola.id, app).GetAwaiter().GetResult();
                var provider = TelneVia.MailAutomatiche.MDB_ma_utils.GetProvider(app);
                Assert.Equal("email", provider.GetRegole("CLIENTI", "email").Single().nome_regola);
                Assert.Equal(1, provider.Destinatari.Single().user_id);
                Assert.True(TelneVia.MailAutomatiche.MDB_ma_utils.Richiesta_Destinatari_Manuali(app, "clienti", "email", "a@example.org", "x@example.org"));
                Assert.False(TelneVia.MailAutomatiche.MDB_ma_utils.Richiesta_Destinatari_Manuali(app, "clienti", "email", "a@example.org", "y@example.org"));
            }
        }

        [Fact]
        public void Send_LogsEveryMail_ResendsFailedOnes_Templates()
        {
            using (var app = NewDb())
            {
                MDBEmailTemplate modello = MDBEmailTemplate.CreateEmailTemplate(app, "m", "CL001", "uff@example.org", "Scadenze", "<h1>", "</h1>", "administrator", DateTime.Now);
                MDBEmailBodyTemplate corpo = MDBEmailBodyTemplate.CreateEmailTemplate(app, modello.ID, "c", "CL001", "uff@example.org", "Promemoria", "T", "Scade domani", "administrator", DateTime.Now);
                corpo.Oggetto = "Promemoria scadenza";
                corpo = MDBEmailBodyTemplate.LoadEmailTemplate(app, corpo.ID);
                Assert.Equal(new object[] { 1, 1, "Promemoria scadenza" }, new object[] { modello.ID, corpo.ID_Model, corpo.Oggetto });

                string file = Path.Combine(m_Dir, "contratto.txt");
                File.WriteAllText(file, "contratto n. 1");
                int id = MDBEMailUtils.Send(new MDBEmailModel { EVTAFENApp = app, To = "c@example.org;d@example.org", Subject = corpo.Oggetto, Body = modello.Header + corpo.Body + modello.Footer, Attachments = new List<string> { file } });
                Assert.Equal(1, id);
                Assert.Contains("filename=contratto.txt", m_Mails.Single());
                Assert.Contains("<h1>Scade domani</h1>", m_Mails.Single());
                Assert.Throws<SocketException>(() => MDBEMailUtils.Send(new MDBEmailModel { EVTAFENApp = app, To = "c@example.org", Subject = "x", Body = "x", Port = 1 }));
                Assert.Equal(new[] { "c@example.org,d@example.org|tv@example.org|" + Port + "|1|ok", "c@example.org|tv@example.org|1|0|error" },
                    Col(app, "select \"to\" || '|' || \"from\" || '|' || port || '|' || attachments_num || '|' || case when error is null then 'ok' else 'error' end from log_email_smtp"));

                Sql(app, "update log_email_smtp set port = " + Port + " where port = 1");
                var res = MDBEMailUtils.ResendMailErrorsFromLogAsync(app, DateTime.Today, DateTime.Today.AddDays(1)).GetAwaiter().GetResult();
                Assert.Equal(new[] { 1, 1, 0 }, new[] { res.numToResend, res.numOk, res.numErrors });
                Assert.Equal(2, m_Mails.Count);
                Assert.Throws<MDBEndUserException>(() => MDBEMailUtils.Send(new MDBEmailModel { EVTAFENApp = app, To = "c@example.org;nobody", Body = "x" }));
                Assert.Equal(4, Col(app, "select error from log_email_smtp where error like '%nobody non%'").Length + 3);
                modello.Delete();
                Assert.Empty(Col(app, "select NOME from MDB_EMAIL_TEMPLATES"));
            }
        }

        [Fact]
        public void ExportQueryAndClass_ToCsvXlsxOdsChunksShpKmlGeojson()
        {
            using (var app = NewDb())
            {
                Sql(app, "insert into clienti (nome, email, geom) values ('Rossi', 'r@example.org', 'POINT(11.1 46.1)'), ('Verdi', null, null), ('Bianchi', 'b@x.org', 'POINT(10.9 45.9)')");
                var verdi = new MDBClassDataProvider(app, app.GetClass("CL001"), "nome = 'Verdi'", null);
                verdi.Load();
                verdi.Rows[0]["geom"] = "POINT(11.3 46.5)";   // a geometry written by a row update
                verdi.Rows[0].Update();
                foreach (string fmt in new[] { "csv", "xlsx", "ods" })
                    Assert.Equal(3, MDBExportUtils.QueryToFile(new QueryToFile_Par { mdbApplication = app, query = "select id, nome from clienti order by nome", filePath = Path.Combine(m_Dir, "q." + fmt), format = fmt }));
                Assert.Equal("id;nome|3;Bianchi|1;Rossi|2;Verdi", string.Join("|", File.ReadAllLines(Path.Combine(m_Dir, "q.csv"))));
                using (var zip = ZipFile.OpenRead(Path.Combine(m_Dir, "q.xlsx")))   // the text cells keep their text
                    Assert.Contains("<x:t>Bianchi</x:t>", new StreamReader(zip.Entries.First(e => e.FullName.StartsWith("xl/worksheets/")).Open()).ReadToEnd());
                using (var zip = ZipFile.OpenRead(Path.Combine(m_Dir, "q.ods")))
                    Assert.Contains("<text:p>Verdi</text:p>", new StreamReader(zip.GetEntry("content.xml").Open()).ReadToEnd());

                MDBClass cls = app.GetClass("CL001");
                var csv = cls.ExportToFileAsync(m_Dir, new EVTAFENClass_ExportToFilePar { format = "csv", chunkSize = 2 }, (p, c) => { }).GetAwaiter().GetResult();
                Assert.Equal(new[] { 3, 2, 1 }, new[] { csv.totalCount }.Concat(csv.files.Select(f => File.ReadAllLines(f).Length - 1)).ToArray());
                Assert.Equal("3;Bianchi;b@x.org;POINT(10.9 45.9)", File.ReadAllLines(csv.files[1])[1]);
                string gj = File.ReadAllText(cls.ExportToFileAsync(m_Dir, new EVTAFENClass_ExportToFilePar { format = "geojson", filter = "email is not null" }, null).GetAwaiter().GetResult().files.Single());
                Assert.Contains("\"coordinates\":[11.1,46.1],\"type\":\"Point\"},\"properties\":{\"id\":1,\"nome\":\"Rossi\"", gj);
                Assert.DoesNotContain("Verdi", gj);
                Assert.Contains("<coordinates>11.3,46.5,0</coordinates>", File.ReadAllText(cls.ExportToFileAsync(m_Dir, new EVTAFENClass_ExportToFilePar { format = "kml" }, null).GetAwaiter().GetResult().files.Single()));
                using (var zip = ZipFile.OpenRead(cls.ExportToFileAsync(m_Dir, new EVTAFENClass_ExportToFilePar { format = "shp.zip" }, null).GetAwaiter().GetResult().files.Single()))
                    Assert.Equal(new[] { ".dbf", ".prj", ".shp", ".shx" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(e => e).ToArray());
                using (var zip = ZipFile.OpenRead(cls.ExportToFileAsync(Directory.CreateDirectory(Path.Combine(m_Dir, "vuoto")).FullName, new EVTAFENClass_ExportToFilePar { format = "shp.zip", filter = "nome = 'Nessuno'" }, null).GetAwaiter().GetResult().files.Single()))   // no rows: an empty shapefile
                    Assert.Equal(new[] { ".dbf", ".prj", ".shp", ".shx" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(e => e).ToArray());

                // lookups decoded: the description of a zone code and of several tag codes; the codes with realvalue
                Sql(app, "create table zone (id integer primary key, nome varchar(20)); insert into zone values (1, 'Nord'), (2, 'Sud'); alter table clienti add column zona int;"
                    + "alter table clienti add column tag varchar(20); update clienti set zona = 2, tag = '1,2' where nome = 'Rossi'; insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, TipoCampo, OrdineCampo,"
                    + " TipoVisualizzazioneCampo, OrigineValori) values ('clienti', 'zona', 'INT', 4, 'COMBOBOX', 'select id as CODICE, nome as DESCRIZIONE from zone'), ('clienti', 'tag', 'CHAR', 5, 'TAGBOX',"
                    + " 'select id as CODICE, nome as DESCRIZIONE from zone');" + TelneViaDb.GrantAll);
                app.RemoveTable(app.GetTable("clienti"));
                app.RefreshAllClasses();
                Func<TelneVia.Export.EnumGestioneLookup, string> export = g => File.ReadAllLines(app.GetClass("CL001").ExportToFileAsync(m_Dir, new EVTAFENClass_ExportToFilePar
                    { selectFields = new List<string> { "nome", "zona", "tag" }, filter = "nome = 'Rossi'", gestioneLookup = g }, null).GetAwaiter().GetResult().files.Single())[1];
                Assert.Equal("Rossi;Sud;Nord, Sud", export(TelneVia.Export.EnumGestioneLookup.lookup));
                Assert.Equal("Rossi;2;1,2", export(TelneVia.Export.EnumGestioneLookup.realvalue));
            }
        }

        [Fact]
        public void CsvImport_AppendNewKeysAndErrors_ScannedDocuments()
        {
            using (var app = NewDb())
            {
                Sql(app, "create table letture (contatore varchar(10) primary key, valore float not null, nota varchar(20))");
                string csv = Path.Combine(m_Dir, "letture.csv");
                var import = new TelneVia.DBClasses.dts.dts_import(app) { filepath = csv, tabella_destinazione = "letture", id_tipologia_import = 2, valori_null = "NULL", riga_intestazione = "contatore;valore;nota" };
                import.Save_ToDB();
                Func<string[], TelneVia.DBClasses.dts.dts_import_log> run = lines => { File.WriteAllLines(csv, lines); return MDBDTSUtils.DTSImportAsync(app, import).GetAwaiter().GetResult(); };
                Assert.Null(run(new[] { "contatore;valore;nota", "C1;1.5;NULL", "C2;2;ok" }).errori);
                import.id_tipologia_import = 3;   // append only new keys
                Assert.Null(run(new[] { "x", "C2;9;doppia", "C3;3;nuova" }).errori);
                import.destinatari_email_errori = "ced@example.org";
                var log = run(new[] { "x", "C4;;senza valore", "C5;5;nota troppo lunga per la colonna" });
                Assert.Equal("Riga 2 colonna valore not null non valorizzata|Riga 3 valore troppo lungo per la colonna nota (valore 'nota troppo lunga per la colonna' lunghezza 32 dimensione massima 20)",
                    log.errori.Replace(Environment.NewLine, "|"));
                Assert.Equal(new[] { "C1 1.5 -", "C2 2.0 ok", "C3 3.0 nuova" }, Col(app, "select contatore || ' ' || valore || ' ' || coalesce(nota, '-') from letture order by 1"));
                Assert.Single(Directory.GetFiles(Path.Combine(m_Dir, "dts_import_error_logs")));
                Assert.Contains("Segnalazione errore importazione automatica letture", m_Mails.Single());
                Assert.Equal(new[] { "2", "1", "2" }, Col(app, "select record_importati from dts_import_log order by id"));
                import.riga_intestazione = null;   // the header is the file's first line: it is not a row
                Assert.Null(run(new[] { "contatore;valore;nota", "C6;6;letta" }).errori);
                Assert.Equal(new[] { "C1", "C2", "C3", "C6" }, Col(app, "select contatore from letture order by 1"));

                string scans = Directory.CreateDirectory(Path.Combine(m_Dir, "scans")).FullName, archive = Directory.CreateDirectory(Path.Combine(m_Dir, "archive")).FullName;
                Sql(app, "insert into \"$$DOCCAT_DOCUMENT_ALIASES\" (ID, NAME, PATH) values (1, 'a', '" + archive + "'); insert into \"$$DOCCAT_DOCUMENT_TYPES\" (ID, NAME) values (1, 'PDF');"
                    + "insert into \"$$DOCCAT_DOCUMENT_CATEGORIES\" (ID, NAME) values (1, 'Allegati'); insert into LG_Allegati (id_allegato, numero_scansioni) values (10, 0);"
                    + "insert into IM_ImpostazioniGenerali (nome, valore) values ('Path_Origine', '" + scans + "'), ('ID_Categoria_Allegati', '1'), ('ID_Tipo_Allegati', '1'), ('ID_Alias_Allegati', '1');"
                    + "insert into \"$$Lista\" (CodificaElemento, NomeTabella, NomeCampoID, Tipo) values ('LG001', 'LG_Allegati', 'id_allegato', 'DAT');"
                    + "insert into \"$$ListaCampi\" (NomeTabella, NomeCampo, TipoCampo, ValoreDefault) values ('LG_Allegati', 'id_allegato', 'INT', null), ('LG_Allegati', 'n_documenti', 'INT', '<NDOC>');" + TelneViaDb.GrantAll);
                app.RefreshAllClasses();
                foreach (string f in new[] { "1_10.pdf", "1_99.pdf", "scan.pdf" }) File.WriteAllText(Path.Combine(scans, f), f);
                var res = new TelneVia.DBClasses.carceri.Import_Scansioni(app).Avvia_Importazione();
                Assert.Equal(new[] { 3, 1, 2 }, new[] { res.Totali, res.Importate, res.Errori });
                Assert.Equal(new[] { "1|1|1" }, Col(app, "select scansionata || '|' || numero_scansioni || '|' || n_documenti from LG_Allegati"));
                Assert.Equal(new[] { "LG_Allegati!10" }, Col(app, "select DOC_KEY from \"$$DOCCAT_DOCUMENTS\""));
                Assert.True(File.Exists(Path.Combine(archive, "1_10.pdf")));
                Assert.Contains("File: 1_99.pdf - File non importato(Allegato con codice 99 non presente in banca dati)", Col(app, "select messaggio from log_import_scansioni"));
                Assert.Equal(new[] { "1_99.pdf", "scan.pdf" }, Directory.GetFiles(Path.Combine(scans, "Errori")).Select(Path.GetFileName).OrderBy(f => f));   // refused scans
                File.WriteAllText(Path.Combine(scans, "scan.pdf"), "again");
                Assert.Equal(1, new TelneVia.DBClasses.carceri.Import_Scansioni(app).Avvia_Importazione().Errori);   // refused again: it replaces the one in Errori
            }
        }

        [Fact]
        public void MigrateTableInChunks_DbSyncTransactionCommitsOrRollsBack()
        {
            using (var app = NewDb())
            using (var dest = new MDBApplication("Data Source=" + Path.Combine(m_Dir, "copy.db")))
            {
                Sql(app, "create table comuni (id integer primary key, nome varchar(50), abitanti int, geom text);"
                    + "insert into comuni values (1, 'Trento', 118000, 'POINT(11.1 46.1)'), (2, 'Bolzano', 107000, null), (3, 'Rovereto', 40000, null)");
                Sql(dest, "create table comuni (id integer primary key, nome varchar(50), abitanti int, geom text); create table grandi as select * from comuni");
                DbDataMigrationUtils.MigrateTableAsync(new MigrateTable_Par { appSource = app, appDest = dest, table = "comuni", schemaFrom = null, schemaTo = null, chunkSize = 2 }).GetAwaiter().GetResult();
                Assert.Equal(new[] { "1 Trento POINT(11.1 46.1)", "2 Bolzano -", "3 Rovereto -" }, Col(dest, "select id || ' ' || nome || ' ' || coalesce(geom, '-') from comuni"));

                Sql(app, "insert into dbsync_datasource (id, connectionstring, id_datasource_type) values (1, '" + dest.ConnectionString + "', 1);"
                    + "insert into dbsync_transazioni (id, nome) values (1, 'ok'), (2, 'ko'); insert into dbsync_sessioni (id, inizio) values (1, datetime('now'));"
                    + "insert into dbsync_operazioni (id_transazione, ordine, id_tipo_operazione, id_datasource_a, id_datasource_b, tabella_a, tabella_b, filtro) values"
                    + " (1, 1, 1, 1, 1, 'grandi', 'comuni', 'abitanti > 100000'), (1, 2, 2, 1, 1, 'grandi', 'comuni', 'id = 3'),"
                    + " (2, 1, 1, 1, 1, 'grandi', 'comuni', null), (2, 2, 2, 1, 1, 'grandi', 'mancante', null)");
                foreach (int t in new[] { 1, 2 })
                {
                    var tr = new TelneVia.dbsync.EVTAFEN_dbsync_transazioni(app, t);
                    var ops = new MDB_DBClassList<TelneVia.dbsync.EVTAFEN_dbsync_operazioni>(app);
                    ops.Load_FromDB(new Load_FromDB_Params { Filtro = "id_transazione = " + t, SortExpression = "ordine" });
                    tr.Operazioni = ops;
                    Assert.Equal(t == 1, tr.Esegui_Transazione(1));
                }
                Assert.Equal(new[] { "Trento", "Bolzano", "Rovereto" }, Col(dest, "select nome from grandi"));   // the second transaction was rolled back
                Assert.Equal(new[] { "2|2", "2|1", "2|3", "3|", "3|" }, Col(app, "select id_stato || '|' || coalesce(numero_record, '') from dbsync_log order by id"));
            }
        }
    }
}
