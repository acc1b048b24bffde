// Device stand-in (the Android head can't be built here): the phone's alert and action-sheet dialogs.
// Xamarin.Forms sends them through MessagingCenter; each is printed and answered from a queue of answers
// (default: accept / the first button).
using System.Collections.Concurrent;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class Dialogs
    {
        /// <summary>Answers for the next dialogs, in order: a button text (or "yes"/"no").</summary>
        public readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();
        readonly UiThread _ui;

        public Dialogs(UiThread ui)
        {
            _ui = ui;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => Alert(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => Sheet(a));
        }

        string Next() => Answers.TryDequeue(out var answer) ? answer : null;

        void Alert(AlertArguments a)
        {
            var answer = Next();
            // An alert with one button has only Cancel; "yes" and the accept text accept, anything else cancels.
            var accept = a.Accept != null && (answer == null || answer == a.Accept || answer.ToLowerInvariant() == "yes");
            DeviceHost.Print($"ALERT: {a.Title} | {a.Message} [{a.Accept}/{a.Cancel}] -> {(accept ? a.Accept : a.Cancel)}");
            _ui.Post(() => a.SetResult(accept));
        }

        void Sheet(ActionSheetArguments a)
        {
            var buttons = (a.Buttons ?? Enumerable.Empty<string>()).ToList();
            var answer = Next() ?? buttons.FirstOrDefault() ?? a.Destruction ?? a.Cancel;
            DeviceHost.Print($"ACTION SHEET: {a.Title} [{string.Join(", ", buttons)}; destruction={a.Destruction}; cancel={a.Cancel}] -> {answer}");
            _ui.Post(() => a.SetResult(answer));
        }

    }
}
