/*
 * Carries two independent boolean flags, each false until a caller sets it.
 */
namespace Valmebex.Ux.Parts.Wizards
{
    class LocalConfigurationContext
    {
        public bool ConfigureSql { get; set; }
        public bool ConfigureExchange { get; set; }
    }
}
