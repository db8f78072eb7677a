/*
 * Contract for operating system facts held as type, platform and service pack strings.
 */
namespace Valmebex.Model
{
    public interface IOsInfo
    {
        string Type { get; set; }
        string Platform { get; set; }
        string ServicePack { get; set; }
    }
}
