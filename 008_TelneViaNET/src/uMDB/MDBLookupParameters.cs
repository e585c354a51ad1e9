/*
 * Collection of lookup parameters bound to a class, whose application it passes to the base. Only
 * code in the same assembly can add parameters, and an element counts as initialised when its
 * IsInitialized flag is set.
 */
namespace TelneVia
{
	/// <summary>
	/// Summary description for MDBLookupParameters.
	/// </summary>
	public class MDBLookupParameters : BaseParameters<MDBLookupParameter>
	{		
		private MDBClass m_Class;

		internal MDBLookupParameters(MDBClass a_Class):base(a_Class.Application)
		{
			m_Class = a_Class;
		}
		
		internal MDBClass Class
		{	
			get { return m_Class; }	
		}
		
		internal void Add(MDBLookupParameter a_Parameter)
		{
			base.Add(a_Parameter);
		}
		
		public new MDBLookupParameter this[int a_nIndex]
		{
			get { return base[a_nIndex]; }
		}

		internal override bool IsElementInitialized(MDBLookupParameter a_Parameter)
		{
			return a_Parameter.IsInitialized;
		}
	}
}
