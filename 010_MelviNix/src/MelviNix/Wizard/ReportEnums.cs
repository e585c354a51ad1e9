using System;

namespace MelviNix
{
    /// <summary>Stato dei controlli della pagina delle query (query master, query di dettaglio, nessuna selezione).</summary>
    public enum ReportQueriesControlStatus
    {
        Nothing,
        Master,
        Detail
    }

    /// <summary>Tipo di menu delle azioni di un report (standard e/o su query).</summary>
    [Flags]
    public enum ActionMenuType
    {
        None = 0,
        Regular = 1,
        Standard = 2,
        OnQuery = 4,
        StandardOnQuery = Standard | OnQuery
    }

    /// <summary>Gestione report (interfaccia comune delle implementazioni).</summary>
    public interface SOLVIRIOReportManagement
    {
    }
}
