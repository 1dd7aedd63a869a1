/*
 * Hideable form element that receives a list of objects or one object at an index.
 */
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public interface IDataFormElement: IShowElement
    {
        void SetObjects(DBObjectList objs);

        void SetObject(DBObject obj, int index);

        bool ObjectSetted { get; }
    }
}
