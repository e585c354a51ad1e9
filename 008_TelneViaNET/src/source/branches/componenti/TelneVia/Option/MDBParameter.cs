using System;

namespace TelneVia
{
    /// <summary>
    /// Classe di supporto per la creazione dei parametri. Rappresenta un parametro.
    /// </summary>
    public class MDBParameter
    {
        /// <summary>
        /// Colonna a cui fa riferimento il parametro.
        /// </summary>
        protected MDBColumn m_Column;

        /// <summary>
        /// Tipo del parametro.
        /// </summary>
        protected int m_nValueType;

        /// <summary>
        /// Valore del parametro.
        /// </summary>
        protected object m_Value;

        /// <summary>
        /// Indica se il parametro è stato inizializzato o meno
        /// </summary>
        protected bool m_bIsInitialize = false;

        /// <summary>
        /// Indice della query.
        /// </summary>
        protected int m_nNumber;

        /// <summary>
        /// Costruttore.
        /// </summary>
        public MDBParameter()
        {
        }

        /// <summary>
        /// Costruttore.
        /// Inizializza la colonna, il tipo e l'indice della query.
        /// </summary>
        /// <param name="a_Column">Colonna associata al parametro.</param>
        /// <param name="a_nValueType">Tipo della colonna.</param>
        /// <param name="a_nNumber">Indice della query.</param>
        public MDBParameter(MDBColumn a_Column, int a_nValueType, int a_nNumber)
        {
            // No value is set here, so IsInitialized stays false until Value is assigned.
            m_Column = a_Column;
            m_nValueType = a_nValueType;
            m_nNumber = a_nNumber;
        }

        /// <summary>
        /// Colonna del parametro.
        /// </summary>
        public MDBColumn Column
        {
            get
            {
                return m_Column;
            }
            set
            {
                m_Column = value;
            }
        }

        /// <summary>
        /// Tipo del parametro.
        /// </summary>
        public int ValueType
        {
            get
            {
                return m_nValueType;
            }
            set
            {
                m_nValueType = value;
            }
        }

        /// <summary>
        /// Valore del parametro.
        /// </summary>
        public object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Any assignment, including null, marks the parameter as initialized. Nothing in
                // this class resets the flag.
                m_Value = value;
                m_bIsInitialize = true;
            }
        }



        /// <summary>
        /// Indice del parametro
        /// </summary>
        public int Index
        {
            get
            {
                // Index and the a_nNumber constructor argument share the same field.
                return m_nNumber;
            }
            set
            {
                m_nNumber = value;
            }
        }

        /// <summary>
        /// Indicatore di parametro inizializzato.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return m_bIsInitialize;
            }
        }
    }
}
