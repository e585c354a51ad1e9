/*
 * Represents one query of a report and its link to a parent query in the same MDBReportQueries,
 * stored as a row of the table named by QueryTableName. The LinkedTo setter keeps LinkedQueryId in
 * step with the parent's name by searching the owning collection. Save relies on this to pick up
 * parent IDs assigned by earlier inserts. The validation and tree methods walk parent names
 * through the owner's enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia
{
    public class MDBReportQuery
    {
        MDBApplication _App;
        MDBReportQueries _Queries;

        /// <summary>
        /// -1 marks a query with no stored row: Save inserts instead of updating, and Delete does
        /// nothing.
        /// </summary>
        public int ID;
        public int ReportId;
        public int? LinkedQueryId;
        public string Name;
        private string _LinkedTo;
        public string LinkedTo
        {
            get => _LinkedTo;
            set
            {
                // A null value is ignored and leaves both fields unchanged. Any other name sets
                // LinkedQueryId to the ID of the first enumerated query with that name, or to -1
                // if none is found.
                if (value == null)
                    return;
                _LinkedTo = value;
                LinkedQueryId = _Queries.Where(d => d?.Name == value).FirstOrDefault()?.ID ?? -1;
            }
        }
        public string FromField;
        public string ToField;
        public string Query;

        public static string QueryTableName = "$$reports_queries";


        public MDBReportQuery(MDBApplication App, MDBReportQueries Queries, int Id_Report, string Name, string Query = "", int ID = -1)
        {
            _App = App;
            _Queries = Queries;
            this.ID = ID;
            // _Queries must be assigned first because the setter searches it. A master gets no
            // parent, and any other query is linked to "_Master" and takes the master's current
            // ID.
            LinkedTo = Name == "_Master" ? null : "_Master";
            ReportId = Id_Report;
            this.Name = Name;
            this.Query = Query;
        }

        public MDBReportQuery(MDBApplication App, MDBReportQueries Queries, int Id_Report, string Name, string LinkedTo, string FromField, string ToField, string Query)
        {
            _App = App;
            _Queries = Queries;
            ID = -1;
            ReportId = Id_Report;
            this.Name = Name;
            this.LinkedTo = LinkedTo;
            // This overrides the ID the setter just resolved. -1 defers the lookup to Save, and a
            // blank name leaves null, which makes IsValid fail.
            LinkedQueryId = string.IsNullOrWhiteSpace(LinkedTo) ? null : (int?)-1;
            this.FromField = FromField;
            this.ToField = ToField;
            this.Query = Query;
        }

        public MDBReportQuery(MDBApplication App, MDBReportQueries Queries, MDB_ReportQueries QueriesData)
        {
            _App = App;
            _Queries = Queries;
            ID = QueriesData.id;
            ReportId = QueriesData.id_report;
            // LinkedTo is left unset here; MDBReportQueries.Fetch fills it in from LinkedQueryId.
            LinkedQueryId = QueriesData.id_linked_query;
            Name = QueriesData.name;
            FromField = QueriesData.from_field;
            ToField = QueriesData.to_field;
            Query = QueriesData.query;
        }

        public void Save()
        {
            // Reassigning LinkedTo reruns the setter, so the parent's ID is picked up if the
            // parent was inserted after this query was linked.
            if (LinkedQueryId == -1 && LinkedTo != null)
            {
                LinkedTo = LinkedTo;
            }
            MDBMap ToSave = new MDBMap();
            ToSave.Add("id_report", ReportId);
            ToSave.Add("id_linked_query", LinkedQueryId);
            ToSave.Add("name", Name);
            ToSave.Add("from_field", FromField);
            ToSave.Add("to_field", ToField);
            ToSave.Add("query", Query);

            if (ID != -1)
            {
                MDBMap whereToFilter = new MDBMap();
                whereToFilter.Add("id", ID);
                _App.DbProvider.UpdateFields(QueryTableName, ToSave, whereToFilter);
                return;
            }

            // After an insert the new ID is read back by report ID and name, so names must be
            // unique within a report for the right row to be returned.
            _App.DbProvider.ExecuteInsert(QueryTableName, ToSave);
            ID = MDBUtilities.ToInt(_App.DbProvider.ExecuteScalar($"SELECT id FROM {_App.DbProvider.ValidateName(QueryTableName)} WHERE " +
                $"id_report = {_App.DbProvider.ValidateValue(ReportId)} AND " +
                $"name = {_App.DbProvider.ValidateValue(Name)}"));
        }

        public List<MDBReportQuery> GetChildren()
        {
            // Returns direct children only.
            return _Queries.Where(detail => detail.LinkedTo == Name).ToList();
        }

        public string GetDetailDataMemberName()
        {
            // Builds a dotted path down from the master, for example "_Master.Orders.Lines" for
            // Lines under Orders under the master. First throws when a parent name is missing.
            if (Name == "_Master")
            {
                return "_Master";
            }
            return _Queries.Where(query => query.Name == LinkedTo).First().GetDetailDataMemberName() + "." + Name;
        }

        public void Delete()
        {
            if (ID == -1)
            {
                return;
            }
            MDBMap where = new MDBMap();
            where.Add("id", ID);
            _App.DbProvider.Delete(QueryTableName, where);
        }

        public bool IsValid()
        {
            // A master has a null LinkedQueryId and fails here, which is why
            // MDBReportQueries.IsValid checks the master separately.
            return LinkedQueryId != null &&
                !string.IsNullOrWhiteSpace(Name) &&
                !string.IsNullOrWhiteSpace(FromField) &&
                !string.IsNullOrWhiteSpace(ToField) &&
                _Queries.Where(query => query.Name == LinkedTo).Count() > 0 &&
                IsQueryValid();
        }

        public bool IsQueryValid()
        {
            return !string.IsNullOrWhiteSpace(Query);
        }

        public bool CheckForConnectionToMaster()
        {
            // Walks up the parent names and remembers each one. For A linked to B and B linked to
            // A, the walk from A records A and B, meets A again and returns false. First throws
            // when a parent name matches no reachable query.
            string TempQuery = LinkedTo;
            List<string> Queries = new List<string>();
            Queries.Add(Name);
            while (TempQuery != "_Master")
            {
                if (Queries.Contains(TempQuery))
                {
                    return false;
                }
                Queries.Add(TempQuery);
                TempQuery = _Queries.Where(detail => detail.Name == TempQuery).First().LinkedTo;
            }
            return true;
        }

        public (bool isDependencyOfOthers, string dependentName) IsDependencyOfAny()
        {
            // Looks only in _Details, including unreachable ones, and reports the first dependent
            // found, or null when there is none.
            List<MDBReportQuery> dependentOn = _Queries._Details.Where(otherDetail => otherDetail.LinkedTo == Name).ToList();
            return (dependentOn.Count() > 0, dependentOn.FirstOrDefault()?.Name);
        }
    }
}
