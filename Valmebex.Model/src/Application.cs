/*
 * Plain data holder for one application's name, version, install state and model file,
 * implementing IApplication with no logic.
 */
using System;

namespace Valmebex.Model
{
    public class Application : IApplication
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string ModelFilename { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsModel { get; set; }
    }
}
