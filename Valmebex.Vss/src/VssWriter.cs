/*
 * Records one writer's name, state, last error and ID, each kept as an unparsed string.
 */
namespace Valmebex.Vss
{
    public class VssWriter
    {
        public string Name { get; set; }
        public string State { get; set; }
        public string LastError { get; set; }
        public string Id { get; set; } 
        #region Constructors
        public VssWriter()
        {
        }
        #endregion Constructors
    }
}
