/*
 * Contract for a form that reloads its objects, optionally setting them to the card.
 */
namespace Calculation.Controls.Dialogs
{
    public interface ICardForm
    {
        void ReloadObjects(bool setToCard);
    }
}
