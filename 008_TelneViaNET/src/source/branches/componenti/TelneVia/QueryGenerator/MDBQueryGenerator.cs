using System.Data.OleDb;

namespace TelneVia
{
    /// <summary>
    /// Classe factory del generatore di query.
    /// </summary>
    public static class MDBQueryGenerator
    {
        /// <summary>
        /// Genera la query SQL.
        /// </summary>
        /// <param name="a_sTemplateQuery">Query in versione template da cui ricavare una clausola where.</param>
        /// <param name="a_Parameters">Parametri da usare per il confronto.</param>
        /// <returns>La query vera e propria già completa di where.</returns>
        public static string Generate(string a_sTemplateQuery, SOLVIRIOParameters a_Parameters )
        {
            //Se si tratta di un filtro..
            if (a_Parameters is MDBFilterParameters)
            {
                // Filter parameters are tested before lookup parameters, so an object that is both
                // is always handled as a filter.
                MDBFilterParameters filterParams = a_Parameters as MDBFilterParameters;
                //si genera una query tramite il filterquerygenerator
                FilterQueryGenerator filterGenerator = new FilterQueryGenerator(filterParams.Filter);
                // The filter generator completes the template query with a where clause built from
                // the filter.
                return filterGenerator.GenerateQuery(filterParams, a_sTemplateQuery);
            }
            else if (a_Parameters is MDBLookupParameters)
            {
                MDBLookupParameters lookupParams = a_Parameters as MDBLookupParameters;
                LookupQueryGenerator lookupGenerator = new LookupQueryGenerator(lookupParams.Class);
                return lookupGenerator.GenerateQuery(lookupParams, a_sTemplateQuery);
            }
            // Any other parameter type gives an empty string, not the template, so the caller gets
            // no query at all.
            return string.Empty;
        }
    }
}
