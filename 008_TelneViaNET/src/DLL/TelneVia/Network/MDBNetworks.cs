/*
 * Loads every row of $$Network into a collection of MDBNetwork objects at construction and keys
 * them by the network ID written as a string. GetItemById takes the integer ID and converts it to
 * the same string form, so 42 is looked up as "42".
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworks: MDBCollection<MDBNetwork>
  {
    //----------------------------------------------------------------------------------------------------
    public MDBNetworks( MDBApplication a_Application )
    {
      try
      {
        // Each row is turned into an MDBNetwork through its DataRow constructor; the first row
        // that fails to load aborts the whole collection with an MDBException.
        MDBTable Table = a_Application.GetTable( "$$Network", false );
        Table.Fill();

        foreach( DataRow Row in Table.Rows )
        {
          Add( new MDBNetwork( a_Application, Row ) );
        }
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetworks]: networks reading error", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetworks]: networks reading error", E );
      }
    }
    //----------------------------------------------------------------------------------------------------
    new protected MDBNetwork this[ string a_sIndexingProperty ]
    {
      // Hides the inherited string indexer with one that always throws, so lookups go through the
      // integer GetItemById.
      get { throw new Exception( "Method is not implemented." ); }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNetwork GetItemById( int a_nID )
    {
      return base[a_nID.ToString()];
    }
    //----------------------------------------------------------------------------------------------------
    protected override string GetIndexingProperty( MDBNetwork a_Network )
    {
      // ID.ToString gives the plain decimal form with no padding, which matches the key
      // GetItemById builds.
      return a_Network.ID.ToString();
    }
  }
}
