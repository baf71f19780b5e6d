/*
 * Shows one color as the fill of EffectRec and keeps the last chosen color in _Brush, so the fill
 * can briefly show a selected or transparent "random" state and later return to it. ColorValue,
 * ColorRgbHex and SetColor each build a new brush and apply it at once; IsSelected and RectBrush
 * change only the fill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzColorRichIndicator.xaml
    /// </summary>
    public partial class RzColorRichIndicator : UserControl
    {
        public RzColorRichIndicator()
        {
            this.InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Last color set through ColorValue, ColorRgbHex or SetColor; IsRandom = false restores
        /// the fill from it and the color getters read it, so it stays null until one of those has
        /// run.
        /// </summary>
        SolidColorBrush _Brush = null;

        bool _IsSelected = false;
        [Browsable(true)]
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                _IsSelected = value;
                // Selection replaces the whole fill with lime or white, and deselecting does not
                // bring the stored color back.
                if (value == true) { EffectRec.Fill = Brushes.Lime; }
                else { EffectRec.Fill = Brushes.White; }
            }
        }

        [Browsable(true)]
        public bool IsRandom
        {
            // This is a reference comparison with the shared Brushes.Transparent instance, so it
            // is true only after IsRandom = true or after RectBrush is set to that same brush.
            get => EffectRec.Fill == Brushes.Transparent;
            set
            {
                if (value == true)
                {
                    EffectRec.Fill = Brushes.Transparent;
                }
                else
                {
                    EffectRec.Fill = _Brush;

                }
            }
        }

        [Browsable(true)]
        public Color ColorValue
        {
            get => _Brush.Color;
            set
            {
                _Brush = new SolidColorBrush(value);
                EffectRec.Fill = _Brush;
            }
        }

        [Browsable(true)]
        public Brush RectBrush
        {
            get { return EffectRec.Fill; }
            set { EffectRec.Fill = value; }
        }

        public string ColorRgbHex
        {
            // Returns six hex digits with no '#' and no alpha, e.g. R=16, G=32, B=48 gives
            // "102030".
            get => string.Format("{0:X2}{1:X2}{2:X2}", _Brush.Color.R, _Brush.Color.G, _Brush.Color.B);
            set
            {
                // Remove the Alpha channel (2 characters) from the string, if given -> "AAB1B2B3" is converted to "#FFB1B2B3"
                string newstring = value.Replace("#", "");
                if(newstring.Length >= 8)
                {
                    newstring = newstring.Remove(0, 2);
                }
                // Input without alpha, such as "#102030", becomes "102030" and then "#FF102030",
                // so the resulting color is opaque.
                newstring = "#FF" + newstring;

                Color tempcolor = (Color)ColorConverter.ConvertFromString(newstring);
                _Brush = new SolidColorBrush(tempcolor);
                EffectRec.Fill = _Brush;
            }
        }

        public void SetColor(byte r, byte g, byte b)
        {
            Color temp = new Color();
            temp.A = 255;
            temp.R = r;
            temp.G = g;
            temp.B = b;
            _Brush = new SolidColorBrush(temp);
            EffectRec.Fill = _Brush;
        }

    }
}
