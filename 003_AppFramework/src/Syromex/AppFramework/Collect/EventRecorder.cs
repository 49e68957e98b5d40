using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Syromex.AppFramework.Collect {
    /// <summary>
    /// One collected unit waiting to be sent; with a pending folder its XML waits there too until
    /// the unit is handed to the uploader.
    /// </summary>
    internal class PendingDataItem {
        private readonly WSDataUnit unit;
        private string file;

        public PendingDataItem(WSDataUnit unit) {
            this.unit = unit;
        }

        public void Save(string folder) {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, unit.GetContent());
        }

        /// <summary>
        /// Registers the unit's event for upload.
        /// </summary>
        public void Send() {
            unit.PushEntity();
            if (file != null) {
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// Records the usage events of this application: RecordEvent sets the application the events
    /// belong to, Track keeps each collected unit until Shutdown sends them.
    /// </summary>
    internal class EventRecorder {
        private static readonly EventRecorder instance = new EventRecorder();

        private readonly List<PendingDataItem> pending = new List<PendingDataItem>();
        private bool recording;
        private string pendingFolder;

        public static EventRecorder GetInstance() {
            return instance;
        }

        public void RecordEvent(string appId, int pid, string version, bool enabled) {
            lock (pending) {
                AppDefaults.Instance.Edition = appId;
                AppDefaults.Instance.Build = pid;
                AppDefaults.Instance.Language = version;
                pendingFolder = null;
                recording = enabled;
            }
        }

        /// <summary>
        /// As RecordEvent, with the folder where pending units wait until they are sent.
        /// </summary>
        public void RecordEventEx(string dictPath, string appId, int pid, string version, bool enabled) {
            RecordEvent(appId, pid, version, enabled);
            pendingFolder = dictPath;
        }

        /// <summary>
        /// Units tracked while not recording are dropped.
        /// </summary>
        public void Track(PendingDataItem item) {
            lock (pending) {
                if (!recording) {
                    return;
                }
                if (!string.IsNullOrEmpty(pendingFolder)) {
                    item.Save(pendingFolder);
                }
                pending.Add(item);
            }
        }

        /// <summary>
        /// Stops recording and sends what is waiting: with wait on this thread, returning when
        /// every upload has been tried, otherwise on the thread pool.
        /// </summary>
        public void Shutdown(bool wait) {
            lock (pending) {
                recording = false;
                foreach (PendingDataItem item in pending) {
                    item.Send();
                }
                pending.Clear();
            }
            if (wait) {
                StatsReporter.SendPending();
            }
            else {
                ThreadPool.QueueUserWorkItem(delegate { StatsReporter.SendPending(); });
            }
        }
    }
}
