/*
 * Wraps one row of the $$Eraclito table, a pair of MDBClassID and ErObjID values, together with
 * its MDBApplication. The DataRow constructor reads both columns, and any failure there is
 * rethrown as an MDBException. Delete removes the matching row inside a transaction. After the
 * commit, it passes this object to NetworkKit.EraclitoClasses.Delete.
 */
using System;
using System.Data;
using NLog;

namespace TelneVia
{
	// -----------------------------------------------------------
	/// <summary>
	/// Eraclito class
	/// </summary>
	public class MDBEraclitoClass
	{
		int m_nMDBClassID;
		int m_nErObjID;
		MDBApplication m_Application;
		/// <summary>
		/// costruttore: memorizza solo l'applicazione
		/// </summary>
		public MDBEraclitoClass( MDBApplication a_Application )
		{
			m_Application = a_Application;
		}

		public MDBEraclitoClass( MDBApplication a_Application, DataRow a_Row )
			: this( a_Application )
		{
			try
			{
				// A direct (int) cast unboxes, so a column that holds Int64 or DBNull throws
				// InvalidCastException, which is wrapped below.
				m_nMDBClassID = (int)a_Row["MDBClassID"];
				m_nErObjID = (int)a_Row["ErObjID"];
			}
			catch ( MDBException mdbe )
			{
				throw new MDBException( "[MDBEraclitoClass]: record loading error", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEraclitoClass]: record loading error", e );
			}
		}

		public static MDBEraclitoClass CreateEraclitoClass(MDBApplication a_Application, int a_nMDBClassID, int a_nErObjID)
		{
			try
			{
				return null;
			}
			catch ( MDBException mdbe )
			{
				throw new MDBException( "[MDBEraclitoClass]: can't create new eraclito class", mdbe );
			}
			catch( System.Exception e )
			{
				throw new MDBException( "[MDBEraclitoClass]: can't create new eraclito class", e );
			}
		}

		/// <summary>
		/// Ritorna l'applicazione MDB
		/// </summary>
		public MDBApplication Application { get { return m_Application; } }
		public int MDBClassID { get { return m_nMDBClassID; } }
		/// <summary>
		/// Exposes the ErObjID column under this name.
		/// </summary>
		public int EraclitoID { get { return m_nErObjID; } }

		public void Delete()
		{
			try
			{
				// Matches on both columns, with the values passed through ValidateValue and the
				// names through ValidateName.
				string sWhere = String.Format( "delete from {0} where {1}={2} and {3}={4}"
					, m_Application.DbProvider.ValidateName( "$$Eraclito" )
					, m_Application.DbProvider.ValidateName( "MDBClassID" )
					, m_Application.DbProvider.ValidateValue( m_nMDBClassID )
					, m_Application.DbProvider.ValidateName( "ErObjID" )
					, m_Application.DbProvider.ValidateValue( m_nErObjID ) );
				m_Application.DbProvider.BeginTransaction();
				m_Application.DbProvider.ExecuteCommand( sWhere );
				m_Application.DbProvider.CommitTransaction();
				// Runs only after the commit succeeds, so the object is removed from
				// EraclitoClasses only once the row is gone.
				m_Application.NetworkKit.EraclitoClasses.Delete( this );
			}
			catch ( MDBException mdbe )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDBEraclitoClass]: can't delete record", mdbe);
			}
			catch( Exception e )
			{
				m_Application.DbProvider.RollbackTransaction();
				throw new MDBException( "[MDBEraclitoClass]: can't delete record", e);
			}
		}
	}
}
