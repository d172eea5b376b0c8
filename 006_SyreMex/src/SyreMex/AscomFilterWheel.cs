using System;
using ASCOM.DriverAccess;
using ASCOM.Utilities;

namespace SyreMex
{
    /// <summary>
    /// The filter wheel (field Ascom_Filterwheel) through the ASCOM platform: choose, connect,
    /// filter names, focus offsets and position. Failures are kept as text in LastException.
    /// </summary>
    public class AscomFilterWheel
    {
        private FilterWheel m_Wheel;
        private string m_WheelId = "";

        public string LastException = "";

        /// <summary>Driver state, false when there is no driver.</summary>
        public bool Connected
        {
            get { return m_Wheel != null && m_Wheel.Connected; }
        }

        public string Choose()
        {
            try
            {
                using (Chooser chooser = new Chooser())
                {
                    chooser.DeviceType = "FilterWheel";
                    string id = chooser.Choose(m_WheelId);
                    if (id != "")
                        m_WheelId = id;
                    return id;
                }
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        public bool Connection()
        {
            try
            {
                m_Wheel = new FilterWheel(m_WheelId);
                m_Wheel.Connected = true;
                return m_Wheel.Connected;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        public bool Deconnection()
        {
            try
            {
                m_Wheel.Connected = false;
                m_Wheel.Dispose();
                m_Wheel = null;
                return true;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        public string[] GetNames()
        {
            try
            {
                return m_Wheel.Names;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        public int[] GetOffsets()
        {
            try
            {
                return m_Wheel.FocusOffsets;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        /// <summary>Zero-based slot, -1 while the wheel moves.</summary>
        public short GetPresentPosition()
        {
            try
            {
                return m_Wheel.Position;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        /// <summary>
        /// Turns the wheel to a zero-based slot and waits until it stands there (the sequencer
        /// records only after the move). False with the reason in LastException on failure.
        /// </summary>
        public bool MoveToPosition(short position)
        {
            try
            {
                m_Wheel.Position = position;
                while (m_Wheel.Position == -1)
                    System.Threading.Thread.Sleep(50);
                return m_Wheel.Position == position;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        public string GetPresentPositionName()
        {
            try
            {
                short position = m_Wheel.Position;
                return position < 0 ? "" : m_Wheel.Names[position];
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }
    }
}
