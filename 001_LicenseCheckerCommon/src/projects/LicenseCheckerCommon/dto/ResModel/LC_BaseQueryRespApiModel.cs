/*
 * Wraps a query result as a Total count and an untyped Data payload.
 */
using System;

namespace LicenseCheckerCommon
{
    public class LC_BaseQueryRespApiModel
    {
        public int Total { get; set; }
        public Object Data { get; set; }
    }
}
