/*
 * Declares an internal class Test that has no members.
 */
namespace Calculation.Controls
{
    class Test
    {
    }
}
