using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelneVia.DbProviderModels
{
	/// <summary>
	/// Modello restituito dalle api.
	/// </summary>
	public interface IApiModel { }
}

namespace TelneVia
{
	/// <summary>
	/// Tipo di valore di un operando delle colonne calcolate (ValueType=... nel blocco {{}}): Key = valore decodificato dalla lookup.
	/// </summary>
	internal static class CalSqlOprandValueType
	{
		internal const int Value = 0;
		internal const int Key = 1;
	}

	/// <summary>
	/// Parametri di una query template: blocchi {{ColumnName=..., ValueType=..., Label=..., ControlType=...}} (o [[...]])
	/// che vengono sostituiti dal valore del parametro.
	/// </summary>
	internal static class TemplateQuery
	{
		internal class Block
		{
			internal int Start, End;
			internal Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		internal static List<Block> Parse(string a_sQuery)
		{
			List<Block> l_ret = new List<Block>();
			for (int i = 0; a_sQuery != null && i < a_sQuery.Length - 1; i++)
			{
				string l_sOpen = a_sQuery.Substring(i, 2);
				if (l_sOpen != "{{" && l_sOpen != "[[")
					continue;
				int l_nEnd = a_sQuery.IndexOf(l_sOpen == "{{" ? "}}" : "]]", i + 2);
				if (l_nEnd == -1)
					break;
				Block l_Block = new Block { Start = i, End = l_nEnd + 2 };
				foreach (string l_sPair in a_sQuery.Substring(i + 2, l_nEnd - i - 2).Split(','))
				{
					int l_nEq = l_sPair.IndexOf('=');
					if (l_nEq > 0)
						l_Block.Values[l_sPair.Substring(0, l_nEq).Trim()] = l_sPair.Substring(l_nEq + 1).Trim();
				}
				l_ret.Add(l_Block);
				i = l_Block.End - 1;
			}
			return l_ret;
		}

		internal static string Get(Block a_Block, string a_sKey)
		{
			return a_Block.Values.TryGetValue(a_sKey, out string l_sValue) ? l_sValue : null;
		}

		/// <summary>
		/// Sostituisce i blocchi con i valori dei parametri (per indice); stringa vuota se un parametro non è inizializzato.
		/// </summary>
		internal static string Generate<T>(BaseParameters<T> a_Parameters, string a_sTemplateQuery) where T : MDBParameter
		{
			if (!a_Parameters.IsInitialized)
				return string.Empty;
			List<Block> l_Blocks = Parse(a_sTemplateQuery);
			StringBuilder l_sb = new StringBuilder(a_sTemplateQuery);
			foreach (T l_Par in ((IEnumerable<T>)a_Parameters).Where(p => p.Index < l_Blocks.Count).OrderByDescending(p => p.Index))
			{
				Block l_Block = l_Blocks[l_Par.Index];
				string l_sValue = l_Par.Column != null ? a_Parameters.Application.DbProvider.ValidateValue(l_Par.Value, l_Par.Column)
					: a_Parameters.Application.DbProvider.ValidateValue(l_Par.Value);
				l_sb.Remove(l_Block.Start, l_Block.End - l_Block.Start).Insert(l_Block.Start, l_sValue);
			}
			return l_sb.ToString();
		}
	}

	/// <summary>
	/// Generatore delle query parametriche delle lookup (colonne della classe).
	/// </summary>
	internal class LookupQueryGenerator
	{
		private MDBClass m_Class;

		internal LookupQueryGenerator(MDBClass a_Class)
		{
			m_Class = a_Class;
		}

		internal bool IsQueryParametric(string a_sQuery)
		{
			return TemplateQuery.Parse(a_sQuery).Count > 0;
		}

		internal MDBLookupParameters ParseQuery(string a_sQuery)
		{
			MDBLookupParameters l_Parameters = new MDBLookupParameters(m_Class);
			foreach (TemplateQuery.Block l_Block in TemplateQuery.Parse(a_sQuery))
				l_Parameters.Add(new MDBLookupParameter(m_Class.GetColumns()[TemplateQuery.Get(l_Block, "ColumnName") ?? string.Empty],
					MDBUtilities.ToInt(TemplateQuery.Get(l_Block, "ValueType")), l_Parameters.Count));
			return l_Parameters;
		}

		internal string GenerateQuery(MDBLookupParameters a_Parameters, string a_sTemplateQuery)
		{
			return TemplateQuery.Generate(a_Parameters, a_sTemplateQuery);
		}
	}

	/// <summary>
	/// Generatore delle query dei filtri parametrici.
	/// </summary>
	internal class FilterQueryGenerator
	{
		private MDBFilter m_Filter;

		internal FilterQueryGenerator(MDBFilter a_Filter)
		{
			m_Filter = a_Filter;
		}

		internal MDBFilterParameters ParseQuery(string a_sQuery)
		{
			MDBFilterParameters l_Parameters = new MDBFilterParameters(m_Filter);
			foreach (TemplateQuery.Block l_Block in TemplateQuery.Parse(a_sQuery))
			{
				string l_sColumn = TemplateQuery.Get(l_Block, "ColumnName");
				l_Parameters.Add(new MDBFilterParameter(l_sColumn == null ? null : m_Filter.Class?.GetColumns()[l_sColumn],
					MDBUtilities.ToInt(TemplateQuery.Get(l_Block, "ValueType")), TemplateQuery.Get(l_Block, "Label") ?? l_sColumn,
					(EFilterColumnType)MDBUtilities.ToInt(TemplateQuery.Get(l_Block, "ControlType")), l_Parameters.Count));
			}
			return l_Parameters;
		}

		internal string GenerateQuery(MDBFilterParameters a_Parameters, string a_sTemplateQuery)
		{
			return TemplateQuery.Generate(a_Parameters, a_sTemplateQuery);
		}
	}
}
