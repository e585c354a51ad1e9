/*
 * Maps document records and document-category authority records onto database tables through
 * attribute-declared columns, and builds an in-memory set of per-group, per-category permissions.
 * MDBDocumentAuthorities loads categories, stored authority rows and groups. For categories with
 * gestione_auth true it wraps the stored rows; otherwise it builds a full-permission entry for
 * every group. MDBDocumentAuthority turns a numeric PERMISSION_ID into View and Edit states, and
 * its setters write a recomputed code back to the table before re-mapping it locally.
 * CreateAuthority inserts a view-only row, reads its ID back, and registers the new object in the
 * application's document catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TelneVia
{
    //----------------------------------------------------------------------
    #region MDB_Documents

    [MDB_DBClass_Def( TableName = "$$DOCCAT_DOCUMENTS", KeyFieldName = "ID" )]
    public class MDB_Documents : MDB_DBClass
    {
        /// <summary>
        /// ID is the key field named in the class attribute's KeyFieldName.
        /// </summary>
        [MDB_DBColumn()]
        public int ID { get; set; }

        [MDB_DBColumn()]
        public string DOC_KEY { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public bool SHARED_FILE { get; set; }

        [MDB_DBColumn( Size = 50 )]
        public bool NETWORK_FILE { get; set; }

        [MDB_DBColumn( Size = 3 )]
        public int ALIAS_ID { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string ORIGINAL_PATH { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string ORIGINAL_NAME { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string STORED_NAME { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public int TYPE_ID { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string DESCRIPTION { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string NOTES { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public int CREATOR_ID { get; set; }

        /// <summary>
        /// CREATION_TIME and MODIFICATION_TIME hold Unix timestamps computed from UTC time in
        /// BeforeSaveActions.
        /// </summary>
        [MDB_DBColumn( Size = 255 )]
        public long CREATION_TIME { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public int MODIFIER_ID { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public long MODIFICATION_TIME { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public int SYNCRONIZER_ID { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public long SYNCRONIZATION_TIME { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public bool? internal_use { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string table_name { get; set; }

        [MDB_DBColumn( Size = 255 )]
        public string key_value { get; set; }

        /// <summary>
        /// creator_name, categories and categories_ids carry no MDB_DBColumn attribute, so they are
        /// not declared as table columns here, unlike the properties above.
        /// </summary>
        public string creator_name { get; set; }
        public string categories { get; set; }

        public List<int> categories_ids
        {
            get; set;
        }

        //-------------------------------------------
        public MDB_Documents()
        {
            // Both constructors run Initialize on the new instance; the second also hands the
            // application to the base class first.
            Initialize( this );
        }
        //-------------------------------------------
        public MDB_Documents( MDBApplication p_Application )
            : base ( p_Application )
        {
            Initialize( this );
        }

        //-------------------------------------------
        public override void BeforeSaveActions()
        {
            // Only one timestamp is stamped per save: an existing record gets MODIFICATION_TIME, a
            // new one gets CREATION_TIME, so a freshly inserted record keeps MODIFICATION_TIME at
            // whatever it already held.
            if( ExistInDB == true )
                MODIFICATION_TIME = TelneVia.MDBExtensions.ToUnixTimeStemp( DateTime.Now.ToUniversalTime() );
            else
                CREATION_TIME = TelneVia.MDBExtensions.ToUnixTimeStemp( DateTime.Now.ToUniversalTime() );
        }
    }

    #endregion

    #region MDBDocumentAuthority

    public class MDBDocumentAuthorities : MDBCollection<MDBDocumentAuthority>
    {
        /// <summary>
        /// Leaves the collection empty; only the public constructor fills it from the database.
        /// </summary>
        internal MDBDocumentAuthorities()
        {
        }
        //---------------------------------------------
        public MDBDocumentAuthorities( MDBApplication a_Application )
            : base()
        {
            try
            {
                MDB_DBClassList<MDB_DocumentCategory> l_db_categories = new MDB_DBClassList<MDB_DocumentCategory>( a_Application );
                // Only ID and gestione_auth are requested for categories, and only ID for groups,
                // because nothing else is read from them below.
                l_db_categories.Load_FromDB( new Load_FromDB_Params { Campi = "ID,gestione_auth" } );
                MDB_DBClassList<MDB_DocumentCategoryAuthority> l_db_catAuth = new MDB_DBClassList<MDB_DocumentCategoryAuthority>( a_Application );
                l_db_catAuth.Load_FromDB();
                MDB_DBClassList<MDB_Group> l_groups = new MDB_DBClassList<MDB_Group>( a_Application );
                l_groups.Load_FromDB( new Load_FromDB_Params { Campi = "ID" } );

                foreach( MDB_DocumentCategory l_category in l_db_categories )
                {
                    if( l_category.gestione_auth == true )
                    {
                        // Stored rows are matched to the category by CATEGORY_ID; a managed
                        // category with no stored rows contributes no entries at all.
                        foreach( MDB_DocumentCategoryAuthority l_cat_aut in l_db_catAuth.Where( p => p.CATEGORY_ID == l_category.ID ) )
                        {
                            this.AddNoCheck( new MDBDocumentAuthority( a_Application, l_cat_aut ) );
                        }
                    }
                    else
                    {
                        foreach( MDB_Group l_group in l_groups )
                        {
                            // For an unmanaged category each group gets a built entry with
                            // PERMISSION_ID 2, which MapPermission turns into view and edit both
                            // Allowed, marked with id -1.
                            MDB_DocumentCategoryAuthority l_cat_aut = new MDB_DocumentCategoryAuthority( a_Application )
                            {
                                id = -1,
                                CATEGORY_ID = l_category.ID,
                                GROUP_ID = l_group.ID,
                                PERMISSION_ID = 2,
                            };
                            this.AddNoCheck( new MDBDocumentAuthority( a_Application, l_cat_aut ) );
                        }
                    }
                }
            }
            catch( MDBException e )
            {
                throw new MDBException( "[MDBDocumentAuthorities]: records reading error", e );
            }
            catch( Exception e )
            {
                throw new MDBException( "[MDBDocumentAuthorities]: records reading error", e );
            }
        }
        //---------------------------------------------
        protected override string GetIndexingProperty( MDBDocumentAuthority a_Element )
        {
            // Elements are indexed by their record ID converted to a string.
            return a_Element.ID.ToString();
        }
        //---------------------------------------------
        protected MDBDocumentAuthority this[ string a_sIndexingProperty ]
        {
            get
            {
                throw new Exception( "Method is not implemented." );
            }
        }
        //---------------------------------------------
        public MDBDocumentAuthority this[ MDBUserGroup a_UserGroup, MDBDocumentCategory a_Category ]
        {
            get
            {
                {
                    // Both arguments are checked for null before their IDs are passed to the
                    // integer indexer.
                    if( a_UserGroup == null )
                    {
                        throw new MDBException( this, "user group can't be 'null'" );
                    }
                    if( a_Category == null )
                    {
                        throw new MDBException( this, "document category can't be 'null'" );
                    }
                    return this[ a_UserGroup.ID, a_Category.ID ];
                }
            }
        }
        //---------------------------------------------
        public MDBDocumentAuthority this[ int a_UserGroupID, int a_CategoryID ]
        {
            get
            {
                // Linear scan that returns the first entry whose group and category IDs both
                // match, or null when none does; each check resolves UserGroup and Category
                // through the application.
                foreach( MDBDocumentAuthority l_da in this )
                {
                    if( l_da.UserGroup.ID == a_UserGroupID && l_da.Category.ID == a_CategoryID )
                    {
                        return l_da;
                    }
                }
                return null;
            }
        }
    }    
    //----------------------------------------------------------------------
    public class MDBDocumentAuthority
    {
        /// <summary>
        /// The ID starts at 0 and both states start Undefined until a permission code is mapped or
        /// set directly.
        /// </summary>
        MDBApplication m_Application;
        internal int m_nID = 0;
        int m_nUserGroupID = 0;
        int m_nCategoryID = 0;
        ESecurityState m_eAllowToView = ESecurityState.Undefined;
        ESecurityState m_eAllowToEdit = ESecurityState.Undefined;
        //----------------------------------------------------------------------
        public MDBDocumentAuthority( MDBApplication a_Application )
        {
            m_Application = a_Application;
        }
        //----------------------------------------------------------------------
        internal MDBDocumentAuthority( MDBApplication a_Application, DataRow a_Row )
            : this( a_Application )
        {
            try
            {
                // Each value is read from the row by column name and converted through
                // MDBUtilities.ToInt.
                m_nID = MDBUtilities.ToInt( a_Row[ "ID" ] );
                m_nUserGroupID = MDBUtilities.ToInt( a_Row[ "GROUP_ID" ] );
                m_nCategoryID = MDBUtilities.ToInt( a_Row[ "CATEGORY_ID" ] );
                // A PERMISSION_ID outside 0 to 2 matches no case in MapPermission, so both states
                // stay Undefined.
                MapPermission( MDBUtilities.ToInt( a_Row[ "PERMISSION_ID" ] ) );
            }
            catch( MDBException e )
            {
                // Any read or conversion failure is rethrown as an MDBException that carries this
                // object and the inner exception.
                throw new MDBException( this, "can't load document authority", e );
            }
            catch( System.Exception e )
            {
                throw new MDBException( this, "can't load document authority", e );
            }
        }
        //----------------------------------------------------------------------
        public MDBDocumentAuthority( MDBApplication a_Application, MDB_DocumentCategoryAuthority a_obj )
            : this( a_Application, a_obj.GetDataRow() )
        { }        
        //----------------------------------------------------------------------
        public static MDBDocumentAuthority CreateAuthority( MDBApplication a_Application, int a_nUserGroupID, int a_nCategoryID, int a_nTypeID )
        {
            try
            {
                // The new row always starts with PERMISSION_ID 1, which is view-only.
                MDBMap l_Map = new MDBMap();
                l_Map.Add( "GROUP_ID", a_nUserGroupID );
                l_Map.Add( "CATEGORY_ID", a_nCategoryID );
                l_Map.Add( "PERMISSION_ID", 1 );
                a_Application.DbProvider.ExecuteInsert( "$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY", l_Map );

                // The new record's ID is looked up by the same group and category pair; for group
                // 4 and category 7 the condition becomes [GROUP_ID]=4 and [CATEGORY_ID]=7.
                string l_sSelectString = string.Format(
                    "select [ID] from [$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY] " +
                    "where [GROUP_ID]={0} and [CATEGORY_ID]={1}",
                    a_nUserGroupID, a_nCategoryID );
                object l_oRecordID = a_Application.DbProvider.ExecuteScalar( l_sSelectString );
                // A null or DBNull result aborts creation before any object is built or added to
                // the catalog.
                if( l_oRecordID == null || l_oRecordID == System.DBNull.Value )
                {
                    throw new MDBException( "[MDBDcumentAuthority]: creation authority error." );
                }

                MDBDocumentAuthority l_da = new MDBDocumentAuthority( a_Application );
                l_da.m_nCategoryID = a_nCategoryID;
                l_da.m_nUserGroupID = a_nUserGroupID;
                // The unboxing cast succeeds only if the provider returns a boxed int; any other
                // type throws InvalidCastException, which the catch below wraps.
                l_da.m_nID = ( int ) l_oRecordID;
                // The states are set directly to match code 1 instead of going through
                // MapPermission.
                l_da.m_eAllowToView = ESecurityState.Allowed;
                l_da.m_eAllowToEdit = ESecurityState.Denied;

                // The new authority is registered in the application's catalog collection before
                // it is returned.
                a_Application.DocumentCatalog.Authorities.Add( l_da );
                return l_da;
            }
            catch( MDBException e )
            {
                throw new MDBException( "[MDBDocumentAuthority]: can't create new document authority record", e );
            }
            catch( Exception e )
            {
                throw new MDBException( "[MDBDocumentAuthority]: can't create new document authority record", e );
            }
        }
        //----------------------------------------------------------------------
        public static MDBDocumentAuthority CreateAuthority( MDBApplication a_Application, MDBUserGroup a_UserGroup, MDBDocumentCategory a_Category, MDBDocumentType a_Type )
        {
            // The IDs are read outside any try block, so a null argument raises a
            // NullReferenceException that is not wrapped into an MDBException.
            return CreateAuthority( a_Application, a_UserGroup.ID, a_Category.ID, a_Type.ID );
        }
        //----------------------------------------------------------------------
        private void MapPermission( int a_nPermission )
        {
            // Codes map as follows: 0 denies view and edit, 1 allows view only, 2 allows both; any
            // other value leaves both states unchanged.
            switch( a_nPermission )
            {
                case 0:
                    m_eAllowToView = ESecurityState.Denied;
                    m_eAllowToEdit = ESecurityState.Denied;
                    break;
                case 1:
                    m_eAllowToView = ESecurityState.Allowed;
                    m_eAllowToEdit = ESecurityState.Denied;
                    break;
                case 2:
                    m_eAllowToView = ESecurityState.Allowed;
                    m_eAllowToEdit = ESecurityState.Allowed;
                    break;
            }
        }
        //----------------------------------------------------------------------
        internal int ID
        {
            get
            {
                return m_nID;
            }
        }
        //----------------------------------------------------------------------
        public ESecurityState View
        {
            get
            {
                return m_eAllowToView;
            }
            set
            {
                // Denied always yields 0 and so also clears edit; otherwise the current edit state
                // is kept: edit Denied gives 1, edit Allowed gives 2. Example: edit Allowed and
                // View set to Allowed gives code 2. If edit is Undefined, the code stays 0 even
                // when View is set to Allowed.
                int l_nPermissions = 0;
                if( value == ESecurityState.Denied )
                {
                    l_nPermissions = 0;
                }
                else if( m_eAllowToEdit == ESecurityState.Denied )
                {
                    l_nPermissions = 1;
                }
                else if( m_eAllowToEdit == ESecurityState.Allowed )
                {
                    l_nPermissions = 2;
                }

                // The database is written before the local states change, so if UpdateField
                // throws, the object keeps its previous states.
                UpdateField( "PERMISSION_ID", l_nPermissions );
                MapPermission( l_nPermissions );
            }
        }
        //----------------------------------------------------------------------
        public ESecurityState Edit
        {
            get
            {
                return m_eAllowToEdit;
            }
            set
            {
                // Only three combinations of the new edit value and the current view state have a
                // code; Edit Allowed while view is Denied or Undefined falls through to 0.
                // Example: view Allowed and Edit set to Allowed gives code 2, while Edit set to
                // Denied gives 1.
                int l_nPermissions = 0;
                if( value == ESecurityState.Denied && m_eAllowToView == ESecurityState.Denied )
                {
                    l_nPermissions = 0;
                }
                else if( value == ESecurityState.Denied && m_eAllowToView == ESecurityState.Allowed )
                {
                    l_nPermissions = 1;
                }
                else if( value == ESecurityState.Allowed && m_eAllowToView == ESecurityState.Allowed )
                {
                    l_nPermissions = 2;
                }

                // As in View, the database update comes first and MapPermission then re-derives
                // both local states from the written code.
                UpdateField( "PERMISSION_ID", l_nPermissions );
                MapPermission( l_nPermissions );
            }
        }
        //----------------------------------------------------------------------
        private void UpdateField( string a_sField, object a_Value )
        {
            try
            {
                // The row is selected by group and category ID rather than by m_nID, so every row
                // with that pair is updated; column names pass through the provider's
                // ValidateName.
                string l_sCondition = string.Format( "{0}={1} and {2}={3}",
                                                        m_Application.DbProvider.ValidateName( "GROUP_ID" ), m_nUserGroupID.ToString(),
                                                        m_Application.DbProvider.ValidateName( "CATEGORY_ID" ), m_nCategoryID.ToString() );

                m_Application.DbProvider.UpdateField( "$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY", a_sField, a_Value, l_sCondition );
            }
            catch( MDBException e )
            {
                throw new MDBException( this, "Can't update field [" + a_sField + "]", e );
            }
            catch( System.Exception e )
            {
                throw new MDBException( this, "Can't update field [" + a_sField + "]", e );
            }
        }
        //----------------------------------------------------------------------
        public MDBUserGroup UserGroup
        {
            get
            {
                // Resolved on every access from the application's security groups; nothing is
                // cached in this object.
                return m_Application.Security.UserGroups.GetItemById( m_nUserGroupID );
            }
        }
        //----------------------------------------------------------------------
        public MDBDocumentCategory Category
        {
            get
            {
                // Resolved on every access from the application's document catalog categories.
                return m_Application.DocumentCatalog.Categories.GetItemById( m_nCategoryID );
            }
        }
    }

    #endregion

    //----------------------------------------------------------------------
    #region MDB_DocumentCategoryAuthority

    /// <summary>
    /// Autorizzazioni alle categorie documentali
    /// </summary>
    [MDB_DBClass_Def( TableName = "$$DOCCAT_DOCUMENT_CATEGORIES_AUTHORITY", KeyFieldName = "ID" )]
    public class MDB_DocumentCategoryAuthority : MDB_DBClass
    {
        /// <summary>
        /// The property is named id in lower case, while the class attribute names the key field
        /// ID.
        /// </summary>
        [MDB_DBColumn()]
        public int id { get; set; }

        [MDB_DBColumn()]
        public int CATEGORY_ID { get; set; }

        [MDB_DBColumn()]
        public int GROUP_ID { get; set; }

        [MDB_DBColumn()]
        public int PERMISSION_ID { get; set; }

        //-------------------------------------------

        /// <summary>
        /// Costruisce un nuovo oggetto MDB_DocumentCategoryAuthority vuoto, 
        /// senza riferimento al database sottosante
        /// </summary>
        public MDB_DocumentCategoryAuthority()
        {
            // The parameterless constructor has no application reference; the second constructor
            // passes one to the base class before Initialize runs.
            Initialize( this );
        }
        //-------------------------------------------
        /// <summary>
        /// Costruisce un nuovo oggetto MDB_DocumentCategoryAuthority vuoto, 
        /// con riferimento MDBApplication, per recuperarne la collezione dalla Base Dati
        /// </summary>
        public MDB_DocumentCategoryAuthority( MDBApplication p_Application )
         : base( p_Application )
        {
            Initialize( this );
        }
    }

    #endregion
}
