/*
 * Keeps one row of the $$NetworkClasses table in memory, linking a class code to a network
 * together with a network type, a status flag, two elevation field names and a class ID. Existing
 * rows come in through the DataRow constructor, and new rows are inserted by CreateNetworkInfo,
 * which also adds the object to the application's NetworkKit.NetworkInfos collection. Each
 * property setter first writes the database through UpdateField and only then changes its field,
 * so if the update throws, the in-memory value stays as it was. Delete removes the row inside a
 * transaction and then drops the object from that same collection.
 */
using System;
using System.Data;

namespace TelneVia
{
	public class EVTAFENClassNetworkInfo
	{
		#region Variables
		int m_nNetworkID;
		string m_sClassCode;
		private ENetworkType m_eNetworkType;
		bool m_bStatus;
        string m_sElevationFromField;
        string m_sElevationToField;
		int m_nEraclitoClassID;
		private EVTAFENApplication m_Application;
		#endregion //variables

		/// <summary>
		/// Sets only the application. CreateNetworkInfo uses it and then fills the fields directly.
		/// </summary>
		internal EVTAFENClassNetworkInfo(EVTAFENApplication a_Application)
		{
			m_Application = a_Application;
		}
		#region Constructors

		public EVTAFENClassNetworkInfo(EVTAFENApplication a_Application, DataRow a_Row)
			: this(a_Application)
		{
			//Read internal table values
			try
			{
				// The direct casts throw on DBNull or on a column of a different type, and the
				// catches below wrap that failure. The string columns go through ToString instead,
				// so a DBNull there becomes an empty string.
				m_nNetworkID = (int)a_Row["NetworkID"];
				m_sClassCode = a_Row["CodificaElemento"].ToString();
				// An unknown code does not fail; it becomes ENetworkType.Unrecognized.
				m_eNetworkType = MapNetworkType(a_Row["Type"].ToString());
				m_bStatus = (bool)a_Row["Status"];
				m_sElevationFromField = a_Row["ElevFrom"].ToString();
				m_sElevationToField = a_Row["ElevTo"].ToString();
				m_nEraclitoClassID = (int)a_Row["EraclitoClass"];
			}
			catch(EVTAFENException exc)
			{
				throw new EVTAFENException(this, "record loading error.", exc);
			}
			catch(Exception exc)
			{
				throw new EVTAFENException(this, "record loading error.", exc);
			}
		}

		#endregion

		public static EVTAFENClassNetworkInfo CreateNetworkInfo(EVTAFENApplication a_Application, EVTAFENNetwork a_Network, EVTAFENClass a_Class, ENetworkType a_eNetworkType)
		{
			try
			{
				EVTAFENMap map = new EVTAFENMap();

				map.Add("NetworkID", a_Network.ID);
				map.Add("CodificaElemento", a_Class.Code);
				map.Add("Type", MapNetworkType(a_eNetworkType));
				map.Add("Status", false);

				// Only Pipe chooses a class ID; every other type stores 0. For example, a Pipe on
				// a network whose type ID is "02" stores 26, a Pipe on any other network stores 1,
				// and a TerminalNode stores 0.
				int l_ClassID=0;
				switch(a_eNetworkType)
				{
					case ENetworkType.Pipe:
                        if (a_Network.NetworkType.ID == "02")
							l_ClassID = 26; //default for drainage = pozzetti di ispezione
						else
							l_ClassID = 1;
						break;
				}
				map.Add("EraclitoClass", l_ClassID);
				
				// ElevFrom and ElevTo are not part of the insert map, so on the returned object
				// both elevation fields stay null.
				a_Application.DbProvider.ExecuteInsert("$$NetworkClasses", map);

                EVTAFENClassNetworkInfo l_Info = new EVTAFENClassNetworkInfo(a_Application);
                l_Info.m_nNetworkID = a_Network.ID;
                l_Info.m_sClassCode = a_Class.Code;
                l_Info.m_eNetworkType = a_eNetworkType;
				l_Info.m_bStatus = false;
				l_Info.m_nEraclitoClassID = l_ClassID;

				// The object joins the shared collection only after the insert succeeds. The
				// collection builds its key from Network.ID and Class.Code, which are looked up
				// again through the application.
				a_Application.NetworkKit.NetworkInfos.Add(l_Info);

				return l_Info;
			}
			catch (EVTAFENException exc)
			{
				throw new EVTAFENException(@"[EVTAFENClassNetworkInfo]: can't create new record.", exc);
			}
			catch(Exception exc)
			{
				throw new EVTAFENException(@"[EVTAFENClassNetworkInfo]: can't create new record.", exc);
			}
		}

        #region private methods
		/// <summary>
		/// Maps the type of the network.
		/// </summary>
		/// <param name="a_sType">A_ s type.</param>
		/// <returns></returns>
		private static ENetworkType MapNetworkType(string a_sType)
		{
			// The two overloads are inverses for the four known types. Unrecognized maps to an
			// empty string, and any unknown string maps back to Unrecognized.
			switch (a_sType)
			{
				case "R": return ENetworkType.Pipe;
				case "T": return ENetworkType.TerminalNode;
				case "P": return ENetworkType.ProgressiveNode;
				case "A": return ENetworkType.Area;
				default:
					return ENetworkType.Unrecognized;
			}
		}

		/// <summary>
		/// Maps the type of the network.
		/// </summary>
		/// <param name="a_eType">A_ e type.</param>
		/// <returns></returns>
		private static string MapNetworkType(ENetworkType a_eType)
		{
			switch (a_eType)
			{
				case ENetworkType.Pipe: return "R";
				case ENetworkType.TerminalNode: return "T";
				case ENetworkType.ProgressiveNode: return "P";
				case ENetworkType.Area: return "A";
				default: return "";
			}
		}

