/*
 * Maps the XML settings documents to CustomerSettings and UnitSettings objects with XElement's
 * explicit conversions, and builds each range from one element's Minimum, Maximum and Value
 * attributes.
 */
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Reads the system settings files: CustomerSettings.xml, one element per setting and a
    /// Minimum/Maximum/Value element per range; Unit_*.xml, a unit's UnitId and FullUnitName.
    /// </summary>
    public class XmlSettingsHandler
    {
        public CustomerSettings OpenCustomerSystemSettings(XDocument document)
        {
            var root = document.Root;
            // The int, uint, bool and double conversions throw when an element is missing or its
            // text is not a valid XML value, while the string ones give null; on a throw no
            // settings object is returned.
            return new CustomerSettings
            {
                TypeReset = (int)root.Element("TypeReset"),
                ServicePassword = (string)root.Element("ServicePassword"),
                prmNightModeEnable = (bool)root.Element("prmNightModeEnable"),
                prmNightModeStart = (string)root.Element("prmNightModeStart"),
                prmNightModeEnd = (string)root.Element("prmNightModeEnd"),
                prmDI1OverrideUsingMode = (uint)root.Element("prmDI1OverrideUsingMode"),
                prmDI2OverrideUsingMode = (uint)root.Element("prmDI2OverrideUsingMode"),
                OutdorTempLimit = ReadRange(root.Element("OutdorTempLimit")),
                ExhaustTempLowLimit = ReadRange(root.Element("ExhaustTempLowLimit")),
                ExhaustTempUpLimit = ReadRange(root.Element("ExhaustTempUpLimit")),
                MinEfficiency = ReadRange(root.Element("MinEfficiency")),
                MinTimeBeforeDefrost = ReadRange(root.Element("MinTimeBeforeDefrost")),
                MinDefrostTime = ReadRange(root.Element("MinDefrostTime"))
            };
        }

        public UnitSettings OpenUnitSettings(XDocument document)
        {
            return new UnitSettings
            {
                UnitId = (int)document.Root.Element("UnitId"),
                FullUnitName = (string)document.Root.Element("FullUnitName")
            };
        }

        private static RangeSettingViewModel ReadRange(XElement element)
        {
            // Every range comes back enabled whatever the file holds; a missing range element
            // makes element.Attribute throw NullReferenceException.
            return new RangeSettingViewModel
            {
                Minimum = (double)element.Attribute("Minimum"),
                Maximum = (double)element.Attribute("Maximum"),
                Value = (double)element.Attribute("Value"),
                IsEnabled = true
            };
        }
    }
}
