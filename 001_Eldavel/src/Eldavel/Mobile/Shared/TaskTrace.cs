/*
 * Writes audit rows to the TaskTrace table, each holding a task id and a text built from the
 * action enum. InsertTrace swallows every exception, so a trace failure never reaches the caller.
 */
using System;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared;

namespace Eldavel.Mobile.Shared
{
    public static class TaskTrace
    {
        private const string TABLENAME = "TaskTrace";

        public enum EnumDBAction
        {
            Create,
            Update,
            Complete,
            NoAccess,
            Delete,
            Trace
        };

        /// <summary>
        /// Maps each enum value to the text stored in Action. Trace includes its own "FileName: "
        /// label, and any unlisted value gives an empty string.
        /// </summary>
        private static string Action(EnumDBAction enumDBAction)
        {
            switch (enumDBAction)
            {
                case EnumDBAction.Create:
                    return "Create";
                case EnumDBAction.Update:
                    return "Update";
                case EnumDBAction.Complete:
                    return "Complete";
                case EnumDBAction.Delete:
                    return "Delete";
                case EnumDBAction.NoAccess:
                    return "NoAccess";
                case EnumDBAction.Trace:
                    return "Trace_FileName: ";
                default:
                    return "";
            }
        }

        public static void InsertTrace(int taskid, EnumDBAction enumDBAction, string filename = null)
        {
            try
            {
                // A non-empty filename adds an underscore, the filename with quotes doubled and a
                // closing parenthesis. With no filename, Create on task 9 stores only "Create".
                DataService.ExecuteNonQuery($"INSERT INTO {TABLENAME} (TaskID, Action) VALUES ({taskid}, '{Action(enumDBAction) + (filename.IsNullOrEmpty() ? string.Empty : ("_" + filename.Replace("'", "''") + ")"))}');");
            }
            catch (Exception)
            {
            }
        }
    }        
}
