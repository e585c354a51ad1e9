/*
 * Enumerations that classify a table's kind and subtype; negative members mean unknown or none.
 */
namespace TelneVia {
	public enum ETableType {
		Unknown = -1,
		All = 0,
		Class = 1,
		System = 2,
		Lookup = 4,
	}

	public enum ETableSubType {
		None = -1,
		Security = 0,
		DocCat = 1,
	}
}
