/*
 * Contract for an application record's name, version, install flag and model file name,
 * implemented by Application.
 */
using System;

namespace Valmebex.Model
{
    public interface IApplication
    {
        string Name { get; set; }
        string Version { get; set; }
        bool IsInstalled { get; set; }
        string ModelFilename { get; set; }
        bool IsModel { get; set; }
    }
}
