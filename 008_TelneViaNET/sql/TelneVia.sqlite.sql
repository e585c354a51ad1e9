-- TelneVia: tabelle di sistema per SQLite (solo le colonne che il codice legge o scrive).
-- Crea un database:  sqlite3 telnevia.db < 008_TelneViaNET/sql/TelneVia.sqlite.sql
-- (oppure si esegue il testo dello script con MDBApplication.DbProvider.ExecuteCommand su un file vuoto).
-- Identificativi numerici: "integer primary key autoincrement" (GetIdentityColumn lo riconosce).

-- classi (metadati)
create table "$$Lista" (
  "CodificaElemento" varchar(5) primary key,
  "OrderNumber" int, "Services" varchar(255), "NomeTabella" varchar(50), "Tipo" varchar(3),
  "NomeBlk" varchar(255), "LabelBlocks" varchar(255), "Descrizione" varchar(255), "NomeCampoID" varchar(255),
  "NomeLayer" varchar(255), "NomeTabADE" varchar(50), "NomeCampoIdADE" varchar(50), "Topology" varchar(50),
  "VisibleInMapGuide" boolean, "ExportRecCount" int, "ExportDesc" varchar(255), "TooltipFields" varchar(255),
  "SistemaRiferimento" varchar(255), "Visibile" boolean, "Source" text, "Provider" int not null default 0,
  "Selectable" boolean, "DefLayerName" varchar(50), "DefStyleXML" text, "Progress" boolean, "History" boolean,
  "ReadOnly" boolean, "AppVisibility" int, "gestione_visibilita_applicazioni" boolean
);

create table "$$ListaCampi" (
  "NomeTabella" varchar(100) not null, "NomeCampo" varchar(64) not null, "NomeMaschera" varchar(50),
  "CampoChiave" char(1), "ValoreDefault" varchar(255), "CalculateOnInsert" boolean, "LabelCampo" varchar(255),
  "DescrizioneCampo" varchar(255), "NomeGruppo" varchar(100), "OrdineGruppo" int not null default 0,
  "OrdineCampo" int not null default 0, "CampoVisibile" boolean not null default 1, "GruppoVisibile" boolean not null default 1,
  "TipoVisualizzazioneCampo" varchar(10), "LunghezzaCampo" int, "TipoCampo" varchar(5), "OrigineValori" text,
  "OrigineValoriEdit" text, "OrigineValoriOrder" text, "IsReadOnly" boolean not null default 0,
  "IsReadOnlyWeb" boolean not null default 0, "IsRequired" boolean not null default 0, "IsExportable" boolean,
  "History" boolean, "Publication" boolean, "OutputFormat" varchar(50), "OrigineValoriInit" text,
  "IsMustBeFilled" boolean not null default 0, "IsStored" boolean, "TabellaOrigineVista" text, "ChiaveOrigineVista" text,
  primary key ("NomeTabella", "NomeCampo")
);

create table "$$Links" (
  "LinkName" varchar(255) primary key, "FromTable" varchar(255), "ToTable" varchar(255), "FromFields" varchar(255),
  "ToFields" varchar(255), "LinkType" varchar(4), "LinkVisible" boolean not null default 1, "CopyEnabled" boolean not null default 0,
  "HideIfEmpty" boolean not null default 0, "Filter" text, "LinkDesc" varchar(255), "Layer" varchar(255),
  "RecalcOrder" int, "LinkNote" text
);

create table "$$Filter" (
  "ID" integer primary key autoincrement, "Description" varchar(100), "Type" int not null default 0, "WhereSQL" text,
  "ClassID" varchar(5), "InternalState" text, "LongDescription" varchar(255), "LinkID" varchar(255),
  "LayersName" varchar(255), "section" varchar(255), "table_name" varchar(255), "section_filters" text,
  "userid" int, "public_filter" boolean not null default 0
);

create table "$$MultiSelect" (
  "ID" integer primary key autoincrement, "NomeTabella" varchar(100), "NomeCampo" varchar(64), "FromKey" varchar(255), "ToKey" varchar(255),
  "Name" varchar(255), "FromTable" varchar(100), "ToTable" varchar(100), "DescriptionFrom" varchar(255), "DescriptionTo" varchar(255),
  "TableName" varchar(100), "Layer" varchar(255)
);

create table "$$CATEGORIAELEMENTO" ("CODE" varchar(10) primary key, "DESC" varchar(255), "OrderNumber" int);

