using System;
using System.Collections;
using System.Collections.Generic;


namespace TelneVia
{
    /// <summary>
    /// Base class for object collections
    /// </summary>
    public class MDBCollection<ElementType> : IEnumerable<ElementType> where ElementType : class
    {
        //*****************************************************************************************
        //*                                                                                       *
        //*                              M E M B E R    V A R I A B L E S                         *
        //*                                                                                       *
        //*****************************************************************************************
        private List<ElementType> m_Collection;

        //*****************************************************************************************
        //*                                                                                       *
        //*                                 P U B L I C   M E T H O D S                           *
        //*                                                                                       *
        //*****************************************************************************************

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MDBCollection()
        {
            // Wraps a List; Add skips elements already present by Equals, and string lookups
            // compare GetIndexingProperty case-insensitively.
            m_Collection = new List<ElementType>();
        }

        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// Returns an ElementType enumerator that iterates through the collection.
        /// </summary>
        IEnumerator<ElementType> IEnumerable<ElementType>.GetEnumerator()
        {
            // List enumerators are structs, so this cast returns a boxed copy.
            return (IEnumerator<ElementType>)m_Collection.GetEnumerator();
        }

        /// <summary>
        /// Returns an IEnumerator enumerator that iterates through the collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)m_Collection.GetEnumerator();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Count of items in the collection.
        /// </summary>
        public int Count { get { return m_Collection.Count; } }

        /// <summary>
        /// Element by index of the collection.
        /// </summary>
        public ElementType this[int a_nIndex]
        {
            get
            {
                try
                {
                    return m_Collection[a_nIndex];
                }
                catch (System.ArgumentOutOfRangeException ex)
                {
                    // An out-of-range index is rethrown as MDBException, keeping the original
                    // exception as the inner one.
                    throw new MDBException(this, "this index value is out of range", ex);
                }
            }
        }

        /// <summary>
        /// Element by indexing property.
        /// </summary>
        public ElementType this[string a_sIndexingProperty]
        {
            get
            {
                // Returns null when no element's indexing property matches.
                return Find(a_sIndexingProperty);
            }
        }

        #endregion

        #region Modifying collection methods

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="a_Element">The object to be added to the end of the collection. The value can be null.</param>
        public virtual void Add(ElementType a_Element)
        {
            // A null element is not checked against the collection and is always appended, since
            // IsExist reports false for null.
            if (!IsExist(a_Element))
            {
                m_Collection.Add(a_Element);
            }
        }

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="a_Element">The object to be added to the end of the collection. The value can be null.</param>
        public virtual void AddNoCheck(ElementType a_Element)
        {
            // Appends without the duplicate check, so the same element can appear more than once.
            m_Collection.Add(a_Element);
        }

        /// <summary>
        /// Deletes an object to by index.
        /// </summary>
        /// <param name="a_nIndex">Index value for object to be deleted.</param>
        public void Delete(int a_nIndex)
        {
            try
            {
                m_Collection.RemoveAt(a_nIndex);
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                // Unlike the indexer, only the message of the original exception is kept.
                throw new MDBException(this, ex.Message);
            }
        }

        /// <summary>
        /// Deletes an object to by reference.
        /// </summary>
        /// <param name="a_Element">Reference for object to be deleted.</param>
        public void Delete(ElementType a_Element)
        {
            if (a_Element != null)
            {
                ElementType Obj;
                // Removes the first element whose indexing property matches case-insensitively,
                // which can be a different object from the one passed.
                Obj = Find(GetIndexingProperty(a_Element));
                if (Obj != null)
                    m_Collection.Remove(Obj);
            }
        }

        /// <summary>
        /// Clears the collection of all objects.
        /// </summary>
        internal void Clear()
        {
            m_Collection.Clear();
        }

        /// <summary>
        /// Checks the collection for any objects.
        /// </summary>
        internal bool IsEmpty()
        {
            return (Count == 0);
        }

        /// <summary>
        /// Returns string value of indexing property
        /// </summary>
        protected virtual string GetIndexingProperty(ElementType Element)
        {
            // The default key is ToString(); derived collections override this to supply a
            // meaningful key for lookups and Delete.
            return Element.ToString();
        }
        #endregion

        #region Search Methods

        /// <summary>
        /// Check if element exist into collection.
        /// </summary>
        public bool IsExist(ElementType a_Element)
        {
            if (a_Element == null)
            {
                return false;
            }
            return m_Collection.Exists(delegate(ElementType em)
            {
                // Uses the element's Equals, which is reference equality unless ElementType
                // overrides it.
                return em.Equals(a_Element);
            });
        }

        /// <summary>
        /// Reverses the order of all elements in the specified 
        /// range. Index is the zero-based starting index of the 
        /// range to reverse. Count is the number of elements in the range to reverse.
        /// </summary>
        internal void Reverse(int index, int count)
        {
            m_Collection.Reverse(index, count);
        }
        /// <summary>
        /// Search element in collection by indexing property value.
        /// </summary>
        internal ElementType Find(string p_sIndexingPropertyValue)
        {
            return m_Collection.Find(delegate(ElementType Element)
            {
                // Comparison ignores case and follows the current culture's rules.
                return (string.Compare(p_sIndexingPropertyValue, GetIndexingProperty(Element), true) == 0);
            });
        }
        /// <summary>
        /// Search element in collection by generic delegate.
        /// </summary>
        internal ElementType Find(Predicate<ElementType> dePredicate)
        {
            return m_Collection.Find(dePredicate);
        }
        /// <summary>
        /// Search element in collection by generic delegate as Enumerator.
        /// </summary>
        internal IEnumerator<ElementType> Search(Predicate<ElementType> dePredicate)
        {
            // FindAll copies the matches into a new list, so changing the collection afterwards
            // does not affect the returned enumerator.
            return (m_Collection.FindAll(dePredicate).GetEnumerator() as IEnumerator<ElementType>);
        }
        #endregion
    }
}
