/*
 * Wraps one user device as a selectable row in a device list. Its command does not flip IsSelected
 * itself. It passes the row to a callback set by the owner, and the owner decides whether the
 * selection changes and then sets IsSelected.
 */
using System;
using System.Windows.Input;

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
    class eViewModelDeviceRow
        : eViewModelBase
    {
        private eViewModelUserDevice device;
        private bool isSelected;

        private ICommand changeIsSelected;


        #region Binding

        public eViewModelUserDevice Device
        {
            get => device;
            set
            {
                if (value != device)
                {
                    device = value;
                    OnPropertyChanged(nameof(Device));
                }
            }
        }
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Created on first access and cached, so every binding that reads this property gets the
        /// same command instance.
        /// </summary>
        public ICommand ChangeIsSelected => changeIsSelected ?? (changeIsSelected = new eDelegateCommand(OnChangeIsSelectedExecuted));

        #endregion

        #region Delegates

        private void OnChangeIsSelectedExecuted()
        {
            // With no callback assigned, running the command does nothing.
            IsSelectedInvertedAction?.Invoke(this);
        }

        #endregion

        #region Callbacks

        internal Action<eViewModelDeviceRow> IsSelectedInvertedAction { get; set; }

        #endregion
    }
}
