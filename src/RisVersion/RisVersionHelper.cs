/*
 * Declares an empty helper type with only a parameterless constructor.
 */
namespace CentralManagement.CommonLogic.RisVersion
{
    public class RisVersionHelper
    {
        public RisVersionHelper()
        {
        }
    }
}
