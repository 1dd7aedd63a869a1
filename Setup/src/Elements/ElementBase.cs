/*
 * Base for setup elements, giving each a string Id that stays null until assigned.
 */
using System.Xml.Serialization;


namespace Setup.Elements
{
    class ElementBase
    {
        string id;
        public string Id
        {
            set
            {
                id = value;
            }
            get
            {
                return id;
            }
        }
    }
}
