namespace TelneVia
{
	/// <summary>
	/// Parametri di una query 
	/// </summary> 
	public class MDBLookupParameter: MDBParameter
	{		
		public MDBLookupParameter(){}
		/// <summary>
		/// Passes column, value type and number unchanged to MDBParameter.
		/// </summary>
		public MDBLookupParameter(MDBColumn a_Column, int a_nValueType, int a_nNumber) : base(a_Column, a_nValueType, a_nNumber){}
	}   
}
