// Stand-in for the Windows Task Scheduler COM type library (namespace TaskScheduler), which cannot be had
// here. It holds only the types and members that Setting.Button_Click and ImportTaskScheduler use, and keeps
// registered tasks by path in memory, for this process only. Its objects are not COM objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace TaskScheduler
{
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_TIME = 1 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_NONE = 0, TASK_LOGON_S4U = 2 }
    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_HIGHEST = 1 }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }

    public interface ITaskService
    {
        void Connect(object serverName, object user, object domain, object password);
        ITaskFolder GetFolder(string path);
        ITaskDefinition NewTask(uint flags);
    }

    public interface ITaskFolder
    {
        IRegisteredTask GetTask(string path);
        void DeleteTask(string name, int flags);
        IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags,
            object userId, object password, _TASK_LOGON_TYPE logonType, object sddl);
    }

    public interface IRegisteredTask { }

    public interface ITaskDefinition
    {
        IRegistrationInfo RegistrationInfo { get; }
        IActionCollection Actions { get; }
        ITriggerCollection Triggers { get; }
        ITaskSettings Settings { get; }
        IPrincipal Principal { get; }
    }

    public interface IRegistrationInfo { string Author { get; set; } string Description { get; set; } }

    public interface IActionCollection { IAction Create(_TASK_ACTION_TYPE type); }

    public interface IAction { }

    public interface IExecAction : IAction
    {
        string Path { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
    }

    public interface ITriggerCollection { ITrigger Create(_TASK_TRIGGER_TYPE2 type); }

    public interface ITrigger
    {
        string StartBoundary { get; set; }
        IRepetitionPattern Repetition { get; }
        bool Enabled { get; set; }
    }

    public interface ITimeTrigger : ITrigger { }

    public interface IRepetitionPattern { string Interval { get; set; } }

    public interface ITaskSettings { bool Hidden { get; set; } int Priority { get; set; } }

    public interface IPrincipal
    {
        string UserId { get; set; }
        _TASK_LOGON_TYPE LogonType { get; set; }
        _TASK_RUNLEVEL RunLevel { get; set; }
    }

    public class TaskSchedulerClass : ITaskService
    {
        private static readonly Dictionary<string, IRegisteredTask> Tasks = new Dictionary<string, IRegisteredTask>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Connect ignores all four arguments and connects nowhere. The real service connects to
        /// the named machine, or to the local one when given nulls.
        /// </summary>
        public void Connect(object serverName, object user, object domain, object password) { }

        /// <summary>
        /// Any path gives a folder here. The real GetFolder throws for a folder that does not
        /// exist.
        /// </summary>
        public ITaskFolder GetFolder(string path) { return new TaskFolder(path); }

        public ITaskDefinition NewTask(uint flags) { return new TaskDefinition(); }

        private class TaskFolder : ITaskFolder
        {
            private readonly string folderPath;

            public TaskFolder(string path) { folderPath = path.Trim('\\'); }

            private string FullPath(string path)
            {
                return (folderPath + "\\" + path.Trim('\\')).Trim('\\');
            }

            public IRegisteredTask GetTask(string path)
            {
                lock (Tasks)
                {
                    IRegisteredTask task;
                    if (!Tasks.TryGetValue(FullPath(path), out task))
                        throw new FileNotFoundException("The system cannot find the file specified.", path);
                    return task;
                }
            }

            public void DeleteTask(string name, int flags)
            {
                lock (Tasks)
                {
                    if (!Tasks.Remove(FullPath(name)))
                        throw new FileNotFoundException("The system cannot find the file specified.", name);
                }
            }

            /// <summary>
            /// The definition, flags, credentials, logon type and SDDL are all ignored. The stub
            /// always overwrites an existing task at the path. The real call validates the
            /// definition, and it replaces an existing task only when the flags allow it: with
            /// TASK_CREATE alone, it fails.
            /// </summary>
            public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags,
                object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
            {
                var task = new RegisteredTask();
                lock (Tasks) Tasks[FullPath(path)] = task;
                return task;
            }
        }
    }

    /// <summary>
    /// This task has no members here. The real IRegisteredTask exposes the task's name, path, state
    /// and definition.
    /// </summary>
    internal class RegisteredTask : IRegisteredTask { }

    internal class TaskDefinition : ITaskDefinition
    {
        public IRegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public IActionCollection Actions { get; } = new ActionCollection();
        public ITriggerCollection Triggers { get; } = new TriggerCollection();
        public ITaskSettings Settings { get; } = new TaskSettings();
        public IPrincipal Principal { get; } = new Principal();
    }

    internal class RegistrationInfo : IRegistrationInfo { public string Author { get; set; } public string Description { get; set; } }

    internal class ActionCollection : IActionCollection { public IAction Create(_TASK_ACTION_TYPE type) { return new ExecAction(); } }

    internal class ExecAction : IExecAction
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    internal class TriggerCollection : ITriggerCollection { public ITrigger Create(_TASK_TRIGGER_TYPE2 type) { return new TimeTrigger(); } }

    internal class TimeTrigger : ITimeTrigger
    {
        public string StartBoundary { get; set; }
        public IRepetitionPattern Repetition { get; } = new RepetitionPattern();
        public bool Enabled { get; set; }
    }

    internal class RepetitionPattern : IRepetitionPattern { public string Interval { get; set; } }

    internal class TaskSettings : ITaskSettings { public bool Hidden { get; set; } public int Priority { get; set; } }

    internal class Principal : IPrincipal
    {
        public string UserId { get; set; }
        public _TASK_LOGON_TYPE LogonType { get; set; }
        public _TASK_RUNLEVEL RunLevel { get; set; }
    }
}
