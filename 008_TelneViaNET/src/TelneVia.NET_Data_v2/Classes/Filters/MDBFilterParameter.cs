/*
 * A filter parameter: a base MDBParameter with a display label and the type of input control used
 * for it.
 */
namespace TelneVia
{
    public class MDBFilterParameter : MDBParameter
    {
        #region Fields

        protected string m_sLabel;
        protected EFilterColumnType m_nControlType;

        #endregion

        #region Constructor

        public MDBFilterParameter()
        {
        }

        /// <summary>
        /// The column, value type and number go to the base class. Only the label and control type
        /// are kept here.
        /// </summary>
        public MDBFilterParameter(MDBColumn a_Column, int a_nValueType, string a_sLabel, EFilterColumnType a_nControlType, int a_nNumber)
            : base(a_Column, a_nValueType, a_nNumber)
        {
            m_sLabel = a_sLabel;
            m_nControlType = a_nControlType;
        }

        #endregion

        #region Properties

        public string Label
        {
            get { return m_sLabel; }
            set { m_sLabel = value; }
        }

        public EFilterColumnType ControlType
        {
            get { return m_nControlType; }
            set { m_nControlType = value; }
        }

        #endregion
    }
}
