using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CardSetup.Properties;
using CardSetup.Utils;

namespace CardSetup
{
    /// <summary>
    /// Stores information about supported camera models and firmwares, knows bundle/driver names and provides convenient access to them.
    /// </summary>
    public class FirmwareManager : IFirmwareManager
    {
        public FirmwareManager()
            : this(Resources.SupportedModels)
        {
        }

        // Left internal to facilitate unit testing
        internal FirmwareManager(string xml)
        {
            LoadSupportedModels(xml);
        }

        /// <summary>
        /// Expects /Models/Camera elements with a model attribute and Revision children that carry
        /// number and bundleName. A missing required attribute throws NullReferenceException.
        /// </summary>
        private void LoadSupportedModels(string xml)
        {
            var document = new XmlDocument { InnerXml = xml };
            var nodes = document.SelectNodes("/Models/Camera");
            Guard.NotNull(nodes, Exceptions.CantLoadSupportedModels);

            // The disabled check runs first, so a disabled camera never records a warning even if
            // it is also marked unsupported.
            foreach (XmlNode modelNode in nodes)
            {
                // Skip whole camera model
                if (IsNodeDisabled(modelNode)) continue;

                // Read and/or skip unsupported camera models
                if (IsNodeUnsupported(modelNode)) continue;

                var model = modelNode.Attributes["model"].Value;
                // Missing attributes default to supportsLargeVolumes true and useFat16For4GbVolume
                // false. Both apply to every revision of the camera.
                var supportsLargeVolumes = ReadBooleanAttribute(modelNode, "supportsLargeVolumes", true);
                var useFat16For4GbVolume = ReadBooleanAttribute(modelNode, "useFat16For4GbVolume", false);
                var revisionNodes = modelNode.SelectNodes("Revision");

                Guard.NotNull(revisionNodes, () => Exceptions.CantLoadRevisionsForModel(model));

                foreach (XmlNode revisionNode in revisionNodes)
                {
                    if (IsNodeDisabled(revisionNode)) continue;

                    var revision = revisionNode.Attributes["number"].Value;
                    var bundleName = revisionNode.Attributes["bundleName"].Value;
                    var firmware = new Firmware(model, revision, bundleName, supportsLargeVolumes, useFat16For4GbVolume);
                    firmwares.Add(firmware);
                }
            }
        }

        /// <summary>
        /// Unsupported cameras need model and warning attributes. A second unsupported entry with
        /// the same model makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private bool IsNodeUnsupported(XmlNode node)
        {
            if (node.Attributes == null) return false;

            var isUnsupported = !ReadBooleanAttribute(node, "supported", true);
            if (isUnsupported)
            {
                var model = node.Attributes["model"].Value;
                var warning = node.Attributes["warning"].Value;
                unsupportedModels.Add(model, warning);
            }
            return isUnsupported;
        }

        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException for
        /// anything else, such as "1" or "yes".
        /// </summary>
        private static bool ReadBooleanAttribute(XmlNode node, string attributeName, bool defaultValue = false)
        {
            if (node.Attributes == null) return defaultValue;

            var attribute = node.Attributes[attributeName];
            if (attribute != null)
            {
                return Convert.ToBoolean(attribute.Value);
            }
            return defaultValue;
        }

        private static bool IsNodeDisabled(XmlNode node)
        {
            var enabled = ReadBooleanAttribute(node, "enabled", true);
            return !enabled;
        }

        /// <summary>
        /// Is firmware with specified model and revision is supported?
        /// </summary>
        /// <param name="model">Camera model, e.g. 5DMarkIII.</param>
        /// <param name="revision">Firmware revision, e.g. 104E.</param>
        public bool IsFirmwareSupported(string model, string revision)
        {
            // Exact, case-sensitive match on both strings, e.g. "5DMarkIII" and "104E".
            return firmwares.Any(a => a.Model == model && a.Revision == revision);
        }

        /// <summary>
        /// Gets name of firmware driver for specified model and revision.
        /// </summary>
        /// <param name="model">Canon camera model, i.e. 5DMarkIII.</param>
        /// <param name="revision">Firmware revision, i.e. 104E.</param>
        public string GetBundleName(string model, string revision)
        {
            // Can happen if canceling procedure before reading firmware
            if (!IsFirmwareSupported(model, revision))
            {
                // Returning empty instead of throwing lets callers ask before a model and revision
                // are known.
                return string.Empty;
            }

            var firmware = GetFirmware(model, revision);
            return firmware.BundleName;
        }

        private Firmware GetFirmware(string model, string revision)
        {
            // Returns the first match, so a duplicated model and revision uses the earlier bundle
            // name.
            return firmwares.Find(a => a.Model == model && a.Revision == revision);
        }

        /// <summary>
        /// Gets firmware bundle/driver data by name.
        /// </summary>
        /// <param name="model">Camera model, i.e. 5DMarkIII.</param>
        /// <param name="revision">Firmware revision, i.e. 104E.</param>
        public byte[] ReadBundleData(string model, string revision)
        {
            CheckFirmwareSupported(model, revision);

            var name = GetBundleName(model, revision);
            // The bundle name is also the resource name. ResourceManager.GetObject returns null
            // when no such resource exists.
            return (byte[]) Resources.ResourceManager.GetObject(name);
        }

        /// <summary>
        /// A collection of supported firmwares.
        /// </summary>
        public IEnumerable<Firmware> Firmwares
        {
            // Returns a copy, so callers cannot change the internal list.
            get { return firmwares.ToArray(); }
        }

        private void CheckFirmwareSupported(string model, string revision)
        {
            if (!IsFirmwareSupported(model, revision))
            {
                throw Exceptions.FirmwareIsUnsupported(model, revision);
            }
        }

        /// <summary>
        /// Gets warning string for model or empty string if model is supported.
        /// </summary>
        public string GetWarning(string model, string revision)
        {
            // Keyed by model only; the revision is not consulted.
            string warning;
            return unsupportedModels.TryGetValue(model, out warning) ? warning : string.Empty;
        }

        public bool SupportsLargeVolume(string model, string revision)
        {
            CheckFirmwareSupported(model, revision);
            return GetFirmware(model, revision).SupportsLargeVolumes;
        }

        public bool UseFat16For4GbVolume(string model, string revision)
        {
            CheckFirmwareSupported(model, revision);
            return GetFirmware(model, revision).UseFat16For4GbVolume;
        }

        private readonly List<Firmware> firmwares = new List<Firmware>();
        private readonly Dictionary<string, string> unsupportedModels = new Dictionary<string, string>();
    }
}
