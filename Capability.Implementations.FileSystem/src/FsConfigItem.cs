using Capability.Contracts.FileSystem;

namespace Capability.Implementations.FileSystem
{
	// Used for task "default config file" made up of a list of name-value pairs.

	public class FsConfigItem : IFsConfigItem
	{
		/// <summary>
		/// Name-value pair; duplicate names are not prevented here.
		/// </summary>
		public string ConfigName { get; set; }
		public string ConfigValue { get; set; }
	}
}
