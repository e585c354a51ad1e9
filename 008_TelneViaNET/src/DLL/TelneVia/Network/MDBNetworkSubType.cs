/*
 * Read-only record for one row of a subtype table, holding its ID and description as strings.
 * MDBNetworkSubTypes creates one for each row it loads, through the DataRow constructor, which
 * reads the ID and DESC columns. The constructor that takes only the application leaves both
 * values null.
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworkSubType
  {
    //------------------------------------------------------------------------------------------------------
    private string m_sID;
    private string m_sDescription;
    private MDBApplication m_Application;
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkSubType( MDBApplication a_Application )
    {
      m_Application = a_Application;
    }
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkSubType( MDBApplication a_Application, DataRow a_Row ) : this( a_Application )
    {
      // Any read error, such as a missing ID or DESC column, is rethrown as an MDBException that
      // wraps the cause. Both values go through ToString, so a DBNull becomes an empty string
      // rather than null.
      try
      {
        m_sID = a_Row["ID"].ToString();
        m_sDescription = a_Row["DESC"].ToString();
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetworkSubType]: can't load record", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetworkSubType]: can't load record", E );
      }
    }
    //------------------------------------------------------------------------------------------------------
    public MDBApplication Application
    {
      get { return m_Application; }
    }
    //------------------------------------------------------------------------------------------------------
    public string ID
    {
      get { return m_sID; }
    }
    //------------------------------------------------------------------------------------------------------
    public string Description
    {
      get { return m_sDescription; }
    }
  }
}
