/*
 * Stores the names of card view types to hide as one semicolon-separated string and persists it as
 * the text of ControlsOptions/CardInVisibleViews, the same root element CommandsOptions writes
 * under. CardInVisibleViewsArray splits the string into a list for lookups such as the dialog's
 * Contains check. The string matches the trailing-semicolon form that
 * CardVisibleViewsDialog.Result produces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Database.Service;
using System.Xml;

namespace Calculation.Controls.Setting
{
    class ControlsOptions : BaseDBOptions
    {
        string cardInVisible = string.Empty;

         /// <summary>
         /// Returns null unless the global options hold a "ControlsOptions" branch of this type.
         /// </summary>
         internal static ControlsOptions Instance
         {
             get
             {
                 if (Calculation.Service.Options.Instance != null &&
                     Calculation.Service.Options.Instance.Branchs != null &&
                     Calculation.Service.Options.Instance.Branchs.ContainsKey("ControlsOptions"))
                 {
                     return Calculation.Service.Options.Instance.Branchs["ControlsOptions"] as ControlsOptions;
                 }
                 return null;
             }
         }

        [Description("Видимые разделы карточки")]
        [DisplayName("Видимые разделы карточки")]
        [Category("Общие")]
        [TypeConverter(typeof(CardVisibleViewsConverter))]
        [Editor(typeof(CardVisibleViewsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string CardInVisibleViews
        {
            get { return cardInVisible; }
            set { cardInVisible = value; }
        }

        [Browsable(false)]
        public List<string> CardInVisibleViewsArray
        {
            // Split keeps empty pieces, so "A;B;" becomes "A", "B" and a trailing empty string.
            // Only an empty source string, which splits to a single empty piece, yields an empty
            // list.
            get
            {
                List<string> l = new List<string>();
                
                string[] content = cardInVisible.Split(';');
                
                if (content.Length > 1 || content[0] != string.Empty)
                {
                    l.AddRange(content);
                }
                return l;
            }
        }

        public override string ToString()
        {
          return "Отображение UI";
        }
        /// <summary>
        /// opts must be a ControlsOptions, because a failed as cast leaves c null and the next line
        /// throws.
        /// </summary>
        protected override void CopyParams(BaseDBOptions opts)
        {
            ControlsOptions c = opts as ControlsOptions;
            CardInVisibleViews = c.CardInVisibleViews;

            base.CopyParams(opts);
        }

        /// <summary>
        /// The root and child nodes are created only when absent, so saving again replaces the
        /// stored text in place.
        /// </summary>
        public override void Save(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("ControlsOptions");

            if (root == null)
            {
                root = doc.CreateElement("ControlsOptions");
                doc.AppendChild(root);
            }

            XmlNode node = root.SelectSingleNode("CardInVisibleViews");
            if (node == null)
            {
                node = doc.CreateElement("CardInVisibleViews");
                root.AppendChild(node);
            }
            node.InnerText = CardInVisibleViews.ToString();
        }

        /// <summary>
        /// A missing root or child node leaves the current value unchanged, while an empty element
        /// sets it to an empty string.
        /// </summary>
        public override void Load(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("ControlsOptions");
            if (root == null)
                return;

            XmlNode node = root.SelectSingleNode("CardInVisibleViews");

            if (node != null)
            {
              CardInVisibleViews = node.InnerText;
            }
        }

        public override string SettingsKey
        {
            get
            {
                return "Options.ControlsOptions";
            }
        }
    }
}
