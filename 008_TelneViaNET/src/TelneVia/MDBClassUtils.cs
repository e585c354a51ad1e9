/*
 * Imports data-class definitions from an XML file into the database. Each Service element under
 * the root is saved as a service category if its code is not yet known. Each nested Class element
 * is parsed into a class record, per-application visibility IDs, group-ordered column definitions
 * and a list of columns to delete. For each class, ImportClassesXml checks table ownership and the
 * import changelog, then writes the class and its table-dictionary row, the visibility, the
 * columns and the deletions, and finally logs the import. Failures are caught per class and
 * collected in the returned dictionary, so one bad class does not stop the others.
 */
namespace TelneVia {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using MDB_DB_Utils;

    public static class MDBClassUtils {
        /// <summary>Importa le classi a partire da un documento XML.</summary>
        public static Dictionary<string, string> ImportClassesXml(MDBApplication p_app, string p_xmlFilePath) {
            // Maps a class code, or a fallback key, to an error text; classes that import
            // correctly or are skipped as unchanged get no entry, so an empty result means no
            // class failed.
            Dictionary<string, string> l_result = new Dictionary<string, string>();

            // Load and the Service check sit outside the per-class try, so a missing or malformed
            // file or a file with no Service element throws to the caller before anything is
            // written.
            XDocument l_document = XDocument.Load(p_xmlFilePath);
            IEnumerable<XElement> l_serviceElements = l_document.Root.Elements("Service");
            if (l_serviceElements == null || !l_serviceElements.Any()) {
                throw new ArgumentException($"Il documento XML non contiene elementi Service.");
            }

            foreach (XElement l_serviceElement in l_serviceElements) {
                // Missing CODE or DESC attributes leave the corresponding properties null.
                MDB_CategoriaElemento l_service = new MDB_CategoriaElemento(p_app) {
                    CODE = l_serviceElement.Attribute("CODE")?.Value,
                    DESC = l_serviceElement.Attribute("DESC")?.Value,
                };

                // The service is saved only when no service returned by RefreshServices has the
                // same code, so running the same file again does not duplicate services.
                if (!p_app.RefreshServices().Any(s => s.Code == l_service.CODE)) {
                    l_service.Save_ToDB(l_service.GetID());
                }

                // A Service without a Classes element yields an empty list; the service itself has
                // still been handled above.
                List<XElement> l_classElements = l_serviceElement.Element("Classes")?.Elements("Class").ToList() ?? new List<XElement>();
                
                foreach (XElement l_classElement in l_classElements) {
                    MDB_Lista l_classe;
                    string l_codificaElemento = null;
                    try {
                        // Fetched again for every class element and inside the try, so an error
                        // here is reported against that class only.
                        MDBClasses l_dbClasses = p_app.RefreshAllClasses();
                        //parsing del documento XML
                        l_classe = ParseClassXml(p_app, l_classElement);
                        // For a class already in the database this is the stored code loaded by
                        // ParseClassXml; it becomes the result key if a later step throws.
                        l_codificaElemento = l_classe.CodificaElemento;

                        // All parsing runs before the first write for this class, so a parse
                        // error, such as a Delete Column with no NomeCampo, leaves the database
                        // untouched for it.
                        List<int> l_classAppVisibility = ParseClassAppVisibilityXml(l_classElement);

                        List<MDB_ListaCampi> l_columns = ParseColumnsXml(l_classElement, l_classe.NomeTabella);

                        List<string> l_columnNamesToDelete = ParseDeleteXml(l_classElement);

                        // Blocks the import when the target table belongs to a class with another
                        // code. For example, if class ABC already uses table T and the XML defines
                        // class XYZ on T, XYZ is reported and skipped, while ABC on T may be
                        // updated.
                        if (l_dbClasses.Any(l_dbClass => l_dbClass.TableName == l_classe.NomeTabella && l_dbClass.Code != l_codificaElemento)) {
                            l_result.Add(l_codificaElemento, "La tabella relativa alla classe in importazione è già collegata ad una classe diversa");
                            continue;
                        }

                        // verifico se la classe è stata già importata
                        string l_filename = Path.GetFileName(p_xmlFilePath);
                        // Skips a class whose exact element text was already imported under this
                        // code; the skip is silent and adds nothing to the result.
                        if (ClassImportChangelog.IsClassImported(p_app, l_classElement, l_codificaElemento)) {
                            continue;
                        }

                        //importazione della classe
                        ImportClass(p_app, l_classe);

                        //importazione della visibilità della classe per applicazione
                        ImportClassAppVisibility(p_app, l_classAppVisibility, l_classe.NomeTabella);

                        //importazione dei campi
                        int l_tableSecurityId = GetTableSecurityId(p_app, l_classe.NomeTabella);
                        // The security ID comes from the $$S_Tables row that ImportClass inserts
                        // when it is missing, so ImportClass must run before GetTableSecurityId
                        // and ImportColumns. The changelog row is written only after all steps
                        // succeed, so a class that throws is not marked as imported and is
                        // attempted again on the next run.
                        ImportColumns(p_app, l_columns, l_classe.NomeTabella, l_tableSecurityId);

                        //cancellazione dei campi
                        DeleteColumns(p_app, l_columnNamesToDelete, l_classe.NomeTabella, l_tableSecurityId);

                        // registrazione dell'avvenuta importazione
                        ClassImportChangelog.InsertClassImport(p_app, l_classElement, l_filename, l_codificaElemento);

                    } catch (Exception ex) {
                        // The code is still null when ParseClassXml throws before assigning it, or
                        // when the element has no CodificaElemento attribute.
                        if (l_codificaElemento != null) {
                            l_result.Add(l_codificaElemento, ex.ToString());
                        } else {
                            // Falls back to the raw attribute, or to the whole element text when
                            // that is absent. The indexer assigns rather than adds, so a second
                            // failure with the same key replaces the first message.
                            l_result[l_classElement.Attribute("CodificaElemento")?.Value ?? l_classElement.ToString()] = ex.ToString();
                        }
                    }
                }
            }

            // Returns after every Service and Class element has been processed.
            return l_result;
        }

