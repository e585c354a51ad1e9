/*
 * Holds the queries of one report as a tree rooted at a query named "_Master", where each detail
 * names its parent through LinkedTo and LinkedQueryId. Fetch loads one report's rows from the
 * queries table, and Save runs pending deletions and then writes every reachable query back.
 * Enumeration walks the tree level by level from the master, so a parent always comes before its
 * children. While Fetch runs it follows stored IDs, and otherwise it follows names. Details whose
 * chain of parents does not reach the master stay in _Details but are never enumerated, so Save,
 * SetReportId and name lookups skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVia
{
    public class MDBReportQueries : IEnumerable<MDBReportQuery>
    {
        private MDBApplication _App;

        public MDBReportQuery _Master;
        public List<MDBReportQuery> _Details;
        /// <summary>
        /// Details removed by MarkForDeletion; their rows are deleted from the database only on the
        /// next Save.
        /// </summary>
        private List<MDBReportQuery> _DeletedQueries;

        /// <summary>
        /// True only while Fetch runs. GetEnumerator reads it to switch to ID-based traversal, and
        /// this also covers the nested enumeration that the LinkedTo setter does during Fetch.
        /// </summary>
        private bool _Fetching;

        public int ReportId;

        public MDBReportQueries(MDBApplication App)
        {
            _App = App;
            _Master = new MDBReportQuery(_App, this, -1, "_Master");
            _Details = new List<MDBReportQuery>();
            _DeletedQueries = new List<MDBReportQuery>();
        }

        public MDBReportQueries(MDBApplication App, int ReportId)
        {
            _App = App;
            _Details = new List<MDBReportQuery>();
            // A positive ID loads the stored queries, and Fetch also sets ReportId; otherwise only
            // an empty master is created.
            if (ReportId > 0)
            {
                Fetch(ReportId);
            }
            else
            {
                _Master = new MDBReportQuery(_App, this, ReportId, "_Master");
            }
            _DeletedQueries = new List<MDBReportQuery>();
        }

        public void Clear()
        {
            // An unsaved master with ID -1 replaces the current one, and details and pending
            // deletions are dropped without touching the database.
            _Master = new MDBReportQuery(_App, this, ReportId, "_Master");
            _Details.Clear();
            _DeletedQueries?.Clear();
        }

        public void Fetch(int ReportId)
        {
            // Rows read from the database carry parent IDs but no LinkedTo names yet, so every
            // enumeration inside this method has to follow LinkedQueryId.
            _Fetching = true;
            this.ReportId = ReportId;

            string query = string.Format(@"SELECT {0}, {1}, {2}, {3}, {4}, {5}, {6} FROM {7} WHERE {1} = {8}",
                _App.DbProvider.ValidateName("id"),
                _App.DbProvider.ValidateName("id_report"),
                _App.DbProvider.ValidateName("id_linked_query"),
                _App.DbProvider.ValidateName("name"),
                _App.DbProvider.ValidateName("from_field"),
                _App.DbProvider.ValidateName("to_field"),
                _App.DbProvider.ValidateName("query"),
                _App.DbProvider.ValidateName(MDBReportQuery.QueryTableName),
                _App.DbProvider.ValidateValue(ReportId));

            // The row named "_Master" becomes the root, and every other row is appended to
            // _Details. The list must therefore be empty beforehand, as Reset ensures by calling
            // Clear.
            foreach (MDB_ReportQueries data in _App.DbProvider.GetData<MDB_ReportQueries>(query).ToList())
            {
                if (data.name == "_Master")
                {
                    _Master = new MDBReportQuery(_App, this, data);
                    continue;
                }
                _Details.Add(new MDBReportQuery(_App, this, data));
            }
            // Without a stored master row, an empty master is created unless one already exists.
            if (_Master == null)
            {
                _Master = new MDBReportQuery(_App, this, ReportId, "_Master");
            }
            // Each loaded detail gets its LinkedTo name from the query whose ID equals its stored
            // LinkedQueryId. First throws when no reachable query has that ID.
            foreach (var detail in this)
            {
                if (detail.Name != "_Master")
                {
                    detail.LinkedTo = this.Where(q => detail.LinkedQueryId.GetValueOrDefault(-1) == q.ID).First().Name;
                }
            }
            _Fetching = false;
        }

        public void Add(MDBReportQuery query)
        {
            _Details.Add(query);
            // The parent name is resolved from LinkedQueryId among reachable queries, overwriting
            // any LinkedTo set earlier. A null ID is compared as -1, and First throws when nothing
            // matches.
            query.LinkedTo = this.Where(q => query.LinkedQueryId.GetValueOrDefault(-1) == q.ID).First().Name;
        }

        public void Save()
        {
            // Deletions run before saves. Saving follows enumeration order, so each parent is
            // inserted and receives its ID before its children's Save re-resolves their
            // LinkedQueryId from LinkedTo.
            foreach (MDBReportQuery deletedDetail in _DeletedQueries)
            {
                deletedDetail.Delete();
            }
            foreach (MDBReportQuery detail in this)
            {
                    detail.Save();
            }
        }

        public void MarkForDeletion(string DetailName)
        {
            // Only the master and reachable details can be found. An unknown name does nothing,
            // and the row itself is removed only when Save runs.
            MDBReportQuery detailToDelete = this.Where(query => query.Name == DetailName)?.FirstOrDefault();
            if (detailToDelete != null)
            {
                _DeletedQueries.Add(detailToDelete);
                _Details.Remove(detailToDelete);
            }
        }

        public void MarkAsCopy()
        {
            // ID -1 makes the next Save insert new rows. Setting each detail's LinkedQueryId to -1
            // makes Save look up the new parent ID by name, while the master keeps its
            // LinkedQueryId.
            foreach (MDBReportQuery detail in this)
            {
                detail.ID = -1;
                if (detail.Name != "_Master")
                {
                    detail.LinkedQueryId = -1;
                }
            }
        }

        public void SetReportId(int ReportId)
        {
            foreach (MDBReportQuery detail in this)
            {
                detail.ReportId = ReportId;
            }
        }

        public void Reset()
        {
            // Fetch appends rows, so Clear runs first. Together they discard unsaved changes and
            // pending deletions and reload the stored state of the current ReportId without
            // duplicates.
            Clear();
            Fetch(ReportId);
        }

        public static bool CheckForMutualDependency(MDBReportQuery CurrentDetail, MDBReportQuery SelectedParentDetail)
        {
            // True when the candidate parent already links directly to the current query, so
            // choosing it would form a two-query loop. Longer loops are caught by
            // CheckForConnectionToMaster.
            return SelectedParentDetail.LinkedTo == CurrentDetail.Name;
        }

        public bool IsValid()
        {
            // The master only needs non-blank query text. Each detail in _Details, including
            // unreachable ones, must pass its own checks and reach the master without a loop.
            if (_Master == null || string.IsNullOrWhiteSpace(_Master.Query))
            {
                return false;
            }

            foreach (MDBReportQuery query in _Details)
            {
                if(!query.IsValid() || !query.CheckForConnectionToMaster())
                {
                    return false;
                }
            }
            return true;
        }

        public static void MoveQueries(MDBApplication App, int OriginReportId, int DestinationReportId, bool KeepOriginal)
        {
            // Loading the origin fills each detail's LinkedTo from the stored IDs. With
            // KeepOriginal the IDs are reset, so Save inserts copies under the destination report;
            // otherwise Save updates the existing rows, which moves them.
            MDBReportQueries queries = new MDBReportQueries(App, OriginReportId);
            if (KeepOriginal)
            {
                queries.MarkAsCopy();
            }
            queries.SetReportId(DestinationReportId);
            queries.Save();
        }

        public IEnumerator<MDBReportQuery> GetEnumerator()
        {
            if (_Fetching)
            {
                return GetEnumeratorByID();
            }

            return GetEnumeratorByName();
        }

        private IEnumerator<MDBReportQuery> GetEnumeratorByName()
        {
            // Yields the master first. Each pass then yields every detail whose parent name was
            // visited in earlier passes. DetailsToAdd is materialised before yielding, so a child
            // whose parent appears in the same pass waits for the next one. For master, A under
            // master and B under A, pass one yields A, pass two yields B, and then the count check
            // ends the loop. A pass that yields nothing stops the walk, which leaves unreachable
            // or looping details out.
            bool LastLoopWasEmpty = true;
            List<string> AlreadyVisitedNames = new List<string>();

            AlreadyVisitedNames.Add("_Master");
            yield return _Master;

            while (AlreadyVisitedNames.Count < _Details.Count + 1)
            {
                List<MDBReportQuery> DetailsToAdd = _Details.Where(q => AlreadyVisitedNames.Contains(q.LinkedTo) && !AlreadyVisitedNames.Contains(q.Name))
                    .ToList();
                foreach (MDBReportQuery query in DetailsToAdd)
                {
                    LastLoopWasEmpty = false;
                    AlreadyVisitedNames.Add(query.Name);
                    yield return query;
                }

                if (LastLoopWasEmpty)
                {
                    break;
                }
                LastLoopWasEmpty = true;
            }
        }

        public bool AlreadyHasName(string Name)
        {
            // Checks the master and reachable details only.
            return this.Any(q => q.Name == Name);
        }

        public void ReplaceQueries(Dictionary<string, string> Values)
        {
            // Keys that match no reachable query are ignored.
            foreach (var value in Values)
            {
                MDBReportQuery query = this.Where(q => q.Name == value.Key)?.FirstOrDefault();
                if (query != null)
                {
                    query.Query = value.Value;
                }
            }
        }

        private IEnumerator<MDBReportQuery> GetEnumeratorByID()
        {
            // Same level-by-level walk as GetEnumeratorByName, but keyed on ID and LinkedQueryId.
            // LinkedQueryId.Value throws for a detail whose parent ID is null.
            bool LastLoopWasEmpty = true;
            List<int> AlreadyVisitedIDs = new List<int>();

            AlreadyVisitedIDs.Add(_Master.ID);
            yield return _Master;

            while (AlreadyVisitedIDs.Count < _Details.Count + 1)
            {
                List<MDBReportQuery> DetailsToAdd = _Details.Where(q => AlreadyVisitedIDs.Contains(q.LinkedQueryId.Value) && !AlreadyVisitedIDs.Contains(q.ID))
                    .ToList();
                foreach (MDBReportQuery query in DetailsToAdd)
                {
                    LastLoopWasEmpty = false;
                    AlreadyVisitedIDs.Add(query.ID);
                    yield return query;
                }

                if (LastLoopWasEmpty)
                {
                    break;
                }
                LastLoopWasEmpty = true;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
