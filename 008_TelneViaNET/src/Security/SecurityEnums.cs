/*
 * Entity categories numbered 1 to 4, and login outcomes where SUCCESS = 0 is the default.
 */
namespace TelneVia.Security
{
	public enum EnumEntityCategory
	{
		Applicativo = 1,
		Sistema = 2,
		FornitoriEsterni = 3,
		Supporto = 4,
	}

	public enum EnumLoginResponse
	{
		SUCCESS = 0,
		INVALID_CREDENTIAL = 1,
		USER_BLOCKED = 2,
		NO_CONNECTION_LDAP_SERVER = 3,
	}
}
