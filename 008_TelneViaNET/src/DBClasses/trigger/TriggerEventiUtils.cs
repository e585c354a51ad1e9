/*
 * Reads and writes the event-type rows tied to a trigger rule, each row holding only a rule id and
 * an event-type id. Update replaces the whole set for a rule by deleting all its rows and then
 * bulk-inserting the new list.
 */
using TelneVia.DBClasses.trigger;
using TelneVia.Trigger.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelneVia.Trigger
{
    public static class TriggerEventiUtils
    {
        internal static List<int> GetTipiEventi(MDBApplication app, int idRegola)
        {
            var l_list = new MDB_DBClassList<trigger_eventi>(app);
            // Only rows whose id_regola equals the given id are loaded, so a rule with no rows
            // yields an empty list.
            l_list.Load_FromDB($"id_regola = {idRegola}");

            return l_list.Select(x => x.id_tipo_evento).ToList();
        }
        internal static Task CreateAsync(MDBApplication app, List<int> idTipiEventi, int idRegola)
        {
            var l_list = new MDB_DBClassList<trigger_eventi>(app);
            l_list.AddRange(idTipiEventi.Select(x => new trigger_eventi(app) { id_regola = idRegola, id_tipo_evento = x }));

            // The new rows are sent to the database in batches of 100.
            return l_list.BulkInsertAsync(p_batchsize: 100);
        }
        internal static async Task UpdateAsync(MDBApplication app, List<int> idTipiEventi, int idRegola)
        {
            // The delete has to finish first: run the other way round, it would also remove the
            // rows just inserted.
            await DeleteByRegolaAsync(app, idRegola);
            await CreateAsync(app, idTipiEventi, idRegola);
        }
        internal static Task DeleteByRegolaAsync(MDBApplication app, int id)
        {
            var l_list = new MDB_DBClassList<trigger_eventi>(app);

            return l_list.Delete_FromDBAsync($"id_regola = {id}");
        }
    }
}
