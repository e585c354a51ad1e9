using System.Collections.Generic;

namespace LicenseCheckerCommon
{
    /// <summary>
    /// HitExtraData has no initializer, so it is null unless the sender fills it in.
    /// </summary>
    public class SaveHitExtraData_Req
    {
        public int LicenseId;
        // release nel formato 1.n.n (la release 2.n.n viene convertita automaticamente nella 1.13.n)
        public string Release;
        /// <summary>
        /// Parametri da salvare
        /// Name = nome del parametro, Section il valore
        /// </summary>
        public List<HitExtraData> HitExtraData;
    }

    public class HitExtraData
    {
        public string Name;
        public string Section;
    }
}
