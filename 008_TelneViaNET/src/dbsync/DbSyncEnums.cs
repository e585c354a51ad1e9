/*
 * Database sync enums for data source kinds, operation states and copy operation kinds, each
 * numbered from 1.
 */
namespace TelneVia.dbsync
{
	public enum MDB_dbsync_datasource_type
	{
		SQLServer = 1,
		Postgres = 2,
		SQLServer_LinkedServer_Postgres = 3,
		SQLServer_LinkedServer_SQLServer = 4,
	}

	public enum MDB_dbsync_stato_operazione
	{
		InCorso = 1,
		Terminato = 2,
		TerminatoConErrori = 3,
	}

	public enum MDB_dbsync_tipo_operazione
	{
		COPY = 1,
		COPY_APPEND = 2,
		COPY_GEOMETRY = 3,
	}
}
