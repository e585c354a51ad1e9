/*
 * Holds a view state and an edit state for one permission.
 */
namespace TelneVia
{
    public class EVTAFENPermission
    {
        public ESecurityState View { get; set; }
        public ESecurityState Edit { get; set; }
        public EVTAFENPermission()
        {

        }
    }
}
