/*
 * Extends the common Code, Message and id response with a list of ExtraData entries.
 */
using LicenseCheckerCommon.CommonClasses;
using System.Collections.Generic;

namespace LicenseCheckerCommon.CommonClasses
{
    public class Response_GetExtraData : Common_ResponseLC
    {
        public List<ExtraData> extraData;
    }
}
