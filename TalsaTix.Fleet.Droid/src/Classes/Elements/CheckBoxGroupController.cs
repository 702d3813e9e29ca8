/*
 * Keeps a group of check boxes and the map view model's AssetLabelOptions in step. Setting
 * MapViewModel copies the model's selection onto the boxes. A user's change writes the checked set
 * back, and a check that would exceed MaxSelected is undone.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.ViewModels.Maps;

namespace TalsaTix.Fleet.Droid.Classes.Elements
{
    /// <summary>
    /// Ties check boxes to asset label options: they start as the map view model's AssetLabelOptions,
    /// each change is written back there, and a check beyond MaxSelected is undone.
    /// </summary>
    public class CheckBoxGroupController
    {
        private readonly Dictionary<CheckBox, AssetsLabelsOptions> _options = new Dictionary<CheckBox, AssetsLabelsOptions>();
        private MapViewModel _mapViewModel;
        /// <summary>
        /// True while the controller sets boxes itself, so those changes are not written back to
        /// the model.
        /// </summary>
        private bool _updating;

        public int MaxSelected { get; set; } = int.MaxValue;

        public MapViewModel MapViewModel
        {
            get => _mapViewModel;
            set
            {
                _mapViewModel = value;
                var selected = value?.AssetLabelOptions?.ToList() ?? new List<AssetsLabelsOptions>();
                _updating = true;
                foreach (var pair in _options)
                {
                    pair.Key.Checked = selected.Contains(pair.Value);
                }
                _updating = false;
            }
        }

        public void Add(CheckBox checkBox, AssetsLabelsOptions option)
        {
            _options[checkBox] = option;
            // The initial state is set before the handler is attached, so adding a box never
            // writes to the model.
            checkBox.Checked = _mapViewModel?.AssetLabelOptions?.Contains(option) == true;
            checkBox.CheckedChange += OnCheckedChange;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            // The box just changed is already in its new state, so it is counted here.
            var selected = _options.Where(pair => pair.Key.Checked).Select(pair => pair.Value).ToList();
            // With MaxSelected 2 and two boxes checked, checking a third gives a count of 3 > 2,
            // and it is unchecked again; that uncheck re-enters this handler and writes the two
            // remaining options.
            if (e.IsChecked && selected.Count > MaxSelected)
            {
                ((CheckBox)sender).Checked = false;
                return;
            }

            if (_mapViewModel != null)
            {
                _mapViewModel.AssetLabelOptions = selected;
            }
        }
    }
}
