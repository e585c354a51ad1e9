using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Clusters;
using TelneVia.DbProviderModels.Completamento;
using TelneVia.DbProviderModels.DBClasses;
using TelneVia.DbProviderModels.Itineraries;
using TelneVia.DbProviderModels.Itineraries.Models;
using TelneVia.DbProviderModels.Leghe;
using TelneVia.DbProviderModels.Log;
using TelneVia.DbProviderModels.MapgisServer;
using TelneVia.DbProviderModels.MapgisServer.Models;
using TelneVia.DbProviderModels.Model;
using TelneVia.DbProviderModels.Regole;
using TelneVia.DbProviderModels.Site.Models;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.DbProviderModels.Web;
using TelneVia.DbProviderModels.WFS;
using TelneVia.DbProviderModels.WFS.Models;
using TelneVia.MdbSignalR;
using TelneVia.Modelli.Materiali;
using TelneVia.SchedulerDbClasses;

namespace TelneVia.DBClasses.Regole{
	public interface IRegoleEtichette
	{
		int id { get; set; }
		int id_regola { get; set; }
		int id_tag { get; set; }

	}
}
