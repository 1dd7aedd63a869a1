namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Values of OperTime.OperTimeType for the kind of row a time belongs to: an operation, an
    /// outside operation, an assembly.
    /// </summary>
    public static class OperTimeType
    {
        public const int OTT_OPERATION = 0;
        public const int Storon = 4;
        public const int OTT_SBOR = 5;
        public const int Sbor = OTT_SBOR;
    }
}
