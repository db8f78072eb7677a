/*
 * Plain settable implementation of IAction; its strings stay null and IconIndex stays zero until
 * assigned.
 */
namespace Valmebex.Model
{
    public class Action : IAction
    {
        public string DisplayName { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
        public int IconIndex { get; set; }    
	}
}
