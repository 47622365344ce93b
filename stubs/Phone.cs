// Part of the stand-ins: what the phone's screen and device would show or do outside the app's pages
// (dialogs, loading masks, browser / map / dialler / e-mail launches, analytics), recorded for the host and
// the tests to read, and the one open yes/no question that the user answers.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StandIns
{
    public static class Phone
    {
        static readonly List<string> _log = new List<string>();
        static TaskCompletionSource<bool> _question;

        /// <summary>The open yes/no question, or null.</summary>
        public static string Question { get; private set; }

        public static void Record(string what)
        {
            lock (_log) _log.Add(what);
        }

        /// <summary>Everything recorded since the last call.</summary>
        public static List<string> TakeLog()
        {
            lock (_log)
            {
                var copy = new List<string>(_log);
                _log.Clear();
                return copy;
            }
        }

        public static Task<bool> Ask(string question)
        {
            Record(question);
            Question = question;
            _question = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.Increment(ref MainLoop.WaitingForUser);
            return _question.Task;
        }

        /// <summary>The user's answer to the open question; false when none is open.</summary>
        public static bool Answer(bool yes)
        {
            var question = _question;
            if (question == null) return false;
            _question = null;
            Question = null;
            Interlocked.Decrement(ref MainLoop.WaitingForUser);
            question.SetResult(yes);
            return true;
        }
    }
}
