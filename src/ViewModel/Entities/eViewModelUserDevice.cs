/*
 * Holds one device of a user, with the texts and state that its views bind to. Each setter raises
 * a change event only when the new value differs from the stored one. State and DeviceType each
 * fill a second property with a uid: BLOCKED gives the blocked-state uid and any other state gives
 * the normal one, while PC gives the PC type uid and any other type gives the mobile one. Each app
 * of the device is a plain eViewModelUserApp.
 */
using System;
using System.Collections.Generic;

using synoVio.Enums;

namespace synoVio.ViewModel.Entities
{
    /// <summary>
    /// One device of a user; DeviceInfo is the id that block, unblock and delete requests name.
    /// </summary>
    class eViewModelUserDevice
        : eViewModelBase
    {
        private string deviceInfo;
        private string name;
        private string description;
        private eDeviceState state;
        /// <summary>
        /// Starts at the normal-state uid, so a device whose State is never set to a different
        /// value still has a state text.
        /// </summary>
        private string stateUid = eUid.USER_INFO_PAGE_DEVICE_STATE_NORMAL;
        private eDeviceStateProcessing deviceStateProcessing;
        private eDeviceType deviceType;
        /// <summary>
        /// Stays null until DeviceType is given a value that differs from the stored one, since
        /// only that setter fills it.
        /// </summary>
        private string deviceTypeUid;
        private List<eViewModelUserApp> apps = new List<eViewModelUserApp>();

        public string DeviceInfo
        {
            get => deviceInfo;
            set
            {
                // An equal value raises nothing, so assigning the same data again doesn't refresh
                // the bindings; the other setters follow the same rule.
                if (value != deviceInfo)
                {
                    deviceInfo = value;
                    OnPropertyChanged(nameof(DeviceInfo));
                }
            }
        }
        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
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
        public eDeviceState State
        {
            get => state;
            set
            {
                if (value != state)
                {
                    state = value;
                    // StateUid is set before State's own events are raised, so handlers of State
                    // already read the matching uid.
                    StateUid = value == eDeviceState.BLOCKED ? eUid.USER_INFO_PAGE_DEVICE_STATE_BLOCKED : eUid.USER_INFO_PAGE_DEVICE_STATE_NORMAL;
                    OnPropertyChanged(nameof(State));
                    // IsBlocked has no field or setter and is computed from State, so its change
                    // has to be raised here.
                    OnPropertyChanged(nameof(IsBlocked));
                }
            }
        }
        public string StateUid
        {
            get => stateUid;
            set
            {
                if (value != stateUid)
                {
                    stateUid = value;
                    OnPropertyChanged(nameof(StateUid));
                }
            }
        }
        public bool IsBlocked => State == eDeviceState.BLOCKED;
        public eDeviceStateProcessing DeviceStateProcessing
        {
            get => deviceStateProcessing;
            set
            {
                if (value != deviceStateProcessing)
                {
                    deviceStateProcessing = value;
                    OnPropertyChanged(nameof(DeviceStateProcessing));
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
                    // Only PC maps to the PC uid; every other type maps to the mobile uid.
                    DeviceTypeUid = value == eDeviceType.PC ? eUid.USER_INFO_PAGE_DEVICE_TYPE_PC : eUid.USER_INFO_PAGE_DEVICE_TYPE_MOBILE;
                    OnPropertyChanged(nameof(DeviceType));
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
        public List<eViewModelUserApp> Apps
        {
            get => apps;
            set
            {
                // The comparison is by reference, so only assigning another list raises Apps;
                // adding to or removing from the current list raises nothing.
                if (value != apps)
                {
                    apps = value;
                    OnPropertyChanged(nameof(Apps));
                }
            }
        }
    }

    /// <summary>
    /// One application on a user's device, as read from eAppData.
    /// </summary>
    class eViewModelUserApp
    {
        /// <summary>
        /// These auto-properties raise no change events, because this class doesn't derive from
        /// eViewModelBase.
        /// </summary>
        public eOsType OsType { get; set; }
        public eAppType AppType { get; set; }
        /// <summary>
        /// Local time of the application's last authorization.
        /// </summary>
        public DateTime LastAuthDate { get; set; }
    }
}