create table "class_import_changelog" (
  "id" integer primary key autoincrement, "filename" text, "class_code" varchar(5), "import_date" datetime, "checksum" text
);

-- sicurezza
create table "$$S_Users" (
  "ID" integer primary key autoincrement, "Name" varchar(50) not null, "Password" varchar(50),
  "Enabled" boolean not null default 1, "LanguageID" int not null default 1, "FirstName" varchar(255), "LastName" varchar(255),
  "EMail" varchar(150), "Picture" varchar(100), "Token" text, "DateChangePassword" datetime, "LastLogon" datetime,
  "id_auth_provider" int, "mfa_guid" varchar(50), "attempts_incorrect_password" int not null default 0,
  "is_locked" boolean not null default 0, "creation_date" datetime, "disabling_date" datetime, "password_history" text,
  "locked_note" text, "id_entity_category" int, "access_token" varchar(2048), "refresh_token" varchar(2048)
);

create table "$$S_Groups" ("ID" integer primary key autoincrement, "Name" varchar(50) not null, "ExpirationPassword" int);

create table "$$S_Authority" ("UserID" int not null, "GroupID" int not null, primary key ("UserID", "GroupID"));

create table "$$S_Languages" ("ID" integer primary key autoincrement, "Name" varchar(50));

create table "$$S_Tables" ("ID" integer primary key autoincrement, "Name" varchar(100) not null);

create table "$$S_Columns" ("ID" integer primary key autoincrement, "TableID" int not null, "Name" varchar(64) not null);

create table "$$S_ColumnSecurity" (
  "GroupID" int not null, "ColumnID" int not null, "AllowToView" boolean not null default 0, "AllowToEdit" boolean not null default 0,
  primary key ("GroupID", "ColumnID")
);

create table "$$S_RowSecurity" (
  "GroupID" int not null, "TableID" int not null, "SQLFilter" text, "AllowToCreate" boolean not null default 0,
  "AllowToDelete" boolean not null default 0, primary key ("GroupID", "TableID")
);

create table "$$S_Api_Paths" (
  "id" integer primary key autoincrement, "path" varchar(250), "action" varchar(50), "description" text,
  "forced_log_until" datetime, "controller" text, "log_enabled" boolean not null default 0, "parameters" text
);

create table "$$S_Api_Authority" ("id" integer primary key autoincrement, "id_path" int not null, "GroupID" int not null);

create table "$$table_application_access" ("id" integer primary key autoincrement, "table_name" varchar(100), "id_application" int);

-- configurazione
create table "$$applications" ("id" integer primary key autoincrement, "name" varchar(50));

create table "$$applications_sections" ("id" integer primary key autoincrement, "id_application" int not null, "name" varchar(50), "descrizione" varchar(255));

-- operazioni (task) delle sezioni abilitate ai gruppi (MDBTaskSecurityUtils, MDBTask): tipi, task, gruppi abilitati (groupid 0 = super admin)
create table "$$s_tasktype" ("id" integer primary key autoincrement, "name" varchar(50), "description" varchar(255));

create table "$$s_tasks" (
  "id" integer primary key autoincrement, "id_application_section" int not null, "name" varchar(255), "description" varchar(255),
  "configurable" boolean not null default 0, "tasktypeid" int not null default 0, "gestione_auth" boolean not null default 0
);

create table "$$s_tasksecurity" ("id" integer primary key autoincrement, "taskid" int not null, "groupid" int not null);

create table "$$CONFIG" (
  "id" integer primary key autoincrement, "nome" varchar(150), "valore" text, "applicationname" varchar(50),
  "client_config" boolean, "id_application" int, "id_application_section" int, "note" text
);

-- copia locale delle configurazioni del licence server
create table "lc_config" (
  "id" integer primary key autoincrement, "id_application" int not null, "application_section" text, "nome" varchar(150),
  "valore" text, "data_ins" datetime, "hitted" boolean
);

-- storico dei valori
create table "$$HistoryOfValues" (
  "ID" integer primary key autoincrement, "CodificaElemento" varchar(5), "Date" datetime, "UserID" varchar(255),
  "SysUserID" varchar(255), "Software" varchar(16), "Action" varchar(20), "Key" varchar(255), "FieldName" varchar(255),
  "OldValue" text, "NewValue" text, "TableName" varchar(50), "key_group" varchar(50), "Note" text
);

