/*
 * Holds CURRENT_USER as a named string constant.
 */
namespace TelneVia {
	public class EInitValueSpecialParams  
	{
		public const string CURRENT_USER	= "CURRENT_USER";
	}
}
