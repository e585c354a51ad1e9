/*
 * The parameter list of one filter. It ties the base parameter collection to the filter's
 * application and exposes positional access.
 */
namespace TelneVia
{
    public class MDBFilterParameters : BaseParameters<MDBFilterParameter>
    {
        #region Fields

        private MDBFilter m_Filter;

        #endregion

        #region Constructor

        /// <summary>
        /// The base class receives the filter's Application, so the filter must already have its
        /// application set.
        /// </summary>
        internal MDBFilterParameters(MDBFilter a_Filter)
            : base(a_Filter.Application)
        {
            m_Filter = a_Filter;
        }

        #endregion

        #region Properties

        internal MDBFilter Filter
        {
            get { return m_Filter; }
        }

        #endregion

        #region Methods

        internal void Add(MDBFilterParameter a_Parameter)
        {
            base.Add(a_Parameter);
        }

        public MDBFilterParameter this[int a_nIndex]
        {
            get
            {
                return base[a_nIndex];
            }
        }

        /// <summary>
        /// Clears the base items and also the template and current index lists, so no stale index
        /// positions survive.
        /// </summary>
        internal override void Clear()
        {
            base.Clear();
            m_TemplateIndexes.Clear();
            m_CurrentIndexes.Clear();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A parameter counts as initialized when its own IsInitialized flag is set.
        /// </summary>
        internal override bool IsElementInitialized(MDBFilterParameter a_Parameter)
        {
            return a_Parameter.IsInitialized;
        }

        #endregion
    }
}
