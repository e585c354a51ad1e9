/*
 * Lookup handling modes for export; realvalue aliases id, so both names equal 0.
 */
namespace TelneVia.Export
{
	public enum EnumGestioneLookup
	{
		id = 0,
		lookup = 1,
		all = 2,
		remove = 3,
		realvalue = id,
	}
}
