/*
 * External authentication kinds LDAP, OPENID and SAML, numbered 1 to 3.
 */
namespace TelneVia.Security.OpenID
{
	public enum EnumOAuthType
	{
		LDAP = 1,
		OPENID = 2,
		SAML = 3,
	}
}