        /// <summary>Effettua il parsing degli attributi della classe definiti nel documento XML.</summary>
        private static MDB_Lista ParseClassXml(MDBApplication p_app, XElement p_classElement) {
            //verifico se nel database esiste già una classe con la codifica indicata nel documento XML
            string l_codificaElemento = p_classElement.Attribute("CodificaElemento")?.Value;
            // Loads any class already stored under this code, so an existing class is updated
            // rather than rebuilt.
            MDB_Lista l_classe = new MDB_Lista(p_app);
            l_classe.Load_FromDB(l_codificaElemento);

            // Code and table name come from the XML only for a new class; an existing class keeps
            // its stored code and table, and only the other attributes are replaced.
            if (!l_classe.ExistInDB) {
                // la classe NON esiste, si tratta di una classe dei dati definita su una tabella già presente nel sistema
                l_classe.CodificaElemento = p_classElement.Attribute("CodificaElemento")?.Value;
                l_classe.NomeTabella = p_classElement.Attribute("NomeTabella")?.Value;
            }


            // Every remaining property is assigned whether or not the attribute is present, so a
            // missing string attribute overwrites a stored value with null.
            l_classe.Descrizione = p_classElement.Attribute("Descrizione")?.Value;
            l_classe.NomeCampoID = p_classElement.Attribute("NomeCampoID")?.Value;
            l_classe.Tipo = p_classElement.Attribute("Tipo")?.Value;
            l_classe.Provider = p_classElement.GetIntAttributeValue("Provider", 0);
            l_classe.OrderNumber = p_classElement.GetOptionalIntAttributeValue("OrderNumber");
            l_classe.Services = p_classElement.Attribute("Services")?.Value;
            l_classe.NomeBlk = p_classElement.Attribute("NomeBlk")?.Value;
            l_classe.LabelBlocks = p_classElement.Attribute("LabelBlocks")?.Value;
            l_classe.NomeLayer = p_classElement.Attribute("NomeLayer")?.Value;
            l_classe.NomeTabADE = p_classElement.Attribute("NomeTabADE")?.Value;
            l_classe.NomeCampoIdADE = p_classElement.Attribute("NomeCampoIdADE")?.Value;
            l_classe.Topology = p_classElement.Attribute("Topology")?.Value;
            l_classe.VisibleInMapGuide = p_classElement.GetOptionalBoolAttributeValue("VisibleInMapGuide");
            l_classe.ExportRecCount = p_classElement.GetOptionalIntAttributeValue("ExportRecCount");
            l_classe.ExportDesc = p_classElement.Attribute("ExportDesc")?.Value;
            l_classe.TooltipFields = p_classElement.Attribute("TooltipFields")?.Value;
            l_classe.SistemaRiferimento = p_classElement.Attribute("SistemaRiferimento")?.Value;
            l_classe.Visibile = p_classElement.GetOptionalBoolAttributeValue("Visibile");
            l_classe.Source = p_classElement.Attribute("Source")?.Value;
            l_classe.Selectable = p_classElement.GetOptionalBoolAttributeValue("Selectable");
            l_classe.DefLayerName = p_classElement.Attribute("DefLayerName")?.Value;
            l_classe.DefStyleXML = p_classElement.Attribute("DefStyleXML")?.Value;
            l_classe.Progress = p_classElement.GetOptionalBoolAttributeValue("Progress");
            l_classe.History = p_classElement.GetOptionalBoolAttributeValue("History");
            l_classe.ReadOnly = p_classElement.GetOptionalBoolAttributeValue("ReadOnly");
            l_classe.AppVisibility = p_classElement.GetOptionalIntAttributeValue("AppVisibility");
            l_classe.gestione_visibilita_applicazioni = p_classElement.GetOptionalBoolAttributeValue("gestione_visibilita_applicazioni");

            return l_classe;
        }

