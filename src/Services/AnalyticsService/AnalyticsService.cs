/*
 * Implements IAnalyticsService by passing events straight to App Center Analytics and handled
 * exceptions to App Center Crashes, each with optional key/value properties.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DalvoVel.Services.AnalyticsService
{
    public class AnalyticsService : IAnalyticsService
    {
        public void TrackEvent(string eventKey)
        {
            Analytics.TrackEvent(eventKey);
        }

        public void TrackEvent(string eventKey, IDictionary<string, string> data)
        {
            Analytics.TrackEvent(eventKey, data);
        }

        public void TrackError(Exception exception)
        {
            Crashes.TrackError(exception);
        }

        public void TrackError(Exception exception, IDictionary<string, string> data)
        {
            Crashes.TrackError(exception, data);
        }
    }
}
