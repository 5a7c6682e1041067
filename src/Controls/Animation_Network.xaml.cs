/*
 * Drives the network-status animation of this user control from bound dependency properties. The
 * constructor clones each storyboard resource so every control instance owns its own copies, then
 * hides the status visuals. Changing ExcutingStep or TestResult sends the new string to
 * PlayAnimation, which removes the storyboards that would clash and begins the one matching the
 * string. WirelessStep sets four wireless scale transforms to one of six sizes, and ScaleX and
 * ScaleY size the whole control once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



namespace NorlaFen.Controls
{
    public partial class Animation_Network : UserControl
    {
        /// <summary>
        /// String step name that selects an animation; every change is passed to PlayAnimation. WPF
        /// only raises the callback when the value actually changes, so setting the same step twice
        /// in a row does not restart its storyboard.
        /// </summary>
        public static readonly DependencyProperty ExcutingStepProperty =
            DependencyProperty.Register("ExcutingStep", typeof(string), typeof(Animation_Network),
            new PropertyMetadata(OnExcutingStepChanged));

        /// <summary>
        /// Shares PlayAnimation with ExcutingStep, so either property accepts any of the step
        /// strings. It is meant for the three test-result cases, which leave the running connection
        /// storyboard in place.
        /// </summary>
        public static readonly DependencyProperty TestResultProperty =
            DependencyProperty.Register("TestResult", typeof(string), typeof(Animation_Network),
            new PropertyMetadata(OnResultChanged));

      
        /// <summary>
        /// Per-instance storyboard clones, filled in by the constructor. PlayAnimation starts and
        /// stops only these copies, never the shared resources they were cloned from.
        /// </summary>
        private Storyboard _scannetwork;
        private Storyboard _brokennetwork;
        private Storyboard _directconnection;
        private Storyboard _modemconnection;
        private Storyboard _wirelessconnection;
        private Storyboard _directwirelessconnection;
        private Storyboard _testok;
        private Storyboard _testfail;
        private Storyboard _testunknown;
       
        /// <summary>
        /// The storyboards must be loaded after InitializeComponent, because FindResource needs the
        /// resources it declares. Any missing key makes FindResource throw, and construction fails.
        /// </summary>
        public Animation_Network()
        {
            InitializeComponent();
            _scannetwork = (Storyboard)this.FindResource("gathering_data");
            // Cloning gives this instance storyboards of its own, so Begin and Remove here do not
            // reach other Animation_Network controls that share the same resource.
            _scannetwork = _scannetwork.Clone();
            // The clone is stored under a key made from the control's Name plus a suffix.
            // ResourceDictionary.Add throws if that key already exists in this control's
            // Resources.
            this.Resources.Add(this.Name + "_scannetwork", _scannetwork);

            _brokennetwork = (Storyboard)this.FindResource("connection_broken");
            _brokennetwork = _brokennetwork.Clone();
            this.Resources.Add(this.Name + "_brokennetwork", _brokennetwork);

            _directconnection = (Storyboard)this.FindResource("Connection_direct");
            _directconnection = _directconnection.Clone();
            this.Resources.Add(this.Name + "_directconnection", _directconnection);

            _modemconnection = (Storyboard)this.FindResource("Connection_modem");
            _modemconnection = _modemconnection.Clone();
            this.Resources.Add(this.Name + "_modemconnection", _modemconnection);

            _wirelessconnection = (Storyboard)this.FindResource("connection_wireless");
            _wirelessconnection = _wirelessconnection.Clone();
            this.Resources.Add(this.Name + "_wirelessconnection", _wirelessconnection);

            _directwirelessconnection = (Storyboard)this.FindResource("Connection_direct_wireless");
            _directwirelessconnection = _directwirelessconnection.Clone();
            this.Resources.Add(this.Name + "_directwirelessconnection", _directwirelessconnection);

            _testok = (Storyboard)this.FindResource("TestOK");
            _testok = _testok.Clone();
            this.Resources.Add(this.Name + "_testok", _testok);

            _testfail = (Storyboard)this.FindResource("TestFail");
            _testfail = _testfail.Clone();
            this.Resources.Add(this.Name + "_testfail", _testfail);

            _testunknown = (Storyboard)this.FindResource("TestUnknown");
            _testunknown = _testunknown.Clone();
            this.Resources.Add(this.Name + "_testunknown", _testunknown);

            // These elements start hidden. PlayAnimation never changes Visibility itself, so any
            // element shown later has to be made visible by a storyboard.
            magnifier.Visibility = System.Windows.Visibility.Hidden;
            OK.Visibility = System.Windows.Visibility.Hidden;
            Fail.Visibility = System.Windows.Visibility.Hidden;
            Unknown.Visibility = System.Windows.Visibility.Hidden;
            Direct_connection_canvas.Visibility = System.Windows.Visibility.Hidden;
            wireless_direct_connection_canvas.Visibility = System.Windows.Visibility.Hidden;
            modem_connection_canvas.Visibility = System.Windows.Visibility.Hidden;
            wireless_connection_canvas.Visibility = System.Windows.Visibility.Hidden;
            globe_color.Visibility = System.Windows.Visibility.Hidden;
            unknow_broken_hide_bckgrnd.Visibility = System.Windows.Visibility.Hidden;
            
        }

        /// <summary>
        /// Static callback shared by every instance: d is the control whose property changed, and
        /// e.NewValue is the new step string, which can be null.
        /// </summary>
        private static void OnExcutingStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string information = (String)e.NewValue;
            // The type check guards the cast below. A null or unknown string still reaches
            // PlayAnimation, where it matches no case and does nothing.
            if (d != null && d is Animation_Network)
            {
                Animation_Network.PlayAnimation(information, (Animation_Network)d);
            }
        }

        public string ExcutingStep
        {
            get { return (string)this.GetValue(ExcutingStepProperty); }
            set { this.SetValue(ExcutingStepProperty, value); }
        }

        /// <summary>
        /// Identical to OnExcutingStepChanged: the result string goes through the same switch, so
        /// it can also start connection or scanning storyboards.
        /// </summary>
        private static void OnResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string step = (String)e.NewValue;
            if (d != null && d is Animation_Network)
            {
                Animation_Network.PlayAnimation(step, (Animation_Network)d);
            }
        }

        public string TestResult
        {
            get { return (string)this.GetValue(TestResultProperty); }
            set { this.SetValue(TestResultProperty, value); }
        }

        /// <summary>
        /// Stops each storyboard that would fight over the same visuals and then begins the
        /// requested one. Remove is called before Begin so the new storyboard does not blend with
        /// values left by an old one. Strings that match no case, null included, leave every
        /// storyboard as it is.
        /// </summary>
        private static void PlayAnimation(string step, Animation_Network networkobj)
        {
            switch (step)
            {
                // Scanning is the only case that clears the three test-result storyboards too. It
                // restarts the direct-connection storyboard alongside the scan, so both run
                // together.
                case "scanning":
                    networkobj._brokennetwork.Remove();
                    networkobj._directconnection.Remove();
                    networkobj._modemconnection.Remove();
                    networkobj._wirelessconnection.Remove();
                    networkobj._testok.Remove();
                    networkobj._testfail.Remove();
                    networkobj._testunknown.Remove();
                    networkobj._directwirelessconnection.Remove();
                    networkobj._directconnection.Begin();
                    networkobj._scannetwork.Begin();
                    break;
                // Each connection case removes the scan, the broken storyboard and the other
                // connection storyboards. Test-result storyboards keep running, so a result shown
                // earlier survives a change of connection type.
                case "directconnection":
                    networkobj._scannetwork.Remove();
                    networkobj._brokennetwork.Remove();
                    networkobj._modemconnection.Remove();
                    networkobj._wirelessconnection.Remove();
                    networkobj._directwirelessconnection.Remove();
                    networkobj._directconnection.Begin();
                    break;
                case "modemconnection":
                    networkobj._directconnection.Remove();
                    networkobj._scannetwork.Remove();
                    networkobj._brokennetwork.Remove();
                    networkobj._wirelessconnection.Remove();
                    networkobj._directwirelessconnection.Remove();
                    networkobj._modemconnection.Begin();
                    break;
                case "directwirelessconnection":
                    networkobj._directconnection.Remove();
                    networkobj._scannetwork.Remove();
                    networkobj._brokennetwork.Remove();
                    networkobj._modemconnection.Remove();
                    networkobj._wirelessconnection.Remove();
                    networkobj._directwirelessconnection.Begin();
                    break;
                case "brokenconnection":
                    networkobj._directconnection.Remove();
                    networkobj._scannetwork.Remove();
                    networkobj._modemconnection.Remove();
                    networkobj._wirelessconnection.Remove();
                    networkobj._directwirelessconnection.Remove();
                    networkobj._brokennetwork.Begin();
                    break;
                case "wirelessconnection":
                    networkobj._directconnection.Remove();
                    networkobj._scannetwork.Remove();
                    networkobj._brokennetwork.Remove();
                    networkobj._modemconnection.Remove();
                    networkobj._directwirelessconnection.Remove();
                    networkobj._wirelessconnection.Begin();
                    break;
                // Result cases stop the scan and the other two result storyboards but leave the
                // current connection storyboard running. For example, "directconnection" followed
                // by "testok" shows both the direct connection and the OK result.
                case "testok":
                    networkobj._scannetwork.Remove();
                    networkobj._testfail.Remove();
                    networkobj._testunknown.Remove();
                    networkobj._testok.Begin();
                    break;
                case "testfail":
                    networkobj._scannetwork.Remove();
                    networkobj._testok.Remove();
                    networkobj._testunknown.Remove();
                    networkobj._testfail.Begin();
                    break;
                // Only the exact string "testunkown" reaches the unknown-result storyboard; any
                // other spelling matches no case and is ignored.
                case "testunkown":
                    networkobj._scannetwork.Remove();
                    networkobj._testfail.Remove();
                    networkobj._testok.Remove();
                    networkobj._testunknown.Begin();
                    break;
            }
        }

        /// <summary>
        /// Integer signal level. The default of 0 means the callback does not fire until a
        /// different value is set.
        /// </summary>
        public static readonly DependencyProperty WirelessStepProperty =
           DependencyProperty.Register("WirelessStep", typeof(int), typeof(Animation_Network),
           new PropertyMetadata(WirelessStepChanged));


        /// <summary>
        /// e.NewValue is always boxed as an int here, because the property is registered with that
        /// type, so the unboxing cast holds.
        /// </summary>
        private static void WirelessStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int step = (int)e.NewValue;
            if (d != null && d is Animation_Network)
            {
                UpdateWireless(step, (Animation_Network)d);
            }
        }
        public int WirelessStep
        {
            get { return (int)this.GetValue(WirelessStepProperty); }
            set { this.SetValue(WirelessStepProperty, value); }
        }

        /// <summary>
        /// Sets all four wireless ScaleTransforms to the same size, one fifth for each step. For
        /// example, a step of 3 gives ScaleX = ScaleY = 0.6 on upperwireless, directupperwireless,
        /// lowerwireless and directlowerwireless.
        /// </summary>
        private static void UpdateWireless(int step, Animation_Network networkobj)
        {
            switch (step)
            {
                // Step 0 shrinks every wireless transform to nothing, which leaves the wireless
                // shapes invisible without touching their Visibility.
                case 0:
                    networkobj.upperwireless.ScaleX = 0;
                    networkobj.upperwireless.ScaleY = 0;
                    networkobj.directupperwireless.ScaleX = 0;
                    networkobj.directupperwireless.ScaleY = 0;
                    networkobj.lowerwireless.ScaleX = 0;
                    networkobj.lowerwireless.ScaleY = 0;
                    networkobj.directlowerwireless.ScaleX = 0;
                    networkobj.directlowerwireless.ScaleY = 0;
                    break;
                case 1:
                    networkobj.upperwireless.ScaleX = 0.2;
                    networkobj.upperwireless.ScaleY = 0.2;
                    networkobj.directupperwireless.ScaleX = 0.2;
                    networkobj.directupperwireless.ScaleY = 0.2;
                    networkobj.lowerwireless.ScaleX = 0.2;
                    networkobj.lowerwireless.ScaleY = 0.2;
                    networkobj.directlowerwireless.ScaleX = 0.2;
                    networkobj.directlowerwireless.ScaleY = 0.2;
                    break;
                case 2:
                    networkobj.upperwireless.ScaleX = 0.4;
                    networkobj.upperwireless.ScaleY = 0.4;
                    networkobj.directupperwireless.ScaleX = 0.4;
                    networkobj.directupperwireless.ScaleY = 0.4;
                    networkobj.lowerwireless.ScaleX = 0.4;
                    networkobj.lowerwireless.ScaleY = 0.4;
                    networkobj.directlowerwireless.ScaleX = 0.4;
                    networkobj.directlowerwireless.ScaleY = 0.4;
                    break;
                case 3:

                    networkobj.upperwireless.ScaleX = 0.6;
                    networkobj.upperwireless.ScaleY = 0.6;
                    networkobj.directupperwireless.ScaleX = 0.6;
                    networkobj.directupperwireless.ScaleY = 0.6;
                    networkobj.lowerwireless.ScaleX = 0.6;
                    networkobj.lowerwireless.ScaleY = 0.6;
                    networkobj.directlowerwireless.ScaleX = 0.6;
                    networkobj.directlowerwireless.ScaleY = 0.6;
                    break;
                case 4:
                    networkobj.upperwireless.ScaleX = 0.8;
                    networkobj.upperwireless.ScaleY = 0.8;
                    networkobj.directupperwireless.ScaleX = 0.8;
                    networkobj.directupperwireless.ScaleY = 0.8;
                    networkobj.lowerwireless.ScaleX = 0.8;
                    networkobj.lowerwireless.ScaleY = 0.8;
                    networkobj.directlowerwireless.ScaleX = 0.8;
                    networkobj.directlowerwireless.ScaleY = 0.8;

                    break;
                case 5:
                    networkobj.upperwireless.ScaleX = 1;
                    networkobj.upperwireless.ScaleY = 1;
                    networkobj.directupperwireless.ScaleX = 1;
                    networkobj.directupperwireless.ScaleY = 1;
                    networkobj.lowerwireless.ScaleX = 1;
                    networkobj.lowerwireless.ScaleY = 1;
                    networkobj.directlowerwireless.ScaleX = 1;
                    networkobj.directlowerwireless.ScaleY = 1;
                    break;

                // Values outside 0 to 5, such as -1 or 6, fall back to the same collapsed state as
                // step 0 rather than being clamped.
                default:
                    networkobj.upperwireless.ScaleX = 0;
                    networkobj.upperwireless.ScaleY = 0;
                    networkobj.directupperwireless.ScaleX = 0;
                    networkobj.directupperwireless.ScaleY = 0;
                    networkobj.lowerwireless.ScaleX = 0;
                    networkobj.lowerwireless.ScaleY = 0;
                    networkobj.directlowerwireless.ScaleX = 0;
                    networkobj.directlowerwireless.ScaleY = 0;
                    break;
            }
        }



        /// <summary>
        /// Registered without metadata, so the default is 0.0 and no change callback runs. The
        /// value is read only in UserControl_Loaded, so changes after loading have no effect.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
           DependencyProperty.Register("ScaleX", typeof(double), typeof(Animation_Network));
        public double ScaleX
        {
            get { return (double)this.GetValue(ScaleXProperty); }
            set { this.SetValue(ScaleXProperty, value); }
        }


        /// <summary>
        /// Same pattern as ScaleXProperty: a default of 0.0, read once at load time and applied to
        /// the scaley transform.
        /// </summary>
        public static readonly DependencyProperty ScaleYProperty =
           DependencyProperty.Register("ScaleY", typeof(double), typeof(Animation_Network));
        public double ScaleY
        {
            get { return (double)this.GetValue(ScaleYProperty); }
            set { this.SetValue(ScaleYProperty, value); }
        }

        /// <summary>
        /// Runs on Loaded, after bindings have supplied ScaleX, ScaleY and WirelessStep. Every
        /// exception in this handler is swallowed, so a failure here leaves the transforms as they
        /// were.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both values must be nonzero to be used. If either one is still at its 0.0
                // default, both axes reset to 1. For example, ScaleX 0.5 with ScaleY 0 gives a
                // scale of 1 by 1.
                if (ScaleX != 0 && ScaleY != 0)
                {
                    scalex.ScaleX = ScaleX;
                    scaley.ScaleY = ScaleY;
                }
                else
                {
                    scalex.ScaleX = 1;
                    scaley.ScaleY = 1;
                }
                // This repeats the collapsed state for steps 0 or outside 1 to 5. A value of 1 to
                // 5 set before loading has already been applied by WirelessStepChanged, so it is
                // left alone here.
                if (WirelessStep <= 0 || WirelessStep > 5)
                {
                    upperwireless.ScaleX = 0;
                    upperwireless.ScaleY = 0;
                    directupperwireless.ScaleX = 0;
                    directupperwireless.ScaleY = 0;
                    lowerwireless.ScaleX = 0;
                    lowerwireless.ScaleY = 0;
                    directlowerwireless.ScaleX = 0;
                    directlowerwireless.ScaleY = 0;
                }

            }
            catch { }
        }
    }
}