create table "$$HistoryOfValuesDetail" (
  "id" integer primary key autoincrement, "id_hov" int not null, "fieldname" varchar(255), "oldvalue" text, "newvalue" text
);

-- report (usati da 010)
create table "$$Reports" (
  "ID" integer primary key autoincrement, "Name" varchar(255), "Description" varchar(255), "ClassCode" varchar(5),
  "Layout" int, "PrintOrientation" int, "Columns" text, "LinkColumns" text, "LinkName" varchar(255), "Report" text,
  "DefaultWeb" boolean, "ParentID" int, "Filter" text, "Errore" text, "ID_MODULO" varchar(10), "ERROR_OPEN" boolean,
  "FilterID" int, "SortExpression" text, "TableName" varchar(50), "Simple" boolean not null default 0,
  "Enabled" boolean not null default 1, "is_on_query" boolean not null default 0, "Standard" boolean not null default 0,
  "Codice" varchar(150), "note" text
);

-- storico (versioni) dei report
create table "$$Reports_Storico" (
  "ID" integer primary key autoincrement, "Id_Report" int not null, "Name" varchar(255), "Description" varchar(255),
  "ClassCode" varchar(5), "Layout" int, "PrintOrientation" int, "Columns" text, "LinkName" varchar(255), "LinkColumns" text,
  "Report" text, "DefaultWeb" boolean, "Filter" text, "ParentID" int, "Errore" text, "ID_MODULO" varchar(20),
  "ERROR_OPEN" boolean, "Tipo_operazione" varchar(50), "utente_LC" varchar(50), "utente_PC" varchar(50), "nome_PC" varchar(50),
  "DataOra" datetime, "TableName" varchar(50), "Simple" boolean not null default 0, "VersionName" varchar(255),
  "Enabled" boolean not null default 1, "Standard" boolean not null default 0, "is_on_query" boolean not null default 0,
  "Codice" varchar(150), "note" text
);

-- query dei report su query (master e dettagli)
create table "$$reports_queries" (
  "id" integer primary key autoincrement, "id_report" int not null, "id_linked_query" int, "name" varchar(255),
  "from_field" varchar(255), "to_field" varchar(255), "query" text
);

-- parametri dei report (id_report nullo: parametro globale)
create table "$$reports_parameters" (
  "id" integer primary key autoincrement, "id_report" int, "name" varchar(255), "description" varchar(255),
  "datatype" varchar(50), "defaultvalue" text
);

-- regole (trigger) lette a ogni inserimento/modifica/cancellazione di un record di classe
create table "trigger_regole" (
  "id" integer primary key autoincrement, "id_tipo_regola" int not null, "nome" varchar(250), "descrizione" text,
  "attiva" boolean not null default 1, "data_creazione" datetime, "nome_tabella" varchar(50), "utente_creazione" varchar(50),
  "id_regola_filtro" int, "codename" text
);

create table "trigger_eventi" ("id" integer primary key autoincrement, "id_regola" int not null, "id_tipo_evento" int not null);

create table "trigger_regole_cambio_valore" (
  "id" integer primary key autoincrement, "id_regola" int not null, "nome_campo" varchar(100), "valore_vecchio" varchar(255),
  "nuovo_valore" varchar(255), "id_tipo_valore_vecchio" int not null default 0, "id_tipo_valore_nuovo" int not null default 0
);

create table "trigger_regole_scadenza" (
  "id" integer primary key autoincrement, "id_regola" int not null, "nome_campo" varchar(100), "giorni_anticipo" int,
  "id_tipo_regola_scadenza" int not null default 0, "intervallo" int not null default 0, "filtro" text, "note" text,
  "ordine" int not null default 0
);

create table "trigger_regole_modelli_email" (
  "id" integer primary key autoincrement, "id_trigger_regola" int not null, "id_modello_email" int, "mittente" varchar(250),
  "alias_mittente" varchar(250), "id_tipo_destinatario" int not null default 0, "expr_destinatari" text, "oggetto" text
);

create table "trigger_regole_modelli_email_destinatari" (
  "id" integer primary key autoincrement, "id_trigger_regola_modello_email" int not null, "user_id" int, "group_id" int
);

create table "modelli_email" (
  "id" integer primary key autoincrement, "nome" varchar(200), "nome_tabella" varchar(200),
  "template_predefinito" boolean not null default 0, "oggetto" varchar(200), "testo" text
);

