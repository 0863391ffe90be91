/*
 * Fills a list of ContactItem entries from the server's Contacts entity set. Each time the list
 * becomes active it runs UpdateAsync, which reaches OnUpdateAsync. Without comms, or when the
 * reply is not a JSON array, an offline alert is shown and the existing items stay. Otherwise the
 * list is rebuilt inside one deferred refresh. Exceptions from the request or parsing are shown as
 * an alert and are not rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelriVio.Framework.UI.Lists;
using WelriVio.Localization;
using WelriVio.UI.Services;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// The users and groups this user can call, read from the server's remote-assistance service
    /// each time the list becomes active; the available ones first, then by the server's order.
    /// </summary>
    public class ContactsListData : ListData<ContactItem>
    {
        private const string ContactsEntitySetName = "Contacts";

        private readonly ITouchApp _app;
        private readonly IDialogService _dialogService;

        public ContactsListData(ITouchApp app, IDialogService dialogService) : base(null)
        {
            _app = app;
            _dialogService = dialogService;
        }

        protected override async Task OnUpdateAsync()
        {
            var comms = (_app as TouchApp)?.Comms;
            try
            {
                var contacts = comms == null ? null : await RemoteAssistanceResource.GetAsync(comms, ContactsEntitySetName) as JArray;
                if (contacts == null)
                {
                    await _dialogService.Alert(Strings.Offline, Strings.YouMustBeOnline);
                    return;
                }

                // DeferRefresh batches the Clear and all the adds, so observers see one refresh
                // instead of one per item.
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    // Array entries that are not objects are skipped, and any missing field
                    // becomes a null string.
                    var items = contacts.OfType<JObject>().Select(x => new ContactItem((string)x["Id"], (string)x["FullName"], (string)x["ActiveUserCount"],
                        (string)x["Availability"], (string)x["Ordinal"], (string)x["ContactType"]));
                    // false sorts before true, so every contact not marked DoNotDisturb comes
                    // before those that are; within each group contacts are ordered by Ordinal.
                    foreach (var item in items.OrderBy(x => x.AvailabilityDb == RemoteAssistAvailability.DoNotDisturb).ThenBy(x => x.Ordinal))
                        Items.Add(item);
                }
            }
            catch (Exception e)
            {
                await _dialogService.Alert(Strings.RemoteAssistance, e.Message);
            }
        }

        /// <summary>
        /// Refreshes only on becoming active, not on becoming inactive.
        /// </summary>
        protected override async void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                await UpdateAsync();
            }
        }
    }
}
