/*
 * Entity kinds numbered 1 and 2: Contratti and Ecocentri.
 */
namespace TelneVia.oa
{
	public enum oa_tipo_entita_enum
	{
		Contratti = 1,
		Ecocentri = 2,
	}
}