        /// <summary>Effettua il parsing della visibilità della classe, in caso di gestione della visibilità per applicazione, dal documento XML.</summary>
        private static List<int> ParseClassAppVisibilityXml(XElement p_classElement) {
            // Reads the Id of each App under Visibility. Entries that yield -1, the fallback
            // passed to GetIntAttributeValue, are dropped.
            List<int> l_classAppVisibility = p_classElement.Element("Visibility")?.Elements("App")?
                .Select(l_appElement => l_appElement.GetIntAttributeValue("Id", -1))
                .Where(l_appId => l_appId != -1)
                .ToList();

            // With no Visibility element the null-conditional chain yields null, which becomes an
            // empty list, so ImportClassAppVisibility writes nothing.
            return l_classAppVisibility ?? new List<int>();
        }

        /// <summary>Effettua il parsing dei campi della classe definiti nel documento XML.</summary>
        private static List<MDB_ListaCampi> ParseColumnsXml(XElement p_classElement, string p_tableName) {
            // Only Column elements nested in Group elements are read; columns listed under Delete
            // are handled by ParseDeleteXml.
            List<MDB_ListaCampi> l_columns = new List<MDB_ListaCampi>();
            foreach (XElement l_groupElement in p_classElement.Elements("Group")) {
                string l_groupName = l_groupElement.Attribute("Nome")?.Value;
                // Group name, visibility and order are copied into each of the group's columns.
                // For example, a Group with Nome "Dati" and Ordine 2 holding three Columns yields
                // three entries, each with NomeGruppo "Dati" and OrdineGruppo 2.
                bool l_groupVisible = l_groupElement.GetBoolAttributeValue("Visibile", false);
                int l_groupOrder = l_groupElement.GetIntAttributeValue("Ordine", 0);

                foreach (XElement l_columnElement in l_groupElement.Elements("Column")) {
                    // CampoVisibile falls back to true, while the other required flags fall back
                    // to false.
                    MDB_ListaCampi l_column = new MDB_ListaCampi {
                        NomeGruppo = l_groupName,
                        OrdineGruppo = l_groupOrder,
                        GruppoVisibile = l_groupVisible,
                        NomeTabella = p_tableName,
                        NomeCampo = l_columnElement.Attribute("NomeCampo")?.Value,
                        OrdineCampo = l_columnElement.GetIntAttributeValue("OrdineCampo", 0),
                        LabelCampo = l_columnElement.Attribute("LabelCampo")?.Value,
                        DescrizioneCampo = l_columnElement.Attribute("DescrizioneCampo")?.Value,
                        TipoCampo = l_columnElement.Attribute("TipoCampo")?.Value,
                        LunghezzaCampo = l_columnElement.GetOptionalIntAttributeValue("LunghezzaCampo"),
                        IsReadOnly = l_columnElement.GetBoolAttributeValue("IsReadOnly", false),
                        IsReadOnlyWeb = l_columnElement.GetBoolAttributeValue("IsReadOnlyWeb", false),
                        IsRequired = l_columnElement.GetBoolAttributeValue("IsRequired", false),
                        IsMustBeFilled = l_columnElement.GetBoolAttributeValue("IsMustBeFilled", false),
                        CampoVisibile = l_columnElement.GetBoolAttributeValue("CampoVisibile", true),
                        ValoreDefault = l_columnElement.Attribute("ValoreDefault")?.Value,
                        TipoVisualizzazioneCampo = l_columnElement.Attribute("TipoVisualizzazioneCampo")?.Value,
                        OrigineValori = l_columnElement.Attribute("OrigineValori")?.Value,
                        OrigineValoriEdit = l_columnElement.Attribute("OrigineValoriEdit")?.Value,
                        OrigineValoriOrder = l_columnElement.Attribute("OrigineValoriOrder")?.Value,
                        NomeMaschera = l_columnElement.Attribute("NomeMaschera")?.Value,
                        CampoChiave = l_columnElement.GetOptionalCharAttributeValue("CampoChiave"),
                        CalculateOnInsert = l_columnElement.GetOptionalBoolAttributeValue("CalculateOnInsert"),
                        IsExportable = l_columnElement.GetOptionalBoolAttributeValue("IsExportable"),
                        History = l_columnElement.GetOptionalBoolAttributeValue("History"),
                        Publication = l_columnElement.GetOptionalBoolAttributeValue("Publication"),
                        OutputFormat = l_columnElement.Attribute("OutputFormat")?.Value,
                        OrigineValoriInit = l_columnElement.Attribute("OrigineValoriInit")?.Value,
                        TabellaOrigineVista = l_columnElement.Attribute("TabellaOrigineVista")?.Value,
                        ChiaveOrigineVista = l_columnElement.Attribute("ChiaveOrigineVista")?.Value
                    };
                    l_columns.Add(l_column);
                }
            }

            // Columns are returned in document order, group by group.
            return l_columns;
        }

