/*
 * Presents one user together with that user's devices as rows, and keeps track of which row is
 * selected. InflateUserDevices builds the rows and wires each one to OnRequestDeviceSelected. When
 * a row's command runs, that handler may assign SelectedDevice. The SelectedDevice setter then
 * moves the IsSelected flag from the old row to the new one, informs the owner through the
 * constructor callback, and raises the property change.
 */
using System;
using System.Collections.ObjectModel;

using synoVio.Utils;
using synoVio.ViewModel;

using synoVio.Controls;
using synoVio.Enums;
using synoVio.OfficerAPI;
using synoVio.ViewModel.Entities;
using synoVio.Views.Auxiliary;
using synoVio.Views.Pages.UserInfoPage;

namespace synoVio.ViewModel.Pages.UserInfoPage
{
    class eViewModelUserRow
        : eViewModelBase
    {

        internal eViewModelUserRow(eViewModelUser _user, Action<eViewModelDeviceRow> _onSelectedDeviceChanged)
        {
            User = _user;
            OnSelectedDeviceChanged = _onSelectedDeviceChanged;
        }

        #region Options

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
        public ObservableCollection<eViewModelDeviceRow> Devices
        {
            get => devices;
            set
            {
                if (value != devices)
                {
                    devices = value;
                    OnPropertyChanged(nameof(Devices));
                }
            }
        }
        public eViewModelDeviceRow SelectedDevice
        {
            get => selectedDevice;
            set
            {
                if (value != selectedDevice)
                {
                    // Clearing the old row before marking the new one means that selection made
                    // through this property leaves at most one row flagged.
                    if (selectedDevice != null)
                    {
                        selectedDevice.IsSelected = false;
                    }
                    selectedDevice = value;
                    if (selectedDevice != null)
                    {
                        selectedDevice.IsSelected = true;
                    }
                    // The owner callback runs before the PropertyChanged notification. Assigning
                    // null clears the flag on the old row and passes null to the callback.
                    OnSelectedDeviceChanged?.Invoke(value);

                    OnPropertyChanged(nameof(SelectedDevice));
                }
            }
        }

        #endregion

        #region Internal

        internal void InflateUserDevices()
        {
            // With no user, the existing Devices collection is left as it was.
            if (User is null)
            {
                return;
            }

            // The new collection is assigned before it is filled, so the Devices notification
            // fires on an empty collection and each added row then arrives as a collection-change
            // event.
            Devices = new ObservableCollection<eViewModelDeviceRow>();
            foreach (eViewModelUserDevice device in User.DeviceList)
            {
                Devices.Add(new eViewModelDeviceRow { Device = device, IsSelectedInvertedAction = OnRequestDeviceSelected });
            }
        }

        #endregion

        #region Utils

        private void OnRequestDeviceSelected(eViewModelDeviceRow _row)
        {
            // Running the command on the row that is already selected does nothing, so a row
            // cannot be deselected this way.
            if (_row.IsSelected)
            {
                return;
            }
            // While the currently selected device is PROCESSING, requests to select another row
            // are ignored, which locks the selection until processing ends.
            if (SelectedDevice != null
                && SelectedDevice.Device.DeviceStateProcessing == eDeviceStateProcessing.PROCESSING)
            {
                // Processing another device
                return;
            }

            SelectedDevice = _row;
        }

        #endregion

        private eViewModelUser user;
        private ObservableCollection<eViewModelDeviceRow> devices;
        private eViewModelDeviceRow selectedDevice;

        private Action<eViewModelDeviceRow> OnSelectedDeviceChanged;
    }
}
