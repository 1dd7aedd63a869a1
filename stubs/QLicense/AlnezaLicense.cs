// Stand-in for QLicense's AlnezaLicense: the licence object of the product (seat counts and a text summary).
using System;
using System.Text;

namespace QLicense
{
    public class AlnezaLicense
    {
        /// <summary>Seats of the desktop client.</summary>
        public int Alneza { get; set; }

        /// <summary>Seats of the mobile client.</summary>
        public int AlnezaMobile { get; set; }

        public string GetLicenseInfo(IFormatProvider provider)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(provider, "Alneza: {0}", Alneza));
            sb.Append(string.Format(provider, "AlnezaMobile: {0}", AlnezaMobile));
            return sb.ToString();
        }
    }
}
