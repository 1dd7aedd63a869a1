/*
 * Declares an empty internal ShapeItem class with no members.
 */
namespace QuadeDor.Items
{
    class ShapeItem
    {
    }
}
