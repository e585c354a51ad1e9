/*
 * Holds a class's column groups, keyed by group name through GetIndexingProperty, so this[string]
 * finds a group by its Name.
 */
namespace TelneVia {
    public class EVTAFENColumnGroups : MDBCollection<EVTAFENColumnGroup> {
        private EVTAFENApplication m_Application;
        public EVTAFENColumnGroups(EVTAFENApplication a_Application) {
            m_Application = a_Application;
        }

        protected override string GetIndexingProperty(EVTAFENColumnGroup a_ColumnGroup) {
            return a_ColumnGroup.Name;
        }
        /// <summary>
        /// Ritorna l'oggetto application corrente.
        /// </summary>
        public EVTAFENApplication Application {
            get { return m_Application; }
        }

        /// <summary>
        /// Ritorna il gruppo se viene passato il nome.
        /// </summary>
        public EVTAFENColumnGroup this[string a_sName] {
            get {
                return base[a_sName];
            }
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive comparison; returns -1 when no group has the
        /// name. MovePrevious and MoveNext use the index to reverse two adjacent groups.
        /// </summary>
        internal int IndexByName(string a_sName) {
            for (int i = 0; i < Count; i++)
                if (a_sName == this[i].Name)
                    return i;
            return -1;
        }
    }

}