-- documenti collegati ai record (cancellati con il record)
create table "$$DOCCAT_DOCUMENTS" (
  "ID" integer primary key autoincrement, "DOC_KEY" varchar(255), "SHARED_FILE" boolean not null default 0,
  "NETWORK_FILE" boolean not null default 0, "ALIAS_ID" int, "ORIGINAL_PATH" varchar(255), "ORIGINAL_NAME" varchar(255),
  "STORED_NAME" varchar(255), "TYPE_ID" int, "DESCRIPTION" varchar(255), "NOTES" varchar(255), "CREATOR_ID" int,
  "CREATION_TIME" bigint, "MODIFIER_ID" int, "MODIFICATION_TIME" bigint, "SYNCRONIZER_ID" int, "SYNCRONIZATION_TIME" bigint,
  "internal_use" boolean, "table_name" varchar(255), "key_value" varchar(255)
);

-- catalogo documenti: alias (cartelle), tipi, categorie e permessi dei gruppi, token di condivisione
create table "$$DOCCAT_DOCUMENT_ALIASES" (
  "ID" integer primary key autoincrement, "NAME" varchar(50), "PATH" text, "TYPE" varchar(50), "INFO" varchar(255),
  "hash_structure" boolean not null default 0
);

create table "$$DOCCAT_DOCUMENT_ALIASES_CLASSES" ("ID" integer primary key autoincrement, "Alias_ID" int not null, "NomeTabella" varchar(100));

create table "$$DOCCAT_DOCUMENT_TYPES" ("ID" integer primary key autoincrement, "NAME" varchar(50), "EXTENSIONS" varchar(255), "MAXPREVIEWSIZE" int);

create table "$$DOCCAT_DOCUMENT_CATEGORIES" (
  "ID" integer primary key autoincrement, "NAME" varchar(50), "PARENT_ID" int, "gestione_auth" boolean not null default 0
);

create table "$$DOCCAT_DOCUMENT_CATEGORIES_DOCUMENTS" ("ID" integer primary key autoincrement, "DOCUMENT_ID" int not null, "CATEGORY_ID" int not null);

create table "$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY" (
  "ID" integer primary key autoincrement, "CATEGORY_ID" int not null, "GROUP_ID" int not null, "PERMISSION_ID" int not null default 0
);

create table "$$DOCCAT_DOCUMENT_CATEGORIES_CLASSES" ("ID" integer primary key autoincrement, "Category_ID" int not null, "NomeTabella" varchar(100));

create table "$$DOCCAT_DOCUMENT_TOKEN" (
  "ID" integer primary key autoincrement, "TOKEN" varchar(50), "CREATION_DATE" datetime, "CREATION_USER" varchar(50),
  "EXPIRACY_DATE" datetime, "USED_DATE" datetime
);

create table "$$DOCCAT_DOCUMENT_TOKEN_DOCUMENTS" ("ID" integer primary key autoincrement, "ID_TOKEN" int not null, "DOCUMENT_ID" int not null);

-- note dei record (tipi, permessi dei gruppi, storico, promemoria)
create table "$$NOTES" (
  "ID" integer primary key autoincrement, "NomeTabella" varchar(100), "ID_Tipo_Nota" int, "ID_Tipo_Testo" int, "Testo" text,
  "Operatore" varchar(50), "Data_Ora" datetime, "gestita" boolean not null default 0
);

create table "$$NOTES_DETAIL" ("ID" integer primary key autoincrement, "ID_Nota" int not null, "Record_Key" varchar(250));

create table "$$NOTES_HISTORY" (
  "ID" integer primary key autoincrement, "NoteID" int, "Record_Key" varchar(250), "Date" datetime, "UserID" varchar(255),
  "Action" varchar(50), "FieldName" varchar(255), "OldValue" text, "NewValue" text, "NomeTabella" varchar(50)
);

create table "$$NOTES_TYPES" (
  "ID" integer primary key autoincrement, "NomeTabella" varchar(100), "DESCRIZIONE" varchar(255), "TESTO_PREDEFINITO" text,
  "oggetto_predefinito" varchar(255)
);

create table "$$NOTES_TYPES_AUTHORITY" ("ID" integer primary key autoincrement, "ID_NOTE_TYPE" int not null, "ID_GROUP" int not null, "PERMISSION_ID" int not null default 0);

