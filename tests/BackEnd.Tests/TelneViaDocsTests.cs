using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TelneVia;
using TelneVia.DBClasses;
using TelneVia.DBClasses.carceri;
using TelneVia.DBClasses.lc;
using TelneVia.DBClasses.loc;
using TelneVia.DbProviderModels.Documents;
using TelneVia.Fixer;
using TelneVia.oa;
using Xunit;

namespace BackEnd.Tests
{
    // 008 TelneVia on a SQLite file made from 008_TelneViaNET/sql/TelneVia.sqlite.sql
    public class TelneViaDocsTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "tvdocs-" + Guid.NewGuid().ToString("N"));
        readonly MDBApplication m_App;

        public TelneViaDocsTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_App = TelneViaDb.CreateWithAdministrator(Path.Combine(m_Dir, "t.db"));
        }

        public void Dispose()
        {
            m_App.Dispose();
            Directory.Delete(m_Dir, true);
        }

        void Sql(string sql) => m_App.DbProvider.ExecuteCommand(sql);

        // class AN001 on table "clienti" with row 1, rights for the administrators
        MDBClass Clienti()
        {
            Sql("create table clienti (id integer primary key autoincrement, nome varchar(50)); insert into clienti (nome) values ('Rossi Srl')");
            string xml = Path.Combine(m_Dir, "c.xml");
            File.WriteAllText(xml, "<Import><Service CODE=\"AN\" DESC=\"Anagrafiche\"><Classes><Class CodificaElemento=\"AN001\" NomeTabella=\"clienti\" NomeCampoID=\"id\" Tipo=\"DAT\">"
                + "<Group Nome=\"Dati\"><Column NomeCampo=\"id\" TipoCampo=\"INT\" /><Column NomeCampo=\"nome\" OrdineCampo=\"1\" TipoCampo=\"CHAR\" LunghezzaCampo=\"50\" /></Group></Class></Classes></Service></Import>");
            MDBClassUtils.ImportClassesXml(m_App, xml);
            Sql(TelneViaDb.GrantAll);
            return m_App.RefreshAllClasses().Cast<MDBClass>().First(c => c.Code == "AN001");
        }

        [Fact]
        public void Document_is_stored_under_its_alias_listed_copied_thumbnailed_and_deleted()
        {
            Sql("insert into \"$$DOCCAT_DOCUMENT_ALIASES\" (NAME, PATH, TYPE) values ('DEFAULT', '" + m_Dir + "', 'MDBW')");
            Assert.Equal(1, MDBDocumentType.CreateType(m_App, "immagine", "png").ID);
            Assert.Equal(2, MDBDocumentAlias.CreateAlias(m_App, "ALTRO", m_Dir).ID);
            MDBDocumentCategory.CreateCategory(m_App, "foto");
            Assert.Equal(2, MDBDocumentCategory.CreateCategory(m_App, "mappe").ID);
            byte[] png;
            using (var bmp = new System.Drawing.Bitmap(1000, 500))
            using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = ms.ToArray(); }
            var cat = m_App.DocumentCatalog;
            var doc = cat.CreateDocument(new CreateDocumentApiModel { tableName = "clienti", recordKey = "1", type = 1, fileName = "a.png", fileContentByte = png });
            var again = cat.CreateDocument(new CreateDocumentApiModel { tableName = "clienti", recordKey = "1", type = 1, fileName = "a.png", fileContentByte = png });
            Assert.Equal("a (1).png", again.STORED_NAME);
            Assert.Throws<MDBEndUserException>(() => cat.CreateDocument(new CreateDocumentApiModel { aliasId = 1, type = 1, fileName = "../x.png", fileContentByte = png }));
            Assert.Equal(2, cat.CopyDocuments("clienti!1", "clienti!2"));
            Assert.Equal(new[] { "a.png", "a (1).png" }, cat.GetDocuments("clienti!2").Select(d => d.StoredName));
            using (var thumb = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(cat.GetRowDocuments(doc.ID, true).Documents[0].ThumbContent))))
                Assert.Equal(800, thumb.Width);
            cat.GetDocument(again.ID).DeleteAndMove();
            cat.DeleteFromDocKeyAsync("clienti!2").GetAwaiter().GetResult();
            Assert.Equal(doc.ID, Assert.Single(cat.GetDocuments("clienti!1")).ID);
        }

        [Fact]
        public void Note_on_a_class_record_is_inserted_updated_deleted_with_history_and_reminder()
        {
            Clienti();
            new MDBNoteType(m_App) { NomeTabella = "clienti", Descrizione = "Telefonata" }.SaveToDb();
            new MDBNoteTypeAuthority(m_App) { ID_NOTE_TYPE = 1, ID_GROUP = 1, PERMISSION_ID = 2 }.SaveToDB();
            var right = m_App.NoteCatalog.FindNoteTypeAuthority(1, 1);
            right.PERMISSION_ID = 3;
            right.SaveToDB();   // updated in place
            Assert.Equal("3", m_App.DbProvider.ExecuteScalar("select group_concat(PERMISSION_ID) from \"$$NOTES_TYPES_AUTHORITY\""));
            var note = new MDBNote(m_App, 0, "AN001", 1, 1, "Chiamato", "administrator", DateTime.Now);
            note.Insert("1");
            note.Testo = "Richiamare";
            note.Update("1");   // the changed date goes to SQLite as text
            Assert.Equal("Richiamare", Assert.Single(new MDBNotes(m_App, "[$$NOTES_DETAIL].[Record_Key] = '1'")).Testo);
            var reminder = new EVTAFENNotes_Reminders(m_App) { ID_Nota = note.Id, Data_Ora_Reminder = DateTime.Today.AddDays(1) };
            reminder.Save_ToDB();
            new EVTAFENNotes_Reminders_Destinatari(m_App) { id_reminder = reminder.ID, user_id = 1 }.Save_ToDB();
            Assert.Equal(1, Assert.Single(new EVTAFENNotes_Reminders(m_App, reminder.ID).Destinatari).user_id);
            note.Delete("1");
            Assert.Empty(new MDBNotes(m_App, null));
            Assert.Equal("CREATED MODIFIED DELETED", m_App.DbProvider.ExecuteScalar("select group_concat(Action, ' ') from \"$$NOTES_HISTORY\" where FieldName = 'Testo'"));
        }

        [Fact]
        public void Legends_appointments_opening_hours_and_settings()
        {
            MDBClass cls = Clienti();
            Sql("insert into \"$$SCHED_LEGENDS\" (CLASSCODE, USERID, TYPE, NOMECAMPO, VALORECAMPO, BGCOLOR) values ('AN001', 0, 1, 'nome', 'Rossi Srl', '#0F0'), ('AN001', 1, 1, 'nome', 'Rossi Srl', '#F00')");
            Assert.Equal("#F00", new MDBSchedulerLegends(cls).get_LegendsForValue(ESchedulerLegendType.Container, "Rossi Srl").BgColor);   // the user's own legend wins
            Sql("insert into p_anagraficamezzi (idveicolo, targa) values ('V1', 'AB123CD'); insert into lp_tipi_indisponibilita_mezzi (descrizione) values ('Officina');"
                + "insert into lp_indisponibilita_mezzi (START, INTERVALSTART, INTERVALEND, id_mezzo, id_tipo_indisponibilita) values ('2024-03-04 08:00:00', '2024-03-04 08:00:00', '2024-03-04 12:00:00', 1, 1)");
            var found = new MDB_lp_indisponibilita_mezzi_Appointment(m_App).SelectMethodHandler(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), null, null, null, null);
            Assert.Equal(" - AB123CD", Assert.Single(found.Cast<MDB_lp_indisponibilita_mezzi>()).desc_entita);
            Sql("update p_anagraficamezzi set categoria = 3; insert into lp_tipi_indisponibilita_mezzi (descrizione) values ('Revisione');"
                + "insert into lp_indisponibilita_mezzi (INTERVALSTART, INTERVALEND, id_mezzo, id_tipo_indisponibilita) values ('2024-03-05 08:00:00', '2024-03-05 12:00:00', 1, 2)");
            Func<string, string, int[]> filtered = (tipo, categoria) => new MDB_lp_indisponibilita_mezzi_Appointment(m_App).SelectMethodHandler(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), null, tipo, categoria, "1")
                .Cast<MDB_lp_indisponibilita_mezzi>().Select(a => a.ID).ToArray();
            Assert.Equal(new[] { 2 }, filtered("2", "3"));   // type, category and vehicle together
            Assert.Empty(filtered("2", "4"));
            Sql("insert into oa_tipo_entita (select_comune) values (''); insert into oa_orari (id_giorno, inizio, fine, chiave_entita, id_tipo_entita) values (1, '08:00:00', '12:00:00', 'k', 1);"
                + "insert into oa_eccezioni (id_tipo_entita, chiave_entita, data, chiuso) values (1, 'k', '2024-03-11 00:00:00', 1)");
            var shop = new EVTAFEN_oa_entita(m_App, 1, "k");
            string hours = null;
            Assert.True(shop.ControllaApertura(new DateTime(2024, 3, 4, 9, 0, 0), ref hours));
            Assert.False(shop.ControllaApertura(new DateTime(2024, 3, 4, 13, 0, 0), ref hours));
            Assert.False(shop.ControllaApertura(new DateTime(2024, 3, 11, 9, 0, 0), ref hours));   // closed by exception
            new IM_ImpostazioniGenerali_List(m_App).SalvaImpostazione("Path_Origine", "/srv");
            Assert.Equal("/srv", new IM_ImpostazioniGenerali_List(m_App).getValore("PATH_ORIGINE"));
        }

        [Fact]
        public void Menu_options_class_layout_and_alarms_are_stored()
        {
            Clienti();
            Sql("insert into menu (id, id_application, section, text, id_parent, user_authorization, position) values (1, " + (int)m_App.Application + ", 'main', 'Tutti', 0, '*', 1), "
                + "(2, " + (int)m_App.Application + ", 'main', 'Altri', 0, '99', 2)");
            var menu = new MDBMenu(m_App, "img");
            menu.GetMenu("main");
            Assert.Equal("Tutti", Assert.Single(menu.AllElements).Text);
            MDBOption.CreateOption(m_App, "PageSize", 50, m_App.CurrentUser, null);
            Assert.Equal("50", Assert.Single(new MDBOptions(m_App).Cast<MDBOption>()).Value);
            MDBOption.CreateOption(m_App, "Theme", "dark", null, null);   // a global option (no user) is listed beside the user's
            Assert.Equal(new[] { "PageSize=50", "Theme=dark" }, new MDBOptions(m_App).Cast<MDBOption>().Select(o => o.Name + "=" + o.Value));
            var layout = new EVTAFENClassLayout("AN001", 1, 1, "form", "<div/>", 1, m_App);
            var byId = new EVTAFENClassLayout(layout.ID.ToString(), m_App);
            Assert.Equal("AN001 form <div/>", byId.ClassCode + " " + byId.LayoutType + " " + byId.Layout);   // read back by its ID
            Assert.Throws<EVTAFENException>(() => new EVTAFENClassLayout("AN001", 1, 1, "form", "", 0, m_App));   // the key check sees the stored row
            var alarms = new MDBAlarms(m_App);
            Assert.Equal("AN001", alarms.NewAlarm("AN001").ClassCode);
            Sql("insert into \"$$Alarms\" (ClassCode, Name, Filter) values ('AN001', 'Rossi', 'nome like ''Rossi%''')");
            Assert.True(new MDBAlarms(m_App, "AN001").GetItemByID(2).IsExpired);   // the filtered alarm counts its rows

            // grid/group layouts, customs, custom procedures, multiselect, networks, services
            MDBClass cls = m_App.GetClass("AN001");
            MDBGridLayout gridLayout = cls.GridLayouts.FindByID(MDBGridLayout.CreateClassDefaultGridLayout(cls));
            Assert.Equal("predefinito", gridLayout.Name);
            gridLayout.Filter = "[nome] = 'Rossi Srl'";
            Assert.Equal("[nome] = 'Rossi Srl'", gridLayout.Filter);   // read back on the same object
            new MDBGroupLayout("AN001", "Dati", 1, 1, "<div/>", 1, m_App).UpdateLayout("<b/>");
            Assert.Equal("<b/>", m_App.DbProvider.ExecuteScalar("select Layout from \"$$GroupLayouts\""));
            new MDBGroupLayout("AN002", "Dati", 1, 1, "<i/>", 1, m_App);   // another class's layout is not the group's
            Assert.Equal("<b/>", cls.ColumnGroups.Cast<EVTAFENColumnGroup>().First(g => g.Name == "Dati").GroupLayouts.GetPreferedLayout().Layout);
            new MDBCustom(m_App, "Mappa", "", "", 300, 400, CustomType.Class, new EVTAFENClasses { cls }).SaveNewCustom();
            Assert.Equal("Mappa", Assert.Single(new MDBCustoms(m_App, cls)).Name);
            MDBCustomProcedure.CreateProcedure("Stampa", "stampa", new System.Collections.ArrayList { "AN001" }, null, m_App);
            Assert.Equal("Stampa", Assert.Single(cls.CustomProcedures).ProgID);   // listed once
            Sql("insert into \"$$S_ActionSecurity\" (GroupID, ActionName, Allowed) values (1, 'Stampa', 1); insert into \"$$MultiSelect\" (Name, FromTable, ToTable) values ('a', 'clienti', 'x')");
            Assert.True(Assert.Single(new MDBCustomProcedures(m_App)).Allowed);
            Assert.Single(new MDBMultiSelects(m_App, cls)).Name = "b";
            Assert.Equal("b", Assert.Single(new MDBMultiSelects(m_App)).Name);
            Sql("insert into \"$$NM_TYPE\" (ID, DESC) values ('01', 'Acquedotto')");
            MDBNetwork.CreateNetwork(m_App, "Rete", "", 0.5, m_App.NetworkKit.NetworkTypes.GetItemById("01"), ENetworkElevationType.Database, ENetworkLengthType.Geometry);
            Assert.Equal(0.5, Assert.Single(new MDBNetworks(m_App)).Tolerance);
            MDBService.CreateService(m_App, "RT", "Reti");
            MDBService.CreateService(m_App, "SV", "Servizi");
            Assert.Equal(2, m_App.RefreshServices().First(s => s.Code == "SV").Position);
            m_App.RefreshServices().First(s => s.Code == "AN").Code = "AX";   // its classes keep their own number
            Assert.Equal("AX001", m_App.DbProvider.ExecuteScalar("select CodificaElemento from \"$$Lista\""));
        }

        [Fact]
        public void Fixer_finds_and_mends_orphan_fields_control_rights_and_system_tables()
        {
            Sql("insert into \"$$ListaCampi\" (NomeTabella, NomeCampo) values ('sparita', 'x')");
            var fixer = new MDBFixer(m_App);
            Assert.Equal(ProblemReport.UnusedColumns, fixer.CheckUnusedColumns());
            fixer.FixUnusedColumns();
            Assert.Equal(ProblemReport.Success, fixer.CheckUnusedColumns());

            // security of the interface controls: a row of a group and one of a control that are gone, found and removed
            Sql("insert into \"$$T_Controls5\" (ID) values (1); insert into \"$$S_ControlSecurity5\" values (1, 1, 1), (9, 1, 0), (1, 7, 0)");
            Func<ProblemReport[]> controls = () => new[] { fixer.CheckGroupsSecurity(), fixer.CheckControlsSecurity(), fixer.CheckMissingControlsSecurity() };
            Assert.Equal(new[] { ProblemReport.UnusedGroupsSecurity, ProblemReport.UnusedControlsSecurity, ProblemReport.Success }, controls());   // no group/control pair lacks its row
            fixer.FixGroupsSecurity();
            fixer.FixControlsSecurity();
            Assert.Equal(new[] { ProblemReport.Success, ProblemReport.Success, ProblemReport.Success }, controls());
            Sql("insert into \"$$T_Controls5\" (ID) values (2)");   // a new control without rights: found and given a row
            Assert.Equal(ProblemReport.MissingControlsSecurity, fixer.CheckMissingControlsSecurity());
            fixer.FixMissingControlsSecurity();
            Assert.Equal("1 1 1,1 2 0", m_App.DbProvider.ExecuteScalar("select group_concat(GroupID || ' ' || ControlID || ' ' || AllowToView, ',') from \"$$S_ControlSecurity5\""));

            // system tables against MDBStructure.xml: a dropped column and a dropped table are found and made again
            Assert.Equal(ProblemReport.Success, fixer.CheckTables());
            Sql("alter table \"$$Alarms\" drop column \"Note\"; drop table \"$$GroupLayouts\"");
            m_App.RemoveTable(m_App.GetTable("$$Alarms"));   // cached with the columns read by the check
            m_App.RemoveTable(m_App.GetTable("$$GroupLayouts"));
            Assert.Equal(ProblemReport.Tables, fixer.CheckTables());
            Assert.True(fixer.FixTables());
            Assert.Equal(ProblemReport.Success, fixer.CheckTables());
            Assert.Equal("1 7", m_App.DbProvider.ExecuteScalar("select (select count(*) from pragma_table_info('$$Alarms') where name = 'Note') || ' ' || (select count(*) from pragma_table_info('$$GroupLayouts'))"));
        }

        [Fact]
        public void Token_is_signed_with_the_pem_key_and_files_go_over_sftp()
        {
            var gen = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var pair = gen.GenerateKeyPair();
            var pem = new StringWriter();
            new Org.BouncyCastle.OpenSsl.PemWriter(pem).WriteObject(new Org.BouncyCastle.OpenSsl.Pkcs8Generator(pair.Private));
            string token = TelneVia.JsonConverters.JWTUtils.CreateToken(new TelneVia.JsonConverters.CreateJWTTokenModel { rsaPrivateKey = pem.ToString(), issuer = "tv", audience = "api", expiration = DateTime.Now.AddMinutes(5) });
            var rsa = System.Security.Cryptography.RSA.Create();
            rsa.ImportParameters(Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)pair.Public));
            new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ValidateToken(token, new Microsoft.IdentityModel.Tokens.TokenValidationParameters
                { ValidIssuer = "tv", ValidAudience = "api", IssuerSigningKey = new Microsoft.IdentityModel.Tokens.RsaSecurityKey(rsa) }, out _);

            // a private sshd on 127.0.0.1 with a host key and the user's key made here (Debian's openssh-server)
            Func<string, string> keygen = f => { Process.Start("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"\" -f " + Path.Combine(m_Dir, f)).WaitForExit(); return Path.Combine(m_Dir, f); };
            string host = keygen("host"), user = keygen("user");
            int port = 22000 + new Random().Next(1000);
            File.WriteAllText(Path.Combine(m_Dir, "cfg"), $"Port {port}\nListenAddress 127.0.0.1\nHostKey {host}\nAuthorizedKeysFile {user}.pub\nPasswordAuthentication no\n"
                + "PermitRootLogin prohibit-password\nStrictModes no\nUsePAM no\nPidFile none\nSubsystem sftp internal-sftp\n");
            Directory.CreateDirectory("/run/sshd");
            using (var sshd = Process.Start("/usr/sbin/sshd", "-D -f " + Path.Combine(m_Dir, "cfg")))
            {
                try
                {
                    System.Threading.Thread.Sleep(500);
                    var info = new FTPUtils.SFTPInfo { Host = "127.0.0.1", Port = port, Username = Environment.UserName, KeyPath = user };
                    string remote = Directory.CreateDirectory(Path.Combine(m_Dir, "in")).FullName, local = Directory.CreateDirectory(Path.Combine(m_Dir, "out")).FullName;
                    foreach (string name in new[] { "b.txt", "a.txt" })
                        using (var ms = new MemoryStream(new byte[] { 65 })) FTPUtils.SFTP_UploadFile(info, ms, remote + "/" + name);
                    Assert.Equal(Path.Combine(local, "a.txt"), Assert.Single(FTPUtils.SFTP_DownloadFiles(info, local, remote, 1)));
                    FTPUtils.SFTP_DeleteFiles(info, remote, new List<string> { "a.txt", "b.txt" });
                    Assert.Empty(Directory.GetFiles(remote));
                }
                finally { sshd.Kill(); }
            }
        }

        [Fact]
        public void Licence_server_lookups_find_customer_product_licence_release_and_module()
        {
            Sql("insert into LC_Customer (Username, Password) values ('u', 'p'); insert into LC_Product (ProductName, Version, ProductVersionType) values ('TOPak', '2023', 1), ('LX', null, 2);"
                + "insert into LC_License (CustomerID, ProductID, LicenseTypeID) values (1, 1, 1), (1, 2, 1); insert into LC_ReleaseTypes (Description) values ('s');"
                + "insert into LC_Release (ProductID, Release, ReleaseDate, ReleaseTypeID) values (2, '5.1', '2024-01-01 00:00:00', 1), (2, '6.0', '2025-01-01 00:00:00', 1);"
                + "insert into LC_License_Releases (LicenseID, ReleaseID) values (2, 1); insert into LC_Modules (ModuleName) values ('stampa'); insert into LC_Product_Modules (LC_Product_ProductID, LC_Modules_ModuleID) values (1, 1)");
            Assert.Null(LC_Utils.GetCustomer(m_App, "u", "P", out string error));
            Assert.Null(LC_Utils.GetProduct(m_App, "TOPak", "2023", "5.1", out error));
            Assert.Equal(1, LC_Utils.GetLicense(new Get_License_Par { MDBApp = m_App, user = "u", pwd = "p", appName = "TOPak", version = "2023", licenseTypeID = 1 }).LicenseID);
            Assert.Equal(1, LC_Utils.GetProductModuleID(m_App, 1, "stampa"));
            var customer = LC_Utils.GetCustomer(m_App, "u", "p", out error);
            Assert.Null(LC_Utils.GetLicense(customer, LC_Utils.GetProduct(m_App, "LX", null, "6.0", out error), 1, "6.0", out error, out _, out string enabled));
            Assert.Equal("5.1", enabled);
        }
    }
}
