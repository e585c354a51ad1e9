/*
 * Plain data holder with no base class and no table attributes: five settable properties and an
 * empty constructor, with nothing that loads or saves it.
 */
using System.Web;
using System.Web.UI;
using TelneVia;
using TelneVia.DBClasses.cerd;

namespace TelneVia.DBClasses.cerd
{
    public class MDB_cerd_ecocentri_abilitati
    {
        public int id_cerd_impianto { get; set; }
        public string id_gestore_esterno { get; set; }
        public string comune { get; set; }
        public string via { get; set; }
        public string note { get; set; }
        public MDB_cerd_ecocentri_abilitati() { }
    }
}
