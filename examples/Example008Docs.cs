using System;
using System.Drawing;
using System.IO;
using System.Linq;
using TelneVia;
using TelneVia.DBClasses;
using TelneVia.DBClasses.carceri;
using TelneVia.DBClasses.cerd;
using TelneVia.DBClasses.lc;
using TelneVia.DBClasses.loc;
using TelneVia.Fixer;
using TelneVia.oa;
using TelneVia.DbProviderModels.Documents;

// 008: documents, notes, scheduler/oa, UI metadata, fixer, FTP/JWT, licence-server tables
// Examples.exe 008Docs <file.db> [documents|notes|scheduler|metadata|fixer|transfer|licences]   (all but transfer when none is given; the database is made by Example008)
// transfer also takes <sftp port> <private key file of the current user> <ftp url>, servers on 127.0.0.1 (README)
static class Example008Docs
{
    public static void Run(string[] args)
    {
        string db = args.Length > 0 ? args[0] : "telnevia.db";
        string example = args.Length > 1 ? args[1] : null;
        if (!File.Exists(db)) { Example008.Run(new[] { db, "schema" }); Example008.Run(new[] { db, "classes" }); }   // class AN001 on "clienti", row 1
        if (example == null || example == "notes") using (var app = Example008.Open(db)) Notes(app);
        if (example == null || example == "scheduler") using (var app = Example008.Open(db)) SchedulerAndOpeningHours(app);
        if (example == null || example == "metadata") using (var app = Example008.Open(db)) UiMetadata(app);
        if (example == null || example == "licences") using (var app = Example008.Open(db)) LicenceServerTables(app);
        if (example == "transfer") TokenAndTransfers(int.Parse(args[2]), args[3], args[4], Path.GetDirectoryName(Path.GetFullPath(db)));
        if (example == null || example == "fixer") using (var app = Example008.Open(db)) Fixer(app);
        if (example == null || example == "documents") using (var app = Example008.Open(db)) Documents(app, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(db)), "docs"));
    }

    static void Sql(MDBApplication app, string sql) => app.DbProvider.ExecuteCommand(sql);

    // Document catalogue: create (file under the alias folder), list, copy, thumbnail, token, delete
    static void Documents(MDBApplication app, string root)
    {
        Sql(app, "insert into \"$$DOCCAT_DOCUMENT_ALIASES\" (NAME, PATH, TYPE, hash_structure) values ('DEFAULT', " + app.Vv(root) + ", 'MDBW', 0)");
        Sql(app, "insert into \"$$DOCCAT_DOCUMENT_TYPES\" (NAME, EXTENSIONS) values ('non definito', ''), ('immagine', '.png;.jpg')");
        Sql(app, "insert into \"$$DOCCAT_DOCUMENT_CATEGORIES\" (NAME) values ('Foto')");
        var cat = app.DocumentCatalog;
        byte[] png;
        using (var bmp = new Bitmap(1600, 800))
        using (var ms = new MemoryStream())
        {
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.SteelBlue);
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            png = ms.ToArray();
        }
        var d1 = cat.CreateDocument(new CreateDocumentApiModel { tableName = "clienti", recordKey = "1", type = 2, categories = new[] { 1 }, fileName = "pianta.png", fileContentByte = png, description = "pianta" });
        var d2 = cat.CreateDocument(new CreateDocumentApiModel { tableName = "clienti", recordKey = "1", type = 2, fileName = "pianta.png", fileContentByte = png });
        Console.WriteLine("created: " + d1.ID + " -> " + d1.STORED_NAME + ", " + d2.ID + " -> " + d2.STORED_NAME + "; files: " + string.Join(", ", Directory.GetFiles(root).Select(Path.GetFileName)));
        try { cat.CreateDocument(new CreateDocumentApiModel { aliasId = 1, type = 2, fileName = "../fuori.txt", fileContentByte = new byte[] { 1 } }); }
        catch (MDBEndUserException ex) { Console.WriteLine("refused: " + ex.Message); }
        Console.WriteLine("listed clienti!1: " + string.Join(", ", cat.GetDocuments("clienti!1").Select(d => d.ID + " " + d.OriginalName + " [" + d.Categories.GetCommaSeparatedDesc() + "]")));
        Console.WriteLine("copied to clienti!2: " + cat.CopyDocuments("clienti!1", "clienti!2") + " -> " + string.Join(", ", cat.GetDocuments("clienti!2").Select(d => d.ID + " " + d.StoredName)));
        var rows = cat.GetRowDocuments(d1.ID, true, 100, 100);
        byte[] thumb = Convert.FromBase64String(rows.Documents[0].ThumbContent);
        using (var img = Image.FromStream(new MemoryStream(thumb))) Console.WriteLine("thumbnail of " + rows.Documents[0].FileName + ": " + img.Width + "x" + img.Height + " " + new ImageFormatConverter().ConvertToString(img.RawFormat));
        var token = new EVTAFENDocumentToken(app) { TOKEN = Guid.NewGuid().ToString("N"), CREATION_DATE = DateTime.Now, CREATION_USER = "administrator", EXPIRACY_DATE = DateTime.Now.AddDays(1) };
        token.Save_ToDB();
        new EVTAFENDocumentTokenDocuments(app) { ID_TOKEN = token.ID, DOCUMENT_ID = d1.ID }.Save_ToDB();
        try { Console.WriteLine("token: " + cat.GetDocumentByTokenAsync(app, token.TOKEN).GetAwaiter().GetResult().Total + " document(s)"); }
        catch (Exception ex) { Console.WriteLine("token " + token.TOKEN + " used at " + app.DbProvider.ExecuteScalar("select USED_DATE from \"$$DOCCAT_DOCUMENT_TOKEN\" where ID = " + token.ID) + "; listing stops (SQL Server/PostgreSQL query: string_agg, left): " + ex.GetBaseException().Message); }
        cat.GetDocument(d2.ID).DeleteAndMove();
        cat.DeleteFromDocKeyAsync("clienti!2").GetAwaiter().GetResult();
        Console.WriteLine("after delete: " + app.DbProvider.ExecuteScalar("select group_concat(ID || ' ' || DOC_KEY, ', ') from \"$$DOCCAT_DOCUMENTS\""));
    }

    // Note types and their group rights, notes on a class record (insert, list, update, delete, history), reminders
    static void Notes(MDBApplication app)
    {
        var type = new MDBNoteType(app) { NomeTabella = "clienti", Descrizione = "Telefonata", TestoPredefinito = "Chiamato il cliente" };
        type.SaveToDb();
        type = app.NoteCatalog.NotesTypes.Cast<MDBNoteType>().First(t => t.Descrizione == "Telefonata");
        int group = app.CurrentUser.GetGroups().First().ID;
        new MDBNoteTypeAuthority(app) { ID_NOTE_TYPE = type.ID.Value, ID_GROUP = group, PERMISSION_ID = 2 }.SaveToDB();
        Console.WriteLine("type " + type.ID + " " + type.Descrizione + ": permission " + app.NoteCatalog.FindNoteTypeAuthority(type.ID.Value, group).PERMISSION_ID
            + " for group " + group + ", users " + string.Join(", ", type.getEnabledUsers(app, type.ID.ToString(), new System.Collections.Generic.List<int>()).Select(u => u.Name)));
        var note = new MDBNote(app, 0, "AN001", type.ID.Value, 1, type.TestoPredefinito, app.CurrentUser.Name, DateTime.Now);
        note.Insert("1");
        var notes = new MDBNotes(app, "[$$NOTES_DETAIL].[Record_Key] = '1'");
        Console.WriteLine("notes of clienti 1: " + string.Join(", ", notes.Select(n => n.Id + " '" + n.Testo + "' by " + n.Operatore)));
        note.Testo = "Richiamare lunedì";
        note.Update("1");
        Console.WriteLine("updated: " + new MDBNote(app, note.Id).Testo);
        var reminder = new EVTAFENNotes_Reminders(app) { ID_Nota = note.Id, Operatore = app.CurrentUser.Name, Data_Ora_Inserimento = DateTime.Now, Data_Ora_Reminder = DateTime.Today.AddDays(3), Email = true };
        reminder.Save_ToDB();
        new EVTAFENNotes_Reminders_Destinatari(app) { id_reminder = reminder.ID, group_id = group }.Save_ToDB();
        Console.WriteLine("reminder " + reminder.ID + " on " + new EVTAFENNotes_Reminders(app, reminder.ID).Data_Ora_Reminder.ToShortDateString() + " to group(s) " + string.Join(", ", reminder.Destinatari.Select(d => d.group_id)));
        note.Delete("1");
        Console.WriteLine("after delete: " + new MDBNotes(app, null).Count + " note(s); history: " + app.DbProvider.ExecuteScalar(
            "select group_concat(Action || ' ' || FieldName, ', ') from \"$$NOTES_HISTORY\" where FieldName in ('Testo', 'Data_Creazione')"));
    }

    // Scheduler legends and filters of a class, vehicle unavailability appointments, opening hours, CERD and carceri helpers
    static void SchedulerAndOpeningHours(MDBApplication app)
    {
        MDBClass cls = app.GetClass("AN001");
        Sql(app, "insert into \"$$SCHED_LEGENDS\" (CLASSCODE, USERID, TYPE, NOMECAMPO, VALORECAMPO, BGCOLOR) values ('AN001', 0, 1, 'id_comune', '1', '#FFD700'), ('AN001', 0, 1, 'id_comune', '2', '#ADD8E6'), "
            + "('AN001', " + app.CurrentUser.ID + ", 2, 'nome', 'Rossi Srl', '#FF0000'), ('AN001', 0, 2, 'nome', 'Rossi Srl', '#00FF00')");
        Sql(app, "insert into \"$$SCHED_FILTERS\" (CLASSCODE, NOMECAMPO, POSIZIONE) values ('AN001', 'nome', 2), ('AN001', 'id_comune', 1), ('AN001', 'manca', 3)");
        var legends = new MDBSchedulerLegends(cls);
        Console.WriteLine("legends: " + string.Join(", ", legends.Legends.Select(l => l.Type + " " + l.NomeCampo + "=" + l.ValoreCampo + " " + l.BgColor))
            + "; for comune 2: " + legends.get_LegendsForValue(ESchedulerLegendType.Container, "2")?.BgColor
            + "; filters: " + string.Join(", ", new MDBSchedulerFilters(cls).FilterColumns.Cast<MDBColumn>().Select(c => c.Name)));
        Sql(app, "insert into p_anagraficamezzi (idveicolo, descrizione, targa) values ('V01', 'Autocarro', 'AB123CD')");
        Sql(app, "insert into lp_tipi_indisponibilita_mezzi (descrizione, color) values ('Manutenzione', '#888888')");
        Sql(app, "insert into lp_indisponibilita_mezzi (START, END, SUBJECT, ALLDAY, INTERVALSTART, INTERVALEND, id_mezzo, id_tipo_indisponibilita) values "
            + "('2024-03-04 08:00:00', '2024-03-04 12:00:00', 'Tagliando', 0, '2024-03-04 08:00:00', '2024-03-04 12:00:00', 1, 1), "
            + "('2024-04-01 08:00:00', '2024-04-01 12:00:00', 'Revisione', 0, '2024-04-01 08:00:00', '2024-04-01 12:00:00', 1, 1)");
        var appointments = new MDB_lp_indisponibilita_mezzi_Appointment(app).SelectMethodHandler(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), null, null, null, null);
        Console.WriteLine("unavailable in March: " + string.Join(", ", appointments.Cast<MDB_lp_indisponibilita_mezzi>().Select(a => a.SUBJECT + " " + a.desc_entita + " " + a.START.ToString("dd/MM HH:mm") + " (" + a.desc_tipo_indisponibilita + ")")));
        Sql(app, "update p_anagraficamezzi set categoria = 3; insert into lp_tipi_indisponibilita_mezzi (descrizione, color) values ('Guasto', '#FF0000');"
            + "insert into lp_indisponibilita_mezzi (START, END, SUBJECT, ALLDAY, INTERVALSTART, INTERVALEND, id_mezzo, id_tipo_indisponibilita) values "
            + "('2024-03-06 08:00:00', '2024-03-06 18:00:00', 'Gomma', 0, '2024-03-06 08:00:00', '2024-03-06 18:00:00', 1, 2)");
        foreach (string category in new[] { "3", "4" })
            Console.WriteLine("type 2 (Guasto), category " + category + ", vehicle 1 in March: " + string.Join(", ", new MDB_lp_indisponibilita_mezzi_Appointment(app)
                .SelectMethodHandler(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), null, "2", category, "1").Cast<MDB_lp_indisponibilita_mezzi>().Select(a => a.SUBJECT + " " + a.START.ToString("dd/MM"))));
        Sql(app, "insert into oa_tipo_entita (descrizione, nome_tabella, nome_campo_chiave, select_comune) values ('Clienti', 'clienti', 'id', 'select id_comune from clienti where id = #id#')");
        Sql(app, "insert into oa_orari (id_modello, id_giorno, inizio, fine, chiave_entita, id_tipo_entita) values (null, 1, '08:00:00', '12:00:00', '1', 1), (null, 2, '08:00:00', '12:00:00', '1', 1), (null, 2, '14:00:00', '18:00:00', '1', 1)");
        Sql(app, "insert into oa_eccezioni (id_tipo_entita, chiave_entita, data, chiuso, inizio, fine, note) values (1, '1', '2024-03-05 00:00:00', 0, '09:00:00', '10:00:00', 'inventario')");
        Sql(app, "insert into \"$tipo_festivita\" values (1, 'domenica'), (2, 'patrono')");
        Sql(app, "insert into giorni_festivi (data, descrizione, id_tipo_festivita, id_comune) values ('2024-03-11 00:00:00', 'San Vigilio', 2, 1)");
        var shop = new EVTAFEN_oa_entita(app, 1, "1");
        string hours = "";
        Console.WriteLine("open Mon 4/3 09:30: " + shop.ControllaApertura(new DateTime(2024, 3, 4, 9, 30, 0), ref hours) + " (" + hours + "); Tue 5/3 11:00: "
            + shop.ControllaApertura(new DateTime(2024, 3, 5, 11, 0, 0), ref hours) + "; Mon 11/3 09:30: " + shop.ControllaApertura(new DateTime(2024, 3, 11, 9, 30, 0), ref hours));
        Console.WriteLine("periods 4-11/3: " + string.Join("; ", shop.GetPeriodi(new DateTime(2024, 3, 4), new DateTime(2024, 3, 11)).OrderBy(p => p.Inizio)
            .Select(p => p.Chiuso ? p.Inizio.ToString("ddd dd") + " closed" : p.Inizio.ToString("ddd dd HH:mm") + "-" + p.Fine.ToString("HH:mm"))));
        Sql(app, "insert into \"$Comuni\" values ('022205', 'Trento'); insert into \"$Vie\" values ('022205', 'V1', 'Via Roma'), ('022205', 'V2', 'Via Verdi')");
        Sql(app, "insert into cerd_categorie_rifiuto (nome, colore) values ('Ingombranti', '#663300'), ('Carta', '#0000FF')");
        Sql(app, "insert into cerd_gestione_accessi (id_impianto, CodeComune, CodeVia, mincivico, maxcivico) values (7, '022205', 'V2', 1, 99)");
        Console.WriteLine("cerd: " + MDB_cerd_Utilities.getComuni(app).Rows[0]["DescComune"] + ", streets " + string.Join("/", MDB_cerd_Utilities.caricaComboVie(app, "022205").Rows.Cast<System.Data.DataRow>().Select(r => r["DescVia"]))
            + ", access of plant 7: " + string.Join("/", MDB_cerd_Utilities.getModalitaAccessi(app, "7").Rows.Cast<System.Data.DataRow>().Select(r => r["DescVia"] + " " + r["mincivico"] + "-" + r["maxcivico"]))
            + ", categories " + string.Join("/", MDB_cerd_Utilities.carica_categoria_rifiuto(app).Select(c => c.nome)));
        new IM_ImpostazioniGenerali_List(app).SalvaImpostazione("Path_Origine", "/srv/scansioni");
        Console.WriteLine("carceri setting Path_Origine: " + new IM_ImpostazioniGenerali_List(app).getValore("path_origine"));
    }

    // UI metadata: menu tree and left menu, options, class layouts, alarms
    static void UiMetadata(MDBApplication app)
    {
        int appId = (int)app.Application, group = app.CurrentUser.GetGroups().First().ID;
        Sql(app, "insert into menu (id, id_application, section, text, link, enabled, id_parent, user_authorization, position, type) values "
            + "(1, " + appId + ", 'main', 'Anagrafiche', null, 1, 0, '*', 1, 1), (2, " + appId + ", 'main', 'Clienti', 'class/AN001', 1, 1, '" + group + "', 1, 2), "
            + "(3, " + appId + ", 'main', 'Riservato', 'class/AN002', 1, 1, '999', 2, 2), (4, " + appId + ", 'main', 'Spento', 'x', 0, 0, '*', 3, 2)");
        var menu = new MDBMenu(app, "img");
        menu.GetMenu("main");
        Console.WriteLine("menu: " + string.Join(", ", menu.AllElements.Select(e => e.BreadCrumb + (e.IsAuthorized ? "" : " (denied)")))
            + "; left menu: " + string.Join(", ", menu.GetLeftMenu("main").Select(e => e.Text)));
        MDBOption.CreateOption(app, "PageSize", 50, app.CurrentUser, app.GetClass("AN001"));
        MDBOption.CreateOption(app, "Theme", "dark", null, null);
        Console.WriteLine("options: " + string.Join(", ", new MDBOptions(app).Cast<MDBOption>().Select(o => o.Name + "=" + o.Value)));
        var layout = new EVTAFENClassLayout("AN001", app.CurrentUser.ID, group, "form", "<div>{nome}</div>", 1, app);
        layout.UpdateLayoutLayout("<div>{nome} ({email})</div>");
        try { new EVTAFENClassLayout("AN001", app.CurrentUser.ID, group, "form", "", 0, app); }
        catch (Exception ex) { Console.WriteLine("refused: " + ex.Message); }
        Console.WriteLine("class layout " + layout.ID + ": " + app.DbProvider.ExecuteScalar("select Layout from \"$$ClassLayouts\""));
        var alarms = new MDBAlarms(app);
        MDBAlarm alarm = alarms.NewAlarm("AN001");
        alarm.Name = "Scadenza contratto";
        alarm.Anticipation = 10;
        Console.WriteLine("alarms of AN001: " + string.Join(", ", new MDBAlarms(app, "AN001").Cast<MDBAlarm>().Select(a => a.ID + " " + a.Name + " -" + a.Anticipation + "d")));
        alarms.Delete(alarm.ID);
        Console.WriteLine("alarms left: " + new MDBAlarms(app).Count);
        UiLayoutsAndServices(app, group);
    }

    // grid/group layouts, customs, custom procedures, multiselect, networks, services
    static void UiLayoutsAndServices(MDBApplication app, int group)
    {
        MDBClass cls = app.GetClass("AN001");
        int grid = MDBGridLayout.CreateClassDefaultGridLayout(cls);
        MDBGridLayout.CreateGridLayout(app, cls, false);
        Sql(app, "update \"$$GridLayouts\" set ColumnGroupsOrder = '[Dati]', ColumnWidth = '[nome]:120' where Id = " + grid);
        cls.GridLayouts = null;
        MDBGridLayout layout = cls.GridLayouts.FindByID(grid);
        layout.SetSharedUsers(new System.Collections.Generic.List<MDBUser> { app.CurrentUser });
        Console.WriteLine("grid layouts of AN001: " + string.Join(", ", cls.GridLayouts.Select(g => g.ID + " '" + g.Name + "' user " + g.UserID + (g.Default ? " default" : "")))
            + "; widths: " + string.Join(",", layout.ColumnsWidth.Select(w => w.MDBColumn.Name + "=" + w.ColumnWidth)) + "; shared with: " + string.Join(", ", layout.GetSharedUsers().Select(u => u.Name))
            + "; user's default: " + app.CurrentUser.GetGridDefaultLayoutAsync("AN001").GetAwaiter().GetResult()?.Id);
        var groupLayouts = layout.ColumnsGroupsOrder.First().GroupLayouts;
        groupLayouts.AddLayout("AN001", "Dati", app.CurrentUser.ID, group, "<div>{nome}</div>", 1);
        groupLayouts.UpdateLayout(app.CurrentUser.ID, group, "<b>{nome}</b>");
        Console.WriteLine("group layout: " + app.DbProvider.ExecuteScalar("select Layout from \"$$GroupLayouts\""));
        try { layout.Delete(); }   // two T-SQL statements with no separator between them
        catch (Exception ex) { Console.WriteLine("grid layout delete stops: " + ex.Message.Split('\n').Last().Trim()); }

        var custom = new MDBCustom(app, "Mappa", "map.png", "mappa del cliente", 300, 400, CustomType.Class, new EVTAFENClasses { cls });
        custom.SaveNewCustom();
        Sql(app, "insert into \"$$CUSTOM_OPTIONS\" (ID_Custom, Name, Description) values (" + custom.ID + ", 'zoom', 'livello di zoom')");
        Sql(app, "insert into \"$$CUSTOM_OPTIONS_VALUES\" (ID_Custom, ID_Option, ClassCode, Value) values (" + custom.ID + ", 1, 'AN001', '12')");
        custom.Width = 500;
        Console.WriteLine("customs of AN001: " + string.Join(", ", new MDBCustoms(app, cls).Select(c => c.ID + " " + c.Name + " " + c.Width + "x" + c.Height + " on " + string.Join(",", c.Classes.Cast<MDBClass>().Select(k => k.Code))))
            + "; options: " + string.Join(", ", MDBCustomOptions.GetCustomOptions(app, custom.ID, "AN001").Select(o => o.Name + "=" + o.Value)));
        custom.DeleteCustom();
        Console.WriteLine("customs left: " + new MDBCustoms(app).Count + ", " + app.DbProvider.ExecuteScalar("select count(*) from \"$$CUSTOM_CLASSES\""));

        MDBCustomProcedure proc = MDBCustomProcedure.CreateProcedure("Stampa.Etichette", "stampa etichette", new System.Collections.ArrayList { "AN001", "AN002" }, null, app);
        Sql(app, "insert into \"$$S_ActionSecurity\" (GroupID, ActionName, Allowed) values (" + group + ", 'Stampa.Etichette', 1)");
        proc.Description = "stampa le etichette";
        Console.WriteLine("custom procedures of AN001: " + string.Join(", ", cls.CustomProcedures.Select(c => c.ProgID + " '" + c.Description + "' allowed " + c.Allowed))
            + "; in the table: " + new MDBCustomProcedures(app).Count);
        proc.Delete();

        Sql(app, "create table clienti_comuni (id integer primary key autoincrement, clienti_id int, comuni_id int)");
        Sql(app, "insert into \"$$MultiSelect\" (Name, FromTable, ToTable, DescriptionFrom, DescriptionTo, TableName) values ('clienti-comuni', 'clienti', 'comuni', 'Clienti', 'Comuni', 'clienti_comuni')");
        MDBMultiSelect multi = new MDBMultiSelects(app, cls).First();
        multi.DescriptionTo = "Comuni serviti";
        Sql(app, multi.InsertFrom("1", new System.Collections.Specialized.OrderedDictionary { { "id", 1 } }));
        Console.WriteLine("multiselect " + multi.Name + ": " + multi.FromClass.Code + " -> " + multi.ToClass.Code + " '" + new MDBMultiSelects(app).First().DescriptionTo + "'; relations: "
            + app.DbProvider.ExecuteScalar("select count(*) from clienti_comuni"));
        try { multi.GetLinkDataSourceTo("1"); }   // ISNULL(a, b) of SQL Server
        catch (Exception ex) { Console.WriteLine("multiselect data source stops: " + ex.Message.Split('\n').Last().Trim()); }

        Sql(app, "insert into \"$$NM_TYPE\" (ID, DESC) values ('01', 'Acquedotto'), ('02', 'Fognatura'); insert into \"$$NM_SUBTYPE\" (ID, DESC) values ('01', 'Adduzione')");
        Console.WriteLine("networks before: " + app.NetworkKit.Networks.Count + ", class infos " + app.NetworkKit.NetworkInfos.Count);
        MDBNetwork net = MDBNetwork.CreateNetwork(app, "Rete idrica", "rete di prova", 0.05, app.NetworkKit.NetworkTypes.GetItemById("01"), ENetworkElevationType.Database, ENetworkLengthType.Geometry);
        net.CreateClassNetworkInfo(cls, ENetworkType.Pipe).ElevationFromField = "quota";
        net.Status = true;
        var kit = new MDBNetworkKit(app);
        Console.WriteLine("networks: " + string.Join(", ", kit.Networks.Select(n => n.ID + " " + n.Name + " (" + n.NetworkType.Description + ", tol " + n.Tolerance + ", " + n.LendthType + ", checked " + n.Status + ") classes "
            + string.Join(",", n.NetworkInfos.Select(i => i.Class.Code + " " + i.NetworkType + " from " + i.ElevationFromField)))) + "; subtypes: " + string.Join(", ", kit.NetworkSubTypes.Select(t => t.Description)));

        MDBService.CreateService(app, "RT", "Reti");
        MDBService.CreateService(app, "SV", "Servizi");
        Console.WriteLine("services: " + string.Join(", ", app.RefreshServices().Select(v => v.Position + " " + v.Code + " " + v.Description + " (" + v.Classes.Count + " classes)")));
        try { app.Services["SV"].MovePrevious(); }   // select top 1 of SQL Server
        catch (Exception ex) { Console.WriteLine("service move stops: " + ex.Message); }
    }

    // The licence server's own lookups (customer, product by version or release, licence, module) on rows made here
    static void LicenceServerTables(MDBApplication app)
    {
        Sql(app, "insert into LC_Customer (Username, Password) values ('studio.rossi', 'Segreta.1')");
        Sql(app, "insert into LC_Product (ProductName, PublicName, Version, ProductType, ProductVersionType, FileName) values "
            + "('TOPak', 'TOPak', '2023', 1, 1, 'topak.zip'), ('LandXML', 'LandXML Pro', null, 2, 2, 'landxml.zip')");
        Sql(app, "insert into LC_License (CustomerID, ProductID, LicenseTypeID) values (1, 1, 1), (1, 2, 1)");
        Sql(app, "insert into LC_ReleaseTypes (Description) values ('stabile')");
        Sql(app, "insert into LC_Release (ProductID, Release, Description, ReleaseDate, ReleaseTypeID) values (2, '5.1', 'cinque uno', '2024-01-10 00:00:00', 1), (2, '6.0', 'sei', '2025-02-01 00:00:00', 1)");
        Sql(app, "insert into LC_License_Releases (LicenseID, ReleaseID, DataInizio, DataFine) values (2, 1, '2024-01-01 00:00:00', null)");
        Sql(app, "insert into LC_Modules (ModuleName) values ('export'), ('stampa'); insert into LC_Product_Modules (LC_Product_ProductID, LC_Modules_ModuleID) values (1, 1), (1, 2)");
        string error, custom, enabled;
        LC_Customer customer = LC_Utils.GetCustomer(app, "studio.rossi", "Segreta.1", out error);
        LC_Utils.GetCustomer(app, "studio.rossi", "sbagliata", out string wrong);
        Console.WriteLine("customer: " + customer.CustomerID + " " + customer.Username + "; wrong password: " + wrong);
        LC_Product topak = LC_Utils.GetProduct(app, "TOPak", "2023", null, out error);
        LC_Utils.GetProduct(app, "TOPak", "2023", "5.1", out string both);
        Console.WriteLine("product: " + topak.ProductID + " " + topak.ProductName + " " + topak.Version + "; version and release: " + both);
        Console.WriteLine("licence TOPak: " + LC_Utils.GetLicense(customer, topak, 1, null, out error, out custom, out enabled).LicenseID
            + "; module 'stampa' of TOPak: " + LC_Utils.GetProductModuleID(app, topak.ProductID, "stampa"));
        LC_Product landxml = LC_Utils.GetProduct(app, "LandXML", null, "6.0", out error);
        var refused = LC_Utils.GetLicense(customer, landxml, 1, "6.0", out error, out custom, out enabled);
        Console.WriteLine("licence LandXML 6.0: " + (refused == null ? "none: " + error + " (enabled release " + enabled + ")" : refused.LicenseID.ToString())
            + "; 5.1: " + LC_Utils.GetLicense(new Get_License_Par { MDBApp = app, user = "studio.rossi", pwd = "Segreta.1", appName = "LandXML", release = "5.1", licenseTypeID = 1 }).LicenseID);
    }

    // RS256 token signed with a PEM key made here; SFTP (key) and FTP (anonymous) transfers on 127.0.0.1
    static void TokenAndTransfers(int sftpPort, string keyFile, string ftpUrl, string dir)
    {
        var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
        keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
        var pair = keys.GenerateKeyPair();
        var pem = new StringWriter();
        new Org.BouncyCastle.OpenSsl.PemWriter(pem).WriteObject(new Org.BouncyCastle.OpenSsl.Pkcs8Generator(pair.Private));
        string token = TelneVia.JsonConverters.JWTUtils.CreateToken(new TelneVia.JsonConverters.CreateJWTTokenModel { rsaPrivateKey = pem.ToString(), issuer = "telnevia", audience = "api",
            expiration = DateTime.Now.AddMinutes(5), claims = new System.Collections.Generic.Dictionary<string, string> { { "sub", "administrator" } } });
        var rsa = System.Security.Cryptography.RSA.Create();
        rsa.ImportParameters(Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)pair.Public));
        new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ValidateToken(token, new Microsoft.IdentityModel.Tokens.TokenValidationParameters
            { ValidIssuer = "telnevia", ValidAudience = "api", IssuerSigningKey = new Microsoft.IdentityModel.Tokens.RsaSecurityKey(rsa) }, out var valid);
        Console.WriteLine("jwt: " + token.Substring(0, 36) + "... valid, sub=" + ((System.IdentityModel.Tokens.Jwt.JwtSecurityToken)valid).Subject);
        string user = Environment.UserName, remote = Path.Combine(dir, "sftp");
        Directory.CreateDirectory(remote);
        var sftp = new FTPUtils.SFTPInfo { Host = "127.0.0.1", Port = sftpPort, Username = user, KeyPath = keyFile };
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("riga 1\n"))) FTPUtils.SFTP_UploadFile(sftp, ms, remote + "/a.txt");
        using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("riga 2\n"))) FTPUtils.SFTP_UploadFile(sftp, ms, remote + "/b.txt");
        string local = Path.Combine(dir, "sftp-in");
        Directory.CreateDirectory(local);
        Console.WriteLine("sftp: uploaded " + string.Join(", ", Directory.GetFiles(remote).Select(Path.GetFileName).OrderBy(n => n))
            + "; downloaded (limit 1) " + string.Join(", ", FTPUtils.SFTP_DownloadFiles(sftp, local, remote, 1).Select(Path.GetFileName)));
        FTPUtils.SFTP_DeleteFiles(sftp, remote, new System.Collections.Generic.List<string> { "a.txt", "b.txt" });
        Console.WriteLine("sftp: left after delete " + Directory.GetFiles(remote).Length);
        File.WriteAllText(Path.Combine(dir, "ftp.txt"), "via ftp");
        FTPUtils.FTP_UploadFile(ftpUrl, Path.Combine(dir, "ftp.txt"), "anonymous", "", "caricato.txt");
        FTPUtils.FTP_CreateFolder("/nuova", ftpUrl, "anonymous", "");
        Console.WriteLine("ftp: " + string.Join(", ", FTPUtils.FTP_GetFolders(ftpUrl + "/", "anonymous", "")) + "; read back: "
            + new StreamReader(FTPUtils.FTP_DownloadFile(ftpUrl, "caricato.txt", "anonymous", "")).ReadToEnd());
    }

    // Consistency checker: every Check* on this database, then a fix of orphan class fields
    static void Fixer(MDBApplication app)
    {
        Sql(app, "insert into \"$$ListaCampi\" (NomeTabella, NomeCampo) values ('tabella_sparita', 'x')");
        Sql(app, "insert into \"$$T_Controls5\" (ID) values (null); insert into \"$$S_ControlSecurity5\" values (1, 1, 1), (99, 1, 0)");   // group 99 does not exist
        var fixer = new MDBFixer(app);
        foreach (var check in typeof(MDBFixer).GetMethods().Where(m => m.Name.StartsWith("Check") && m.GetParameters().Length == 0))
        {
            try { Console.WriteLine(check.Name + ": " + check.Invoke(fixer, null)); }
            catch (System.Reflection.TargetInvocationException ex) { Console.WriteLine(check.Name + ": stops, " + ex.GetBaseException().Message.Split('\n').Last().Trim()); }
        }
        fixer.FixUnusedColumns();
        Console.WriteLine("after FixUnusedColumns: " + fixer.CheckUnusedColumns());
        fixer.FixGroupsSecurity();
        Console.WriteLine("after FixGroupsSecurity: " + fixer.CheckGroupsSecurity() + ", " + fixer.CheckMissingControlsSecurity());
        Sql(app, "alter table \"$$Alarms\" drop column \"Note\"; drop table \"$$GroupLayouts\"");
        app.RemoveTable(app.GetTable("$$Alarms"));   // cached with the columns read by CheckTables
        app.RemoveTable(app.GetTable("$$GroupLayouts"));
        Console.WriteLine("$$Alarms.Note and $$GroupLayouts dropped: " + fixer.CheckTables() + "; FixTables: " + fixer.FixTables() + "; then " + fixer.CheckTables()
            + "; $$GroupLayouts: " + app.DbProvider.ExecuteScalar("select group_concat(name, ',') from pragma_table_info('$$GroupLayouts')"));
    }
}
