/*
 * Describes one device of a license: ids, name and description, release description, a
 * last-release flag and a nullable last connection time.
 */
using System;

namespace LicenseCheckerCommon
{
    public class GetLicenseDevices_Res
    {
        public int Id;
        public bool IsLastRelease;
        public int DeviceId;
        public string DeviceName;
        public string DeviceDesc;
        public string ReleaseDesc;
        public DateTime? LastConnection;
    }

}
