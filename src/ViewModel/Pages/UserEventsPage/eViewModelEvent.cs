/*
 * Holds one user-activity event for binding, with its time, OS, IP, device, description and the
 * user it belongs to. Each setter raises a change notification only when the value actually
 * differs. Two string keys are derived from enum properties: setting EventType recomputes
 * EventTypeUid, and setting DeviceType may assign DeviceTypeUid. Both keys also have public
 * setters, so a direct assignment can later be overwritten by the enum setters.
 */
using System;

using synoVio.ViewModel;

using synoVio.Controls;
using synoVio.Enums;
using synoVio.ViewModel.Entities;

namespace synoVio.ViewModel.Pages.UserEventsPage
{
    class eViewModelEvent
        : eViewModelBase
    {
        private DateTime date;
        private string os;
        private string ip;
        private string deviceId;
        private string deviceName;
        private string eventTypeUid;
        private string description;
        private string deviceTypeUid;
        private eDeviceType deviceType;
        /// <summary>
        /// Starts at UNDEFINED, so EventTypeUid stays null until EventType is set to some other
        /// value, because assigning UNDEFINED again is filtered out by the equality check.
        /// </summary>
        private eOfficerAPI_EventId eventType = eOfficerAPI_EventId.UNDEFINED;
        /// <summary>
        /// Starts as an empty user object, so bindings to the user's members have something to read
        /// before a real user is assigned.
        /// </summary>
        private eViewModelUser user = new eViewModelUser();

        internal eViewModelEvent()
        {
        }

        public DateTime Date
        {
            get => date;
            set
            {
                // The equality check keeps repeated assignments of the same value from raising
                // redundant change notifications. The other setters follow the same pattern.
                if (value != date)
                {
                    date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }
        }
        public string OS
        {
            get => os;
            set
            {
                if (value != os)
                {
                    os = value;
                    OnPropertyChanged(nameof(OS));
                }
            }
        }
        public string IP
        {
            get => ip;
            set
            {
                if (value != ip)
                {
                    ip = value;
                    OnPropertyChanged(nameof(IP));
                }
            }
        }
        public string DeviceId
        {
            get => deviceId;
            set
            {
                if (value != deviceId)
                {
                    deviceId = value;
                    OnPropertyChanged(nameof(DeviceId));
                }
            }
        }
        public string DeviceName
        {
            get => deviceName;
            set
            {
                if (value != deviceName)
                {
                    deviceName = value;
                    OnPropertyChanged(nameof(DeviceName));
                }
            }
        }
        public eOfficerAPI_EventId EventType
        {
            get => eventType;
            set
            {
                if (value != eventType)
                {
                    eventType = value;
                    // The key is recomputed before EventType is announced, so a listener reacting
                    // to the EventType change already sees the matching EventTypeUid.
                    RefreshEventTypeUid();
                    OnPropertyChanged(nameof(EventType));
                }
            }
        }
        public string EventTypeUid
        {
            get => eventTypeUid;
            set
            {
                if (value != eventTypeUid)
                {
                    eventTypeUid = value;
                    OnPropertyChanged(nameof(EventTypeUid));
                }
            }
        }
        public string Description
        {
            get => description;
            set
            {
                if (value != description)
                {
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }
        public string DeviceTypeUid
        {
            get => deviceTypeUid;
            set
            {
                if (value != deviceTypeUid)
                {
                    deviceTypeUid = value;
                    OnPropertyChanged(nameof(DeviceTypeUid));
                }
            }
        }
        public eDeviceType DeviceType
        {
            get => deviceType;
            set
            {
                if (value != deviceType)
                {
                    deviceType = value;

                    // Only MOBILE and PC map to a key. Any other device type leaves DeviceTypeUid
                    // at its previous value, which is null if no key was ever set.
                    switch (value)
                    {
                        case eDeviceType.MOBILE:
                            DeviceTypeUid = eUid.USER_INFO_PAGE_DEVICE_TYPE_MOBILE;
                            break;
                        case eDeviceType.PC:
                            DeviceTypeUid = eUid.USER_INFO_PAGE_DEVICE_TYPE_PC;
                            break;
                    }
                }
            }
        }
        public eViewModelUser User
        {
            get => user;
            set
            {
                if (value != user)
                {
                    user = value;
                    OnPropertyChanged(nameof(User));
                }
            }
        }

        #region Utils

        private void RefreshEventTypeUid()
        {
            // The event kinds, REGISTER_STARTED to DEVICE_DELETED, form a key by appending the enum
            // name, for example LOGIN gives USERS_ACTIVITY_PAGE_EVENT_TYPE_LOGIN; anything outside
            // that range gets the invalid-type key.
            if (EventType >= eOfficerAPI_EventId.REGISTER_STARTED
                && EventType <= eOfficerAPI_EventId.DEVICE_DELETED)
            {
                // The range test relies on the numeric order of the enum members. Every member
                // declared between the two bounds gets a key built from its name, in the same way
                // as the LOGIN example.
                EventTypeUid = eUid.USERS_ACTIVITY_PAGE_EVENT_TYPE_ + EventType.ToString();
            }
            else
            {
                EventTypeUid = eUid.USERS_ACTIVITY_PAGE_EVENT_TYPE_INVALID;
            }
        }

        #endregion
    }
}
