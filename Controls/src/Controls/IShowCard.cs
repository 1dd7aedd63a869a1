/*
 * Contract exposing a settable flag for showing a cached card.
 */
namespace Calculation.Controls
{
    public interface IShowCard
    {
        bool ShowCachedCard
        {
            get;
            set;
        }

    }
}
