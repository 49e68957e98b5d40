/*
 * Static entry points for usage statistics, all of which route to the single EventRecorder
 * instance. Start begins recording, Collect wraps a WSDataUnit in a PendingDataItem and hands it
 * to Track, and Stop shuts the recorder down. The name-only Collect overloads build a WSDataUnit
 * with no values, so only its name, plus any production override, gets recorded.
 */
using Syromex.AppFramework.Collect;

namespace Syromex.AppFramework.Foundation {
    /// <summary>
    /// This class is a wrapper that simplify the method about 
    /// submit usage-statistic data, and it would be an entrance
    /// to use framework collection functions.
    /// </summary>
    public static class USExpData {
        public static void Start(string appID, int nPid, string version) {
            EventRecorder.GetInstance().RecordEvent(appID, nPid, version, true);
        }

        /// <summary>
        /// Same as the three-argument Start, but goes through RecordEventEx with the extra
        /// dictPath.
        /// </summary>
        public static void Start(string dictPath, string appID, int nPid, string version) {
            EventRecorder.GetInstance().RecordEventEx(dictPath, appID, nPid, version, true);
        }

        public static void Collect(string ExpName, WSDataUnit ExpData) {
            // ExpName is useless. It should set in WSDataUnit constructor.
            Collect(ExpData);
        }

        public static void Collect(string ExpName) {
            WSDataUnit dataUnit = new WSDataUnit(ExpName);
            Collect(dataUnit);
        }

        public static void Collect(string ExpName, string appid, int pid, string pversion) {
            WSDataUnit dataUnit = new WSDataUnit(ExpName);
            Collect(dataUnit, appid, pid, pversion);
        }

        public static void Collect(WSDataUnit ExpData) {
            PendingDataItem experience = new PendingDataItem(ExpData);
            EventRecorder.GetInstance().Track(experience);
        }

        public static void Collect(WSDataUnit ExpData, string appid, int pid, string pversion) {
            // The override applies only when all three values are usable. For example, a pid of 0
            // or an empty version leaves the unit's production values as they were.
            if (!string.IsNullOrEmpty(appid) && pid > 0 && !string.IsNullOrEmpty(pversion)) {
               ExpData.ChangeProduction(appid, pid, pversion);
            }

            PendingDataItem experience = new PendingDataItem(ExpData);
            EventRecorder.GetInstance().Track(experience);
        }

        public static void Stop() {
            EventRecorder.GetInstance().Shutdown(true);
        }
    }
}
