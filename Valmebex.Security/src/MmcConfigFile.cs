using System;
using System.IO;
using System.Xml.Linq;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
    public class MmcConfigFile
    {
        /// <summary>
        /// The system folder path; it must be declared before _filename because static field
        /// initializers run in textual order.
        /// </summary>
        static string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
        /// <summary>
        /// Full path of mmc.exe.config inside the system folder, shared by every instance and
        /// static method below.
        /// </summary>
        private static string _filename = Files.PathCombine(path, "mmc.exe.config");

        /// <summary>
        /// Re-reads the file on every access, so the result follows whatever is currently on disk.
        /// </summary>
        public bool IsConfigured { get { return FileIsConfigured(); } }

        /// <summary>
        /// Ensures the file exists with generatePublisherEvidence enabled="false" and returns
        /// whether a fresh read confirms it; any exception is traced and gives false.
        /// </summary>
        public bool HandleMmcConfigFile()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool success = false;
            try
            {
                if (!FileExists())
                {
                    CreateFile();
                }
                else
                {
                    // GetGeneratePublisherEvidence also returns true when the element, the
                    // attribute or the file itself cannot be read, so such files get the setting
                    // written in.
                    if (GetGeneratePublisherEvidence())
                    {
                        SetGeneratePublisherEvidence(false);
                    }
                }

                // Success comes from re-reading the file, not from the create or set steps,
                // because SetGeneratePublisherEvidence returns nothing and both helpers swallow
                // their own errors.
                success = this.IsConfigured;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceInformation(Tm.TraceFm, "mmc.exe.config {0} configured.", success ? "is" : "is not");
            Tm.TraceReturn(Tm.TraceFm);
            return success;
        }

        private bool FileExists()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool exists = System.IO.File.Exists(_filename);
            string iss = string.Format("{0} {1} exist", _filename, exists ? "does" : "does not");
            Tm.TraceInformation(Tm.TraceFm, iss);
            Tm.TraceReturn(Tm.TraceFm);
            return exists;
        }

        /// <summary>
        /// Writes a minimal configuration/runtime/generatePublisherEvidence document with
        /// enabled="false", replacing any file at that path; returns false if saving throws.
        /// </summary>
        private bool CreateFile()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool created = false;
            try
            {
                XElement xml = new XElement("configuration"
                                            , new XElement("runtime"
                                                           , new XElement("generatePublisherEvidence"
                                                                          , new XAttribute("enabled", "false"))));
                xml.Save(_filename);
                created = true;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            string iss = string.Format("{0} {1} created", _filename, created ? "was" : "was not");
            Tm.TraceInformation(Tm.TraceFm, iss);
            Tm.TraceReturn(Tm.TraceFm);
            return created;
        }

        /// <summary>
        /// A missing file counts as not configured; otherwise the file is configured only when the
        /// enabled value reads false.
        /// </summary>
        private bool FileIsConfigured()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool iss = false;
            bool exist = FileExists();
            if (exist)
            {
                if (GetGeneratePublisherEvidence())
                {
                    iss = false;
                }
                else
                {
                    iss = true;
                }
            }

            Tm.TraceInformation(Tm.TraceFm, "File {0} configured.", iss ? "is" : "is not");
            Tm.TraceReturn(Tm.TraceFm);
            return iss;
        }

        /// <summary>
        /// Reads the enabled attribute as a bool, with true as the default for every case where it
        /// cannot be found or parsed.
        /// </summary>
        private static bool GetGeneratePublisherEvidence()
        {
            Tm.TraceEnter(Tm.TraceFm);
            bool value = true;
            try
            {
                // A load failure or malformed XML throws here, and the catch leaves the default of
                // true.
                XElement xml = XElement.Load(_filename);

                // Only the root's direct runtime child is checked; the root element's own name is
                // not.
                XElement element = xml.Element("runtime");
                if (element != null)
                {
                    XElement runtime = element;
                    XElement runtime_element = runtime.Element("generatePublisherEvidence");
                    if (runtime_element != null)
                    {
                        XElement generatePublisherEvidence = runtime_element;
                        XAttribute attribute = generatePublisherEvidence.Attribute("enabled");
                        if (attribute != null)
                        {
                            XAttribute enabled = attribute;
                            // The explicit bool conversion accepts XML boolean forms; any other
                            // text throws, and value stays true.
                            value = (bool) enabled;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceInformation(Tm.TraceFm, "GeneratePublisherEvidence is set {0}", value ? "true" : "false");
            Tm.TraceReturn(Tm.TraceFm);
            return value;
        }

        /// <summary>
        /// Adds whichever of runtime, generatePublisherEvidence and enabled is missing, sets
        /// enabled to the requested value, backs up the file once, then saves.
        /// </summary>
        private static void SetGeneratePublisherEvidence(bool value)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                XElement mmcConfig = XElement.Load(_filename);

                if (mmcConfig == null)
                {
                    Tm.TraceInformation(Tm.TraceFm, "Could not load {0}.", _filename);
                }
                else
                {
                    XElement runtime = mmcConfig.Element("runtime");

                    if (runtime == null)
                    {
                        runtime = new XElement("runtime");
                        mmcConfig.Add(runtime);
                        Tm.TraceInformation(Tm.TraceFm, "Added runtime element.");
                    }

                    XElement publisherEvidence = runtime.Element("generatePublisherEvidence");

                    if (publisherEvidence == null)
                    {
                        publisherEvidence = new XElement("generatePublisherEvidence");
                        runtime.Add(publisherEvidence);
                        Tm.TraceInformation(Tm.TraceFm, "Added generatePublisherEvidence element.");
                    }

                    XAttribute attribute = publisherEvidence.Attribute("enabled");
                    if (attribute == null)
                    {
                        // bool.ToString gives "True" or "False", so it is lowercased to the XML
                        // boolean form.
                        attribute = new XAttribute("enabled", value.ToString().ToLower());
                        publisherEvidence.Add(attribute);
                        Tm.TraceInformation(Tm.TraceFm, "Added enabled attribute with value {0}.", value.ToString());
                    }
                    else
                    {
                        // If the existing attribute cannot be parsed as a bool, this throws before
                        // the backup and save, leaving the file unchanged.
                        if ((bool) attribute != value)
                        {
                            attribute.Value = value.ToString().ToLower();
                            Tm.TraceInformation(Tm.TraceFm, "Enabled attribute set to {0}", value.ToString());
                        }
                    }

                    // The backup is made only when none exists, so repeated runs keep the first
                    // copy, taken from disk before this method's save.
                    string backup = _filename + "_original";
                    if (!File.Exists(backup))
                    {
                        File.Copy(_filename, backup);
                        Tm.TraceInformation(Tm.TraceFm, "{0} copied to {1}", _filename, backup);
                    }

                    // Saves even when nothing was changed above.
                    mmcConfig.Save(_filename);
                    Tm.TraceInformation(Tm.TraceFm, "{0} was updated.", _filename);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
