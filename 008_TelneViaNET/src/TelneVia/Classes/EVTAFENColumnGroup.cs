/*
 * Represents one named group of columns belonging to a table. It holds the group's name, its order
 * position, a visibility flag, and layouts and permissions that are created on demand. It also
 * serves as the group's own column collection by inheriting EVTAFENColumns. Renaming and
 * reordering write to the $$ListaCampi rows keyed by the table name and the group name.
 * MovePrevious and MoveNext find the neighbouring group by OrdineGruppo in the database and swap
 * the two positions there inside one transaction. They then swap the in-memory Position values and
 * the two adjacent entries in the class's ColumnGroups list. Members that touch the database need
 * m_Table, which only the DataRow constructor sets.
 */
using System;
using System.Data;
using System.Linq;
using TelneVia.DBClasses;

namespace TelneVia {
    public class EVTAFENColumnGroup : EVTAFENColumns {
        /// <summary>
        /// Table the group belongs to; its Name is the key used in every $$ListaCampi filter and in
        /// the class lookup.
        /// </summary>
        internal EVTAFENTable m_Table;

        EVTAFENUser.MDBColumnGroupPermissions m_Permission;

        string m_sGroupName;

        /// <summary>
        /// Value of OrdineGruppo; groups are compared only by this number, and the neighbour
        /// queries use less-than and greater-than, so gaps between values still work.
        /// </summary>
        internal int m_nPosition;

        bool m_bVisible;


        private EVTAFENGroupLayouts m_GroupLayouts;


        public EVTAFENColumnGroup(EVTAFENApplication a_Application)
            : base(a_Application) {
        }
        public EVTAFENColumnGroup(EVTAFENApplication a_Application, string a_Name)
            : base(a_Application) {
            m_sGroupName = a_Name;

        }

        /// <summary>
        /// Reads the group's name, order and visibility from the row's NomeGruppo, OrdineGruppo and
        /// GruppoVisibile columns; only this constructor sets m_Table.
        /// </summary>
        public EVTAFENColumnGroup(EVTAFENApplication a_Application, EVTAFENTable a_Table, DataRow a_row)
            : base(a_Application) {
            m_Table = a_Table;
            m_sGroupName = a_row["NomeGruppo"].ToString();
            m_nPosition = EVTAFENUtilities.ToInt(a_row["OrdineGruppo"]);
            m_bVisible = EVTAFENUtilities.ToBool(a_row["GruppoVisibile"]);
        }

        /// <summary>
        /// Writes one column of the $$ListaCampi row matched by this table's name and the group's
        /// current Name. Any failure is rethrown as an EVTAFENException naming the field, with the
        /// original exception attached as the inner one.
        /// </summary>
        void UpdateField(string a_sField, object a_Value) {
            try {
                var provider = m_Application.DbProvider;

                var filter = string.Format("{0}={1} and {2}={3}",
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("NomeGruppo"), provider.ValidateValue(Name));

                provider.UpdateField("$$ListaCampi", a_sField, a_Value, filter);

            } catch (EVTAFENException e) {
                throw new EVTAFENException(this, "can't update field [" + a_sField + "].", e);
            } catch (Exception e) {
                throw new EVTAFENException(this, "can't update field [" + a_sField + "].", e);
            }

        }


        /// <summary>
        /// Ritorna tutte le colonna del corrente gruppo.
        /// </summary>
        public EVTAFENColumns Columns {
            get { return this; }
        }


        /// <summary>
        /// Nome del gruppo.
        /// </summary>
        public string Name {
            get { return m_sGroupName; }
            set {
                if (m_sGroupName == value)
                    return;
                // The database is written before m_sGroupName changes because UpdateField filters
                // on the old name; assigning first would make the filter match no row. If the
                // write throws, the in-memory name stays as it was.
                UpdateField("NomeGruppo", value);
                m_sGroupName = value;
            }
        }

        /// <summary>
        /// Ritorna la classe di questo gruppo
        /// </summary>
        public EVTAFENClass Class {
            get {
                // Resolved by table name on every access, not cached.
                return m_Application.GetClass(m_Table.Name);
            }
        }

        /// <summary>
        /// Posizione nella lista dei gruppi.
        /// </summary>
        public int Position {
            get { return m_nPosition; }
            internal set { m_nPosition = value; }
        }

        /// <summary>
        /// Ritorna i layout di stampa del gruppo corrente.
        /// </summary>
        public EVTAFENGroupLayouts GroupLayouts {
            get {
                // Created on first access and reused afterwards.
                if (m_GroupLayouts == null)
                    m_GroupLayouts = new EVTAFENGroupLayouts(this);
                return m_GroupLayouts;
            }
        }

