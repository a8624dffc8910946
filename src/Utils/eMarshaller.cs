/*
 * Converts native result codes and native memory into view-model objects. Two overloads map the
 * device permission and device delete results onto a single eUserDeviceInteractionReason. ToUser
 * reads an eUserData together with its device and app arrays through ReadArray. ToEvents walks a
 * linked list of event lines and hands each one to ToEvent to be split and parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using synoVio.Enums;
using synoVio.OfficerAPI.Structs;
using synoVio.ViewModel.Entities;
using synoVio.ViewModel.Pages.UserEventsPage;

namespace synoVio.Utils
{
    /// <summary>
    /// Turns native results and data into the view models' values. Pointers are read at once,
    /// because native memory is valid only during the callback that hands it over.
    /// </summary>
    internal static class eMarshaller
    {
        /// <summary>
        /// Fields of an event line, in order, separated by '|'; the description is last and may
        /// hold '|' itself.
        /// </summary>
        private enum eEventField { TIME, EVENT_ID, EMAIL, DEVICE_ID, DEVICE_NAME, DEVICE_TYPE, OS, IP, DESCRIPTION }

        internal static eUserDeviceInteractionReason ToUserDeviceInteractionReason(eUserDeviceLoginPermissionSetResult _result)
        {
            // Any code not listed, including an unknown value, becomes
            // FAIL_SERVICE_TEMPORARY_NOT_VALID.
            switch (_result)
            {
                case eUserDeviceLoginPermissionSetResult.SUCCESS:
                    return eUserDeviceInteractionReason.SUCCESS;
                case eUserDeviceLoginPermissionSetResult.FAIL_USER_DEVICE_NOT_FOUND:
                    return eUserDeviceInteractionReason.FAIL_USER_DEVICE_NOT_FOUND;
                case eUserDeviceLoginPermissionSetResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                    return eUserDeviceInteractionReason.FAIL_OFFICER_SESSION_TIMED_OUT;
                default:
                    return eUserDeviceInteractionReason.FAIL_SERVICE_TEMPORARY_NOT_VALID;
            }
        }

        /// <summary>
        /// A delete result has no device-not-found case here, so every code other than the two
        /// listed maps to FAIL_SERVICE_TEMPORARY_NOT_VALID.
        /// </summary>
        internal static eUserDeviceInteractionReason ToUserDeviceInteractionReason(eUserDeviceDeleteResult _result)
        {
            switch (_result)
            {
                case eUserDeviceDeleteResult.SUCCESS:
                    return eUserDeviceInteractionReason.SUCCESS;
                case eUserDeviceDeleteResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                    return eUserDeviceInteractionReason.FAIL_OFFICER_SESSION_TIMED_OUT;
                default:
                    return eUserDeviceInteractionReason.FAIL_SERVICE_TEMPORARY_NOT_VALID;
            }
        }

        /// <summary>
        /// Reads an eUserData with its devices and their applications.
        /// </summary>
        internal static eViewModelUser ToUser(string _email, IntPtr _userData)
        {
            // Even for a zero pointer the caller gets a user with the given e-mail and default
            // values.
            eViewModelUser user = new eViewModelUser(_email);
            if (_userData == IntPtr.Zero)
            {
                return user;
            }
            eUserData data = Marshal.PtrToStructure<eUserData>(_userData);
            user.UserType = data.isInternal ? eUserType.INTERNAL : eUserType.EXTERNAL;
            user.PhoneNumber = data.phoneNumber;
            user.MaxDevicesCount = data.maxDevicesCount;
            // devicesCount structures are read starting at devicesData; ToList forces the lazy
            // read to happen now, while the memory is valid.
            user.DeviceList = ReadArray<eDeviceData>(data.devicesData, data.devicesCount).Select(ToDevice).ToList();
            // REGISTERED exactly when at least one device was read.
            user.RegistrationState = user.DeviceList.Count > 0 ? eRegistrationState.REGISTERED : eRegistrationState.NOT_REGISTERED;
            return user;
        }

        private static eViewModelUserDevice ToDevice(eDeviceData _data)
        {
            // lastAuthDt counts seconds since 1970 UTC and is shown in local time.
            List<eViewModelUserApp> apps = ReadArray<eAppData>(_data.appsData, _data.appsCount).Select(i => new eViewModelUserApp
            {
                OsType = i.osType,
                AppType = i.appType,
                LastAuthDate = eTimeUtils.ConvertFromUnixTimestamp(i.lastAuthDt).ToLocalTime()
            }).ToList();
            // The device is a PC if any of its apps runs on Windows or macOS, and MOBILE
            // otherwise, which includes a device with no apps.
            return new eViewModelUserDevice
            {
                DeviceInfo = _data.deviceInfo,
                Name = _data.deviceName,
                Description = _data.deviceDesc,
                State = _data.isLoginPermitted ? eDeviceState.NORMAL : eDeviceState.BLOCKED,
                DeviceType = apps.Any(i => i.OsType == eOsType.WINDOWS || i.OsType == eOsType.MACOSX) ? eDeviceType.PC : eDeviceType.MOBILE,
                Apps = apps
            };
        }

        private static IEnumerable<T> ReadArray<T>(IntPtr _first, uint _count)
        {
            // The size is the marshalled layout size, so item i starts at _first plus i times
            // size; with a size of 24, the third item starts at offset 48.
            int size = Marshal.SizeOf<T>();
            // The method is an iterator and reads nothing until it is enumerated, so callers must
            // enumerate it inside the callback.
            for (int index = 0; index < _count; index++)
            {
                yield return Marshal.PtrToStructure<T>(_first + index * size);
            }
        }

        /// <summary>
        /// Follows the eEventList chain until a zero next pointer.
        /// </summary>
        internal static List<eViewModelEvent> ToEvents(IntPtr _eventList)
        {
            List<eViewModelEvent> events = new List<eViewModelEvent>();
            // The first node pointer may be zero, and then the list is empty.
            for (IntPtr node = _eventList; node != IntPtr.Zero;)
            {
                eEventList item = Marshal.PtrToStructure<eEventList>(node);
                events.Add(ToEvent(item.@event));
                node = item.next;
            }
            return events;
        }

        /// <summary>
        /// Reads one event line: "time|event id|e-mail|device id|device name|device type|OS|IP|description",
        /// the time in seconds since 1970 UTC, the event id and device type as their numbers.
        /// </summary>
        internal static eViewModelEvent ToEvent(string _line)
        {
            // Limiting the split to nine parts keeps every further '|' in the description. For
            // example, "5|2|a|b|c|1|d|e|x|y" gives the description "x|y".
            string[] fields = (_line ?? string.Empty).Split(new[] { '|' }, (int)eEventField.DESCRIPTION + 1);
            // Fields missing from a short line read as empty strings.
            string Field(eEventField _field) => (int)_field < fields.Length ? fields[(int)_field] : string.Empty;

            // An unparsable time leaves 0, which is shown as 1970-01-01 UTC in local time.
            ulong.TryParse(Field(eEventField.TIME), out ulong time);
            eViewModelEvent result = new eViewModelEvent
            {
                Date = eTimeUtils.ConvertFromUnixTimestamp(time).ToLocalTime(),
                DeviceId = Field(eEventField.DEVICE_ID),
                DeviceName = Field(eEventField.DEVICE_NAME),
                OS = Field(eEventField.OS),
                IP = Field(eEventField.IP),
                Description = Field(eEventField.DESCRIPTION),
                User = new eViewModelUser(Field(eEventField.EMAIL))
            };
            // Any id outside 0 to 11, or one that is not a number, becomes UNDEFINED; for example
            // "12" gives UNDEFINED.
            result.EventType = int.TryParse(Field(eEventField.EVENT_ID), out int eventId)
                && eventId >= (int)eOfficerAPI_EventId.REGISTER_STARTED && eventId <= (int)eOfficerAPI_EventId.DEVICE_DELETED
                ? (eOfficerAPI_EventId)eventId : eOfficerAPI_EventId.UNDEFINED;
            // The number is cast without a range check. A field that is not a number leaves the
            // default device type.
            if (int.TryParse(Field(eEventField.DEVICE_TYPE), out int deviceType))
            {
                result.DeviceType = (eDeviceType)deviceType;
            }
            return result;
        }
    }
}
