namespace Calculation.Forms
{
    /// <summary>
    /// Starts a task that is not a background one; registered in ServiceProvider.
    /// </summary>
    public interface ITasKStarter
    {
        void StartTask(Task task, object argument);
    }
}
