/*
 * Defines string identifiers for the add-in's commands as constants, covering summary views,
 * editor actions on documents, links and replacers, charts, scheduling and imports. Only constants
 * are declared, so the class holds no state and needs no instance.
 */
using Calculation.Database;
using System.Windows.Forms;
using Proizvodstvo.ObjectTypes;
using Calculation.Service;
using Calculation.BaseControls;
using Calculation;
using Service;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// String identifiers for the add-in's commands; the values are looked up by name, so renaming
    /// a value breaks every binding that uses it.
    /// </summary>
    class PCommands
    {
        /// <summary>
        /// The summary command ids carry the "PEditor_" prefix in their values even though their
        /// constant names start with "Editor_".
        /// </summary>
        public const string Editor_SvodnMaterials = "PEditor_SvodnMaterials";
        /// <summary>
        /// The id strings use the plural Opers and Products, while the Orders methods say Oper and
        /// Product; bindings must use these exact values.
        /// </summary>
        public const string Editor_SvodnOpers = "PEditor_SvodnOpers";
        public const string Editor_SvodnProducts = "PEditor_SvodnProducts";
        public const string Editor_SvodnPocup = "PEditor_SvodnPocup";
        /// <summary>
        /// From here on every value equals its constant name, unlike the four summary ids above.
        /// </summary>
        public const string PEditor = "PEditor";
        public const string PEditor_AddDoc = "PEditor_AddDoc";
        public const string PEditor_AddLink = "PEditor_AddLink";
        public const string PEditor_AddReplacer = "PEditor_AddReplacer";
        public const string PEditor_Card = "PEditor_Card";
        public const string PEditor_Documents = "PEditor_Documents";
        public const string PEditor_EditDoc = "PEditor_EditDoc";
        public const string PEditor_FilterGrid = "PEditor_FilterGrid";
        public const string PEditor_Links = "PEditor_Links";
        public const string PEditor_Recalculate = "PEditor_Recalculate";
        public const string PEditor_RemoveDoc = "PEditor_RemoveDoc";
        public const string PEditor_RemoveLink = "PEditor_RemoveLink";
        public const string PEditor_RemoveReplacer = "PEditor_RemoveReplacer";
        public const string PEditor_Save = "PEditor_Save";
        public const string PEditor_SaveDoc = "PEditor_SaveDoc";
        /// <summary>
        /// These ids drop the PEditor_ prefix and start with P alone.
        /// </summary>
        public const string Proizvodstvo = "Proizvodstvo";
        public const string POpenChart = "POpenChart";
        public const string PTabel = "PTabel";
        public const string POpenCustomChart = "POpenCustomChart";
        public const string PShedule = "PShedule";
        public const string PReShedule = "PReShedule";
        /// <summary>
        /// The import ids all share the PImport prefix, one per import source.
        /// </summary>
        public const string PImportSolidworks = "PImportSolidworks";
        public const string PImportBraverio = "PImportBraverio";
        public const string PImportSolidEdge = "PImportSolidEdge";
        public const string PImportConstr = "PImportConstr";
        public const string PImportTech = "PImportTech";
        /// <summary>
        /// The two Izdelie ids differ only by the Tree suffix, so a misspelt suffix selects the
        /// other command.
        /// </summary>
        public const string PImportIzdelieTech = "PImportIzdelieTech";
        public const string PImportIzdelieTechTree = "PImportIzdelieTechTree";

        
    }
}