		/// <summary>
		/// Updates the field.
		/// </summary>
		/// <param name="a_sField">A_ s field.</param>
		/// <param name="a_Value">The a_ value.</param>
		private void UpdateField(string a_sField, object a_Value)
		{
			try
			{
				DbBaseProvider l_DbProvider = m_Application.DbProvider;

				// The row is found by the current in-memory NetworkID and class code. This is why
				// the Class and Network setters call UpdateField before they change their field:
				// the old key must still match the stored row when the update runs.
				string l_sWhere = string.Format("{0}={1} and {2}={3}",
                    l_DbProvider.ValidateName("NetworkID"), m_nNetworkID.ToString(),
					l_DbProvider.ValidateName("CodificaElemento"), l_DbProvider.ValidateValue(m_sClassCode));

				l_DbProvider.UpdateField("$$NetworkClasses", a_sField, a_Value, l_sWhere);
			}
			catch(EVTAFENException exc)
			{
				throw new EVTAFENException(this, "can't update field [" + a_sField + "].", exc);
			}
			catch(Exception exc)
			{
				throw new EVTAFENException(this, "can't update field [" + a_sField + "].", exc);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the application.
		/// </summary>
		/// <value>The application.</value>
		public EVTAFENApplication Application
		{
			get	{return m_Application;	}
		}

		public EVTAFENClass Class
		{
			get
			{
				return m_Application.GetClass(m_sClassCode);
			}
			set
			{
				if (value==null)
				{
					throw new EVTAFENException(this, "network class can't be null.");
				}
				//verify n changes
				string l_sClassCode = value.Code;
				// An unchanged value returns early, so no database write happens.
				if (m_sClassCode==l_sClassCode) return;
				//update n sql
				UpdateField("CodificaElemento", l_sClassCode);
				//update n map
				m_sClassCode=l_sClassCode;
			}	
		}
		
		public EVTAFENNetwork Network
		{
			get
			{
				return m_Application.NetworkKit.Networks.GetItemById(m_nNetworkID);
			}
			set
			{
				if (value==null)
				{
					throw new EVTAFENException(this, "[NetworkID] can't be empty.");
				}
				//verify n changes
				int l_nNetworkID = value.ID;
				if (m_nNetworkID==l_nNetworkID) return;
				//update n sql
				UpdateField("NetworkID", l_nNetworkID);
				//update n map
				m_nNetworkID=l_nNetworkID;
			}
		}
		
		public bool Status
		{
			get
			{
				return m_bStatus;
			}
			set
			{
				//verify n changes
				if (m_bStatus==value) return;
				//update n sql
				UpdateField("Status", value);
				//update n map
				m_bStatus=value;
			}
		}
		

		public ENetworkType NetworkType
		{
			get
			{
				return m_eNetworkType;
			}
			set
			{
				//verify n changes
				if (m_eNetworkType==value) return;
				//update n sql
				UpdateField("Type", MapNetworkType(value));
				//update n map
				m_eNetworkType=value;
			}
		}
		

		public EVTAFENEraclitoClass EraclitoClass
		{
			get
			{
				return this.m_Application.NetworkKit.EraclitoClasses.GetItemById(this.m_nEraclitoClassID);
			}
			set
			{
				//verify c changes
				int l_EraclitoClassID =0;
				// A null value stores 0, where the Class and Network setters throw on null
				// instead.
				if (value!=null)
				{
					l_EraclitoClassID =value.MDBClassID;
				}

				if (this.m_nEraclitoClassID==l_EraclitoClassID) 
					return;

				//update c sql
				UpdateField("EraclitoClass", l_EraclitoClassID);
				//update c map
				this.m_nEraclitoClassID=l_EraclitoClassID;
			}
		}
				
		public string ElevationToField
		{
			set
			{
				//verify n changes
				if (m_sElevationToField==value) return;
				//update field to network Info table
				UpdateField("ElevTo", value);
				//update n map
				m_sElevationToField=value;
			}
            get
            {
                return m_sElevationToField;
            }
        }
		
		public string ElevationFromField
		{
			set
			{
				//verify n changes
				if (m_sElevationFromField==value) return;
				//update field to network Info table
				UpdateField("ElevFrom", value);
				//update n map
				m_sElevationFromField=value;
			}
            get
            {
                return m_sElevationFromField;
            }
        }
		#region public methods
		/// <summary>
		/// Deletes this instance.
		/// </summary>
		public void Delete()
		{
			//get database provider
			DbBaseProvider l_DbProvider = this.m_Application.DbProvider;

			try
			{
				//delete the record with specified net code adn code
				string l_sSql = string.Format("delete from {0} where {1}={2} and {3}={4}",
					l_DbProvider.ValidateName("$$NetworkClasses"),
					l_DbProvider.ValidateName("NetworkID"), this.m_nNetworkID.ToString(),
					l_DbProvider.ValidateName("CodificaElemento"), l_DbProvider.ValidateValue(this.m_sClassCode));

				// The delete runs in its own transaction. The object leaves the in-memory
				// collection only after the commit.
				l_DbProvider.BeginTransaction();
				l_DbProvider.ExecuteCommand(l_sSql);
				l_DbProvider.CommitTransaction();

				//after db deletation remove the item for memory
				this.m_Application.NetworkKit.NetworkInfos.Delete(this);
			}
			catch(EVTAFENException exc)
			{
				// Each failure rolls back before rethrowing, so the row and the collection entry
				// both stay in place.
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(this,"can't delete record.",exc);
			}
			catch(Exception exc)
			{
				l_DbProvider.RollbackTransaction();
				throw new EVTAFENException(this,"can't delete record.",exc);
			}
		}
		#endregion //methods
		#endregion //properties
	}
}