create table "$$NOTES_REMINDERS" (
  "ID" integer primary key autoincrement, "ID_Nota" int not null, "Operatore" varchar(50), "Data_Ora_Inserimento" datetime,
  "Data_Ora_Reminder" datetime, "Email" boolean not null default 0, "Centro_Notifiche" boolean not null default 0,
  "hf_id_job" varchar(50), "DestinatariReminders" text, "quantita_anticipo" int, "tipologia_anticipo" int, "sezione" int
);

create table "$$NOTES_REMINDERS_DESTINATARI" ("id" integer primary key autoincrement, "id_reminder" int not null, "user_id" int, "group_id" int);

-- e-mail inviate (MDBEMailUtils.Send) e invii delle regole (trigger_regole_log_email)
create table "log_email_smtp" (
  "id" integer primary key autoincrement, "smtp" varchar(250), "from" text, "fromalias" text, "to" text, "cc" text, "ccn" text,
  "subject" text, "body" text, "ishtml" boolean, "attachments_num" int, "smtp_username" text, "smtp_password" text,
  "usessl" boolean, "port" int, "error" text, "data_invio" datetime
);

create table "trigger_regole_log_email" (
  "id" integer primary key autoincrement, "id_regola" int not null, "id_log" int not null, "nome_tabella" varchar(50),
  "nome_campo" varchar(100), "vecchio_valore" varchar(255), "nuovo_valore" varchar(255)
);

-- condizioni delle regole (filtro sui record)
create table "regole" (
  "id" integer primary key autoincrement, "nome_regola" varchar(150), "where_sql" text, "internal_state" text, "note" text,
  "id_tipologia_regola" int not null default 0, "priorita" int not null default 0, "advanced_parameter" text
);

-- scheduler: legende (colori per valore di campo) e campi filtro delle classi
create table "$$SCHED_LEGENDS" (
  "ID" integer primary key autoincrement, "CLASSCODE" varchar(5), "USERID" int not null default 0, "TYPE" int not null default 1,
  "NOMECAMPO" varchar(64), "VALORECAMPO" varchar(255), "TEXTCOLOR" varchar(10), "BGCOLOR" varchar(10), "ORIGINE_VALORI_EXTERNAL" text
);

create table "$$SCHED_FILTERS" ("ID" integer primary key autoincrement, "CLASSCODE" varchar(5), "NOMECAMPO" varchar(64), "POSIZIONE" int);

-- orari di apertura (oa): tipi di entità, modelli, orari, eccezioni, festività
create table "oa_tipo_entita" (
  "id" integer primary key autoincrement, "descrizione" varchar(255), "nome_tabella" varchar(100), "nome_campo_chiave" varchar(100), "select_comune" text
);

create table "oa_modelli" (
  "id" integer primary key autoincrement, "descrizione" varchar(255), "id_tipo_entita" int not null, "chiave_entita" varchar(100),
  "data_inizio" datetime, "data_fine" datetime, "note" text, "id_tipo_utenza" int, "predefinito" boolean not null default 0
);

create table "oa_orari" (
  "id" integer primary key autoincrement, "id_modello" int, "id_giorno" int not null, "inizio" time, "fine" time,
  "chiave_entita" varchar(100), "id_tipo_entita" int not null
);

create table "oa_eccezioni" (
  "id" integer primary key autoincrement, "id_tipo_entita" int not null, "chiave_entita" varchar(100), "data" datetime,
  "chiuso" boolean not null default 0, "inizio" time, "fine" time, "note" text
);

create table "$tipo_festivita" ("id_tipo_festivita" integer primary key, "descrizione" varchar(255));

create table "giorni_festivi" (
  "id" integer primary key autoincrement, "data" datetime, "descrizione" varchar(255), "id_tipo_festivita" int not null,
  "id_dominio" varchar(10), "id_comune" int
);

create table "oa_esclusione_giorni_festivi" ("id" integer primary key autoincrement, "id_tipo_entita" int, "chiave_entita" varchar(100), "id_festivita" int);

-- logistica: indisponibilità dei mezzi (appuntamenti dello scheduler)
create table "p_anagraficamezzi" ("id" integer primary key autoincrement, "idveicolo" varchar(50), "descrizione" varchar(255), "targa" varchar(20), "categoria" int);

create table "lp_tipi_indisponibilita_mezzi" ("id" integer primary key autoincrement, "descrizione" varchar(255), "color" varchar(10));

