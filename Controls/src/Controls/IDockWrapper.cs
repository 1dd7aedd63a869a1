/*
 * Contract for restoring state from an IxsafenDockPanel through Deserialize.
 */
namespace Calculation.Controls
{
    public interface IDockWrapper
    {
        void Deserialize(IxsafenDockPanel panel);
    }
}
