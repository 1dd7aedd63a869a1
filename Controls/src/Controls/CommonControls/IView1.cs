/*
 * Contract exposing a BeforeObjectDeleted event of type ObjectEventHandler.
 */
namespace Calculation.Controls.CommonControls
{
    public interface IView1
    {
        event ObjectEventHandler BeforeObjectDeleted;
    }
}
