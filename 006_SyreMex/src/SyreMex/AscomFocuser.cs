using System;
using System.Threading;
using ASCOM.DriverAccess;
using ASCOM.Utilities;

namespace SyreMex
{
    /// <summary>
    /// The focuser (field Ascom_Focuser) through the ASCOM platform: choose, connect, position,
    /// temperature and moves with backlash compensation. Failures are kept as text in
    /// LastException.
    /// </summary>
    public class AscomFocuser
    {
        private Focuser m_Focuser;
        private string m_FocuserId = "";

        public bool FocuserConnected;
        public bool FocuserAbsolute;
        /// <summary>Steps: a move inwards first goes this far past the target, then comes back
        /// out to it, so every move ends in the same direction.</summary>
        public int BacklashComp;
        public string LastException = "";

        public string ChooseFocuser()
        {
            try
            {
                using (Chooser chooser = new Chooser())
                {
                    chooser.DeviceType = "Focuser";
                    string id = chooser.Choose(m_FocuserId);
                    if (id != "")
                        m_FocuserId = id;
                    return id;
                }
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        public bool ConnectionFocuser()
        {
            try
            {
                m_Focuser = new Focuser(m_FocuserId);
                m_Focuser.Connected = true;
                FocuserAbsolute = m_Focuser.Absolute;
                FocuserConnected = m_Focuser.Connected;
                return FocuserConnected;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                FocuserConnected = false;
                return false;
            }
        }

        public bool DeconnectionFocuser()
        {
            try
            {
                m_Focuser.Connected = false;
                m_Focuser.Dispose();
                m_Focuser = null;
                FocuserConnected = false;
                return true;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        /// <summary>Driver state, false when there is no driver.</summary>
        public bool IsConnectedFocuser()
        {
            try
            {
                return m_Focuser != null && m_Focuser.Connected;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        /// <summary>0 on failure (no driver after a disconnect, say).</summary>
        public int GetFocuserPresentPosition()
        {
            try
            {
                return m_Focuser.Position;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return 0;
            }
        }

        /// <summary>0 on failure.</summary>
        public double GetFocusertemp()
        {
            try
            {
                return m_Focuser.Temperature;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return 0;
            }
        }

        /// <summary>Moves to the position and waits for the end of the move; false on failure.</summary>
        public bool MoveFocuserToPositionAbsolute(int position)
        {
            try
            {
                m_MoveTo(position);
                return true;
            }
            catch (Exception e)
            {
                LastException = e.Message;
                return false;
            }
        }

        /// <summary>Moves by a number of steps (negative: inwards) and waits for the end of the move.</summary>
        public void MoveFocuserToPositionRelative(int steps)
        {
            try
            {
                if (FocuserAbsolute)
                    m_MoveTo(m_Focuser.Position + steps);
                else
                    m_MoveAndWait(steps);
            }
            catch (Exception e)
            {
                LastException = e.Message;
                throw;
            }
        }

        private void m_MoveTo(int position)
        {
            if (BacklashComp > 0 && position < m_Focuser.Position)
                m_MoveAndWait(Math.Max(0, position - BacklashComp));
            m_MoveAndWait(position);
        }

        private void m_MoveAndWait(int value)
        {
            m_Focuser.Move(value);
            while (m_Focuser.IsMoving)
                Thread.Sleep(50);
        }
    }
}