        /// <summary>Effettua il parsing dei campi da eliminare dal documento XML.</summary>
        private static List<string> ParseDeleteXml(XElement p_classElement) {
            // Each Column under Delete must carry NomeCampo; otherwise .Value throws and the class
            // is reported as failed in the result.
            List<string> l_columnNamesToDelete = p_classElement.Element("Delete")?.Elements("Column")?
                .Select(l_appElement => l_appElement.Attribute("NomeCampo").Value)
                .ToList();

            // No Delete element gives an empty list, and DeleteColumns then returns at once.
            return l_columnNamesToDelete ?? new List<string>();
        }

        /// <summary>Importa la classe rappresentata dal documento XML nel database.</summary>
        private static void ImportClass(MDBApplication p_app, MDB_Lista p_classe) {
            // inserimento o aggiornamento della classe in database
            if (p_app.db.GetDataSingle<int>($"SELECT COUNT(1) FROM {p_app.db.ValidateName("$$Lista")} WHERE {p_app.db.ValidateName("CodificaElemento")} = {p_app.db.ValidateValue(p_classe.CodificaElemento)}") > 0) {
                // aggiornamento della classe dei dati
                p_classe.Save_ToDB();
            } else {
                // inserimento della classe dei dati
                p_classe.Save_ToDB(p_classe.GetID());
            }

            // inserimento di una nuova tabella nel dizionario dei dati, se non presente
            if (p_app.db.GetDataSingle<int>($"SELECT COUNT(1) FROM {p_app.db.ValidateName("$$S_Tables")} WHERE {p_app.db.ValidateName("Name")} = {p_app.db.ValidateValue(p_classe.NomeTabella)}") == 0) {
                // Reached only when $$S_Tables has no row with this table name, so each table is
                // registered once; GetTableSecurityId later reads this row's ID.
                MDBMap l_map = new MDBMap();
                l_map.Add("Name", p_classe.NomeTabella);
                p_app.db.ExecuteInsert("$$S_Tables", l_map);
            }
        }

