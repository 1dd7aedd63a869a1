/*
 * Chapter definition for calculation rules, where each rule names a chapter and one of its
 * properties. InitNew sets up a new chapter: it makes sure the three rule properties exist, stores
 * the data in the base, and sets the type name, caption, icon and product identifier. Rows of this
 * chapter are of type CalculationRuleRow.
 */
using System;
using Calculation.Database.Service;
using Calculation.Service;
using Service;
using System.Xml.Serialization;

namespace Calculation.Database
{
    public class CalculationRuleChapter : ChapterElement, Calculation.Interfaces.IType, IUpdatableChapter
    {
        public CalculationRuleChapter()
		{
		}

        public override Type GetDataType()
        {
            return typeof(CalculationRuleRow);
        }

        public override void InitNew()
        {
            base.InitNew();
            Update();
            ChapterEditMode = EditMode.InBase;
            Type = "CalculationRule";
            Caption = "Схема расчета свойства";
            ImageSource = global::Service.ImageResourceLoader.LoadImage(GetType(),"Calculation.Database.Icons.branch_element.png");
            ProductId = GuidHelper.CalculationRule;
        }

        /// <summary>
        /// Looks each template up by key and adds it as a String property only when it is absent.
        /// Repeated calls leave the list unchanged, and existing templates, including any changed
        /// type, are kept.
        /// </summary>
        public void Update()
        {
            var item = Properties["Rule_Name"];
            if (item == null)
            {
                item = new PropertyTemplate("Rule_Name", "Наименование");
                item.Type = PropertyType.String;
                Properties.Add(item);
            }

            item = Properties["Rule_Chapter"];
            if (item == null)
            {
                item = new PropertyTemplate("Rule_Chapter", "Раздел");
                item.Type = PropertyType.String;
                Properties.Add(item);
            }

            item = Properties["Rule_Property"];
            if (item == null)
            {
                item = new PropertyTemplate("Rule_Property", "Свойство");
                item.Type = PropertyType.String;
                Properties.Add(item);
            }
        }

		#region IType Members
		/// <summary>
		/// Fixed identifier returned through the explicitly implemented IType interface.
		/// </summary>
		int Calculation.Interfaces.IType.TypeId
		{
			get { return 4037; }
		}

		#endregion
    }


    /// <summary>
    /// Empty row type that GetDataType reports for this chapter.
    /// </summary>
    public class CalculationRuleRow
    {
        public CalculationRuleRow()
		{
		}
    }
}
