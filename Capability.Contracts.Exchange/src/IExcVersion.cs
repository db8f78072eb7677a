/*
 * An Exchange version split into four shorts: version, release, level, modification.
 */
namespace Capability.Contracts.Exchange
{
    public interface IExcVersion
    {
        short version { get; set; }
        short release { get; set; }
        short level { get; set; }
        short modification { get; set; }
    }
}
