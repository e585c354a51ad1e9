/*
 * Represents one row of the $$Network table as an object whose property setters write each change
 * straight back to that row. Existing rows become objects through the DataRow constructor.
 * CreateNetwork inserts a new row inside a provider transaction and registers the result in the
 * application's network kit. Every setter goes through UpdateField, which finds the row by m_nID,
 * so an instance must carry its row's ID before any setter is used. The paired MapElevationType
 * and MapLengthType overloads translate between the enums and the integer codes stored in the
 * table.
 */
using System;
using System.Data;

namespace TelneVia
{
  //========================================================================================================
  public class MDBNetwork
  {
    //----------------------------------------------------------------------------------------------------
    private int m_nID;
    private string m_sName;
    private string m_sDescription;
    private DateTime m_DateOfCheck;
    private double m_dTolerance;
    private bool m_bStatus;
    private string m_sTypeID;
    private ENetworkElevationType m_eElevationType;
    private ENetworkLengthType m_eLengthType;
    /// <summary>
    /// Owning application; it gives access to the database provider and to the NetworkKit
    /// collections used by NetworkType and NetworkInfos.
    /// </summary>
    private MDBApplication m_Application;
 
    //----------------------------------------------------------------------------------------------------
    public MDBNetwork( MDBApplication a_Application )
    {
      m_Application = a_Application;
    }
    //----------------------------------------------------------------------------------------------------
    internal MDBNetwork( MDBApplication a_Application, DataRow a_Row ) : this( a_Application )
    {
      // Any failure while reading the row, such as a missing column or a value of the wrong type,
      // is rethrown as an MDBException that wraps the original.
      try
      {
        m_nID = Convert.ToInt32( a_Row["ID"].ToString() );
        m_sName = a_Row["Name"].ToString();
        m_sDescription = a_Row["Description"].ToString();
        // These casts unbox directly, so DataCheck must hold a DateTime and Tolerance a double; a
        // DBNull or a differently typed number throws InvalidCastException, which the catch below
        // wraps.
        m_DateOfCheck = (DateTime)a_Row["DataCheck"];
        m_dTolerance = (double)a_Row["Tolerance"];
        m_bStatus = MDBUtilities.ToBool( a_Row["Status"] );
        m_sTypeID = a_Row["TYPE"].ToString();
        // ELEVATION_TYPE is unboxed to int without a DBNull check, so a null there makes the load
        // fail. LENGTH_TYPE goes through the object overload, which reads DBNull as Database.
        m_eElevationType = MapElevationType( (int)a_Row["ELEVATION_TYPE"] );
        m_eLengthType = MapLengthType( a_Row["LENGTH_TYPE"] );
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( this, "network loading error", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( this, "network loading error", E );
      }
    }
    //----------------------------------------------------------------------------------------------------
    static public MDBNetwork CreateNetwork( MDBApplication  a_Application, string a_sName, string a_sDescription, double a_dTolerance,
                                            MDBNetworkType  a_Type, ENetworkElevationType a_eElevationType, ENetworkLengthType a_eLengthType )
    {
      DbBaseProvider Provider = a_Application.DbProvider;

      try
      {
        MDBMap Map;
        DateTime DateOfCheck;
        string SQLComm;
        MDBNetwork Network;

        // All writes below share one transaction; both catch blocks roll it back on any exception
        // and rethrow it as an MDBException.
        Provider.BeginTransaction();

        Map = new MDBMap();
        Map.Add( "Name",        a_sName );
        Map.Add( "Description", a_sDescription );
        // The timestamp is taken once, so the stored DataCheck and the in-memory DateOfCheck hold
        // the same value.
        DateOfCheck = DateTime.Now;
        Map.Add( "DataCheck",   DateOfCheck );
        Map.Add( "Tolerance",   a_dTolerance );
        // A new network starts with Status false, both in the row and in the returned object.
        Map.Add( "Status",      false );
        Map.Add( "TYPE",        a_Type.ID );
        Map.Add( "ELEVATION_TYPE",  MapElevationType( a_eElevationType ) );
        Map.Add( "LENGTH_TYPE", MapLengthType( a_eLengthType ) );

        Provider.ExecuteInsert( "$$Network", Map );

        Network  = new MDBNetwork( a_Application );

        // The new row's ID is read back as the largest ID in $$Network. The query runs before
        // commit, inside the same transaction as the insert, and both names pass through
        // ValidateName before being placed in the SQL text.
        SQLComm = string.Format( "select max({0}) from {1}", a_Application.DbProvider.ValidateName( "ID" ), a_Application.DbProvider.ValidateName( "$$Network" ) );
        Network.m_nID = Convert.ToInt32( Provider.ExecuteScalar( SQLComm ) );

        // Applico le modifiche in memoria alla classe appena creata...
        Network.m_sName        = a_sName;
        Network.m_sDescription = a_sDescription;
        Network.m_DateOfCheck  = DateOfCheck;
        Network.m_dTolerance   = a_dTolerance;
        Network.m_bStatus      = false;
        Network.m_sTypeID      = a_Type.ID;
        Network.m_eElevationType = a_eElevationType;
        Network.m_eLengthType  = a_eLengthType;

        // The object is added to the kit's cached network list before commit; reading Networks
        // here loads that list from the database if it was not loaded yet.
        a_Application.NetworkKit.Networks.Add( Network );

        Provider.CommitTransaction();

        return Network;
      }
      catch( MDBException MDBE )
      {
        Provider.RollbackTransaction();
        throw new MDBException( "[MDBNetwork]: can't create new network", MDBE );
      }
      catch( Exception E )
      {
        Provider.RollbackTransaction();
        throw new MDBException( "[MDBNetwork]: can't create new network", E );
      }
    }
    //----------------------------------------------------------------------------------------------------
    private void UpdateField( string a_sField, object a_Value )
    {
      // Writes one column of this network's row, chosen by a WHERE clause on ID; for example, with
      // m_nID 7 the filter is the validated ID name equal to the validated value 7. Errors are
      // wrapped with the field name in the message, so the failing column can be identified.
      try
      {
        string StrWhere = string.Format( "{0}={1}", m_Application.DbProvider.ValidateName( "ID" ), m_Application.DbProvider.ValidateValue( m_nID ) );

        m_Application.DbProvider.UpdateField( "$$Network", a_sField, a_Value, StrWhere );
      }
      catch( MDBException MDBE )
      {
        throw new MDBException( "[MDBNetwork]: can't update field [" + a_sField + "]", MDBE );
      }
      catch( Exception E )
      {
        throw new MDBException( "[MDBNetwork]: can't update field [" + a_sField + "]", E );
      }
    }
    //----------------------------------------------------------------------------------------------------
    private static ENetworkElevationType MapElevationType( int a_nType )
    {
      // Only 0 maps to Database; any other stored code, such as 1 or 2, is read as Geometry.
      if ( a_nType == 0 )
        return ENetworkElevationType.Database;

      return ENetworkElevationType.Geometry;
    }
    //----------------------------------------------------------------------------------------------------
    private static int MapElevationType( ENetworkElevationType a_eType )
    {
      // Inverse of the int overload: Database is stored as 0 and Geometry as 1, so a stored code
      // of 2 is written back as 1 if the type is saved again.
      if ( a_eType == ENetworkElevationType.Database )
        return 0;

      return 1;
    }
    //----------------------------------------------------------------------------------------------------
    private static ENetworkLengthType MapLengthType( object a_Type )
    {
      // A null LENGTH_TYPE is accepted and read as Database; a non-null value must be a boxed int,
      // or the cast throws.
      if ( a_Type is DBNull )
        return ENetworkLengthType.Database;
      
      if ( (int)a_Type == 0 )
        return ENetworkLengthType.Database;

      return ENetworkLengthType.Geometry;
    }
    //----------------------------------------------------------------------------------------------------
    private static int MapLengthType( ENetworkLengthType a_eType )
    {
      // Database is stored as 0 and every other value as 1, the same codes the elevation type
      // uses.
      if ( a_eType == ENetworkLengthType.Database )
        return 0;

      return 1;
    }
    //----------------------------------------------------------------------------------------------------
    public MDBApplication Applicaion
    {
      get { return m_Application; }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBClassNetworkInfo CreateClassNetworkInfo( MDBClass a_Class, ENetworkType a_eNetworkType )
    {
      // The class must not be null; building the info itself is delegated to
      // MDBClassNetworkInfo.CreateNetworkInfo, with this network as owner.
      if ( a_Class == null )
        throw new MDBException( this, "MDBClass for MDBClassNetworkInfo can't be 'null'" );

      return MDBClassNetworkInfo.CreateNetworkInfo( m_Application, this, a_Class, a_eNetworkType );
    }
    //----------------------------------------------------------------------------------------------------
    public int ID
    {
      get { return m_nID; }
    }
    //----------------------------------------------------------------------------------------------------
    public string Name
    {
      get { return m_sName; }
      set 
      {
        // Null and empty names are refused, and a name equal to the current one returns without
        // touching the database.
        if ( string.IsNullOrEmpty(value) ) 
          throw new MDBException( this, "the name can't be empty");

        if ( m_sName == value )
          return;

        // The database is written before the field, so if UpdateField throws, the in-memory value
        // keeps its old content; the other setters follow the same order.
        UpdateField( "Name", value );
        m_sName = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public string Description
    {
      get { return m_sDescription; }
      set
      {
        // Unlike Name, Description accepts null or empty values.
        if ( m_sDescription == value )
          return;

        UpdateField( "Description", value );
        m_sDescription = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public DateTime DateOfCheck
    {
      get { return m_DateOfCheck; }
      set 
      {
        if ( m_DateOfCheck == value )
          return;

        // This property is stored in the DataCheck column.
        UpdateField( "DataCheck", value );
        m_DateOfCheck = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public double Tolerance
    {
      get { return m_dTolerance; }
      set 
      {
        // The comparison is an exact double comparison, so any difference, however small, causes a
        // database write.
        if ( m_dTolerance == value )
          return;

        UpdateField( "Tolerance", value );
        m_dTolerance = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public bool Status
    {
      get { return m_bStatus; }
      set 
      {
        if ( m_bStatus == value )
          return;

        UpdateField( "Status", value );
        m_bStatus = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBNetworkType NetworkType
    {
      // The type is not cached; each read looks it up by the stored ID in the kit's NetworkTypes
      // collection.
      get { return m_Application.NetworkKit.NetworkTypes.GetItemById( m_sTypeID ); }
      set 
      {
        if ( value == null )
          throw new MDBException( "[MDBNetwork]: network type can't be empty" );

        string sTypeID = value.ID;

        // Types are compared by ID, so assigning a different MDBNetworkType object with the same
        // ID writes nothing.
        if ( m_sTypeID == sTypeID )
          return;

        UpdateField( "TYPE", sTypeID );
        m_sTypeID = sTypeID;
      }
    }
   //----------------------------------------------------------------------------------------------------
    public ENetworkElevationType ElevationType
    {
      get { return m_eElevationType; }
      set 
      {
        if ( m_eElevationType == value )
          return;

        // The type is stored as its integer code; for example, Geometry is written as 1.
        UpdateField( "ELEVATION_TYPE", MapElevationType( value ) );
        m_eElevationType = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public ENetworkLengthType LendthType
    {
      get { return m_eLengthType; }
      set
      {
        if ( m_eLengthType == value )
          return;

        // The length type is stored as its integer code, as MapLengthType gives it: Database as 0,
        // Geometry as 1.
        UpdateField( "LENGTH_TYPE", MapLengthType( value ) );
        m_eLengthType = value;
      }
    }
    //----------------------------------------------------------------------------------------------------
    public MDBClassNetworkInfos NetworkInfos
    {
      get
      {
        // Each read builds a new collection by filtering the application-wide list on this
        // network's ID, so adding or removing items in the returned collection does not change the
        // kit's list.
        MDBClassNetworkInfos NetworkInfos = new MDBClassNetworkInfos();

        foreach( MDBClassNetworkInfo NetworkInfo in m_Application.NetworkKit.NetworkInfos )
        {
          if ( NetworkInfo.Network.ID == m_nID )
            NetworkInfos.Add( NetworkInfo );
        }

        return NetworkInfos;
      }
    }
  }
}
