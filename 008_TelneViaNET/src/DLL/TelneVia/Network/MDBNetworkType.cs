/*
 * Read-only record for one row of $$NM_TYPE, holding its ID, its description and an AllowFluids
 * flag. MDBNetworkTypes builds one per row through the DataRow constructor. MDBNetwork stores only
 * the type's ID and looks up this object again through the kit whenever NetworkType is read.
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworkType
  {
    //------------------------------------------------------------------------------------------------------
    private string m_sID;
    private string m_sDescription;
    private bool   m_bAllowFluids;
    private MDBApplication m_Aplication;
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkType( MDBApplication a_Aplication )
    {
      m_Aplication = a_Aplication;
    }
    //------------------------------------------------------------------------------------------------------
    public MDBNetworkType( MDBApplication a_Aplication, DataRow a_Row ) : this( a_Aplication )
    {
      try
      {
        // Missing columns and other read errors are rethrown as MDBException; a DBNull ID or DESC
        // becomes an empty string through ToString.
        m_sID = a_Row["ID"].ToString();
        m_sDescription = a_Row["DESC"].ToString();
        
        // Temporary hack to overcome poor design/implementation of $$NM_TYPE
        m_bAllowFluids = ( m_sID == "00" || m_sID == "01") ? true : false;
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetworkType]: can't load record", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetworkType]: can't load record", E );
      }
    }
    //------------------------------------------------------------------------------------------------------
    public MDBApplication Aplication
    {
      get { return m_Aplication; }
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
    //------------------------------------------------------------------------------------------------------
    public bool AllowFluids
    {
      // The flag comes from the ID alone, not from a column. It is true only when the ID is
      // exactly "00" or "01"; an ID of "1" or "02" gives false.
      get { return m_bAllowFluids; }
    }
  }
}
