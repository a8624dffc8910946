using System;
using System.Collections.Generic;
using System.ComponentModel;
using synoVio;
using synoVio.Enums;
using synoVio.ViewModel.Pages.UserEventsPage;
using System.Windows.Data;
using xLocalization;



#if TEST_RESTRICTION
using synoVio.Test.OfficerAPI;
#else
using synoVio.OfficerAPI;
#endif
using synoVio.Utils;
using System.Windows;
using System.Windows.Input;
using officer_tool;
using System.Collections.Concurrent;

namespace synoVio.ViewModel
{
    class eViewModelUserActivityPage : eAbstractPage
    {
        eViewModelFilterControl filterDataContext = new eViewModelFilterControl();
        ObservableRangeCollection<eViewModelEvent> events = new ObservableRangeCollection<eViewModelEvent>();
        private eUsersEventsLoadResult apiOperationResult;
        private ulong totalEventsCount;
        private string resultTextUid;
        private string loadDataResultUid;
        private eUsersActivityLoadState loadDataState;
        private uint loadRate;
        private ICommand loadData;

        internal eViewModelUserActivityPage(ResourceDictionary _resources) : base(_resources)
        {
            TitleUid = eUid.USERS_ACTIVITY_PAGE_TITLE;
        }

        public override void Clear()
        {
            ClearEventsData();
            FilterDataContext.Clear();

            if (EventsView != null)
            {
                EventsView.Filter = null;
            }
        }

        private void ClearEventsData()
        {
            Events?.Clear();

            totalEventsCount = 0;
            LoadDataState = eUsersActivityLoadState.NOT_LOADED;
            apiOperationResult = eUsersEventsLoadResult.SUCCESS;

            InvalidateLoadRate();
        }

        public override void AttachAPICallbacks()
        {
            this.apiControl.OnUsersActivityInfoGot += OnUsersActivityInfoGotResult;
        }

        public override void DetachAPICallbacks()
        {
            this.apiControl.OnUsersActivityInfoGot -= OnUsersActivityInfoGotResult;
        }

        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            return true;
        }

        public override void RefreshLocalization()
        {
        }

        protected override string GetIconResourceName()
        {
            return "icon_events.png";
        }

        private void OnUsersActivityInfoGotResult(List<eViewModelEvent> _events, eUsersEventsLoadResult _result, ulong _totalSizeEvents, bool _isLast)
        {
            if (LoadDataState == eUsersActivityLoadState.LOADING || LoadDataState == eUsersActivityLoadState.LOADING_NEXT_BATCH)
            {
                if (LoadDataState == eUsersActivityLoadState.LOADING)
                {
                    totalEventsCount = _totalSizeEvents;
                }

                apiOperationResult = _result;

                if (_result == eUsersEventsLoadResult.SUCCESS)
                {
                    if (Events == null)
                    {
                        Events = new ObservableRangeCollection<eViewModelEvent>();
                    }

                    for (int e = Events.Count - 1; e >= 0; e--)
                    {
                        eViewModelEvent userEventItem = Events[e];

                        if (userEventItem.Date < FilterDataContext.FromFilterDate || userEventItem.Date > FilterDataContext.ToFilterDate.AddDays(1))
                        {
                            Events.RemoveAt(e);
                        }
                    }

                    Events.AddRange(_events);

                    LoadDataState = _isLast ? eUsersActivityLoadState.LOADED : eUsersActivityLoadState.LOADING_NEXT_BATCH;
                }
                else
                {
                    LoadDataState = eUsersActivityLoadState.LOADING_FAIL;
                }

                InvalidateLoadRate();
            }
        }

        private void OnRequestLoadUserStatistic()
        {
            if (LoadDataState == eUsersActivityLoadState.LOADING_FAIL || LoadDataState == eUsersActivityLoadState.NOT_LOADED || LoadDataState == eUsersActivityLoadState.LOADED)
            {
                ClearEventsData();

                if (FilterDataContext.FromFilterDate > FilterDataContext.ToFilterDate || FilterDataContext.FromFilterDate > DateTime.Now)
                {
                    apiOperationResult = eUsersEventsLoadResult.FAIL_BY_CLIENT_INVALID_DATETIME;
                    LoadDataState = eUsersActivityLoadState.LOADING_FAIL;
                    return;
                }

                bool apiCommandResult = apiControl.GetUsersActivityInfo(FilterDataContext.FromFilterDate, FilterDataContext.ToFilterDate.AddDays(1));

                if (apiCommandResult)
                {
                    AssignFilterPredicate();
                }
                else
                {
                    apiOperationResult = eUsersEventsLoadResult.FAIL_NOT_STARTED;
                }

                LoadDataState = apiCommandResult ? eUsersActivityLoadState.LOADING : eUsersActivityLoadState.LOADING_FAIL;
            }
        }

