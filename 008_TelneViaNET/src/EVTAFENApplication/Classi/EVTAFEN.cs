/*
 * Declares two table mappings as EVTAFEN_DBClass subclasses in the global namespace, one for
 * help-desk deadline trigger rules and one for report queries. Each property marked
 * EVTAFEN_DBColumn becomes a column. Each constructor calls Initialize(this) once the base is
 * built, with or without an application.
 */
using TelneVia;
using TelneVia.DBClasses.trigger;

/// <summary>
/// Besides the table mapping, the class implements ITriggerRegoleDetail, so code that works with
/// trigger rule details can accept it. The nullable columns (giorni_anticipo, id_categoria,
/// id_categoria_manutenzione) are the ones a row may leave empty.
/// </summary>
[EVTAFEN_DBClass_Def(TableName = "trigger_regole_scadenziario_help_desk")]
public class trigger_regole_scadenziario_help_desk : EVTAFEN_DBClass, ITriggerRegoleDetail
{
    [EVTAFEN_DBColumn]
    public int id { get; set; }

    [EVTAFEN_DBColumn]
    public int id_regola { get; set; }

    [EVTAFEN_DBColumn]
    public int? giorni_anticipo { get; set; }

    [EVTAFEN_DBColumn]
    public int id_tipo_regola_scadenza { get; set; }

    [EVTAFEN_DBColumn]
    public int intervallo { get; set; }

    [EVTAFEN_DBColumn]
    public string filtro { get; set; }

    [EVTAFEN_DBColumn]
    public string note { get; set; }

    [EVTAFEN_DBColumn]
    public int ordine { get; set; }

    [EVTAFEN_DBColumn]
    public int id_tipologia { get; set; }

    [EVTAFEN_DBColumn]
    public int? id_categoria { get; set; }

    [EVTAFEN_DBColumn]
    public int? id_categoria_manutenzione { get; set; }

    /// <summary>
    /// The parameterless and application-taking constructors differ only in which base constructor
    /// runs before Initialize(this).
    /// </summary>
    public trigger_regole_scadenziario_help_desk() : base() { Initialize(this); }
    public trigger_regole_scadenziario_help_desk(EVTAFENApplication p_Application) : base(p_Application) { Initialize(this); }

}

/// <summary>
/// Unlike the trigger class, this mapping names "id" as its key field explicitly in the class
/// attribute. The nullable id_linked_query is the only column that can point a query at another
/// query.
/// </summary>
[EVTAFEN_DBClass_Def(TableName = "$$reports_queries",KeyFieldName ="id")]
public class EVTAFEN_ReportQueries : EVTAFEN_DBClass
{
    [EVTAFEN_DBColumn]
    public int id { get; set; }

    [EVTAFEN_DBColumn]
    public int id_report { get; set; }

    [EVTAFEN_DBColumn]
    public int? id_linked_query { get; set; }

    [EVTAFEN_DBColumn(Size = 255)]
    public string name { get; set; }

    [EVTAFEN_DBColumn(Size = 255)]
    public string from_field { get; set; }

    [EVTAFEN_DBColumn(Size = 255)]
    public string to_field { get; set; }

    [EVTAFEN_DBColumn]
    public string query { get; set; }

    public EVTAFEN_ReportQueries() : base() { Initialize(this); }
    public EVTAFEN_ReportQueries(EVTAFENApplication p_Application) : base(p_Application) { Initialize(this); }

}
