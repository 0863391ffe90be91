/*
 * Holds the elements of one page in an observable collection and keeps each element wired to this
 * list and to the shared page data. Load empties the list, asks the element creator for one
 * element per content entry, drops null results, and adds the rest through Add, which sets the
 * element's back-reference and page data before calling its Load. Setting PageData hands the new
 * value to every element and then recomputes the primary element. Reload, stored-change,
 * select-attribute and validation calls pass to the elements in collection order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// The elements of a page or assistant step, created from the metadata content and all bound
    /// to the same page data. The primary element is the one that loads the page's own record.
    /// </summary>
    public sealed class ElementList : ObservableBase
    {
        /// <summary>
        /// Used only by Load. A null result from CreateElement means no element is made for that
        /// content entry, and the entry is skipped.
        /// </summary>
        private readonly IElementCreator _elementCreator;
        private PageData _pageData;
        private ElementBase _primaryElement;

        public ObservableCollection<ElementBase> Elements { get; } = new ObservableCollection<ElementBase>();

        public ElementBase PrimaryElement
        {
            get => _primaryElement;
            private set => SetProperty(ref _primaryElement, value);
        }

        public PageData PageData
        {
            get => _pageData;
            set
            {
                // The elements are re-bound and the primary element recomputed only when
                // SetProperty reports a change.
                if (SetProperty(ref _pageData, value))
                {
                    foreach (var element in Elements)
                    {
                        element.PageData = value;
                    }

                    // The primary element depends on PageData being non-null, so it must be
                    // recomputed after every change of page data.
                    UpdatePrimaryElement();
                }
            }
        }

        public ElementList(IElementCreator elementCreator)
        {
            _elementCreator = elementCreator;
        }

        public void Load(string projectionName, IEnumerable<CpiElementContent> content)
        {
            // Clearing first means a second Load replaces the elements instead of appending to
            // them. A null content leaves the list empty with no primary element.
            Clear();
            if (content == null)
            {
                return;
            }

            foreach (var elementContent in content)
            {
                var element = _elementCreator.CreateElement(projectionName, elementContent);
                if (element != null)
                {
                    Add(element);
                }
            }

            // Add does not touch PrimaryElement, so the primary element is chosen once, after all
            // elements are in the collection.
            UpdatePrimaryElement();
        }

        public void Add(ElementBase element)
        {
            // The back-reference and page data are set before Load, so the element already sees
            // both while it loads. It is also in the collection before its Load runs.
            element.Elements = this;
            element.PageData = PageData;
            Elements.Add(element);
            element.Load();
        }

        public void Clear()
        {
            // Each element is detached from its page data and from this list before the collection
            // is emptied.
            foreach (var element in Elements)
            {
                element.PageData = null;
                element.Elements = null;
            }

            Elements.Clear();
            PrimaryElement = null;
        }

        private void UpdatePrimaryElement()
        {
            // Picks the first RecordLoaderElement in collection order whose IsPrimary is true. For
            // example, with two loaders flagged false then true, the second one is picked. While
            // PageData is null the predicate fails for every element, so the result is null.
            PrimaryElement = Elements.OfType<RecordLoaderElement>().FirstOrDefault(x => PageData != null && x.IsPrimary);
        }

        public void ReloadData()
        {
            foreach (var element in Elements)
            {
                element.ReloadData();
            }
        }

        public void StoredDataChanged(DataChangeSet changeSet)
        {
            foreach (var element in Elements)
            {
                element.StoredDataChanged(changeSet);
            }
        }

        public void GetSelectAttributes(ICollection<string> attributes)
        {
            foreach (var element in Elements)
            {
                element.GetSelectAttributes(attributes);
            }
        }

        public void ClearValidations(ViewData viewData)
        {
            // With a null viewData every group clears its validation. Otherwise only groups whose
            // ViewData equals the given one are cleared.
            foreach (var group in Elements.OfType<GroupElement>().Where(x => viewData == null || x.ViewData == viewData))
            {
                group.Form.ClearValidation();
            }
        }

        /// <summary>
        /// True when every visible group has its required fields filled in; the first missing field gets the focus.
        /// </summary>
        public Task<bool> ValidateAsync()
        {
            var valid = true;
            foreach (var group in Elements.OfType<GroupElement>().Where(x => x.IsVisible))
            {
                // The form call comes before the && so every visible group is validated even after
                // an earlier group has failed. The running result is passed in. For example, if
                // group A fails and group B passes, valid ends up false.
                valid = group.Form.ValidateRequiredFields(valid) && valid;
            }

            // The check is synchronous, and its result is returned as an already completed task.
            return Task.FromResult(valid);
        }

        /// <summary>
        /// Marks the field showing the attribute as invalid; false when no group shows it.
        /// </summary>
        public bool NotifyFieldInvalid(string attribute, string message)
        {
            // Groups are searched in collection order. Only the first group that has a field for
            // the attribute marks it invalid and focuses it.
            foreach (var group in Elements.OfType<GroupElement>())
            {
                var field = group.FindField(attribute);
                if (field != null)
                {
                    WelriVio.UI.Forms.Form.SetFieldInvalid(field, message);
                    group.Form.FocusOnField(field);
                    return true;
                }
            }

            return false;
        }
    }
}
