using System;

namespace TelneVia.DBClasses.lc
{
	[MDB_DBClass_Def(TableName = "LC_License", KeyFieldName = "LicenseID")]
	public class LC_License : MDB_DBClass
	{
		[MDB_DBColumn()]
		public Int32 LicenseID { get; set; }
		[MDB_DBColumn()]
		public Int32 CustomerID { get; set; }
		[MDB_DBColumn()]
		public Int32 ProductID { get; set; }
		[MDB_DBColumn()]
		public Int32? LicenseTypeID { get; set; }
		public LC_License() { this.Initialize(this); }
		public LC_License(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
	}

	[MDB_DBClass_Def(TableName = "LC_Product", KeyFieldName = "ProductID")]
	public class LC_Product : MDB_DBClass
	{
		[MDB_DBColumn()]
		public Int32 ProductID { get; set; }
		[MDB_DBColumn(Size = 255)]
		public String ProductName { get; set; }
		[MDB_DBColumn(Size = 255)]
		public String PublicName { get; set; }
		[MDB_DBColumn(Size = 50)]
		public String Version { get; set; }
		[MDB_DBColumn()]
		public Int32? ProductType { get; set; }
		[MDB_DBColumn()]
		public Int32 ProductVersionType { get; set; }
		public LC_Product() { this.Initialize(this); }
		public LC_Product(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }

		/// <summary>
		/// Carica il prodotto dal nome e dalla versione (prodotti con ProductVersionType = 1).
		/// </summary>
		public void LoadFromNameAndVersion(string p_name, string p_version)
		{
			this.Load_FromDBFilter(string.Format("ProductName = {0} AND Version = {1}", Vv(p_name), Vv(p_version)), null);
		}

		/// <summary>
		/// Carica il prodotto dal nome e da una sua release (prodotti con ProductVersionType = 2).
		/// </summary>
		public void LoadFromNameAndRelease(string p_name, string p_release)
		{
			this.Load_FromDBFilter(string.Format("ProductName = {0} AND ProductID IN (SELECT ProductID FROM LC_Release WHERE Release = {1})", Vv(p_name), Vv(p_release)), null);
		}
	}

	[MDB_DBClass_Def(TableName = "LC_Release", KeyFieldName = "ReleaseID")]
	public class LC_Release : MDB_DBClass
	{
		[MDB_DBColumn()]
		public Int32 ReleaseID { get; set; }
		[MDB_DBColumn()]
		public Int32 ProductID { get; set; }
		[MDB_DBColumn(Size = 50)]
		public String Release { get; set; }
		[MDB_DBColumn(Size = 255)]
		public String Description { get; set; }
		[MDB_DBColumn()]
		public DateTime? ReleaseDate { get; set; }
		[MDB_DBColumn()]
		public Int32? ReleaseTypeID { get; set; }
		public LC_Release() { this.Initialize(this); }
		public LC_Release(MDBApplication p_Application) : base(p_Application) { this.Initialize(this); }
	}
}
