/*
 * Lets a card form reload its objects, optionally applying them.
 */
namespace Calculation.Test.Dialogs
{
    public interface ICardForm
    {
        void ReloadObjects(bool setToCard);
    }
}
