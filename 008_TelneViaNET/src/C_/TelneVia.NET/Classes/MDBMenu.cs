/*
 * MDBMap is an ordered list of key/value entries, each optionally tagged with a column data type
 * and an SRID, and it is read and written by position or by key. MDBLeftMenuElement and
 * MDBMenuElement are menu item shapes. MDBMenuElement is filled either from a DataRow or from a
 * menu entity, with zero or null type codes replaced by defaults, and IsAuthorized decides its
 * visibility against the user groups passed in. Child elements sit in m_ChildElements and are
 * handed out sorted by Position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneVia.DBClasses;
using Newtonsoft.Json;

namespace TelneVia
{
	/// <summary>
	/// Keys are not unique: Add never checks for an existing key, the key getter returns the first
	/// match and the key setter updates every match.
	/// </summary>
	public class MDBMap : List<MDBMapSingle>
	{
		public MDBMap()
		{
		}
		/// <summary>
		/// Entries whose key MDBUtilities recognises as a geometry column name get SqlGeometry as
		/// their custom data type; the others get none. Entries follow the dictionary's enumeration
		/// order.
		/// </summary>
		public MDBMap(Dictionary<string, object> a_Values)
		{
			foreach (var item in a_Values)
			{
				var isGeometryColumn = MDBUtilities.isGeometryColumnByName(item.Key);
				if (isGeometryColumn)
					Add(item.Key, item.Value, EColumnDataType.SqlGeometry);
				else
					Add(item.Key, item.Value);
			}

		}
		public MDBMap(string a_key, object a_value)
		{
			Add(a_key, a_value);
		}
		public void Add(string a_Key, object a_Value)
		{
			// A null key is dropped silently, here and in the other Add overloads.
			if (a_Key == null)
				return;
			Add(new MDBMapSingle()
			{
				Key = a_Key,
				Value = a_Value,
			});
		}
		public void Add(string a_Key, object a_Value, EColumnDataType? a_CustomDataType)
		{
			if (a_Key == null)
				return;
			Add(new MDBMapSingle()
			{
				Key = a_Key,
				Value = a_Value,
				CustomDataType = a_CustomDataType
			});
		}

		public void Add(string a_Key, object a_Value, EColumnDataType? a_CustomDataType, string a_Srid)
		{
			if (a_Key == null)
				return;
			Add(new MDBMapSingle()
			{
				Key = a_Key,
				Value = a_Value,
				CustomDataType = a_CustomDataType,
				SRID = a_Srid
			});
		}

		/// <summary>
		/// Get by numeric Index
		/// </summary>
		/// <param name="a_nIndex"></param>
		/// <returns></returns>
		public object this[int a_nIndex]
		{
			get
			{
				// The value is looked up again through the key, so with duplicate keys an index
				// returns the first entry with that key: for [('A',1),('A',2)], index 1 yields 1.
				if (a_nIndex >= this.Count || a_nIndex < 0)
				{
					throw new MDBException("MDBMap.this[]: Index is out of range");
				}
				string sKey = this.GetKey(a_nIndex);
				return this[sKey];
			}
			set
			{
				// There is no range check here: an out-of-range index gives a null key, which
				// matches no entry added through these Add methods, so nothing changes.
				string sKey = this.GetKey(a_nIndex);
				this[sKey] = value;
			}

		}

		/// <summary>
		/// Get by string key
		/// </summary>
		/// <param name="a_Key"></param>
		/// <returns></returns>
		public object this[string a_Key]
		{
			get
			{
				// A missing key and a stored null both return null.
				return this.FirstOrDefault(p => p.Key == a_Key)?.Value;
			}
			set
			{
				foreach (var item in this)
				{
					if (item.Key == a_Key)
						item.Value = value;
				}
			}
		}

		public string GetKey(int a_nIndex)
		{
			MDBMapSingle singleMapping = this.ElementAtOrDefault(a_nIndex);
			if (singleMapping == null)
				return null;
			return singleMapping.Key;
		}

		#region operatori
		public override string ToString()
		{
			System.Text.StringBuilder sbRet = new();
			foreach (var item in this)
			{
				string sValue = "<null>";
				// Null and DBNull both print as <null>, and each entry goes on its own 'key:
				// value' line.
				if (item.Value != null && item.Value != DBNull.Value)
				{
					sValue = MDBUtilities.ToStringNotNull(item.Value);
				}

				sbRet.AppendFormatNewLine(@"{0}: {1}", item.Key, sValue);
			}
			return sbRet.ToString();
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> ret = new();
			foreach (var item in this)
			{
				// Dictionary.Add throws ArgumentException on a repeated key, so a map with
				// duplicate keys cannot be converted.
				ret.Add(item.Key, item.Value);
			}
			return ret;
		}
		#endregion
	}

	/// <summary>
	/// One map entry; CustomDataType and SRID are filled by the three- and four-argument Add
	/// overloads and by the geometry check.
	/// </summary>
	public class MDBMapSingle : object
	{
		public string Key { get; set; }
		public object Value { get; set; }

		public EColumnDataType? CustomDataType { get; set; }
		public string SRID { get; set; }
	}

	public class MDBLeftMenuElement
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public string Name { get; set; }
		public string Link { get; set; }
		public string Image { get; set; }
		public string Color { get; set; }


		public MenuElementType Type { get; set; } // Tipo di link (menuitem o dropdown)

		public bool Enabled { get; set; }
		public bool EnabledSuperAdmin { get; set; }
		public bool Extra { get; set; }

		public string Target { get; set; }

		public bool Header { get; set; }

	}

	public class MDBMenuElement
	{
		#region members
		public int ID { get; set; }
		public string Text { get; set; }
		public string Note { get; set; }
		public string Name { get; set; }
		public string Link { get; set; }
		public string Image { get; set; }
		public bool Enabled { get; set; }


		public int IDParent { get; set; }
		public string Target { get; set; }
		public string Color { get; set; }
		public string Size { get; set; }

		public MenuElementType Type { get; set; } // Tipo di link (menuitem o dropdown)
		public MenuElementDeviceType DeviceType { get; set; } // Tipo di visibilità (all, none, mobile) 
		public MenuElementOption? Options { get; set; }

		public string BreadCrumb { get; set; }

		public bool EnabledSuperAdmin { get; set; }
		public bool Header { get; set; }
		public bool Extra { get; set; }
		/// <summary>
		/// Each read returns a new list sorted by Position, so adding to it leaves the children
		/// unchanged; the setter replaces the backing list.
		/// </summary>
		public List<MDBMenuElement> Elements
		{
			get
			{
				return m_ChildElements.OrderBy(o => o.Position).ToList();
			}
			set => m_ChildElements = value;
		}
		/// <summary>
		/// Backing list, kept out of JSON so the children are serialized once, through Elements.
		/// </summary>
		[JsonIgnore]
		public List<MDBMenuElement> m_ChildElements;
		#endregion members
		#region properties e indexers

		[JsonIgnore]
		public MDBApplication MDBApp { get; set; }

		[JsonIgnore]
		public string UserAuthorization { get; set; } // Numero del gruppo utenti ammessi

		[JsonIgnore]
		public int Position { get; set; }

		[JsonIgnore]
		public MDBUserGroups tbAuthorization { get; set; }

		/// <summary>
		/// '*' admits everyone, and '0' admits only a super admin, which needs MDBApp and its
		/// CurrentUser. Any other value is a comma list of group IDs, compared as strings with the
		/// IDs in tbAuthorization; e.g. '3,5' with groups {5} is authorized. UserAuthorization and
		/// tbAuthorization must be set.
		/// </summary>
		[JsonIgnore]
		public bool IsAuthorized
		{
			get
			{
				if (UserAuthorization == "*")
					return true;
				if (UserAuthorization == "0")
				{
					if (MDBApp.CurrentUser.IsSuperAdmin)
						return true;
					else
						return false;
				}
				else
				{
					foreach (string itemAuthorization in UserAuthorization.Split(','))
					{
						foreach (MDBUserGroup gruppo in tbAuthorization)
						{
							if (itemAuthorization.Equals(gruppo.ID.ToString()))
							{
								return true;
							}
						}
					}

					return false;
				}
			}
		}

		#endregion

		#region costruttori

		public MDBMenuElement()
		{
			m_ChildElements = new List<MDBMenuElement>();
		}

		public MDBMenuElement(DataRow p_dr, MDBUserGroups p_Authorization, string p_ImagesPath, MDBApplication p_app)
		{
			MDBApp = p_app;
			ID = MDBUtilities.ToInt(p_dr["ID"]);
			Name = MDBUtilities.ToStringNotNull(p_dr["Name"]);
			Text = MDBUtilities.ToStringNotNull(p_dr["Text"]);
			Link = MDBUtilities.ToStringNotNull(p_dr["Link"]);
			Note = MDBUtilities.ToStringNotNull(p_dr["Note"]);
			string sImage = MDBUtilities.ToStringNotNull(p_dr["Image"]);
			// The images path is only prefixed to a non-empty image name, so a missing image stays
			// empty rather than becoming the bare path.
			Image = sImage.Equals(string.Empty) ? string.Empty : p_ImagesPath + sImage;
			Enabled = MDBUtilities.ToBool(p_dr["Enabled"]);

			IDParent = MDBUtilities.ToInt(p_dr["IDParent"]);
			UserAuthorization = MDBUtilities.ToStringNotNull(p_dr["UserAuthorization"]);
			Position = MDBUtilities.ToInt(p_dr["Position"]);
			Target = MDBUtilities.ToStringNotNull(p_dr["Target"]);
			Color = MDBUtilities.ToStringNotNull(p_dr["Color"]);
			Size = MDBUtilities.ToStringNotNull(p_dr["Size"]);

			// UserAuthorization '0' marks a super-admin-only item, and IDs from 10000 up are
			// flagged Extra.
			EnabledSuperAdmin = MDBUtilities.ToStringNotNull(p_dr["UserAuthorization"]) == "0" ? true : false;
			Header = MDBUtilities.ToBool(p_dr["Header"]);
			Extra = MDBUtilities.ToInt(p_dr["ID"]) >= 10000 ? true : false;

			// A stored 0 counts as unset: Type falls back to Elemento, DeviceType to All and
			// Options to null.
			if (MDBUtilities.ToInt(p_dr["Type"]) != 0)
				Type = (MenuElementType)MDBUtilities.ToInt(p_dr["Type"]);
			else
				Type = MenuElementType.Elemento;

			if (MDBUtilities.ToInt(p_dr["DeviceType"]) != 0)
				DeviceType = (MenuElementDeviceType)MDBUtilities.ToInt(p_dr["DeviceType"]);
			else
				DeviceType = MenuElementDeviceType.All;

			if (MDBUtilities.ToInt(p_dr["Options"]) != 0)
				Options = (MenuElementOption)MDBUtilities.ToInt(p_dr["Options"]);
			else
				Options = null;

			tbAuthorization = p_Authorization;

			m_ChildElements = new List<MDBMenuElement>();

		}

		public MDBMenuElement(menu p_entity, MDBUserGroups p_Authorization, string p_ImagesPath, MDBApplication p_app)
		{
			MDBApp = p_app;
			ID = p_entity.id;
			Name = p_entity.function_name;
			Text = p_entity.text;
			Link = p_entity.link;

			Image = string.IsNullOrEmpty(p_entity.image) ? string.Empty : p_ImagesPath + p_entity.image;

			Enabled = p_entity.enabled;

			IDParent = p_entity.id_parent;
			UserAuthorization = p_entity.user_authorization;
			// A null position becomes 0, null or 0 type and device codes become 1, and an options
			// code of 0 becomes null.
			Position = p_entity.position != null ? (int)p_entity.position : 0;
			Target = p_entity.target;
			Color = p_entity.color;
			Note = p_entity.note;
			Size = p_entity.size;

			Type = (MenuElementType)(p_entity.type == null || p_entity.type == 0 ? 1 : p_entity.type);
			DeviceType = (MenuElementDeviceType)(p_entity.device_type == null || p_entity.device_type == 0 ? 1 : p_entity.device_type);
			Options = (MenuElementOption?)(p_entity.options == 0 ? null : p_entity.options);

			tbAuthorization = p_Authorization;

			EnabledSuperAdmin = p_entity.user_authorization == "0" ? true : false;
			Header = p_entity.header;
			Extra = p_entity.id >= 10000 ? true : false;

			m_ChildElements = new List<MDBMenuElement>();

		}
		#endregion

	}
}
