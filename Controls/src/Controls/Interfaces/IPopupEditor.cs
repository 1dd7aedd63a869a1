/*
 * Contract for a popup editor that is given a property descriptor.
 */
using Calculation.Database;

namespace Calculation.Controls.Interfaces
{
    public interface IPopupEditor
    {
        void SetObject(PropPropertyDescriptor descriptor);
    }
}
