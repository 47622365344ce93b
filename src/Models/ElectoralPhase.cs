/*
 * Describes electoral events and the current phase, with per-feature switches. ElectoralPhase
 * pairs one Phase with a separate ElectoralModule for each feature. The Phase has start and end
 * dates, a message and a CountDown value. Each module carries its own visibility flag, enabled
 * flag and message.
 */
using System;

namespace DalvoVel.Models
{
    public class ElectoralEventType
    {
        public int ID { get; set; }
        public string Description { get; set; }
    }

    public class ElectoralEvent
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    public class ElectoralModule
    {
        public string ModuleDescription { get; set; }
        /// <summary>
        /// Visibility and enabled are stored independently; nothing here prevents a module that is
        /// enabled but not visible.
        /// </summary>
        public bool isVisable { get; set; }
        public bool isEnabled { get; set; }
        public string Message { get; set; }
    }

    public class Phase
    {
        public int ID { get; set; }
        public string Event { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string PhaseName { get; set; }
        public string Message { get; set; }
        public int CountDown { get; set; }

    }

    /// <summary>
    /// Each module property is a separate reference that stays null until assigned, so a reader
    /// must handle any feature whose module was never set.
    /// </summary>
    public class ElectoralPhase
    {
        public Phase ElectionPhase { get; set; }
        public ElectoralModule RecForm { get; set; }
        public ElectoralModule Ballots { get; set; }
        public ElectoralModule News { get; set; }
        public ElectoralModule SpecialVotes { get; set; }
        public ElectoralModule FAQModule { get; set; }
        public ElectoralModule GetInTouch { get; set; }
        public ElectoralModule ReportIncidents { get; set; }
        public ElectoralModule SocialMedia { get; set; }
        public ElectoralModule VoterProfile { get; set; }
        public ElectoralModule Rec10 { get; set; }
        public ElectoralModule SYTERIAContact { get; set; }
        public ElectoralModule Notification { get; set; }

        }
}
