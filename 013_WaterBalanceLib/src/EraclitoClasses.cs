namespace WaterBalance
{
    /// <summary>
    /// Classi Eraclito lette dal programma, confrontate con [$$NetworkClasses].[EraclitoClass] (= [$$Eraclito].[ErObjID]).
    /// I valori numerici non sono nel sorgente: quelli qui devono coincidere con la tabella $$Eraclito del database.
    /// </summary>
    public enum EraclitoClasses
    {
        Misuratore = 1,
        Acquedotto = 2,
        Distretto = 3,
        Impianto = 4,
        Sorgente = 5,
        Adduzioni = 6,
    }
}
