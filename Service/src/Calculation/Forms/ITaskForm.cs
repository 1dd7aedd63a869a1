namespace Calculation.Forms
{
    /// <summary>
    /// Form that holds and starts background tasks; registered in ServiceProvider.
    /// </summary>
    public interface ITaskForm
    {
        Task CreateTask(bool background);

        Task AddTask(Task task);

        Task AddTask(string taskName, bool background);

        void StartTask(Task task, object argument);
    }
}
