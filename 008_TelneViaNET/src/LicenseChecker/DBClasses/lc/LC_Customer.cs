/*
 * Maps an LC_Customer row keyed by CustomerID and adds queries built on it. LoadFromLogin fills
 * the instance from the row matching a username and password, and the other methods use this
 * CustomerID to list licenses and currently active releases. GetLicenza and GetRelease each take
 * one item from a list method but differ when nothing matches: GetLicenza returns a new empty
 * LC_License, while GetRelease returns null.
 */
using TelneVia;
using System;
using System.Linq;
using System.Text;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Customer", KeyFieldName = "CustomerID")]
    public class LC_Customer : MDB_DBClass
    {
        [MDB_DBColumn()]
        public Int32 CustomerID { get; set; }
        [MDB_DBColumn(Size = 255)]
        public String Username { get; set; }
        [MDB_DBColumn(Size = 255)]
        public String Password { get; set; }
        [MDB_DBColumn(Size = 8)]
        public String ID_Cliente { get; set; }
        [MDB_DBColumn()]
        public Int32? IdCADPak { get; set; }
        [MDB_DBColumn()]
        public String COMMENTI { get; set; }
        [MDB_DBColumn()]
        public DateTime? DataUltimoContatto { get; set; }
        [MDB_DBColumn(Size = 2)]
        public String CodRivenditore { get; set; }
        [MDB_DBColumn()]
        public Int32? Rivenditore { get; set; }
        [MDB_DBColumn()]
        public Int32? ConteggioLicenze { get; set; }
        [MDB_DBColumn()]
        public Int32? ConteggioLicRiv { get; set; }
        [MDB_DBColumn()]
        public Int32? NDoc { get; set; }
        [MDB_DBColumn()]
        public Int32? NumNote { get; set; }
        [MDB_DBColumn()]
        public Int32? StatoCliente { get; set; }
        public LC_Customer() { this.Initialize(this); }
        public LC_Customer(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }

        /// <summary>
        /// Effettua il  login dell'utente.
        /// </summary>
        /// <param name="p_username"></param>
        /// <param name="p_password"></param>
        public void LoadFromLogin(string p_username, string p_password)
        {
            // Both values pass through Vv before they go into a single AND filter; null is passed
            // as the second argument of Load_FromDBFilter.
            this.Load_FromDBFilter(string.Format("Username = {0} AND Password = {1}", Vv(p_username), Vv(p_password)), null);
        }

        /// <summary>
        /// Restituisce l'elenco delle licenze attributite al cliente
        /// </summary>
        /// <param name="p_product">Specifica un prodotto specifico. Se nullo, ricerca per tutti i prodotti.</param>
        /// <returns></returns>
        public MDB_DBClassList<LC_License> GetLicenze(LC_Product p_product, int? p_LicenseTypeID)
        {
            // The join with lc_product adds its FileName column to each license row; with both
            // arguments null, the list holds every license of this customer.
            string query = "select lc_license.*,lc_product.FileName from lc_license join lc_product on lc_product.ProductID = lc_license.ProductID where CustomerID = " + this.Vv(this.CustomerID);
            // Filters are appended only when given. For example, ProductID 5 and LicenseTypeID 2
            // end the query with " and lc_license.ProductID = " and " and lc_license.LicenseTypeID
            // = ", followed by the Vv form of 5 and of 2.
            if (p_product != null)
            {
                query = query + string.Format(" and lc_license.ProductID = {0}", this.Vv(p_product.ProductID));
            }
            if (p_LicenseTypeID != null)
            {
                query = query + string.Format(" and lc_license.LicenseTypeID = {0}", this.Vv(p_LicenseTypeID));
            }

            MDB_DBClassList<LC_License> lst = new MDB_DBClassList<LC_License>(base.MDBApp);
            lst.Load_FromQuery(query);

            return lst;
        }
        public LC_License GetLicenza(LC_Product p_product, int? p_LicenseTypeID)
        {
            var lst = this.GetLicenze(p_product, p_LicenseTypeID);
            // The query has no ORDER BY, so when several rows match, the one taken first is not
            // fixed. When none match, a new LC_License bound to the same application is returned
            // instead of null.
            if (lst.Count<=0)
            {
                return new LC_License(base.MDBApp);
            }
            return lst.First();
        }

        /// <summary>
        /// Restituisce il singolo riferimento a un Release specifico per l'utente corrente.
        /// </summary>
        /// <param name="p_ReleaseID">Riferimento alla release LC_Release.ReleaseID</param>
        /// <returns></returns>
        public LC_Release GetRelease(int? p_ReleaseID)
        {
            // Only the release filter is used, so the result is null when that release is not
            // active now for this customer.
            return this.GetReleases(p_ReleaseID, null, null).FirstOrDefault();
        }

        /// <summary>
        /// Restituisce l'elenco delle release attive alla data corrente per l'utente corrente.
        /// </summary>
        /// <param name="p_ReleaseID">Riferimento alla release LC_Release.ReleaseID</param>
        /// <returns></returns>
        public MDB_DBClassList<LC_Release> GetReleases(int? p_ReleaseID, int? p_ProductType, int? p_ProductID)
        {
            var rv = new MDB_DBClassList<LC_Release>(base.MDBApp);
            var sb = new StringBuilder();

            // A link row counts as active when DataInizio and DataFine are each null or on the
            // right side of the database's current time, with both bounds inclusive. {0} fills
            // both checks with that one value, so a DataFine equal to now still matches.
            sb.AppendFormat(@"SELECT r.ReleaseID, r.ProductID, r.Release, r.Description, r.ReleaseDate, 
							lr.DataFine, rt.Description AS Type, lr.id as LicenseReleaseId
							FROM LC_License_Releases AS lr
							JOIN LC_Release AS r ON r.ReleaseID = lr.ReleaseID
							JOIN LC_Product AS p ON r.ProductID = p.ProductID
							JOIN LC_License AS l ON lr.LicenseID = l.LicenseID
							JOIN LC_ReleaseTypes AS rt ON r.ReleaseTypeID = rt.ReleaseTypeID
							WHERE (lr.DataInizio IS NULL OR lr.DataInizio <= {0})
							AND (lr.DataFine IS NULL OR lr.DataFine >= {0})
							AND l.CustomerID = {1} ", MDBApp.Vv(MDBApp.db.Now), this.CustomerID);

            // Every clause starts with AND and ends with a space, so any mix of the three filters
            // joins onto the base text in order.
            if (p_ReleaseID != null)
            {
                sb.AppendFormat("AND r.ReleaseID = {0} ", p_ReleaseID.Value);
            }
            if (p_ProductType != null)
            {
                sb.AppendFormat("AND p.ProductType = {0} ", p_ProductType.Value);
            }
            if (p_ProductID != null)
            {
                sb.AppendFormat("AND r.ProductID = {0} ", p_ProductID.Value);
            }

            rv.Load_FromQuery(sb.ToString());
            return rv;
        }
    }
}
