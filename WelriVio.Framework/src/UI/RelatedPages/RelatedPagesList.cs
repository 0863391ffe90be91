/*
 * Collects a page's related-page commands and keeps their visibility and enabled state in step
 * with the page's current record. Load looks up each command name listed in the command groups,
 * keeps the ones CommandExecutor.IsRelatedPageCommand accepts, and Add wraps each in an item bound
 * to the list's PageData. Whenever PageData is replaced or its record data changes, UpdateStates
 * re-evaluates every item and recomputes HasRelatedPages. Property changes on the items are turned
 * into the list's VisibilityChanged and EnabledChanged events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.RelatedPages
{
    /// <summary>
    /// The pages a page links to: its commands that navigate to another page (and its workflow
    /// steps), shown and enabled for the page's current record.
    /// </summary>
    public sealed class RelatedPagesList : ObservableBase
    {
        private readonly IMetadata _metadata;
        private readonly ICommandExecutor _commandExecutor;
        private readonly IExpressionRunner _expressionRunner;
        private PageData _pageData;
        private bool _hasRelatedPages;

        /// <summary>
        /// Raised after HasRelatedPages has been recomputed, whenever any item's IsVisible changes.
        /// </summary>
        public event EventHandler VisibilityChanged;
        /// <summary>
        /// The event arguments carry the item whose IsEnabled changed.
        /// </summary>
        public event EventHandler<CommandEnabledChangedEventArgs> EnabledChanged;

        public ObservableCollection<RelatedPage> Items { get; } = new ObservableCollection<RelatedPage>();

        public bool HasRelatedPages
        {
            get => _hasRelatedPages;
            private set => SetProperty(ref _hasRelatedPages, value);
        }

        public PageData PageData
        {
            get => _pageData;
            set
            {
                var old = _pageData;
                // SetProperty returns true only for a different value, so assigning the same
                // PageData again neither resubscribes nor re-evaluates the items.
                if (SetProperty(ref _pageData, value))
                {
                    if (old != null)
                    {
                        // Unsubscribing the old page data stops its record changes from
                        // re-evaluating this list once it is no longer shown.
                        old.RecordDataChanged -= PageData_RecordDataChanged;
                    }

                    if (value != null)
                    {
                        value.RecordDataChanged += PageData_RecordDataChanged;
                    }

                    // Every item evaluates its state against the same PageData as the list.
                    foreach (var item in Items)
                    {
                        item.PageData = value;
                    }

                    UpdateStates(false);
                }
            }
        }

        public RelatedPagesList(IMetadata metadata, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner)
        {
            _metadata = metadata;
            _commandExecutor = commandExecutor;
            _expressionRunner = expressionRunner;
        }

        public void Load(string projectionName, IEnumerable<CpiCommandGroup> commandGroups)
        {
            Clear();
            // A null commandGroups yields no names, and groups with null CommandNames are skipped.
            // A name listed in two groups is looked up twice and so gives two entries.
            foreach (var name in commandGroups?.Where(x => x.CommandNames != null).SelectMany(x => x.CommandNames) ?? Enumerable.Empty<string>())
            {
                var command = _metadata.FindCommand(projectionName, name);
                if (CommandExecutor.IsRelatedPageCommand(command))
                {
                    Add(new RelatedPage(_commandExecutor, _expressionRunner, projectionName, command));
                }
            }

            // Called once after all items are added, so HasRelatedPages reflects the full list.
            UpdateStates(false);
        }

        public void Add(RelatedPage page)
        {
            // Items take the list's current PageData; items added before PageData is set receive
            // it later through the PageData setter.
            page.PageData = PageData;
            // Clear removes this handler, so an item dropped from the list stops raising the
            // list's events.
            page.PropertyChanged += Page_PropertyChanged;
            Items.Add(page);
        }

        public void Clear()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= Page_PropertyChanged;
            }

            Items.Clear();
        }

        public void UpdateStates(bool isUpdating)
        {
            foreach (var item in Items)
            {
                item.UpdateStates(isUpdating);
            }

            // At least one visible item is needed, so an empty list gives false.
            HasRelatedPages = Items.Any(x => x.IsVisible);
        }

        private void PageData_RecordDataChanged(object sender, EventArgs e) => UpdateStates(false);

        private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == nameof(CommandItem.IsVisible))
            {
                HasRelatedPages = Items.Any(x => x.IsVisible);
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (e.PropertyName == nameof(CommandItem.IsEnabled))
            {
                EnabledChanged?.Invoke(this, new CommandEnabledChangedEventArgs((CommandItem)sender));
            }
        }
    }
}
