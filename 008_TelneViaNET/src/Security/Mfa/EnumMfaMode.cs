/*
 * Multi-factor modes: Topt = 1 and Email = 2.
 */
namespace TelneVia.NET.VS140.Security.Mfa
{
	public enum EnumMfaMode
	{
		Topt = 1,
		Email = 2,
	}
}
