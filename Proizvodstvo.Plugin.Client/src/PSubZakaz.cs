/*
 * Adds to the base wrapper an optional start-after date, kept in this object's own field and null
 * until assigned.
 */
using System;
using Calculation.Database;
using PartNamespace2;

namespace Proizvodstvo.Plugin.Client
{
    public class PSubZakaz : DBW_SubZakaz
    {
        DateTime? tempStartAfter = null;

        public PSubZakaz(IElementWithProperties elem)
            : base(elem)
        {
        }

        public DateTime? TempStartAfter
        {
            get { return tempStartAfter; }
            set { tempStartAfter = value; }
        }

    }
}
