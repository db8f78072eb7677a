/*
 * Writes messages to the Windows event log under a fixed source name, and registers that source
 * against the log name taken from Tm if it is not registered yet. EnsureEventLogExists must
 * succeed before WriteEvent does anything. It sets the shared static flag that WriteEvent checks,
 * and until then messages are dropped without error. Neither method throws: failures in either one
 * are passed to Tm tracing.
 */
using System;
using System.Diagnostics;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.EventLogs 
{
    public class FmEvent 
    {        
        private const string _source = "FlashCopyManager";

        private static readonly FmEvent _instance = new FmEvent();
        private static bool _initialized = false;
        private static EventLog _log = new EventLog();

        /// <summary>
        /// Return name of Event Log
        /// </summary>
        public static string EventLogName
        {
            get
            {
                return Tm.TraceEventLogName;
            }
        }

        private FmEvent() 
        {
        }

        /// <summary>
        /// This creates an EventLog if one doesn't exist
        /// </summary>
        public static void EnsureEventLogExists()
        {
            // The flag is reset first, so a failed setup turns writes off even if an earlier call
            // had succeeded.
            _initialized = false;

            try {
                if (!EventLog.SourceExists(_source))
                {
                    EventLog.CreateEventSource(_source, EventLogName);
                }
                // Binding the source to the shared static EventLog tells WriteEntry which source
                // to write under.
                _log.Source = _source;
                _initialized = true;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Write message to event log
        /// </summary>
        /// <param name="message">Text of message</param>
        public static void WriteEvent(String message)
        {
            try
            {
                // While setup has not succeeded, the message is discarded and no exception is
                // raised.
                if (_initialized)
                {
                    _log.WriteEntry(message);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
