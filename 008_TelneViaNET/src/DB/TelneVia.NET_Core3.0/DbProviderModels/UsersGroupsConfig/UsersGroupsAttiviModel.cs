/*
 * Pairs a user id and a group id with the group description and separate active flags for the
 * group and for the user.
 */
namespace TelneVia.DbProviderModels.UsersGroupsConfig
{
    public class UsersGroupsAttiviModel
    {
        public int userid { get; set; }
        public int groupid { get; set; }
        public string descrizione { get; set; }
        public bool attivo_group { get; set; }
        public bool attivo_user { get; set; }
    }
}
