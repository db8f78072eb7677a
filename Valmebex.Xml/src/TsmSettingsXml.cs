/*
 * Carries the five string settings GetTsmSettings fills by name; any not found in either file
 * stays null.
 */
using System.Xml;

namespace Valmebex.Xml
{
    public class TsmSettingsXml
    {
        public string ServerName { get; set; }
        public string ServerPort { get; set; }

        public string Id { get; set; }

        public string Pa2 { get; set; }
        public string ServerAddress { get; set; }

    }
}
