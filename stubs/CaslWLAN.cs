// Stand-in for HP.WiFiTroubleshooter.CaslWLAN, the vendor's service for the wireless radio
// switches (a device, not rebuilt): no switch information is available here.
namespace HP.WiFiTroubleshooter
{
    public class CaslWLAN
    {
        public bool IsCaslWLanInfoAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Index 0 is the software switch, 1 the hardware switch.
        /// </summary>
        public bool isWLANDeviceEnabled(int switchIndex)
        {
            return false;
        }

        public bool EnableWLAN(int switchIndex)
        {
            return false;
        }
    }
}
