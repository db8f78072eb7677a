/*
 * Plain settable record describing one policy: its name, domain, policy set and copy group, and
 * limits such as versions and days, all stored as strings.
 */
namespace Capability.Implementations.Common
{
    using Contracts.Common;

    public class TsmFcmPolicyInfo : ITsmFcmPolicyInfo
    {
        /// <summary>
        /// There is no constructor, so every property starts null.
        /// </summary>
        public string PolicyName { get; set; }

        public string PolicyVersions { get; set; }

        public string PolicyDays { get; set; }

        public string PolicyVerDeleted { get; set; }

        public string PolicyRetOnly { get; set; }

        public string CopyGroupName { get; set; }

        public string DomainName { get; set; }

        public string PolicySetName { get; set; }

    }

}
