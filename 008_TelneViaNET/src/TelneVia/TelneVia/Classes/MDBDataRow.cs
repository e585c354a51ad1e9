/*
 * Represents one record of a class-backed table as a set of MDBValue objects, one per column and
 * keyed by column name ignoring case, and writes that record back through the application's
 * DbProvider as SQL insert, update or delete statements. Update is the main entry point. It runs
 * CheckValues to fill computed and default columns and to enforce required fields, then InsertToDb
 * or UpdateToBD, then UpdateLinkedRecords, which recomputes CalSql columns in linked rows and
 * calls Update on each of them. After each write, OnCreate, OnUpdate or OnDelete log value history
 * and run trigger rules over the fields that were added to m_Rows.LoggedFields while the SQL was
 * built. TagBox columns hold comma-separated text in the row but are also mirrored as one
 * MDBMultiselect record per tag.
 */
using TelneVia.DBClasses;
using TelneVia.DbProviderModels;
using TelneVia.Trigger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelneVia
{
	public class MDBDataRow
	{
		/// <summary>
		/// Stays null for rows built by the two table constructors until InsertToDb, Update or
		/// Update(column) copies it from m_Rows.
		/// </summary>
		private MDBApplication m_Application;
		/// <summary>
		/// Filled by CopyRow. Only columns whose FieldName exists in the source DataRow get an
		/// entry, so indexing a column without one throws from the dictionary.
		/// </summary>
		private Dictionary<string, MDBValue> m_Values;
		/// <summary>
		/// Set only by the two table constructors and cleared by InsertToDb after the insert
		/// succeeds.
		/// </summary>
		private bool m_bIsNew;
		private MDBColumns m_Columns;
		private MDBClass m_Class;
		/// <summary>
		/// The owning collection. It supplies Class, Application, LoggedFields and EntryAssembly,
		/// and receives AddToCollection and DeleteFromCollection calls.
		/// </summary>
		private MDBDataRows m_Rows;
		/// <summary>
		/// Holds the rows already handled in the current Update chain. UpdateLinkedRecords hands
		/// this same list instance to each linked row before calling its Update. A row that is
		/// reached again, matched through Equals on class code and key, returns at once instead of
		/// being written a second time.
		/// </summary>
		private List<MDBDataRow> m_lstClass_modify = new List<MDBDataRow>();

		#region CONSTRUCTORS

		/// <summary>
		/// Starts a new row from a fresh DataRow of the table's core DataTable, so values begin at
		/// that DataTable's column defaults. No class or application is set here.
		/// </summary>
		internal MDBDataRow(MDBDataRows a_Rows, MDBTable a_Table)
		{
			m_bIsNew = true;
			m_Rows = a_Rows;
			m_Columns = a_Table.GetColumns();
			EnviromentData = new Dictionary<string, object>();

			CopyRow(a_Table.CoreTable.NewRow());
		}

		/// <summary>
		/// Same as the constructor above but also binds the class. The application is still read
		/// from a_Rows later, by InsertToDb or Update.
		/// </summary>
		internal MDBDataRow(MDBDataRows a_Rows, MDBTable a_Table, MDBClass a_Class)
		{
			m_bIsNew = true;
			m_Rows = a_Rows;
			m_Columns = a_Table.GetColumns();
			m_Class = a_Class;
			EnviromentData = new Dictionary<string, object>();

			CopyRow(a_Table.CoreTable.NewRow());
		}

		/// <summary>
		/// Wraps an existing record. Columns come from the class's table, and IsNew stays false, so
		/// Update takes the UpdateToBD path.
		/// </summary>
		internal MDBDataRow(MDBApplication a_Application, MDBDataRows a_Rows, DataRow a_Row, MDBClass a_Class)
		{
			m_Rows = a_Rows;
			m_Application = a_Application;
			m_Class = a_Class;
			m_Columns = a_Class.Table.GetColumns();
			EnviromentData = new Dictionary<string, object>();

			CopyRow(a_Row);
		}

		/// <summary>
		/// Builds an existing row outside any collection by giving it its own new MDBDataRows for
		/// the class.
		/// </summary>
		public MDBDataRow(MDBApplication a_Application, MDBClass a_Class, DataRow a_Row)
		{
			m_Application = a_Application;
			m_Class = a_Class;
			m_Rows = new MDBDataRows(a_Application, a_Class);
			m_Columns = a_Class.Table.GetColumns();
			EnviromentData = new Dictionary<string, object>();

			CopyRow(a_Row);
		}

		#endregion CONSTRUCTORS

		/// <summary>
		/// Two rows are equal when both the class code and the Key string match, ignoring case
		/// under the current culture. For example, class "ART" with key "5" equals class "art" with
		/// key "5". Update's IndexOf check on m_lstClass_modify depends on this equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			MDBDataRow toCheck = obj as MDBDataRow;
			return toCheck != null &&
			string.Compare(Class.Code, toCheck.Class.Code, StringComparison.CurrentCultureIgnoreCase) == 0 &&
			string.Compare(Key, toCheck.Key, StringComparison.CurrentCultureIgnoreCase) == 0;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region PRIVATE SECTION

		/// <summary>
		/// Validates and fills computed values before a write. Any class column without security
		/// properties throws unless SkipSecurity is set. A column is processed only if it is
		/// computed (Cal through Z), security is skipped, no user is logged in, or the user may
		/// edit it. New rows get Inc defaults, required UserDefined defaults, computed values and
		/// autoincrement seeds. Existing rows only get their computed values recalculated.
		/// Required-null checks then apply to new rows and to modified values of existing rows.
		/// </summary>
		internal void CheckValues()
		{
			foreach (MDBColumn col in m_Class.GetColumns())
			{
				MDBColumnDefaultValue defVal = col.DefaultValue;
				EColumnDefaultValue defValType = defVal.DefaultType;
				if (col.Security == null && !m_Application.DbProvider.SkipSecurity)
					throw new MDBException(this, "column [" + col.Name + "] is missing security properties");

				if (defValType == EColumnDefaultValue.Cal
					|| defValType == EColumnDefaultValue.CalSql
					|| defValType == EColumnDefaultValue.NDoc
					|| defValType == EColumnDefaultValue.NNote
					|| defValType == EColumnDefaultValue.ToolTip
					|| defValType == EColumnDefaultValue.Length
					|| defValType == EColumnDefaultValue.X
					|| defValType == EColumnDefaultValue.Y
					|| defValType == EColumnDefaultValue.Z

					|| m_Application.DbProvider.SkipSecurity
					|| m_Application.CurrentUser == null
					|| col.Security.AllowToEdit)
				{
					string colName = col.Name;
					if (IsNew)
					{
						// Inc defaults are loaded without a row context, since LoadValue receives
						// null.
						if (defValType == EColumnDefaultValue.Inc)
						{
							MDBValue value = m_Values[colName];
							// Each recalculated write is wrapped in m_bRecalc true/false on the
							// MDBValue. The flag is reset right after the write, so later ordinary
							// assignments see it false again.
							value.m_bRecalc = true;
							value.Value = defVal.LoadValue(null);
							value.m_bRecalc = false;
						}
						else if (defValType == EColumnDefaultValue.UserDefined)
						{
							// A UserDefined default is applied only to required columns that are
							// still null or DBNull. Optional columns keep whatever value they
							// already have.
							if (col.Required && (this[colName] == null || this[colName] == DBNull.Value))
							{
								MDBValue value = m_Values[colName];
								value.m_bRecalc = true;
								value.Value = col.CheckInputValue(defVal.LoadValue(null));
								value.m_bRecalc = false;
							}
						}
						else if (defValType == EColumnDefaultValue.Cal
							|| defValType == EColumnDefaultValue.CalSql
							|| defValType == EColumnDefaultValue.NDoc
							|| defValType == EColumnDefaultValue.NNote
							|| defValType == EColumnDefaultValue.ToolTip
							|| defValType == EColumnDefaultValue.Length
							|| defValType == EColumnDefaultValue.X
							|| defValType == EColumnDefaultValue.Y
							|| defValType == EColumnDefaultValue.Z)
						{
							MDBValue value = m_Values[colName];
							value.m_bRecalc = true;
							// ToolTip columns go through LoadValue_Tooltip. The other computed
							// types pass the row to LoadValue so their value can depend on this
							// row's other columns.
							if (defValType == EColumnDefaultValue.ToolTip)
								value.Value = defVal.LoadValue_Tooltip(this);
							else
								value.Value = defVal.LoadValue(this);
							value.m_bRecalc = false;
						}
						else if (col.Real_AutoIncrement)
						{
							MDBValue value = m_Values[colName];
							value.m_bRecalc = true;
							// The seed is the current increment value plus one. For example, if
							// LoadValueInc returns 41 the column becomes 42. The result goes
							// through ToString and int.Parse, so a non-integer result raises
							// FormatException.
							value.Value = int.Parse(defVal.LoadValueInc().ToString()) + 1;
							value.m_bRecalc = false;
						}
					}
					else
					{
						if (defValType == EColumnDefaultValue.Cal
							|| defValType == EColumnDefaultValue.CalSql
							|| defValType == EColumnDefaultValue.NDoc
							|| defValType == EColumnDefaultValue.NNote
							|| defValType == EColumnDefaultValue.ToolTip
							|| defValType == EColumnDefaultValue.Length
							|| defValType == EColumnDefaultValue.X
							|| defValType == EColumnDefaultValue.Y
							|| defValType == EColumnDefaultValue.Z)
						{
							MDBValue value = m_Values[colName];
							value.m_bRecalc = true;
							if (defValType == EColumnDefaultValue.ToolTip)
								value.Value = defVal.LoadValue_Tooltip(this);
							else
								value.Value = defVal.LoadValue(this);
							value.m_bRecalc = false;
						}

						// For an existing row, a column the caller did not touch skips the
						// required check below, so a stored null in a required field does not
						// block the update.
						if (IsValueModified(colName) == false)
							continue;
					}

					if ((this[colName] == null || this[colName] == DBNull.Value) && col.Required == true)
						throw new MDBException(this, "can't store the 'null' value into required field [" + colName + "]");
				}
			}
		}

		/// <summary>
		/// Single-column version used by Update(MDBColumn). It returns false without changing
		/// anything when the user may not edit the column, except for ToolTip columns, which always
		/// continue. It recalculates computed types and throws on a null required value. Unlike the
		/// full CheckValues, it treats new and existing rows alike and does not fill Inc,
		/// UserDefined or autoincrement defaults.
		/// </summary>
		internal bool CheckValues(MDBColumn Column)
		{
			MDBColumnDefaultValue defVal = Column.DefaultValue;
			EColumnDefaultValue defValType = defVal.DefaultType;

			if (defValType != EColumnDefaultValue.ToolTip && !m_Application.DbProvider.SkipSecurity && m_Application.CurrentUser != null && !Column.Security.AllowToEdit)
				return false;

			string colName = Column.Name;
			if (defValType == EColumnDefaultValue.Cal
				|| defValType == EColumnDefaultValue.CalSql
				|| defValType == EColumnDefaultValue.NDoc
				|| defValType == EColumnDefaultValue.NNote
				|| defValType == EColumnDefaultValue.ToolTip
				|| defValType == EColumnDefaultValue.Length
				|| defValType == EColumnDefaultValue.X
				|| defValType == EColumnDefaultValue.Y
				|| defValType == EColumnDefaultValue.Z)
			{
				MDBValue value = m_Values[colName];
				value.m_bRecalc = true;
				if (defValType == EColumnDefaultValue.ToolTip)
					value.Value = defVal.LoadValue_Tooltip(this);
				else
					value.Value = defVal.LoadValue(this);
				value.m_bRecalc = false;
			}
			if ((this[colName] == null || this[colName] == DBNull.Value) && Column.Required == true)
				throw new MDBException(this, "can't store the 'null' value into required field [" + colName + "]");

			return true;
		}

		/// <summary>
		/// Writes a new row. Without a real autoincrement column it builds and runs "insert into T
		/// (cols) values (vals)". With one, it passes a value map to ExecuteInsert_GetIdentity and
		/// stores the returned identity in that column. TagBox tags are collected during the column
		/// loop but inserted only afterwards, once the key is known. The method then fires
		/// OnCreate, clears IsNew, accepts changes and adds the row to m_Rows. If any CalSql column
		/// exists, it reruns CheckValues and UpdateToBD against the newly stored record.
		/// </summary>
		internal void InsertToDb()
		{
			try
			{
				m_Class = m_Rows.Class;
				m_Application = m_Rows.Application;

				string insertCols = null;
				string insertValues = null;
				MDBColumn col_AutoIncrement = null;
				MDBMap map = new MDBMap();

				// Only the first real autoincrement column is used. The break stops the search
				// there.
				foreach (MDBColumn col in m_Columns)
				{
					if (col.Real_AutoIncrement)
					{
						col_AutoIncrement = col;
						break;
					}
				}

				var lista_ek = new MDB_DBClassList<MDBMultiselect>(m_Application);

				foreach (MDBColumn col in m_Columns)
				{
					MDBColumnDefaultValue defVal = col.DefaultValue;

					// The autoincrement column is left out of the insert because its value comes
					// back from ExecuteInsert_GetIdentity.
					if (col.Real_AutoIncrement)
						continue;

					if (!m_Application.DbProvider.SkipSecurity && m_Application.CurrentUser != null && col.Security == null)
						continue;

					// Uses the same edit gate as CheckValues, and also lets columns with no
					// default value object through.
					if (defVal == null
						|| defVal.DefaultType == EColumnDefaultValue.Cal
						|| defVal.DefaultType == EColumnDefaultValue.CalSql
						|| defVal.DefaultType == EColumnDefaultValue.NDoc
						|| defVal.DefaultType == EColumnDefaultValue.NNote
						|| defVal.DefaultType == EColumnDefaultValue.ToolTip
						|| defVal.DefaultType == EColumnDefaultValue.Length
						|| defVal.DefaultType == EColumnDefaultValue.X
						|| defVal.DefaultType == EColumnDefaultValue.Y
						|| defVal.DefaultType == EColumnDefaultValue.Z

						|| m_Application.DbProvider.SkipSecurity
						|| m_Application.CurrentUser == null
						|| col.Security.AllowToEdit)
					{
						if (col.VisualizationType == EColumnVisualizationType.TagBox)
						{
							// Example: a value of "A,B" yields two MDBMultiselect records with
							// ToKey "A" and "B". Pieces that fail HasValue, such as the empty
							// piece in "A,,B", are dropped.
							foreach (var tag in m_Values[col.Name].Value.ToString().Split(",").ToList().Where(t => t.HasValue()))
							{
								lista_ek.Add(new MDBMultiselect
								{
									NomeCampo = col.Name,
									NomeTabella = m_Class.Table.Name,
									ToKey = tag
								});
							}
							// TagBox columns never enter the table's insert column list or
							// LoggedFields. They live only in the MultiSelect records.
							continue;
						}

						if (col_AutoIncrement == null)
						{
							MDBValue value = m_Values[col.Name];
							if (col.DataType == EColumnDataType.SqlGeometry)
							{
								// Null, DBNull and the literal text "Null" are left out of the
								// insert for geometry columns. GetSqlGeometryValue already appends
								// the trailing comma.
								if (value.Value != null && value.Value != DBNull.Value && Convert.ToString(value.Value) != "Null")
								{
									insertCols += m_Application.DbProvider.ValidateName(col.Name) + ",";
									insertValues += GetSqlGeometryValue(col, value.Value.ToString(), true);
								}
							}
							else if (value.Value != null && value.Value != DBNull.Value)
							{
								insertCols += m_Application.DbProvider.ValidateName(col.Name) + ",";
								insertValues += m_Application.DbProvider.ValidateValue(value.Value, col) + ",";
							}
						}
						else if (m_Values[col.Name].Value != DBNull.Value)
						{
							// On the identity path, DBNull values are left out of the map.
							// Geometry values are tagged so the provider can build the geometry
							// expression.
							if (col.DataType == EColumnDataType.SqlGeometry)
								map.Add(col.Name, m_Values[col.Name].Value, EColumnDataType.SqlGeometry);
							else
								map.Add(col.Name, m_Values[col.Name].Value);
						}

						// LoggedFields records the FieldName for OnCreate's history logging.
						m_Rows.LoggedFields.Add(col.FieldName);
					}
				}

				if (col_AutoIncrement == null)
				{
					// Removes the trailing commas left by the column loop.
					insertCols = insertCols.TrimEnd(',');
					insertValues = insertValues.TrimEnd(',');

					string sql = string.Format("insert into {0} ({1}) values ({2})",
						m_Application.DbProvider.ValidateName(m_Class.Table.Name), insertCols, insertValues);

					m_Application.DbProvider.ExecuteCommand(sql);
				}
				else
				{
					// The identity is assigned through the indexer, which marks the column
					// modified until AcceptChanges runs below.
					this[col_AutoIncrement.Name] = m_Application.DbProvider.ExecuteInsert_GetIdentity(new ExecuteInsert_GetIdentity_Par { TableName = Class.Table.Name, Values = map, ID_FieldName = col_AutoIncrement.FieldName });
				}

				if (lista_ek.Count() > 0)
				{
					// FromKey comes from GetStringKey over all current values, which now include
					// any identity. That is why the tags could only be stored after the insert.
					var l_key = m_Rows.Class.GetStringKey(Values.ToDictionary());
					lista_ek.ForEach(t => t.FromKey = l_key);

					lista_ek.BulkInsert(10, false, null, false);
				}

				// OnCreate runs before IsNew is cleared and before AcceptChanges. This lets
				// history logging still read the pre-insert OldValue of each logged field.
				OnCreate();
				IsNew = false;
				AcceptChanges();

				m_Rows.AddToCollection(this);

				// CalSql values are recomputed now that the record exists, then written with a
				// normal update.
				if (m_Columns.FirstOrDefault(col => col.DefaultValue != null && col.DefaultValue.DefaultType == EColumnDefaultValue.CalSql) != null)
				{
					CheckValues();
					UpdateToBD();
				}
			}
			catch (MDBException e)
			{
				// Every failure, including those from triggers and history logging, is rethrown as
				// one MDBException with the original as the inner exception.
				throw new MDBException("[MDBDataRows]: can't add new row", e);
			}
			catch (Exception e)
			{
				throw new MDBException("[MDBDataRows]: can't add new row", e);
			}
		}

		/// <summary>
		/// Builds "update T set c1=v1,... where k1=... and k2=..." from the modified columns that
		/// pass the edit gate. TagBox columns are reconciled directly against their MultiSelect
		/// records instead of being put in the SET list. The statement, OnUpdate and AcceptChanges
		/// run only when at least one non-TagBox column contributed. A TagBox-only change writes
		/// its MultiSelect records but leaves the values marked modified.
		/// </summary>
		internal void UpdateToBD()
		{
			var singleCols = new List<string>();
			string sql = string.Format("update {0} set ", m_Application.DbProvider.ValidateName(m_Class.Table.Name));
			int count = 0;
			foreach (MDBColumn col in m_Columns)
			{
				MDBValue value = m_Values[col.Name];
				MDBColumnDefaultValue defVal = col.DefaultValue;

				if (!m_Application.DbProvider.SkipSecurity && m_Application.CurrentUser != null && col.Security == null)
					continue;

				if (defVal.DefaultType == EColumnDefaultValue.Cal
					|| defVal.DefaultType == EColumnDefaultValue.CalSql
					|| defVal.DefaultType == EColumnDefaultValue.NDoc
					|| defVal.DefaultType == EColumnDefaultValue.NNote
					|| defVal.DefaultType == EColumnDefaultValue.ToolTip
					|| defVal.DefaultType == EColumnDefaultValue.Length
					|| defVal.DefaultType == EColumnDefaultValue.X
					|| defVal.DefaultType == EColumnDefaultValue.Y
					|| defVal.DefaultType == EColumnDefaultValue.Z

					|| m_Application.DbProvider.SkipSecurity
					|| m_Application.CurrentUser == null
					|| col.Security.AllowToEdit)
				{
					// Unmodified columns are skipped, so the SET list only contains changed
					// fields.
					if (!value.Modified)
						continue;
					++count;

					if (col.VisualizationType == EColumnVisualizationType.TagBox)
					{
						// Diffs the new tag list against the stored records for this table, column
						// and row key, comparing case-insensitively. Example: stored A and B with
						// new value "b,C" inserts C and deletes A, while B matches "b" and is
						// kept.
						var inserire = new MDB_DBClassList<MDBMultiselect>(m_Application);
						var eliminare = new List<int>();
						var valori = m_Values[col.Name].Value.ToString().Split(",").ToList();
						var lista_ek = new MDB_DBClassList<MDBMultiselect>(m_Application);
						lista_ek.Load_FromDB(new Load_FromDB_Params
						{
							Filtro = m_Application.Vn("NomeCampo") + "=" + m_Application.Vv(col.Name) + " and " + 
							m_Application.Vn("NomeTabella") + "=" + m_Application.Vv(m_Class.Table.Name) + " and " +
							m_Application.Vn("FromKey") + "=" + m_Application.Vv(Key),
							SortExpression = m_Application.Vn("ToKey")
						});

						foreach (var tag in valori.Where(t => t.HasValue()))
						{
							if(lista_ek.FirstOrDefault(t => string.Equals(t.ToKey, tag, StringComparison.InvariantCultureIgnoreCase)) == null)
								inserire.Add(new MDBMultiselect
								{
									NomeCampo = col.Name,
									NomeTabella = m_Class.Table.Name,
									ToKey = tag,
									FromKey = Key
								});
						}
						foreach (var tag in lista_ek)
						{
							if (valori.FirstOrDefault(t => t.HasValue() && string.Equals(t, tag.ToKey, StringComparison.InvariantCultureIgnoreCase)) == null)
								eliminare.Add(tag.ID);
						}

						inserire.BulkInsert(10, false, null, false);
						if (eliminare.Count() > 0)
							lista_ek.Delete_FromDB(m_Application.Vn(nameof(MDBMultiselect.ID)) + " in (" + string.Join(",", eliminare) + ")");
					}
					else if (col.DataType == EColumnDataType.SqlGeometry)
					{
						// A null geometry becomes "col=null". Otherwise the fragment's trailing
						// comma is trimmed because the parts are joined with commas.
						if (value.Value != null && value.Value != DBNull.Value)
							singleCols.Add(GetSqlGeometryValue(col, value.Value.ToString(), false).TrimEnd(','));
						else
							singleCols.Add(string.Format("{0}=null", m_Application.DbProvider.ValidateName(col.Name)));
					}
					else
						singleCols.Add(string.Format("{0}={1}", m_Application.DbProvider.ValidateName(col.Name), m_Application.DbProvider.ValidateValue(value.Value, col)));

					// The logged field drives OnUpdate's history entry and its per-field OnUpdate
					// trigger.
					m_Rows.LoggedFields.Add(col.FieldName);
				}
			}

			if (count > 0 && singleCols.Count() > 0)
			{
				sql += string.Join(",", singleCols);

				string where = " where ";
				foreach (MDBColumn col in m_Class.GetKeyColumns())
				{
					MDBValue value = m_Values[col.Name];
					where += string.Format("{0}={1} and ", m_Application.DbProvider.ValidateName(col.Name), m_Application.DbProvider.ValidateValue(value.Modified ? value.OldValue : value.Value));
				}

				where = where.Substring(0, where.Length - " and ".Length);
				m_Application.DbProvider.ExecuteCommand(sql + where);

				// OnUpdate runs before AcceptChanges, so IsValueModified and OldValue still
				// describe the change while history is logged.
				OnUpdate();
				AcceptChanges();
			}
		}



		/// <summary>
		/// Returns a geometry SQL fragment that always ends with a comma. p_insert chooses a bare
		/// value for INSERT or a "col= value" pair for UPDATE. Single quotes in the text are
		/// doubled before it is embedded as a literal. Example: on SQL Server, "POINT(1 2)" for
		/// insert becomes "geometry::STGeomFromText('POINT(1 2)', SRID),". PostgreSQL looks the
		/// SRID up with find_srid on the table and column in the public schema. Other providers
		/// embed the text through ValidateValue.
		/// </summary>
		private string GetSqlGeometryValue(MDBColumn p_col, string p_value, bool p_insert)
		{
			string escapedValue = (p_value ?? string.Empty).Replace("'", "''");
			switch (m_Application.db.DbProvider)
			{
				case EDbProvider.MSSqlServer:
					if (p_insert)
						return string.Format("geometry::STGeomFromText('{0}', {1}),", escapedValue, Application.SRID);
					else
						return string.Format("{0}= geometry::STGeomFromText('{1}', {2}),", m_Application.DbProvider.ValidateName(p_col.Name), escapedValue, Application.SRID);
				case EDbProvider.PostgreSql:
					if (p_insert)
						return string.Format("ST_GeomFromText('{0}', find_srid('public', '{1}', '{2}')),", escapedValue, m_Class.Table.Name, p_col.Name);
					else
						return string.Format("{0}= ST_GeomFromText('{1}', find_srid('public', '{2}', '{3}')),", m_Application.DbProvider.ValidateName(p_col.Name), escapedValue, m_Class.Table.Name, p_col.Name);
				default:
					if (p_insert)
						return string.Format("{0},", m_Application.DbProvider.ValidateValue(p_value, p_col));
					else
						return string.Format("{0}= {1},", m_Application.DbProvider.ValidateName(p_col.Name), m_Application.DbProvider.ValidateValue(p_value, p_col));
			}
		}

		/// <summary>
		/// Returns an UPDATE statement for a single column instead of running it. UpdateNumDoc and
		/// UpdateNumNote execute the result. The column is written whether or not it was modified,
		/// and neither OnUpdate nor AcceptChanges runs here.
		/// </summary>
		internal string UpdateToBD(MDBColumn Column)
		{
			string sql = string.Format("update {0} set ", m_Application.DbProvider.ValidateName(m_Class.Table.Name));
			int count = 0;

			MDBValue value = m_Values[Column.Name];
			++count;
			if (Column.DataType == EColumnDataType.SqlGeometry)
				sql += GetSqlGeometryValue(Column, value.Value.ToString(), false);
			else
				sql += string.Format("{0}={1},", m_Application.DbProvider.ValidateName(Column.Name), m_Application.DbProvider.ValidateValue(value.Value, Column));

			m_Rows.LoggedFields.Add(Column.FieldName);

			if (count > 0)
			{
				// Both branches above leave a trailing comma, which is removed before the WHERE
				// clause is appended.
				sql = sql.TrimEnd(',');

				string where = " where ";
				foreach (MDBColumn col in m_Class.GetKeyColumns())
				{
					MDBValue val = m_Values[col.Name];
					where += string.Format("{0}={1} and ", m_Application.DbProvider.ValidateName(col.Name), m_Application.DbProvider.ValidateValue(val.Modified ? val.OldValue : val.Value));
				}

				where = where.Substring(0, where.Length - " and ".Length);

				return sql + where;
			}
			return string.Empty;
		}

		/// <summary>
		/// Selects the field with "where 1=2", which returns no rows but still carries the column
		/// schema. It reports true when that schema has at least one column. Errors come back as
		/// MDBException carrying the original message.
		/// </summary>
		private bool IsFieldExist(string a_sTableName, string a_sField)
		{
			DataTable dataTable = null;

			try
			{
				string sql = string.Format("select {0} from {1} where 1=2", m_Application.DbProvider.ValidateName(a_sField), m_Application.DbProvider.ValidateName(a_sTableName));
				dataTable = m_Application.DbProvider.GetTableData(sql);
				if (dataTable != null && dataTable.Columns.Count > 0)
					return true;
				return false;
			}
			catch (MDBException e)
			{
				throw new MDBException(e.Message, e);
			}
			catch (Exception e)
			{
				throw new MDBException(e.Message, e);
			}
		}

		public bool IsNew
		{
			get { return m_bIsNew; }
			internal set { m_bIsNew = value; }
		}

		/// <summary>
		/// Resets or creates the case-insensitive value dictionary, then adds an MDBValue for each
		/// column whose FieldName is present in the source DataRow's table. Entries are keyed by
		/// Name even though presence is checked by FieldName.
		/// </summary>
		private void CopyRow(DataRow a_Row)
		{
			if (m_Values == null)
				m_Values = new Dictionary<string, MDBValue>(StringComparer.OrdinalIgnoreCase);
			else
				m_Values.Clear();

			foreach (MDBColumn col in m_Columns)
			{
				if (a_Row.Table.Columns.Contains(col.FieldName))
					m_Values.Add(col.Name, new MDBValue(col, this, a_Row));
			}
		}

		/// <summary>
		/// Writes a CREATED history entry for every logged field when history is enabled, then runs
		/// the OnCreate trigger rules once with no field name. Failures are wrapped in an
		/// MDBException about create logging.
		/// </summary>
		private void OnCreate()
		{
			try
			{
				if (m_Application.EnableHistoryOfValues)
					Log_HistoryOfValues(m_Rows.LoggedFields, Classi.t_HistoryOfValues.NombreOperazione.CREATED.ToString());

				TriggerRegoleUtils regole = new TriggerRegoleUtils(m_Application, Classi.t_Trigger.IDEvento.OnCreate);

				regole.Process(this, null);
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "create logging error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "create logging error", e);
			}
		}

		/// <summary>
		/// Same sequence as OnCreate for DELETED. Here LoggedFields holds the key column names that
		/// Delete added.
		/// </summary>
		private void OnDelete()
		{
			try
			{
				if (m_Application.EnableHistoryOfValues)
					Log_HistoryOfValues(m_Rows.LoggedFields, Classi.t_HistoryOfValues.NombreOperazione.DELETED.ToString());

				TriggerRegoleUtils regole = new TriggerRegoleUtils(m_Application, Classi.t_Trigger.IDEvento.OnDelete);

				regole.Process(this, null);
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "delete logging error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "delete logging error", e);
			}
		}

		private void OnUpdate()
		{
			try
			{
				//Storicizzazione. Salva i campi modificati del record in una tabella 
				if (m_Application.EnableHistoryOfValues)
					Log_HistoryOfValues(m_Rows.LoggedFields.Where(c => IsValueModified(c)).ToList(), Classi.t_HistoryOfValues.NombreOperazione.MODIFIED.ToString());



				// Update Column (Modified)
				foreach (var field in m_Rows.LoggedFields)
				{
					// The OnUpdate trigger set runs once per logged field and receives that
					// field's name.
					TriggerRegoleUtils regole = new TriggerRegoleUtils(m_Application, Classi.t_Trigger.IDEvento.OnUpdate);
					regole.Process(this, field);
				}

				// Update Row
				if (m_Rows.LoggedFields.Any())
				{
					// The row-level trigger runs once, after the per-field triggers, when anything
					// was logged.
					TriggerRegoleUtils regole = new TriggerRegoleUtils(m_Application, Classi.t_Trigger.IDEvento.OnRowUpdate);
					regole.Process(this, null);
				}
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "update logging error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "update logging error", e);
			}
		}

		/// <summary>
		/// Saves a master history record first so its ID exists, then bulk-inserts one detail per
		/// column with the old and new values as text. The user text is built as first name, ". ",
		/// last name, then the login name in parentheses. It does nothing when SkipHistoryOfValues
		/// is set. CurrentUser and the values are dereferenced directly.
		/// </summary>
		private void Log_HistoryOfValues(List<string> sColumnsName, string Operation)
		{
			if (m_Application.SkipHistoryOfValues)
				return;

			MDBHistoryOfValues StoricoMaster = new MDBHistoryOfValues(m_Application);
			StoricoMaster.CodificaElemento = m_Class.Code;
			StoricoMaster.Date = DateTime.Now;
			StoricoMaster.UserID = string.Format("{0}. {1} ({2})", m_Application.CurrentUser.FirstName, m_Application.CurrentUser.LastName, m_Application.CurrentUser.Name);
			StoricoMaster.Software = m_Rows.EntryAssembly;
			StoricoMaster.Action = Operation;
			StoricoMaster.Key = Key;
			StoricoMaster.SysUserID = Environment.UserName;
			StoricoMaster.Save_ToDB();


			MDB_DBClassList<MDBHistoryOfValuesDetail> StoricoDetail = new MDB_DBClassList<MDBHistoryOfValuesDetail>(m_Application);
			foreach (string colName in sColumnsName)
			{
				StoricoDetail.Add(new MDBHistoryOfValuesDetail()
				{
					fieldname = colName,
					oldvalue = OldValue(colName).ToString(),
					newvalue = this[colName].ToString(),
					id_hov = StoricoMaster.ID
				});
			}

			StoricoDetail.BulkInsert(100, false);
		}

		#endregion PRIVATE SECTION

		#region PROPERTIES

		public MDBApplication Application
		{
			get { return m_Application; }
		}

		public MDBClass Class
		{
			get { return m_Class; }
			set { m_Class = value; }
		}

		public MDBDataRows DataRows
		{
			get { return m_Rows; }
		}
		public MDBClassDataProvider DataProvider
		{
			get { return m_Class.DataProvider; }
		}

		/// <summary>
		/// Empty for new rows. Otherwise MDBDescriptionGenerator builds the text from this row, and
		/// errors are wrapped.
		/// </summary>
		public string Description
		{
			get
			{
				if (IsNew)
					return string.Empty;

				try
				{
					MDBDescriptionGenerator gen = new MDBDescriptionGenerator(m_Application, Class);
					return gen.GenerateDescription(this);
				}
				catch (MDBException e)
				{
					throw new MDBException("[MDBDataRow]: description generation error.", e);
				}
				catch (Exception e)
				{
					throw new MDBException("[MDBDataRow]: description generation error.", e);
				}
			}
		}

		/// <summary>
		/// Position of this row in its owning collection.
		/// </summary>
		public int Index
		{
			get { return m_Rows.IndexOf(this); }
		}

		/// <summary>
		/// Table name, "!" and Key, for example "ORDERS!5,2". GetDocuments builds the same string.
		/// </summary>
		public string DocumentKey
		{
			get
			{
				if (m_Class == null)
					throw new MDBException("[MDBDataRow]: the row is not belong any MDBClass.");

				return Class.Table.Name + "!" + Key;
			}
		}

		/// <summary>
		/// Joins the key column values with commas in key-column order. Float values have their
		/// commas replaced by periods so a decimal comma does not look like a separator. Example:
		/// keys 12 and 3,5 give "12,3.5".
		/// </summary>
		public string Key
		{
			get
			{
				if (m_Class == null)
					throw new MDBException("[MDBDataRow]: the row is not belong any MDBClass.");
				MDBColumns KeyColumns = m_Class.GetKeyColumns();

				string strKey = null;
				foreach (MDBColumn col in KeyColumns)
				{
					if (col.DataType == EColumnDataType.Float)
						strKey += m_Values[col.Name].Value.ToString().Replace(",", ".") + ",";
					else
						strKey += m_Values[col.Name].Value.ToString() + ",";
				}

				return strKey.TrimEnd(',');
			}
		}

		/// <summary>
		/// Same key columns as Key, but the raw values are kept in a map instead of being joined
		/// into text.
		/// </summary>
		public MDBMap KeyValues
		{
			get
			{
				if (m_Class == null)
					throw new MDBException("[MDBDataRow]: the row is not belong any MDBClass.");

				MDBMap keyMap = new MDBMap();
				MDBColumns KeyColumns = m_Class.GetKeyColumns();

				foreach (MDBColumn col in KeyColumns)
					keyMap.Add(col.Name, m_Values[col.Name].Value);

				return keyMap;
			}
		}

		/// <summary>
		/// Free-form per-row data, initialised empty by every constructor.
		/// </summary>
		public Dictionary<string, object> EnviromentData { get; set; }

		#endregion PROPERTIES

		#region PUBLIC SECTION

		/// <summary>
		/// Does nothing for new rows. Otherwise it deletes the record by key, its MultiSelect tags,
		/// and its $$DOCCAT_DOCUMENTS entries, then commits. After that it fires OnDelete,
		/// refreshes linked CalSql columns and removes the row from m_Rows. Passing useTransact
		/// false leaves the transaction to the caller. Any exception triggers a rollback when
		/// useTransact is true, and is rethrown with the row's Key.
		/// </summary>
		public void Delete(bool useTransact = true)
		{
			try
			{
				if (m_bIsNew)
					return;

				string sql = string.Format("delete from {0} where ", m_Application.DbProvider.ValidateName(m_Class.Table.Name));
				var lista_ek = new List<string>();

				foreach (MDBColumn col in m_Class.GetKeyColumns())
				{
					string value = col.Name;
					sql += string.Format("{0}={1} and ", m_Application.DbProvider.ValidateName(value), m_Application.DbProvider.ValidateValue(this[value], col));
					// The key column names are logged so OnDelete's history entry records them.
					m_Rows.LoggedFields.Add(value);
					lista_ek.Add(this[value].ToString());
				}
				// Removes the final " and " from the WHERE clause.
				sql = sql.Remove(sql.Length - " and ".Length);

				if (useTransact)
					m_Application.DbProvider.BeginTransaction();
				m_Application.DbProvider.ExecuteCommand(sql);

				// Elimino da $$MultiSelect
				if (m_Columns.Any(c => c.VisualizationType == EColumnVisualizationType.TagBox))
				{
					// FromKey is matched against all key values joined by commas. Example: keys 5
					// and 2 give FromKey '5,2'.
					var regolaSql =
						string.Format("delete from {0} where {1}={2} and {3}={4}",
						m_Application.DbProvider.ValidateName("$$MultiSelect"),

						m_Application.DbProvider.ValidateName(nameof(MDBMultiselect.FromKey)),
						m_Application.DbProvider.ValidateValue(string.Join(",", lista_ek)),

						m_Application.DbProvider.ValidateName(nameof(MDBMultiselect.NomeTabella)),
						m_Application.DbProvider.ValidateValue(m_Class.Table.Name));

					m_Application.DbProvider.ExecuteCommand(regolaSql);
				}

				// ELIMINO DA $$DOCCAT_DOCUMENTS
				var i = new List<string>();
				// Each key column is compared with key_value on its own and the tests are ORed.
				// Example: keys 5 and 2 give "key_value=5 or key_value=2".
				foreach (MDBColumn col in m_Class.GetKeyColumns())
					i.Add($"{m_Application.DbProvider.ValidateName("key_value")}={m_Application.DbProvider.ValidateValue(this[col.Name], col)}");

				if (i.Count > 0)
				{
					var s = $"delete from {m_Application.DbProvider.ValidateName("$$DOCCAT_DOCUMENTS")} where {m_Application.DbProvider.ValidateName("table_name")}={m_Application.DbProvider.ValidateValue(m_Class.Table.Name)} and ({string.Join(" or ", i)})";
					m_Application.DbProvider.ExecuteCommand(s);
				}


				if (useTransact)
					m_Application.DbProvider.CommitTransaction();

				OnDelete();

				// Runs after the delete so linked rows are recalculated without this record.
				UpdateLinkedRecords();

				m_Rows.DeleteFromCollection(this);
			}
			catch (Exception e)
			{
				if (useTransact)
					m_Application.DbProvider.RollbackTransaction();
				throw new MDBException(this, string.Format("Unable to delete this record {0}", Key), e);
			}
		}

		public List<MDBDataRow> GetLinkedRecords(MDBLink a_Link)
		{
			return GetLinkedRecords(a_Link, "");
		}

		/// <summary>
		/// Sets the filter on the linked class's DataProvider, loads it and returns its
		/// FilteredDataSource. The filter stays set on that provider after the call.
		/// </summary>
		public DataTable GetLinkedRecordsDataTable(MDBLink a_Link)
		{
			try
			{
				List<MDBDataRow> records = new List<MDBDataRow>();
				string filter = GetLinkedFilter(a_Link);

				MDBTable table = a_Link.ToTable;
				MDBClass lclass = table.GetClass();

				if (lclass == null)
					throw new MDBException(this, string.Format("linked table [{0}] doesn't have a class", table.Name));

				MDBClassDataProvider classProvider = lclass.DataProvider;

				classProvider.Filter = filter;
				classProvider.Load();
				return classProvider.FilteredDataSource;
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "form linked records collection error.", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "form linked records collection error.", e);
			}
		}

		/// <summary>
		/// Like the DataTable version, but it also applies the given ordering and copies the loaded
		/// rows into a new list.
		/// </summary>
		public List<MDBDataRow> GetLinkedRecords(MDBLink a_Link, string Odering)
		{
			try
			{
				List<MDBDataRow> records = new List<MDBDataRow>();
				string filter = GetLinkedFilter(a_Link);

				MDBTable table = a_Link.ToTable;
				MDBClass lclass = table.GetClass();

				if (lclass == null)
					throw new MDBException(this, string.Format("linked table [{0}] doesn't have a class", table.Name));

				MDBClassDataProvider classProvider = lclass.DataProvider;

				classProvider.Filter = filter;
				classProvider.Ordering = Odering;
				classProvider.Load();
				foreach (MDBDataRow row in classProvider.Rows)
					records.Add(row);

				return records;
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "form linked records collection error.", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "form linked records collection error.", e);
			}
		}

		/// <summary>
		/// Loads every linked row just to count it.
		/// </summary>
		public long GetLinkedRecordsCount(MDBLink a_Link)
		{
			return GetLinkedRecords(a_Link).Count;
		}

		/// <summary>
		/// Pairs FromColumns[i] of this row with ToColumns[i] of the target, then appends the
		/// link's own filter. Example: From CustID=7 and To Customer give " Customer=7", or "
		/// Customer=7 and &lt;link filter&gt;" when the link has one.
		/// </summary>
		public string GetLinkedFilter_LookUpDecoded(MDBLink a_Link)
		{
			string filter = null;
			for (int i = 0; i < a_Link.FromColumns.Count; ++i)
				filter += string.Format(" {0}={1} and ", m_Application.DbProvider.ValidateName(a_Link.ToColumns[i].Name), m_Application.DbProvider.ValidateValue(this[a_Link.FromColumns[i].Name]));
			filter = filter.Remove(filter.Length - " and ".Length);

			if (!string.IsNullOrEmpty(a_Link.Filter))
				filter += " and " + a_Link.Filter;

			return filter;
		}

		/// <summary>
		/// Builds the same filter as GetLinkedFilter_LookUpDecoded. Every linked-record method that
		/// takes a link uses this one.
		/// </summary>
		public string GetLinkedFilter(MDBLink a_Link)
		{
			string filter = null;
			for (int i = 0; i < a_Link.FromColumns.Count; ++i)
				filter += string.Format(" {0}={1} and ", m_Application.DbProvider.ValidateName(a_Link.ToColumns[i].Name), m_Application.DbProvider.ValidateValue(this[a_Link.FromColumns[i].Name]));
			filter = filter.Remove(filter.Length - " and ".Length);

			if (!string.IsNullOrEmpty(a_Link.Filter))
				filter += " and " + a_Link.Filter;

			return filter;
		}

		/// <summary>
		/// Document key in Table!Key form, looked up under the table's document alias ID.
		/// </summary>
		public MDBDocuments GetDocuments()
		{
			string docKey = string.Format("{0}!{1}", m_Class.Table.Name, Key);
			int docAliasID = m_Class.Table.DocumentAlias.ID;

			return new MDBDocuments(m_Application, docKey, docAliasID);
		}

		public MDBDocuments GetDocuments(MDBDocumentType a_Type)
		{
			string docKey = string.Format("{0}!{1}", m_Class.Table.Name, Key);
			return new MDBDocuments(m_Application, docKey, a_Type);
		}

		public MDBUser.MDBUserDocuments GetUserDocuments(MDBDocumentType a_Type)
		{
			string docKey = string.Format("{0}!{1}", m_Class.Table.Name, Key);
			return new MDBUser.MDBUserDocuments(m_Application, docKey, a_Type);
		}

		/// <summary>
		/// Collects rows from every link of the class's table. Unlike GetLinkedFilter, this does
		/// not append the link's Filter and does not apply ordering. A link whose target table has
		/// no class throws.
		/// </summary>
		public List<MDBDataRow> GetLinkedRecords()
		{
			try
			{
				List<MDBDataRow> records = new List<MDBDataRow>();
				string filter;
				foreach (MDBLink link in m_Class.Table.Links)
				{
					filter = null;
					for (int i = 0; i < link.FromColumns.Count; ++i)
						filter += string.Format(" {0}={1} and ", m_Application.DbProvider.ValidateName(link.ToColumns[i].Name), m_Application.DbProvider.ValidateValue(this[link.FromColumns[i].Name]));
					filter = filter.Remove(filter.Length - " and ".Length);

					MDBTable table = link.ToTable;
					MDBClass lclass = table.GetClass();

					if (lclass == null)
						throw new MDBException(string.Format("[MDBDataRow]: linked table [{0}] doesn't have a class", table.Name));

					MDBClassDataProvider classProvider = lclass.DataProvider;

					classProvider.Filter = filter;
					classProvider.Load();
					foreach (MDBDataRow row in classProvider.Rows)
						records.Add(row);
				}
				return records;
			}
			catch (MDBException e)
			{
				throw new MDBException("[MDBDataRow]: form linked records collection error.", e);
			}
			catch (Exception e)
			{
				throw new MDBException("[MDBDataRow]: form linked records collection error.", e);
			}
		}

		/// <summary>
		/// Uses FieldName with Vn and Vv for each key column. Example: "(ID = 5 and Line = 2)".
		/// </summary>
		public string GetFilterKeys()
		{
			List<string> SalSqlfiltriChiave = new List<string>();

			foreach (var col in Class.GetKeyColumns())
			{
				var colvalue = Application.Vv(this[col.FieldName]);
				SalSqlfiltriChiave.Add(Application.Vn(col.FieldName) + " = " + colvalue);
			}

			return "(" + string.Join(" and ", SalSqlfiltriChiave) + ")";
		}

		/// <summary>
		/// The index follows m_Columns order. Only the upper bound is checked here.
		/// </summary>
		public object this[int a_nIndex]
		{
			get
			{
				if (a_nIndex >= m_Columns.Count)
					throw new MDBException(this, "index out of range");
				string columnName = m_Columns[a_nIndex].Name;
				return m_Values[columnName].Value;
			}
			set
			{
				if (a_nIndex >= m_Columns.Count)
					throw new MDBException(this, "index is out of range");

				MDBValue Value = m_Values[m_Columns[a_nIndex].Name];
				// The comparison is on object references, so a newly boxed value equal to the
				// current one, such as another 5, still reaches the setter.
				if (Value.Value == value)
					return;

				Value.Value = value;
			}
		}

		/// <summary>
		/// Only ArgumentOutOfRangeException is wrapped. An unknown name surfaces as the
		/// dictionary's own KeyNotFoundException.
		/// </summary>
		public object this[string a_sColumnName]
		{
			get
			{
				try
				{
					return m_Values[a_sColumnName].Value;
				}
				catch (ArgumentOutOfRangeException e)
				{
					throw new MDBException(this, "value getting error", e);
				}
			}
			set
			{
				try
				{
					MDBValue Value = m_Values[a_sColumnName];
					if (Value.Value != value)
						Value.Value = value;
				}
				catch (ArgumentOutOfRangeException e)
				{
					throw new MDBException(this, "value getting error", e);
				}
			}
		}

		/// <summary>
		/// True as soon as any single value reports Modified.
		/// </summary>
		public bool IsModified
		{
			get
			{
				foreach (KeyValuePair<string, MDBValue> pair in m_Values)
					if (pair.Value.Modified)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Only modified values are touched. Each MDBValue restores its own previous state.
		/// </summary>
		public void RejectChanges()
		{
			foreach (KeyValuePair<string, MDBValue> pair in m_Values)
				if (pair.Value.Modified)
					pair.Value.RejectChanges();
		}

		public void AcceptChanges()
		{
			foreach (KeyValuePair<string, MDBValue> pair in m_Values)
				if (pair.Value.Modified)
					pair.Value.AcceptChanges();
		}

		/// <summary>
		/// Refreshes the class and application from m_Rows, then checks one column. It returns that
		/// column's UPDATE SQL, or an empty string when the user may not edit the column. Nothing
		/// is executed here.
		/// </summary>
		public string Update(MDBColumn m_columnCalc)
		{
			string result = string.Empty;
			try
			{
				m_Class = m_Rows.Class;
				m_Application = m_Rows.Application;

				if (CheckValues(m_columnCalc))
				{
					result = UpdateToBD(m_columnCalc);
				}
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "record update error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "record update error", e);
			}

			return result;
		}

		/// <summary>
		/// Returns false for an existing row with no changes. Otherwise it returns true after
		/// inserting or updating and then refreshing linked rows. The row is added to
		/// m_Lstclass_modify before any write, so a linked update that leads back to this row stops
		/// at the IndexOf check. CheckValues runs before IsModified is read, so recalculated
		/// computed columns can turn an unchanged row into a modified one.
		/// </summary>
		public bool Update()
		{
			try
			{
				m_Class = m_Rows.Class;

				// IndexOf relies on Equals, which compares class code and key rather than the
				// instance.
				if (m_lstClass_modify.IndexOf(this) > -1) return true;
				m_lstClass_modify.Add(this);

				m_Application = m_Rows.Application;

				CheckValues();

				if (IsNew)
				{
					InsertToDb();
				}
				else if (IsModified)
				{
					UpdateToBD();
				}
				else if (!IsModified)
				{
					return false;
				}
				UpdateLinkedRecords();
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "record update error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "record update error", e);
			}
			return true;
		}

		public bool IsValueModified(string a_sColumnName)
		{
			return m_Values[a_sColumnName].Modified;
		}

		/// <summary>
		/// Bounds are checked against m_Values.Count, but the name is read from m_Columns in column
		/// order.
		/// </summary>
		public bool IsValueModified(int a_nIndex)
		{
			if (a_nIndex < 0 || a_nIndex >= m_Values.Count)
				throw new MDBException(this, "index out of range");

			string colName = m_Columns[a_nIndex].Name;
			return m_Values[colName].Modified;
		}

		/// <summary>
		/// Any lookup failure, including an unknown name, is rethrown as MDBException.
		/// </summary>
		public object OldValue(string a_sColumnName)
		{
			try
			{
				return m_Values[a_sColumnName].OldValue;
			}
			catch (MDBException e)
			{
				throw new MDBException(this, "value getting error", e);
			}
			catch (Exception e)
			{
				throw new MDBException(this, "value getting error", e);
			}
		}

		public object OldValue(int a_nIndex)
		{
			if (a_nIndex < 0 || a_nIndex >= m_Values.Count)
				throw new MDBException(this, "index out of range");

			string colName = m_Columns[a_nIndex].Name;
			return m_Values[colName].OldValue;
		}

		/// <summary>
		/// Copies every column's current value in m_Columns order into a new map. Changing the map
		/// does not change the row.
		/// </summary>
		public MDBMap Values
		{
			get
			{
				MDBMap valuesAsMap = new MDBMap();
				foreach (MDBColumn col in m_Columns)
					valuesAsMap.Add(col.Name, m_Values[col.Name].Value);
				return valuesAsMap;
			}
		}

		/// <summary>
		/// Same as Values, but limited to columns whose MDBValue reports Modified.
		/// </summary>
		public MDBMap ModifiedValues
		{
			get
			{
				MDBMap valuesAsMap = new MDBMap();
				foreach (MDBColumn col in m_Columns)
				{
					MDBValue val = m_Values[col.Name];

					//se modificato, aggiunge il dato
					if (val.Modified)
						valuesAsMap.Add(col.Name, val.Value);
				}
				return valuesAsMap;
			}
		}

		/// <summary>
		/// For each link whose target class has CalSql columns, it loads the linked rows. At least
		/// one of those columns' queries must contain the source table name as plain text, so
		/// "ORDERS_LOG" also matches "ORDERS". Each CalSql value is recomputed against the linked
		/// row and compared as trimmed text. Changed values are assigned, and the linked row's
		/// Update is called with the shared m_lstClass_modify list, so cycles stop at rows already
		/// handled.
		/// </summary>
		internal void UpdateLinkedRecords()
		{
			MDBLinks lnks = Class.Table.Links;
			if (lnks.Count == 0)
				return;

			foreach (MDBLink Link in lnks)
			{
				List<MDBColumn> muoti = new List<MDBColumn>();
				string filter;

				// Links without a target table, a target class or column groups are skipped.
				if (Link.ToTable == null || Link.ToTable.GetClass() == null || Link.ToClass.ColumnGroups == null) continue;
				foreach (MDBColumnGroup mDBColumnGroup in Link.ToClass.ColumnGroups)
				{
					foreach (MDBColumn mcol in mDBColumnGroup.Columns)
					{
						if (mcol.DefaultType == EColumnDefaultValue.CalSql)
							muoti.Add(mcol);
					}
				}

				if (muoti.Count == 0) continue;
				if (!muoti.Any(t => t.DefaultValueQuery.Contains(Link.FromTable.Name))) continue;

				filter = null;
				for (int i = 0; i < Link.FromColumns.Count; ++i)
					filter += string.Format(" {0}={1} and ", m_Application.DbProvider.ValidateName(Link.ToColumns[i].Name), m_Application.DbProvider.ValidateValue(OldValue(Link.FromColumns[i].Name)));
				filter = filter.Remove(filter.Length - " and ".Length);

				var ListaRighe = GetLinkedRecords(Link);
				if (ListaRighe.Count == 0 || ListaRighe == null) continue;

				foreach (MDBDataRow LinkedRow in ListaRighe)
				{
					int nModify = 0;
					foreach (var item in muoti)
					{
						var new_value = item.DefaultValue.LoadValue(LinkedRow);

						var new_value_compare = (new_value ?? "").ToString().Trim();
						var old_value_compare = (LinkedRow[item.Name] ?? "").ToString().Trim();

						// Float columns with an OutputFormat are compared after rounding to 6
						// decimals. Example: 1.23456789 and 1.2345679 both become 1.234568, so no
						// update is triggered.
						if (!string.IsNullOrEmpty(item.OutputFormat) && item.DataType == EColumnDataType.Float)
						{
							new_value_compare = !string.IsNullOrEmpty(new_value_compare) ? Math.Round(Convert.ToDouble(new_value_compare), 6).ToString() : "";
							old_value_compare = !string.IsNullOrEmpty(old_value_compare) ? Math.Round(Convert.ToDouble(old_value_compare), 6).ToString() : "";
						}

						if (!new_value_compare.Equals(old_value_compare))
						{
							LinkedRow[item.Name] = new_value;
							nModify++;
						}
					}

					if (nModify > 0)
					{
						// Sharing the list is what lets the linked row's Update recognise rows
						// already written in this chain.
						LinkedRow.m_lstClass_modify = this.m_lstClass_modify;
						LinkedRow.Update();
					}
				}
			}
		}

		#endregion PUBLIC SECTION

		/// <summary>
		/// Empty for new rows. Otherwise the text comes from
		/// MDBDescriptionGenerator.GenerateTooltip.
		/// </summary>
		public string Tooltip
		{
			get
			{
				if (IsNew)
					return string.Empty;

				try
				{
					MDBDescriptionGenerator gen = new MDBDescriptionGenerator(m_Application, Class);
					return gen.GenerateTooltip(this);
				}
				catch (MDBException e)
				{
					throw new MDBException("[MDBDataRow]: description generation error.", e);
				}
				catch (Exception e)
				{
					throw new MDBException("[MDBDataRow]: description generation error.", e);
				}
			}
		}

		/// <summary>
		/// Uses the same filter as GetLinkedRecords and returns how many rows the linked class's
		/// provider loads.
		/// </summary>
		public int getCountRowLink(MDBLink a_Link)
		{
			string filter = GetLinkedFilter(a_Link);

			MDBTable table = a_Link.ToTable;
			MDBClass lclass = table.GetClass();

			if (lclass == null)
				throw new MDBException(this, string.Format("linked table [{0}] doesn't have a class", table.Name));

			MDBClassDataProvider classProvider = lclass.DataProvider;

			classProvider.Filter = filter;
			classProvider.Load();

			return classProvider.Rows.Count;
		}

		public string GetLookupValue(MDBColumn p_col)
		{
			return p_col.GetLookupValue(this[p_col.FieldName]);
		}

		/// <summary>
		/// Recomputes only the first NDoc column and executes the SQL that Update(column) returns.
		/// It does nothing when no such column exists.
		/// </summary>
		public void UpdateNumDoc()
		{
			MDBColumn p_col = m_Columns.Where(p => p.DefaultType == EColumnDefaultValue.NDoc).FirstOrDefault();
			if (p_col == null)
				return;

			m_Application.DbProvider.ExecuteCommand(Update(p_col));
		}

		/// <summary>
		/// Same as UpdateNumDoc, for the first NNote column.
		/// </summary>
		public void UpdateNumNote()
		{
			MDBColumn p_col = m_Columns.Where(p => p.DefaultType == EColumnDefaultValue.NNote).FirstOrDefault();
			if (p_col == null)
				return;

			m_Application.DbProvider.ExecuteCommand(Update(p_col));
		}

		/// <summary>
		/// Parses the lookup parameters out of p_sql for this class and fills each one from this
		/// row's field. It then generates the final SQL, stores it under "parsedQuery" in
		/// p_environmentData, and runs it. Dictionary.Add throws if that key is already present.
		/// Any failure is replaced by an MDBException carrying only the original SQL, with no inner
		/// exception.
		/// </summary>
		public DataTable GetParametricQueryValues(string p_sql, Dictionary<string, object> p_environmentData)
		{
			try
			{
				LookupQueryGenerator queryGenerator = new LookupQueryGenerator(Class);
				MDBLookupParameters parameters = queryGenerator.ParseQuery(p_sql);

				foreach (MDBLookupParameter param in parameters)
					param.Value = this[param.Column.FieldName];

				string sqlQuery = MDBQueryGenerator.Generate(p_sql, parameters);

				// Aggiungo a environmentData il valore parsedQuery, che conterrà la
				// query eseguita dopo aver inserito i parametri
				p_environmentData.Add("parsedQuery", sqlQuery);

				return m_Application.DbProvider.GetTableData(sqlQuery);
			}
			catch (Exception) { throw new MDBException("Unable to retrieve values from parametric query: " + p_sql); }
		}

		/// <summary>
		/// Loads the rule by id. If it has a where_sql condition, it counts rows of this class's
		/// table that match both this row's key filter and that condition. Example filter: "(ID =
		/// 5) and (Status = 1)". The result is true only when that count is positive, and false
		/// when the rule has no condition.
		/// </summary>
		public bool CheckRegola(int p_id_regola)
		{
			TelneVia.DBClasses.Regole.regole r = new TelneVia.DBClasses.Regole.regole(Application);
			r.Load_FromDB(new Load_FromDB_Params() { Campi = "id,where_sql", Filtro = string.Format("id={0}", p_id_regola) });
			if (r.where_sql.HasValue())
			{
				string filter = GetFilterKeys() + " and (" + r.where_sql + ")";
				int count = Application.db.GetDataSingle<int>("select count(1) from " + Application.Vn(Class.TableName) + " where " + filter);
				return (count > 0);
			}
			return false;
		}

		/// <summary>
		/// Only InitSql columns whose current value, as text, fails HasValue receive
		/// DefaultInitValue. Columns that already hold a value keep it.
		/// </summary>
		public void SetAllInitValues()
		{
			foreach(var col in Class.GetColumns().Where(p => p.DefaultType == EColumnDefaultValue.InitSql))
			{
				if (!MDBUtilities.ToString(this[col.FieldName]).HasValue())
					this[col.FieldName] = col.DefaultInitValue;
			}
		}
	}

}
