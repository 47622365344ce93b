using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// A user's session: from the app start, or from the last return to the home page
    /// </summary>
    public sealed class SessionManager
    {
        private static readonly SessionManager instance = new SessionManager();
        /// <summary>
        /// Starts when the single instance is created, and restarts on every EndTrackSession.
        /// </summary>
        private DateTime _sessionStart = DateTime.Now;
        private SessionManager() { }

        public static SessionManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void EndTrackSession()
        {
            // "hh" is the hours part only, so a 25-hour session is reported as "01:00:00".
            Analytics.TrackEvent("Session End", new Dictionary<string, string> { { "Duration", (DateTime.Now - _sessionStart).ToString(@"hh\:mm\:ss") } });
            _sessionStart = DateTime.Now;
        }
    }
}
