/*
 * Holds camera settings (device name, brightness, contrast, saturation, resolution and the OneForm
 * flag) and moves them to and from a CameraOptions element under the Options root of an
 * XmlDocument. Save writes every setting, creating only the elements that are missing and
 * overwriting the text of the ones already there. Load reads only the elements it finds and leaves
 * every other property at its current value. Clone builds a fresh instance and copies all six
 * settings into it through CopyParams.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml;


namespace Calculation.Service
{
    public class CameraOptions : IOptions, ICloneable
    {
        #region Реализация интерфейса ICloneable

        /// <summary>
        /// Copies the six settings from opts into this instance through their property setters.
        /// Size is a struct and strings are immutable, so nothing mutable ends up shared between
        /// the two objects.
        /// </summary>
        private void CopyParams(CameraOptions opts)
        {
            DeviceName = opts.DeviceName;
            Brightness = opts.Brightness;
            Contrast = opts.Contrast;
            Resolution = opts.Resolution;
            Saturation = opts.Saturation;
            OneForm = opts.OneForm;
        }

        /// <summary>
        /// The new instance starts with the field defaults, and CopyParams then overwrites every
        /// one of them. The result therefore equals the source, with nothing left over from the
        /// defaults.
        /// </summary>
        public object Clone()
        {
            CameraOptions result = new CameraOptions();
            result.CopyParams(this);
            return result;
        }

        #endregion

        /// <summary>
        /// Returns a fixed caption instead of the type name, so any list or grid that shows this
        /// object as text shows that caption.
        /// </summary>
        public override string ToString()
        {
            return "Настройки камеры";
        }

        #region Реализация интерфейса IOptions

        /// <summary>
        /// Precondition: the document must already have a root element named Options, because Save
        /// creates only the CameraOptions element and its children, never the root. Child elements
        /// are reused when present, so repeated saves update values in place without adding
        /// duplicates, and other children of CameraOptions are left untouched.
        /// </summary>
        public void Save(System.Xml.XmlDocument doc)
        {
            // If the document has no Options root, rootNode is null and the next line throws
            // NullReferenceException.
            XmlNode rootNode = doc.SelectSingleNode("Options");
            XmlNode optionNode = rootNode.SelectSingleNode("CameraOptions");
            if (optionNode == null)
            {
                optionNode = doc.CreateElement("CameraOptions");
                rootNode.AppendChild(optionNode);
            }
            XmlNode node;

            node = optionNode.SelectSingleNode("DeviceName");
            if (node == null)
            {
                node = doc.CreateElement("DeviceName");
                optionNode.AppendChild(node);
            }
            // DeviceName must be non-null here, since ToString is called on it.
            node.InnerText = DeviceName.ToString();

            node = optionNode.SelectSingleNode("Brightness");
            if (node == null)
            {
                node = doc.CreateElement("Brightness");
                optionNode.AppendChild(node);
            }
            // Brightness, Contrast and Saturation are written with ToString and read back with
            // Int32.Parse. Both use the current culture, unlike Resolution, which goes through
            // invariant-culture conversion.
            node.InnerText = Brightness.ToString();

            node = optionNode.SelectSingleNode("Contrast");
            if (node == null)
            {
                node = doc.CreateElement("Contrast");
                optionNode.AppendChild(node);
            }
            node.InnerText = Contrast.ToString();

            node = optionNode.SelectSingleNode("Saturation");
            if (node == null)
            {
                node = doc.CreateElement("Saturation");
                optionNode.AppendChild(node);
            }
            node.InnerText = Saturation.ToString(); 
            
            node = optionNode.SelectSingleNode("Resolution");
            if (node == null)
            {
                node = doc.CreateElement("Resolution");
                optionNode.AppendChild(node);
            }
            // SizeConverter with the invariant culture joins width and height with a comma and a
            // space. For example, a Size of 640 by 480 is stored as "640, 480" and Load parses the
            // same text back into that Size.
            SizeConverter conv = new SizeConverter();
            node.InnerText = conv.ConvertToInvariantString(Resolution);

            node = optionNode.SelectSingleNode("OneForm");
            if (node == null)
            {
                node = doc.CreateElement("OneForm");
                optionNode.AppendChild(node);
            }
            // bool.ToString writes "True" or "False", which bool.Parse in Load accepts.
            node.InnerText = OneForm.ToString();
        }

        /// <summary>
        /// Reads from the same Options/CameraOptions path that Save writes to. The elements are
        /// read one by one in a fixed order, and each value is assigned as soon as it is parsed.
        /// </summary>
        public void Load(System.Xml.XmlDocument doc)
        {
            XmlNode optionNode = doc.SelectSingleNode("Options/CameraOptions");
            // With no CameraOptions section the method returns without changing any property, so a
            // fresh instance keeps its defaults: an empty device name, zero for the three
            // integers, an empty Size, and OneForm set to true.
            if (optionNode == null) return;
            XmlNode node;

            node = optionNode.SelectSingleNode("DeviceName");
            if (node != null) 
            {
                DeviceName = node.InnerText; 
            }

            node = optionNode.SelectSingleNode("Brightness");
            if (node != null) 
            {
                // Int32.Parse throws FormatException on text that is not an integer. Properties
                // assigned before that point keep their new values, and the ones after it are not
                // read.
                Brightness = Int32.Parse(node.InnerText); 
            }

            node = optionNode.SelectSingleNode("Contrast");
            if (node != null) 
            {
                Contrast = Int32.Parse(node.InnerText); 
            }

            node = optionNode.SelectSingleNode("Saturation");
            if (node != null)
            {
                Saturation = Int32.Parse(node.InnerText);
            }

            node = optionNode.SelectSingleNode("Resolution");
            if (node != null)
            {
                SizeConverter conv = new SizeConverter();
                // ConvertFromInvariantString returns an object, so the cast to Size is required.
                // Text that the converter cannot parse makes it throw before Resolution is
                // changed.
                Resolution = (Size)conv.ConvertFromInvariantString(node.InnerText);
            }

            node = optionNode.SelectSingleNode("OneForm");
            if (node != null)
            {
                // bool.Parse ignores case and surrounding whitespace, so "true" and " True " both
                // load, but any other text throws FormatException.
                OneForm = bool.Parse(node.InnerText);
            }
        }

        /// <summary>
        /// Explicit implementation: this value is visible only through an IOptions reference, never
        /// as a member of CameraOptions itself.
        /// </summary>
        bool IOptions.IsDBOptions
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Starts as an empty string, not null, so Save on a new instance can call ToString on
        /// DeviceName.
        /// </summary>
        private string deviceName = "";

        /// <summary>
        /// Полное имя устройства
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        /// <summary>
        /// Яркость
        /// </summary>
        private int brightness;
        public int Brightness
        {
            get { return brightness; }
            set { brightness = value; }
        }

        /// <summary>
        /// Контраст
        /// </summary>
        private int contrast;
        public int Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                contrast = value;
            }
        }


        /// <summary>
        /// Defaults to Size.Empty, which Save writes as "0, 0".
        /// </summary>
        private Size resolution;
        /// <summary>
        /// Разрешение видео
        /// </summary>
        public Size Resolution
        {
            get { return resolution; }
            set{ resolution = value; }
        }

        /// <summary>
        /// Насыщенность
        /// </summary>
        private int saturation;
        public int Saturation
        {
            get
            {
                return saturation;
            }
            set
            {
                saturation = value;
            }
        }

        /// <summary>
        /// Defaults to true. The DisplayName attribute supplies the caption that a PropertyGrid
        /// shows for OneForm in place of the property name.
        /// </summary>
        private bool oneForm = true;
        [DisplayName("Отображать просмотрщик камеры в одном окне")]
        public bool OneForm
        {
            get { return oneForm; }
            set { oneForm = value; }
        }
    }
}
