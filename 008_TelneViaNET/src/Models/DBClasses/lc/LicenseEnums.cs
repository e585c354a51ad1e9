/*
 * License control and product version modes, each numbered 1 and 2.
 */
namespace TelneVia.DBClasses.lc
{
	public enum LicenseControlTypes
	{
		Singolo_Utente = 1,
		Multi_Utente = 2,
	}

	public enum ProductVersionTypes
	{
		Versione_In_Prodotto = 1,
		Gestione_Rilasci = 2,
	}
}
