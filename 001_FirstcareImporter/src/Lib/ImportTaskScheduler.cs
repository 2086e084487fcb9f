/*
 * Finds or removes one fixed task in Windows Task Scheduler through its COM interface. Each method
 * connects again, with the local machine and current user, because connection arguments are null.
 */
using System;
using System.Security.AccessControl;
using TaskScheduler;

namespace FirstcareImporter.Lib
{
  public class ImportTaskScheduler
  {
    public static IRegisteredTask GetTask()
    {
      TaskSchedulerClass scheduler = new TaskSchedulerClass();
      scheduler.Connect(null, null, null, null);
      ITaskFolder folder = scheduler.GetFolder(Const.TASK_ROOT_FOLDER);
      try
      {
        // GetTask throws when the task is missing, so the caller gets null instead.
        return folder.GetTask(Const.TASK_PATH);
      }
      catch (Exception)
      {
        return null;
      }
    }
    public static void DeleteTask()
    {
      TaskSchedulerClass scheduler = new TaskSchedulerClass();
      scheduler.Connect(null, null, null, null);
      ITaskFolder folder = scheduler.GetFolder(Const.TASK_ROOT_FOLDER);
      try
      {
        // Any failure is ignored, so deleting a task that is absent does nothing.
        folder.DeleteTask(Const.TASK_PATH, 0);
      }
      catch
      {
      }
    }
  }
}
