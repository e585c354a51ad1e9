using System.Collections.Generic;

namespace TelneVia.DbProviderModels.UsersGroupsConfig
{
    /// <summary>
    /// Links users and groups to one section entry through chiave_riferimento and
    /// sezione_riferimento.
    /// </summary>
    public class UsersGroupsReqApiModel
    {
        /// <summary>
        /// Both id lists start empty, so callers can pass only users or only groups without null
        /// checks.
        /// </summary>
        public UsersGroupsReqApiModel()
        {
            groupsid = new List<int>();
            usersid = new List<int>();
        }

        /// <summary>
        /// Riferimento a chiave sulla tabella di riferimento sezione per relazionare con i menu degli user e dei groups
        /// </summary>
        public string chiave_riferimento { get; set; }
        /// <summary>
        /// Riferimento a tabella sezione per relazionare con i menu degli user e dei groups
        /// </summary>
        public string sezione_riferimento { get; set; }

        /// <summary>
        /// Elenco degli id dei gruppi
        /// </summary>
        public List<int> groupsid { get; set; }

        /// <summary>
        /// Elenco degli id degli utenti
        /// </summary>
        public List<int> usersid { get; set; }
    }
}
