/*
 * Defines two empty method attributes that act as markers, and a generic, enumerable base for
 * parameter collections tied to an EVTAFENApplication. Subclasses add and remove elements through
 * internal members and decide, through IsElementInitialized, when an element counts as set.
 * IsInitialized combines that test over all elements. Two lists of index arrays are kept for the
 * system to set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace TelneVia
{
    /// <summary>
    /// Holds no data: only whether a method carries it matters. AttributeUsage lets it go on
    /// methods only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipErrorLog : Attribute
    {
        public SkipErrorLog()
        {
        }
    }

    /// <summary>
    /// Also a marker with no members, and it is allowed on methods only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipIxrarixOrigineControl : Attribute
    {
        public SkipIxrarixOrigineControl()
        {
        }
    }

    #region BaseParameters
    /// <summary>
    /// ElementType must be a reference type. Enumeration in either the generic or non-generic form
    /// goes straight to the inner list's enumerator, so changing the collection while enumerating
    /// it throws.
    /// </summary>
    public abstract class BaseParameters<ElementType> : System.Collections.Generic.IEnumerable<ElementType>, System.Collections.IEnumerable, SOLVIRIOParameters where ElementType : class
    {
        #region variabili privati

        protected EVTAFENApplication m_Application;
        protected System.Collections.Generic.List<ElementType> m_Collection;
        // indici per parametri privati
        protected System.Collections.Generic.List<int[]> m_TemplateIndexes;
        protected System.Collections.Generic.List<int[]> m_CurrentIndexes;

        #endregion

        /// <summary>
        /// Stores the application as given and starts with an empty list. Being internal, it can
        /// only be reached from subclasses in the same assembly.
        /// </summary>
        internal BaseParameters(EVTAFENApplication a_Application)
        {
            m_Application = a_Application;
            m_Collection = new System.Collections.Generic.List<ElementType>();
        }

        /// <summary>
        /// Each subclass decides here what makes one element count as set. IsInitialized calls it
        /// once per element.
        /// </summary>
        internal abstract bool IsElementInitialized(ElementType a_element);

        // interfaccia IEnumerator
        System.Collections.Generic.IEnumerator<ElementType> System.Collections.Generic.IEnumerable<ElementType>.GetEnumerator()
        {
            return m_Collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Collection.GetEnumerator();
        }

        /// <summary>
        /// Ritorna l'oggetto EVTAFENApplication che rappresenta l'applicazione per la connessione al database.
        /// </summary>
        public EVTAFENApplication Application
        {
            get { return m_Application; }
        }

        /// <summary>
        /// Ritorna il numero di elementi nella collection corrente dei parametri.
        /// </summary>
        public int Count
        {
            get
            {
                return m_Collection.Count;
            }
        }

        internal void Add(ElementType a_Element)
        {
            m_Collection.Add(a_Element);
        }

        /// <summary>
        /// List.Remove takes out only the first equal element and does nothing if none matches.
        /// </summary>
        internal void Remove(ElementType a_Element)
        {
            m_Collection.Remove(a_Element);
        }

        internal void RemoveAt(int a_nIndex)
        {
            m_Collection.RemoveAt(a_nIndex);
        }

        /// <summary>
        /// Read-only access by position. An index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException from the list.
        /// </summary>
        internal ElementType this[int n_Index]
        {
            get { return m_Collection[n_Index]; }
        }

        /// <summary>
        /// Virtual, so a subclass can clear its own state as well as the list.
        /// </summary>
        internal virtual void Clear()
        {
            m_Collection.Clear();
        }

        public bool IsInitialized
        {
            get
            {
                // An empty collection counts as not initialized, even though no element fails the
                // check.
                if (m_Collection.Count == 0)
                    return false;
                bool bIsInitialized = true;
                m_Collection.ForEach((ElementType a_element) =>
                {
                    // The return inside the lambda only ends the current element's step, so
                    // ForEach still visits every element. Once an element fails, the flag stays
                    // false. For example, with three elements where the second fails, the result
                    // is false, and the third is still checked.
                    if (!IsElementInitialized(a_element))
                    {
                        bIsInitialized = false;
                        return;
                    }
                });

                return bIsInitialized;
            }
        }

        /// <summary>
        /// Gets or sets the Template optimization.
        /// </summary>
        /// <value>The template optimization.</value>
        /// <remarks>l'utente non può manipolare i valori - verranno impostati dal sistema</remarks>
        internal System.Collections.Generic.List<int[]> TemplateIndexes
        {
            get { return m_TemplateIndexes; }
            set { m_TemplateIndexes = value; }
        }

        /// <summary>
        /// Gets or sets the current optimization.
        /// </summary>
        /// <value>The current optimization.</value>
        /// <remarks>l'utente non può manipolare i valori - verranno impostati dal sistema</remarks>
        internal System.Collections.Generic.List<int[]> CurrentIndexes
        {
            get { return m_CurrentIndexes; }
            set { m_CurrentIndexes = value; }
        }
        #endregion
    }
}
