namespace TelneVia
{
    /// <summary>
    /// Collezione dei parametri.
    /// </summary>
    public class MDBParameters : BaseParameters<MDBParameter>
    {
        /// <summary>
        /// Costruttore.
        /// </summary>
        /// <param name="a_Column">Colonna.</param>
        public MDBParameters(MDBColumn a_Column)
            : base(a_Column.Application)
        {
        }

        /// <summary>
        /// Aggiunge un parametro alla collection.
        /// </summary>
        /// <param name="a_Parameter">Parametro da aggiungere.</param>
        public void Add(MDBParameter a_Parameter)
        {
            base.Add(a_Parameter);
        }

        /// <summary>
        /// Restituisce l'elemento nella posizione a_nIndex.
        /// </summary>
        /// <param name="a_nIndex">Indice dell'elemento.</param>
        /// <returns>Il parametro.</returns>
        public new MDBParameter this[int a_nIndex]
        {
            get
            {
                // This indexer hides the base indexer with new and is read-only. A call through a
                // BaseParameters reference uses the base indexer instead.
                return base[a_nIndex];
            }
        }

        /// <summary>
        /// Metodo che controlla se il parametro passato è stato inizializzato
        /// </summary>
        /// <param name="a_Parameter">Parametro da controllare</param>
        /// <returns>True/False se il parametro è inizializzato o meno</returns>
        internal override bool IsElementInitialized(MDBParameter a_Parameter)
        {
            // True after the first Value assignment, even when the assigned value is null.
            return a_Parameter.IsInitialized;
        }
    }
}
