/*
 * Base control for a stats panel. Derived controls call InitializeStatsPanel to lay the panel out
 * and SetControls to supply the text block that SetHoursPlayed fills. SetHoursPlayed splits a
 * fractional hour count into whole hours and minutes and formats them from localized resource
 * strings. Until a non-null text block is supplied, SetHoursPlayed does nothing.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Ixtelin.DataTracking.Logs;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    public class ZenmeMexPanelBase : UserControl
    {
        #region protected properties

        /// <summary>
        /// Receives the formatted play time and stays null unless SetControls or a derived class
        /// assigns it.
        /// </summary>
        protected TextBlock _HoursPlayed;

        #endregion protected properties
        
        #region protected functions

        protected void InitializeStatsPanel()
        {
            this.Background = Brushes.Transparent;

            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            this.Margin = new Thickness(0, 56, 0, 0);

        }

        protected void SetControls(TextBlock hoursplayed)
        {
            _HoursPlayed = hoursplayed;
        }

        #endregion protected functions

        #region public functions

        public void SetHoursPlayed(double value)
        {
            if (_HoursPlayed != null)
            {
                double timeremainingminutes = 0d;
                int hoursplayedint = 0;
                timeremainingminutes = 0d;
                int minuteplayedint = 0;
                // Zero, negative or NaN input fails this test and shows as 0 hours 0 minutes.
                // Example: 2.75 gives 165 minutes, which is 2 whole hours with 45 minutes left,
                // and floors to 45 minutes.
                if (value > 0d)
                {
                    timeremainingminutes = value * 60d;
                    hoursplayedint = (int)(timeremainingminutes / 60d);
                    timeremainingminutes -= (double)(hoursplayedint * 60);
                    minuteplayedint = (int)System.Math.Floor(timeremainingminutes);
                }

                // Neutral or English UI cultures use a format that also takes singular or plural
                // unit words for hours and minutes; any other culture gets a format with just the
                // two numbers.
                if (LocalizationManager.UICulture.IsNeutralCulture || String.Compare(LocalizationManager.UICulture.TwoLetterISOLanguageName, "en") == 0)
                {
                    _HoursPlayed.Text = String.Format(LocalizationManager.ResourceManager.GetString("TIME_PLAYED_ENGLISH_text"),
                        hoursplayedint,
                        hoursplayedint == 1 ? LocalizationManager.ResourceManager.GetString("TIME_PLAYED_HOUR")
                        : LocalizationManager.ResourceManager.GetString("TIME_PLAYED_HOURS"),
                        minuteplayedint,
                        minuteplayedint == 1 ? LocalizationManager.ResourceManager.GetString("TIME_PLAYED_MINUTE")
                        : LocalizationManager.ResourceManager.GetString("TIME_PLAYED_MINUTES"));
                }
                else
                {
                    _HoursPlayed.Text = String.Format(LocalizationManager.ResourceManager.GetString("TIME_PLAYED_text"),
                        hoursplayedint, minuteplayedint);
                }
                // The block is made visible on every call, including when the value is zero.
                _HoursPlayed.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion public functions
    }
}
