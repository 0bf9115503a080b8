// Stand-in for System.Management.Automation (Windows PowerShell, a Windows host, not available here):
// the output objects and the streams (error, progress and the text ones) that the cmdlets write to while they run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Management.Automation
{
    public sealed class PSDataStreams
    {
        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();

        public PSDataCollection<ProgressRecord> Progress { get; } = new PSDataCollection<ProgressRecord>();

        /// <summary>
        /// Debug, Information, Verbose and Warning hold plain strings here; the real collections
        /// hold DebugRecord, InformationRecord, VerboseRecord and WarningRecord objects.
        /// </summary>
        public PSDataCollection<string> Debug { get; } = new PSDataCollection<string>();

        public PSDataCollection<string> Information { get; } = new PSDataCollection<string>();

        public PSDataCollection<string> Verbose { get; } = new PSDataCollection<string>();

        public PSDataCollection<string> Warning { get; } = new PSDataCollection<string>();
    }

    // Raises DataAdded, with itself as the sender, for each item added.
    public class PSDataCollection<T> : Collection<T>
    {
        public event EventHandler<DataAddedEventArgs> DataAdded;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            DataAdded?.Invoke(this, new DataAddedEventArgs(index));
        }
    }

    public sealed class DataAddedEventArgs : EventArgs
    {
        internal DataAddedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    public class ErrorRecord
    {
        public ErrorRecord(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public override string ToString() => Exception.Message;
    }

    public class ProgressRecord
    {
        public int PercentComplete { get; set; } = -1;
    }

    // Wraps an object; its public properties are read once, by name.
    public class PSObject
    {
        public PSObject(object obj)
        {
            BaseObject = obj;
            Properties = new PSMemberInfoCollection<PSPropertyInfo>(obj.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => new PSPropertyInfo(p.Name, p.GetValue(obj))));
        }

        public object BaseObject { get; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; }

        public override string ToString() => BaseObject.ToString();
    }

    public class PSPropertyInfo
    {
        internal PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        readonly List<T> members;

        internal PSMemberInfoCollection(IEnumerable<T> members)
        {
            this.members = members.ToList();
        }

        public T this[string name] => members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<T> GetEnumerator() => members.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
