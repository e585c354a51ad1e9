/*
 * User/group configuration kinds: Users, Groups or Tutti, numbered 1 to 3, so 0 matches no member.
 */
namespace TelneVia.DbProviderModels.UsersGroupsConfig
{
	public enum EnumTipiUsersGroupsConfig
	{
		Users = 1,
		Groups = 2,
		Tutti = 3,
	}
}
