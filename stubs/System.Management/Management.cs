// Stand-in for System.Management (WMI): scopes, queries and event watchers, only the members
// TelleNo calls. Watchers start and stop but never raise events.
using System;

namespace System.Management
{
    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }

        public ConnectionOptions Options { get; set; } = new ConnectionOptions();
    }

    /// <summary>
    /// A WQL data query: "select ... from Class [where Property = 'value' | like 'pattern']".
    /// </summary>
    public class SelectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public SelectQuery(string className, string condition)
        {
            QueryString = "select * from " + className + (string.IsNullOrEmpty(condition) ? "" : " where " + condition);
        }

        public string QueryString { get; }
    }

    public class WqlEventQuery
    {
        public string EventClassName { get; set; }

        public TimeSpan WithinInterval { get; set; }

        public string Condition { get; set; }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
        }

        public event EventArrivedEventHandler EventArrived
        {
            add { }
            remove { }
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
