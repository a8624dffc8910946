/*
 * Implements the WPF IDataObject for copying a sequence of user-activity events. SetData(object)
 * stores the events and renders them to text at once. The GetData overloads then return the stored
 * sequence under the custom format, or that cached text under the Text and UnicodeText formats.
 * The custom format is the only native one. The two text formats are offered only when
 * auto-conversion is allowed. Every SetData overload that takes a format throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using synoVio.ViewModel.Pages.UserEventsPage;

namespace synoVio.UIControls
{
    internal class eUsersActivityClipboardObject : IDataObject
    {
        private IEnumerable<eViewModelEvent> events = null;
        private string eventsText = null;

        private const string CF_TEXT = "Text";
        private const string CF_UNICODETEXT = "UnicodeText";

        /// <summary>
        /// GetFormats returns this list, and GetDataPresent checks it, when auto-conversion is on.
        /// </summary>
        private readonly string[] AutoConvertFormats = new[] { "OT_USER_STATISTIC", CF_TEXT, CF_UNICODETEXT };
        private readonly string[] Formats = new[] { "OT_USER_STATISTIC" };

        private string EventsToString()
        {
            if (events == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // Each event becomes one line: date, localized event type, description, user email,
            // device id and IP, joined by spaces and ending in a space and a single LF character.
            foreach (eViewModelEvent ev in events)
            {
                sb.Append(ev.Date.ToString("yyyy.MM.dd HH:mm:ss")
                    + " " + xLocalization.eLocalizationService.GetInstance().GetValueById(ev.EventTypeUid)
                    + " " + ev.Description + " " + ev.User.Email + " " + ev.DeviceId + " " + ev.IP + " \n");
            }
            return sb.ToString();

        }

        public object GetData(string format)
        {
            return GetData(format, true);
        }

        /// <summary>
        /// Maps a requested type onto a string format: the event sequence type goes to the custom
        /// format and string goes to UnicodeText. Any other type throws.
        /// </summary>
        public object GetData(Type format)
        {
            if (format == typeof(IEnumerable<eViewModelEvent>))
            {
                return GetData("OT_USER_STATISTIC");
            }
            if(format == typeof(string))
            {
                return GetData(CF_UNICODETEXT);
            }
            throw new InvalidOperationException();
        }

        public object GetData(string format, bool autoConvert)
        {
            // Without auto-conversion, the custom format returns the events here. Other formats
            // fall through to the switch, so the text formats are still served.
            if (!autoConvert && format == "OT_USER_STATISTIC")
            {
                return events;
            }
            switch (format)
            {
                case "OT_USER_STATISTIC":
                    return events;

                case CF_TEXT:
                case CF_UNICODETEXT:
                    // Both text formats return the text cached by SetData, which stays null until
                    // SetData has run.
                    return eventsText;

                default:
                    throw new InvalidOperationException();
            }
        }

        public bool GetDataPresent(string format)
        {
            return GetDataPresent(format, true);
        }

        public bool GetDataPresent(Type format)
        {
            // Reports true only for string. Every other type, including the event sequence type,
            // gives false.
            return format == typeof(string);
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            if (!autoConvert)
            {
                return Formats.Contains(format);
            }
            return AutoConvertFormats.Contains(format);
        }

        public string[] GetFormats()
        {
            return AutoConvertFormats;
        }

        public string[] GetFormats(bool autoConvert)
        {
            if (autoConvert)
            {
                return GetFormats();
            }
            return Formats;
        }

        /// <summary>
        /// Accepts only an event sequence: null throws ArgumentNullException and any other object
        /// throws ArgumentException. The text is rendered once here, while the custom format
        /// returns the stored sequence itself.
        /// </summary>
        public void SetData(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            if (data is IEnumerable<eViewModelEvent> evs)
            {
                events = evs;
                eventsText = EventsToString();
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public void SetData(string format, object data)
        {
            throw new NotSupportedException();
        }

        public void SetData(Type format, object data)
        {
            throw new NotSupportedException();
        }

        public void SetData(string format, object data, bool autoConvert)
        {
            throw new NotSupportedException();
        }
    }
}
