/*
 * Carries a maintenance window's start and end as unparsed strings.
 */
namespace LicenseCheckerCommon.CommonClasses
{
    public struct Maintenance
    {
        public string Start;
        public string End;
    }
}
