/*
 * Caches automatic-mail configuration per database. MDB_ma_Provider holds recipient, template and
 * rule lists bound to one MDBApplication, and MDB_ma_utils keeps a static list of these providers,
 * one per connection string. GetProvider returns the cached provider or builds and loads a new
 * one; ReloadProvider drops it and builds it again. Rule lookups then run in memory on the cached
 * lists, while Richiesta_Destinatari_Manuali queries the rules table directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia.MailAutomatiche
{
    public class MDB_ma_Provider
    {
        internal MDBApplication MdbApplication { get; set; }
        public MDB_DBClassList<MDB_ma_destinatari> Destinatari { get; set; }
        public MDB_DBClassList<MDB_ma_modelli> Modelli { get; set; }
        public MDB_DBClassList<MDB_ma_regole> Regole { get; set; }

        public MDB_ma_Provider(MDBApplication p_app)
        {
            MdbApplication = p_app;

            Destinatari = new MDB_DBClassList<MDB_ma_destinatari>(MdbApplication);
            Modelli = new MDB_DBClassList<MDB_ma_modelli>(MdbApplication);
            Regole = new MDB_DBClassList<MDB_ma_regole>(MdbApplication);
        }

        /// <summary>
        /// Matches table and field names ignoring case under the invariant culture. The filter is
        /// lazy, so Regole is read only when the result is enumerated.
        /// </summary>
        public IEnumerable<MDB_ma_regole> GetRegole(string p_nomeTabella, string p_nomeCampo)
        {
            return Regole.Where((p) => string.Equals(p_nomeTabella, p.nometabella, StringComparison.InvariantCultureIgnoreCase) && string.Equals(p_nomeCampo, p.nomecampo, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Rules for new rows are stored with the marker &lt;NEWROW&gt; as the field name, so only
        /// those rules for the given table are returned.
        /// </summary>
        internal IEnumerable<MDB_ma_regole> GetRegole_Creazione(string p_nomeTabella)
        {
            return Regole.Where((p) => string.Equals(p_nomeTabella, p.nometabella, StringComparison.InvariantCultureIgnoreCase) && string.Equals("<NEWROW>", p.nomecampo, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    public static class MDB_ma_utils
    {
        public static List<MDB_ma_Provider> Providers { get; set; }

        public static bool Richiesta_Destinatari_Manuali(MDBApplication p_app, string p_nometabella, string p_nomecampo, object p_vecchiovalore, object p_nuovovalore)
        {
            if (!p_app.DbProvider.TableExist("$$ma_regole"))
                return false;

            MDB_DBClassList<MDB_ma_regole> regole = new MDB_DBClassList<MDB_ma_regole>(p_app);
            // Loads fresh from the database instead of from a cached provider, keeping only rules
            // for this table and field with id_tipo_destinatario equal to 3.
            regole.Load_FromDB(string.Format("nometabella = {0} and nomecampo={1} and id_tipo_destinatario={2}", p_app.Vv(p_nometabella), p_app.Vv(p_nomecampo), 3));

            if (regole.Count == 0)
                return false;

            bool ret = false;
            foreach (MDB_ma_regole r in regole)
            {
                // Because || short-circuits, once one rule returns true the remaining rules are
                // not checked. The result is true if any rule matches.
                ret = ret || r.CheckCondizioneCambioCampo(p_vecchiovalore, p_nuovovalore);
            }

            return ret;
        }
        /// <summary>
        /// Saves one recipient row per user id for rule p_id, awaiting each save before the next.
        /// An empty array saves nothing.
        /// </summary>
        public async static System.Threading.Tasks.Task saveAuthUserAsync(int[] p_lst_id, int p_id, MDBApplication p_app)
        {
            foreach (int u in p_lst_id)
            {
                await new MDB_ma_destinatari(p_app) { id_regola = p_id, user_id = u }.Save_ToDBAsync();
            }
        }
        public async static System.Threading.Tasks.Task saveAuthGroupAsync(int[] p_lst_id, int p_id, MDBApplication p_app)
        {
            foreach (int u in p_lst_id)
            {
                await new MDB_ma_destinatari(p_app) { id_regola = p_id, group_id = u }.Save_ToDBAsync();
            }
        }
        /// <summary>
        /// Returns the ids in old_list that are missing from new_list, in their old order and
        /// keeping duplicates. With new {1,3} and old {1,2} it gives [2], and getLstAdd gives [3].
        /// </summary>
        public static List<int> getLstDelete(int[] new_list, int[] old_list)
        {
            List<int> lst = new List<int>();
            foreach (int u in old_list.Where(p => !new_list.Contains(p)))
            {
                lst.Add(u);
            }
            return lst;
        }
        public static List<int> getLstAdd(int[] new_list, int[] old_list)
        {
            List<int> lst = new List<int>();
            foreach (int u in new_list.Where(p => !old_list.Contains(p)))
            {
                lst.Add(u);
            }
            return lst;
        }

        public static MDB_ma_Provider GetProvider(MDBApplication p_app)
        {
            if (Providers == null)
                Providers = new List<MDB_ma_Provider>();

            // Providers are told apart only by connection string, so two applications on the same
            // database share one provider.
            MDB_ma_Provider ret = Providers.FirstOrDefault((p) => p.MdbApplication.ConnectionString == p_app.ConnectionString);
            if (ret != null)
                return ret;

            ret = new MDB_ma_Provider(p_app);

            // verifica se la struttura è presente nel db, se si, carica i dati
            if (p_app.db.TableExist("$$ma_regole"))
            {
                ret.Destinatari.Load_FromDB();
                ret.Regole.Load_FromDB();
                ret.Modelli.Load_FromDB();
            }
            Providers.Add(ret);
            return ret;
        }

        public static void ReloadProvider(MDBApplication p_app)
        {
            if (Providers == null)
                Providers = new List<MDB_ma_Provider>();

            Providers.RemoveAll(p => p.MdbApplication.ConnectionString == p_app.ConnectionString);
            GetProvider(p_app);
        }
    }
}
