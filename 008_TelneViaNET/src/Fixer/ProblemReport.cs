/*
 * Problem kinds reported by the fixer, numbered 0 to 22 without gaps. Success = 0 is the enum's
 * default value, so an unset ProblemReport reads as Success rather than as a problem.
 */
namespace TelneVia.Fixer
{
	public enum ProblemReport
	{
		Success = 0,
		UnusedServices = 1,
		UnusedClasses = 2,
		ClassesWithoutTables = 3,
		UnusedColumns = 4,
		UnsecurityTables = 5,
		UnsecurityColumns = 6,
		UnsecuritySTables = 7,
		UnsecuritySColumns = 8,
		UnusedSecurityTables = 9,
		UnusedSecurityColumns = 10,
		UnusedSecurityRows = 11,
		UnusedSecuritySColumns = 12,
		DocumentCatalog = 13,
		Tables = 14,
		UnusedOptions = 15,
		ImportCoordinates = 16,
		RemoveCoordinates = 17,
		DuplicateSecuritySColumns = 18,
		DuplicateSecuritySTables = 19,
		MissingControlsSecurity = 20,
		UnusedControlsSecurity = 21,
		UnusedGroupsSecurity = 22,
	}
}
