using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using synoVio.Utils;

namespace synoVio.ViewModel.Pages.UserEventsPage
{
    /// <summary>
    /// Filters of the activity page: the period whose events are loaded, and the rows that each
    /// shown event has to match.
    /// </summary>
    class eViewModelFilterControl
        : eViewModelBase
    {
        private string selectedPeriod;
        private DateTime fromFilterDate;
        private DateTime toFilterDate;
        private bool isFilterVisible;
        private string filterButtonUid;
        private ICommand addFilterOption;
        private ICommand changeFilterVisibility;

        internal eViewModelFilterControl()
        {
            Clear();
        }

        /// <summary>
        /// Uids of the periods offered; the custom one lets the dates be picked.
        /// </summary>
        public List<string> Periods { get; } = new List<string>
        {
            eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_DAY,
            eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_WEEK,
            eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_MONTH,
            eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_CUSTOM
        };

        /// <summary>
        /// A period other than the custom one sets both dates, ending today.
        /// </summary>
        public string SelectedPeriod
        {
            get => selectedPeriod;
            set
            {
                if (value != selectedPeriod)
                {
                    selectedPeriod = value;
                    if (value == eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_DAY)
                    {
                        FromFilterDate = DateTime.Today;
                    }
                    else if (value == eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_WEEK)
                    {
                        FromFilterDate = DateTime.Today.AddDays(-6);
                    }
                    else if (value == eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_MONTH)
                    {
                        FromFilterDate = DateTime.Today.AddMonths(-1);
                    }
                    if (!IsCustomPeriod)
                    {
                        ToFilterDate = DateTime.Today;
                    }
                    OnPropertyChanged(nameof(SelectedPeriod));
                    OnPropertyChanged(nameof(IsCustomPeriod));
                }
            }
        }
        public bool IsCustomPeriod => SelectedPeriod == eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_CUSTOM;
        /// <summary>
        /// First day of the period.
        /// </summary>
        public DateTime FromFilterDate
        {
            get => fromFilterDate;
            set
            {
                if (value != fromFilterDate)
                {
                    fromFilterDate = value.Date;
                    OnPropertyChanged(nameof(FromFilterDate));
                }
            }
        }
        /// <summary>
        /// Last day of the period, included whole.
        /// </summary>
        public DateTime ToFilterDate
        {
            get => toFilterDate;
            set
            {
                if (value != toFilterDate)
                {
                    toFilterDate = value.Date;
                    OnPropertyChanged(nameof(ToFilterDate));
                }
            }
        }
        public ObservableCollection<eViewModelFilterOptionItem> FilterOptions { get; } = new ObservableCollection<eViewModelFilterOptionItem>();
        public bool IsFilterVisible
        {
            get => isFilterVisible;
            set
            {
                if (value != isFilterVisible)
                {
                    isFilterVisible = value;
                    OnPropertyChanged(nameof(IsFilterVisible));
                }
                FilterButtonUid = value ? eUid.USERS_ACTIVITY_PAGE_HIDE_FILTER_BUTTON : eUid.USERS_ACTIVITY_PAGE_SHOW_FILTER_BUTTON;
            }
        }
        public string FilterButtonUid
        {
            get => filterButtonUid;
            set
            {
                if (value != filterButtonUid)
                {
                    filterButtonUid = value;
                    OnPropertyChanged(nameof(FilterButtonUid));
                }
            }
        }
        public ICommand ChangeFilterVisibility => changeFilterVisibility ?? (changeFilterVisibility = new eDelegateCommand(() =>
        {
            IsFilterVisible = !IsFilterVisible;
        }));
        /// <summary>
        /// Adds a row, which the user then fills; a row removes itself.
        /// </summary>
        public ICommand AddFilterOption => addFilterOption ?? (addFilterOption = new eDelegateCommand(() =>
        {
            FilterOptions.Add(new eViewModelFilterOptionItem(i => FilterOptions.Remove(i)));
        }));

        /// <summary>
        /// Back to today's events with no filter rows, and the rows hidden.
        /// </summary>
        internal void Clear()
        {
            SelectedPeriod = eUid.USERS_ACTIVITY_PAGE_FILTERS_PERIOD_DAY;
            FromFilterDate = DateTime.Today;
            ToFilterDate = DateTime.Today;
            FilterOptions.Clear();
            IsFilterVisible = false;
        }
    }
}
