/*
 * Holds one user's data for binding. Each setter raises PropertyChanged only when the value really
 * changes. Setting UserType or RegistrationState also sets the matching uid property, which the
 * view turns into text in the current language. InitUserData copies loaded data into an existing
 * instance, so views already bound to that instance see the new values.
 */
using System.Collections.Generic;

using synoVio.Enums;

namespace synoVio.ViewModel.Entities
{
    /// <summary>
    /// One service user: the e-mail is known from the registered list, the rest arrives with the
    /// user info and is copied in through InitUserData.
    /// </summary>
    class eViewModelUser
        : eViewModelBase
    {
        private string email;
        private eUserType userType;
        private string userTypeUid;
        private eRegistrationState registrationState;
        private string registrationStateUid;
        private string phoneNumber;
        private uint maxDevicesCount;
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        private List<eViewModelUserDevice> deviceList = new List<eViewModelUserDevice>();
        /// <summary>
        /// Left alone by InitUserData, so the caller manages the load state on its own.
        /// </summary>
        private eUserInfoLoadState loadDataState;

        internal eViewModelUser()
        {
        }

        internal eViewModelUser(string _email)
        {
            Email = _email;
        }

        public string Email
        {
            get => email;
            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing.
                if (value != email)
                {
                    email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }
        public eUserType UserType
        {
            get => userType;
            set
            {
                if (value != userType)
                {
                    userType = value;
                    // The uid is set before UserType is announced, so a listener sees both
                    // updated. Assigning the enum's default value to a new user changes nothing
                    // and leaves UserTypeUid null.
                    UserTypeUid = value == eUserType.INTERNAL ? eUid.USER_INFO_PAGE_USER_TYPE_INTERNAL : eUid.USER_INFO_PAGE_USER_TYPE_EXTERNAL;
                    OnPropertyChanged(nameof(UserType));
                }
            }
        }
        public string UserTypeUid
        {
            get => userTypeUid;
            set
            {
                if (value != userTypeUid)
                {
                    userTypeUid = value;
                    OnPropertyChanged(nameof(UserTypeUid));
                }
            }
        }
        /// <summary>
        /// A user counts as registered once a device of theirs is known to the service.
        /// </summary>
        public eRegistrationState RegistrationState
        {
            get => registrationState;
            set
            {
                if (value != registrationState)
                {
                    registrationState = value;
                    // As with UserType: the uid is updated first, and assigning the default value
                    // to a new user leaves RegistrationStateUid null.
                    RegistrationStateUid = value == eRegistrationState.REGISTERED ? eUid.USER_INFO_PAGE_ACC_STATE_VALUE_REGISTERED : eUid.USER_INFO_PAGE_ACC_STATE_VALUE_NOT_REGISTERED;
                    OnPropertyChanged(nameof(RegistrationState));
                }
            }
        }
        public string RegistrationStateUid
        {
            get => registrationStateUid;
            set
            {
                if (value != registrationStateUid)
                {
                    registrationStateUid = value;
                    OnPropertyChanged(nameof(RegistrationStateUid));
                }
            }
        }
        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                if (value != phoneNumber)
                {
                    phoneNumber = value;
                    OnPropertyChanged(nameof(PhoneNumber));
                }
            }
        }
        /// <summary>
        /// uint.MaxValue is the "no limit" that a per-user limit of -1 sends.
        /// </summary>
        public uint MaxDevicesCount
        {
            get => maxDevicesCount;
            set
            {
                if (value != maxDevicesCount)
                {
                    maxDevicesCount = value;
                    OnPropertyChanged(nameof(MaxDevicesCount));
                }
            }
        }
        public List<eViewModelUserDevice> DeviceList
        {
            get => deviceList;
            set
            {
                // This is a reference comparison: a new list raises a change even with the same
                // items, while changing the current list in place raises nothing.
                if (value != deviceList)
                {
                    deviceList = value;
                    OnPropertyChanged(nameof(DeviceList));
                }
            }
        }
        public eUserInfoLoadState LoadDataState
        {
            get => loadDataState;
            set
            {
                if (value != loadDataState)
                {
                    loadDataState = value;
                    OnPropertyChanged(nameof(LoadDataState));
                }
            }
        }

        /// <summary>
        /// Takes over everything but the e-mail and the load state from freshly loaded data.
        /// </summary>
        internal void InitUserData(eViewModelUser _data)
        {
            UserType = _data.UserType;
            RegistrationState = _data.RegistrationState;
            PhoneNumber = _data.PhoneNumber;
            MaxDevicesCount = _data.MaxDevicesCount;
            // The list is taken by reference, so this user and _data share the same device list
            // afterwards.
            DeviceList = _data.DeviceList;
        }
    }
}
