using System;

namespace TelneVia
{
	
	/// <summary>
	/// Attribute per definire il campo come Key di Storico,
	/// alcune classi create a mano alla procedura storica hanno come campo Codice di tipo int, ma non sono settate col campo key 
	/// il risultato è che la procedura crea dei report su "(nolabel)" 
	/// per risolvere potrei settare questo attributo su tutte le proprietà di Type StorDBTable.IdentityTableItem<string>, tranne che sul campo Codice
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class ForceKeyStorico : Attribute
	{
		public ForceKeyStorico()
		{

		}
	}
	
}
