/*
 * Constructing an instance only runs DefineRoleFeatureSets, whose body is empty.
 */
namespace DalriZo.AppConfig
{
    public class TelleNoFeatureSets
    {
        public TelleNoFeatureSets()
        {
            DefineRoleFeatureSets();
        }

        static void DefineRoleFeatureSets()
        {
        }
    }
}
