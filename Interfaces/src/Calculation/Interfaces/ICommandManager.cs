/*
 * Manager that a command calls back into, passing itself as sender, to decide context-menu
 * visibility, execute it and query its status, each as a bool.
 */
namespace Calculation.Interfaces
{
    public interface ICommandManager
    {
        // Methods (3) 

        bool CanShowInContextMenu(ICommand sender);
        bool Execute(ICommand sender);
        bool Status(ICommand sender);
    }
}
