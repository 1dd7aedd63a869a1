using System;
using System.ComponentModel;
using Calculation.Forms;
using Calculation.Service;
using Service;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// Plays the task form of the client: runs each task's worker at once.
    /// </summary>
    public class ImmediateTaskForm : ITaskForm, ITasKStarter
    {
        public Task CreateTask(bool background)
        {
            return new Task(background);
        }

        public Task AddTask(Task task)
        {
            return task;
        }

        public Task AddTask(string taskName, bool background)
        {
            return new Task(background) { Name = taskName };
        }

        public void StartTask(Task task, object argument)
        {
            task.StartTask1(argument);
        }
    }

    public class TaskTests
    {
        public TaskTests()
        {
            ImmediateTaskForm form = new ImmediateTaskForm();
            ServiceProvider.AddService<ITaskForm>(form);
            ServiceProvider.AddService<ITasKStarter>(form);
        }

        [Fact]
        public async System.Threading.Tasks.Task StartHidedTask_RunsWorkAndReportsTheResult()
        {
            System.Threading.Tasks.TaskCompletionSource<object> done = new System.Threading.Tasks.TaskCompletionSource<object>();

            Task task = Task.StartHidedTask(arg => (int)arg * 2, result => done.TrySetResult(result), 21);

            Assert.Same(done.Task, await System.Threading.Tasks.Task.WhenAny(done.Task, System.Threading.Tasks.Task.Delay(10000)));
            Assert.Equal(42, await done.Task);
            Assert.Equal(42, task.WaitExit());
        }

        [Fact]
        public async System.Threading.Tasks.Task FailingWork_ReportsTheCauseAsError()
        {
            System.Threading.Tasks.TaskCompletionSource<RunWorkerCompletedEventArgs> done = new System.Threading.Tasks.TaskCompletionSource<RunWorkerCompletedEventArgs>();
            Task task = Task.AddHidedTask((t, e) => { throw new NotifyException("Нет данных"); }, (t, e) => done.TrySetResult(e));

            task.StartTask(null);

            Assert.Same(done.Task, await System.Threading.Tasks.Task.WhenAny(done.Task, System.Threading.Tasks.Task.Delay(10000)));
            Exception cause = (await done.Task).Error.GetException();
            Assert.IsType<NotifyException>(cause);
            Assert.Equal("Нет данных", cause.Message);
        }
    }
}
