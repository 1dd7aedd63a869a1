/*
 * Handler signature receiving a sender and ObjectEventArgs.
 */
namespace Calculation.Controls
{
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
}