        /// <summary>
        /// Indica se il gruppo corrente è il primo della collezione
        /// </summary>
        public bool IsFirst {
            get {
                // True when no group in the class has a lower position, so ties count as first.
                // For example, with positions 1, 2 and 3, the group at 1 finds none lower and is
                // first, while the group at 2 returns false on meeting 1.
                foreach (EVTAFENColumnGroup Group in Class.ColumnGroups) {
                    if (m_nPosition > Group.Position)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Indica se il gruppo corrente è l'ultimo della collezione
        /// </summary>
        public bool IsLast {
            get {
                // Mirror of IsFirst: false as soon as any group has a higher position, so if
                // several groups share the top value, each of them reports itself as last.
                foreach (EVTAFENColumnGroup Group in Class.ColumnGroups) {
                    if (m_nPosition < Group.Position)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Indica se il gruppo è visibile all'utente.
        /// </summary>
        public bool Visible {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }


        /// <summary>
        /// Sposta indietro di una posizione il corrente gruppo nella collezione
        /// </summary>
        public void MovePrevious() {
            // Already first: nothing to move, and no transaction is opened.
            if (IsFirst)
                return;

            DataTable Data = null;

            var provider = m_Application.DbProvider;

            try {
                provider.BeginTransaction();

                // Selects the name of the nearest group with a lower OrdineGruppo for this table.
                // Ordering descending and taking one row means that, for positions 1, 2 and 5 with
                // the current group at 5, the group at 2 is chosen.
                string Query = string.Format("select top 1 {0} from {1} where {2}={3} and {4}<{5} order by {4} desc",
                    provider.ValidateName("NomeGruppo"), provider.ValidateName("$$ListaCampi"),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("OrdineGruppo"), provider.ValidateValue(Position));

                Data = provider.GetTableData(Query);

                EVTAFENColumnGroup PreviousGroup = null;

                // The found name is resolved through the in-memory ColumnGroups by name. If no
                // lower row exists, the empty transaction is committed and the method returns.
                if (Data.Rows.Count > 0)
                    PreviousGroup = Class.ColumnGroups[Data.Rows[0][0].ToString()];
                else {
                    provider.CommitTransaction();
                    return;
                }


                // Gives this group the neighbour's position; the next statement then gives the
                // neighbour this group's old m_nPosition, which is still unchanged at that point.
                // For example, current 5 and previous 2 end up as 2 and 5.
                Query = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    provider.ValidateName("$$ListaCampi"), provider.ValidateName("OrdineGruppo"), provider.ValidateValue(PreviousGroup.Position),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("NomeGruppo"), provider.ValidateValue(Name));
                provider.ExecuteCommand(Query);

                Query = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    provider.ValidateName("$$ListaCampi"), provider.ValidateName("OrdineGruppo"), provider.ValidateValue(m_nPosition),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("NomeGruppo"), provider.ValidateValue(PreviousGroup.Name));
                provider.ExecuteCommand(Query);

                // The in-memory swap follows the database updates so both agree once the
                // transaction commits.
                int TempPosition = PreviousGroup.Position;
                PreviousGroup.Position = m_nPosition;
                m_nPosition = TempPosition;

                // Reversing the two entries starting at the previous group's index swaps them in
                // the list. This relies on ColumnGroups being ordered so that the previous group
                // sits just before this one.
                Class.ColumnGroups.Reverse(Class.ColumnGroups.IndexByName(PreviousGroup.Name), 2);

                provider.CommitTransaction();
            } catch {
                provider.RollbackTransaction();

                throw new EVTAFENException(this, "can't write new position");
            }
        }


        /// <summary>
        /// Sposta in avanti di una posizione il corrente gruppo nella collezione
        /// </summary>
        public void MoveNext() {
            // Same steps as MovePrevious, in the other direction.
            if (IsLast)
                return;

            DataTable Data = null;

            var provider = m_Application.DbProvider;

            try {
                provider.BeginTransaction();

                // Ascending order with one row picks the nearest higher OrdineGruppo; the variable
                // named PreviousGroup holds that following group.
                string Query = string.Format("select top 1 {0} from {1} where {2}={3} and {4}>{5} order by {4}",
                    provider.ValidateName("NomeGruppo"), provider.ValidateName("$$ListaCampi"),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("OrdineGruppo"), provider.ValidateValue(Position));

                Data = provider.GetTableData(Query);

                EVTAFENColumnGroup PreviousGroup = null;

                if (Data.Rows.Count > 0)
                    PreviousGroup = Class.ColumnGroups[Data.Rows[0][0].ToString()];
                else {
                    provider.CommitTransaction();
                    return;
                }


                // Update the Group Table
                Query = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    provider.ValidateName("$$ListaCampi"), provider.ValidateName("OrdineGruppo"), provider.ValidateValue(PreviousGroup.Position),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("NomeGruppo"), provider.ValidateValue(Name));
                provider.ExecuteCommand(Query);

                Query = string.Format("update {0} set {1}={2} where {3}={4} and {5}={6}",
                    provider.ValidateName("$$ListaCampi"), provider.ValidateName("OrdineGruppo"), provider.ValidateValue(m_nPosition),
                    provider.ValidateName("NomeTabella"), provider.ValidateValue(m_Table.Name),
                    provider.ValidateName("NomeGruppo"), provider.ValidateValue(PreviousGroup.Name));
                provider.ExecuteCommand(Query);

                int TempPosition = PreviousGroup.Position;
                PreviousGroup.Position = m_nPosition;
                m_nPosition = TempPosition;


                // Here the reversal starts at this group's own index, since it comes just before
                // the following group in the list.
                Class.ColumnGroups.Reverse(Class.ColumnGroups.IndexByName(Name), 2);

                provider.CommitTransaction();
            } catch {
                provider.RollbackTransaction();

                throw new EVTAFENException(this, "can't write new position");
            }

        }



        /// <summary>
        /// Permessi dei colonna_gruppo
        /// </summary>
        public EVTAFENUser.MDBColumnGroupPermissions Permissions {
            // Built once, for the user who is current at first access, and then kept.
            get {
                if (m_Permission == null)
                    m_Permission = new EVTAFENUser.MDBColumnGroupPermissions(this, m_Application.CurrentUser);
                return m_Permission;
            }
        }
    }

}
