/*
 * Computes the default value of one column. The constructor reads the stored default text and
 * query strings from a metadata row, and MapType turns that text into an EColumnDefaultValue kind.
 * LoadValueChain then dispatches on the kind to a counter, arithmetic, SQL, geometry,
 * document-count or note-count calculator. Calculated expressions are built by
 * MakeCalculationString, which substitutes $constants and [column] references from the current
 * row. It can recurse into other columns' defaults through LoadValueChain, sharing one list of
 * visited column names to detect cycles. Property setters persist a change through UpdateField
 * before updating the cached field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Text;

namespace TelneVia
{
	/// <summary>
	/// Holds one column's default-value definition; m_eType is derived from m_sValue when loaded
	/// from a row and is kept in step with it by the DefaultType setter.
	/// </summary>
	public class MDBColumnDefaultValue
	{
		private MDBApplication m_Application = null;
		/// <summary>
		/// Owning column whose table, class, data type and length drive every calculation; the
		/// one-argument constructor leaves it null.
		/// </summary>
		private MDBColumn m_ParentColumn = null;
		
		/// <summary>
		/// Raw default text: a tag such as "&lt;CAL&gt;", a pattern containing "&lt;INC&gt;" with
		/// fixed text around it, or a literal user value.
		/// </summary>
		private string m_sValue;
		/// <summary>
		/// Expression template for CAL, CALSQL, INITSQL and ToolTip kinds; LoadValue_Tooltip
		/// overwrites it in memory.
		/// </summary>
		private string m_sQuery;
		/// <summary>
		/// Init query run by LoadInitValue; its CURRENT_USER token is replaced in place on first
		/// use.
		/// </summary>
		private string m_sQueryInitValue;
		private string m_sQueryOrderBy;
		private EColumnDefaultValue m_eType;

		public MDBColumnDefaultValue(MDBApplication a_Application)
		{
			m_Application = a_Application;
		}
		
		public MDBColumnDefaultValue(MDBApplication a_Application, MDBColumn a_Column)
		{
			m_Application	= a_Application;
			m_ParentColumn	= a_Column;
		}

		/// <summary>
		/// Chains to the one-argument constructor for the application, then loads the definition;
		/// the two optional columns are read only when present, otherwise their fields stay null.
		/// </summary>
		public MDBColumnDefaultValue(MDBApplication a_Application, MDBColumn a_Column, DataRow a_row) : this(a_Application)
		{
			m_ParentColumn = a_Column;
			
			m_sValue = a_row["ValoreDefault"].ToString();
			m_eType	= MapType(m_sValue);
			m_sQuery = a_row["OrigineValori"].ToString();
			if ( MDBUtilities.HasColumn(ref a_row, "OrigineValoriInit") ) 
			{
				m_sQueryInitValue = a_row["OrigineValoriInit"].ToString();	
			}
			if ( MDBUtilities.HasColumn(ref a_row, "OrigineValoriOrder")) 
			{
				m_sQueryOrderBy = a_row["OrigineValoriOrder"].ToString();	
			}
		}

		/// <summary>
		/// For Int columns returns max+1 as text, or "1" when the table has no values. For Char
		/// columns the pattern prefix&lt;INC&gt;suffix is filled with the next zero-padded number.
		/// Example "AB&lt;INC&gt;X" with stored max "AB0042X": strip prefix and suffix to get
		/// "0042", width 4, 42+1 = 43, result "AB0043X".
		/// </summary>
		private string CalculateINC()
		{
			string	sQuery;
			int isCharacter;
		
			try
			{
				MDBTable parentTable = m_ParentColumn.Table;
				if( parentTable == null )
					throw new MDBException(this, "column has no table.");

				if( m_ParentColumn.DataType != EColumnDataType.Int && m_ParentColumn.DataType != EColumnDataType.Char )
					throw new MDBException(this, "column <INC> must have type 'char' or 'int'.");

				sQuery = null;

				if (m_ParentColumn.DataType == EColumnDataType.Int)
				{
					sQuery = String.Format("select max({0}) from {1}", m_Application.DbProvider.ValidateName(m_ParentColumn.Name), m_Application.DbProvider.ValidateName(parentTable.Name));
					object result = m_Application.DbProvider.ExecuteScalar(sQuery);
					return result == DBNull.Value ? "1" : (Convert.ToInt32(result) + 1).ToString();
				}

				// The index of the tag equals the prefix length, and is reused below to cut the
				// prefix off the stored maximum.
				isCharacter = m_sValue.IndexOf("<INC>");
				var prefix = m_sValue.Substring(0, isCharacter);
				var sufix = m_sValue.Substring(isCharacter + "<INC>".Length);

				var condition = String.Empty;

				// Provider-specific test that the text between prefix and suffix is numeric, so
				// non-numeric values sharing the prefix and suffix cannot win max(). Any other
				// provider leaves the condition empty. Placeholders {0}, {3} and {6} are filled by
				// the Format call below.
				switch (m_Application.DbProvider.DbProvider)
				{
					case EDbProvider.MSAccess:
						condition = @"and isnumeric(mid({0}, {3}+1, len({0}) - {3} - {6})) = true";
						break;
					case EDbProvider.MSSqlServer:
						condition = @"and isnumeric(substring({0}, {3}+1, len({0}) - {3} - {6})) = 1";
						break;
					case EDbProvider.MySql:
						condition = @"and (substring({0}, {3}+1, length({0}) - {3} - {6}) regexp '^[0-9]+$') = 1";
						break;
					case EDbProvider.PostgreSql:
						condition = @"and (substring({0}, {3}+1, length({0}) - {3} - {6}) ~ '^[0-9]+$') = true";
						break;
				}

				// Arguments map to {0} column, {1} table, {2} column, {3} prefix length, {4}
				// quoted prefix, {5} column, {6} suffix length and {7} quoted suffix. max()
				// compares text, and the fixed-width zero padding applied below gives equal-width
				// numbers whose text order matches their numeric order.
				sQuery = String.Format("select max({0}) from {1} where left({2},{3})={4} and right({5},{6})={7} " + condition, m_Application.DbProvider.ValidateName(m_ParentColumn.Name),
					m_Application.DbProvider.ValidateName(parentTable.Name), 
					m_Application.DbProvider.ValidateName(m_ParentColumn.Name),
					prefix.Length.ToString(),
					m_Application.DbProvider.ValidateValue(prefix),																																								 
					m_Application.DbProvider.ValidateName(m_ParentColumn.Name),
					sufix.Length.ToString(),
					m_Application.DbProvider.ValidateValue(sufix));
				
				object oINC = m_Application.DbProvider.ExecuteScalar(sQuery);

				int megaINC = 0;
				int megaINCLen = 0;

				if( oINC != DBNull.Value )
				{
					string sMegaINC = oINC.ToString().Substring(isCharacter);
					sMegaINC = sMegaINC.Substring(0, sMegaINC.Length - sufix.Length);
					megaINCLen = sMegaINC.Length;
					
					megaINC = int.Parse(sMegaINC);
				}
				else
					megaINCLen = m_ParentColumn.Length - (prefix.Length + sufix.Length);

				string sINC = (megaINC = megaINC + 1).ToString();
				if( sINC.Length == megaINCLen )
					return prefix + sINC + sufix;
		
				// A shorter number is left-padded with zeros; a longer one (e.g. 9999+1 in width
				// 4) falls through to the throw.
				if( sINC.Length < megaINCLen )
					return prefix + new string('0', megaINCLen - sINC.Length) + sINC + sufix;
		
				throw new MDBException(this, "the length of the <INC> value too big.");
			}
			catch( MDBException ex )
			{
				// Every failure, including the checks above, is rewrapped into one MDBException
				// carrying the original as inner exception.
				throw new MDBException(this, "error calculate <INC> value.", ex);
			}
			catch( Exception ex )
			{
				throw new MDBException(this, "error calculate <INC> value.", ex);
			}
		}

		/// <summary>
		/// Returns null when no calculation string could be built, for example when there is no
		/// query or a null operand cannot be defaulted. Char and Memo return the substituted text
		/// unevaluated, and numeric kinds evaluate it with MathParser.
		/// </summary>
		private object CalculateCAL(MDBDataRow a_Row, List<string> a_lstCalls)
		{
			string sCalculationString = null;
			if( !MakeCalculationString(a_Row, ref sCalculationString, a_lstCalls) )
				return null;
			EColumnDataType eDataType = (EColumnDataType) m_ParentColumn.DataType;
			int iDataTypeLength = m_ParentColumn.Length;
			switch( eDataType )
			{
				case EColumnDataType.Char:
				case EColumnDataType.Memo:
					return sCalculationString;
				case EColumnDataType.Float:
					// The length is only checked here; it does not limit the evaluated number.
					if( iDataTypeLength < 0 )
						throw new MDBException(this, "field width can't be negative.");
					double fvalue = 0;
					try
					{
						fvalue = MathParser.Evaluate( sCalculationString );

						// NaN and positive infinity are mapped to 0 here, so the infinity check
						// below is left with negative infinity.
						if( double.IsNaN(fvalue) || fvalue == double.PositiveInfinity )
							fvalue = 0;

					}
					catch( Exception ex )
					{
						throw new MDBException(this, "can't calculate value for field [" + m_ParentColumn.Name + "]. Error: " + ex.Message);					
					}

					if( double.IsInfinity(fvalue) )
						throw new MDBException(this, "can't calculate value for field ["	+ m_ParentColumn.Name + "]. Divide by zero error encountered");
					
					if( double.IsNaN(fvalue) )
						return 0;

					return fvalue;
				case EColumnDataType.Int:
				case EColumnDataType.Boolean:
					double fvalue2 = 0;
					try
					{
						fvalue2 = MathParser.Evaluate( sCalculationString );
						if( double.IsNaN(fvalue2) )
							fvalue2 = 0;
					}
					catch( Exception ex )
					{
						throw new MDBException(this, "can't calculate value for field [" + m_ParentColumn.Name + "]. Error: " + ex.Message);					
					}

					// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2; Boolean
					// columns receive the same integer.
					return (int) fvalue2;
				default:
					return null;
			}
		}

		/// <summary>
		/// Requires the row's class to have exactly one SqlGeometry column. It throws on two or
		/// more, or on none, and sends that column's text through GeomFromWKT and GeomLengthNoVal
		/// on m_Application.db in a scalar select.
		/// </summary>
		private object CalculateLengthLine(MDBDataRow a_Row)
		{
			var cols = a_Row.Class.GetColumns().Where(t => t.DataType == EColumnDataType.SqlGeometry).ToList();
			if (cols.Count() > 1)
			{
				throw new MDBException(this, "Rilevata geometry doppia nella classe");
			}
			else if (cols.Count() < 1)
			{
				throw new MDBException(this, "Nessuna geometry rilevata nella classe");
			}
			string val = a_Row[cols.First().Name].ToString();

			try
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendFormat("select {0} ", m_Application.db.GeomLengthNoVal(m_Application.db.GeomFromWKT(val)));
				
				return m_Application.DbProvider.ExecuteScalar(sb.ToString());
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "can't calculate value for field [" + m_ParentColumn.Name + "]. Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Same single-geometry rule as CalculateLengthLine; the coordinate function is chosen by
		/// m_eType, which LoadValueChain only routes here for X, Y and Z.
		/// </summary>
		private object CalculateGeomCoord(MDBDataRow a_Row)
		{
			var cols = a_Row.Class.GetColumns().Where(t => t.DataType == EColumnDataType.SqlGeometry).ToList();
			if (cols.Count() > 1)
			{
				throw new MDBException(this, "Rilevata geometry doppia nella classe");
			}
			else if (cols.Count() < 1)
			{
				throw new MDBException(this, "Nessuna geometry rilevata nella classe");
			}
			string val = a_Row[cols[0].Name].ToString();
			try
			{
				StringBuilder sb = new StringBuilder();
				string coordFunction = string.Empty;
				switch (m_eType)
				{
					case EColumnDefaultValue.X:
						coordFunction = m_Application.db.GeomCoordXWKT(val);
						break;
					case EColumnDefaultValue.Y:
						coordFunction = m_Application.db.GeomCoordYWKT(val);
						break;
					case EColumnDefaultValue.Z:
						coordFunction = m_Application.db.GeomCoordZWKT(val);
						break;
				}
				
				sb.AppendFormat("select {0} ", coordFunction);

				return m_Application.DbProvider.ExecuteScalar(sb.ToString());
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "can't calculate value for field [" + m_ParentColumn.Name + "]. Error: " + ex.Message);
			}
		}
		
		/// <summary>
		/// Builds the document key "Table!key1,key2" from the class's key columns. For example
		/// table PIPES with keys 12 and A gives "PIPES!12,A", and a null key adds nothing between
		/// commas. It returns the count of matching documents through the CALSQL runner.
		/// </summary>
		private object CalculateNDOC(MDBDataRow a_Row)
		{
			string docKey = m_ParentColumn.Class.Table.Name;
			docKey += "!";
			foreach (var col in m_ParentColumn.Class.GetKeyColumns())
			{
				docKey += a_Row[col.Name]?.ToString();
				docKey += ",";
			}
			// Removes the comma appended after the last key value.
			docKey = docKey.TrimEnd(',');
			string query = "SELECT COUNT(ID) FROM [$$DOCCAT_DOCUMENTS] WHERE [DOC_KEY] = " + m_Application.DbProvider.ValidateValue(docKey);

			return CalculateCALSQL(query);
		}
		/// <summary>
		/// Counts note detail rows linked to a note header whose table name and record key match
		/// this row.
		/// </summary>
		private object CalculateNNote(MDBDataRow a_Row)
		{
			StringBuilder query = new StringBuilder();
			query.AppendLine("SELECT COUNT([$$NOTES_DETAIL].ID) FROM [$$NOTES_DETAIL] join [$$NOTES] ON [$$NOTES_DETAIL].ID_NOTA = [$$NOTES].ID ");
			query.AppendFormat("WHERE [$$NOTES].NomeTabella = {0} AND [$$NOTES_DETAIL].Record_Key = {1}", m_Application.DbProvider.ValidateValue(a_Row.Class.Table.Name), m_Application.DbProvider.ValidateValue(a_Row.Key));
			
			return CalculateCALSQL(query.ToString());
		}

		/// <summary>
		/// CALSQL path: the substituted template is itself the SQL statement; null when no string
		/// could be built.
		/// </summary>
		private object CalculateCALSQL(MDBDataRow a_Row, List<string> a_lstCalls)
		{
			string sCalculationString = null;
			if( !MakeCalculationString(a_Row, ref sCalculationString, a_lstCalls) )
				return null;

			return CalculateCALSQL(sCalculationString);
		}
		/// <summary>
		/// Runs the statement as a scalar; DBNull becomes null, and any error is rewrapped with the
		/// field name and full query text for diagnosis.
		/// </summary>
		private object CalculateCALSQL(string sCalculationString) 
        {
            try
            {
                object oRetVal = m_Application.DbProvider.ExecuteScalar( sCalculationString );
                if( oRetVal == DBNull.Value )
                    return null;

                return oRetVal;
            }
            catch( MDBException ex)
            {
                throw new MDBException(this, "error calculating <CALSQL> value. fieldname:( " + m_ParentColumn.FieldName + " ) query:( " + sCalculationString + " ) ", ex);
            }
            catch( Exception ex )
            {
                throw new MDBException(this, "error calculating <CALSQL> value. fieldname:( " + m_ParentColumn.FieldName + " ) query:( " + sCalculationString + " ) ", ex);
            }
        }

        /// <summary>
        /// New format is chosen when both "{{" and "}}" appear anywhere in the query; callers check
        /// m_sQuery for null first.
        /// </summary>
        private bool IsQueryFormatNew { get { return m_sQuery.IndexOf("{{") != -1 && m_sQuery.IndexOf("}}") != -1; } }

		 /// <summary>
		 /// First pass replaces $name with the application constant's value; unknown names are kept
		 /// as "$name". CalSqlQueryGenerator then parses the result into parameters, each parameter
		 /// gets a value from the row, and GenerateQuery produces the final SQL.
		 /// </summary>
		 private bool MakeCalculationStringNewFormat(MDBDataRow a_Row, ref string a_sCalculationString, List<string> a_lstCalls)
		 {
			if (m_sQuery == null)
				return false;
			var i = 0;
			var queryBuilder = new StringBuilder();
			a_sCalculationString = m_sQuery;
			while (i < a_sCalculationString.Length)
			{
				// A '$' not followed by a name character is dropped, since nothing is appended for
				// an empty name.
				if (a_sCalculationString[i] == '$')
				{
					i++;
					StringBuilder constantFieldName = new StringBuilder();
					// Matches one ASCII letter, digit or underscore; the first other character
					// ends the constant name and is copied by the outer loop.
					Regex regAlphanum = new Regex(@"[0-9]|[a-z]|[A-Z]|[_]");
					while (i < a_sCalculationString.Length)
					{
						
						if (!regAlphanum.IsMatch(a_sCalculationString[i].ToString()))
							break;
						constantFieldName.Append(a_sCalculationString[i++]); // INCREMENTO
					}

					if (constantFieldName.Length > 0)
					{
						var constant = m_Application.Constants[constantFieldName.ToString()];
						if (constant == null)
							queryBuilder.AppendFormat("${0}", constantFieldName.ToString());
						else
							queryBuilder.AppendFormat("{0}", constant.Value);
					}
						
				}
				else
					queryBuilder.Append(a_sCalculationString[i++]);
			}

			var generator = new CalSqlQueryGenerator(m_ParentColumn, queryBuilder.ToString());
			var pars = generator.ParseQuery();
			foreach (MDBParameter par in pars)
			{
				var col = par.Column;
				// Key-type operands take the lookup's value for the row's stored key; parametric
				// lookups are rejected because no parameters are available here.
				if (par.ValueType == CalSqlOprandValueType.Key)
				{
						if (col.Lookup.IsParametric)
							throw new MDBException(this, "calculation string must not be a parametric lookup query.");
						MDBLookupDataProvider dataProvider = col.Lookup.DataProvider;
						// The row is loaded into the provider before GetValue reads the value for
						// the same key.
						dataProvider.LoadRow(a_Row[col.Name]);
						par.Value = dataProvider.GetValue(a_Row[col.Name]);
				}
				else if(col.DefaultType == EColumnDefaultValue.Cal || col.DefaultType == EColumnDefaultValue.CalSql)
				{

						// A dependent calculated column is evaluated recursively with the shared
						// call list, so a cycle back to this column throws.
						par.Value = col.DefaultValue.LoadValueChain(a_Row, a_lstCalls);
				}
				else
				{
					par.Value = a_Row[col.Name];
				}
			}

			a_sCalculationString = generator.GenerateQuery(pars);
			return true;
		 }

		/// <summary>
		/// Old format walks the template once, copying plain characters and replacing $constants
		/// and [column] references. A [name] prefix selects how the value is taken: '-' uses the
		/// raw value, '+' or no prefix uses the lookup display text for ComboBox columns, and '*'
		/// treats the value as a class name. Returns false only when a null operand has no usable
		/// substitute.
		/// </summary>
		private bool MakeCalculationString(MDBDataRow a_Row, ref string a_sCalculationString, List<string> a_lstCalls)
		{
			if (m_sQuery == null)
				return false;
			if (IsQueryFormatNew)
			{
				return MakeCalculationStringNewFormat(a_Row, ref a_sCalculationString, a_lstCalls);
			}
			MDBColumns	columns	= m_ParentColumn.Class.GetColumns();
			string		str		= m_sQuery;
			int			i		= 0;
			int			count	= str.Length;

			StringBuilder		sbRet  = new StringBuilder();
			while( i < count )
			{
				// After a $name, control falls through to the '[' test in the same pass, so
				// "$K[Col]" is handled without an extra iteration.
				if( i < str.Length && str[i] == '$' )
				{
					i++;
					StringBuilder constantFieldName = new StringBuilder();
								Regex regAlphanum = new Regex(@"[0-9]|[a-z]|[A-Z]|[_]");
					while( i < count )
					{
						
						if( !regAlphanum.IsMatch(str[i].ToString())) break;
						constantFieldName.Append(str[i++]); // INCREMENTO
					}

					if (constantFieldName.Length > 0)
					{
						var constant = m_Application.Constants[constantFieldName.ToString()];
						if (constant == null)
							sbRet.AppendFormat("${0}", constantFieldName.ToString());
						else
							sbRet.AppendFormat("{0}", constant.Value);
					}
						
				}
				if( i < str.Length && str[i] == '[' )
				{
					i++;
					StringBuilder columnName = new StringBuilder();
					// Collects the name up to ']', leaving i on the bracket, which the i++ after
					// substitution skips.
					while(str[i] != ']')
						columnName.Append(str[i++]); // INCREMENTO

					if( columnName.Length > 0 )
					{
						bool bOmitParentheses = false;
						bool bForeignClassDefaultValue = false;

						if(columnName[0] == '-')
						{
							columnName.Remove(0, 1);
						}
						else if(columnName[0] == '+')
						{
							columnName.Remove(0, 1);
							bOmitParentheses = true;
						}
						else if(columnName[0] == '*')
						{
							columnName.Remove(0, 1);
							bForeignClassDefaultValue = true;
						}
						else
							bOmitParentheses = true;

						try
						{
							// Looks the name up among the class columns; an unknown name gives a
							// null column, and a failing row read sends control to the catch
							// below.
							MDBColumn col = columns[columnName.ToString()];
						
							object	value	= a_Row[columnName.ToString()];

							if( bOmitParentheses && col != null && col.VisualizationType == EColumnVisualizationType.ComboBox )
							{
								MDBLookupRow row = col.Lookup.DataProviderViewLookUp.LoadRow(a_Row[col.Name]);
								if( row != null )
									value = row.Value;
								else
									value = null;
							}

							// With '*', the column holds a class name. An empty name or an unknown
							// class makes the whole result "select null"; otherwise the value
							// comes from Vn on that class's table name.
							if( bForeignClassDefaultValue )
							{
								string sClassName = MDBUtilities.ToString(a_Row[columnName.ToString()]);
								if( !sClassName.HasValue() )
								{
									a_sCalculationString = "select null";
									return true;
								}

								MDBClass currentClass = col.Application.GetClass(sClassName);

								if( currentClass == null )
								{
									a_sCalculationString = "select null";
									return true;
								}

								value = col.Application.Vn(currentClass.TableName);
							}

							// A null operand whose column is itself calculated (Cal, CalSql,
							// ToolTip) is computed recursively, unless it is this same column.
							if( value == null || value == DBNull.Value )
							{  
								if( col != null )
									if( col.DefaultType == EColumnDefaultValue.Cal || col.DefaultType == EColumnDefaultValue.CalSql || col.DefaultType == EColumnDefaultValue.ToolTip)
									{
										if ( m_ParentColumn != col )
										{
											// When the name occurs more than once in the template
											// it is removed from the call list, so evaluating it
											// again does not trip the loop check in
											// LoadValueChain.
											if( System.Text.RegularExpressions.Regex.Matches(str, col.Name).Count > 1)
												if( a_lstCalls.Contains(col.Name) )
													a_lstCalls.Remove(col.Name);
											value = col.DefaultValue.LoadValueChain(a_Row, a_lstCalls);	// CalculatedDefaultValue
										}
									}
							}

							string sValue = string.Empty;

							// Null substitutes depend on the target. For Cal or a ToolTip operand,
							// numeric-with-numeric gives "0" (e.g. null A in "[A]+4" yields
							// "0+4"), a Char or Memo target gives empty text, and anything else
							// aborts. A CalSql target gets the SQL literal NULL, and any other
							// target gets empty text.
							if( value == null || value == DBNull.Value )
							{
								if( m_ParentColumn.DefaultType == EColumnDefaultValue.Cal || col.DefaultType == EColumnDefaultValue.ToolTip)
								{
									if( ((EColumnDataType) m_ParentColumn.DataType == EColumnDataType.Float || (EColumnDataType) m_ParentColumn.DataType == EColumnDataType.Int ) && 
										((EColumnDataType) col.DataType == EColumnDataType.Float || (EColumnDataType) col.DataType == EColumnDataType.Int)
										)
									{
										sValue = "0";
									}
									else if( (EColumnDataType) m_ParentColumn.DataType == EColumnDataType.Char || (EColumnDataType) m_ParentColumn.DataType == EColumnDataType.Memo)
									{ 
										sValue = string.Empty;
									}
									else 
										return false;
								}
								else 
									if( m_ParentColumn.DefaultType == EColumnDefaultValue.CalSql)
									sValue = "NULL";
							}
							else
							{
								// Non-null values are quoted by the provider; for text targets
								// with display formatting the column's output format is applied
								// first.
								if( m_ParentColumn.DefaultType == EColumnDefaultValue.Cal || col.DefaultType == EColumnDefaultValue.ToolTip)
								{
									if( m_ParentColumn.DataType == EColumnDataType.Char || m_ParentColumn.DataType == EColumnDataType.Memo)
									{
										if (bOmitParentheses)
										{
											value = col.FormatOutputValue(value);
										}
										sValue = m_Application.DbProvider.ValidateValue(value);
									}
									else
										sValue = m_Application.DbProvider.ValidateValue(value);
								}
								else
									sValue = m_Application.DbProvider.ValidateValue(value);
								
							}

							// The provider's quotes are removed for non-SQL targets, for '*'
							// references, and where the template already quotes the reference. For
							// example, '[Code]' in CALSQL with Code = A1 becomes 'A1' rather than
							// ''A1''.
							bool bSqlTarget = m_eType == EColumnDefaultValue.CalSql || m_eType == EColumnDefaultValue.InitSql;
							bool bQuotedInTemplate = sbRet.Length > 0 && sbRet[sbRet.Length - 1] == '\'' && i + 1 < str.Length && str[i + 1] == '\'';

							if( !string.IsNullOrEmpty(sValue) && sValue.Length > 1 && sValue[0] == '\'' && sValue[sValue.Length - 1] == '\'' && (!bSqlTarget || bQuotedInTemplate || bForeignClassDefaultValue)) // i valori delle colonne tipo Memo o Char sono messi tra apici black automatico
								sValue = sValue.Substring(1, sValue.Length-2);


							sbRet.Append(sValue);
							// Steps past the closing ']'; continue then skips the plain-copy step
							// for this pass.
							i++;
						}
						catch( Exception )
						{
							// A reference that cannot be resolved is written back into the output
							// as " [name]" and scanning continues.
							sbRet.AppendFormat(" [{0}]", columnName.ToString());
							i++;
						}
						continue;
					}
				}

				if( i < str.Length )
					sbRet.Append(str[i++]);
			}
			
			a_sCalculationString = sbRet.ToString();
			return true;
		}

		/// <summary>
		/// Acts only when a_sTemplate names a column of the parent table. It then sets the data
		/// type to the parent column's and, for a ComboBox, swaps the value for its lookup value.
		/// Any exception leaves both arguments as they were.
		/// </summary>
		private void CheckLookup(string a_sTemplate, ref object a_Value, ref EColumnDataType a_eDataType)
		{
			try
			{
				MDBTable parentTable = m_ParentColumn.Table;
				if( parentTable == null )
					throw new MDBException(this, "column has no table.");

				MDBColumns cols = parentTable.GetColumns();
				if( cols[a_sTemplate] == null )
					return;

				a_eDataType = (EColumnDataType) m_ParentColumn.DataType;
				if( m_ParentColumn.VisualizationType == EColumnVisualizationType.ComboBox )
				{
					MDBLookupDataProvider dp = m_ParentColumn.Lookup.DataProvider;
					a_Value = dp.GetValue(a_Value);
				}
			}
			catch( MDBException ) 
			{
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// When a_sTemplate names a column of the parent table and this column is Cal or CalSql, it
		/// recomputes a_Value through LoadValueChain. Errors are swallowed, leaving a_Value
		/// unchanged, but a missing table still throws.
		/// </summary>
		private void CheckCALDependency(MDBDataRow a_Row, ref List<string> a_lstCalls, string a_sTemplate, ref object a_Value)
		{
			MDBTable parentTable = m_ParentColumn.Table;
			if( parentTable == null )
				throw new MDBException(this, string.Format("column {0} has no table.", m_ParentColumn.Name));

			MDBColumns cols = parentTable.GetColumns();
			if( cols[a_sTemplate] == null )
				return;

			try
			{
				if( m_ParentColumn.DefaultType == EColumnDefaultValue.Cal || m_ParentColumn.DefaultType == EColumnDefaultValue.CalSql)
					a_Value = LoadValueChain( a_Row, a_lstCalls );
			}
			catch( MDBException )
			{
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Text containing "&lt;INC&gt;" anywhere maps to Inc, so prefix and suffix patterns are
		/// recognised. The case-sensitive search means "ab&lt;inc&gt;" becomes UserDefined. Other
		/// tags match case-insensitively as whole text, and any other non-empty text is a
		/// UserDefined literal.
		/// </summary>
		private static EColumnDefaultValue MapType(string a_sValue) 
		{
			if (string.IsNullOrEmpty(a_sValue))
				return EColumnDefaultValue.None;

			if( a_sValue.IndexOf("<INC>") != -1)
				return EColumnDefaultValue.Inc;

			switch (a_sValue.ToUpper())
			{
				case "<CAL>":
					return EColumnDefaultValue.Cal;
				case "<CALSQL>":
					return EColumnDefaultValue.CalSql;
				case "<W>":
					return EColumnDefaultValue.Width;
				case "<H>":
					return EColumnDefaultValue.Height;
				case "<D>":
					return EColumnDefaultValue.Diameter;
				case "<LEN>":
					return EColumnDefaultValue.Length;
				case "<ZS>":
					return EColumnDefaultValue.ZS;
				case "<ZE>":
					return EColumnDefaultValue.ZE;
				case "<ROT>":
					return EColumnDefaultValue.Rotation;
				case "<ROT_GRADI>":
					return EColumnDefaultValue.RotationDegrees;
				case "<XSC>":
					return EColumnDefaultValue.XScale;
				case "<YSC>":
					return EColumnDefaultValue.YScale;
				case "<ZSC>":
					return EColumnDefaultValue.ZScale;
				case "<X>":
					return EColumnDefaultValue.X;
				case "<Y>":
					return EColumnDefaultValue.Y;
				case "<Z>":
					return EColumnDefaultValue.Z;
				case "<AREA>":
					return EColumnDefaultValue.Area;
				case "<PERIMETER>":
					return EColumnDefaultValue.Perimeter;
				case "<BLK>":
					return EColumnDefaultValue.Block;
				case "<LEN2D>":
					return EColumnDefaultValue.Length2D;

				case "<LLX>":
					return EColumnDefaultValue.LLX;
				case "<LLY>":
					return EColumnDefaultValue.LLY;
				case "<URX>":
					return EColumnDefaultValue.URX;
				case "<URY>":
					return EColumnDefaultValue.URY;
				case "<MN>":
					return EColumnDefaultValue.MapName;
				case "<WKT>":
					return EColumnDefaultValue.Geometry;
				case "<NDOC>":
					return EColumnDefaultValue.NDoc;
				case "<NNOTE>":
					return EColumnDefaultValue.NNote;
				case "<INITSQL>":
					return EColumnDefaultValue.InitSql;
				case "<TOOLTIP>":
					return EColumnDefaultValue.ToolTip; 
				

				case "<HTXT>":
					return EColumnDefaultValue.HText;
				case "<LAYER>":
					return EColumnDefaultValue.Layer;
				case "<OBJTYPE>":
					return EColumnDefaultValue.ObjectType;
				case "<TXTSTR>":
					return EColumnDefaultValue.TextString;
				default:
					return EColumnDefaultValue.UserDefined;
			}
		}

		/// <summary>
		/// Reverse mapping used when DefaultType is set; None, UserDefined and any unlisted kind
		/// map to empty text.
		/// </summary>
		private static string MapType(EColumnDefaultValue a_eType) 
		{
			switch( a_eType )
			{
				case EColumnDefaultValue.Inc:
					return "<INC>";
				case EColumnDefaultValue.Cal:
					return "<CAL>";
				case EColumnDefaultValue.CalSql:
					return "<CALSQL>";
				case EColumnDefaultValue.Width:
					return "<W>";
				case EColumnDefaultValue.Height:
					return "<H>";
				case EColumnDefaultValue.Diameter:
					return "<D>";
				case EColumnDefaultValue.Length:
					return "<LEN>";
				case EColumnDefaultValue.Length2D:
					return "<LEN2D>";
				case EColumnDefaultValue.ZS:
					return "<ZS>";
				case EColumnDefaultValue.ZE:
					return "<ZE>";
				case EColumnDefaultValue.Rotation:
					return "<ROT>";
				case EColumnDefaultValue.RotationDegrees:
					return "<ROT_GRADI>";
				case EColumnDefaultValue.XScale:
					return "<XSC>";
				case EColumnDefaultValue.YScale:
					return "<YSC>";
				case EColumnDefaultValue.ZScale:
					return "<ZSC>";
				case EColumnDefaultValue.X:
					return "<X>";
				case EColumnDefaultValue.Y:
					return "<Y>";
				case EColumnDefaultValue.Z:
					return "<Z>";
				case EColumnDefaultValue.Area:
					return "<AREA>";
				case EColumnDefaultValue.Perimeter:
					return "<PERIMETER>";
				case EColumnDefaultValue.Block:
					return "<BLK>";

				case EColumnDefaultValue.LLX:
					return "<LLX>";
				case EColumnDefaultValue.LLY:
					return "<LLY>";
				case EColumnDefaultValue.URX:
					return "<URX>";
				case EColumnDefaultValue.URY:
					return "<URY>";
				case EColumnDefaultValue.MapName:
					return "<MN>";
				case EColumnDefaultValue.Geometry:
					return "<WKT>";
				case EColumnDefaultValue.NDoc:
					return "<NDOC>";
				case EColumnDefaultValue.NNote:
					return "<NNOTE>";
				case EColumnDefaultValue.InitSql:
					return "<INITSQL>";				
				case EColumnDefaultValue.ToolTip:
					return "<TOOLTIP>";

				case EColumnDefaultValue.HText:
					return "<HTXT>";
				case EColumnDefaultValue.Layer:
					return "<LAYER>";
				case EColumnDefaultValue.ObjectType:
					return "<OBJTYPE>";
				case EColumnDefaultValue.TextString:
					return "<TXTSTR>";
				default:
					return "";
			}
		}

		/// <summary>
		/// Writes one field of the $$S_Users row identified by this column's table name
		/// (NomeTabella) and column name (NomeCampo); errors are rewrapped with the field name.
		/// </summary>
		private void UpdateField(string a_sField, Object a_Value)
		{
			if( m_ParentColumn.Table == null )
				throw new MDBException(this, "column has no table.");

			try
			{
				MDBMap oFieldsMap = new MDBMap();
				oFieldsMap.Add(a_sField, a_Value);

				MDBMap oMatchMap = new MDBMap();
				oMatchMap.Add("NomeTabella", m_ParentColumn.Table.Name);
				oMatchMap.Add("NomeCampo", m_ParentColumn.Name);
				
				m_Application.DbProvider.UpdateFields("$$S_Users", oFieldsMap, oMatchMap);
			}
			catch( MDBException ex )
			{
				throw new MDBException(this, "can't update field [" + a_sField + "].", ex);
			}
			catch( Exception ex )
			{
				throw new MDBException(this, "can't update field [" + a_sField + "].", ex);
			}
		}

		/// <summary>
		/// Asks the provider for the table's identity value; this does not use the &lt;INC&gt;
		/// pattern handled by CalculateINC.
		/// </summary>
		internal object LoadValueInc()
		{
			return m_Application.DbProvider.GetIdentityValue(m_ParentColumn.Table);
		}

		/// <summary>
		/// Starts each top-level evaluation with an empty call list, so cycle detection covers only
		/// this one chain.
		/// </summary>
		internal object LoadValue(MDBDataRow a_Row)
		{
			List<string>	lstCalls = new List<string>();
			return LoadValueChain(a_Row, lstCalls);
		}
		internal object LoadValue_Tooltip(MDBDataRow a_Row)
		{
			var lstCalls = new List<string>();
			// Replaces the in-memory query with the class's tooltip fields without calling
			// UpdateField, so nothing is saved, but later calculations on this instance use the
			// replaced template.
			m_sQuery = a_Row.Class.TooltipFields;
			return LoadValueChain(a_Row, lstCalls);
		}

		/// <summary>
		/// For InitSql, runs the init query after replacing CURRENT_USER with the user's ID; DBNull
		/// gives null. A query starting with '&lt;' (a tag) yields null without running,
		/// UserDefined returns its literal, and every other kind yields null.
		/// </summary>
		internal object LoadInitValue()
		{
			if( DefaultType == EColumnDefaultValue.InitSql && !string.IsNullOrEmpty(m_sQueryInitValue) )
			{
				m_sQueryInitValue = m_sQueryInitValue.Replace("CURRENT_USER", m_Application.CurrentUser.ID.ToString());
				if (m_sQueryInitValue.Trim().StartsWith("<"))
				{
					return null;
				}

				object oRetVal = m_Application.DbProvider.ExecuteScalar(m_sQueryInitValue);
				if( oRetVal != DBNull.Value )
					return oRetVal;
			}
			else if( DefaultType == EColumnDefaultValue.UserDefined )
			{
				return Value;
			}
			
			return null;
		}

		/// <summary>
		/// Adds this column to the call list before dispatch and never removes it. For example, A's
		/// expression uses B and B's uses A: the list becomes [A, B], and reaching A again throws.
		/// Names compare case-insensitively, and a null list disables the check.
		/// </summary>
		internal object LoadValueChain(MDBDataRow a_Row, List<string> a_lstCalls)
		{
			if( a_lstCalls != null )
			{
				Predicate<string>	pp	 = delegate(string a_sExistedColumn)
				{
					return(string.Compare(a_sExistedColumn, m_ParentColumn.Name, true) == 0);
				};

				if( a_lstCalls.Exists(pp) )
					throw new MDBException(this, "Calculation is got caught in an endless loop");
				
				a_lstCalls.Add(m_ParentColumn.Name);
			}
			
			switch( m_eType )
			{
				case EColumnDefaultValue.Inc:
					return CalculateINC();
				case EColumnDefaultValue.Cal:
					return CalculateCAL(a_Row, a_lstCalls);
				case EColumnDefaultValue.CalSql:
					return CalculateCALSQL(a_Row, a_lstCalls);
				case EColumnDefaultValue.Length:
					return CalculateLengthLine(a_Row);
				case EColumnDefaultValue.NDoc:
					return CalculateNDOC(a_Row);
				case EColumnDefaultValue.NNote:
					return CalculateNNote(a_Row);
				case EColumnDefaultValue.InitSql:
					return CalculateCALSQL(a_Row, a_lstCalls);
				case EColumnDefaultValue.ToolTip:
					return CalculateCAL(a_Row, a_lstCalls);
				case EColumnDefaultValue.X:
				case EColumnDefaultValue.Y:
				case EColumnDefaultValue.Z:
					return CalculateGeomCoord(a_Row);
			}

			// Kinds without a calculator return the raw default text, e.g. a UserDefined literal
			// or an unhandled tag such as "<W>".
			return m_sValue;
		}
		#region Properties

		public string Value
		{
			get
			{
				return m_sValue;
			}
			set
			{
				// The database is updated before the field, so if UpdateField throws the cached
				// value is unchanged. m_eType is not recomputed from the new text.
				if( string.Equals(m_sValue, value) )
					return;

				UpdateField("ValoreDefault", value);
				m_sValue = value;
			}
		}


		public EColumnDefaultValue DefaultType
		{
			get
			{
				return m_eType;
			}
			// An unchanged kind or one rejected by CheckValue is ignored silently. Otherwise the
			// tag text is saved and both fields are set, so setting Inc leaves bare "<INC>" with
			// no prefix or suffix.
			set
			{
				if( m_eType == value )					
					return;
				if (!CheckValue(value))
				{
					return;
				}
				string strVal = MapType(value);

				UpdateField("ValoreDefault", strVal);
				m_eType		= value;
				m_sValue	= strVal;
			}
		}

		/// <summary>
		/// Inc is accepted only for Int, Char and Float columns; every other kind is accepted for
		/// any column.
		/// </summary>
		private bool CheckValue(EColumnDefaultValue a_DefaultValue)
		{
            if (a_DefaultValue == EColumnDefaultValue.Inc)
            {
                if (m_ParentColumn.DataType != EColumnDataType.Int && m_ParentColumn.DataType != EColumnDataType.Char && m_ParentColumn.DataType != EColumnDataType.Float)
                    return false;

            }

			return true;
		}

		public string Query
		{
			get
			{
				return m_sQuery;
			}
			set
			{
				// Comparison ignores case, so a change only in letter case is neither saved nor
				// cached; the same holds for the two setters below.
				if( string.Compare(m_sQuery, value, true) == 0 )					
					return;

				UpdateField("OrigineValori", value);
				m_sQuery = value;
			}
		}

		public string QueryInitValue
		{
			get
			{
				return m_sQueryInitValue;
			}
			set
			{
				if( string.Compare(m_sQueryInitValue, value, true) == 0 )					
					return;

				UpdateField("OrigineValoriInit", value);
				m_sQueryInitValue = value;
			}
		}

		public string QueryOrder
		{
			get
			{
				return m_sQueryOrderBy;
			}
			set
			{
				if( string.Compare(m_sQueryOrderBy, value, true) == 0 )					
					return;

				UpdateField("OrigineValoriOrder", value);
				m_sQueryOrderBy = value;
			}
		}

		/// <summary>
		/// True for kinds computed from the row when loaded; Inc and InitSql are not counted here.
		/// </summary>
		public bool IsCalculatedField
		{
			get
			{
				return DefaultType == EColumnDefaultValue.Cal || DefaultType == EColumnDefaultValue.CalSql || DefaultType == EColumnDefaultValue.NDoc || DefaultType == EColumnDefaultValue.NNote || DefaultType == EColumnDefaultValue.ToolTip || DefaultType == EColumnDefaultValue.Length || DefaultType == EColumnDefaultValue.X || DefaultType == EColumnDefaultValue.Y || DefaultType == EColumnDefaultValue.Z;
			}
		}

		#endregion
	}
}