        /// <summary>Importa la visibilità di una classe per applicazione.</summary>
        private static void ImportClassAppVisibility(MDBApplication p_app, List<int> p_classAppVisibility, string p_nomeTabella) {
            // Inserts one $$table_application_access row per application ID for the table.
            foreach (int l_appId in p_classAppVisibility) {
                MDBMap l_map = new MDBMap();
                l_map.Add("table_name", p_nomeTabella);
                l_map.Add("id_application", l_appId);
                p_app.db.ExecuteInsert("$$table_application_access", l_map);
            }
        }

        /// <summary>Importa i campi di una classe.</summary>
        private static void ImportColumns(MDBApplication p_app, List<MDB_ListaCampi> p_columns, string p_tableName, int p_tableSecurityId) {
            string l_query;

            //estrazione di tutti i campi della tabella per inserire nel dizionario dei dati solo quelli effettivamente mancanti
            l_query = $"SELECT {p_app.db.ValidateName("Name")} FROM {p_app.db.ValidateName("$$S_Columns")} WHERE {p_app.db.ValidateName("TableID")} = {p_app.db.ValidateValue(p_tableSecurityId)}";
            // Read once before the loop, so each column is classified against the data as it stood
            // before this import.
            List<string> l_securityColumns = p_app.db.GetData<string>(l_query).ToList();

            //estrazione di tutti i campi della tabella per inserire in lista campi solo quelli effettivamente mancanti
            l_query = $"SELECT {p_app.db.ValidateName("NomeCampo")} FROM {p_app.db.ValidateName("$$ListaCampi")} WHERE {p_app.db.ValidateName("NomeTabella")} = {p_app.db.ValidateValue(p_tableName)}";
            // Case-sensitive List.Contains checks against these names decide between update and
            // insert in ImportColumn.
            List<string> l_listaCampiColumns = p_app.db.GetData<string>(l_query).ToList();

            // One filter map is reused for every column. NomeCampo starts as null and is
            // overwritten before each call, so the update always targets this table and the
            // current column name.
            MDBMap l_columnFilter = new MDBMap();
            l_columnFilter.Add("NomeTabella", p_tableName);
            l_columnFilter.Add("NomeCampo", null);

            foreach (MDB_ListaCampi l_column in p_columns) {
                l_columnFilter["NomeCampo"] = l_column.NomeCampo;
                // The first flag selects an update of the existing $$ListaCampi row; the second
                // skips the $$S_Columns insert when the table dictionary already lists the column.
                ImportColumn(p_app, l_column, l_columnFilter, p_tableSecurityId, l_listaCampiColumns.Contains(l_column.NomeCampo), l_securityColumns.Contains(l_column.NomeCampo));
            }
        }

