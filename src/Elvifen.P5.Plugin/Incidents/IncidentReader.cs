/*
 * Reads alarms and respiratory events out of a yearly statistics archive through the native
 * library. Init extracts "database.sqlite" from a password-protected 7z archive into memory and
 * loads it into a fresh native handle, which the query methods then use. Each query asks for JSON
 * into a fixed buffer, retries once with the reported length if that is larger, and parses the
 * result. Native failures are logged and yield an empty list. Dispose releases the handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using Elvifen.P5.Plugin.ExtensionMethods;
using Elvifen.P5.Plugin.FirmwareLib;
using GALSAREN.Plugin;
using GALSAREN.Plugin.Statistic.V2;
using Newtonsoft.Json.Linq;
using SevenZip;

namespace Elvifen.P5.Plugin.Incidents
{
    [PluginMetadata(Version = "1.0.1", InterfaceVersion = 1, AcceptanceVersion = "1.2")]
    [Export(typeof(IIncidentReader))]
    public class IncidentReader : IIncidentReader, IZippedStatistics, IDisposable
    {
        /// <summary>
        /// Capacity of the first query attempt. A larger reported length triggers a second call
        /// with exactly that capacity.
        /// </summary>
        private const int DefaultBufferSize = 10000;

        /// <summary>
        /// Native handle owned by this instance. It is replaced in InitInternal and released in
        /// Dispose, and IntPtr.Zero means none is held.
        /// </summary>
        private IntPtr _handle;

        public IList<Incident> GetDeviceEvents(long start, TimeSpan span)
        {
            // Ignores both arguments and returns a new empty list on every call.
            return new List<Incident>();
        }

        public IList<Incident> GetRespiratoryEvents(long start, TimeSpan span)
        {
            var buffer = new StringBuilder(DefaultBufferSize);
            try
            {
                var length = LibHistory.history_events(_handle, start, TypeConverter.ToNanoSeconds(span), buffer,
                    DefaultBufferSize);
                // For example, if the first call returns 25000, a 25000-character builder is
                // allocated and the query runs again with size 25000.
                if (length > DefaultBufferSize)
                {
                    buffer = new StringBuilder(length);
                    length = LibHistory.history_events(_handle, start, TypeConverter.ToNanoSeconds(span), buffer,
                        length);
                }

                // A length of 0 returns an empty list before parsing. JObject.Parse would throw on
                // an empty string.
                if (length == 0)
                {
                    Logger.Warn($"[{_handle}] history_events returned 0!", true);
                    return new List<Incident>();
                }
            }
            catch (Exception ex)
            {
                // Native exceptions that surface as managed exceptions are logged, and the caller
                // gets an empty list.
                Logger.Warn($"[{_handle} history_events failed!", ex, true);
                return new List<Incident>();
            }
            catch
            {
                Logger.Warn($"[{_handle}] history_events failed! Non-convertible C++ exception...", true);
                return new List<Incident>();
            }

            // Parsing sits outside the try, so malformed JSON throws to the caller instead of
            // being logged.
            var json = JObject.Parse(buffer.ToString());
            var startedIncidents = new List<Incident>();
            var endedIncidents = new List<Incident>();

            // A "state" equal to "start", in any letter case, marks a start. Every other state
            // counts as an end.
            foreach (var eventToken in json["events"])
            {
                var incident = TypeConverter.GetEventIncident(eventToken);
                if (eventToken["state"].ToObject<string>().ToLower() == "start")
                {
                    startedIncidents.Add(incident);
                }
                else
                {
                    endedIncidents.Add(incident);
                }
            }

            foreach (var incident in startedIncidents)
            {
                // Pairs by Id with the first matching end. If two starts share an Id, both get the
                // End taken from that same end record.
                var endIncident = endedIncidents.FirstOrDefault(e => e.Id == incident.Id);
                if (endIncident != null)
                {
                    incident.End = endIncident.Start;
                }
            }

            // Drops every start whose End is still default(DateTime). With no matching end record,
            // that holds for any start whose End GetEventIncident left at the default.
            return startedIncidents.Where(s => s.End != default(DateTime)).ToList();
        }

        public IList<Incident> GetAlarms(long start, TimeSpan span)
        {
            var buffer = new StringBuilder(DefaultBufferSize);
            try
            {
                var length = LibHistory.history_alarms(_handle, start, TypeConverter.ToNanoSeconds(span), buffer,
                    DefaultBufferSize);
                if (length > DefaultBufferSize)
                {
                    buffer = new StringBuilder(length);
                    length = LibHistory.history_alarms(_handle, start, TypeConverter.ToNanoSeconds(span), buffer,
                        length);
                }

                if (length == 0)
                {
                    Logger.Warn($"[{_handle}] history_alarms returned 0!", true);
                    return new List<Incident>();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"[{_handle} history_alarms failed!", ex, true);
                return new List<Incident>();
            }
            catch
            {
                Logger.Warn($"[{_handle}] history_alarms failed! Non-convertible C++ exception...", true);
                return new List<Incident>();
            }

            var json = JObject.Parse(buffer.ToString());
            // Each alarm token maps to one Incident. Unlike events, alarms get no start and end
            // pairing.
            return json["alarms"].Select(TypeConverter.GetAlarmIncident).ToList();
        }

        public IIncidentReader CreateInstance()
        {
            // The new reader holds no handle, so Init must run on it before any query.
            return new IncidentReader();
        }

        public void Dispose()
        {
            // A reader with no handle has nothing to free, so repeated Dispose calls return here.
            if (_handle == IntPtr.Zero)
            {
                return;
            }

            LogFwOutput("Dispose: free handle");
            try
            {
                LibDll.freeHandle(_handle);
                // Cleared only after freeHandle returns. If freeHandle throws, _handle keeps its
                // old value.
                _handle = IntPtr.Zero;
            }
            catch (Exception ex)
            {
                Logger.Warn($"[{_handle} freeHandle failed!", ex, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] freeHandle failed! Non-convertible C++ exception...", true);
            }
        }

        public void Init(string yearFileZip, string zipPassword)
        {
            // The 7z library path has to be set before the SevenZipExtractor is constructed.
            SevenZipBaseInitializer.Init();

            using (var databaseStream = new MemoryStream())
            using (var extractor = new SevenZipExtractor(yearFileZip, zipPassword))
            {
                // Only this one entry is extracted, and the whole database is held in memory.
                extractor.ExtractFile("database.sqlite", databaseStream);
                InitInternal(databaseStream);
            }

            // This is logged after InitInternal, even if loadDb reported failure there.
            Logger.Info($"Handle: {_handle} initialized with [ZIP] {yearFileZip}", true);
        }

        private void InitInternal(MemoryStream statisticFileStream)
        {
            try
            {
                // Frees the previous handle so that calling Init again does not leave it
                // allocated. The field is not cleared here because createHandle overwrites it
                // next.
                if (_handle != IntPtr.Zero)
                {
                    LibDll.freeHandle(_handle);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"[{_handle} freeHandle failed!", ex, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] freeHandle failed! Non-convertible C++ exception...", true);
            }

            try
            {
                // A failure is only logged. Execution still continues to loadDb with the current
                // _handle value.
                _handle = LibDll.createHandle();
            }
            catch (Exception ex)
            {
                Logger.Warn($"[{_handle} createHandle failed!", ex, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] createHandle failed! Non-convertible C++ exception...", true);
            }

            // ToArray copies the stream contents into a new array whose length matches the data
            // written.
            var database = statisticFileStream.ToArray();
            try
            {
                // A false result is only logged. The reader keeps the handle and the queries still
                // run against it.
                if (!LibDll.loadDb(_handle, database, database.Length))
                {
                    LogFwOutput("Could not load database");
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"[{_handle}] loadDb failed!", ex, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] loadDb failed! Non-convertable C++ exception...", true);
            }
        }

        private void LogFwOutput(string log)
        {
            // Each message is tagged with the handle, then written both to the plugin Logger and
            // to the console.
            var message = $"[FW-lib {_handle}] {log}";
            Logger.Info(message, false);
            Console.WriteLine(message);
        }
    }
}
