/*
 * Import file modes Truncate, Append and AppendOnlyNew, numbered from 1, so 0 matches no member.
 */
namespace TelneVia.Import
{
	public enum enumImportFileMode
	{
		Truncate = 1,
		Append = 2,
		AppendOnlyNew = 3,
	}
}