create table "lp_indisponibilita_mezzi" (
  "ID" integer primary key autoincrement, "START" datetime, "END" datetime, "SUBJECT" varchar(255), "STATUS" int, "DESCRIPTION" text,
  "LABEL" int, "LOCATION" varchar(255), "ALLDAY" boolean, "TYPE" int, "RECURRENCEINFO" text, "REMINDERINFO" text,
  "INTERVALSTART" datetime, "INTERVALEND" datetime, "id_mezzo" int, "id_tipo_indisponibilita" int
);

-- CERD (centri di raccolta): comuni, vie, categorie di rifiuto, accessi per via
create table "$Comuni" ("CodeComune" varchar(10) primary key, "DescComune" varchar(100));

create table "$Vie" ("CodeComune" varchar(10) not null, "CodeVia" varchar(10) not null, "DescVia" varchar(100), primary key ("CodeComune", "CodeVia"));

create table "cerd_categorie_rifiuto" ("id" integer primary key autoincrement, "nome" varchar(100), "colore" varchar(10));

create table "cerd_gestione_accessi" (
  "id" integer primary key autoincrement, "id_impianto" int, "CodeComune" varchar(10), "CodeVia" varchar(10),
  "mincivico" int, "maxcivico" int, "filtrocivici" varchar(10)
);

-- carceri: impostazioni generali (nome/valore)
create table "IM_ImpostazioniGenerali" ("id_impostazione" integer primary key autoincrement, "nome" varchar(100), "valore" varchar(400), "tipo" varchar(100));

-- metadati dell'interfaccia: menù, opzioni, layout delle classi, allarmi (scadenze) delle classi
create table "menu" (
  "id" integer primary key autoincrement, "id_application" int not null, "section" varchar(50), "function_name" varchar(100),
  "text" varchar(255), "link" varchar(255), "image" varchar(255), "enabled" boolean not null default 1, "id_parent" int not null default 0,
  "user_authorization" varchar(255), "position" int, "target" varchar(50), "type" int, "device_type" int, "options" int,
  "color" varchar(20), "size" varchar(20), "note" text, "header" boolean not null default 0
);

create table "$$Options" ("ID" integer primary key autoincrement, "OptName" varchar(100), "OptValue" text, "OptUser" varchar(50), "OptClass" varchar(5));

create table "$$ClassLayouts" (
  "ID" integer primary key autoincrement, "ClassCode" varchar(5), "UserID" int, "GroupID" int, "Tipo" varchar(50), "Layout" text, "Def" int
);

create table "$$Alarms" (
  "ID" integer primary key autoincrement, "ClassCode" varchar(5), "Name" varchar(100), "FieldName" varchar(64), "Filter" text,
  "Anticipation" int, "Interval" int, "IntervalType" varchar(10), "Note" text
);

-- layout delle griglie (MDBGridLayout, EVTAFENGridLayouts) e loro condivisioni, layout dei gruppi di colonne (MDBGroupLayout)
create table "$$GridLayouts" (
  "Id" integer primary key autoincrement, "Name" varchar(250), "UserID" int, "GroupID" int, "CodificaElemento" varchar(255),
  "ColumnOrder" text, "ColumnInvisible" text, "ColumnSort" text, "ColumnGroup" text, "ColumnSummary" text, "ColumnWidth" text,
  "Filter" text, "Default" boolean, "LastChange" datetime, "PageSize" int, "ShowSearchPanel" boolean, "ShowGroupPanel" boolean,
  "ColumnGroupsOrder" text, "ColumnGroupsInvisible" text, "ExpandState" text, "GridName" varchar(250), "state" text,
  "component" text, "id_filter" int
);

create table "$$GridLayoutsCondivisi" ("ID" integer primary key autoincrement, "ID_Layout" int not null, "UserID" int not null);

create table "$$GroupLayouts" (
  "ID" integer primary key autoincrement, "ClassCode" varchar(5), "GroupName" varchar(100), "UserID" int, "GroupID" int, "Layout" text, "Def" int
);

-- custom (MDBCustom) con classi, campi, opzioni e valori; procedure custom (MDBCustomProcedure) e loro permessi
create table "$$CUSTOM" (
  "ID" integer primary key autoincrement, "Name" varchar(100), "Image" varchar(255), "Description" varchar(255),
  "ID_CustomType" int not null, "Width" int not null default 0, "Height" int not null default 0, "Component" varchar(255)
);

