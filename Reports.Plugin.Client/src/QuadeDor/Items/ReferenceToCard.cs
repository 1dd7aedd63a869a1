/*
 * Adds opening a card for the referenced database object to the base reference. Execute first runs
 * the BeforeExecute script through the owner document's report, then opens the object either in a
 * modal card form, using the Cached flag, or in a separate window, depending on Type. Type and
 * Cached are saved as extra XML attributes and copied when the reference is cloned.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using Reports.Plugin;
using QuadeDor.Types;
using Calculation.Database;
using Calculation.Controls.Dialogs;

namespace QuadeDor.Items
{
	public class ReferenceToCard : ReferenceBase
	{
		#region Поля

		private ReferenceToCardType type = ReferenceToCardType.OpenModal;
		private bool cached = false;
		#endregion

		#region Свойства
		[DisplayName("Вид карточки")]
		public ReferenceToCardType Type 
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
		
		[DisplayName("Кешированная карточка")]
		public bool Cached
		{
			get
			{
				return cached;
			}
			set
			{
				cached = value;
			}
		}
		#endregion

		#region Методы
		public override string ToString()
		{
			return "Ссылка на карточку";
		}

		public override void WriteAttributes(System.Xml.XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// Type is stored as its integer value and skipped when it equals zero; Cached is
			// written only when true.
			if (type != 0) writer.WriteAttributeString("Type", ((int)type).ToString());
			if (cached) writer.WriteAttributeString("Cached", Cached.ToString());
		}

		public override void ReadAttributes(System.Xml.XmlReader reader)
		{
			base.ReadAttributes(reader);
			string tmp = reader.GetAttribute("Type");
			// A missing attribute keeps the field's default, while a non-numeric value makes
			// int.Parse throw.
			if (tmp != null) Type = (ReferenceToCardType)int.Parse(tmp);
			tmp = reader.GetAttribute("Cached");
			if (tmp != null) Cached = Boolean.Parse(tmp);
		}

        protected override void CopyParams(ReferenceBase source)
        {
            // Expects source to be a ReferenceToCard, which Clone ensures by creating the same
            // runtime type.
            Type = (source as ReferenceToCard).Type;
            Cached = (source as ReferenceToCard).Cached;
            base.CopyParams(source);
        }
        
        public override void Execute()
        {
            // The script receives this reference as its only argument.
            if (BeforeExecute != string.Empty)
            {
                Owner.Document.Report.ExecuteMethod(BeforeExecute, new object[] { this });
            }
            if(this.Object!=null)
            {
                // When the object is null, or Type matches neither case, nothing is opened.
                if (Type == ReferenceToCardType.OpenModal)
                {
                    CardForm.Execute(Object, Cached);
                }
                if (Type == ReferenceToCardType.OpenInWindow)
                {
                    Calculation.Database.API.Open(Object);
                }
            }
        }

		#endregion
    }
}
