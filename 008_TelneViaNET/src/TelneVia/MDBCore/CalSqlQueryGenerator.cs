/*
 * Turns a calculated-column query template into parameters and back into SQL. ParseQuery scans for
 * {{...}} blocks, reads the ColumnName and ValueType settings in each into an MDBParameter whose
 * Index is its position, and records each block's character range, braces included, in
 * TemplateIndexes. GenerateQuery takes a parameter set built that way and replaces every block
 * with the provider's literal for the parameter's Value. It works from the original template text
 * and tracks the shifted ranges in CurrentIndexes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelneVia
{
	internal class CalSqlQueryGenerator
	{
		protected MDBColumn m_Column;
		protected string m_sQuery;
		internal CalSqlQueryGenerator(MDBColumn a_Column, string a_sQuery)
		{
			this.m_Column = a_Column;
			this.m_sQuery = a_sQuery;
		}
		// fill CalSqlColumn's Parameters
		internal MDBParameters ParseQuery()
		{
			MDBParameters pars = new MDBParameters(this.m_Column);
			string query = this.m_sQuery;
			pars.TemplateIndexes = new List<int[]>();
			int startIndex = 0;
			int endIndex;
			while (true)
			{
				// An unclosed {{ ends the scan, keeping the blocks found so far.
				startIndex = query.IndexOf("{{", startIndex);
				if (startIndex == -1)
					break;
				endIndex = query.IndexOf("}}", startIndex);
				if (endIndex == -1)
					break;
				var pBlock = query.Substring(startIndex + 2, endIndex - startIndex - 2);

				var pIndexes = new Dictionary<int, string>();
				var sortInd = new List<int>();
				var ind = pBlock.IndexOf("ColumnName", StringComparison.OrdinalIgnoreCase);
				if (ind != -1)
				{
					pIndexes.Add(ind, "ColumnName");
					sortInd.Add(ind);
				}
				ind = pBlock.IndexOf("ValueType", StringComparison.OrdinalIgnoreCase);
				if (ind != -1)
				{
					pIndexes.Add(ind, "ValueType");
					sortInd.Add(ind);
				}
				sortInd.Sort();
				var pP = new MDBParameter();
				pP.Index = pars.Count;
				int pC = 0;
				foreach (int i in sortInd)
				{
					pC++;
					// Each setting runs from its keyword to the next keyword; the text after the
					// first = is kept and commas and spaces are trimmed. {{ColumnName=Qty,
					// ValueType=2}} gives column Qty and value type 2, and a non-integer ValueType
					// throws.
					string pV = pC == sortInd.Count ? pBlock.Substring(i) : pBlock.Substring(i, sortInd[pC] - i);
					pV = pV.Substring(pV.IndexOf('=') + 1);
					pV = pV.Trim(',', ' ');
					if (string.Compare(pIndexes[i], "ColumnName", true) == 0) { pP.Column = this.m_Column.Class.GetColumns()[pV]; }
					else if (string.Compare(pIndexes[i], "ValueType", true) == 0) { pP.ValueType = Int32.Parse(pV); }
				}
				pars.Add(pP);
				// The range covers both pairs of braces, so the whole block is replaced later.
				pars.TemplateIndexes.Add(new int[] { startIndex, endIndex + 2 });
				startIndex = endIndex;
			}
			return pars;
		}
		internal string GenerateQuery(MDBParameters p_Parameters)
		{
			try
			{
				if (!p_Parameters.IsInitialized)
				{
					return string.Empty;
				}
				var pSb = new StringBuilder(this.m_sQuery);
				if (p_Parameters.CurrentIndexes == null)
				{
					p_Parameters.CurrentIndexes = new List<int[]>();
				}
				else
				{
					p_Parameters.CurrentIndexes.Clear();
				}


				foreach (MDBParameter par in p_Parameters)
				{
					p_Parameters.CurrentIndexes.Add(new int[] { p_Parameters.TemplateIndexes[par.Index][0], p_Parameters.TemplateIndexes[par.Index][1] });
				}
				foreach (MDBParameter par in p_Parameters)
				{
					var pTemplOriginalRange = p_Parameters.TemplateIndexes[par.Index][1] - p_Parameters.TemplateIndexes[par.Index][0];
					var pFormattedParLength = p_Parameters.Application.DbProvider.ValidateValue(par.Value).Length;
					// Each replacement changes the text length by the difference between block and
					// literal, and that delta moves the end of this range and both ends of every
					// later one. An 18-character block at 5..23 replaced by a two-character
					// literal shifts a later 30..48 to 14..32. This relies on parameters being
					// visited in ascending Index order.
					var pDeltaRange = pTemplOriginalRange - pFormattedParLength;
					p_Parameters.CurrentIndexes[par.Index][1] = p_Parameters.CurrentIndexes[par.Index][1] - pDeltaRange;
					for (int i = par.Index + 1; i < p_Parameters.TemplateIndexes.Count; i++)
					{
						p_Parameters.CurrentIndexes[i][0] = p_Parameters.CurrentIndexes[i][0] - pDeltaRange;
						p_Parameters.CurrentIndexes[i][1] = p_Parameters.CurrentIndexes[i][1] - pDeltaRange;
					}

					var pFormattedPar = p_Parameters.Application.DbProvider.ValidateValue(par.Value);
					pSb.Remove(p_Parameters.CurrentIndexes[par.Index][0], pTemplOriginalRange);
					pSb.Insert(p_Parameters.CurrentIndexes[par.Index][0], pFormattedPar);
				}
				return pSb.ToString();
			}
			catch (Exception ex)
			{
				throw new MDBException(this, "query generation error", ex);
			}
		}
	}
}
