/*
 * FeatureAllocator meets the IService contract with empty initialize and unload hooks. FeatureSet
 * pairs a feature name with a visibility flag. UserRole is marked for data contract serialization
 * and holds a role name, a password and a list of FeatureSets, which IsFeatureAllowed searches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DalriZo.Utilities;

namespace DalriZo.Security
{
    public class FeatureAllocator : IService
    {
        void IService.InitializeService()
        {
            
        }

        void IService.UnloadService()
        {
            
        }
    }

    public class FeatureSet
    {
        public string FeatureName { get; set; }
        public bool IsVisible { get; set; }

        public FeatureSet(string featureName, bool isVisible)
        {
            FeatureName = featureName;
            IsVisible = isVisible;
        }
    }

    [DataContract]
    public class UserRole
    {
        [DataMember]
        public string RoleName { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public List<FeatureSet> AllowedFeatures { get; set; }

        public UserRole(string roleName, string password)
        {
            RoleName = roleName;
            Password = password;
            AllowedFeatures = new List<FeatureSet>();
        }

        public bool IsFeatureAllowed(string featureName)
        {
            // Only the first entry whose name is exactly equal (case-sensitive) counts, so a later
            // duplicate is ignored. A missing or hidden feature returns false.
            FeatureSet feature = AllowedFeatures.FirstOrDefault(f => f.FeatureName == featureName);
            return feature != null && feature.IsVisible;
        }
    }
}
