/*
 * Loads every row of $$NM_TYPE into a collection of MDBNetworkType objects at construction, keyed
 * by each type's ID string. MDBNetwork.NetworkType resolves its stored type ID through GetItemById
 * on this collection.
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworkTypes : MDBCollection<MDBNetworkType>
  {
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkTypes( MDBApplication a_Application )
    {
      try
      {
        // A failure while filling the table or building any item aborts construction with an
        // MDBException, so a partly loaded collection is never returned.
        MDBTable Table = a_Application.GetTable( "$$NM_TYPE", false );
        Table.Fill();

        foreach( DataRow Row in Table.Rows )
        {
          Add( new MDBNetworkType( a_Application, Row ) );
        }
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetworkTypes]: can't load records", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetworkTypes]: can't load records", E );
      }
    }
    //------------------------------------------------------------------------------------------------------
    new protected MDBNetworkType this[ string a_sIndexingProperty ]
    {
      // Hides the inherited string indexer with one that always throws; lookups go through
      // GetItemById instead.
      get { throw new Exception( "Method is not implemented." ); }
    }
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkType GetItemById( string a_sID )
    {
      return base[a_sID];
    }
    //------------------------------------------------------------------------------------------------------
    protected override string GetIndexingProperty( MDBNetworkType a_Type )
    {
      // Items are keyed by their ID string, the same value MDBNetwork stores in m_sTypeID.
      return a_Type.ID;
    }
  }
}
