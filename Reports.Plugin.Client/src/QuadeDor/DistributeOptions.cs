/*
 * Holds a height, a previous height and a current page as plain public fields.
 */
using QuadeDor.Items;

namespace QuadeDor
{
    class DistributeOptions
    {
        public float Heigth = 0;
        public float LastHeigth = 0;
        public PageItem CurrentPage = null;
    }
}
