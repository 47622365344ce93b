/*
 * Declares a contract for recording named events and exceptions, each with an overload that also
 * takes string key-value data.
 */
using System;
using System.Collections.Generic;

namespace DalvoVel.Services.AnalyticsService
{
    public interface IAnalyticsService
    {
        void TrackEvent(string eventKey);

        void TrackEvent(string eventKey, IDictionary<string, string> data);

        void TrackError(Exception exception);

        void TrackError(Exception exception, IDictionary<string, string> data);
    }
}
