/*
 * Builds one filter row. Each row keeps its own list that wraps every eFilterOption value with its
 * name uid, starts on the first entry, and keeps the typed text in Value. The Remove command
 * passes the row to the callback given at construction, and the owner uses that callback to drop
 * the row; with a null callback the command does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using synoVio.Enums;
using synoVio.Utils;

namespace synoVio.ViewModel.Pages.UserEventsPage
{
    /// <summary>
    /// One filter row: the event field to look in and the text it has to contain.
    /// </summary>
    class eViewModelFilterOptionItem
        : eViewModelBase
    {
        private eViewModelFilterOption selectedOption;
        private string value;
        private ICommand remove;
        private readonly Action<eViewModelFilterOptionItem> onRemove;

        internal eViewModelFilterOptionItem(Action<eViewModelFilterOptionItem> _onRemove)
        {
            onRemove = _onRemove;
            // Options is filled before the constructor body runs, so entry 0 exists as long as
            // eFilterOption has at least one value; assigning the field directly raises no change
            // event.
            selectedOption = Options[0];
        }

        public List<eViewModelFilterOption> Options { get; } = Enum.GetValues(typeof(eFilterOption)).Cast<eFilterOption>()
            .Select(i => new eViewModelFilterOption(i)).ToList();
        public eViewModelFilterOption SelectedOption
        {
            get => selectedOption;
            set
            {
                if (value != selectedOption)
                {
                    selectedOption = value;
                    OnPropertyChanged(nameof(SelectedOption));
                }
            }
        }
        public string Value
        {
            get => value;
            set
            {
                if (value != this.value)
                {
                    this.value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
        public ICommand Remove => remove ?? (remove = new eDelegateCommand(() => onRemove?.Invoke(this)));
    }

    /// <summary>
    /// A filter field with the uid of its name.
    /// </summary>
    class eViewModelFilterOption
    {
        internal eViewModelFilterOption(eFilterOption _option)
        {
            Option = _option;
            // The resource key is the fixed prefix plus the member's name, so a member named X is
            // looked up as USERS_ACTIVITY_PAGE_FILTERS_OPTION_X; a missing key gives null.
            NameUid = eUid.ResourceManager.GetString("USERS_ACTIVITY_PAGE_FILTERS_OPTION_" + _option);
        }

        public eFilterOption Option { get; }
        public string NameUid { get; }
    }
}
