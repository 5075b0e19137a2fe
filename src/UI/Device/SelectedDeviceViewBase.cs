/*
 * Runs a Unity panel for the selected device. Initialize builds its child labels and buttons,
 * LayoutChildren positions them, and ShowEmpty switches between the device details and an empty
 * state with a filter note and a display-all button. The property setters and Show* helpers decide
 * which optional rows (crank length, calibration, trainer, debug gearing) are visible, and the
 * setters set NeedsLayoutChildren so the next layout pass packs the shown rows together. Button
 * clicks go to the SelectedDeviceViewController that Awake attaches. The Set* methods fill in
 * values, and the device-info setters pass straight through to InfoView.
 */
namespace Sydenor.UI.Device
{
	public class SelectedDeviceViewBase : BaseDeviceView
	{
		/// <summary>
		/// Height shared by the name, type and status labels and by each value and unit label.
		/// </summary>
		private const int LabelHeight = 30;

		/// <summary>
		/// Column width used with ValuesCount to work out the gap between value columns in
		/// LayoutChildren.
		/// </summary>
		protected const int ValueLabelWidth = 80;

		/// <summary>
		/// The length of valueLabels and unitLabels, which the loops and the bounds check of
		/// SetValueUnits go by.
		/// </summary>
		public const int ValuesCount = 4;

		/// <summary>
		/// The size of each value and unit label.
		/// </summary>
		private static readonly UnityEngine.Vector2 valueLabelSize = new UnityEngine.Vector2(ValueLabelWidth, LabelHeight);

		protected PeldaRia.UI.UIImageLabel batteryValueLabel;

		protected PeldaRia.UI.UILabel batteryLabel;

		public PeldaRia.UI.UIButton DisconnectButton;

		private PeldaRia.UI.UILabel crankLabel;

		private PeldaRia.UI.UIInputField crankInputField;

		private PeldaRia.UI.UIButton crankButton;

		private Sydenor.UI.Common.UIWaitingIndicatorView crankIndicator;

		private PeldaRia.UI.UILabel calibrationLabel;

		public PeldaRia.UI.UIButton CalibrationButton;

		public PeldaRia.UI.UIButton ChangeTrainerButton;

		private PeldaRia.UI.UILabel emptyLabel;

		private PeldaRia.UI.UILabel filterLabel;

		/// <summary>
		/// Only OnDisplayAllClick sets this, and no member here sets it back to false. After a
		/// click, ShowEmpty keeps filterLabel and DisplayAllButton hidden in every later empty
		/// state.
		/// </summary>
		private bool displayAllClicked;

		public PeldaRia.UI.UIButton DisplayAllButton;

		/// <summary>
		/// Starts false, so the crank and calibration setters show their views unless
		/// ShowEmpty(true) has run.
		/// </summary>
		private bool showEmpty;

		private bool showCrank;

		private bool showCalibration;

		protected HWInfoView InfoView;

		public PeldaRia.UI.UIButton DebugButton;

		private PeldaRia.UI.UILabel debugSupportsGearingLabel;

		private bool showDebugSupportsGearing;

		private bool showDebugButton;

		/// <summary>
		/// Starts true to match the DisplayAllButton.Hidden = true set in Initialize, so Update
		/// raises no change event on its first poll.
		/// </summary>
		private bool displayAllButtonHidden = true;

		private static bool Debug => Sydenor.Backend.Settings.AppConfig.DebugAnyDeviceAdapter;

		protected virtual int TopMargin { get; } = 38;

		protected virtual int VerticalSpace { get; } = 25;

		protected virtual int BottomMargin { get; } = 44;

		protected virtual int SideMargin { get; } = 25;

		public System.Action DisconnectButtonAction { get; set; }

		public SelectedDeviceViewController Controller { get; set; }

		protected readonly UnityEngine.Vector2 ButtonSize = new UnityEngine.Vector2(148f, 44f);

		/// <summary>
		/// Both arrays hold ValuesCount labels that Initialize fills. Until then every element is
		/// null, so Clear, ShowEmpty and SetValueUnits need Initialize to have run.
		/// </summary>
		protected PeldaRia.UI.UILabel[] valueLabels = new PeldaRia.UI.UILabel[ValuesCount];