        /// <summary>Importa un campo di una classe.</summary>
        private static void ImportColumn(MDBApplication p_app, MDB_ListaCampi p_column, MDBMap p_columnFilter, int p_tableSecurityId, bool p_update, bool p_securityColumnExists) {
            // inserimento o aggiornamento del campo della classe in database
            MDBMap l_map = new MDBMap();
            // Holds every descriptive field from the XML, so an update overwrites all of them,
            // including with null where an attribute was absent.
            l_map.Add("OrdineCampo", p_column.OrdineCampo);
            l_map.Add("LabelCampo", p_column.LabelCampo);
            l_map.Add("DescrizioneCampo", p_column.DescrizioneCampo);
            l_map.Add("NomeGruppo", p_column.NomeGruppo);
            l_map.Add("OrdineGruppo", p_column.OrdineGruppo);
            l_map.Add("GruppoVisibile", p_column.GruppoVisibile);
            l_map.Add("TipoCampo", p_column.TipoCampo);
            l_map.Add("LunghezzaCampo", p_column.LunghezzaCampo);
            l_map.Add("IsReadOnly", p_column.IsReadOnly);
            l_map.Add("IsReadOnlyWeb", p_column.IsReadOnlyWeb);
            l_map.Add("IsRequired", p_column.IsRequired);
            l_map.Add("IsMustBeFilled", p_column.IsMustBeFilled);
            l_map.Add("CampoVisibile", p_column.CampoVisibile);
            l_map.Add("ValoreDefault", p_column.ValoreDefault);
            l_map.Add("TipoVisualizzazioneCampo", p_column.TipoVisualizzazioneCampo);
            l_map.Add("OrigineValori", p_column.OrigineValori);
            l_map.Add("OrigineValoriEdit", p_column.OrigineValoriEdit);
            l_map.Add("OrigineValoriOrder", p_column.OrigineValoriOrder);
            l_map.Add("NomeMaschera", p_column.NomeMaschera);
            l_map.Add("CampoChiave", p_column.CampoChiave);
            l_map.Add("CalculateOnInsert", p_column.CalculateOnInsert);
            l_map.Add("IsExportable", p_column.IsExportable);
            l_map.Add("History", p_column.History);
            l_map.Add("Publication", p_column.Publication);
            l_map.Add("OutputFormat", p_column.OutputFormat);
            l_map.Add("OrigineValoriInit", p_column.OrigineValoriInit);
            l_map.Add("TabellaOrigineVista", p_column.TabellaOrigineVista);
            l_map.Add("ChiaveOrigineVista", p_column.ChiaveOrigineVista);
            // The update locates its row through the filter on NomeTabella and NomeCampo, so those
            // key fields are added to the map only for an insert.
            if (p_update) {
                p_app.db.UpdateFields("$$ListaCampi", l_map, p_columnFilter);
            } else {
                l_map.Add("NomeTabella", p_column.NomeTabella);
                l_map.Add("NomeCampo", p_column.NomeCampo);
                p_app.db.ExecuteInsert("$$ListaCampi", l_map);
            }

            // inserimento del campo della tabella in database, se non presente
            if (!p_securityColumnExists) {
                // Dictionary columns are tied to the table through its $$S_Tables ID, not through
                // its name.
                MDBMap l_map2 = new MDBMap();
                l_map2.Add("TableID", p_tableSecurityId);
                l_map2.Add("Name", p_column.NomeCampo);
                p_app.db.ExecuteInsert("$$S_Columns", l_map2);
            }
        }

        /// <summary>Elimina i campi relativi ad una classe.</summary>
        private static void DeleteColumns(MDBApplication p_app, List<string> p_columnNames, string p_tableName, int p_tableSecurityId) {
            // Returns early because an empty list would give an IN clause with no values.
            if (p_columnNames.Count == 0) {
                return;
            }

            //eliminazione dei campi in lista campi
            string l_valuesList = string.Join(",", p_columnNames.Select(columnName => p_app.db.ValidateValue(columnName)));
            // Each name goes through ValidateValue before joining. For table T and names A and B,
            // this removes T's $$ListaCampi rows whose NomeCampo is A or B.
            string l_query = $"DELETE FROM {p_app.db.ValidateName("$$ListaCampi")} WHERE {p_app.db.ValidateName("NomeTabella")} = {p_app.db.ValidateValue(p_tableName)} AND {p_app.db.ValidateName("NomeCampo")} IN ({l_valuesList})";
            p_app.db.ExecuteCommand(l_query);

            //eliminazione dei campi nel dizionario dei dati
            l_query = $"DELETE FROM {p_app.db.ValidateName("$$S_Columns")} WHERE {p_app.db.ValidateName("TableID")} = {p_app.db.ValidateValue(p_tableSecurityId)} AND {p_app.db.ValidateName("Name")} IN ({l_valuesList})";
            // Removes the same names from the table dictionary, matched by the table's $$S_Tables
            // ID.
            p_app.db.ExecuteCommand(l_query);
        }

        /// <summary>Restituisce l'ID di una tabella nel dizionario dei dati ("$$S_Tables").</summary>
        internal static int GetTableSecurityId(MDBApplication p_app, string p_tableName) {
            // Looks up the ID by table name in $$S_Tables; ImportClassesXml calls this only after
            // ImportClass has ensured the row exists.
            string l_query = $"SELECT {p_app.db.ValidateName("ID")} FROM {p_app.db.ValidateName("$$S_Tables")} WHERE {p_app.db.ValidateName("Name")} = {p_app.db.ValidateValue(p_tableName)}";
            return p_app.db.ExecuteScalar(l_query).ToInt();
        }
    }
}
