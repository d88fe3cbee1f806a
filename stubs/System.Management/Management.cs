// Stand-in for System.Management (WMI), which Mono does not implement. It plays the machine's
// removable drives: the environment variable STUB_DRIVES lists the folders (separated by ':')
// that act as drives. Only the members that DriveSelector and Flickr2Frame call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Management
{
    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        public PropertyData this[string propertyName]
        {
            get { return properties[propertyName]; }
        }

        internal void Add(string propertyName, object value)
        {
            properties[propertyName] = new PropertyData { Value = value };
        }
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        /// <summary>
        /// The objects hold no WMI handles here, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : System.ComponentModel.Component
    {
        private readonly string query;

        /// <summary>
        /// Unlike WMI, where the scope names the namespace the query runs in, this stub ignores it.
        /// </summary>
        public ManagementObjectSearcher(string scope, string query)
        {
            this.query = query;
        }

        /// <summary>
        /// A Win32_LogicalDisk query gives one object for each listed drive folder that exists now.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            // Only the class name counts in this stub: conditions are ignored and other classes
            // give nothing, where WMI runs the whole query.
            if (query.IndexOf("Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase) != -1)
            {
                foreach (string drive in Drives.Present())
                {
                    ManagementObject disk = new ManagementObject();
                    // DeviceID is the drive folder's path here, where WMI gives a drive letter and
                    // colon.
                    disk.Properties.Add("DeviceID", drive);
                    disk.Properties.Add("VolumeName", Path.GetFileName(drive));
                    disk.Properties.Add("Description", "Removable Disk");
                    objects.Add(disk);
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }

    internal static class Drives
    {
        public static List<string> Present()
        {
            string setting = Environment.GetEnvironmentVariable("STUB_DRIVES") ?? String.Empty;
            return setting.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(folder => folder.TrimEnd('/', '\\'))
                .Where(Directory.Exists)
                .ToList();
        }
    }

    public class WqlEventQuery
    {
        /// <summary>
        /// This stub ignores the query: the watcher signals any change in the listed drives.
        /// </summary>
        public WqlEventQuery(string queryOrEventClassName)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// While started, raises EventArrived on a background thread each time a listed drive
    /// folder appears or disappears.
    /// </summary>
    public class ManagementEventWatcher : System.ComponentModel.Component
    {
        private volatile Thread watcher;

        public ManagementEventWatcher(WqlEventQuery query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            Thread thread = new Thread(Watch) { IsBackground = true };
            watcher = thread;
            thread.Start();
        }

        public void Stop()
        {
            watcher = null;
        }

        private void Watch()
        {
            string seen = String.Join(":", Drives.Present());
            while (watcher == Thread.CurrentThread)
            {
                Thread.Sleep(250);
                string now = String.Join(":", Drives.Present());
                if (now != seen && watcher == Thread.CurrentThread)
                {
                    seen = now;
                    EventArrivedEventHandler handler = EventArrived;
                    if (handler != null)
                    {
                        handler(this, new EventArrivedEventArgs());
                    }
                }
            }
        }
    }
}
