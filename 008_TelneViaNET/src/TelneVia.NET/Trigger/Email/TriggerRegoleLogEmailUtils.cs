/*
 * Reads and writes the per-rule log of trigger emails. GetListAsync lists one rule's log rows,
 * each joined to the sent email it refers to, and narrows them with the caller's filter.
 * CreateList runs after an email is sent and writes the log rows for that send in a single bulk
 * insert.
 */
using TelneVia.DBClasses.trigger;
using TelneVia.DbProviderModels;
using TelneVia.DbProviderModels.Trigger;
using TelneVia.Trigger.Email;
using TelneVia.Trigger.TipiEventi;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelneVia.Trigger.Email
{
    public static class TriggerRegoleLogEmailUtils
    {
        public static Task<BaseQueryRespApiModel> GetListAsync(EVTAFENApplication app, DataParams model, int id)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(@"SELECT trle.id, trle.nome_tabella, trle.nome_campo, trle.nuovo_valore, trle.vecchio_valore,
							les.{0}, les.body, les.error, les.data_invio, les.subject
							FROM trigger_regole_log_email AS trle
							JOIN log_email_smtp AS les ON trle.id_log = les.id
							WHERE trle.id_regola = {1} ",
                app.Vn("to"), id);
            // The caller's filter is wrapped in parentheses and joined with AND, so an OR inside
            // it cannot widen the result beyond the rule given by id.
            var where = app.handleFilter(model.filter, model.filterParams);
            if (where.HasValue())
            {
                sb.AppendFormat("AND ({0})", where);
            }

            return app.db.GetCustomQueryRespAsync<TriggerRegoleLogEmailApiModel>(model, sb);
        }

        /// <summary>
        /// Writes one log row per modified field, with the field's old and new values. For example,
        /// two changed fields give two rows that share idLog and the rule id. When modData is null
        /// or empty, it writes one row that holds only the log id, the rule id and the table name.
        /// </summary>
        public static void CreateList(EVTAFENApplication app, TriggerRegoleExtendedApiModel regola, int idLog, 
            List<TriggerRegoleModifiedDataApIModel> modData)
        {
            var list = new MDB_DBClassList<trigger_regole_log_email>(app);
            if (modData != null && modData.Any())
            {
                list.AddRange(modData.Select(x => new trigger_regole_log_email(app)
                {
                    id_log = idLog,
                    id_regola = regola.id,
                    nome_campo = x.nome_campo,
                    nome_tabella = regola.nome_tabella,
                    nuovo_valore = x.nuovo_valore,
                    vecchio_valore = x.vecchio_valore
                }));
            }
            else
            {
                list.Add(new trigger_regole_log_email(app)
                {
                    id_log = idLog,
                    id_regola = regola.id,
                    nome_tabella = regola.nome_tabella
                });
            }
            // Rows are collected first and then written together, so one call writes all the rows
            // for a send.
            list.BulkInsert();
        }
    }
}
