/*
 * Wraps a CustomerRow as a summary item and declares two layouts. The default layout shows the
 * name and the customer id on separate rows, and the "LookupField" layout shows them on one row.
 * It also exposes two public layout-name constants.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class CustomerSummary : SummaryBase<CustomerSummary>
    {
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";

        private CustomerRow _customer;
        [SummaryRowItem(IsPrimary = true)]
        public CustomerRow Customer { get { return _customer; } set { if (_customer != value) { _customer = value; OnPropertyChanged(() => Customer); } } }

        public CustomerSummary(CustomerRow customer)
        {
            // The field is set directly, so construction raises no change notification, unlike the
            // other summary types here.
            _customer = customer;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Customer.Name));
            builder.AddRow(Path(x => x.Customer.CustomerId));
        }

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // Name and id share one row, with the name first.
            builder.AddRow(Path(x => x.Customer.Name), Path(x => x.Customer.CustomerId));
        }
    }
}
