/*
 * Serializable data carriers with no behaviour of their own. `ConnectionData` bundles an
 * application name with two string arguments. `C1Material` holds a code, a `Cena` value, an
 * `Ostatok` value and a date. `CenaData` pairs a code with a `Guid`.
 */
using System;

namespace C1Common
{
    [Serializable]
    public struct ConnectionData
    {
        public string AppName;
        public string Arg1;
        public string Arg2;

        public ConnectionData(string appName, string arg1, string arg2)
        {
            this.AppName = appName;
            this.Arg1 = arg1;
            this.Arg2 = arg2;
        }
    }

    [Serializable]
    public class C1Material
    {
        string code;
        double cena;
        double ostatok;
        DateTime date;

        /// <summary>
        /// `Ostatok` is not set by the constructor, so it stays 0 until it is assigned.
        /// </summary>
        public C1Material(string code, double cena, DateTime date)
        {
            this.code = code;
            this.cena = cena;
            this.date = date;
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public double Cena
        {
            get { return cena; }
            set { cena = value; }
        }

        public double Ostatok
        {
            get { return ostatok; }
            set { ostatok = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
    }

    public class CenaData
    {
        public string Code;
        public Guid ObjectId;
    }
}
