/*
 * Imports a SolidWorks PDM XML export into a tree of Calculation.Service.DObject nodes for the
 * Proizvodstvo part. LoadXml(string) creates a root tagged FileType = "SolidWorks", which is the
 * value DObjectImportFromSolidWorksToPr.CanImport checks on the top parent, and then walks the
 * document recursively. A "configuration" node becomes a child, with type, quantity, mass and
 * material, when its Раздел is one of five known sections and it has a designation or a name.
 * Other nodes add no level, so their descendants attach to the nearest created ancestor.
 */
using Calculation.Database;
using Calculation.Service;
using System;
using System.Xml;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class DObjectImportFromSolidWorksToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // Applies only while the active part is Service.SystemConsts.ProizvodstvoPart and the
            // top parent's FileType or FileType1 equals "SolidWorks".
            return Part.ActivePart.Id == Service.SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "SolidWorks" || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "SolidWorks");
        }
    }

    public class ImporterFromSolidworksPDM
    {
        public Calculation.Service.DObject LoadXml(string file)
        {
            Calculation.Service.DObject root = new Calculation.Service.DObject();
            root.SetValue("FileType", "SolidWorks");

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(file);
            var xRoot = xDoc.DocumentElement;

            if (xRoot != null)
            {
                // The document element's children and their children are only walked through;
                // configuration checks begin one level further down, inside the private LoadXml.
                foreach (XmlElement xnode in xRoot)
                {
                    foreach (XmlNode childnode in xnode.ChildNodes)
                    {
                        LoadXml(root, childnode);
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// Reads an attribute of the node itself, used here for quantity, and returns null when it
        /// is absent.
        /// </summary>
        string GetAttributeValue1(XmlNode xnode, string name)
        {
            XmlNode attr = xnode.Attributes.GetNamedItem(name);
            if (attr != null) return attr.Value;
            return null;
        }

        /// <summary>
        /// Reads a nested attribute child element, returning the value of the first one whose name
        /// attribute matches, or null if none matches.
        /// </summary>
        string GetAttributeValue(XmlNode xnode, string name)
        {
            foreach (XmlNode childnode in xnode.ChildNodes)
            {
                if (childnode.Name == "attribute")
                {
                    XmlNode attr = childnode.Attributes.GetNamedItem("name");
                    if (attr.Value == name)
                    {
                        XmlNode attr2 = childnode.Attributes.GetNamedItem("value");
                        return attr2.Value;
                    }
                }
            }
            return null;
        }

        void LoadXml(Calculation.Service.DObject parent, XmlNode xnode)
        {
            foreach (XmlNode childnode in xnode.ChildNodes)
            {
                // obj starts as the parent, so a node that creates no child passes its own
                // children on to the same parent.
                Calculation.Service.DObject obj = parent;
                if (childnode.Name == "configuration")
                {
                    string Code = GetAttributeValue(childnode, "Обозначение");
                    string Caption = GetAttributeValue(childnode, "Наименование");
                    string Raz = GetAttributeValue(childnode, "Раздел");
                    string Material = GetAttributeValue(childnode, "Материал");
                    string Formats = GetAttributeValue(childnode, "Масса");

                    double Formats_Val = 0;
                    // The mass is parsed under the current culture first, then retried with dots
                    // replaced by commas for comma-decimal cultures, so "2.5" becomes "2,5" → 2.5.
                    // A missing or unparseable mass ends up as 0.
                    if (!double.TryParse(Formats, out Formats_Val))
                    {
                        if (string.IsNullOrEmpty(Formats) || !double.TryParse(Formats.Replace(".", ","), out Formats_Val))
                        {
                            Formats_Val = 0;
                        }
                    }

                    string Article = "";
                    string NomerVersion = "";
                    string Position = "";
                    // Quantity defaults to 1 when the attribute is missing or empty, but becomes 0
                    // when it is present and cannot be parsed.
                    double Kolvo = 1;
                    string _Kol_Chast = GetAttributeValue1(childnode, "quantity");
                    if (!string.IsNullOrEmpty(_Kol_Chast))
                    {
                        if (!double.TryParse(_Kol_Chast, out Kolvo))
                        {
                            if (!double.TryParse(_Kol_Chast.Replace(".", ","), out Kolvo))
                            {
                                Kolvo = 0;
                            }
                        }
                    }


                    string type = "";
                    string ObjectType = ""; 

                    // Maps the section name to a type code and an ObjectType; any other section
                    // leaves both empty, so no child is created.
                    switch (Raz)
                    {
                        case "Сборочные единицы":
                            type = "СБЕ";
                            ObjectType = "Sb";
                            break;
                        case "Детали":
                            type = "ДЕТ";
                            ObjectType = "Det";
                            break;
                        case "Материалы":
                            type = "МАТ";
                            ObjectType = "MaterOsn";
                            break;
                        case "Стандартные изделия":
                            type = "КРП";
                            ObjectType = "StandartIzd";
                            break;
                        case "Прочие изделия":
                            type = "ПОК";
                            ObjectType = "Pocup";
                            break;
                    }

                    // A child needs a known section plus a designation or a name; Position,
                    // NomerVersion and Article are always empty strings, and the unit is fixed to
                    // "шт".
                    if (type != "" && (!string.IsNullOrEmpty(Code) || !string.IsNullOrEmpty(Caption)))
                    {
                        obj = parent.AddChild();
                        obj.SetValue("Position", Position);
                        obj.SetValue("NomerVersion", NomerVersion);
                        obj.SetValue("Description", Code);
                        obj.SetValue("Name", Caption);
                        obj.SetValue("Kolvo", Kolvo);
                        obj.SetValue("Type", type);
                        obj.SetValue("ObjectType", ObjectType);
                        obj.SetValue("Weight", Formats_Val);
                        obj.SetValue("Material", Material);
                        obj.SetValue("Article", Article);
                        obj.SetValue("Ed_Izm", "шт");
                    }
                }

                // Recursion continues into every child node, under the new node if one was created
                // and otherwise under the current parent.
                LoadXml(obj, childnode);
            }
        }
    }
}
