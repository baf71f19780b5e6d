using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;

namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// Process-wide palette shared by all views. COLORS starts with eight entries, and ReplaceLast
    /// keeps that count. Every change raises OnValueChanged with a null sender.
    /// </summary>
    public static class RZSHAREDPALETTE
    {
        public static List<Color> COLORS = new List<Color>();
        /// <summary>
        /// Same ARGB as NullColorValue, kept as both a brush and a color; change both together.
        /// </summary>
        public static SolidColorBrush NullPatternValue = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF2D2D2D");
        public static Color NullColorValue = (Color)ColorConverter.ConvertFromString("#FF2D2D2D");
        private static EventHandler _valueChanged = null;
        private static System.Windows.Media.LinearGradientBrush _CustomGradientBrush = null;
        private static bool _IsCustomBrushAvailable = false;

        static RZSHAREDPALETTE()
        {            
            RZSHAREDPALETTE.COLORS.Add(Colors.Red);
            RZSHAREDPALETTE.COLORS.Add(Colors.Orange);
            RZSHAREDPALETTE.COLORS.Add(Colors.Yellow);
            RZSHAREDPALETTE.COLORS.Add(Colors.Lime);
            RZSHAREDPALETTE.COLORS.Add(Colors.Cyan);
            RZSHAREDPALETTE.COLORS.Add(Colors.Blue);
            RZSHAREDPALETTE.COLORS.Add(Colors.Purple);
            RZSHAREDPALETTE.COLORS.Add(Colors.Magenta);
            
        }
        
        /// <summary>
        /// An out-of-range index leaves COLORS untouched, but listeners are still notified.
        /// </summary>
        public static void SetColor(int index, Color value) {
            if(index >= 0 && index < RZSHAREDPALETTE.COLORS.Count())
                RZSHAREDPALETTE.COLORS[index] = value;

            if(RZSHAREDPALETTE._valueChanged == null)
                return;
            RZSHAREDPALETTE._valueChanged(null, new EventArgs());
        }

        /// <summary>
        /// Drops the entry at index 0 and appends value at the end, so the count stays the same and
        /// the oldest entry goes. Throws if COLORS is empty.
        /// </summary>
        public static void ReplaceLast(Color value) {
            RZSHAREDPALETTE.COLORS.RemoveAt(0);
            RZSHAREDPALETTE.COLORS.Add(value);
            if (RZSHAREDPALETTE._valueChanged == null)
                return;
            RZSHAREDPALETTE._valueChanged(null, new EventArgs());
        }

        public static event EventHandler OnValueChanged
        {
            // Lock-free subscribe: if another thread swaps the delegate between the read and the
            // exchange, retry with the newer value.
            add {
                EventHandler current = RZSHAREDPALETTE._valueChanged;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref RZSHAREDPALETTE._valueChanged, updated, expected);
                } while (current != expected);
            }
            remove {
                EventHandler current = RZSHAREDPALETTE._valueChanged;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref RZSHAREDPALETTE._valueChanged, updated, expected);
                } while (current != expected);
            }
        }
        
        public static bool IsCustomBrushAvailable {
            get {
                return _IsCustomBrushAvailable;
            }

            set {
                _IsCustomBrushAvailable = value;
            }
        }

        /// <summary>
        /// The getter never returns null: an unset or null field is replaced by a new empty brush.
        /// </summary>
        public static LinearGradientBrush CustomGradientBrush {
            get {
                if (_CustomGradientBrush == null)
                    _CustomGradientBrush = new LinearGradientBrush();

                return _CustomGradientBrush;
            }
            set {
                // A non-null assignment marks the brush as available; nothing here sets it back to
                // false.
                if (_IsCustomBrushAvailable == false && value != null)
                    _IsCustomBrushAvailable = true;

                _CustomGradientBrush = value;
            }
        }
    }
}
