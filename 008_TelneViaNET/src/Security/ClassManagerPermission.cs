/*
 * Defines plain data shapes about permissions on tables and their fields, with no behaviour of
 * their own. CMP_Class_Res holds one field-level row with view and edit states and ordering
 * values, and CMP_Table_Res holds one table-level row with create and delete states and an SQL
 * filter. ClassManagerPermission_Res groups a table's states with a list of per-field
 * ClassManagerPermission_subElm entries. ClassManagerPermission_Req carries service names and
 * group ids, and ClassManagerPermissionSet_Req carries id and state pairs, one list per right plus
 * SQL filter texts, for a set of groups.
 */
using Dapper;
using System.Collections.Generic;
using TelneVia;

namespace TelneVia.DBClasses.security
{
    public class CMP_Class_Res
    {
        public string table_description { get; set; }
        public string table_name { get; set; }
        public string table_id { get; set; }
        public string groupname { get; set; }
        public string cod_elemento { get; set; }
        public string colname { get; set; }
        public string groupid { get; set; }
        public string nome_gruppo { get; set; }
        public int ordine_gruppo { get; set; }
        public int ordine_campo { get; set; }
        public string colid { get; set; }
        public ESecurityState AllowToView { get; set; }
        public ESecurityState AllowToEdit { get; set; }


    }
    public class CMP_Table_Res
    {
        public string table_description { get; set; }
        public string table_name { get; set; }
        public string table_id { get; set; }
        public string groupname { get; set; }
        public string groupid { get; set; }
        public string cod_elemento { get; set; }
        public string sqlfilter { get; set; }
        public ESecurityState AllowToCreate { get; set; }
        public ESecurityState AllowToDelete { get; set; }

    }

    public class ClassManagerPermission_Res
    {
        public string table_description { get; set; }
        public string table_name { get; set; }
        public string table_id { get; set; }
        public string sqlfilter { get; set; }
        public ESecurityState AllowToCreate { get; set; }
        public ESecurityState AllowToDelete { get; set; }
        public ESecurityState MainAllowToView { get; set; }
        public ESecurityState MainAllowToEdit { get; set; }
        /// <summary>
        /// A public field, not a property, that starts as an empty list, so entries can be added to
        /// a new instance without creating the list first.
        /// </summary>
        public List<ClassManagerPermission_subElm> l_lst_elem = new List<ClassManagerPermission_subElm>();

    }

    public class ClassManagerPermission_subElm
    {
        public string field_name { get; set; }
        public ESecurityState AllowToView { get; set; }
        public ESecurityState AllowToEdit { get; set; }
        public string field_id { get; set; }
        public string nome_gruppo { get; set; }
    }

    public class ClassManagerPermission_Req
    {
        /// <summary>
        /// Both arrays are auto-properties with no initializer, so they are null on a new instance
        /// unless assigned.
        /// </summary>
        public string [] service { get; set; }  

        public int[] id_groups { get; set; }
    }
    public class ClassManagerPermissionSet_Req
    {
        /// <summary>
        /// Each list pairs a string id with one state or filter text. None has an initializer, so
        /// code reading a request must allow for a null list.
        /// </summary>
        public List<objAllowToCreate> lst_AllowToCreate { get; set; }
        public List<objAllowToEdit> lst_AllowToEdit { get; set; }
        public List<objAllowToDelete> lst_AllowToDelete { get; set; }
        public List<objAllowToView> lst_AllowToView { get; set; }
        public List<objSqlFilter> lst_FilterSql { get; set; }

        public int[] lst_groups { get; set; }


    }

    public class objAllowToCreate
    {
        public string id { set; get; }
        public ESecurityState AllowToCreate { set; get; }


    }
    public class objAllowToDelete
    {
        public string id { set; get; }
        public ESecurityState AllowToDelete { set; get; }


    }
    public class objAllowToView
    {
        public string id { set; get; }
        public ESecurityState AllowToView { set; get; }


    }
    public class objAllowToEdit
    {
        public string id { set; get; }
        public ESecurityState AllowToEdit { set; get; }


    }
    /// <summary>
    /// The only obj class whose second value is text, textFiltro, rather than an ESecurityState.
    /// </summary>
    public class objSqlFilter
    {
        
        public string id { set; get; }
        public string textFiltro { set; get; }


    }
}
