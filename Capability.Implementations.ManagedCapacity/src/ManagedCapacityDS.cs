/*
 * Holds one volume's managed-capacity record as three strings, given to the constructor and then
 * readable or replaceable through properties that map one-to-one onto private fields.
 */
using Capability.Contracts.ManagedCapacity;

namespace Capability.Implementations.ManagedCapacity
{
    public class ManagedCapacityDS : IManagedCapacityDS
    {
        private string m_volume;
        private string m_manCapInUnits;
        private string m_manCapInBytes;

        /// <summary>
        /// Nothing is parsed or validated, so null or non-numeric strings are stored exactly as
        /// given.
        /// </summary>
        public ManagedCapacityDS(string volume, string manCapInUnits, string manCapInBytes)
        {
            m_volume = volume;
            m_manCapInUnits = manCapInUnits;
            m_manCapInBytes = manCapInBytes;
        }

        public string Volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }

        public string McInUnits
        {
            get { return m_manCapInUnits; }
            set { m_manCapInUnits = value; }
        }

        public string McInBytes
        {
            get { return m_manCapInBytes; }
            set { m_manCapInBytes = value; }
        }
    }
}
