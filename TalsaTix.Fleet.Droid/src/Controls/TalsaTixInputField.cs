/*
 * Compound form field that inflates one layout holding a title bar, an editable text, a read-only
 * text, a spinner and an image, and shows the views that suit the chosen InputType. XML attributes
 * are read into fields first, then the views are found and the filters and keyboard options are
 * applied. The underline's colour doubles as state: focus, blur, enable changes and Validate
 * repaint it, and the error colour on it marks the field as failing validation. Date and time
 * types hand taps on the whole control and its action icon to picker dialogs, whose callbacks
 * write back through Date and raise DateChanged.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using Calrario.MaterialDateTimePicker.Date;
using Calrario.MaterialDateTimePicker.Time;
using MvvmCross;
using MvvmCross.Platforms.Android;




namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// Acts as its own date-set, time-set and focus listener, so picker results and EditText focus
    /// changes come back into this instance.
    /// </summary>
    public class TalsaTixInputField : AndroidX.AppCompat.Widget.LinearLayoutCompat, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener, View.IOnFocusChangeListener
    {
        /// <summary>
        /// Raised by the Date setter only when a non-null value is stored while Type is Date, Time
        /// or TimeOnly.
        /// </summary>
        public event EventHandler<EventArgs> DateChanged;
        /// <summary>
        /// Raised after every edit of the inner EditText, with no payload; read Text for the new
        /// value.
        /// </summary>
        public event EventHandler<EventArgs> TextChanged;
        /// <summary>
        /// Raised on each focus change of the inner EditText, before any underline repaint.
        /// </summary>
        public event EventHandler<FocusChangeEventArgs> FocusChanged;

        /// <summary>
        /// Format for the Date and Time types, in .NET custom format; with this default, day 5 of
        /// month 3 shows as "05/03/" followed by the four-digit year.
        /// </summary>
        private string _dateFormat = "dd/MM/yyyy";
        /// <summary>
        /// Used only for TimeOnly and in 24-hour form, so 9:05 in the evening displays as "21:05".
        /// </summary>
        private readonly string _timeFormat = "HH:mm";
        /// <summary>
        /// Null until it is set or until the Date getter is read, which stores the current time.
        /// </summary>
        private DateTimeOffset? _date;
        private const string DateDialogTag = "Datepickerdialog";
        /// <summary>
        /// True while picker click handlers are attached; one flag covers both date and time
        /// pickers, so a second SetUp call never adds handlers twice.
        /// </summary>
        private bool _datePickerIsRegistered;
        private Color _defaultUnderlineColor;
        private bool _enabled = true;
        private bool _hasUnderline = true;
        private bool _readOnly;
        private bool _selectable;

        #region UI Elements

        private ImageButton _actionIcon;
        private TextView _actionTextLabel;
        private TextView _errorMessageLabel;
        private Color _errorUnderlineColor;
        private RelativeLayout _fieldContainer;
        private bool _fieldIsRequired;
        private Color _focusedUnderlineColor;
        private bool _hasActionIcon;
        private int _maxLength;
        private int _maxDecimalPlaces;
        private int _maxValue;
        private int _minValue;
        private ImageView _requiredFieldAsterisk;
        private MvvmCross.Droid.Support.V7.AppCompat.Widget.MvxAppCompatSpinner _spinner;
        private TextView _prefixText;
        private EditText _editTextView;
        private ImageView _readonlyImageView;
        private ViewSwitcher _viewSwitcher;
        private TextView _readonlyTextView;
        private TextView _titleLabel;
        private LinearLayout _selectableContainer;
        private View _underline;
        private View _underlineLeftTick;
        private View _underlineRightTick;

        #endregion UI Elements

        private InputType _type;
        private ImeAction _keyboardImeAction;
        private InputTypes _keyboardInputType;
        private LinearLayout _titleBar;
        /// <summary>
        /// Read by UpdateErrorView: when true, clearing the error resets the underline to the
        /// default colour.
        /// </summary>
        private bool _hasFocusCommand;

        #region Public Members

        public string DateFormat
        {
            get => _dateFormat;
            set => _dateFormat = value;
        }

        public Color DefaultUnderlineColor
        {
            get => _defaultUnderlineColor;
            set
            {
                _defaultUnderlineColor = value;
                UpdateUnderlineColor();
            }
        }

        /// <summary>
        /// Plain storage: a new value is not shown until Validate runs, for instance on blur or
        /// through an underline colour change.
        /// </summary>
        public string ErrorText { get; set; }

        public Color ErrorUnderlineColor
        {
            get => _errorUnderlineColor;
            set
            {
                _errorUnderlineColor = value;
                UpdateUnderlineColor();
            }
        }

        public void HideTitleBar()
        {
            // Gone removes the title bar's space entirely, unlike the Invisible used for the
            // asterisk and the error label.
            _titleBar.Visibility = ViewStates.Gone;
        }

        public bool FieldIsRequired
        {
            get => _fieldIsRequired;
            set
            {
                _fieldIsRequired = value;
                // Invisible rather than Gone, so the asterisk keeps its space and the title does
                // not shift.
                RequiredFieldAsterisk.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public Color FocusedUnderlineColor
        {
            get => _focusedUnderlineColor;
            set
            {
                _focusedUnderlineColor = value;
                UpdateUnderlineColor();
            }
        }

        public int MaxLength
        {
            get => _maxLength;
            set
            {
                _maxLength = value;
                // Each limit setter rebuilds the filter list; before the views are inflated this
                // does nothing because the EditText is still null.
                SetupInputFilters();
            }
        }

        public int MaxDecimalPlaces
        {
            get => _maxDecimalPlaces;
            set
            {
                _maxDecimalPlaces = value;
                SetupInputFilters();
            }
        }

        public int MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                SetupInputFilters();
            }
        }

        public int MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                SetupInputFilters();
            }
        }

        public ImageView ReadonlyImageView
        {
            get => _readonlyImageView;
            set => _readonlyImageView = value;
        }

        public bool HasActionIcon
        {
            get => _hasActionIcon;
            set => _hasActionIcon = value;
        }

        public bool HasUnderline
        {
            get => _hasUnderline;
            set
            {
                _hasUnderline = value;
                if (_hasUnderline)
                {
                    // A drawable background when underlined, a flat transparent colour otherwise.
                    _fieldContainer.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.talsatix_input_field_background);
                }
                else
                {
                    _fieldContainer.SetBackgroundColor(Color.Transparent);
                }
            }
        }

        /// <summary>
        /// The underline's colour is also read back as state; the getter casts the background to
        /// ColorDrawable, which holds when the background is a plain colour, as the setter leaves
        /// it.
        /// </summary>
        public Color UnderlineColor
        {
            get
            {
                var color = (ColorDrawable)_underline.Background;
                return color.Color;
            }
            set
            {
                _underline.SetBackgroundColor(value);
                _underlineLeftTick.SetBackgroundColor(value);
                _underlineRightTick.SetBackgroundColor(value);
            }
        }

        public int MaxLines
        {
            get => _editTextView.MaxLines;
            set
            {
                // Applied to both child views so the editable and read-only modes wrap the same
                // way.
                _editTextView.SetMaxLines(value);
                _readonlyTextView.SetMaxLines(value);
            }
        }

        public TextUtils.TruncateAt Ellipsize
        {
            get => _editTextView.Ellipsize;
            set
            {
                _editTextView.Ellipsize = value;
                _readonlyTextView.Ellipsize = value;
            }
        }

        public InputType Type
        {
            get => _type;
            set
            {
                _type = value;
                UpdateInputType();
            }
        }

        public ImageButton ActionIcon => _actionIcon;

        public string ActionText
        {
            get => this._actionTextLabel.Text;
            set => this._actionTextLabel.Text = value;
        }

        public TextView ActionTextLabel => this._actionTextLabel;

        public Typeface ActionTextTypeface
        {
            get => this._actionTextLabel.Typeface;
            set => this._actionTextLabel.Typeface = value;
        }

        public TextView ErrorMessageLabel => _errorMessageLabel;

        public string ErrorMessageText
        {
            get => this._errorMessageLabel.Text;
            set => this._errorMessageLabel.Text = value;
        }

        public Typeface MessageTypeface
        {
            get => this._errorMessageLabel.Typeface;
            set => this._errorMessageLabel.Typeface = value;
        }

        public string Placeholder
        {
            get => this._editTextView.Hint;
            set => this._editTextView.Hint = value;
        }

        public ImageView RequiredFieldAsterisk => _requiredFieldAsterisk;

        public MvvmCross.Droid.Support.V7.AppCompat.Widget.MvxAppCompatSpinner Spinner => this._spinner;

        public string Text
        {
            get => this._editTextView.Text;
            set => this._editTextView.Text = value;
        }

        public string PrefixText
        {
            get => this._prefixText.Text;
            set => this._prefixText.Text = value;
        }

        public bool Selectable
        {
            get => _selectable;
            set
            {
                _selectable = value;
                if (_selectable)
                {
                    // Only a true value applies the container background.
                    _selectableContainer.SetBackgroundResource(Resource.Drawable.talsatix_field_container_background);
                }
            }
        }

        public EditText EditTextView => _editTextView;

        public TextView ReadonlyTextView => _readonlyTextView;

        public string ReadonlyTextValue
        {
            get => this._readonlyTextView.Text;
            // Blank or whitespace values fall back to the placeholder, so an empty read-only field
            // shows the same hint as the editable one.
            set => this._readonlyTextView.Text = string.IsNullOrWhiteSpace(value) ? this._editTextView.Hint : value;
        }

        public TextView TitleLabel => _titleLabel;

        public string TitleText
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        public Typeface TitleTypeface
        {
            get => _titleLabel.Typeface;
            set => _titleLabel.Typeface = value;
        }

        public Typeface Typeface
        {
            get => _editTextView.Typeface;
            set => _editTextView.Typeface = value;
        }

        public bool HasFocusCommand
        {
            get => _hasFocusCommand;
            set => _hasFocusCommand = value;
        }

        public void ActionTextColor(Color value)
        {
            _actionTextLabel.SetTextColor(value);
        }

        public DateTimeOffset? Date
        {
            // Reading an unset Date stores the current local time in _date, so later picker
            // dialogs open on that stored value.
            get => _date ??= DateTime.Now;
            set
            {
                _date = value;
                // Date and Time format with DateFormat and TimeOnly with the fixed HH:mm; for any
                // other type, or a null value, the value is stored with no text update and no
                // event.
                if (_date.HasValue && (Type == InputType.Date || Type == InputType.Time))
                {
                    ReadonlyTextView.Text = _date.Value.ToString(_dateFormat);
                    DateChanged?.Invoke(this, EventArgs.Empty);
                }
                else if (_date.HasValue && Type == InputType.TimeOnly)
                {
                    ReadonlyTextView.Text = _date.Value.ToString(_timeFormat);
                    DateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;

                // Action fields keep their views and handlers and only fade to half opacity when
                // disabled.
                if (Type != InputType.Action)
                {
                    _editTextView.Enabled = value;
                    _spinner.Enabled = value;

                    _actionIcon.Enabled = value;
                    // Invisible rather than Gone, so the layout keeps its width while disabled.
                    _actionIcon.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                    ActionTextLabel.Enabled = value;
                    ActionTextLabel.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                    // The asterisk shows only when the field is both required and enabled.
                    RequiredFieldAsterisk.Visibility = FieldIsRequired && value ? ViewStates.Visible : ViewStates.Invisible;
                    // Date, Time and TimeOnly fields attach their picker's click handlers while
                    // enabled and detach them while disabled.
                    if (Type == InputType.Date)
                    {
                        if (value)
                        {
                            SetUpDatePicker();
                        }
                        else
                        {
                            DisableDatePicker();
                        }
                    }
                    else if (Type == InputType.Time || Type == InputType.TimeOnly)
                    {
                        if (value)
                        {
                            SetUpTimePicker();
                        }
                        else
                        {
                            // Detaching clears the shared flag, so enabling the field again
                            // attaches fresh handlers.
                            DisableDatePicker();
                        }
                    }
                }
                else
                {
                    _actionIcon.Alpha = value ? 1 : 0.5f;
                    ReadonlyTextView.Alpha = value ? 1 : 0.5f;
                }

                // Repaints the underline for the new enabled state and re-runs Validate, so a
                // disabled field loses the focus colour but keeps an error colour.
                UpdateUnderlineColor();
            }
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                if (_readOnly)
                {
                    // The second child is the read-only view and the first the editable one, so
                    // setting the same ReadOnly value twice keeps the same child.
                    _viewSwitcher.DisplayedChild = 1;
                }
                else
                {
                    _viewSwitcher.DisplayedChild = 0;
                }
            }
        }

        #endregion Public Members

        /// <summary>
        /// Code-only construction skips InitialiseFields, so the limits stay zero, the field is not
        /// selectable and the keyboard fields keep their enum defaults.
        /// </summary>
        public TalsaTixInputField(Context context)
            : base(context)
        { InitializeViews(); }

        public TalsaTixInputField(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        { }

        public TalsaTixInputField(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // Attributes must be read before InitializeViews, which applies the stored keyboard
            // options to the EditText.
            InitialiseFields(attrs, defStyleAttr);
            InitializeViews();
        }

        public void SetActionIconSource(int resource)
        {
            this._actionIcon.SetImageResource(resource);
        }

        private void InitialiseFields(IAttributeSet attrs, int defStyleAttr)
        {
            // Values missing from the XML fall back to the default style, then to the default
            // passed to each getter.
            TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.TalsaTixInputField, defStyleAttr, Resource.Style.TalsaTixInputFieldStyleDefault);
            try
            {
                // These setters run before the views exist; SetupInputFilters sees a null EditText
                // and does nothing, so the filters are built later in InitializeViews.
                MaxLength = typedArray.GetInteger(Resource.Styleable.TalsaTixInputField_maxLength, 0);
                MaxDecimalPlaces = typedArray.GetInteger(Resource.Styleable.TalsaTixInputField_maxDecimalPlaces, 0);
                MinValue = typedArray.GetInteger(Resource.Styleable.TalsaTixInputField_minValue, 0);
                MaxValue = typedArray.GetInteger(Resource.Styleable.TalsaTixInputField_maxValue, 0);
                // Written to the field rather than through the Selectable setter, since the
                // container that setter uses has not been looked up yet.
                _selectable = typedArray.GetBoolean(Resource.Styleable.TalsaTixInputField_selectable, false);

                // Raw attribute integers are cast directly to the Android enums.
                _keyboardImeAction = (ImeAction)typedArray.GetInt(Resource.Styleable.TalsaTixInputField_keyboardOptions, 0);
                _keyboardInputType = (InputTypes)typedArray.GetInt(Resource.Styleable.TalsaTixInputField_keyboardInputType, (int)InputTypes.ClassText);
            }
            finally
            {
                // The TypedArray is recycled even if a read throws.
                typedArray.Recycle();
            }
        }

        private void InitializeViews()
        {
            // Colours are resolved before inflation so the underline code has values before any
            // setter runs.
            _defaultUnderlineColor = new Color(ContextCompat.GetColor(Context, Resource.Color.talsatix_gray_label));
            _focusedUnderlineColor = new Color(ContextCompat.GetColor(Context, Resource.Color.talsatix_primary));
            _errorUnderlineColor = new Color(ContextCompat.GetColor(Context, Resource.Color.talsatix_red_error));
            // Attaches the layout under this view; every FindViewById below depends on the ids in
            // it.
            Inflate(Context, Resource.Layout.talsatix_input_field, this);

            _prefixText = FindViewById<TextView>(Resource.Id.prefix_label);
            this._editTextView = FindViewById<EditText>(Resource.Id.TalsaTixTextView);
            this._selectableContainer = FindViewById<LinearLayout>(Resource.Id.selectableConatiner);
            // Runs Validate whenever the EditText loses focus.
            _editTextView.FocusChange += (s, e) => { if (!e.HasFocus) { Validate(); } };
            this._viewSwitcher = FindViewById<ViewSwitcher>(Resource.Id.viewSwitcher);
            this._readonlyTextView = FindViewById<TextView>(Resource.Id.readonlyTextView);

            this._readonlyImageView = FindViewById<ImageView>(Resource.Id.readonlyImageView);

            this._spinner = FindViewById<MvvmCross.Droid.Support.V7.AppCompat.Widget.MvxAppCompatSpinner>(Resource.Id.TalsaTixSpinner);
            this._titleLabel = FindViewById<TextView>(Resource.Id.title);
            this._errorMessageLabel = FindViewById<TextView>(Resource.Id.errorMessageLabel);
            this._requiredFieldAsterisk = FindViewById<ImageView>(Resource.Id.requiredFieldAsterisk);
            this._actionTextLabel = FindViewById<TextView>(Resource.Id.ActionText);
            this._actionIcon = FindViewById<ImageButton>(Resource.Id.ActionIcon);
            this._fieldContainer = FindViewById<RelativeLayout>(Resource.Id.fieldContainer);
            this._underline = FindViewById<View>(Resource.Id.underline);
            this._underlineLeftTick = FindViewById<View>(Resource.Id.underline_left_tick);
            this._underlineRightTick = FindViewById<View>(Resource.Id.underline_right_tick);
            // Focus changes also reach OnFocusChange on this instance, which repaints the
            // underline.
            _editTextView.OnFocusChangeListener = this;
            _editTextView.AfterTextChanged += EditTextView_AfterTextChanged;
            this._titleBar = FindViewById<LinearLayout>(Resource.Id.titlebar);

            // Goes through the setter so the asterisk starts hidden.
            FieldIsRequired = false;

            // Builds the filters now that the EditText exists, using the limits read from the
            // attributes.
            SetupInputFilters();
            _editTextView.ImeOptions = _keyboardImeAction;
            _editTextView.InputType = _keyboardInputType;
        }

        public void OnDateSet(DatePickerDialog view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker's month is zero-based, so a picked March arrives as 2 and becomes month
            // 3.
            var date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // Setting Date raises DateChanged for date and time types; the text is then written
            // again with DateFormat for every type.
            Date = date;
            ReadonlyTextView.Text = date.ToString(DateFormat);
        }

        public void ShowDatePicker(object sender, EventArgs args)
        {
            // The dialog is a fragment and needs the fragment manager of the current top activity.
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Reads _date directly, so an unset value opens on the current time without storing
            // it.
            var date = this._date.GetValueOrDefault(DateTimeOffset.Now).DateTime;

            var dpd = new DatePickerDialog();
            // The month is converted back to zero-based for the picker.
            dpd.Initialize(this, date.Year, date.Month - 1, date.Day);
            dpd.SetVersion(DatePickerDialog.Version.Version1);
            dpd.Show(context.FragmentManager, DateDialogTag);
        }

        public void ShowTimePicker(object sender, EventArgs args)
        {
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var date = this._date.GetValueOrDefault(DateTimeOffset.Now).DateTime;

            var tpd = new TimePickerDialog();
            // Opens in 24-hour mode at the stored hour and minute, with seconds set to zero.
            tpd.Initialize(this, date.Hour, date.Minute, 0, true);
            // Uses the same tag as the date dialog.
            tpd.Show(context.FragmentManager, DateDialogTag);
        }

        public void ShowSpinner(object sender, EventArgs args)
        {
            // Forwards the tap to the spinner so it opens its list.
            this.Spinner.PerformClick();
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
            // Listeners are told before the underline logic, including its early return.
            FocusChanged?.Invoke(this, new FocusChangeEventArgs(hasFocus));
            if (_hasUnderline)
            {
                // An error-coloured underline is left as it is, and Validate is not called on this
                // path.
                if (UnderlineColor == _errorUnderlineColor)
                {
                    return;
                }

                if (hasFocus && _enabled)
                {
                    UnderlineColor = _focusedUnderlineColor;
                }
                else
                {
                    UnderlineColor = _defaultUnderlineColor;
                }

                // Losing focus re-runs validation, which may switch the underline to the error
                // colour.
                if (!hasFocus)
                {
                    Validate();
                }
            }
        }

        private void EditTextView_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Validate()
        {
            // Copies ErrorText to the label, then shows or hides the label and sets the underline.
            if (ErrorMessageLabel != null)
            {
                ErrorMessageText = ErrorText;
                UpdateErrorView();
            }
        }

        private void SetupInputFilters()
        {
            if (_editTextView != null)
            {
                // Filters apply in list order: length, then decimal places, then the range.
                var filters = new List<IInputFilter>();
                if (MaxLength > 0)
                {
                    filters.Add(new InputFilterLengthFilter(MaxLength));
                }
                if (MaxDecimalPlaces > 0)
                {
                    filters.Add(new DecimalDigitsInputFilter(MaxDecimalPlaces));
                }
                if (filters.Count > 0)
                {
                    _editTextView.SetFilters(filters.ToArray());
                }

                // Zero on either bound means "no limit", so a single bound such as MinValue 5
                // becomes the range 5 up to int.MaxValue. The range filter is applied with the
                // others.
                if (MinValue != 0 || MaxValue != 0)
                {
                    if (MinValue == 0)
                    {
                        // This assignment goes through the MinValue setter, which enters this
                        // method again with the new bound before the outer call continues.
                        MinValue = int.MinValue;
                    }
                    if (MaxValue == 0)
                    {
                        MaxValue = int.MaxValue;
                    }
                    filters.Add(new CustomRangeInputFilter(MinValue, MaxValue));
                    _editTextView.SetFilters(filters.ToArray());
                }
            }
        }

        private void DisableDatePicker()
        {
            // Lets the EditText take focus again for typed input.
            _editTextView.Focusable = true;
            // The flag is shared by the date and time pickers, so both handlers are detached.
            if (_datePickerIsRegistered)
            {
                this.Click -= ShowDatePicker;
                ActionIcon.Click -= ShowDatePicker;
                this.Click -= ShowTimePicker;
                ActionIcon.Click -= ShowTimePicker;
                _datePickerIsRegistered = false;
            }
        }

        private void SetUpDatePicker()
        {
            // The EditText stops taking focus, since the value comes from the picker.
            _editTextView.Focusable = false;
            if (!_datePickerIsRegistered)
            {
                this.Click += ShowDatePicker;
                ActionIcon.Click += ShowDatePicker;
                _datePickerIsRegistered = true;
            }
        }

        private void SetUpTimePicker()
        {
            _editTextView.Focusable = false;
            if (!_datePickerIsRegistered)
            {
                this.Click += ShowTimePicker;
                ActionIcon.Click += ShowTimePicker;
                _datePickerIsRegistered = true;
            }
        }

        private void UpdateErrorView()
        {
            // Any non-blank ErrorText counts as an error: the label becomes visible and, with an
            // underline, the error colour is applied.
            if (!string.IsNullOrWhiteSpace(ErrorText))
            {
                if (_hasUnderline)
                {
                    UnderlineColor = _errorUnderlineColor;
                }

                _errorMessageLabel.Visibility = ViewStates.Visible;
            }
            else
            {
                // When there is no error text, the underline is reset to the default colour for
                // read-only or focus-command fields, and for any field still showing the error
                // colour. Otherwise it keeps its current colour.
                if (_hasUnderline && EditTextView.HasFocus && _enabled)
                {
                    UnderlineColor = _focusedUnderlineColor;
                }
                else if (_hasUnderline)
                {
                    if (_readOnly || HasFocusCommand || UnderlineColor == _errorUnderlineColor)
                    {
                        UnderlineColor = _defaultUnderlineColor;
                    }
                }

                // Invisible keeps the label's space, so showing an error later does not resize the
                // field.
                _errorMessageLabel.Visibility = ViewStates.Invisible;
            }
        }

        private void UpdateInputType()
        {
            // All three content views start hidden and each case re-shows what it needs, so a type
            // with an empty case body shows none of them.
            _editTextView.Visibility = ViewStates.Gone;
            _spinner.Visibility = ViewStates.Gone;
            _readonlyImageView.Visibility = ViewStates.Gone;

            switch (_type)
            {
                default:
                    break;

                // Text keeps the keyboard input type from the attributes; the other text-entry
                // cases overwrite it.
                case InputType.Text:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    break;

                // Spinner leaves ReadOnly and the picker handlers as they were.
                case InputType.Spinner:
                    Spinner.Visibility = ViewStates.Visible;
                    break;

                // Date, time and action types switch to the read-only child, which shows the
                // formatted value.
                case InputType.Date:
                    ReadOnly = true;
                    SetUpDatePicker();
                    break;

                case InputType.Time:
                case InputType.TimeOnly:
                    ReadOnly = true;
                    SetUpTimePicker();
                    break;

                case InputType.Password:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    _editTextView.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    break;

                case InputType.Email:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    _editTextView.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                    break;

                case InputType.Phone:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    _editTextView.InputType = InputTypes.ClassPhone;
                    break;

                case InputType.Action:
                    ReadOnly = true;
                    break;

                case InputType.Numeric:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    _editTextView.InputType = InputTypes.ClassNumber;
                    break;

                case InputType.Decimal:
                    _editTextView.Visibility = ViewStates.Visible;
                    DisableDatePicker();
                    _editTextView.InputType = InputTypes.ClassNumber;
                    // Accepts digits plus both comma and period, so either decimal separator can
                    // be typed.
                    _editTextView.KeyListener = Android.Text.Method.DigitsKeyListener.GetInstance("0123456789,.");
                    break;

                case InputType.Image:
                    // Hides the whole switcher while keeping its space, then shows the image.
                    _viewSwitcher.Visibility = ViewStates.Invisible;
                    _readonlyImageView.Visibility = ViewStates.Visible;
                    break;

                // Nothing is shown for DateTime, as in the default case.
                case InputType.DateTime:
                    break;
            }
        }

        private void UpdateUnderlineColor()
        {
            if (_hasUnderline)
            {
                // The focus colour is used only when the EditText has focus and the field is
                // enabled; Validate may then replace either colour with the error colour.
                if (EditTextView.HasFocus && _enabled)
                {
                    UnderlineColor = _focusedUnderlineColor;
                }
                else
                {
                    UnderlineColor = _defaultUnderlineColor;
                }

                Validate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the AfterTextChanged handler is removed here, and only during managed disposal.
            if (disposing && _editTextView != null)
            {
                _editTextView.AfterTextChanged -= EditTextView_AfterTextChanged;
            }

            base.Dispose(disposing);
        }

        public void OnTimeSet(TimePickerDialog view, int hourOfDay, int minute, int second)
        {
            // Only the time matters: the value is placed on day one of year one with zero offset,
            // so its date part carries nothing, and the picker's seconds are dropped.
            Date = new DateTimeOffset(1, 1, 1, hourOfDay, minute, 0, TimeSpan.Zero);
        }

        /// <summary>
        /// UpdateInputType has a case for each value; the DateTime case leaves all content views
        /// hidden.
        /// </summary>
        public enum InputType
        {
            Text,
            Password,
            Email,
            Phone,
            Spinner,
            Date,
            DateTime,
            Time,
            TimeOnly,
            Action,
            Numeric,
            Decimal,
            Image
        }
    }
}
