// Stand-in for Zyan.Communication.ActivationType (Zyan library).
namespace Zyan.Communication
{
    /// <summary>
    /// How a registered component is created for calls.
    /// </summary>
    public enum ActivationType
    {
        SingleCall,
        Singleton
    }
}
