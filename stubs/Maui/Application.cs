// Stand-in for .NET MAUI (Microsoft.Maui.Controls): only the members the pages call.
// The MAUI host does not run here; an alert shows as a Radzen dialog in the browser of the
// user whose action raised it.
using Microsoft.AspNetCore.Components.Server.Circuits;
using Radzen;

namespace Microsoft.Maui.Controls
{
    public class Application
    {
        static readonly AsyncLocal<Page> mainPage = new AsyncLocal<Page>();

        public static Application Current { get; } = new Application();

        /// <summary>
        /// Kept per flow of execution, so each browser connection (and each test) has its own.
        /// </summary>
        public Page MainPage
        {
            get => mainPage.Value;
            set => mainPage.Value = value;
        }
    }

    public class Page
    {
        readonly DialogService dialogService;

        protected Page() { }

        public Page(DialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Completes with true when the accept button is pressed.
        /// </summary>
        public virtual async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await dialogService.Confirm(message, title,
                new ConfirmOptions { OkButtonText = accept, CancelButtonText = cancel }) == true;
        }

        public virtual async Task DisplayAlert(string title, string message, string cancel)
        {
            await dialogService.Alert(message, title, new AlertOptions { OkButtonText = cancel });
        }
    }

    /// <summary>
    /// The host's part: every call from a browser runs with that browser's dialogs as MainPage.
    /// </summary>
    public class MainPageCircuitHandler : CircuitHandler
    {
        readonly Page page;

        public MainPageCircuitHandler(DialogService dialogService)
        {
            page = new Page(dialogService);
        }

        public override Func<CircuitInboundActivityContext, Task> CreateInboundActivityHandler(
            Func<CircuitInboundActivityContext, Task> next)
        {
            return context =>
            {
                Application.Current.MainPage = page;
                return next(context);
            };
        }
    }
}
