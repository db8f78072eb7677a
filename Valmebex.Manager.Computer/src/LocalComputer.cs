using Valmebex.Model;

namespace Valmebex.Manager.Computer
{
    /// <summary>
    /// The computer this process runs on, made once; a new Computer takes this machine's name.
    /// </summary>
    public static class LocalComputer
    {
        private static readonly IComputer _instance = new global::Valmebex.Model.Computer();

        public static IComputer Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
