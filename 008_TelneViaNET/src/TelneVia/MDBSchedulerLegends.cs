/*
 * Loads the scheduler legends of one class for the current user from the $$SCHED_LEGENDS table and
 * answers which legend applies to a given value. The constructor reads every row for the class
 * code whose USERID is the current user or 0. Then, for type 1 and type 2 separately, it adds the
 * current user's rows if there are any and otherwise all rows of that type, which leaves only the
 * USERID 0 ones. AddLegend turns each chosen row into an MDBSchedulerLegend, and
 * get_LegendsForValue searches the finished list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TelneVia
{
    public class MDBSchedulerLegends
    {
        private string m_sClassCode = string.Empty;
        private List<MDBSchedulerLegend> m_sLegends;

        public string ClassCode
        {
            get { return m_sClassCode; }
        }

        public List<MDBSchedulerLegend> Legends
        {
            get { return this.m_sLegends; }
        }

        public MDBSchedulerLegends(MDBClass p_Class)
        {
            string sQuery = string.Format("SELECT * FROM {0} WHERE {1} = {2} AND (({3}={4}) OR ({3} = 0))"
                , p_Class.Application.DbProvider.ValidateName("$$SCHED_LEGENDS")
                , p_Class.Application.DbProvider.ValidateName("CLASSCODE")
                , p_Class.Application.DbProvider.ValidateValue(p_Class.Code)
                , p_Class.Application.DbProvider.ValidateName("USERID")
                , p_Class.Application.DbProvider.ValidateValue(p_Class.Application.CurrentUser.ID));

            // Created before the empty check, so Legends is an empty list rather than null when
            // the class has no legends.
            m_sLegends = new List<MDBSchedulerLegend>();

            using (DataTable l_Table = p_Class.Application.DbProvider.GetTableData(sQuery))
            {
                if (l_Table.Rows.Count == 0) //Non ci sono legende definite per questa classe
                    return;
                else
                {
                    DataRow[] rows = l_Table.Select("TYPE=1 AND USERID=" + p_Class.Application.CurrentUser.ID);
                    if (rows.Length > 0)
                    {
                        foreach (DataRow l_Row in rows)
                        {
                            AddLegend(p_Class, l_Row);
                        }
                    }
                    else
                    {
                        rows = l_Table.Select("TYPE=1");
                        if (rows.Length > 0)
                        {
                            foreach (DataRow l_Row in rows)
                            {
                                AddLegend(p_Class, l_Row);
                            }
                        }
                    }
                    // Type 2 is chosen independently of type 1, so a user can get their own type 1
                    // legends together with shared type 2 ones.
                    rows = l_Table.Select("TYPE=2 AND USERID=" + p_Class.Application.CurrentUser.ID);
                    if (rows.Length > 0)
                    {
                        foreach (DataRow l_Row in rows)
                        {
                            AddLegend(p_Class, l_Row);
                        }
                    }
                    else
                    {
                        rows = l_Table.Select("TYPE=2");
                        if (rows.Length > 0)
                        {
                            foreach (DataRow l_Row in rows)
                            {
                                AddLegend(p_Class, l_Row);
                            }
                        }
                    }
                }
            }
        }

        private void AddLegend(MDBClass p_Class, DataRow p_Row)
        {
            // A row is kept when its NOMECAMPO is a column of the class or it has an external
            // text; in the second case Column may be null. Missing colors default to black text on
            // a white background.
            if (p_Class.GetColumns()[p_Row["NOMECAMPO"].ToString()] != null || p_Row["ORIGINE_VALORI_EXTERNAL"] != DBNull.Value)
                m_sLegends.Add(new MDBSchedulerLegend(p_Class.GetColumns()[p_Row["NOMECAMPO"].ToString()], p_Row["NOMECAMPO"].ToString(), p_Row["VALORECAMPO"].ToString(), p_Row["TEXTCOLOR"].Equals(DBNull.Value) ? "#000000" : p_Row["TEXTCOLOR"].ToString(), p_Row["BGCOLOR"].Equals(DBNull.Value) ? "#FFFFFF" : p_Row["BGCOLOR"].ToString(), (ESchedulerLegendType)Convert.ToInt16(p_Row["TYPE"]), Convert.ToInt16(p_Row["USERID"]), p_Row["ORIGINE_VALORI_EXTERNAL"].ToString()));
        }

        public MDBSchedulerLegend get_LegendsForValue(ESchedulerLegendType p_LegendType, string p_Value)
        {
            IEnumerable<MDBSchedulerLegend> l_legends = Legends.Where(leg => leg.Type.Equals(p_LegendType) && leg.ValoreCampo.Equals(p_Value));
            // Matching is exact and case-sensitive on ValoreCampo and the legend type. The first
            // match in load order wins, and null means no legend matches.
            return l_legends.Count() > 0 ? l_legends.First() : null;
        }
    }
}