create table "$$CUSTOM_CLASSES" ("ID_Custom" int not null, "ClassCode" varchar(5) not null);

create table "$$CUSTOM_COLUMNS" ("ID_Custom" int not null, "ClassCode" varchar(5) not null, "FieldName" varchar(64) not null);

create table "$$CUSTOM_OPTIONS" ("ID" integer primary key autoincrement, "ID_Custom" int not null, "Name" varchar(100), "Description" varchar(255));

create table "$$CUSTOM_OPTIONS_VALUES" ("ID_Custom" int not null, "ID_Option" int not null, "ClassCode" varchar(5) not null, "Value" text);

create table "$$S_Custom" ("ID_Custom" int not null);

create table "$$CustomProc" ("ProgID" varchar(100) primary key, "Desc" varchar(255), "CodificaElemento" text, "Fields" text);

create table "$$S_ActionSecurity" ("GroupID" int not null, "ActionName" varchar(100) not null, "Allowed" int not null default 0);

-- controlli dell'interfaccia e loro permessi per gruppo (MDBFixer: Check/FixGroupsSecurity, ControlsSecurity, MissingControlsSecurity)
create table "$$T_Controls5" ("ID" integer primary key autoincrement);

create table "$$S_ControlSecurity5" ("GroupID" int not null, "ControlID" int not null, "AllowToView" boolean not null default 0);

-- reti (MDBNetworkKit): reti, tipi e sottotipi di rete, classi della rete
create table "$$Network" (
  "ID" integer primary key autoincrement, "Name" varchar(100), "Description" varchar(255), "DataCheck" datetime,
  "Tolerance" double, "Status" boolean not null default 0, "TYPE" varchar(2), "ELEVATION_TYPE" int not null default 0, "LENGTH_TYPE" int
);

create table "$$NM_TYPE" ("ID" varchar(2) primary key, "DESC" varchar(255));

create table "$$NM_SUBTYPE" ("ID" varchar(2) primary key, "DESC" varchar(255));

create table "$$NetworkClasses" (
  "NetworkID" int not null, "CodificaElemento" varchar(5) not null, "Type" varchar(1), "Status" boolean not null default 0,
  "ElevFrom" varchar(64), "ElevTo" varchar(64), "EraclitoClass" int not null default 0, primary key ("NetworkID", "CodificaElemento")
);

-- modelli di e-mail (MDBEmailTemplate, MDBEmailBodyTemplate)
create table "MDB_EMAIL_TEMPLATES" (
  "ID" integer primary key autoincrement, "NOME" varchar(255), "CLASSCODE" varchar(5), "MITTENTE" varchar(255),
  "OGGETTO" varchar(255), "HEADER" text, "FOOTER" text, "OPERATORE" varchar(50), "DATAORA" datetime
);

create table "MDB_EMAIL_BODY_TEMPLATES" (
  "ID" integer primary key autoincrement, "ID_MODEL" int, "NOME" varchar(255), "CLASSCODE" varchar(5), "MITTENTE" varchar(255),
  "OGGETTO" varchar(255), "TITOLO" varchar(255), "BODY" text, "OPERATORE" varchar(50), "DATAORA" datetime
);

-- licence server (LC_Utils): clienti, prodotti, licenze, release e moduli
create table "LC_Customer" (
  "CustomerID" integer primary key autoincrement, "Username" varchar(50), "Password" varchar(50), "ID_Cliente" varchar(50), "IdCADPak" int,
  "COMMENTI" text, "DataUltimoContatto" datetime, "CodRivenditore" varchar(50), "Rivenditore" int, "ConteggioLicenze" int,
  "ConteggioLicRiv" int, "NDoc" int, "NumNote" int, "StatoCliente" int
);

create table "LC_Product" (
  "ProductID" integer primary key autoincrement, "ProductName" varchar(255), "PublicName" varchar(255), "Version" varchar(50),
  "ProductType" int, "ProductVersionType" int not null default 1, "FileName" varchar(255)
);

create table "LC_License" ("LicenseID" integer primary key autoincrement, "CustomerID" int not null, "ProductID" int not null, "LicenseTypeID" int);

create table "LC_ReleaseTypes" ("ReleaseTypeID" integer primary key autoincrement, "Description" varchar(255));

create table "LC_Release" (
  "ReleaseID" integer primary key autoincrement, "ProductID" int not null, "Release" varchar(50), "Description" varchar(255),
  "ReleaseDate" datetime, "ReleaseTypeID" int
);

