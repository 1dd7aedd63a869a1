/*
 * Named, captioned document-creation command, with CanExecute checked before Execute.
 */
namespace Calculation.Controls.Interfaces
{
    public interface ICustomCreateDocument
    {
        void Execute();

        bool CanExecute();

        string Caption { get; }

        string Name { get; }
    }
}
