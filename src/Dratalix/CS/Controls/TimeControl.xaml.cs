/*
 * Shows a time of day in three two-digit text boxes and keeps a TimeSpan Value in step with the
 * integer dependency properties Hours, Minutes and Seconds. Setting Value splits it into the three
 * parts. Each part whose stored value changes then rebuilds Value from all three, so the two
 * callbacks feed each other until no part changes. Keyboard input is filtered in PreviewKeyDown:
 * only digit, navigation and modifier keys reach the boxes. Up and Down step the part of the box
 * that has focus and wrap around at the limits, which TimePartAsText also uses to cap numbers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Dratalix.CS.Controls
{
    /// <summary>
    /// Control zum Anzeigen und Editieren einer Anzeigezeit im Format: HH:mm:ss; Stunde, Minute und Sekunde wird je einzeln anzeigt
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// The default value is zero, matching Hours, Minutes and Seconds. A default value never
        /// triggers the callback, so Hours, Minutes and Seconds stay 0 until Value is first set.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                                                                                              typeof(System.TimeSpan),
                                                                                              typeof(TimeControl),
                                                                                              new UIPropertyMetadata(TimeSpan.Zero, new PropertyChangedCallback(OnProperty_ValueChanged)));


        /// <summary>
        /// Names under which the three part properties below are registered.
        /// </summary>
        public const string sPROPERTY_NAME_HOURS = "Hours";
        public const string sPROPERTY_NAME_MINUTES = "Minutes";
        public const string sPROPERTY_NAME_SECONDS = "Seconds";
        private const string sPROPERTY_NAME_VALUE = "Value";

        /// <summary>
        /// Each part defaults to 0 and shares one callback, which rebuilds Value from all three
        /// parts whichever one changed.
        /// </summary>
        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(sPROPERTY_NAME_HOURS,
                                                                                              typeof(int),
                                                                                              typeof(TimeControl),
                                                                                              new UIPropertyMetadata(0, new PropertyChangedCallback(OnProperty_TimePartChanged)));

        public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register(sPROPERTY_NAME_MINUTES,
                                                                                                typeof(int),
                                                                                                typeof(TimeControl),
                                                                                                new UIPropertyMetadata(0, new PropertyChangedCallback(OnProperty_TimePartChanged)));

        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(sPROPERTY_NAME_SECONDS,
                                                                                                typeof(int),
                                                                                                typeof(TimeControl),
                                                                                                new UIPropertyMetadata(0, new PropertyChangedCallback(OnProperty_TimePartChanged)));


        /// <summary>
        /// Inclusive limits for each part: the arrow keys wrap between them, and TimePartAsText
        /// caps values at the maxima.
        /// </summary>
        public const int nMAX_HOURS = 23;
        public const int nMIN_HOURS = 0;

        public const int nMAX_MINUTES = 59;
        public const int nMIN_MINUTES = 0;

        public const int nMAX_SECONDS = 59;
        public const int nMIN_SECONDS = 0;


        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeControl()
        {
            // InitializeComponent must run first because it creates tbHours, tbMinutes and
            // tbSeconds from the XAML; before it they are null.
            InitializeComponent();

            // Set max. lenght for every text box
            tbHours.MaxLength = 2;
            // Two characters allow texts such as 99, which TimePartAsText.ConvertBack caps at 23
            // for hours or 59 for minutes and seconds.
            tbMinutes.MaxLength = 2;
            tbSeconds.MaxLength = 2;

            // Eventhandler
            tbHours.PreviewKeyDown += new KeyEventHandler(OnTextBox_PreviewKeyDown);
            tbMinutes.PreviewKeyDown += new KeyEventHandler(OnTextBox_PreviewKeyDown);
            tbSeconds.PreviewKeyDown += new KeyEventHandler(OnTextBox_PreviewKeyDown);
        }


        /// <summary>
        /// Dependencyproperty of the time. This property represents the time.
        /// </summary>
        public System.TimeSpan Value
        {
            get
            {
                return (System.TimeSpan)this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }


        /// <summary>
        /// Is called when the property Value was changed.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnProperty_ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback belongs to a property registered on TimeControl, so obj is a
            // TimeControl or a subclass of it.
            TimeControl tc = obj as TimeControl;

            // The parts are set one at a time, and each change rebuilds Value from the current
            // parts. Going from 00:00:00 to 10:20:30 passes through 10:00:00 and 10:20:00, and
            // each nested Value callback finds its parts unchanged, so the chain ends at 10:20:30.
            // TimeSpan.Hours leaves out whole days, so 1.02:03:04 set over 00:00:00 ends as
            // 02:03:04.
            tc.Hours = ((TimeSpan)e.NewValue).Hours;
            tc.Minutes = ((TimeSpan)e.NewValue).Minutes;
            tc.Seconds = ((TimeSpan)e.NewValue).Seconds;
        }


        /// <summary>
        /// Dependencyproperty for the hour part.
        /// </summary>
        public int Hours
        {
            get
            {
                return (int)this.GetValue(HoursProperty);
            }
            set
            {
                this.SetValue(HoursProperty, value);
            }
        }


        /// <summary>
        /// Dependencyproperty for the minute part.
        /// </summary>		
        public int Minutes
        {
            get
            {
                return (int)this.GetValue(MinutesProperty);
            }
            set
            {
                this.SetValue(MinutesProperty, value);
            }
        }


        /// <summary>
        /// DependencyProperty for the second part.
        /// </summary>	
        public int Seconds
        {
            get
            {
                return (int)this.GetValue(SecondsProperty);
            }
            set
            {
                this.SetValue(SecondsProperty, value);
            }
        }


        private static void OnProperty_TimePartChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TimeControl tc = obj as TimeControl;
            // new TimeSpan carries out-of-range parts over. For example, Hours 25 gives
            // 1.01:00:00, the Value callback writes back Hours 1, and both settle at 01:00:00.
            tc.Value = new TimeSpan(tc.Hours, tc.Minutes, tc.Seconds);
        }


        private void OnTextBox_PreviewKeyDown(object sender, KeyEventArgs args)
        {
            TextBox txtBox = sender as TextBox;

            // Marking the key handled in the preview phase stops the TextBox from processing it,
            // so letters and punctuation never reach the text.
            if (!IsValidKey(args.Key))
            {
                args.Handled = true;
                return;
            }

            #region Increase | Decrease

            string sName = txtBox.Name;

            // The boxes are matched by Name rather than by reference.
            bool fIsTextBox_Hours = tbHours.Name.Equals(sName);
            bool fIsTextBox_Minutes = tbMinutes.Name.Equals(sName);
            bool fIsTextBox_Seconds = tbSeconds.Name.Equals(sName);

            if (fIsTextBox_Hours)
            {
                // Up and Down pass IsValidKey as system keys and are not marked handled, so the
                // box still receives them after the step.
                if (args.Key == Key.Up)
                {
                    // Stepping wraps: Up at 23 gives 0 and Down at 0 gives 23. Because of the >=
                    // test, a value above the maximum also goes to 0 on Up.
                    if (Hours >= nMAX_HOURS)
                    {
                        Hours = nMIN_HOURS;
                    }
                    else
                    {
                        // Hours++ reads and writes the dependency property, so the part callback
                        // rebuilds Value; 10:20:30 becomes 11:20:30.
                        Hours++;
                    }
                }
                else if (args.Key == Key.Down)
                {
                    if (Hours <= nMIN_HOURS)
                    {
                        Hours = nMAX_HOURS;
                    }
                    else
                    {
                        Hours--;
                    }
                }
            }
            else if (fIsTextBox_Minutes)
            {
                if (args.Key == Key.Up)
                {
                    // Minutes wrap between 59 and 0 with no carry into Hours, so Up at 10:59:00
                    // gives 10:00:00.
                    if (Minutes >= nMAX_MINUTES)
                    {
                        Minutes = nMIN_MINUTES;
                    }
                    else
                    {
                        Minutes++;
                    }
                }
                else if (args.Key == Key.Down)
                {
                    if (Minutes <= nMIN_MINUTES)
                    {
                        Minutes = nMAX_MINUTES;
                    }
                    else
                    {
                        Minutes--;
                    }
                }
            }
            else if (fIsTextBox_Seconds)
            {
                if (args.Key == Key.Up)
                {
                    // Seconds wrap between 59 and 0 in the same way, with no carry into Minutes.
                    if (Seconds >= nMAX_SECONDS)
                    {
                        Seconds = nMIN_SECONDS;
                    }
                    else
                    {
                        Seconds++;
                    }
                }
                else if (args.Key == Key.Down)
                {
                    if (Seconds <= nMIN_SECONDS)
                    {
                        Seconds = nMAX_SECONDS;
                    }
                    else
                    {
                        Seconds--;
                    }
                }
            }

            #endregion
        }


        /// <summary>
        /// Check the key.
        /// </summary>
        /// <param name="_key">Given key of the user</param>
        /// <remarks>
        /// Only digits and system key allowed (like cursor).
        /// </remarks>
        private bool IsValidKey(Key _key)
        {
            bool fValid = false;

            if (IsDigit(_key) || IsSystemKey(_key))
            {
                fValid = true;
            }

            return fValid;
        }


        /// <summary>
        /// Checks if the given key contains a digit.
        /// </summary>
        /// <param name="_key">Key to be checked for digit.</param>
        private bool IsDigit(Key _key)
        {
            bool fIsDigit = false;

            // Each range depends on the Key enum listing D0 to D9 and NumPad0 to NumPad9 in order,
            // so each comparison covers exactly ten keys.
            if ((Key.D0 <= _key && _key <= Key.D9)		// x0 - x9 digits in numeric input
                || (Key.NumPad0 <= _key && _key <= Key.NumPad9)	// NumPad digits
              )
            {
                fIsDigit = true;
            }

            return fIsDigit;
        }


        /// <summary>
        /// Checks if the given key is a system-key.
        /// </summary>
        /// <param name="_key">Key to be checked for system-key.</param>
        private bool IsSystemKey(Key _key)
        {
            bool fIsSysKey = false;

            // WPF reports Key.System while Alt is held, so Alt shortcuts get through; Capital is
            // Caps Lock. Any key not in this list, such as Home, End or Space, is blocked.
            if (_key == Key.Escape
                || _key == Key.Tab
                || _key == Key.Capital
                || _key == Key.LeftShift
                || _key == Key.LeftCtrl
                || _key == Key.LWin
                || _key == Key.LeftAlt
                || _key == Key.RightAlt
                || _key == Key.RightCtrl
                || _key == Key.RightShift
                || _key == Key.Left
                || _key == Key.Up
                || _key == Key.Down
                || _key == Key.Right
                || _key == Key.Return
                || _key == Key.Back
                || _key == Key.Delete
                || _key == Key.System
              )
            {
                fIsSysKey = true;
            }

            return fIsSysKey;
        }

    }
}
