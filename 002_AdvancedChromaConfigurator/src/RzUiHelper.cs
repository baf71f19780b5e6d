/*
 * Converts between WPF colours and gradient brushes and the Chroma RGB and pattern types, runs
 * fade and cycling-background animations, and fills and reads combo boxes for preset patterns and
 * end types. SetPresetPatterns must run first: it fills RzPresetPatterns and the frozen brush list
 * _PresetPatterns, which PopulatePresetPatterns, ToPatternId, ToPatternIndex and the id-based
 * ToGradient read. Those methods share one index space, where 0 to Count-1 are presets in list
 * order and Count stands for the custom pattern. End-type combo items carry their RzEndTypes value
 * in Tag, which the get, find and set helpers match on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Geometry = System.Windows.Media.Geometry;
using Ixtelin.Wpf.Localization;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager;
using System.Windows.Input;

namespace AdvancedChromaConfigurator
{
    public static class RzUiHelper
    {
        /// <summary>
        /// Blocks SetDynamicColorBackground from starting a second storyboard. It is set when one
        /// begins and cleared only in that storyboard's Completed handler.
        /// </summary>
        private static bool _WindowDynamicBgStarted = false;

        /// <summary>
        /// Builds the shared upward TraversalRequest once, before any member of this class is used.
        /// </summary>
        static RzUiHelper() 
        {
            FocusDirection = new TraversalRequest(FocusNavigationDirection.Up);
        }

        /// <summary>
        /// The element is made visible at opacity 0.2, then dp is animated from 0.1 to 1.0 over 200
        /// ms. The animation keeps its final value after it ends.
        /// </summary>
        public static void FadeInControl(FrameworkElement element, DependencyProperty dp)
        {
            {
                element.Opacity = 0.2;
                element.Visibility = Visibility.Visible;
                DoubleAnimation a = new DoubleAnimation(0.1, 1.0, new Duration(TimeSpan.FromMilliseconds(200.0)));
                element.BeginAnimation(dp, a);
            }
        }

        /// <summary>
        /// Animates dp from 1.0 to 0.1 over 200 ms. When it completes, the element is hidden and
        /// the opacity animation is removed by passing null. Opacity is then reset to 1.0. Without
        /// removing the animation, its held end value would override the local value, and a later
        /// show would stay faint.
        /// </summary>
        public static void FadeOutControl(FrameworkElement element, DependencyProperty dp)
        {
            DoubleAnimation a = new DoubleAnimation(1.0, 0.1, new Duration(TimeSpan.FromMilliseconds(200.0)));
            a.Completed +=
              delegate(System.Object o, EventArgs e)
              {
                  element.Visibility = Visibility.Hidden;
                  element.BeginAnimation(UIElement.OpacityProperty, null);
                  element.Opacity = 1.0;
              };

            element.BeginAnimation(dp, a);
        }

        /// <summary>
        /// Does nothing for a null window or while an earlier storyboard is still marked as
        /// running. targetname must name an element in the window's name scope whose Background is
        /// a SolidColorBrush.
        /// </summary>
        public static void SetDynamicColorBackground(Window window, string targetname)
        {
            if (window == null)
                return;

            if (_WindowDynamicBgStarted)
                return;

            double speed = 1.0;
            int colorindex = 0;
            // Eight colours; the fourth and fifth are equal, so that step holds the colour still
            // for one period.
            Color[] colors = new Color[] {
				Color.FromRgb(15,3,3),
				Color.FromRgb(18,4,17),
				Color.FromRgb(4,4,18), 
				Color.FromRgb(4,18,17),
				Color.FromRgb(4,18,17),
				Color.FromRgb(17,18,4),
				Color.FromRgb(23,4,4),
				Colors.Black};

            //Animation
            var storyboard = new Storyboard();
            foreach (var color in colors)
            {
                var animation = new ColorAnimation();
                animation.To = color;
                animation.Duration = TimeSpan.FromSeconds(speed);
                // Each step starts when the previous one ends. With speed 1.0, step k runs from k
                // to k+1 seconds, so the eight steps chain over 8 seconds and finish on black.
                animation.BeginTime = TimeSpan.FromSeconds(speed * colorindex);
                animation.AutoReverse = false;

                colorindex++;

                Storyboard.SetTargetName(animation, targetname);
                // The path goes into the Background brush's Color, so it cannot resolve unless
                // Background is a SolidColorBrush.
                Storyboard.SetTargetProperty(animation, new PropertyPath("(Background).(SolidColorBrush.Color)"));
                storyboard.Children.Add(animation);
            }

            _WindowDynamicBgStarted = true;
            // Storyboard AutoReverse plays the 8-second sequence backwards before each repeat. The
            // colours go forward and back, forever.
            storyboard.AutoReverse = true;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Begin(window);

            storyboard.Completed += delegate(object o, EventArgs e)
            {
                _WindowDynamicBgStarted = false;
            };
        }

        /// <summary>
        /// A null brush gives null. Otherwise there is one stop per gradient stop, in order,
        /// keeping offset and RGB and dropping alpha. A brush with no stops gives an empty list.
        /// </summary>
        public static List<RzPatternStop> ToPatternStops(LinearGradientBrush brush)
        {
            if (brush == null)
                return null;

            var results = new List<RzPatternStop>();
            foreach (var item in brush.GradientStops)
            {
                RzPatternStop value = new RzPatternStop(item.Color.R, item.Color.G, item.Color.B, item.Offset);
                results.Add(value);
            }
            return results;
        }

        /// <summary>
        /// Same conversion into an RzPatternItem's Stops. A null brush gives an empty item instead
        /// of null.
        /// </summary>
        public static RzPatternItem ToPatternItem(LinearGradientBrush brush)
        {
            RzPatternItem item = new RzPatternItem();
            if (brush != null)
            {
                foreach (var stop in brush.GradientStops)
                {
                    item.Stops.Add(new RzPatternStop(stop.Color.R, stop.Color.G, stop.Color.B, stop.Offset));
                }
            }
            return item;
        }

        /// <summary>
        /// Alpha is always 255; only R, G and B are read from the item.
        /// </summary>
        public static System.Windows.Media.Color ToColor(Ixtelin.ChromaCoreManager.Common.RzRgbItem value)
        {
            System.Windows.Media.Color col = new System.Windows.Media.Color()
            {
                A = 255,
                R = value.R,
                G = value.G,
                B = value.B,
            };
            return col;
        }

        /// <summary>
        /// Same as ToRgbItem with isnullvalue false; alpha is dropped.
        /// </summary>
        public static Ixtelin.ChromaCoreManager.Common.RzRgbItem TRgbItem(System.Windows.Media.Color value)
        {
            Ixtelin.ChromaCoreManager.Common.RzRgbItem val = new Ixtelin.ChromaCoreManager.Common.RzRgbItem(value.R, value.G, value.B, false);
            return val;
        }

        /// <summary>
        /// The opacity byte becomes the alpha channel, from 0 (transparent) to 255 (opaque). A new
        /// brush is made on each call.
        /// </summary>
        public static System.Windows.Media.Brush ToSolidColorBrush(Ixtelin.ChromaCoreManager.Common.RzRgbItem value, byte opacity)
        {
            System.Windows.Media.Color col = new System.Windows.Media.Color()
            {
                A = opacity,
                R = value.R,
                G = value.G,
                B = value.B,
            };
            return new System.Windows.Media.SolidColorBrush(col);
        }

        /// <summary>
        /// Builds a left-to-right horizontal gradient across the vertical middle. A null list gives
        /// null, but an empty list gives a brush with no stops.
        /// </summary>
        public static LinearGradientBrush ToGradient(List<RzPatternStop> items)
        {
            if (items == null)
                return null;

            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new System.Windows.Point(0, 0.5);
            brush.EndPoint = new System.Windows.Point(1, 0.5);

            foreach (var item in items)
            {
                brush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(item.Color.R, item.Color.G, item.Color.B), item.Stop));
            }

            return brush;
        }

        /// <summary>
        /// Same layout as the list overload, but it returns null when the pattern is null or has no
        /// stops. SetPresetPatterns relies on this to skip empty presets.
        /// </summary>
        public static LinearGradientBrush ToGradient(RzPatternItem pattern)
        {
            if (pattern == null)
                return null;

            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new System.Windows.Point(0, 0.5);
            brush.EndPoint = new System.Windows.Point(1, 0.5);

            foreach (var item in pattern.Stops)
            {
                brush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(item.Color.R, item.Color.G, item.Color.B), item.Stop));
            }
            if (brush.GradientStops.Count > 0)
                return brush;
            return null;
        }

        /// <summary>
        /// Frozen preview brushes added by SetPresetPatterns, in preset order, and indexed in
        /// parallel with RzPresetPatterns.
        /// </summary>
        static private List<LinearGradientBrush> _PresetPatterns = new List<LinearGradientBrush>();
        public static List<LinearGradientBrush> PresetPatterns
        {
            get { return _PresetPatterns; }
        }

        public static List<RzPresetPattern> RzPresetPatterns { get; private set; }
        
        /// <summary>
        /// Adds one item per preset, shown only through its Foreground brush, up to the shorter of
        /// the two lists. Item i then stands for preset i.
        /// </summary>
        public static void PopulatePresetPatterns(ComboBox cmb)
        {
            if (cmb == null || RzPresetPatterns == null || _PresetPatterns == null)
                return;

            cmb.Items.Clear();
            for (int i = 0; i < RzPresetPatterns.Count() && i < _PresetPatterns.Count(); i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Foreground = _PresetPatterns[i];
                cmb.Items.Add(cbi);
            }
        }

        /// <summary>
        /// Finds patternid in the given list ignoring case, then returns the brush at the same
        /// index in _PresetPatterns. Example: if id "b" matches patterns[1], the result is
        /// _PresetPatterns[1]. An empty id, no match or an index past the brush list gives null.
        /// </summary>
        public static LinearGradientBrush ToGradient(List<RzPresetPattern> patterns, string patternid)
        {
            if (string.IsNullOrEmpty(patternid))
                return null;

            int idx = -1 ;
            for (int i = 0; i < patterns.Count; i++)
            {
                if (string.Compare(patterns[i].Id, patternid, true) == 0)
                {
                    idx = i;
                    break;
                }
            }
            if(idx >= 0 && idx < _PresetPatterns.Count)
            {
                return _PresetPatterns[idx];
            }
            return null;
        }

        /// <summary>
        /// Maps a combo index back to an id. 0 to Count-1 give the preset's Id, Count gives the
        /// custom marker, and anything else (such as -1 for no selection) gives "". With three
        /// presets, index 3 returns XMLV_CUSTOM.
        /// </summary>
        public static string ToPatternId(int value)
        {
            var patterns = RzPresetPatterns;
            if (value >= 0 && value < patterns.Count)
            {
                return patterns[value].Id;
            }
            else if (value == patterns.Count)
                return Ixtelin.ChromaCoreManager.Common.XMLDefines.XMLV_CUSTOM;
            else
                return "";
                
        }

        /// <summary>
        /// Stores a copy of the list. It freezes each non-empty brush before adding it, which makes
        /// the brush immutable and shareable across threads.
        /// </summary>
        public static void SetPresetPatterns(List<RzPresetPattern> patterns)
        {
            RzPresetPatterns = patterns != null ? patterns.ToList() : null;

            if (patterns != null)
            {
                foreach (var item in patterns)
                {
                    LinearGradientBrush brush = ToGradient(item.Pattern);
                    if(brush != null)
                    {
                        brush.Freeze();
                        _PresetPatterns.Add(brush);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of ToPatternId. The custom marker gives Count, a preset id gives its index, and
        /// null, empty, unknown or no presets give -1. These comparisons are case-sensitive.
        /// </summary>
        public static int ToPatternIndex(string value)
        {
            var patterns = RzPresetPatterns;
            if (patterns == null || patterns.Count <= 0)
                return -1;

            if (string.IsNullOrEmpty(value))
                return -1;

            if (string.Compare(value,  Ixtelin.ChromaCoreManager.Common.XMLDefines.XMLV_CUSTOM) == 0)
            {
                return patterns.Count;
            }

            for (int i = 0; i < patterns.Count; i++)
            {
                if (string.Compare(value, patterns[i].Id) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends a space after every element, the last included: {"a","b"} gives "a b ".
        /// </summary>
        public static string ConvertStringArrayToString(string[] array)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string value in array)
            {
                builder.Append(value);
                builder.Append(' ');
            }
            return builder.ToString();
        }

        /// <summary>
        /// The enum member's name is used directly as the localization key.
        /// </summary>
        public static string ToTranslatedString(Ixtelin.ChromaCoreManager.Common.RzEndTypes endtype)
        {
            //Use reflection to convert the RzEndTypes enum directly to XmlKey
            string key = endtype.ToString();
            return LocalizationManager.GetString(key);
        }

        /// <summary>
        /// Adds one item per RzEndTypes value except NONE, with translated text as Content and the
        /// enum value in Tag for the lookups below.
        /// </summary>
        public static void PopulateWithEndTypes(ComboBox cmb)
        {
            if (cmb == null)
                return;

            cmb.Items.Clear();
            foreach (Ixtelin.ChromaCoreManager.Common.RzEndTypes item in Enum.GetValues(typeof(Ixtelin.ChromaCoreManager.Common.RzEndTypes)))
            {
                if (item != RzEndTypes.NONE)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = ToTranslatedString(item);
                    cbi.Tag = item;
                    cmb.Items.Add(cbi);
                }
            }
        }

        /// <summary>
        /// Returns NONE when nothing is selected or the selected item's Tag is not an RzEndTypes.
        /// </summary>
        public static Ixtelin.ChromaCoreManager.Common.RzEndTypes GetEndType(ComboBox cmb)
        {
            if (cmb != null && cmb.SelectedItem != null)
            {
                ComboBoxItem cbi = cmb.SelectedItem as ComboBoxItem;
                if (cbi.Tag is Ixtelin.ChromaCoreManager.Common.RzEndTypes)
                {
                    return (Ixtelin.ChromaCoreManager.Common.RzEndTypes)(cbi).Tag;
                }

            }
            return RzEndTypes.NONE;
        }

        /// <summary>
        /// The foreach casts every item to ComboBoxItem, which matches what PopulateWithEndTypes
        /// adds. NONE, null or an empty combo gives null.
        /// </summary>
        public static ComboBoxItem GetEndTypeItem(ComboBox cmb, Ixtelin.ChromaCoreManager.Common.RzEndTypes endtype)
        {
            if (cmb == null || cmb.Items.Count == 0 || endtype == RzEndTypes.NONE)
                return null;

            foreach (ComboBoxItem cbi in cmb.Items)
            {
                if (cbi.Tag is Ixtelin.ChromaCoreManager.Common.RzEndTypes)
                {
                    var type = (Ixtelin.ChromaCoreManager.Common.RzEndTypes)cbi.Tag;
                    if (type == endtype)
                        return cbi;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the item whose Tag equals endtype. If none matches, which includes NONE since it
        /// is never added, the selection is cleared to -1.
        /// </summary>
        public static void SetEndType(ComboBox cmb, Ixtelin.ChromaCoreManager.Common.RzEndTypes endtype)
        {
            if (cmb != null)
            {
                foreach (var item in cmb.Items)
                {
                    ComboBoxItem cbi = item as ComboBoxItem;
                    if (cbi.Tag is Ixtelin.ChromaCoreManager.Common.RzEndTypes)
                    {
                        var type = (Ixtelin.ChromaCoreManager.Common.RzEndTypes)cbi.Tag;
                        if (type == endtype)
                        {
                            cmb.SelectedItem = cbi;
                            return;
                        }
                    }
                }
                cmb.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Compares with the custom marker ignoring case. A null id does not compare equal, so it
        /// gives false.
        /// </summary>
        public static bool IsCustomPatternId(string patternid)
        {
            return 0 == string.Compare(Ixtelin.ChromaCoreManager.Common.XMLDefines.XMLV_CUSTOM, patternid, true);
        }

        /// <summary>
        /// Passes isnullvalue through to the RGB item; alpha is dropped.
        /// </summary>
        public static Ixtelin.ChromaCoreManager.Common.RzRgbItem ToRgbItem(System.Windows.Media.Color value, bool isnullvalue)
        {
            return new Ixtelin.ChromaCoreManager.Common.RzRgbItem(value.R, value.G, value.B, isnullvalue);
        }

        /// <summary>
        /// Set once in the static constructor and reused for each upward focus move.
        /// </summary>
        public static TraversalRequest FocusDirection { get; private set; }

    }
}
