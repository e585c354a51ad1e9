using System;
using System.Data;

namespace TelneVia
{
	/// <summary>
    /// Summary description for EVTAFENClassNetworkInfos.
    /// </summary>
	public class EVTAFENClassNetworkInfos : MDBCollection<EVTAFENClassNetworkInfo>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="EVTAFENClassNetworkInfos" /> class.
        /// </summary>
		internal EVTAFENClassNetworkInfos()
		{
		}

		public EVTAFENClassNetworkInfos(EVTAFENApplication a_Application)
		{
			EVTAFENTable l_DataTable = a_Application.GetTable("$$NetworkClasses",false);
            // The table is filled first so that Rows holds every network class record.
            l_DataTable.Fill();
			foreach (DataRow l_Row in l_DataTable.Rows)
			{
				Add(new EVTAFENClassNetworkInfo(a_Application, l_Row));
			}
		}
		
		/// <summary>
		/// Gets the <see cref="EVTAFENClassNetworkInfo" /> with the specified a_s indexing property.
		/// </summary>
		protected new EVTAFENClassNetworkInfo this[string a_sIndexingProperty]
		{
			get
			{
				throw new Exception("Method is not implemented.");
			}
		}

		/// <summary>
		/// Gets the <see cref="EVTAFENClassNetworkInfo" /> with the specified a_n network ID.
		/// </summary>
		public EVTAFENClassNetworkInfo this[int a_nNetworkID, string a_sClassCode]
		{
			get
			{
				// Builds the same "networkID_classCode" key as GetIndexingProperty, for example
				// network 5 gives "5_code".
				return base[a_nNetworkID.ToString() + "_" + a_sClassCode];
			}
		}



		/// <summary>
		/// Gets the indexing property.
		/// </summary>
		/// <param name="a_Info">A_ info.</param>
		/// <returns></returns>
		protected override string GetIndexingProperty(EVTAFENClassNetworkInfo a_Info)
		{
			// Resolves Network and Class through the application, so an info whose network or
			// class cannot be found cannot be indexed.
			return a_Info.Network.ID.ToString() + "_" + a_Info.Class.Code;
		}
	}
}
