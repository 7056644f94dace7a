/*
 * Reads an XML resource embedded in the executing assembly and builds the GUI groups for one
 * therapy mode. Mode elements are matched by the name that ModeId gives the mode number, and their
 * child groups become GroupInfo objects. Each group keeps only the parameter ids that the firmware
 * library, asked with the given handle, reports as available. A group whose parameters are all
 * unavailable still appears, with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Elvifen.P5.Plugin.FirmwareLib;
using Elvifen.P5.Plugin.Parameters.Constants;
using GALSAREN.Plugin.ParameterSet;

namespace Elvifen.P5.Plugin.Parameters
{
    public static class DynamicGuiInfoProvider
    {
        /// <summary>
        /// Reads the groups of the therapy mode from the embedded XML resource,
        /// each with the parameters that the device offers.
        /// </summary>
        public static List<GroupInfo> GetParameterGroups(IntPtr handle, string resource, int therapyMode)
        {
            XDocument document;
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                // GetManifestResourceStream gives null for an unknown resource name, and loading
                // from null throws.
                document = XDocument.Load(stream);
            }

            // If the number has no ModeId name, modeId is null, and then only mode elements
            // without that attribute would match.
            var modeId = Enum.GetName(typeof(ModeId), therapyMode);
            return document.Root.Elements()
                .Where(mode => (string)mode.Attribute(P5XmlAttributes.ModeId) == modeId)
                .Elements()
                .Select(group => new GroupInfo
                {
                    Id = (string)group.Attribute(P5XmlAttributes.Id),
                    LocalizerKey = (string)group.Attribute(P5XmlAttributes.LocalizerKey),
                    ParameterIds = group.Elements()
                        .Select(parameter => (string)parameter.Attribute(P5XmlAttributes.ParameterId))
                        .Where(parameterId => LibParam.config_isAvailable(handle, parameterId))
                        .ToList()
                })
                .ToList();
        }
    }
}