create table "LC_License_Releases" ("id" integer primary key autoincrement, "LicenseID" int not null, "ReleaseID" int not null, "DataInizio" datetime, "DataFine" datetime);

create table "LC_Modules" ("ModuleID" integer primary key autoincrement, "ModuleName" varchar(100));

create table "LC_Product_Modules" ("ProductModulesID" integer primary key autoincrement, "LC_Product_ProductID" int not null, "LC_Modules_ModuleID" int not null);

-- mail automatiche (MDB_ma_utils)
create table "$$ma_regole" (
  "id" integer primary key autoincrement, "nome_regola" varchar(100), "id_modello" int not null default 0,
  "id_tipo_destinatario" int not null default 0, "nometabella" varchar(50), "nomecampo" varchar(64), "vecchio_valore" varchar(255),
  "nuovo_valore" varchar(255), "espressione" text, "mail" varchar(250), "utente_creazione" varchar(50)
);

create table "$$ma_destinatari" ("id" integer primary key autoincrement, "id_regola" int not null, "user_id" int, "group_id" int);

create table "$$ma_modelli" (
  "id" integer primary key autoincrement, "descrizione" varchar(50), "nometabella" varchar(50),
  "template_predefinito" boolean not null default 0, "testo" text, "mittente" varchar(250), "soggetto" varchar(250), "alias_mittente" varchar(250)
);

create table "$$ma_log" (
  "id" integer primary key autoincrement, "nometabella" varchar(50), "nomecampo" varchar(64), "vecchio_valore" varchar(255),
  "nuovo_valore" varchar(255), "destinatario" varchar(250), "testo" text, "data" datetime, "errore" boolean not null default 0, "note" text
);

-- importazioni da file csv (MDBDTSUtils.DTSImportAsync)
create table "dts_import" (
  "id" integer primary key autoincrement, "filepath" text, "tabella_destinazione" varchar(100), "colonna_lat" varchar(64),
  "colonna_lng" varchar(64), "colonna_geometry" varchar(64), "id_tipologia_import" int not null default 2,
  "destinatari_email_errori" text, "riga_intestazione" text, "valori_null" varchar(50), "interrompi_al_primo_errore" boolean not null default 0
);

create table "dts_import_log" (
  "id" integer primary key autoincrement, "id_dts_import" int, "data_ora" datetime, "errori" text, "durata" int, "record_importati" int
);

-- import delle scansioni (Import_Scansioni): allegati da scansionare e registro
create table "LG_Allegati" (
  "id_allegato" integer primary key autoincrement, "id_documento" int, "id_struttura" int, "id_riservatezza" int, "id_tipo_allegato" int,
  "id_raccoglitore" int, "codice" varchar(50), "numero_pagine" int, "scansionata" boolean, "numero_scansioni" int,
  "data_ultimo_caricamento" datetime, "valido" boolean, "data_creazione" datetime, "n_documenti" int, "n_note" int
);

create table "log_import_scansioni" ("id" integer primary key autoincrement, "data_ora" datetime, "messaggio" text);

-- sincronizzazione tra database (dbsync): sorgenti dati, transazioni con le loro operazioni, sessioni e registro
create table "dbsync_datasource" (
  "id" integer primary key autoincrement, "nome" varchar(50), "connectionstring" varchar(250), "linked_server" varchar(250),
  "id_datasource_type" int not null default 1, "connectionstring_direct" varchar(250)
);

create table "dbsync_transazioni" ("id" integer primary key autoincrement, "nome" varchar(50));

create table "dbsync_operazioni" (
  "id" integer primary key autoincrement, "id_transazione" int not null, "nome" varchar(50), "ordine" int not null default 0,
  "id_tipo_operazione" int not null default 1, "id_datasource_a" int not null, "id_datasource_b" int not null,
  "tabella_a" varchar(250), "tabella_b" varchar(250), "campi" text, "filtro" text
);

create table "dbsync_sessioni" ("id" integer primary key autoincrement, "utente" varchar(50), "inizio" datetime, "fine" datetime, "id_stato" int not null default 1);

create table "dbsync_log" (
  "id" integer primary key autoincrement, "id_sessione" int, "data" datetime, "id_operazione" int not null default 0,
  "id_stato" int not null default 0, "testo" text, "numero_record" int
);
