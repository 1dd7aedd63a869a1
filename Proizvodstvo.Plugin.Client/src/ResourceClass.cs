/*
 * Two plain data holders: ResourceClass pairs a database Row with a Kolvo value and a list of
 * ResourceSubClass entries, each carrying its own Kolvo plus a PZakaz, a PIzdelie, a PIzdPartia
 * and a SubZakaz Row. Neither class holds any logic; callers fill and read the properties.
 */
using System.Collections.Generic;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    public class ResourceClass
    {
        private double kolvo;

        public double Kolvo
        {
            get { return kolvo; }
            set { kolvo = value; }
        }

        private List<ResourceSubClass> izdelia = new List<ResourceSubClass>();

        /// <summary>
        /// Has no setter, so the list created with the object is the only one; it is never null,
        /// and callers add or remove entries on it directly.
        /// </summary>
        public List<ResourceSubClass> Izdelia
        {
            get { return izdelia; }
        }


        private Row resource;
        public Row Resource
        {
            get { return resource; }
            set { resource = value; }
        } 
        
          
    }

    public class ResourceSubClass
    {
        /// <summary>
        /// Defaults to 0 until set, independent of the parent ResourceClass Kolvo.
        /// </summary>
        private double kolvo;

        public double Kolvo
        {
            get { return kolvo; }
            set { kolvo = value; }
        }

        private PZakaz zakaz;

        public PZakaz Zakaz
        {
            get { return zakaz; }
            set { zakaz = value; }
        }
        private PIzdelie izdelie;

        public PIzdelie Izdelie
        {
            get { return izdelie; }
            set { izdelie = value; }
        }
        private PIzdPartia partia;

        public PIzdPartia Partia
        {
            get { return partia; }
            set { partia = value; }
        }
        private Row subZakaz;

        public Row SubZakaz
        {
            get { return subZakaz; }
            set { subZakaz = value; }
        }
    }
}
