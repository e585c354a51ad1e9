/*
 * Holds the application's network catalogs: networks, class network infos, network types, subtypes
 * and the Eraclito classes. Each catalog is built only when its property is first read, by passing
 * the application to the collection's constructor. It is then cached in its field for the lifetime
 * of this kit. Nothing in this class clears or reloads a cached collection, so database changes
 * made outside these objects are not seen through it.
 */
namespace TelneVia
{
  //========================================================================================================
  public class MDBNetworkKit
  {
    //----------------------------------------------------------------------------------------------------
    private MDBApplication m_Application;
    private MDBNetworks m_Networks;
    private MDBClassNetworkInfos m_NetworkInfos;
    private MDBNetworkTypes m_NetworkTypes;
    private MDBNetworkSubTypes m_NetworkSubTypes;
    private MDBEraclitoClasses m_EraclitoClasses;
    //----------------------------------------------------------------------------------------------------
    public MDBNetworkKit( MDBApplication a_Application )
    {
      m_Application = a_Application;
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNetworks Networks
    {
      get
      {
        // On the first read the collection is built, which for MDBNetworks loads every $$Network
        // row; later reads return the same instance.
        if ( m_Networks == null )
          m_Networks = new MDBNetworks( m_Application );

        return m_Networks;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBClassNetworkInfos NetworkInfos
    {
      get
      {
        if ( m_NetworkInfos == null )
          m_NetworkInfos = new MDBClassNetworkInfos( m_Application );

        return m_NetworkInfos;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNetworkTypes NetworkTypes
    {
      get
      {
        if ( m_NetworkTypes == null )
          m_NetworkTypes = new MDBNetworkTypes( m_Application );

        return m_NetworkTypes;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNetworkSubTypes NetworkSubTypes
    {
      get
      {
        if ( m_NetworkSubTypes == null )
          m_NetworkSubTypes = new MDBNetworkSubTypes( m_Application );

        return m_NetworkSubTypes;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBEraclitoClasses EraclitoClasses
    {
      get
      {
        if ( m_EraclitoClasses == null )
          m_EraclitoClasses = new MDBEraclitoClasses( m_Application );

        return m_EraclitoClasses;
      }
    }
  }
}
