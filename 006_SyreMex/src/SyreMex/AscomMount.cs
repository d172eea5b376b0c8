using System;
using System.Threading;
using ASCOM.DeviceInterface;
using ASCOM.DriverAccess;
using ASCOM.Utilities;

namespace SyreMex
{
    /// <summary>
    /// The telescope mount (field Ascom_Mount) through the ASCOM platform: choose, connect,
    /// pulse guiding. Failures are kept as text in LastException.
    /// </summary>
    public class AscomMount
    {
        private Telescope m_Telescope;
        private string m_MountId = "";

        public bool MountConnected;
        public string LastException = "";

        /// <summary>Driver state, false when there is no driver.</summary>
        public bool Connected
        {
            get { return m_Telescope != null && m_Telescope.Connected; }
        }

        /// <summary>Shows the ASCOM chooser for a telescope; returns its ProgID, "" when none is chosen.</summary>
        public string ChooseMount()
        {
            try
            {
                using (Chooser chooser = new Chooser())
                {
                    chooser.DeviceType = "Telescope";
                    string id = chooser.Choose(m_MountId);
                    if (id != "")
                        m_MountId = id;
                    return id;
                }
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        public bool ConnectionMount()
        {
            try
            {
                m_Telescope = new Telescope(m_MountId);
                m_Telescope.Connected = true;
                MountConnected = m_Telescope.Connected;
                return MountConnected;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                MountConnected = false;
                return false;
            }
        }

        public bool Deconnectionmount()
        {
            try
            {
                m_Telescope.Connected = false;
                m_Telescope.Dispose();
                m_Telescope = null;
                MountConnected = false;
                return true;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        public bool HasMountPulseGuide()
        {
            try
            {
                return m_Telescope.CanPulseGuide;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        public bool IsPulseGuilding()
        {
            try
            {
                return m_Telescope.IsPulseGuiding;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets both guide rates to 15 arcseconds per second, the rate the guiding loop assumes
        /// when it turns an offset in arcseconds into a pulse of offset * 1000 / 15 ms.
        /// </summary>
        public void MountSetGuidingSpeed()
        {
            try
            {
                if (m_Telescope.CanSetGuideRates)
                {
                    m_Telescope.GuideRateRightAscension = 15.0 / 3600;
                    m_Telescope.GuideRateDeclination = 15.0 / 3600;
                }
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        /// <summary>
        /// Sends one guide pulse. Directions as the guiding loop numbers them: 1 RA- (east),
        /// 4 RA+ (west), 2 Dec- (south), 3 Dec+ (north).
        /// </summary>
        public void MountMove(int direction, int durationMs)
        {
            GuideDirections d;
            switch (direction)
            {
                case 1: d = GuideDirections.guideEast; break;
                case 2: d = GuideDirections.guideSouth; break;
                case 3: d = GuideDirections.guideNorth; break;
                case 4: d = GuideDirections.guideWest; break;
                default: throw new ArgumentOutOfRangeException("direction", direction, "1 to 4");
            }
            try
            {
                m_Telescope.PulseGuide(d, durationMs);
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }
    }
}