        public eViewModelFilterControl FilterDataContext
        {
            get
            {
                return filterDataContext;
            }
            set
            {
                if (value != filterDataContext)
                {
                    filterDataContext = value;
                    OnPropertyChanged("FilterDataContext");
                }
            }
        }

        private bool IsAssertFilterOption(string _data, string _value)
        {
            if (string.IsNullOrWhiteSpace(_data))
            {
                return string.IsNullOrWhiteSpace(_value);
            }

            if (string.IsNullOrWhiteSpace(_value))
            {
                return false;
            }

            return _data.IndexOf(_value, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        private void AssignFilterPredicate()
        {
            List<Predicate<eViewModelEvent>> predicates = new List<Predicate<eViewModelEvent>>();

            foreach (eViewModelFilterOptionItem option in FilterDataContext.FilterOptions)
            {
                predicates.Add(p =>
                {
                    string data = null;

                    switch (option.SelectedOption.Option)
                    {
                        case eFilterOption.EVENT_NAME:

                            data = eLocalizationService.GetInstance().GetValueById(p.EventTypeUid);

                            break;
                        case eFilterOption.USER_ACCOUNT:

                            data = p.User.Email;

                            break;
                        case eFilterOption.DEVICE_ID:

                            data = p.DeviceId;

                            break;
                        case eFilterOption.OS:

                            data = p.OS;

                            if (IsAssertFilterOption(data, option.Value))
                            {
                                return true;
                            }

                            data = eLocalizationService.GetInstance().GetValueById(p.DeviceTypeUid);

                            break;
                        case eFilterOption.IP:

                            data = p.IP;

                            break;
                    }

                    return IsAssertFilterOption(data, option.Value);
                });
            }

            EventsView.Filter = new Predicate<object>(obj =>
            {
                foreach (Predicate<eViewModelEvent> predicate in predicates)
                {
                    if (!predicate(obj as eViewModelEvent))
                    {
                        return false;
                    }
                }

                return true;
            });
        }

        public string ResultTextUid
        {
            get
            {
                return resultTextUid;
            }
            set
            {
                if (value != resultTextUid)
                {
                    resultTextUid = value;
                    OnPropertyChanged("ResultTextUid");
                }
            }
        }

        public string LoadDataResultUid
        {
            get
            {
                return loadDataResultUid;
            }

            set
            {
                if (value != loadDataResultUid)
                {
                    loadDataResultUid = value;
                    OnPropertyChanged("LoadDataResultUid");
                }
            }
        }

        public eUsersActivityLoadState LoadDataState
        {
            get
            {
                return loadDataState;
            }

            set
            {
                if (value != loadDataState)
                {
                    loadDataState = value;
                    RefreshDataStateUid();
                    OnPropertyChanged("LoadDataState");
                }
            }
        }

        private void RefreshDataStateUid()
        {
            switch (LoadDataState)
            {
                case eUsersActivityLoadState.LOADING:
                case eUsersActivityLoadState.LOADING_NEXT_BATCH:

                    LoadDataResultUid = eUid.COMMON_FETCHING_DATA;

                    return;
                case eUsersActivityLoadState.LOADING_FAIL:

                    switch (apiOperationResult)
                    {
                        case eUsersEventsLoadResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:

                            LoadDataResultUid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;

                            break;
                        case eUsersEventsLoadResult.FAIL_NOT_STARTED:

                            LoadDataResultUid = eUid.COMMON_API_AN_ERROR_HAS_OCCURED;

                            break;

                        case eUsersEventsLoadResult.FAIL_BY_CLIENT_INVALID_DATETIME:

                            LoadDataResultUid = eUid.USERS_ACTIVITY_PAGE_FAIL_INVALID_DATETIME;

                            break;
                    }

                    return;
            }
        }

        public uint LoadRate
        {
            get
            {
                return loadRate;
            }
            private set
            {
                if (value != loadRate)
                {
                    if (value > 100)
                    {
                        value = 100;
                    }

                    loadRate = value;

                    OnPropertyChanged("LoadRate");
                }
            }
        }

        public ObservableRangeCollection<eViewModelEvent> Events
        {
            get
            {
                return events;
            }
            set
            {
                if (value != events)
                {
                    events = value;
                    OnPropertyChanged("Events");
                }
            }
        }

        public ICollectionView EventsView
        {
            get
            {
                return CollectionViewSource.GetDefaultView(Events);
            }
        }

        public ICommand LoadData
        {
            get
            {
                return loadData ?? (loadData = new eDelegateCommand(OnRequestLoadUserStatistic));
            }
        }

        private void InvalidateLoadRate()
        {
            switch (LoadDataState)
            {
                case eUsersActivityLoadState.LOADING_NEXT_BATCH:

                    LoadRate = totalEventsCount == 0 ? 0 : (uint)((double)Events.Count / totalEventsCount * 100);

                    break;
                case eUsersActivityLoadState.LOADED:

                    LoadRate = 100;

                    break;
                default:

                    LoadRate = 0;

                    break;
            }
        }
    }
}
