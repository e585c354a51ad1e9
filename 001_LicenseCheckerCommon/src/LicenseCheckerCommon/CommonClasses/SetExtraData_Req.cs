/*
 * Names one extra-data value by Name and Section for a licenseID.
 */
namespace LicenseCheckerCommon
{
	public struct SetExtraData_Req
	{
		public string Name;
		public string Value;
		public string Section;
        public int licenseID;
        
	}
}
