/*
 * Loads every row of $$NM_SUBTYPE into a collection of MDBNetworkSubType objects when constructed,
 * keyed by each subtype's ID string. Lookups go through GetItemById, which calls the base class
 * indexer with that key.
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworkSubTypes: MDBCollection<MDBNetworkSubType>
  {
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkSubTypes( MDBApplication a_Application )
    {
      try
      {
        // Fill reads the table's rows before the loop. Any error while loading, or while building
        // an item, aborts the constructor with an MDBException.
        MDBTable Table = a_Application.GetTable( "$$NM_SUBTYPE", false );
        Table.Fill();

        foreach( DataRow Row in Table.Rows )
        {
          Add( new MDBNetworkSubType( a_Application, Row ) );
        }
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetworkSubTypes]: can't read records", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetworkSubTypes]: can't read records", E );
      }
    }
    //------------------------------------------------------------------------------------------------------
    new protected MDBNetworkSubType this[ string a_sIndexingProperty ]
    {
      // Hides the inherited string indexer with one that throws whenever it is reached.
      get { throw new Exception( "Method is not implemented." ); }
    }
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkSubType GetItemById( string a_sID )
    {
      return base[a_sID];
    }
    //------------------------------------------------------------------------------------------------------
    protected override string GetIndexingProperty( MDBNetworkSubType a_SubType )
    {
      // The base collection keys items by the subtype's ID, so GetItemById expects that same
      // string.
      return a_SubType.ID;
    }
  }
}