		protected PeldaRia.UI.UILabel[] unitLabels = new PeldaRia.UI.UILabel[ValuesCount];

		/// <summary>
		/// Raised by Update when DisplayAllButton's Hidden flag changes, and by ShowDebugButton
		/// when DebugButton's Hidden flag changes.
		/// </summary>
		public System.Action DisplayAllButtonVisibilityChanged { get; set; }

		/// <summary>
		/// The setter acts only on a real change. It shows the crank views only while the panel is
		/// not in the empty state, but it stores the flag either way, so ShowEmpty(false) can
		/// restore them later.
		/// </summary>
		public virtual bool ShowCrank
		{
			get
			{
				return showCrank;
			}
			set
			{
				if (value != showCrank)
				{
					showCrank = value;
					ShowCrankLengthViews(!showEmpty && value);
					NeedsLayoutChildren = true;
				}
			}
		}

		public virtual bool ShowCalibration
		{
			get
			{
				return showCalibration;
			}
			set
			{
				if (value != showCalibration)
				{
					showCalibration = value;
					ShowCalibrationViews(!showEmpty && value);
					NeedsLayoutChildren = true;
				}
			}
		}

		/// <summary>
		/// The setter only stores the flag and requests a layout. LayoutChildren then applies the
		/// label's visibility from this flag.
		/// </summary>
		public virtual bool ShowDebugSupportsGearing
		{
			get
			{
				return showDebugSupportsGearing;
			}
			set
			{
				if (value != showDebugSupportsGearing)
				{
					showDebugSupportsGearing = value;
					NeedsLayoutChildren = true;
				}
			}
		}

		/// <summary>
		/// Controller must exist before Initialize runs. Initialize passes
		/// Controller.NavigateToDebugScreen as a method group, which reads Controller at that
		/// moment and throws if it is null.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Controller = base.gameObject.AddComponent<SelectedDeviceViewController>();
		}

