/*
 * Looks up a customer by login, then a product by name plus exactly one of version or release,
 * then that customer's license for the product, reporting each failure as an Italian message in an
 * out parameter. GetCustomer, GetProduct and the detailed GetLicense each return null and set an
 * error text on failure. The GetLicense overload that takes Get_License_Par chains the three in
 * that order and turns the first failure into an exception. LC_Uploaded_Files is a table-mapped
 * record, and GetProductModuleID reads one module id with a hand-built SQL query.
 */
using System;
using System.Linq;
using System.Text;
using TelneVia.DBClasses.lc;
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Net.NetworkInformation;

namespace TelneVia.DBClasses.lc
{
    [MDB_DBClass_Def(TableName = "LC_Uploaded_Files")]
    public class LC_Uploaded_Files : MDB_DBClass
    {
        [MDB_DBColumn]
        public int Id { get; set; }

        [MDB_DBColumn]
        public int LicenseID { get; set; }

        [MDB_DBColumn]
        public string EnvironmentData { get; set; }

        [MDB_DBColumn]
        public string Note { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no device id.
        /// </summary>
        [MDB_DBColumn]
        public int? DeviceID { get; set; }

        [MDB_DBColumn]
        public DateTime Date { get; set; }

        /// <summary>
        /// Both constructors call Initialize on the new instance after the base constructor runs;
        /// the second one also passes the application to the base.
        /// </summary>
        public LC_Uploaded_Files() : base()
        {
            this.Initialize(this);
        }

        public LC_Uploaded_Files(MDBApplication p_Application) : base(p_Application)
        {
            this.Initialize(this);
        }
    }
}

namespace TelneVia.DBClasses.lc
{
    public static class LC_Utils
    {
        /// <summary>
        /// Loads the customer by username and password and treats a missing row as a login failure,
        /// setting p_Error and returning null; on success p_Error stays null.
        /// </summary>
        public static LC_Customer GetCustomer(MDBApplication p_App, string p_user, string p_pwd, out string p_Error)
        {
            p_Error = null;
            LC_Customer customer = new LC_Customer(p_App);
            customer.LoadFromLogin(p_user, p_pwd);

            if (!customer.ExistInDB)
            {
                p_Error = "Utente e/o password errati";
                return null;
            }
            return customer;
        }

        public static LC_Product GetProduct(MDBApplication p_App, string p_appname, string p_version, string p_release, out string p_Error)
        {
            p_Error = null;

            // Exactly one of version and release must be non-empty: both set (for example "2.0"
            // and "2.0.1") or both null or empty fails here, before any lookup.
            if (!string.IsNullOrEmpty(p_version) && !string.IsNullOrEmpty(p_release) || (string.IsNullOrEmpty(p_version) && string.IsNullOrEmpty(p_release)))
            {
                p_Error = "Impostare la versione o la release del prodotto";
                return null;
            }

            LC_Product prodotto = new LC_Product(p_App);

            // Given the check above, this branch means only the version was supplied, so the else
            // branch always has a release and an empty version.
            if (!string.IsNullOrEmpty(p_version) && string.IsNullOrEmpty(p_release))
            {
                prodotto.LoadFromNameAndVersion(p_appname, p_version);
            }
            else
            {
                prodotto.LoadFromNameAndRelease(p_appname, p_release);
            }

            if (!prodotto.ExistInDB)
            {
                p_Error = "Prodotto non abilitato a sistema";
                return null;
            }

            return prodotto;
        }

        /// <summary>
        /// Returns the license only if the customer holds one for this product and license type
        /// and, for ProductVersionType 2, the requested release is among the customer's releases.
        /// On a release mismatch with at least one enabled release, it also sets p_CustomError and
        /// sets p_release_abilitata to the release with the latest ReleaseDate; with no enabled
        /// releases only p_error is set.
        /// </summary>
        public static LC_License GetLicense(LC_Customer p_customer, LC_Product p_product, int p_LicenseTypeID, string p_release, out string p_error, out string p_CustomError, out string p_release_abilitata)
        {
            p_error = null;
            p_CustomError = null;
            p_release_abilitata = null;

            LC_License licenza = p_customer.GetLicenza(p_product, p_LicenseTypeID);

            if (!licenza.ExistInDB)
            {
                // Type 1 puts the version in the message; any other type leaves it out.
                if (p_product.ProductVersionType == 1)
                {
                    p_error = $"Prodotto {p_product.ProductName} versione {p_product.Version} non registrato per l'account richiesto";
                }
                else
                {
                    p_error = $"Prodotto {p_product.ProductName} non registrato per l'account richiesto";
                }
                return null;
            }

            if (p_product.ProductVersionType == 2)
            {
                MDB_DBClassList<LC_Release> releaseProdotto = p_customer.GetReleases(null, p_product.ProductType, p_product.ProductID);

                if (!releaseProdotto.Exists(x => x.Release == p_release))
                {
                    p_error = $"Release {p_release} del prodotto {p_product.ProductName} non abilitata per l'account richiesto";

                    if (releaseProdotto.Count() > 0)
                    {
                        LC_Release releaseAbilitata = releaseProdotto.OrderByDescending(x => x.ReleaseDate).FirstOrDefault();

                        p_CustomError = $"Versione {p_release} di {p_product.PublicName} non è abilitata per l'utente {p_customer.Username}.{Environment.NewLine}{Environment.NewLine}Clicca sul pulsante per aggiornare.";
                        p_release_abilitata = releaseAbilitata.Release;
                    }

                    return null;
                }
            }

            return licenza;
        }

        /// <summary>
        /// Runs the customer, product and license lookups in order and throws a plain Exception
        /// carrying the first error text; the custom message and enabled release from the detailed
        /// overload are discarded.
        /// </summary>
        public static LC_License GetLicense(Get_License_Par p_par)
        {
            string errore;

            LC_Customer customer = GetCustomer(p_par.MDBApp, p_par.user, p_par.pwd, out errore);
            if (customer == null)
                throw new Exception(errore);

            LC_Product product = GetProduct(p_par.MDBApp, p_par.appName, p_par.version, p_par.release, out errore);
            if (product == null)
                throw new Exception(errore);

            LC_License license = GetLicense(customer, product, p_par.licenseTypeID, p_par.release, out errore, out string customErrore, out string release);
            if (license == null)
                throw new Exception(errore);

            return license;
        }

        /// <summary>
        /// Builds a query that joins product modules to modules, filters by product id and module
        /// name, and returns the single ProductModulesID value. Only the column side of the name
        /// comparison is lowercased, and the name passes through p_app.Vv before it is inserted
        /// into the SQL.
        /// </summary>
        public static int? GetProductModuleID(MDBApplication p_app, int p_productID, string p_moduleName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select ProductModulesID ");
            sb.AppendLine("from LC_Product_Modules ");
            sb.AppendLine("join LC_Modules on LC_Product_Modules.LC_Modules_ModuleID = LC_Modules.ModuleID");
            sb.AppendFormatNewLine("where LC_Product_ProductID = {0} ", p_productID);
            sb.AppendFormatNewLine("and lower(LC_Modules.ModuleName) = {0}", p_app.Vv(p_moduleName));

            return p_app.db.GetDataSingle<int?>(sb.ToString());
        }
    }

    public class Get_License_Par
    {
        public MDBApplication MDBApp { get; set; }
        public string user { get; set; }
        public string pwd { get; set; }
        public string appName { get; set; }
        public int licenseTypeID { get; set; }

        public string version { get; set; }
        public string release { get; set; }        
    }
}
