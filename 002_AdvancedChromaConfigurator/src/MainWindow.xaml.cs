/*
 * Hosts the main window of a key lighting configurator. The command line supplies layout and
 * device values. The window builds the device panel, layer list, preset check boxes and game
 * template list from RzChromaCoreManager, and swaps in a type-specific layer panel whenever a
 * layer is selected. Adding, copying, importing, templating or deleting a layer updates the list
 * and usually marks the layer manager dirty, and the dirty flag in turn drives the Apply button.
 * Two flags, _SkipPresetEvents and _SkipLayerSelectionEvent, are raised around programmatic
 * changes so that check box, combo box and layer list handlers do not re-enter while the window
 * updates its own controls. Apply saves the layer profile and then sends a preview message, and a
 * message hook added in OnSourceInitialized lets other windows close this one.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Ixtelin.ChromaCoreManager;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Parser;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.Chroma.IPCManager;
using Ixtelin.DataTracking.Logs;
using Ixtelin.WindowUtils;
using Ixtelin.Wpf.Localization;
using AdvancedChromaConfigurator.UserControls;
using AdvancedChromaConfigurator.LayerPanels;
using AdvancedChromaConfigurator.DevicePanels;
using AdvancedChromaConfigurator.Popups;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IRzWindowHost
    {
        #region .: MEMBERS :.

        /// <summary>
        /// Window message ids that WndProc compares incoming messages against. The first is only
        /// logged and marked handled; the second closes the window.
        /// </summary>
        private const int RZCHROMA_MSG_ADVANCEDPOPUP = 40769;
        private const int RZCHROMA_MSG_CLOSECONFIGURATOR = 40770;

        /// <summary>
        /// Owns layers, templates, presets and keyboard info. ParseCommandLine writes into its
        /// KBInfo before InitializeData calls Initialize on it.
        /// </summary>
        RzChromaCoreManager _TheManager = new RzChromaCoreManager();
        RzSelectionManager _SelectionManager = new RzSelectionManager();
        /// <summary>
        /// Initialized with _SelectionManager in InitializeData, so it works on the same key
        /// selection the window uses.
        /// </summary>
        RzColorManager _colorManager = new RzColorManager();
        RzUiLayerManager _UiLayerManager = new RzUiLayerManager();

        /// <summary>
        /// First entry of cmbGameTemplates, created disabled in PopulateGameTemplates.
        /// SetToCustomTemplate and SetToGameTemplate enable it, and
        /// cmbGameTemplates_SelectionChanged ignores a selection of it.
        /// </summary>
        ComboBoxItem _CustomGameTemplateItem = null;
        /// <summary>
        /// Raised around programmatic check box and template combo changes. While true,
        /// chb_Checked, chb_Unchecked and cmbGameTemplates_SelectionChanged return at once, and
        /// ClearPresetSelections does not trigger a selection change.
        /// </summary>
        bool _SkipPresetEvents = false;
        /// <summary>
        /// Holds every preset check box made by AddNewPresetCheckbox. Boxes are looked up here by
        /// Tag instead of by walking pnlSelectionList.
        /// </summary>
        List<CheckBox> _PresetCheckBoxes = new List<CheckBox>();
        RzLayerItemControl _ActiveLayerItem = null;
        RzBaseLayerPanel _ActiveLayerPanel = null;
        /// <summary>
        /// Static, so it is shared by all instances. It is set on mouse down over gridSettings and
        /// consumed on mouse up, so the color selector closes only on a press and release there.
        /// </summary>
        static bool _MouseDownOnGridSettings = false;
        RzSynapseMonitor _SynapseMonitor = new RzSynapseMonitor();
        /// <summary>
        /// While true, pnlLayersList_OnLayerSelectionChanged returns at once. This lets bulk adds
        /// and removals finish before a single selection rebuilds the layer panel.
        /// </summary>
        bool _SkipLayerSelectionEvent = false;

        //=============================================="

        public Ixtelin.ChromaCoreManager.RzChromaCoreManager TheManager { get { return _TheManager; } }
        public RzSelectionManager SelectionManager { get { return _SelectionManager; } }
        public RzColorManager ColorManager { get { return _colorManager; } }
        public RzUiLayerManager UiLayerManager { get { return _UiLayerManager; } }

        //=============================================="

        #endregion

        #region .: METHODS :.


        //=============================================="
        public MainWindow()
        {
            // Runs first so the named XAML elements used below exist.
            InitializeComponent();
            // The culture name comes from RzRegistryManager.GetSynapseLanguageValue. The
            // CultureInfo constructor throws for a name it does not recognise.
            LocalizationManager.UICulture = new CultureInfo(RzRegistryManager.GetSynapseLanguageValue());
            RzChromaCoreManagerSettings.IsDemoMode = AdvancedChromaConfigurator.Properties.Settings.Default.IsDemoMode;
            // Subscribes to a static system event; its handler shrinks the window to its minimum
            // size whenever display settings change.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            if (AdvancedChromaConfigurator.Properties.Settings.Default.IsDemoMode)
            {
                ZallaRio.WriteLine("Running in demo mode.");
            }
            // Drops any children declared in XAML. PopulateDevicePanel later adds the one keyboard
            // panel, which handlers find with OfType<RzKeyboardPanel>().ElementAt(0).
            gridDeviceContents.Children.Clear();
            // Runs before the Loaded handler calls InitializeData, so the layout and device values
            // are already in KBInfo when the manager initializes.
            ParseCommandLine();
            KeyboardPanel.RzWindowHost = this;
            _SelectionManager.RzWindowHost = this;
            // Key selection changes refresh the active layer panel's displayed properties through
            // SelectionManager_OnSelectionChanged.
            _SelectionManager.OnSelectionChanged += SelectionManager_OnSelectionChanged;
            this.pnlLayersList.RzWindowHost = this;

            // Unless SkipSynapseCheck is set, the window closes itself when _SynapseMonitor raises
            // OnRzSynapseEnd.
            if (!AdvancedChromaConfigurator.Properties.Settings.Default.SkipSynapseCheck)
            {
                _SynapseMonitor.OnRzSynapseEnd += new EventHandler(OnConfiguratorEnd);
                _SynapseMonitor.StartMonitoring(Application.Current.Dispatcher);
            }

            // Keeps the layer type change subscription out of the XAML designer.
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                this.pnlLayersList.OnLayerTypeChanged += pnlLayersList_OnLayerTypeChanged;
            }

            // With this setting the Apply button starts enabled, and
            // LayerManager_OnDirtyFlagChanged never changes it.
            if (AdvancedChromaConfigurator.Properties.Settings.Default.SupportAlwaysEnabledApply)
            {
                this.btnPreview.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads options of the form "-name:value" into _TheManager.KBInfo. The name is matched
        /// ignoring case, because the third argument of String.Compare is true.
        /// </summary>
        void ParseCommandLine()
        {
            string[] s_CmdLine = Environment.GetCommandLineArgs();
            ZallaRio.WriteLine("Command line: " + RzUiHelper.ConvertStringArrayToString(s_CmdLine));

            // The first element from GetCommandLineArgs is the program path. The split is at the
            // first colon and later colons stay in the value, so "-layoutfile:C:\kb.xml" gives
            // "C:\kb.xml". A bare path such as "C:\app.exe" gives the prefix "C", which matches no
            // option.
            foreach (string s_Line in s_CmdLine)
            {
                string s_Cmd = s_Line.Trim();
                int index = s_Cmd.IndexOf(":");
                // An argument without a colon is skipped.
                if (index < 0) continue;
                string s_Prefix = s_Cmd.Substring(0, index);
                // The layout id is read as hexadecimal, so "1A" gives 26. It is stored only if
                // KBLAYOUTID defines that number; otherwise KB_LAYOUT_NULL is stored, which
                // replaces any id set by an earlier argument.
                if (String.Compare(s_Prefix, "-layoutid", true) == 0)
                {
                    string s_Value = s_Cmd.Substring((index + 1));

                    KeyboardDefines.KBLAYOUTID kbLayoutID = KeyboardDefines.KBLAYOUTID.KB_LAYOUT_NULL;
                    if (Enum.IsDefined(typeof(KeyboardDefines.KBLAYOUTID), Convert.ToUInt32(s_Value,16)))
                    {
                        kbLayoutID = (KeyboardDefines.KBLAYOUTID)Convert.ToUInt32(s_Value, 16);
                    }

                    _TheManager.KBInfo.KBLayoutID = kbLayoutID;
                }
                // Each option is tested on its own, so if an option is repeated the last
                // occurrence wins.
                if (String.Compare(s_Prefix, "-layoutfile", true) == 0)
                {
                    string kbLayoutFile = s_Cmd.Substring((index + 1));
                    _TheManager.KBInfo.KBLayoutFile = kbLayoutFile;
                }
                if (String.Compare(s_Prefix, "-productname", true) == 0)
                {
                    string productName = s_Cmd.Substring((index + 1));
                    _TheManager.KBInfo.ProductName = productName;
                }
                if (String.Compare(s_Prefix, "-PID", true) == 0)
                {
                    string PID = s_Cmd.Substring((index + 1));
                    _TheManager.KBInfo.PID = PID;
                }
                if (String.Compare(s_Prefix, "-deviceType", true) == 0)
                {
                    string deviceType = s_Cmd.Substring((index + 1));
                    _TheManager.KBInfo.DeviceType = deviceType;
                }
            }
        }

        /// <summary>
        /// Asks before closing only while the layer manager is dirty.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            //=============================================="
            if (_TheManager.LayerManager.IsDirty)
            {
                // Apply saves and sends the preview, then closes. Cancel keeps the window open.
                // Any other result falls through to Close without saving.
                var result = RzCloseConfirmationDialog.Execute(this);
                switch (result)
                {
                    case RzCloseConfirmationResult.Apply:
                        this.SaveLayerProfile();
                        this.SendPreviewMessage();
                        break;
                    case RzCloseConfirmationResult.Cancel:
                        return;
                }
            }
            //=============================================="
            this.Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            //=============================================="
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Only toggles the state; OnStateChanged then swaps the maximize and restore buttons.
        /// </summary>
        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            //=============================================="
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void btnTutorial_Click(object sender, RoutedEventArgs e)
        {
            this.LaunchMiniTutorial();
        }

        /// <summary>
        /// Opens the tutorial aligned to the layout. topY is the top of splitterMain in window
        /// coordinates. xR is the gap from btnPreview's right edge to the window's right edge: with
        /// Width 1200 and the button's right edge at 1150, xR is 50.
        /// </summary>
        private void LaunchMiniTutorial()
        {
            TutorialWindow tutorial = new TutorialWindow();
            double topY = splitterMain.TranslatePoint(new Point(0, 0), this).Y;
            double xR = this.Width - btnPreview.TranslatePoint(new Point(btnPreview.ActualWidth, 0), this).X;
            tutorial.SetUp(this, topY, xR);
            tutorial.Show();
        }

        private void MainAppWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// Resizes from the grip by adding the drag deltas to the current size, with each axis
        /// checked on its own. At ActualWidth 900 and MinWidth 800, a change of -150 gives 750, so
        /// the width is left unchanged while the height may still change.
        /// </summary>
        private void thumbGrip_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double f_NewW = this.ActualWidth + e.HorizontalChange;
            double f_NewH = this.ActualHeight + e.VerticalChange;

            if (f_NewW >= this.MinWidth)
                this.Width = f_NewW;

            if (f_NewH >= this.MinHeight)
                this.Height = f_NewH;
        }

        private void MainAppWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Data is built on Loaded, after the constructor has parsed the command line and the
            // visual tree exists.
            this.InitializeData();
            GC.Collect();

            // The flag is cleared and saved before the tutorial opens, so the automatic tutorial
            // shows only on the first launch.
            if(AdvancedChromaConfigurator.Properties.Settings.Default.IsFirstLaunch)
            {
                AdvancedChromaConfigurator.Properties.Settings.Default.IsFirstLaunch = false;
                AdvancedChromaConfigurator.Properties.Settings.Default.Save();
                this.LaunchMiniTutorial();
            }
        }

        private void GridSplitter_DragStarted_1(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // NaN means automatic height in WPF, so the splitter drag resizes the panel instead of
            // fighting a fixed height.
            this.KeyboardPanel.Height = Double.NaN;
        }

        private void gridMainContents_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the bubbling MouseDown handled so that ancestor handlers for it, such as a
            // window-level drag handler, do not run for clicks in the content area.
            e.Handled = true;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the left-side Ctrl, Shift and Alt count, and all three must be held when the
            // button is released.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                RzUiHelper.SetDynamicColorBackground(this, "MainWindowGrid");
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Any display change, such as a resolution switch, resets the window to its minimum
            // width and height.
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
        }

        //=============================================="
        //
        // INITIALIZATION
        //
        //=============================================="
        public void InitializeData()
        {
            // Empties the layer list first so that running this again does not duplicate entries.
            ClearItems();

            // Sets the layer limit before the manager initializes. A MaxLayers setting below 1 is
            // replaced by 200, so 0 or -5 gives 200 while 50 stays 50.
            Ixtelin.ChromaCoreManager.Layers.RzLayerEffectManager.MAXLAYERCOUNT = AdvancedChromaConfigurator.Properties.Settings.Default.MaxLayers;
            if (Ixtelin.ChromaCoreManager.Layers.RzLayerEffectManager.MAXLAYERCOUNT < 1) Ixtelin.ChromaCoreManager.Layers.RzLayerEffectManager.MAXLAYERCOUNT = 200;

            // Runs before the steps below, which read PresetPatterns, LedTemplateMap,
            // LedKeyPresetsMap and Layers from the manager.
            this._TheManager.Initialize();

            RzUiHelper.SetPresetPatterns(_TheManager.PresetPatterns);
            _UiLayerManager.Initialize(_TheManager.LayerManager);
            _colorManager.Initialize(_SelectionManager);

            /////////////////////////////
            PopulateDevicePanel();
            PopulateGameTemplates();
            PopulatePresetSelections();
            PopulateAddLayerItems();
            /////////////////////////////
            //=============================================="
            _SkipLayerSelectionEvent = true;
            RzLayerItemControl item;
            foreach (RzLayerFile layerFile in _TheManager.Layers)
            {
                item = this.pnlLayersList.AddItem(layerFile);
                item.OnLayerVisibilityChanged += item_OnLayerVisibilityChanged;
            }

            // Delete is enabled only when there are at least two layers, so the button never
            // empties the list.
            btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;

            UpdateAddLayerControlOperations();
            
            /////////////////////////////
            _TheManager.LayerManager.OnDirtyFlagChanged += LayerManager_OnDirtyFlagChanged;
            // A static list shared by every RzLayerFile, taken from the keyboard panel generated
            // above.
            RzLayerFile.AllKeysReferenceList = RzKeyboardPanel.AllKeyInfo;
            UpdateLayerIndeces();
            _SkipLayerSelectionEvent = false;
        }

        /// <summary>
        /// Numbers the layers 0 to n-1 in list order, so three layers get 0, 1 and 2. It is called
        /// after adding a layer type, deleting, importing and reordering.
        /// </summary>
        private void UpdateLayerIndeces()
        {
            List<RzLayerFile> layerFiles = this.pnlLayersList.GetItems();
            int index = 0;
            foreach (RzLayerFile layerFile in layerFiles)
            {
                layerFile.Index = index;
                index++;
            }
        }

        /// <summary>
        /// Disables all four ways of adding a layer together once the limit is reached, and
        /// re-enables them when a layer is removed.
        /// </summary>
        private void UpdateAddLayerControlOperations()
        {
            cmbAddLayer.IsEnabled = !_TheManager.LayerManager.IsMaxLayerCountReached;
            itemImport.IsEnabled = !_TheManager.LayerManager.IsMaxLayerCountReached;
            itemCreateCopy.IsEnabled = !_TheManager.LayerManager.IsMaxLayerCountReached;
            cmbGameTemplates.IsEnabled = !_TheManager.LayerManager.IsMaxLayerCountReached;
        }

        /// <summary>
        /// Public callback for the device panel. It builds the preset selection info, selects the
        /// first layer, and for an active layer other than SpectrumCycling selects every key and
        /// announces the change. It then syncs the check boxes. For example, a Static layer ends
        /// with all keys selected, while a SpectrumCycling layer leaves the selection as it was.
        /// </summary>
        public void OnDevicePanelLoaded()
        {
            _SelectionManager.CreateKeyPresets_SelectionInfoList();
            RefreshKeyboardSelectionView();

            if (this.ActiveLayerFile != null && this.ActiveLayerFile.LayerType != RzLayerTypes.SpectrumCycling)
            {
                KeyboardPanel.SelectAllKeys(true);
                _SelectionManager.TriggerSelectionChanged();
            }

            RefreshPresetSelection();
        }

        private void LayerManager_OnDirtyFlagChanged(object sender, EventArgs e)
        {
            // With the always-enabled setting off, Apply is enabled exactly while the layer
            // manager is dirty.
            if (!AdvancedChromaConfigurator.Properties.Settings.Default.SupportAlwaysEnabledApply)
            {
                this.btnPreview.IsEnabled = _TheManager.LayerManager.IsDirty;
            }
        }

        private void item_OnLayerVisibilityChanged(object sender, EventArgs e)
        {
            _TheManager.LayerManager.IsDirty = true;
        }

        /// <summary>
        /// A reorder changes layer order, so the layers are marked dirty and renumbered.
        /// </summary>
        private void pnlLayersList_OnLayerOrderChanged(object sender, EventArgs e)
        {
            _TheManager.LayerManager.IsDirty = true;
            UpdateLayerIndeces();
        }

        public void RefreshKeyboardSelectionView()
        {
            this.pnlLayersList.SelectFirst(true);
        }

        //=============================================="
        //
        // USER-INTERFACE INITIALIZATION - CLEARING
        //
        //=============================================="
        private void ClearItems()
        {
            pnlLayersList.Clear();
        }

        private void PopulateDevicePanel()
        {
            // Adds the single keyboard panel that later handlers look up by type in
            // gridDeviceContents.
            gridDeviceContents.Children.Add(RzKeyboardPanel.GeneratePanel(this));
        }

        /// <summary>
        /// Fills the template combo: the disabled custom entry at index 0, then, for each template
        /// folder, a separator followed by the templates of that folder.
        /// </summary>
        private void PopulateGameTemplates()
        {
            //=============================================="
            cmbGameTemplates.Items.Clear();
            // The handler is added here; selectComboBoxGameTemplateName_SkipEvent removes and
            // re-adds it around programmatic text changes.
            cmbGameTemplates.SelectionChanged += new SelectionChangedEventHandler(cmbGameTemplates_SelectionChanged);

            // Stays at index 0, which SetToCustomTemplate relies on when it selects index 0.
            ComboBoxItem item = new ComboBoxItem();
            item.Content = LocalizationManager.GetString(XMLDefines.XMLV_CUSTOM);
            item.Tag = XMLDefines.XMLV_CUSTOM;
            item.IsEnabled = false;
            _CustomGameTemplateItem = item;
            cmbGameTemplates.Items.Add(item);
            //=============================================="
            foreach (string subdir in PathDefines.TEMPLATE_SUBDIR)
            {
                Separator sep = new Separator();
                // A separator is not a ComboBoxItem, so the loops that cast items to ComboBoxItem
                // skip it.
                sep.Tag = "SEPARATOR";
                cmbGameTemplates.Items.Add(sep);
                foreach (KeyValuePair<string, RzLedTemplateInfo> keyPair in _TheManager.LedTemplateMap)
                {
                    // A template belongs to this folder when its TemplateType equals the hash code
                    // of the folder string.
                    if (subdir.GetHashCode() == keyPair.Value.TemplateType)
                    {
                        // The localization key replaces spaces with underscores, so "Dark Forest"
                        // becomes "Dark_Forest". The Tag keeps the original key, which indexes
                        // LedTemplateMap on selection.
                        string displayString = LocalizationManager.GetString(keyPair.Key.Replace(" ", "_"));

                        item = new ComboBoxItem();
                        item.Content = displayString;
                        item.Tag = keyPair.Key;
                        cmbGameTemplates.Items.Add(item);
                    }
                }
            }
        }

        private void PopulatePresetSelections()
        {
            pnlSelectionList.Children.Clear();
            // With no key presets, no check boxes are made.
            if (_TheManager.LedKeyPresetsMap.Count == 0) return;

            foreach (string key in _TheManager.LedKeyPresetsMap.Keys)
            {
                AddNewPresetCheckbox(key);
            }
        }

        private void PopulateAddLayerItems()
        {
            cmbAddLayer.Items.Clear();
            ComboBoxItem cb;
            foreach (var elem in RzLayerUtils.GetLayerTypes())
            {
                // None is not offered as a layer type.
                if (elem == RzLayerTypes.None) continue;
                cb = new ComboBoxItem();
                cb.Content = LocalizationManager.GetString(RzConverter.ToString(elem)).ToUpper();
                // The Tag holds the enum value; cmbAddLayer_SelectionChanged casts it back to
                // RzLayerTypes.
                cb.Tag = elem;
                cmbAddLayer.Items.Add(cb);
            }
        }

        /// <summary>
        /// Creates one preset check box whose Tag is the preset id used by every lookup in
        /// _PresetCheckBoxes, and registers it in that list and on the panel.
        /// </summary>
        private CheckBox AddNewPresetCheckbox(string presetID)
        {
            CheckBox chb = new CheckBox();
            chb.Content = LocalizationManager.GetString(presetID.Replace(" ", "_")).ToUpper();
            chb.Checked += new RoutedEventHandler(chb_Checked);
            chb.Unchecked += new RoutedEventHandler(chb_Unchecked);
            chb.Tag = presetID;
            _PresetCheckBoxes.Add(chb);
            pnlSelectionList.Children.Add(chb);
            return chb;
        }

        private void chb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_SkipPresetEvents) return;

            CheckBox chb = sender as CheckBox;
            // Removes this preset's keys from the selection on the one keyboard panel in
            // gridDeviceContents.
            gridDeviceContents.Children.OfType<RzKeyboardPanel>().ElementAt(0).ApplyPresetSelection(chb.Tag.ToString(), false);
            e.Handled = true;
        }

        private void chb_Checked(object sender, RoutedEventArgs e)
        {
            if (_SkipPresetEvents) return;

            CheckBox chb = sender as CheckBox;
            // Settles the ALL versus individual exclusivity before the preset's keys are applied.
            TogglePresetSelections(chb.Tag.ToString());
            gridDeviceContents.Children.OfType<RzKeyboardPanel>().ElementAt(0).ApplyPresetSelection(chb.Tag.ToString(), true);
            e.Handled = true;
        }

        /// <summary>
        /// Unchecks every box with the Unchecked handler detached, so no per-box deselection runs.
        /// Removing by a new delegate works because delegates for the same method and target
        /// compare equal.
        /// </summary>
        private void ClearPresetSelections(bool skipRemoveAllSelection)
        {
            foreach (CheckBox chb in _PresetCheckBoxes)
            {
                chb.Unchecked -= new RoutedEventHandler(chb_Unchecked);

                chb.IsChecked = false;

                chb.Unchecked += new RoutedEventHandler(chb_Unchecked);
            }

            // When skipRemoveAllSelection is false, the keyboard selection is also removed, and
            // listeners are told about the change only while _SkipPresetEvents is clear.
            if (!skipRemoveAllSelection)
            {
                KeyboardPanel.RemoveSelection();

                if (!this._SkipPresetEvents)
                {
                    _SelectionManager.TriggerSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Keeps ALL exclusive. Checking ALL unchecks every other box and clears the keyboard
        /// selection. Checking any other box while ALL is checked unchecks ALL and clears the
        /// selection. The flag keeps these changes from re-entering the check box handlers.
        /// </summary>
        private void TogglePresetSelections(string chbNameID)
        {
            _SkipPresetEvents = true;

            if (chbNameID.Equals(XMLDefines.XMLV_ALL))
            {
                foreach (CheckBox chb in _PresetCheckBoxes)
                {
                    if (!chbNameID.Equals(chb.Tag.ToString())) chb.IsChecked = false;
                }

                gridDeviceContents.Children.OfType<RzKeyboardPanel>().ElementAt(0).RemoveSelection();
                _SelectionManager.TriggerSelectionChanged();
            }
            else
            {
                // This lookup uses the literal tag "ALL".
                CheckBox chbAll = _PresetCheckBoxes.Find((chb) => chb.Tag.Equals("ALL"));
                if (chbAll != null && chbAll.IsChecked == true)
                {
                    chbAll.IsChecked = false;

                    gridDeviceContents.Children.OfType<RzKeyboardPanel>().ElementAt(0).RemoveSelection();
                    _SelectionManager.TriggerSelectionChanged();
                }
            }

            _SkipPresetEvents = false;
        }

        private void btnClearSelections_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the template combo raises its handler with no selected item, which returns
            // at once.
            cmbGameTemplates.SelectedIndex = -1;
            ClearPresetSelections(false);
        }

        /// <summary>
        /// Syncs the check boxes to the key selection without firing their handlers. If the map
        /// holds A, B and C and the selected keys yield only B, then B is checked and A and C are
        /// unchecked.
        /// </summary>
        public void RefreshPresetSelection()
        {
            List<string> keyPresetNames = _SelectionManager.GetKeyPresetNames_fromSelectedKeyItemList();

            foreach (string keyPresetName in keyPresetNames)
            {
                CheckBox keyPresetChb = _PresetCheckBoxes.Find( (kp) => kp.Tag.Equals(keyPresetName));
                if (keyPresetChb != null)
                {
                    keyPresetChb.Checked -= new RoutedEventHandler(chb_Checked);
                    keyPresetChb.IsChecked = true;
                    keyPresetChb.Checked += new RoutedEventHandler(chb_Checked);
                }
            }

            // Except gives the preset names in the map that were not returned for the current
            // selection.
            var nonSelNames = _SelectionManager.KeyPresets_SelectionInfoMap.Keys.ToList().Except(keyPresetNames);

            if (nonSelNames.Count() > 0)
            {
                foreach (string nonSelName in nonSelNames)
                {
                    CheckBox chb = _PresetCheckBoxes.Find((chb2) => chb2.Tag.Equals(nonSelName));

                    if (chb != null)
                    {
                        chb.Unchecked -= new RoutedEventHandler(chb_Unchecked);
                        chb.IsChecked = false;
                        chb.Unchecked += new RoutedEventHandler(chb_Unchecked);
                    }
                }
            }
        }

        /// <summary>
        /// Null when no layer item is active.
        /// </summary>
        public RzLayerFile ActiveLayerFile
        {
            get
            {
                if(this._ActiveLayerItem != null)
                    return this._ActiveLayerItem.LayerFile;
                else
                return null;
            }
        }

        private void btnDeleteLayer_Click(object sender, RoutedEventArgs e)
        {
            // Requires an active item and at least two layers, so one layer always remains.
            if (this._ActiveLayerItem != null && this.pnlLayersList.Count > 1)
            {
                this._SkipLayerSelectionEvent = true;
                RzLayerFile selectedLayer = this._ActiveLayerItem.LayerFile;
                // Removes the layer from the list, then from the keyboard panel, then from the UI
                // layer manager, and renumbers the rest while selection events are suppressed.
                this.pnlLayersList.RemoveItem(this._ActiveLayerItem);
                this.KeyboardPanel.RemoveLayer(selectedLayer);
                this.KeyboardPanel.ClearSelections();
                this._UiLayerManager.RemoveLayer(selectedLayer);
                UpdateLayerIndeces();
                // Selection events are re-enabled before SelectFirst so that the first layer's
                // panel is built.
                this._SkipLayerSelectionEvent = false;
                this.pnlLayersList.SelectFirst(true);
                //=============================================="
                this.btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
                UpdateAddLayerControlOperations();
            }
        }

        /// <summary>
        /// Removes the layer only from the keyboard panel and the UI layer manager. The list item
        /// and indices are left as they are.
        /// </summary>
        public void DeleteCurrentLayerEffect(RzLayerFile LayerFile)
        {
            if (LayerFile != null)
            {
                this.KeyboardPanel.RemoveLayer(LayerFile);
                this._UiLayerManager.RemoveLayer(LayerFile);
            }
        }

        /// <summary>
        /// Rebuilds the window for a newly selected layer.
        /// </summary>
        private void pnlLayersList_OnLayerSelectionChanged(object sender, RzLayerItemControl selecteditem)
        {
            if (_SkipLayerSelectionEvent) return;
            _ActiveLayerPanel = null;
            _ActiveLayerItem = null;
            if (this._ActiveLayerItem != selecteditem)
            {
                //=============================================="
                ClearPresetSelections(true);
                KeyboardPanel.ClearSelections();
                this.GenerateLayerPanel(selecteditem);
                // Check boxes are synced only when keys remain selected after the panel is built.
                if (this._SelectionManager.SelectedKeyItems.Count > 0)
                {
                    RefreshPresetSelection();
                }

                // A static layer selects its template in the combo, while other layer types
                // disable the custom entry.
                if(this._ActiveLayerItem.LayerFile is RzLayerFileStatic)
                {
                    RzLayerFileStatic parentLayer = this._ActiveLayerItem.LayerFile as RzLayerFileStatic;
                    this.SetToGameTemplate(parentLayer.TemplateKey);
                }
                else
                {
                    this._CustomGameTemplateItem.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Makes the item active and shows the panel class that matches its layer type.
        /// </summary>
        private void GenerateLayerPanel(RzLayerItemControl selecteditem)
        {
            this._ActiveLayerItem = selecteditem;
            //////////////////
            RzLayerTypes selLayerType = _ActiveLayerItem.LayerFile.LayerType;

            // Syncs the template combo text before the panel is built.
            RefreshGameTemplatesSelection(_ActiveLayerItem.LayerFile, selLayerType);
            //////////////////
            gridLayerContents.Children.Clear();
            RzBaseLayerPanel layerPanelControl = null;
            // Chooses among eight layer types, each with its own panel class built by
            // GeneratePanel.
            switch (selLayerType)
            {
                case RzLayerTypes.Breathing:
                    layerPanelControl = RzBreathingLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Reactive:
                    layerPanelControl = RzReactiveLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.SpectrumCycling:
                    layerPanelControl = RzSpectrumCyclingLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Static:
                    layerPanelControl = RzStaticLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Wave:
                    layerPanelControl = RzWaveLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Ripple:
                    layerPanelControl = RzRippleLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Starlight:
                    layerPanelControl = RzStarlightLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
                case RzLayerTypes.Fire:
                    layerPanelControl = RzFireLayerPanel.GeneratePanel(this, _ActiveLayerItem.LayerFile);
                    break;
            }

            // The panel is stored and added before LoadLayerSettings, and
            // UpdateDisplayedProperties then runs with the current key selection.
            _ActiveLayerPanel = layerPanelControl;

            this.gridLayerContents.Children.Add(layerPanelControl);

            //=============================================="
            this.KeyboardPanel.LoadLayerSettings();
            //=============================================="
            _ActiveLayerPanel.UpdateDisplayedProperties(this._SelectionManager.SelectedKeyItems, false);
        }

        /// <summary>
        /// A Static layer shows its template key in the combo; any other type clears the combo
        /// text. A null file is logged and ignored.
        /// </summary>
        private void RefreshGameTemplatesSelection(RzLayerFile layerFile, RzLayerTypes layerType)
        {
            if (layerFile == null)
            {
                ZallaRio.WriteLine("RefreshGameTemplatesSelection: ERROR: null layer file object");
                return;
            }

            switch (layerType)
            {
                case RzLayerTypes.Static:
                    RzLayerFileStatic staticFile = layerFile as RzLayerFileStatic;
                    this.selectComboBoxGameTemplateName_SkipEvent(staticFile.TemplateKey);
                    break;
                default:
                    this.selectComboBoxGameTemplateName_SkipEvent("");
                    break;
            }
        }

        /// <summary>
        /// Shows a template's display name by finding the ComboBoxItem whose Tag equals the key. An
        /// empty key, or a key not found, leaves the text empty.
        /// </summary>
        private void selectComboBoxGameTemplateName_SkipEvent(string templateKey)
        {
            string templateName = "";
            if (!String.IsNullOrEmpty(templateKey))
            {
                string keyStringID;
                ComboBoxItem cmbItem;

                foreach (Control item in this.cmbGameTemplates.Items)
                {
                    cmbItem = item as ComboBoxItem;
                    if (cmbItem != null)
                    {
                        keyStringID = cmbItem.Tag as string;
                        if (keyStringID.Equals(templateKey))
                        {
                            templateName = cmbItem.Content.ToString();
                            break;
                        }
                    }
                }
            }

            // The handler is detached while Text changes, so showing a name does not load a
            // template as a new layer.
            this.cmbGameTemplates.SelectionChanged -= new SelectionChangedEventHandler(cmbGameTemplates_SelectionChanged);
            this.cmbGameTemplates.Text = templateName;
            this.cmbGameTemplates.SelectionChanged += new SelectionChangedEventHandler(cmbGameTemplates_SelectionChanged);
        }

        private void SelectionManager_OnSelectionChanged(object sender, EventArgs e)
        {
            if (_ActiveLayerPanel != null)
            {
                _ActiveLayerPanel.UpdateDisplayedProperties(this._SelectionManager.SelectedKeyItems, true);
            }
        }
        
        /// <summary>
        /// Adds a new layer of the chosen type, makes it active and applies the type's defaults to
        /// the selected keys.
        /// </summary>
        private void cmbAddLayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cmbGameTemplates.SelectedIndex = -1;

            ComboBoxItem item = cmbAddLayer.SelectedItem as ComboBoxItem;
            if (item != null && item.Tag != null)
            {
                //=============================================="
                if (_TheManager.LayerManager.IsMaxLayerCountReached)
                {
                    ZallaRio.WriteLine("WARNING: Max layer count reached. Ignoring add game template operation.");
                    this.cmbAddLayer.SelectedIndex = -1;
                    return;
                }
                //=============================================="########## START
                this._SkipLayerSelectionEvent = true;
                KeyboardPanel.SkipSelectionClear = true;
                //=============================================="
                RzLayerTypes layerType = (RzLayerTypes)item.Tag;
                
                RzLayerFile layerFile = _UiLayerManager.AddNewLayer(layerType);

                // The new item is made active directly, and its panel is built here instead of
                // through the selection handler.
                _ActiveLayerItem = this.pnlLayersList.AddItem(layerFile);
                _ActiveLayerItem.OnLayerVisibilityChanged += item_OnLayerVisibilityChanged;

                GenerateLayerPanel(_ActiveLayerItem);
                // Needs the panel built by GenerateLayerPanel just above.
                _ActiveLayerPanel.ApplyDefaultToSelections();
                // Dirty if the new layer is dirty or the always-enabled setting is on; for
                // example, a clean layer with the setting off leaves IsDirty false.
                _TheManager.LayerManager.IsDirty = layerFile.IsDirty 
                    || AdvancedChromaConfigurator.Properties.Settings.Default.SupportAlwaysEnabledApply;
                //=============================================="
                this.KeyboardPanel.SkipSelectionClear = false;
                this._SkipLayerSelectionEvent = false;
                UpdateLayerIndeces();
                //=============================================="########## END
                //=============================================="
                btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
                UpdateAddLayerControlOperations();
            }

            // Resetting to -1 lets the same type be chosen again, since SelectionChanged fires
            // only on a change. The event raised by this reset finds no item and does nothing.
            this.cmbAddLayer.SelectedIndex = -1;
        }

        /// <summary>
        /// After a layer's type changes, rebuilds its panel and applies the new type's defaults to
        /// the current selection.
        /// </summary>
        private void pnlLayersList_OnLayerTypeChanged(object sender, RzLayerItemControl selecteditem)
        {
            if (selecteditem != null)
            {
                KeyboardPanel.SkipSelectionClear = true;
                GenerateLayerPanel(selecteditem);
                _ActiveLayerPanel.ApplyDefaultToSelections();
                this._SkipLayerSelectionEvent = false;
                btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
            }
        }

        //*****************************************************************************************************"
        //*****************************************************************************************************"
        //*****************************************************************************************************"

        public void SaveLayerProfile()
        {
            ZallaRio.WriteLine("Saving all settings to staging..");
            // Passes the layers in list order.
            _TheManager.LayerManager.SaveLayerProfile(pnlLayersList.GetItems());
            ZallaRio.WriteLine("Completed operation to save to staging.");
        }

        public void ExportVisibleLayers()
        {
            // A cancelled dialog gives an empty path and nothing is exported.
            string path = RzFileBrowser.ShowSaveDialog("ChromaLayers", "", "Ixtelin Chroma Package | *.razerchroma");
            if(String.IsNullOrEmpty(path)) return;

            ZallaRio.WriteLine("Exporting visible layers..");
            // Passes the whole list and true to ExportLayers.
            _TheManager.LayerManager.ExportLayers(path, this.pnlLayersList.GetItems(), true);
            ZallaRio.WriteLine("Completed operation to export visible layers.");
        }

        public void ImportLayers()
        {
            string path = RzFileBrowser.ShowOpenDialog("ChromaLayers", "", "Ixtelin Chroma Package | *.razerchroma");
            if (String.IsNullOrEmpty(path)) return;

            ZallaRio.WriteLine("Importing layers..");
            // A null result shows the failure dialog; an empty list adds nothing.
            List<RzLayerFile> layerFiles = _TheManager.LayerManager.ImportLayerFiles(path);

            if (layerFiles == null)
            {
                RzImportFaileDialog.Execute(this);
            }

            if (layerFiles != null && layerFiles.Count > 0)
            {
                // Layers are listed with selection events off. Group associations are loaded after
                // the renumbering, and SelectFirst then builds the first layer's panel.
                this._SkipLayerSelectionEvent = true;
                foreach (RzLayerFile layerFile in layerFiles)
                {
                    RzLayerItemControl item = this.pnlLayersList.AddItem(layerFile);
                    item.OnLayerVisibilityChanged += item_OnLayerVisibilityChanged;
                }

                UpdateLayerIndeces();
                this.KeyboardPanel.LoadGroupAssociations(layerFiles);

                btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
                UpdateAddLayerControlOperations();
                this._SkipLayerSelectionEvent = false;
                this.pnlLayersList.SelectFirst(true);
            }

            ZallaRio.WriteLine("Completed operation to import layers.");
        }

        //*****************************************************************************************************"
        //*****************************************************************************************************"
        //*****************************************************************************************************"

        private void cmbGameTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_SkipPresetEvents) return;

            //=============================================="
            Control cb = cmbGameTemplates.SelectedItem as Control;
            // Returns when nothing is selected, as happens after SelectedIndex is set to -1.
            if (cb == null || this._CustomGameTemplateItem == null) return;
            //=============================================="
            if (_TheManager.LayerManager.IsMaxLayerCountReached)
            {
                ZallaRio.WriteLine("WARNING: Max layer count reached. Ignoring add game template operation.");
                return;
            }
            //=============================================="
            _SkipPresetEvents = true;
            // With _SkipPresetEvents raised, this removes the keyboard selection but does not
            // announce a selection change.
            ClearPresetSelections(false);

            ComboBoxItem cbi = cmbGameTemplates.SelectedItem as ComboBoxItem;
            // Choosing the custom entry itself, or a non-ComboBoxItem, does nothing further.
            if (cbi == null || cbi == this._CustomGameTemplateItem)
            {
                this._SkipPresetEvents = false;
                return;
            }

            string key = (string)cb.Tag;

            // Only the active layer's TemplateKey changes here, and the layer is marked dirty only
            // if the key differs from the custom value.
            if (key.Equals(XMLDefines.XMLV_CUSTOM))
            {
                if (this._ActiveLayerItem != null)
                {
                    RzLayerFileStatic layerFile = this._ActiveLayerItem.LayerFile as RzLayerFileStatic;
                    if (layerFile != null && String.Compare(layerFile.TemplateKey, XMLDefines.XMLV_CUSTOM) != 0)
                    {
                        layerFile.TemplateKey = XMLDefines.XMLV_CUSTOM;
                        layerFile.IsDirty = true;
                        _TheManager.LayerManager.IsDirty = true;
                    }
                }
                this._SkipPresetEvents = false;
                return;
            }
            //=============================================="
            if (!String.IsNullOrEmpty(key))
            {
                // The template is loaded from LedTemplateMap and LedMatrixOverridesMap into a new
                // layer file, which is then listed and marks the manager dirty.
                RzLayerFile layerFile = RzLedTemplateDeserializer.LoadTemplateFile(_TheManager.LayerManager, this._TheManager.LedTemplateMap[key],
                    this._TheManager.LedMatrixOverridesMap);

                _TheManager.LayerManager.IsDirty = true;
                RzLayerItemControl item = this.pnlLayersList.AddItem(layerFile);
                item.OnLayerVisibilityChanged += item_OnLayerVisibilityChanged;

                //=============================================="
                btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
                UpdateAddLayerControlOperations();
            }
            else
            {
                ZallaRio.WriteLine("ERROR: Template key is invalid (" + cb.Tag + ")");
            }
            
            this._SkipPresetEvents = false;
        }


        /// <summary>
        /// IRzWindowHost member that gives popups this window as their host.
        /// </summary>
        public System.Windows.Window WindowHost { get { return this; } }

        public RzColorSelectorPopupControl PopupColorSelector { get { return null; } }

        /// <summary>
        /// A null control is ignored. The color selector replaces gridPopHost's content, dims the
        /// window with black at alpha 0x4C (76 of 255, about 30%) and fades in. The detail
        /// indicator is shown at full opacity with no fade.
        /// </summary>
        public void ShowPopupControl(Popup PopupIndex, UserControl popupcontrol)
        {
            if (popupcontrol == null) return;

            switch (PopupIndex)
            {
                case Popup.ColorSelector:
                    gridPopHost.Children.Clear();
                    gridPopHost.Children.Add(popupcontrol);
                    gridPopHost.Background = new SolidColorBrush(Color.FromArgb(0x4C, 0, 0, 0));
                    popupcontrol.Visibility = Visibility.Visible;
                    RzUiHelper.FadeInControl(gridPopHost, Grid.OpacityProperty);
                    break;
                case Popup.DetailIndicator:
                    detailIndicator_GridPopHost.Children.Clear();
                    detailIndicator_GridPopHost.Children.Add(popupcontrol);
                    popupcontrol.Visibility = Visibility.Visible;
                    detailIndicator_GridPopHost.Opacity = 1.0d;
                    detailIndicator_GridPopHost.Visibility = Visibility.Visible;
                    break;
            }
        }

        public void HidePopupControl(Popup PopupIndex, UserControl popupcontrol)
        {
            switch (PopupIndex)
            {
                case Popup.ColorSelector:
                    // The fade-out starts, and then the children and the dimming background are
                    // cleared.
                    RzUiHelper.FadeOutControl(gridPopHost, Grid.OpacityProperty);
                    gridPopHost.Children.Clear();
                    gridPopHost.Background = Brushes.Transparent;
                    break;
                case Popup.DetailIndicator:
                    detailIndicator_GridPopHost.Children.Clear();
                    detailIndicator_GridPopHost.Opacity = 1.0d;
                    detailIndicator_GridPopHost.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void gridSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _MouseDownOnGridSettings = true;
        }

        /// <summary>
        /// Closes the color selector only when the press also started on gridSettings.
        /// </summary>
        private void gridSettings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_MouseDownOnGridSettings)
            {
                _MouseDownOnGridSettings = false;
                HidePopupControl(Popup.ColorSelector, null);
            }
        }

        private void cmbLayerOperations_DropDownOpened(object sender, EventArgs e)
        {
            // Export is offered only when the layer manager holds at least one item.
            this.itemExport.IsEnabled = _TheManager.LayerManager.Items.Count > 0;
        }

        /// <summary>
        /// Runs the chosen layer operation and resets the combo so that the same operation can be
        /// picked again.
        /// </summary>
        private void cmbLayerOperations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.itemCreateCopy.IsSelected)
            {
                if (this._ActiveLayerItem != null && this._ActiveLayerItem.LayerFile != null)
                {
                    // The copy comes from Clone, is registered with the layer manager, and is then
                    // listed without changing the active layer.
                    RzLayerFile layerFile = this._ActiveLayerItem.LayerFile.Clone();
                    this._TheManager.LayerManager.AddNewLayer(layerFile);
                    this._TheManager.LayerManager.IsDirty = layerFile.IsDirty
                         || AdvancedChromaConfigurator.Properties.Settings.Default.SupportAlwaysEnabledApply;
                    if (layerFile != null)
                    {
                        RzLayerItemControl item = this.pnlLayersList.AddItem(layerFile);
                        item.OnLayerVisibilityChanged += item_OnLayerVisibilityChanged;

                        btnDeleteLayer.IsEnabled = this.pnlLayersList.Count > 1;
                        UpdateAddLayerControlOperations();
                    }
                }
            }
            else if (this.itemImport.IsSelected)
            {
                this.ImportLayers();
            }
            else if(this.itemExport.IsSelected)
            {
                this.ExportVisibleLayers();
            }

            cmbLayerOperations.SelectedIndex = -1;
        }
        //*****************************************************************************************************"
        protected override void OnSourceInitialized(EventArgs e)
        {
            // An HwndSource exists only once the window's source is initialized, so the hook is
            // added here and not in the constructor.
            base.OnSourceInitialized(e);
            //=============================================="
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }
        //-----------------------------------------------------------------------------------------------------"
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            //=============================================="
            UpdateMaximizeRestoreButtons();
        }

        /// <summary>
        /// Exactly one of the restore and maximize buttons is visible: restore when maximized,
        /// maximize otherwise.
        /// </summary>
        void UpdateMaximizeRestoreButtons()
        {
            btnRestore.Visibility = (this.WindowState == WindowState.Maximized) ? Visibility.Visible : Visibility.Collapsed;
            btnMaximize.Visibility = (btnRestore.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }
        //-----------------------------------------------------------------------------------------------------"
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //=============================================="
            switch (msg)
            {
                case RZCHROMA_MSG_ADVANCEDPOPUP:
                    ZallaRio.WriteLine("Recieved RZCHROMA_MSG_ADVANCEDPOPUP message.");
                    handled = true;
                    break;

                case RZCHROMA_MSG_CLOSECONFIGURATOR:
                    ZallaRio.WriteLine("Recieved close message from configurator.");
                    handled = true;
                    this.Close();
                    break;
                //----------------------------------------------"
                case WindowMessages.WMGETMINMAXINFO:
                    // Forwards the message's lParam to RzWindowUtils.WmGetMinMaxInfo for this
                    // window handle.
                    RzWindowUtils.WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }
            //=============================================="
            return IntPtr.Zero;
        }

        private void UpdateLanguage()
        {
        }

        /// <summary>
        /// Handler for _SynapseMonitor's end event, subscribed in the constructor; it closes the
        /// window.
        /// </summary>
        private void OnConfiguratorEnd(object sender, System.EventArgs e)
        {
            ZallaRio.WriteLine("Detected configurator process close. Closing down..");
            this.Close();
        }

        /// <summary>
        /// Sends the preview request and logs whether it succeeded. Exceptions are logged with
        /// message and stack trace and then swallowed, so Exit and Apply go on after a failure.
        /// </summary>
        public void SendPreviewMessage()
        {
            try
            {
                bool result = RzConfiguratorMessenger.RzChromaTest();
                ZallaRio.WriteLine("Apply message sent to configurator: " + (result ? "Succeeded" : "Failed"));
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Could not send preview message: " + ex.Message);
                ZallaRio.WriteLine("ERROR: Could not send preview message: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Selects index 0, the custom entry, under _SkipPresetEvents, and marks a custom static
        /// layer as found.
        /// </summary>
        public void SetToCustomTemplate()
        {
            this._SkipPresetEvents = true;
            this.cmbGameTemplates.SelectedIndex = 0;
            this._CustomGameTemplateItem.IsEnabled = true;
            this._TheManager.LayerManager.IsCustomStaticFound = true;
            this._SkipPresetEvents = false;
        }

        /// <summary>
        /// Selects the entry whose Tag equals id and sets IsCustomStaticFound. For a non-custom id
        /// such as "X", passing the custom entry at index 0 sets the flag false, and then "X" is
        /// selected with the custom entry disabled. For the custom id, the flag stays true and the
        /// custom entry selects itself. An id matching nothing leaves the selection at -1.
        /// </summary>
        public void SetToGameTemplate(string id)
        {
            this._SkipPresetEvents = true;
            this.cmbGameTemplates.SelectedIndex = -1;
            bool foundIsCustomStaticLayerTrue = false;
            if (String.Compare(XMLDefines.XMLV_CUSTOM, id) == 0)
            {
                this._TheManager.LayerManager.IsCustomStaticFound = true;
                foundIsCustomStaticLayerTrue = true;
            }

            ComboBoxItem cbi;
            string tag;
            foreach (Object item in this.cmbGameTemplates.Items)
            {
                cbi = item as ComboBoxItem;
                if (cbi != null)
                {
                    tag = cbi.Tag as string;
                    if (String.Compare(tag, XMLDefines.XMLV_CUSTOM) == 0)
                    {
                        if (!foundIsCustomStaticLayerTrue)
                            this._TheManager.LayerManager.IsCustomStaticFound = false;
                    }
                    if (String.Compare(tag, id) == 0)
                    {
                        cbi.IsEnabled = true;
                        cbi.IsSelected = true;
                        this._CustomGameTemplateItem.IsEnabled = this._TheManager.LayerManager.IsCustomStaticFound;
                        break;
                    }
                }
            }

            this._SkipPresetEvents = false;
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            // Saves the profile before the preview message is sent; nothing happens while the
            // layers are clean.
            if (this._TheManager.LayerManager.IsDirty)
            {
                this.SaveLayerProfile();
                this.SendPreviewMessage();
            }
        }

        private void MainAppWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts are ignored while the color selector host is visible.
            if (this.gridPopHost.IsVisible)
            {
                return;
            }

            // Keys typed into a text box, or already handled, are never taken as shortcuts.
            if (e.OriginalSource is TextBox || e.Handled) return;

            #region Key DEL
            // Each shortcut group is switched on by its own setting; Delete clears the active
            // layer's settings for the selected keys.
            if (Properties.Settings.Default.SupportKeyDel)
            {
                if(e.Key == Key.Delete)
                {
                    if(this._ActiveLayerItem != null)
                    {
                        ZallaRio.WriteLine("Processing DEL key.");
                        this.ClearKeySettings();
                    }
                }
            }
            #endregion
            #region Key Ctrl +_A
            if (Properties.Settings.Default.SupportKeyCtrlA)
            {
                // Either Ctrl key counts, unlike the left-only check in
                // TextBlock_MouseLeftButtonUp.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if ((e.Key == Key.A))
                    {
                        // Checking ALL runs chb_Checked, which unchecks the other presets and
                        // applies the ALL selection.
                        CheckBox allCheckBox = _PresetCheckBoxes.Find((kp) => kp.Tag.Equals(XMLDefines.XMLV_ALL));
                        if (allCheckBox != null) allCheckBox.IsChecked = true;
                    }
                }
            }
            #endregion
            #region Key Ctrl +_D
            if (Properties.Settings.Default.SupportKeyCtrlD)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Runs only when keys are selected. The flag keeps the unchecking below from
                    // running the per-box handlers after the selection has been cleared.
                    if ((e.Key == Key.D && SelectionManager.SelectedKeyItems.Count() > 0))
                    {
                        this._SkipPresetEvents = true;
                        gridDeviceContents.Children.OfType<RzKeyboardPanel>().ElementAt(0).RemoveSelection();
                        _SelectionManager.SelectedKeyItems.Clear();
                        _SelectionManager.TriggerSelectionChanged();
                        foreach (CheckBox chb in _PresetCheckBoxes)
                        {
                            chb.IsChecked = false;
                        }
                        this._SkipPresetEvents = false;
                    }
                }
            }
            #endregion
            #region Key Ctrl +_C _V
            if (Properties.Settings.Default.SupportKeyCtrlCAndCtrlV)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if ((e.Key == Key.C))
                    {
                        ZallaRio.WriteLine("Processing Ctrl-C key.");
                    }
                }
            }

            if (Properties.Settings.Default.SupportKeyCtrlCAndCtrlV)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if ((e.Key == Key.V))
                    {
                        ZallaRio.WriteLine("Processing Ctrl-V key.");
                    }
                }
            }
            #endregion
        }
        //-----------------------------------------------------------------------------------------------------"
        public void ClearKeySettings()
        {
            ZallaRio.WriteLine("Clearing key settings. Total keys : " + this._SelectionManager.SelectedKeyItems.Count());
            this.KeyboardPanel.ClearKeySettings(this._ActiveLayerItem.LayerFile);
            this.KeyboardPanel.ClearDetailPopupIfShowing();
            this._ActiveLayerPanel.SetToNullProperties();
        }
        //*****************************************************************************************************"
        #endregion
    }
}
