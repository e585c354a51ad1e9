namespace ExtMath
{
	/// <summary>
	/// Matrice nominata da IMatrix; il resto di ExtMath non è nel sorgente e nessuno ne chiama i membri.
	/// </summary>
	public class Matrix
	{
	}
}
