/*
 * Plain data classes: TargetInfo describes one target and its install, update and recommend flags,
 * and the EventArgs subclasses carry target IDs, results, pending states and log messages with
 * events. They hold no logic beyond filling in defaults.
 */
using System;

namespace SeldaLor
{
    /// <summary>
    /// A mutable record; the parameterless constructor leaves every string null and every flag
    /// false.
    /// </summary>
    public class TargetInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string ContentsUrl { get; set; }
        public string LogName { get; set; }

        public bool IsInstalled { get; set; }

        public bool CanUpdate { get; set; }

        public bool CanRecommend { get; set; }

        public TargetInfo()
        {
        }

        public TargetInfo(string id)
        {
            Id = id;
        }

        /// <summary>
        /// String concatenation treats null as empty, so Name "Foo" with Id "x1" gives "Foo (x1)",
        /// while a null Name gives " (x1)".
        /// </summary>
        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }
    }

    public class UpdateEventArgs : EventArgs
    {
        public string TargetID { get; set; }
        public string RecommendInfoID { get; set; }
        public string UpdateInfoID { get; set; }

        /// <summary>
        /// Every constructor starts this at 0; no other values are defined in this class.
        /// </summary>
        public int Result { get; set; }
        public string Detail { get; set; }

        /// <summary>
        /// Fields not given as arguments are set to string.Empty rather than left null, so readers
        /// can compare them without null checks.
        /// </summary>
        public UpdateEventArgs()
        {
            TargetID = string.Empty;
            RecommendInfoID = string.Empty;
            UpdateInfoID = string.Empty;
            Result = 0;
            Detail = string.Empty;
        }

        public UpdateEventArgs(string targetId)
        {
            TargetID = targetId;
            RecommendInfoID = string.Empty;
            UpdateInfoID = string.Empty;
            Result = 0;
            Detail = string.Empty;
        }

        /// <summary>
        /// No constructor takes UpdateInfoID, so callers must assign it after construction.
        /// </summary>
        public UpdateEventArgs(string targetId, string recommendInfoId)
        {
            TargetID = targetId;
            RecommendInfoID = recommendInfoId;
            UpdateInfoID = string.Empty;
            Result = 0;
            Detail = string.Empty;
        }
    }

    public class UpdatePendingEventArgs : EventArgs
    {
        public string TargetID { get; set; }
        public string UpdateInfoID { get; set; }

        public bool Pending { get; set; }
        public DateTime Timestamp { get; set; }

        public UpdatePendingEventArgs()
        {
            TargetID = string.Empty;
            UpdateInfoID = string.Empty;
            Pending = false;
            // The local time is taken when the args object is created, not when a handler reads
            // it.
            Timestamp = DateTime.Now;
        }
    }

    public class RecommendPendingEventArgs : EventArgs
    {
        public string TargetID { get; set; }
        public string RecommendInfoID { get; set; }

        public bool Pending { get; set; }
        public DateTime Timestamp { get; set; }

        public RecommendPendingEventArgs()
        {
            TargetID = string.Empty;
            RecommendInfoID = string.Empty;
            Pending = false;
            // As in UpdatePendingEventArgs, this is the local time at construction.
            Timestamp = DateTime.Now;
        }
    }

    public class LogEventArgs : EventArgs
    {
        public string Message { get; set; }

        public LogEventArgs(string message)
        {
            // The message is stored as given, including null.
            Message = message;
        }
    }

    public class InstallEventArgs : EventArgs
    {
        public string TargetID { get; set; }

        /// <summary>
        /// True when the installer ran and exited with code 0.
        /// </summary>
        public bool Result { get; set; }

        public InstallEventArgs(string targetId, bool result)
        {
            TargetID = targetId;
            Result = result;
        }
    }
}
