/*
 * Plain data holder pairing a lookup code with its description.
 */
namespace TelneVia
{
	/// <summary>
	/// MDBLookupValue
	/// </summary>
	public class MDBLookupValue
	{
	    public string CODICE { get; set; }
		public string DESCRIZIONE { get; set; }	

	    public MDBLookupValue()
		{
		}
	}
}