		/// <summary>
		/// DisplayAllButton.Hidden can change from several places (ShowEmpty, OnDisplayAllClick, or
		/// outside code through the public field). Polling each frame catches every change and
		/// turns it into a single event.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			bool hidden = DisplayAllButton.Hidden;
			if (displayAllButtonHidden != hidden)
			{
				displayAllButtonHidden = hidden;
				DisplayAllButtonVisibilityChanged?.Invoke();
			}
		}

		/// <summary>
		/// The order of steps matters. Each Show*Views call comes after the controls it toggles are
		/// created, and ShowClassicTrainerViews is called after ChangeTrainerButton exists because
		/// the override touches it.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			SetCornerRadius(16f);
			BackgroundColor = Sydenor.UI.Colors.Yellow;
			nameLabel.Height = LabelHeight;
			nameLabel.FontSize = 25;
			nameLabel.ResizeTextForBestFit = true;
			nameLabel.ResizeTextMaxSize = 25;
			nameLabel.ResizeTextMinSize = 16;
			nameLabel.VerticalOverflow = UnityEngine.VerticalWrapMode.Truncate;
			nameLabel.HorizontalOverflow = UnityEngine.HorizontalWrapMode.Wrap;
			typeLabel.Height = LabelHeight;
			typeLabel.Alignment = UnityEngine.TextAnchor.UpperLeft;
			connectionStatusLabel.Height = LabelHeight;
			batteryLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 19, FontTypeFace.Proportional);
			batteryLabel.name = "batteryLabel";
			batteryLabel.Color = Sydenor.UI.Colors.Black;
			batteryLabel.Alignment = UnityEngine.TextAnchor.MiddleLeft;
			batteryLabel.Text = PeldaRia.Helpers.I18n.Settings.Get("deviceDetailBatteryLabel");
			batteryValueLabel = Sydenor.UI.Factories.ImageLabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
			batteryValueLabel.Size = signalImageView.Size;
			batteryValueLabel.name = "batteryValueLabel";
			batteryValueLabel.BackgroundColor = Sydenor.UI.Colors.Black;
			batteryValueLabel.SetCornerRadius(float.MaxValue);
			batteryValueLabel.Label.Color = Sydenor.UI.Colors.White;
			// The inner text area is a square whose side is BottomMargin, which is 44 unless a
			// subclass overrides it.
			batteryValueLabel.Label.Size = new UnityEngine.Vector2(BottomMargin, BottomMargin);
			batteryValueLabel.Label.Alignment = UnityEngine.TextAnchor.MiddleCenter;
			for (int i = 0; i < ValuesCount; i++)
			{
				valueLabels[i] = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 36, FontTypeFace.Monospaced);
				valueLabels[i].name = $"valueLabels{i}";
				valueLabels[i].Color = Sydenor.UI.Colors.Black;
				valueLabels[i].Alignment = UnityEngine.TextAnchor.MiddleRight;
				valueLabels[i].Size = valueLabelSize;
				unitLabels[i] = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
				unitLabels[i].name = $"unitLabels{i}";
				unitLabels[i].Color = Sydenor.UI.Colors.Black;
				unitLabels[i].Alignment = UnityEngine.TextAnchor.MiddleRight;
				unitLabels[i].Size = valueLabelSize;
			}
			crankLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
			crankLabel.name = "crankLabel";
			crankLabel.Size = new UnityEngine.Vector2(150f, 50f);
			crankLabel.Color = Sydenor.UI.Colors.Black;
			crankLabel.Alignment = UnityEngine.TextAnchor.MiddleLeft;
			crankLabel.Text = PeldaRia.Helpers.I18n.Settings.Get("deviceCrankLengthLabel");
			crankInputField = Sydenor.UI.Factories.InputFieldFactory.Create(base.transform, Sydenor.UI.Factories.InputFieldSize.Plain, UnityEngine.TextAnchor.MiddleCenter);
			crankInputField.name = "crankInputField";
			crankInputField.Size = new UnityEngine.Vector2(81f, ButtonSize.y);
			crankButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack25(base.transform, PeldaRia.Helpers.I18n.Settings.Get("deviceCrankConfirmButton"), null);
			crankButton.name = "crankButton";
			crankButton.Size = ButtonSize;
			// The lambda reads crankInputField.Text when the click happens, so the controller gets
			// whatever the user has typed.
			crankButton.OnClick.AddListener(delegate
			{
				Controller.SetCrankLength(crankInputField.Text);
			});
			// One waiting indicator is shared by the crank read and crank write operations.
			// SetRequestCrankRunning and SetSetCrankRunning move it to their own target before
			// showing or hiding it.
			crankIndicator = PeldaRia.UI.UIRect.Create<Sydenor.UI.Common.UIWaitingIndicatorView>(base.transform, null);
			ShowCrankLengthViews(ShowCrank);
			calibrationLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
			calibrationLabel.name = "calibrationLabel";
			calibrationLabel.Size = new UnityEngine.Vector2(225f, 50f);
			calibrationLabel.Alignment = UnityEngine.TextAnchor.MiddleLeft;
			calibrationLabel.Color = Sydenor.UI.Colors.Black;
			calibrationLabel.Text = PeldaRia.Helpers.I18n.Settings.Get("deviceCalibrationLabel");
			CalibrationButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack25(base.transform, PeldaRia.Helpers.I18n.Settings.Get("deviceCalibrationButton"), null);
			CalibrationButton.name = "CalibrationButton";
			CalibrationButton.Size = ButtonSize;
			CalibrationButton.OnClick.AddListener(delegate
			{
				Controller.NavigateToCalibrationScreen();
			});
			ShowCalibrationViews(ShowCalibration);
			ChangeTrainerButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack25(base.transform, PeldaRia.Helpers.I18n.Settings.Get("changeTrainer"), null);
			ChangeTrainerButton.name = "ChangeTrainerButton";
			ChangeTrainerButton.Size = ButtonSize;
			ChangeTrainerButton.OnClick.AddListener(delegate
			{
				Controller.NavigateToTrainerSelectionScreen();
			});
			ShowClassicTrainerViews(ShowTrainer);
			debugSupportsGearingLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
			debugSupportsGearingLabel.name = "debugSupportsGearingLabel";
			debugSupportsGearingLabel.Alignment = UnityEngine.TextAnchor.MiddleLeft;
			debugSupportsGearingLabel.Color = Sydenor.UI.Colors.Black;
			DisconnectButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack(base.transform, PeldaRia.Helpers.I18n.Settings.Get("deviceDetailDisconnectButton"), null);
			DisconnectButton.name = "DisconnectButton";
			DisconnectButton.Size = ButtonSize;
			DisconnectButton.OnClick.AddListener(OnDisconnectButtonClicked);
			emptyLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 19, FontTypeFace.Proportional);
			emptyLabel.name = "emptyLabel";
			emptyLabel.Color = Sydenor.UI.Colors.Black;
			emptyLabel.Alignment = UnityEngine.TextAnchor.MiddleCenter;
			emptyLabel.Text = PeldaRia.Helpers.I18n.Settings.Get("deviceDetailNotSelectedLabel");
			emptyLabel.Hidden = true;
			filterLabel = Sydenor.UI.Factories.LabelFactory.Create(base.transform, 16, FontTypeFace.Proportional);
			filterLabel.name = "filterLabel";
			filterLabel.Color = Sydenor.UI.Colors.Black;
			filterLabel.Alignment = UnityEngine.TextAnchor.MiddleCenter;
			filterLabel.Hidden = true;
			DisplayAllButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack(base.transform, PeldaRia.Helpers.I18n.Settings.Get("deviceScanDisplayAll"), null);
			DisplayAllButton.name = "DisplayAllButton";
			DisplayAllButton.Size = ButtonSize;
			DisplayAllButton.Hidden = true;
			DisplayAllButton.OnClick.AddListener(OnDisplayAllClick);
			// This button is not hidden here. ShowEmpty and ShowDebugButton set its visibility
			// from Debug, showEmpty and showDebugButton.
			DebugButton = Sydenor.UI.Factories.ButtonFactory.CreateBlack(base.transform, "Test trainer", null);
			DebugButton.name = "DebugButton";
			DebugButton.Size = ButtonSize;
			DebugButton.OnClick.AddListener(Controller.NavigateToDebugScreen);
			// The build configuration picks which info view subclass is created. Both are stored
			// in the same InfoView field.
			if (PeldaRia.BuildConfig.IsLorvavoApp)
			{
				InfoView = PeldaRia.UI.UIRect.Create<Sydenor.UI.Device.Lorvavo.HWInfoViewLorvavo>(base.transform, "HWInfoViewLorvavo");
			}
			else
			{
				InfoView = PeldaRia.UI.UIRect.Create<HWInfoView>(base.transform, "HWInfoView");
			}
			InfoView.RaycastTarget = false;
		}

		protected override void LayoutChildren()
		{
			base.LayoutChildren();
			iconImage.Left = SideMargin;
			iconImage.Top = TopMargin + 5;
			nameLabel.Left = 168f;
			nameLabel.Width = Width - SideMargin - 168f;
			nameLabel.Top = TopMargin;
			typeLabel.Left = 170f;
			typeLabel.Width = Width - SideMargin - 170f;
			typeLabel.Top = nameLabel.Bottom;
			signalImageView.Left = SideMargin;
			connectionStatusLabel.TrimSize();
			connectionStatusLabel.Left = signalImageView.Right + 15f;
			connectionStatusLabel.Top = typeLabel.Bottom + VerticalSpace;
			// Depends on batteryValueLabel.Left, which is assigned further down, so it uses the
			// position left by the previous layout pass.
			connectionStatusLabel.Width = batteryValueLabel.Left - connectionStatusLabel.Left;
			signalImageView.CenterY = connectionStatusLabel.CenterY;
			batteryLabel.TrimSize();
			batteryLabel.Right = Width - SideMargin;
			batteryLabel.Top = connectionStatusLabel.Top;
			batteryValueLabel.Right = batteryLabel.Left - 15f;
			batteryValueLabel.Top = signalImageView.Top;
			// Splits the width left over from the margins and the four columns into three gaps
			// between them. For example, Width 520 with SideMargin 25 gives (520 - 50 - 320) / 3 =
			// 50, so the columns start at 25, 155, 285 and 415, and the last one ends at 495,
			// which is Width minus SideMargin.
			float columnGap = (Width - 2f * SideMargin - ValuesCount * ValueLabelWidth) / 3f;
			for (int i = 0; i < ValuesCount; i++)
			{
				valueLabels[i].Left = SideMargin + i * (columnGap + ValueLabelWidth);
				valueLabels[i].Top = signalImageView.Bottom + VerticalSpace;
				unitLabels[i].Left = valueLabels[i].Left;
				// Each unit label sits centred 10 units below the bottom of its value label, in
				// the same column.
				unitLabels[i].CenterY = valueLabels[i].Bottom + 10f;
			}
			float rowCenterY = valueLabels[0].Bottom;
			// rowCenterY is a running row centre. Each optional row that is shown advances it, so
			// hidden rows leave no gap.
			rowCenterY += 2 * VerticalSpace + 25f;
			if (ShowCrank)
			{
				crankLabel.Left = SideMargin;
				crankLabel.CenterY = rowCenterY;
				crankInputField.CenterX = Width * 0.5f;
				crankInputField.CenterY = rowCenterY;
				crankButton.Right = Width - SideMargin;
				crankButton.CenterY = rowCenterY;
				// With the default VerticalSpace of 25, each shown crank or calibration row moves
				// the next row centre down by 75.
				rowCenterY += VerticalSpace + 50f;
			}
			if (ShowCalibration)
			{
				calibrationLabel.Left = SideMargin;
				calibrationLabel.CenterY = rowCenterY;
				CalibrationButton.Right = Width - SideMargin;
				CalibrationButton.CenterY = rowCenterY;
				rowCenterY += VerticalSpace + 50f;
			}
			if (ShowTrainer)
			{
				classicTrainerLabel.Left = SideMargin;
				// The trainer label and the tire-size label are stacked so that the pair is
				// centred on rowCenterY, level with ChangeTrainerButton.
				classicTrainerLabel.CenterY = rowCenterY - tireSizeLabel.Height / 2f;
				tireSizeLabel.Left = 2 * SideMargin;
				tireSizeLabel.CenterY = rowCenterY + classicTrainerLabel.Height / 2f;
				ChangeTrainerButton.Right = Width - SideMargin;
				ChangeTrainerButton.CenterY = rowCenterY;
				// The trainer row grows with its two labels, so its step depends on their heights,
				// unlike the fixed 50 used by the other rows.
				rowCenterY += VerticalSpace + tireSizeLabel.Height + classicTrainerLabel.Height;
			}
			// Visibility here depends only on ShowDebugSupportsGearing, so each layout pass
			// overrides the Debug and empty-state check that ShowEmpty applied to this label.
			debugSupportsGearingLabel.Hidden = !ShowDebugSupportsGearing;
			if (ShowDebugSupportsGearing)
			{
				debugSupportsGearingLabel.Size = new UnityEngine.Vector2(225f, 50f);
				debugSupportsGearingLabel.Left = SideMargin;
				debugSupportsGearingLabel.CenterY = rowCenterY;
			}
			DisconnectButton.CenterX = Width * 0.5f;
			DisconnectButton.Bottom = Height - BottomMargin;
			// The view is positioned only while it is still a child of this panel. If it has been
			// moved under another parent, its layout is left alone.
			if (InfoView.Parent == base.transform)
			{
				InfoView.Size = new UnityEngine.Vector2(Width - 2f * SideMargin, 125f);
				InfoView.Left = SideMargin;
				InfoView.Bottom = DisconnectButton.Top - 1.5f * VerticalSpace;
			}
			// The empty-state labels are sized even when hidden, and filterLabel is held to
			// emptyLabel's trimmed width.
			emptyLabel.TrimSize(Width - 2f * SideMargin);
			emptyLabel.CenterX = Width * 0.5f;
			filterLabel.TrimSize(emptyLabel.Width);
			filterLabel.CenterX = Width * 0.5f;
			DisplayAllButton.CenterX = filterLabel.CenterX;
			DisplayAllButton.CenterY = Height * 0.8f;
			// The space between the icon bottom and the DisplayAllButton top, minus both labels,
			// is split into three equal gaps. For example, icon bottom 100, button top 400 and
			// label heights 50 and 40 give 70, so emptyLabel spans 170 to 220, filterLabel spans
			// 290 to 330, and 70 remains above the button.
			float emptyStateGap = (DisplayAllButton.Top - iconImage.Bottom - emptyLabel.Height - filterLabel.Height) / 3f;
			emptyLabel.Top = iconImage.Bottom + emptyStateGap;
			filterLabel.Top = emptyLabel.Bottom + emptyStateGap;
			// Pins the debug button to the panel's bottom-right corner, with no margin.
			DebugButton.Right = Width;
			DebugButton.Bottom = Height;
		}

		/// <summary>
		/// Blanks all value and unit labels through the same bounds-checked path, and hides the
		/// battery pair through SetBattery(null).
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			for (int i = 0; i < ValuesCount; i++)
			{
				SetValueUnits(i, null, null);
			}
			SetBattery(null);
			InfoView.Clear();
		}

		/// <summary>
		/// Returns early when the state is unchanged. Otherwise it toggles every detail control
		/// against the empty-state controls. The optional rows reuse their stored Show* flags, so
		/// leaving the empty state brings back exactly the rows that were enabled.
		/// </summary>
		public void ShowEmpty(bool showEmpty = true)
		{
			if (this.showEmpty == showEmpty)
			{
				return;
			}
			this.showEmpty = showEmpty;
			nameLabel.Hidden = showEmpty;
			typeLabel.Hidden = showEmpty;
			// The signal icon stays hidden when there is no SignalStrength, even outside the empty
			// state.
			signalImageView.Hidden = showEmpty || SignalStrength == null;
			connectionStatusLabel.Hidden = showEmpty;
			batteryValueLabel.Hidden = showEmpty;
			batteryLabel.Hidden = showEmpty;
			DisconnectButton.Hidden = showEmpty;
			ShowCrankLengthViews(!showEmpty && ShowCrank);
			ShowCalibrationViews(!showEmpty && ShowCalibration);
			ShowClassicTrainerViews(!showEmpty && ShowTrainer);
			foreach (PeldaRia.UI.UILabel valueLabel in valueLabels)
			{
				valueLabel.Hidden = showEmpty;
			}
			foreach (PeldaRia.UI.UILabel unitLabel in unitLabels)
			{
				unitLabel.Hidden = showEmpty;
			}
			emptyLabel.Hidden = !showEmpty;
			filterLabel.Hidden = !showEmpty || displayAllClicked;
			DisplayAllButton.Hidden = !showEmpty || displayAllClicked;
			// The icon stays visible in both states, and LayoutChildren uses its bottom edge to
			// place the empty-state labels.
			iconImage.Hidden = false;
			debugSupportsGearingLabel.Hidden = !Debug || showEmpty || !ShowDebugSupportsGearing;
			DebugButton.Hidden = !Debug || showEmpty || !showDebugButton;
			InfoView.ShowEmpty(showEmpty);
		}

		protected virtual void ShowCrankLengthViews(bool show)
		{
			crankLabel.Active = show;
			crankInputField.Active = show;
			crankButton.Active = show;
		}

		protected virtual void ShowCalibrationViews(bool show)
		{
			calibrationLabel.Active = show;
			CalibrationButton.Active = show;
		}

		protected override void ShowClassicTrainerViews(bool show)
		{
			base.ShowClassicTrainerViews(show);
			ChangeTrainerButton.Active = show;
		}

		/// <summary>
		/// Rebuilds the filter description from the localized template and the source type's
		/// display name. The label shows only in the empty state before a display-all click.
		/// </summary>
		public override void SetSourceType(DeviceSourceType value)
		{
			base.SetSourceType(value);
			filterLabel.Text = PeldaRia.Helpers.I18n.Settings.Get("deviceScanFilterDescription", value.DisplayName());
		}

		/// <summary>
		/// A non-null array must have at least two elements: element 0 is the value and element 1
		/// is the units. A null array clears both labels.
		/// </summary>
		public void SetValueUnits(int index, string[] valueUnit)
		{
			SetValueUnits(index, (valueUnit != null) ? valueUnit[0] : null, (valueUnit != null) ? valueUnit[1] : null);
		}

		/// <summary>
		/// An out-of-range index is logged and ignored rather than thrown. Null text becomes an
		/// empty label, and units are upper-cased, so "km/h" shows as "KM/H".
		/// </summary>
		public void SetValueUnits(int index, string value, string units)
		{
			if (index < 0 || index >= ValuesCount)
			{
				log.Warn($"Index {index} out of bounds, should be <0;{ValuesCount}), ignoring");
				return;
			}
			valueLabels[index].Text = value ?? "";
			unitLabels[index].Text = units?.ToUpper() ?? "";
		}

		/// <summary>
		/// A null value hides both the caption and the badge. Any other string, even an empty one,
		/// shows both and sets the badge text.
		/// </summary>
		public void SetBattery(string value)
		{
			if (value == null)
			{
				batteryLabel.Hidden = true;
				batteryValueLabel.Hidden = true;
			}
			else
			{
				batteryLabel.Hidden = false;
				batteryValueLabel.Hidden = false;
				batteryValueLabel.Text = value;
			}
		}

		/// <summary>
		/// The "0.#" format with the invariant culture keeps at most one decimal and always uses a
		/// dot: 172.5 gives "172.5", 170 gives "170" and 172.54 gives "172.5".
		/// </summary>
		public void SetCrankLength(double value)
		{
			crankInputField.Text = value.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The indicator moves to the input field first, so a call with false hides the shared
		/// indicator whichever target it was last attached to.
		/// </summary>
		public void SetRequestCrankRunning(bool running)
		{
			crankIndicator.SetTarget(crankInputField);
			if (running)
			{
				crankIndicator.Show(null);
			}
			else
			{
				crankIndicator.Hide();
			}
		}

		/// <summary>
		/// Same as SetRequestCrankRunning, but attached to the confirm button for the write
		/// operation.
		/// </summary>
		public void SetSetCrankRunning(bool running)
		{
			crankIndicator.SetTarget(crankButton);
			if (running)
			{
				crankIndicator.Show(null);
			}
			else
			{
				crankIndicator.Hide();
			}
		}

		/// <summary>
		/// Picks the text by case. Supported with a gear value gives the gear with two decimals,
		/// for example 2.5 shown as "2.50". Supported without a gear gives a plain note, and false
		/// gives the unsupported note whatever gear is passed.
		/// </summary>
		public void SetDebugSupportsGearing(bool supports, double? gear = default(double?))
		{
			if (supports && gear.HasValue)
			{
				debugSupportsGearingLabel.Text = $"Current gear: {gear.Value:0.00}";
			}
			else if (supports)
			{
				debugSupportsGearingLabel.Text = "Supports gearing";
			}
			else
			{
				debugSupportsGearingLabel.Text = "Does not support gearing";
			}
		}

		/// <summary>
		/// Compares the Hidden flag before and after, and raises DisplayAllButtonVisibilityChanged
		/// only when the button actually appears or disappears.
		/// </summary>
		public void ShowDebugButton(bool show)
		{
			bool hidden = DebugButton.Hidden;
			showDebugButton = show;
			DebugButton.Hidden = !Debug || showEmpty || !showDebugButton;
			if (hidden != DebugButton.Hidden)
			{
				DisplayAllButtonVisibilityChanged?.Invoke();
			}
		}

		/// <summary>
		/// Hides the filter note and button right away and records the click, so later ShowEmpty
		/// calls keep them hidden. The controller then loads all sensors.
		/// </summary>
		private void OnDisplayAllClick()
		{
			displayAllClicked = true;
			filterLabel.Hidden = true;
			DisplayAllButton.Hidden = true;
			Controller.DisplayAllSensors();
		}

		private void OnDisconnectButtonClicked()
		{
			DisconnectButtonAction?.Invoke();
		}

		/// <summary>
		/// This setter and the ones after it only forward their value to InfoView, whichever info
		/// view subclass was created.
		/// </summary>
		public void SetManufacturer(string value)
		{
			InfoView.SetManufacturer(value);
		}

		public void SetFwRevision(string value)
		{
			InfoView.SetFwRevision(value);
		}

		public void SetSwRevision(string value)
		{
			InfoView.SetSwRevision(value);
		}

		public void SetHwRevision(string value)
		{
			InfoView.SetHwRevision(value);
		}

		public void SetSerial(string value)
		{
			InfoView.SetSerial(value);
		}

		public void SetModel(string value)
		{
			InfoView.SetModel(value);
		}

		public void SetLocation(string value)
		{
			InfoView.SetLocation(value);
		}
	}
}
