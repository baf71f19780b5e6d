/*
 * Builds a small pop-up that lists the lighting effects on one key shape, in two lists: automatic
 * effects and on-key-press effects. SetupDetailIndicator walks the shape's enabled effect groups
 * in host index order. Each Populate method turns one group into a LayerEffect, which pairs a
 * localized name with a preview brush, and appends a row to the matching panel through the
 * SPAutomatic or SPKeyPress getter; the getter inserts the panel's header on first use. Four
 * counters, shared by these methods, cap each panel at four rows and record how many effects were
 * skipped, so that setup can swap the last row for a "more effects" line. The pop-up is then
 * positioned by AdjustPosition, shown and faded in, while CleanupDetailIndicator empties both
 * panels and hides it; setup resets only the counters, not the panels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.Wpf.Localization;
using RzLayerTypes = Ixtelin.ChromaCoreManager.Common.RzLayerTypes;
using RzTriggerTypes = Ixtelin.ChromaCoreManager.Common.RzTriggerTypes;
using RzPatternItem = Ixtelin.ChromaCoreManager.Common.RzPatternItem;
using RzConverter = Ixtelin.ChromaCoreManager.Common.RzConverter;

namespace AdvancedChromaConfigurator.UserControls.PopupControls
{
    /// <summary>
    ///     Represents a rzHud detail indicator pop-up control.
    /// </summary>
    public partial class RzDetailIndicatorPopupControl
    {
        /// <summary>
        /// Fixed height, in device-independent units, of every effect row and of the "more effects"
        /// row; it is set once in the constructor and shared by all row builders.
        /// </summary>
        private readonly int _stackPanelUnitHeight;
        /// <summary>
        /// Total key press effects seen during the current setup, counted whether or not a row was
        /// shown for them.
        /// </summary>
        private int _groupKeyPressItemsCount;
        /// <summary>
        /// Total automatic effects seen during the current setup, counted whether or not a row was
        /// shown for them.
        /// </summary>
        private int _groupAutomaticItemsCount;
        /// <summary>
        /// Key press rows actually attached to the panel, never more than four; the gap between
        /// this and the total decides whether the overflow line appears.
        /// </summary>
        private int _groupKeyPressAddedCount;
        /// <summary>
        /// Automatic rows actually attached to the panel, never more than four; the gap between
        /// this and the total decides whether the overflow line appears.
        /// </summary>
        private int _groupAutomaticAddedCount;

        /// <summary>
        /// Static, so one value is shared by every instance. It supplies the preset pattern list
        /// for Ripple, Wave and Starlight previews, and the window that AdjustPosition translates
        /// into, so it must be set before either of those runs.
        /// </summary>
        public static IRzWindowHost RzWindowHost;
        /// <summary>
        /// Element whose coordinate space ReferencePoint is expressed in; while it is null,
        /// AdjustPosition leaves the pop-up's margin as it is.
        /// </summary>
        public System.Windows.FrameworkElement Referencecontrol;
        /// <summary>
        /// Anchor point, relative to Referencecontrol, that the pop-up is placed against.
        /// </summary>
        public System.Windows.Point ReferencePoint;

        private enum LayerEffectType
        {
            None,
            Ripple,
            Static
        }

        /// <summary>
        ///     Structure for LayerEffect.
        /// </summary>
        public struct LayerEffect
        {
            /// <summary>
            /// Localized effect name shown as the row's text.
            /// </summary>
            internal System.String LayerEffectType;
            /// <summary>
            /// Brush painted into the row's colored indicator: a solid color, a two-stop gradient,
            /// or a VisualBrush over a canvas resource, depending on the effect.
            /// </summary>
            internal System.Windows.Media.Brush RectBrush;
        }

        /// <summary>
        ///     Initializes a new instance of the detail indicator pop-up control.
        /// </summary>
        public RzDetailIndicatorPopupControl()
        {
            // The named parts spKeyPress, spAutomatic, LayoutRect and the canvas exist only after
            // InitializeComponent, so it has to run before anything touches them.
            InitializeComponent();
            this.Background = Brushes.Transparent;

            // Both lists start empty so that the first access through SPKeyPress or SPAutomatic
            // adds its header; LayoutRect starts collapsed and takes no space until both lists
            // have content.
            this.spKeyPress.Children.Clear();
            this.spAutomatic.Children.Clear();
            this.LayoutRect.Visibility = Visibility.Collapsed;

            // Every effect row and the overflow line use this height, so the lists keep a uniform
            // row pitch.
            _stackPanelUnitHeight = 20;
        }

        /// <summary>
        ///     The automatic effects panel, with its header added when empty.
        /// </summary>
        private System.Windows.Controls.StackPanel SPAutomatic
        {
            get
            {
                // When the key press list already has children, LayoutRect moves from Collapsed to
                // Hidden: still invisible, but now holding its layout space as a gap between the
                // two lists. The check runs on every access, not only the first.
                if (this.spKeyPress.Children.Count > 0)
                    this.LayoutRect.Visibility = Visibility.Hidden;

                // The header is added lazily, so a list with no effects never shows one. It always
                // sits at child 0, which the overflow step in SetupDetailIndicator relies on when
                // it counts row indexes.
                if (this.spAutomatic.Children.Count == 0)
                {
                    var header = new System.Windows.Controls.TextBlock();
                    header.Text = LocalizationManager.GetString("AUTOMATIC_EFFECTS", "", "TOUPPER");
                    header.TextWrapping = TextWrapping.Wrap;
                    header.FontSize = 16;
                    header.Foreground = new SolidColorBrush(Colors.White);
                    // The font comes from a pack URI into the application's embedded resources;
                    // the part after # names the font family inside that folder.
                    header.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");
                    this.spAutomatic.Children.Add(header);
                }

                return this.spAutomatic;
            }
        }

        /// <summary>
        ///     The key press effects panel, with its header added when empty.
        /// </summary>
        private System.Windows.Controls.StackPanel SPKeyPress
        {
            get
            {
                // This is the same layout rule as in SPAutomatic, seen from the key press side:
                // once automatic children exist, LayoutRect turns Hidden so that it reserves space
                // between the two lists.
                if (this.spAutomatic.Children.Count > 0)
                    this.LayoutRect.Visibility = Visibility.Hidden;

                // The header goes in as child 0 on first access, so after four effect rows have
                // been added, index 4 is the fourth row.
                if (this.spKeyPress.Children.Count == 0)
                {
                    var header = new System.Windows.Controls.TextBlock();
                    header.Text = LocalizationManager.GetString("ON_KEY_PRESS", "", "TOUPPER");
                    header.TextWrapping = TextWrapping.Wrap;
                    header.FontSize = 16;
                    header.Foreground = new SolidColorBrush(Colors.White);
                    header.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");
                    this.spKeyPress.Children.Add(header);
                }

                return this.spKeyPress;
            }
        }


        #region Display and Cleanup


        /// <summary>
        ///     Clean up detail indicator.
        /// </summary>
        public void CleanupDetailIndicator()
        {
            // Remove effect preview
            this.spKeyPress.Children.Clear();
            // Clearing also removes the headers, so the next setup re-creates them through the
            // getters; collapsing LayoutRect gives back the gap it reserved.
            this.spAutomatic.Children.Clear();
            this.LayoutRect.Visibility = Visibility.Collapsed;

            // Stop fading storyboard
            var fadeStoryboard = (System.Windows.Media.Animation.Storyboard) Resources["FadeIn"];
            // The storyboard is looked up by key in the control's resources and stopped, so a fade
            // that is still running does not keep animating the pop-up while it is being hidden.
            fadeStoryboard.Stop();

            // Hide the control
            this.RzDetailIndicatorCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        ///     Show the detail indicator.
        /// </summary>
        /// <param name="shape">The shape to get properties.</param>
        public void SetupDetailIndicator(RzShape shape)
        {
            // Reset Count
            _groupAutomaticItemsCount = _groupAutomaticAddedCount = 0;
            // Only the counters are reset here. The panels are emptied by CleanupDetailIndicator,
            // so rows from an earlier call stay in place unless it has run first.
            _groupKeyPressItemsCount = _groupKeyPressAddedCount = 0;

            // Get associated group effect
            var effectBrushes = from o in shape.KeyInfo.AssociatedGroups
                                orderby o.Host.Index
                                select o;

            // ToList materializes the ordered query once. Ordering by host index decides which
            // four effects per list get rows when there are more; for example, groups on hosts
            // with index 3, 1 and 2 are handled as 1, 2, 3.
            foreach (var effect in effectBrushes.ToList())
            {
                // A group whose host layer is disabled adds neither a row nor a count, so it is
                // also left out of the "more effects" number.
                if (!effect.Host.IsEnabled)
                    continue;

                // Each layer type goes to its own Populate method, which chooses the target list
                // either from the effect's trigger or from the type itself. Ripple and Wave are
                // listed even when the shape's effect flag is off; every other handled type
                // requires shape.IsEffectEnabled.
                switch (effect.LayerType)
                {
                    // A group with no layer type is skipped without being counted.
                    case RzLayerTypes.None:
                        continue;

                    case RzLayerTypes.Breathing:
                        // Inside the switch, continue moves on to the next group, so this effect
                        // adds no row and no count.
                        if (!shape.IsEffectEnabled)
                            continue;

                        PopulateBreathingGroup(effect);
                        break;

                    case RzLayerTypes.Fire:
                        if (!shape.IsEffectEnabled)
                            continue;

                        PopulateFireGroup(effect);
                        break;

                    case RzLayerTypes.Reactive:
                        if (!shape.IsEffectEnabled)
                            continue;

                        // Reactive rows always go to the key press list.
                        PopulateReactiveGroup(effect);
                        break;

                    case RzLayerTypes.Ripple:
                        // There is no IsEffectEnabled check here, so a ripple is listed whenever
                        // its host is enabled.
                        PopulateRippleGroup(effect);
                        break;

                    case RzLayerTypes.SpectrumCycling:
                        if (!shape.IsEffectEnabled)
                            continue;

                        // Spectrum cycling rows always go to the automatic list.
                        PopulateSpectrumCyclingGroup(effect);
                        break;

                    case RzLayerTypes.Starlight:
                        if (!shape.IsEffectEnabled)
                            continue;

                        // Starlight rows always go to the automatic list.
                        PopulateStarlightGroup(effect);
                        break;

                    case RzLayerTypes.Static:
                        if (!shape.IsEffectEnabled)
                            continue;

                        // Static rows always go to the automatic list, through PopupGroup.
                        PopulateStaticGroup(effect);
                        break;

                    case RzLayerTypes.Wave:
                        // Like Ripple, Wave is listed without regard to shape.IsEffectEnabled.
                        PopulateWaveGroup(effect);
                        break;
                }
            }

            //If there are more effects that are process but not displayed.
            if (_groupAutomaticItemsCount - _groupAutomaticAddedCount > 0)
            {
                // Remove the displayed item
                this.SPAutomatic.Children.RemoveAt(4);

                // Set the current last item to '...' and display the count
                var etcItem = new System.Windows.Controls.TextBlock();
                // The total can exceed the added count only once four rows are in place, so the
                // panel holds the header at 0 and rows at 1 to 4; RemoveAt(4) drops the fourth
                // row, and the +1 counts it back among the hidden ones. Example: 7 automatic
                // effects with 4 added gives 7 - 4 + 1 = 4 more, shown under three visible rows.
                etcItem.Text = string.Format(". . . " + LocalizationManager.GetString("MORE_EFFECTS") + " ({0})", _groupAutomaticItemsCount - _groupAutomaticAddedCount + 1);
                etcItem.TextWrapping = TextWrapping.Wrap;
                // 13.333 is 10 points at WPF's 96 units per inch, the same size every effect row
                // uses.
                etcItem.FontSize = 13.333;
                etcItem.HorizontalAlignment = HorizontalAlignment.Left;
                etcItem.VerticalAlignment = VerticalAlignment.Center;
                etcItem.Foreground = new SolidColorBrush(Colors.White);
                etcItem.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                // Create a Stackpanel
                var moreCount = new System.Windows.Controls.StackPanel();
                // The overflow line is wrapped in a row panel with the same height and top margin
                // as an effect row, so it lines up with the rows above it.
                moreCount.Height = _stackPanelUnitHeight;
                moreCount.Orientation = System.Windows.Controls.Orientation.Horizontal;
                moreCount.Margin = new Thickness(0, 10, 0, 0);
                moreCount.Children.Add(etcItem);

                // Show icons on the UI
                this.SPAutomatic.Children.Add(moreCount);
            }

            //If there are more effects that are process but not displayed.
            if (_groupKeyPressItemsCount - _groupKeyPressAddedCount > 0)
            {
                // Remove the displayed item
                this.SPKeyPress.Children.RemoveAt(4);

                // Set the current last item to '...' and display the count
                var etcItem = new System.Windows.Controls.TextBlock();
                // Same overflow rule for the key press list. Example: 5 key press effects with 4
                // added gives 5 - 4 + 1 = 2, because the fourth row was replaced by this line.
                etcItem.Text = string.Format(". . . " + LocalizationManager.GetString("MORE_EFFECTS") + " ({0})", _groupKeyPressItemsCount - _groupKeyPressAddedCount + 1);
                etcItem.TextWrapping = TextWrapping.Wrap;
                etcItem.FontSize = 13.333;
                etcItem.HorizontalAlignment = HorizontalAlignment.Left;
                etcItem.VerticalAlignment = VerticalAlignment.Center;
                etcItem.Foreground = new SolidColorBrush(Colors.White);
                etcItem.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                // Create a Stackpanel
                var moreCount = new System.Windows.Controls.StackPanel();
                // Same height and spacing as an effect row, keeping the overflow line aligned with
                // the three rows left above it.
                moreCount.Height = _stackPanelUnitHeight;
                moreCount.Orientation = System.Windows.Controls.Orientation.Horizontal;
                moreCount.Margin = new Thickness(0, 10, 0, 0);
                moreCount.Children.Add(etcItem);

                // Show icons on the UI
                this.SPKeyPress.Children.Add(moreCount);
            }

            // Hide if nothing is added.
            if (_groupAutomaticAddedCount + _groupKeyPressAddedCount == 0)
            {
                // Nothing was added to either panel, so the pop-up stays hidden; positioning and
                // the fade-in are skipped.
                this.RzDetailIndicatorCanvas.Visibility = Visibility.Hidden;
                return;
            }

            // Adjust Size
            this.AdjustPosition();

            // Show the control
            this.RzDetailIndicatorCanvas.Visibility = Visibility.Visible;

            // Play fading storyboard
            var fadeStoryboard = (System.Windows.Media.Animation.Storyboard) Resources["FadeIn"];
            // The FadeIn storyboard plays only when at least one row was added;
            // CleanupDetailIndicator stops this same resource.
            fadeStoryboard.Begin();
        }

        #endregion


        #region Group Population

        /// <summary>
        ///     Populate breathing effect group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateBreathingGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be a breathing properties object; the as cast returns null for any
            // other type, and the member access below would then throw.
            var breathProperty = Effect as RzLayerEffectBreathingProperties;

            // Check if it's random
            var bIsRandom = false;
            // A random breathing effect gets the canvas-based preview instead of the two-color
            // gradient.
            if (breathProperty.IsRandom.Value)
                bIsRandom = true;

            // Both colors are converted to WPF colors before the preview is built; when bIsRandom
            // is true they are passed along but the brush does not use them.
            var rect = GetBreathingLayerEffect(RzUiHelper.ToColor(breathProperty.Color1), RzUiHelper.ToColor(breathProperty.Color2), bIsRandom);

            // Only the Auto and Keypress triggers produce a row: Auto goes to the automatic list,
            // Keypress to the key press list, and any other value leaves both lists and all
            // counters unchanged.
            switch (breathProperty.Start)
            {
                // OnKeyPress Items
                case RzTriggerTypes.Auto:
                    {
                        // Create a TextBlock
                        var typeName = new System.Windows.Controls.TextBlock();
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        var indicatorItem = new RzColorRichIndicator();
                        // Each row is the colored indicator showing the effect's brush, followed
                        // by its name, with 5 units of space between them.
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        var layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupAutomaticAddedCount < 4)
                        {
                            // The row is built even when the list is full, but it is attached only
                            // while fewer than four rows exist; the total below is counted either
                            // way, which feeds the overflow line.
                            this.SPAutomatic.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupAutomaticAddedCount++;
                        }

                        // Increment total item count
                        _groupAutomaticItemsCount++;

                        break;
                    }

                // OnKeyDown Items
                case RzTriggerTypes.Keypress:
                    {
                        // Create a TextBlock
                        System.Windows.Controls.TextBlock typeName = new System.Windows.Controls.TextBlock();
                        // The key press branch builds the same row layout as the automatic branch;
                        // only the target list and its counters differ.
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        RzColorRichIndicator indicatorItem = new RzColorRichIndicator();
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        System.Windows.Controls.StackPanel layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupKeyPressAddedCount < 4)
                        {
                            // The key press list keeps its own cap of four, independent of the
                            // automatic list.
                            this.SPKeyPress.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupKeyPressAddedCount++;
                        }

                        // Increment total item count
                        _groupKeyPressItemsCount++;

                        break;
                    }
            }
        }

        /// <summary>
        ///     Populate ripple effect group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateRippleGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be ripple properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectRippleProperties;

            LayerEffect rect;
            // Check if it's custom pattern, apply brush based on pattern
            if (RzUiHelper.IsCustomPatternId(layerProperty.PatternId))
            {
                // A custom pattern id builds the gradient from the effect's own pattern item.
                rect = GetRippleLayerEffect(layerProperty.CustomPattern);
            }
                // Otherwise use preset brush
            else
            {
                // Preset ids are resolved against the shared host's preset list, so RzWindowHost
                // and its manager must be set by now. The label is the localized Ripple name, the
                // same one GetRippleLayerEffect uses.
                rect = GetLayerEffect(RzUiHelper.ToGradient(RzWindowHost.TheManager.PresetPatterns, layerProperty.PatternId), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Ripple)));
            }

            // The trigger picks the list as for breathing: Auto goes to the automatic list,
            // Keypress to the key press list, and any other value adds nothing.
            switch (layerProperty.Start)
            {
                // OnKeyPress Items
                case RzTriggerTypes.Auto:
                    {
                        // Create a TextBlock
                        var typeName = new System.Windows.Controls.TextBlock();
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        var indicatorItem = new RzColorRichIndicator();
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        var layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupAutomaticAddedCount < 4)
                        {
                            // At most four rows are shown; a fifth or later effect still raises
                            // the total that feeds the overflow line.
                            this.SPAutomatic.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupAutomaticAddedCount++;
                        }

                        // Increment total item count
                        _groupAutomaticItemsCount++;

                        break;
                    }

                // OnKeyDown Items
                case RzTriggerTypes.Keypress:
                    {
                        // Create a TextBlock
                        System.Windows.Controls.TextBlock typeName = new System.Windows.Controls.TextBlock();
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        RzColorRichIndicator indicatorItem = new RzColorRichIndicator();
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        System.Windows.Controls.StackPanel layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupKeyPressAddedCount < 4)
                        {
                            // Same cap of four for key press rows, counted separately from the
                            // automatic list.
                            this.SPKeyPress.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupKeyPressAddedCount++;
                        }

                        // Increment total item count
                        _groupKeyPressItemsCount++;

                        break;
                    }
            }
        }

        /// <summary>
        ///     Populate wave effect group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateWaveGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be wave properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectWaveProperties;

            LayerEffect rect;
            // Check if it's custom pattern, apply brush based on pattern
            if (RzUiHelper.IsCustomPatternId(layerProperty.PatternId))
            {
                // A custom pattern id builds the gradient from the effect's own pattern item,
                // labeled with the localized Wave name.
                rect = GetWaveLayerEffect(layerProperty.CustomPattern);
            }
                // Otherwise use preset brush
            else
            {
                // Preset ids are resolved against the shared host's preset list; the label matches
                // the one from GetWaveLayerEffect.
                rect = GetLayerEffect(RzUiHelper.ToGradient(RzWindowHost.TheManager.PresetPatterns, layerProperty.PatternId), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Wave)));
            }

            // Same trigger split as ripple: Auto goes to the automatic list, Keypress to the key
            // press list, anything else adds nothing.
            switch (layerProperty.Start)
            {
                // OnKeyPress Items
                case RzTriggerTypes.Auto:
                    {
                        // Create a TextBlock
                        var typeName = new System.Windows.Controls.TextBlock();
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        var indicatorItem = new RzColorRichIndicator();
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        var layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupAutomaticAddedCount < 4)
                        {
                            // Attached only while fewer than four automatic rows exist; the total
                            // is raised regardless.
                            this.SPAutomatic.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupAutomaticAddedCount++;
                        }

                        // Increment total item count
                        _groupAutomaticItemsCount++;

                        break;
                    }

                // OnKeyDown Items
                case RzTriggerTypes.Keypress:
                    {
                        // Create a TextBlock
                        System.Windows.Controls.TextBlock typeName = new System.Windows.Controls.TextBlock();
                        typeName.Text = rect.LayerEffectType;
                        typeName.TextWrapping = TextWrapping.Wrap;
                        typeName.FontSize = 13.333;
                        typeName.HorizontalAlignment = HorizontalAlignment.Left;
                        typeName.VerticalAlignment = VerticalAlignment.Center;
                        typeName.Foreground = new SolidColorBrush(Colors.White);
                        typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

                        // Create a Colored Rectangle
                        RzColorRichIndicator indicatorItem = new RzColorRichIndicator();
                        indicatorItem.RectBrush = rect.RectBrush;
                        indicatorItem.Margin = new Thickness(0, 0, 5, 0);

                        // Create a Stackpanel
                        System.Windows.Controls.StackPanel layerInfo = new System.Windows.Controls.StackPanel();
                        layerInfo.Height = _stackPanelUnitHeight;
                        layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        layerInfo.Margin = new Thickness(0, 10, 0, 0);
                        layerInfo.Children.Add(indicatorItem);
                        layerInfo.Children.Add(typeName);

                        // Show icons on the UI
                        if (_groupKeyPressAddedCount < 4)
                        {
                            // Attached only while fewer than four key press rows exist; the total
                            // is raised regardless.
                            this.SPKeyPress.Children.Add(layerInfo);

                            // Increment "Added" item count
                            _groupKeyPressAddedCount++;
                        }

                        // Increment total item count
                        _groupKeyPressItemsCount++;

                        break;
                    }
            }
        }

        /// <summary>
        ///     Populate spectrum cycling group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateSpectrumCyclingGroup(RzLayerEffectProperties Effect)
        {
            // The preview does not depend on the effect's settings, so every spectrum cycling
            // group shows the same canvas brush and always goes to the automatic list.
            var rect = GetSpectrumCyclingEffect();

            // Create a TextBlock
            var typeName = new System.Windows.Controls.TextBlock();
            typeName.Text = rect.LayerEffectType;
            typeName.TextWrapping = TextWrapping.Wrap;
            typeName.FontSize = 13.333;
            typeName.HorizontalAlignment = HorizontalAlignment.Left;
            typeName.VerticalAlignment = VerticalAlignment.Center;
            typeName.Foreground = new SolidColorBrush(Colors.White);
            typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            // Create a Colored Rectangle
            var indicatorItem = new RzColorRichIndicator();
            indicatorItem.RectBrush = rect.RectBrush;
            indicatorItem.Margin = new Thickness(0, 0, 5, 0);

            // Create a Stackpanel
            var layerInfo = new System.Windows.Controls.StackPanel();
            layerInfo.Height = _stackPanelUnitHeight;
            layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
            layerInfo.Margin = new Thickness(0, 10, 0, 0);
            layerInfo.Children.Add(indicatorItem);
            layerInfo.Children.Add(typeName);

            // Show icons on the UI
            if (this._groupAutomaticAddedCount < 4)
            {
                // Under the shared cap of four automatic rows; later effects only raise the total.
                this.SPAutomatic.Children.Add(layerInfo);

                // Increment "Added" item count
                this._groupAutomaticAddedCount++;
            }

            // Increment total item count
            this._groupAutomaticItemsCount++;
        }

        /// <summary>
        ///     Populate starlight group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateStarlightGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be starlight properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectStarlightProperties;

            LayerEffect rect;
            // Check if it's custom pattern, apply brush based on pattern
            if (RzUiHelper.IsCustomPatternId(layerProperty.PatternId))
            {
                // A custom pattern id goes straight to GetLayerEffect with a gradient built from
                // the pattern item; preset ids below are resolved against the host's list.
                rect = GetLayerEffect(RzUiHelper.ToGradient(layerProperty.CustomPattern), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Starlight)));
            }
                // Otherwise use preset brush
            else
            {
                rect = GetLayerEffect(RzUiHelper.ToGradient(RzWindowHost.TheManager.PresetPatterns, layerProperty.PatternId), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Starlight)));
            }


            // Create a TextBlock
            var typeName = new System.Windows.Controls.TextBlock();
            // Starlight is not split by trigger: its row always goes to the automatic list.
            typeName.Text = rect.LayerEffectType;
            typeName.TextWrapping = TextWrapping.Wrap;
            typeName.FontSize = 13.333;
            typeName.HorizontalAlignment = HorizontalAlignment.Left;
            typeName.VerticalAlignment = VerticalAlignment.Center;
            typeName.Foreground = new SolidColorBrush(Colors.White);
            typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            // Create a Colored Rectangle
            var indicatorItem = new RzColorRichIndicator();
            indicatorItem.RectBrush = rect.RectBrush;
            indicatorItem.Margin = new Thickness(0, 0, 5, 0);

            // Create a Stackpanel
            var layerInfo = new System.Windows.Controls.StackPanel();
            layerInfo.Height = _stackPanelUnitHeight;
            layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
            layerInfo.Margin = new Thickness(0, 10, 0, 0);
            layerInfo.Children.Add(indicatorItem);
            layerInfo.Children.Add(typeName);

            // Show icons on the UI
            if (_groupAutomaticAddedCount < 4)
            {
                // Under the shared cap of four automatic rows; later effects only raise the total.
                this.SPAutomatic.Children.Add(layerInfo);

                // Increment "Added" item count
                _groupAutomaticAddedCount++;
            }

            // Increment total item count
            _groupAutomaticItemsCount++;
        }

        /// <summary>
        ///     Popup the populated group.
        /// </summary>
        /// <param name="rect">The gradient brush for the layer representation.</param>
        private void PopupGroup(LayerEffect rect)
        {
            // Create a TextBlock
            var typeName = new System.Windows.Controls.TextBlock();
            // This is the shared row builder for fire and static. It builds the same
            // indicator-plus-name row and adds it to the automatic list under the cap of four.
            typeName.Text = rect.LayerEffectType;
            typeName.TextWrapping = TextWrapping.Wrap;
            typeName.FontSize = 13.333;
            typeName.HorizontalAlignment = HorizontalAlignment.Left;
            typeName.VerticalAlignment = VerticalAlignment.Center;
            typeName.Foreground = new SolidColorBrush(Colors.White);
            typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            // Create a Colored Rectangle
            var indicatorItem = new RzColorRichIndicator();
            indicatorItem.RectBrush = rect.RectBrush;
            indicatorItem.Margin = new Thickness(0, 0, 5, 0);

            // Create a Stackpanel
            var layerInfo = new System.Windows.Controls.StackPanel();
            layerInfo.Height = _stackPanelUnitHeight;
            layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
            layerInfo.Margin = new Thickness(0, 10, 0, 0);
            layerInfo.Children.Add(indicatorItem);
            layerInfo.Children.Add(typeName);

            // Show icons on the UI
            if (_groupAutomaticAddedCount < 4)
            {
                // Same cap of four on the automatic list, with the total counted for the overflow
                // line.
                this.SPAutomatic.Children.Add(layerInfo);

                // Increment "Added" item count
                _groupAutomaticAddedCount++;
            }

            // Increment total item count
            _groupAutomaticItemsCount++;
        }

        /// <summary>
        ///     Populate fire group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateFireGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be fire properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectFireProperties;
            // Fire previews as a two-color gradient from Color1 to Color2 and is always listed as
            // automatic through PopupGroup.
            var rect = GetFireEffect(RzUiHelper.ToColor(layerProperty.Color1), RzUiHelper.ToColor(layerProperty.Color2));

            this.PopupGroup(rect);
        }

        /// <summary>
        ///     Populate static group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateStaticGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be static properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectStaticProperties;
            // Static shows its single color as a solid brush and is always listed as automatic.
            var rect = GetStaticEffect(RzUiHelper.ToColor(layerProperty.Color));
            this.PopupGroup(rect);
        }

        /// <summary>
        ///     Populate reative group.
        /// </summary>
        /// <param name="Effect">The effect.</param>
        private void PopulateReactiveGroup(RzLayerEffectProperties Effect)
        {
            // Effect has to be reactive properties; the as cast yields null for other types.
            var layerProperty = Effect as RzLayerEffectReactiveProperties;
            // Only Color1 is shown, as a solid brush; reactive rows always go to the key press
            // list.
            var rect = GetReactiveEffect(RzUiHelper.ToColor(layerProperty.Color1));

            // Create a TextBlock
            var typeName = new System.Windows.Controls.TextBlock();
            typeName.Text = rect.LayerEffectType;
            typeName.TextWrapping = TextWrapping.Wrap;
            typeName.FontSize = 13.333;
            typeName.HorizontalAlignment = HorizontalAlignment.Left;
            typeName.VerticalAlignment = VerticalAlignment.Center;
            typeName.Foreground = new SolidColorBrush(Colors.White);
            typeName.FontFamily = new System.Windows.Media.FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            // Create a Colored Rectangle
            RzColorRichIndicator indicatorItem = new RzColorRichIndicator();
            indicatorItem.RectBrush = rect.RectBrush;
            indicatorItem.Margin = new Thickness(0, 0, 5, 0);

            // Create a Stackpanel
            System.Windows.Controls.StackPanel layerInfo = new System.Windows.Controls.StackPanel();
            layerInfo.Height = _stackPanelUnitHeight;
            layerInfo.Orientation = System.Windows.Controls.Orientation.Horizontal;
            layerInfo.Margin = new Thickness(0, 10, 0, 0);
            layerInfo.Children.Add(indicatorItem);
            layerInfo.Children.Add(typeName);

            // Show icons on the UI
            if (_groupKeyPressAddedCount < 4)
            {
                // Under the key press cap of four; later effects only raise the total.
                this.SPKeyPress.Children.Add(layerInfo);

                // Increment "Added" item count
                _groupKeyPressAddedCount++;
            }

            // Increment total item count
            _groupKeyPressItemsCount++;
        }
        #endregion


        #region Rect Getters


        /// <summary>
        ///     Generate a pop-up rect.
        /// </summary>
        /// <param name="brush">The gradient brush for the layer representation.</param>
        /// <param name="text">The text to show.</param>
        /// <returns>The LayerEffect structure object.</returns>
        private static LayerEffect GetLayerEffect(LinearGradientBrush brush, string text)
        {
            // Create a rect
            var layerEffect = new LayerEffect();
            // The text and brush are stored unchanged; ripple, wave, starlight and the preset
            // paths all build their rows through here.
            layerEffect.LayerEffectType = text;
            layerEffect.RectBrush = brush;

            return layerEffect;
        }

        /// <summary>
        ///     Generate a pop-up rect.
        /// </summary>
        /// <param name="pattern">The custom pattern</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetRippleLayerEffect(RzPatternItem pattern)
        {
            // The localized Ripple name is looked up from the layer type's string form, so the
            // label follows the current language.
            return GetLayerEffect(RzUiHelper.ToGradient(pattern), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Ripple)));
        }

        /// <summary>
        ///     Generate a pop-up rect.
        /// </summary>
        /// <param name="pattern">The custom pattern</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetWaveLayerEffect(RzPatternItem pattern)
        {
            // The localized Wave name is looked up from the layer type's string form; the gradient
            // comes from the custom pattern item.
            return GetLayerEffect(RzUiHelper.ToGradient(pattern), LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Wave)));
        }


        /// <summary>
        ///     Generate a pop-up rect for breathing effect.
        /// </summary>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        /// <param name="bIsRandom">Boolean value to indicate this effect as Random Type.</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetBreathingLayerEffect(System.Windows.Media.Color color1, System.Windows.Media.Color color2, Boolean bIsRandom)
        {
            LayerEffect rect = new LayerEffect();
            // The label is set first and is the same for random and two-color breathing; only the
            // brush differs.
            rect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Breathing));

            if (bIsRandom)
            {
                // FindResource searches this control and its ancestors and throws if the key is
                // missing; the canvas is drawn into the indicator through a VisualBrush.
                var canvas = (System.Windows.Controls.Canvas) FindResource("Canvas_ColorBreathing_Random");
                var vBrush = new VisualBrush(canvas);

                rect.RectBrush = vBrush;
            }
            else
            {
                // In relative coordinates the gradient runs almost horizontally across the
                // indicator, from color1 at offset 0 on the left to color2 at offset 1 on the
                // right; GetFireEffect uses the same geometry.
                rect.RectBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0.009, 0.482),
                    EndPoint = new Point(0.921, 0.5),
                    GradientStops = {new GradientStop(color1, 0), new GradientStop(color2, 1)}
                };
            }

            return rect;
        }

        /// <summary>
        ///     Generate a pop-up rect for spectrum cycling effect.
        /// </summary>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetSpectrumCyclingEffect()
        {
            var rect = new LayerEffect();
            rect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.SpectrumCycling));

            // The spectrum preview is a canvas resource drawn through a VisualBrush; FindResource
            // throws if the key is missing.
            var canvas = (System.Windows.Controls.Canvas) this.FindResource("Canvas_ColorSpectrum");
            var vBrush = new VisualBrush(canvas);
            rect.RectBrush = vBrush;

            return rect;
        }

        /// <summary>
        ///     Generate a pop-up rect for staright effect.
        /// </summary>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetStarlightEffect()
        {
            LayerEffect rect = new LayerEffect();
            rect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Starlight));

            // A fixed solid brush of full green with no red or blue, independent of any effect
            // settings.
            var SBrush = new SolidColorBrush(Color.FromRgb(0x00, 0xFF, 0x00));
            rect.RectBrush = SBrush;

            return rect;
        }

        /// <summary>
        ///     Generate a pop-up rect for static effect.
        /// </summary>
        /// <param name="color">Color.</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetStaticEffect(System.Windows.Media.Color color)
        {
            LayerEffect rect = new LayerEffect();
            rect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Static));

            // The single static color fills the whole indicator.
            var SBrush = new SolidColorBrush(color);
            rect.RectBrush = SBrush;

            return rect;
        }

        /// <summary>
        ///     Generate a pop-up rect for fire.
        /// </summary>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetFireEffect(System.Windows.Media.Color color1, System.Windows.Media.Color color2)
        {
            // Create a rect
            var layerEffect = new LayerEffect();
            layerEffect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Fire));
            // Same near-horizontal two-stop gradient as the non-random breathing preview: Color1
            // at the left edge, Color2 at the right.
            layerEffect.RectBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0.009, 0.482),
                EndPoint = new Point(0.921, 0.5),
                GradientStops = {new GradientStop(color1, 0), new GradientStop(color2, 1)}
            };

            return layerEffect;
        }

        /// <summary>
        ///     Generate a pop-up rect for reactive effect.
        /// </summary>
        /// <param name="color1">Color</param>
        /// <returns>The LayerEffect structure object.</returns>
        private LayerEffect GetReactiveEffect(System.Windows.Media.Color color1)
        {
            var rect = new LayerEffect();
            rect.LayerEffectType = LocalizationManager.GetString(RzConverter.ToString(RzLayerTypes.Reactive));

            // Reactive previews its one color as a solid brush.
            var SBrush = new SolidColorBrush(color1);
            rect.RectBrush = SBrush;

            return rect;
        }

        #endregion


        #region Others


        /// <summary>
        ///     Resize the polygon.
        /// </summary>
        public void ResizePolygon()
        {
        }

        /// <summary>
        ///     Adjust the position of the pop-up according to where the pop-up should pop.
        /// </summary>
        public void AdjustPosition()
        {
            // Without a reference element there is nothing to measure from, so the current margin
            // is kept.
            if (Referencecontrol == null)
                return;

            // Left and top alignment make the margin below act as an offset from the top-left
            // corner of the control's layout slot.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            // Converts ReferencePoint from Referencecontrol's coordinates into the host window's.
            // TranslatePoint throws if the two elements share no common visual ancestor, and
            // RzWindowHost must be set.
            var tp = Referencecontrol.TranslatePoint(this.ReferencePoint, RzWindowHost.WindowHost);
            // Places the pop-up 50 units left of the anchor, with its top at the anchor. Example:
            // an anchor at (300, 120) in the window gives a margin of (250, 120, 0, 0).
            Margin = new Thickness(tp.X - 50, tp.Y, 0, 0);
        }

        #endregion


        #region Event Handler


        private void OnFadeInCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides the canvas once the fade-out finishes but leaves both panels' rows in place; only
        /// CleanupDetailIndicator clears them.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Hide the control
            this.RzDetailIndicatorCanvas.Visibility = Visibility.Hidden;
        }


        #endregion
    }
}
