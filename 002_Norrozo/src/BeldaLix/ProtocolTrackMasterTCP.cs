/*
 * Talks to a device over one TCP stream, using one-byte commands, some followed by four ASCII
 * digits. Every public command ends in either SendCommandTCP, which sends and hands back the first
 * five reply bytes, or SendCommandNoRetTCP, which only sends. Most replies are recognised by a
 * header 0x10 above the command byte, such as 0xA3 answered by 0xB3 or 0xC1 by 0xD1. All calls
 * share the single socket sok. OpenSocketTCP rebuilds and reconnects it whenever a send finds it
 * disconnected, and both constructors connect at once, so commands can be issued straight after
 * construction.
 */
namespace BeldaLix
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.IO.Ports;
    using System.Diagnostics;
    using System.Net.Sockets;
    using System.Net;
    using System.Windows.Forms;

    public class ProtocolTrackMasterTCP
    {

        /// <summary>
        /// The one connection every command uses. OpenSocketTCP swaps it for a new Socket before
        /// each connect, so a reference taken from outside goes stale after a reconnect.
        /// </summary>
        public Socket sok;
        public IPEndPoint epIP;
        public IPAddress ipAddr;
        /// <summary>
        /// Set only by OpenSocketTCP, from the outcome of its last Connect. The send methods close
        /// sok on errors without changing it, so it can read true while the socket is closed.
        /// </summary>
        public bool IsConnected;

        public ProtocolTrackMasterTCP(string _ips, int _port)
        {
            // IPAddress.Parse throws FormatException for a string that is not a valid address, so
            // a bad address fails here before any socket exists.
            ipAddr = IPAddress.Parse(_ips);
            epIP = new IPEndPoint(ipAddr, _port);
            sok = new Socket(epIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            sok.Ttl = 255;
            // NoDelay turns off Nagle batching, so one-byte commands leave at once instead of
            // waiting to be coalesced with later data.
            sok.NoDelay = true;
            // One-second limits make a blocking Send or Receive throw instead of hanging when the
            // device stays silent.
            sok.SendTimeout = 1000;
            sok.ReceiveTimeout = 1000;

            // Connects during construction. A failed connect is caught inside OpenSocketTCP and
            // only shows in IsConnected, so the constructor does not throw for an unreachable
            // device.
            OpenSocketTCP();
        }

        /// <summary>
        /// Wraps an existing socket; ipAddr stays unset, and OpenSocketTCP connects to _epIP.
        /// </summary>
        public ProtocolTrackMasterTCP(Socket _sender, IPEndPoint _epIP)
        {
            // OpenSocketTCP replaces any non-null sok with a freshly configured socket, so options
            // set on _sender are not carried over.
            sok = _sender;
            epIP = _epIP;
            OpenSocketTCP();
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Two lower-case hex characters per byte with no separators: {0x0A, 0xFF} gives
            // "0aff".
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }


        /// <summary>
        /// Sends msg and returns the first five bytes of the reply, once at least numRet bytes have
        /// come. Returns null on any error other than a timeout, and the socket is closed then.
        /// </summary>
        public byte[] SendCommandTCP(byte[] msg, int numRet)
        {
            // Zero-filled. The timeout branch returns it as it is, so a caller then sees 0x00 as
            // the first byte, which no command method here maps to success.
            byte[] bRet = new byte[5];

            try
            {
                // Reconnects lazily, because a socket closed by an earlier error reports Connected
                // false. If that connect also fails, the Send below throws on the unconnected
                // socket and the call returns null.
                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }

                // Discards bytes already waiting, such as reply bytes left over when an earlier
                // call asked for fewer than arrived. This keeps the reply read below tied to this
                // message.
                if (sok.Available > 0)
                {
                    byte[] bbHigh = new byte[sok.Available];
                    sok.Receive(bbHigh);
                }

                int subm = sok.Send(msg);

                byte[] bb = new byte[1024];
                // The first Receive blocks for up to ReceiveTimeout and fills bb from index 0.
                // With numRet 5, a first read of 2 bytes sets k to 2, the loop reads 3 more and k
                // becomes 5, which ends it. A Receive that returns 0 on a closed peer also stops
                // the loop.
                int k = sok.Receive(bb);
                // A reply may come in more than one segment: reads on until numRet bytes are in.
                for (int letti = k; letti > 0 && k < numRet; k += letti)
                    letti = sok.Receive(bb, k, bb.Length - k, SocketFlags.None);
 

                int recevied = 0;
                // Copies five bytes whatever actually arrived. Because bb is freshly zeroed,
                // missing bytes read as 0, and since recevied always reaches 5, any call without
                // an exception returns bRet.
                for (int nbyte = 0; nbyte < 5; nbyte++)
                {
                    bRet[nbyte] = bb[nbyte];
                    recevied++;
                }

                if (recevied > 0)
                    return bRet;

            }
            catch (System.TimeoutException ex)
            {
                System.Diagnostics.Debug.Print("Timeout:" + ex.Message);
                sok.Close();
                return bRet;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Print("Errore sok:" + ex.Message);
                // Closing the socket makes the next command's Connected check build and connect a
                // new one.
                sok.Close();
                return null;
            }

            return null;
        }

        /// <summary>
        /// Sends a command without reading a reply. On success it returns a five-byte array of
        /// zeros, so it suits only callers that do not look for an acknowledge byte.
        /// </summary>
        public byte[] SendCommandNoRetTCP(byte[] msg)
        {

            // The timeout branch also returns this zero-filled array, so only null tells a caller
            // that a failure occurred.
            byte[] bRet = new byte[5];

            try
            {

                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }

                if (sok.Available > 0)
                {
                    byte[] bbHigh = new byte[sok.Available];
                    sok.Receive(bbHigh);
                }

                // Returns as soon as Send completes. Nothing is read, so any reply stays queued
                // until the next command's drain step discards it.
                int subm = sok.Send(msg);

            }
            catch (System.TimeoutException ex)
            {
                // Shutdown ends both directions of the TCP session before Close, and the next send
                // then sees Connected false and reconnects.
                sok.Shutdown(SocketShutdown.Both);
                sok.Close();
                return bRet;
            }
            catch (Exception ex)
            {

                sok.Shutdown(SocketShutdown.Both);
                sok.Close();
                return null;
            }

            return bRet;
        }

        public string IsTrackMasterTCP()
        {
            // "-1" is the failure marker shared by the string-returning methods. It stays in place
            // if StateReq_IsTreadMill throws.
            string ret = "-1";
            try
            {
                // Identifies the device with the 0xC8 query and yields its four-character answer,
                // or "-1".
                ret = StateReq_IsTreadMill();
            }
            catch (Exception ex)
            {
                Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : " + ex.Message);
            }
            return ret;
        }

        #region Properties
        private string _COM;
        public string ComName
        {
            get { return _COM; }
            set { _COM = value; }
        }
        #endregion

        #region COMMAND Api TCP

        #region OPEN&CLOSE SOCKET


        public void OpenSocketTCP()
        {
            // A closed Socket cannot be reconnected, so any existing instance is replaced by a new
            // one with the constructor's options. A null sok stays null and no connect is tried.
            if (null != sok)
            {
                sok = new Socket(epIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                sok.Ttl = 255;
                sok.NoDelay = true;
                sok.SendTimeout = 1000;
                sok.ReceiveTimeout = 1000;
            }

            if (null != sok)
                try
                { 
                    // Blocking connect. Any exception is swallowed and recorded as IsConnected
                    // false, so callers learn of a failure only through that flag or through a
                    // later send returning null.
                    sok.Connect(epIP);
                    Debug.Print("Riapro sock:" + ipAddr);
                    IsConnected = true;
                }
                catch
                {
                    Debug.Print("ERRORE COMUNICAZIONE!!! Impossibile aprire il SOCKET!!!! IP:" + ipAddr);
                    IsConnected = false;
                }
        }
        public void CloseSocketTCP()
        {
            // Closes only a connected socket and leaves one that is already closed or was never
            // connected as it is.
            if (sok.Connected)
            {
                sok.Close();
            }
         }
        #endregion

        #region COMMAND Start&Stop&SetSpdInc
        /// <summary>
        /// The setter commands share one reply mapping: the command byte plus 0x10 gives 0x00, 0xBE
        /// gives 0x01, 0xBF gives 0x02, and a null or any other reply gives 0xFF.
        /// </summary>
        private byte[] cmdIC_StartBelt_CDS_Enabled2 = { 0xA1 };
        public byte IC_StartBelt1_CDS_Enabled2()
        {
            // A numRet of 1 is enough, since only the first reply byte is examined.
            byte[] bRet = SendCommandTCP(cmdIC_StartBelt_CDS_Enabled2, 1);
            if (null == bRet) return 0xFF;

            if (bRet[0] == 0xB1) return 0x00;
            if (bRet[0] == 0xBE) return 0x01;
            if (bRet[0] == 0xBF) return 0x02;

            return 0xFF;
        }

        private byte[] cmdIC_StopBelt = { 0xA2 };

        public byte IC_StopBelt()
        {
            byte[] bRet = SendCommandTCP(cmdIC_StopBelt, 1);
            if (null == bRet) return 0xFF;

            if (bRet[0] == 0xB2) return 0x00;
            if (bRet[0] == 0xBE) return 0x01;
            if (bRet[0] == 0xBF) return 0x02;

            return 0xFF;
        }

        /// <summary>
        /// Template of a command byte plus four ASCII digits. IC_SetSpeed overwrites the digits in
        /// place on each call, so the array keeps the last value sent.
        /// </summary>
        private byte[] cmdIC_SetSpeed = { 0xA3, Convert.ToByte('0'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };
        public byte IC_SetSpeed(int  newSpeed) {

            // Pads to four digits: 125 becomes "0125" and is sent as 0xA3 '0' '1' '2' '5'. A value
            // above 9999 or below zero yields five or more characters. Writing index 5 then
            // throws, and the catch returns 0xFF without sending, though indices 1 to 4 were
            // already overwritten.
            string nsp = newSpeed.ToString("0000");

            try {

                for (int ch = 0; ch < nsp.Length; ch++)
                {
                    cmdIC_SetSpeed[ch + 1] = Convert.ToByte(nsp[ch]);

                }

                byte[] bRet = SendCommandTCP(cmdIC_SetSpeed, 1);
                if (null == bRet) return 0xFF;

                if (bRet[0] == 0xB3) return 0x00;
                if (bRet[0] == 0xBE) return 0x01;
                if (bRet[0] == 0xBF) return 0x02;

            }
            catch
            {
                {
                    return 0xFF;
                }

            }
            return 0xFF;
        }

        #endregion

        #region COMMAND SetSlope&Reset Distance Time Energy
            private byte[] cmdIC_SetElevation = { 0xA4, Convert.ToByte('1'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };

        public byte IC_SetElevation(int newElevation)
        {
            // Same encoding and limits as IC_SetSpeed, with command 0xA4 and success reply 0xB4.
            // For example, 30 is sent as 0xA4 '0' '0' '3' '0'.
            string nsp = newElevation.ToString("0000");

            try
            {

                for (int ch = 0; ch < nsp.Length; ch++)
                {
                    cmdIC_SetElevation[ch + 1] = Convert.ToByte(nsp[ch]);

                }

                byte[] bRet = SendCommandTCP(cmdIC_SetElevation, 1);
                if (null == bRet) return 0xFF;

                if (bRet[0] == 0xB4) return 0x00;
                if (bRet[0] == 0xBE) return 0x01;
                if (bRet[0] == 0xBF) return 0x02;

            }
            catch
            {
                {
                    return 0xFF;
                }
            }
            return 0xFF;
        }

        private byte[] cmdIC_ResetDistanceTotalTimeEnergy = { 0xA8 };
        public byte IC_ResetDistanceTimeEnergy()
        {
            byte[] bRet = SendCommandTCP(cmdIC_ResetDistanceTotalTimeEnergy, 1);
            if (null == bRet) return 0xFF;
            if (bRet[0] == 0xB8) return 0x00;
            if (bRet[0] == 0xBE) return 0x01;
            if (bRet[0] == 0xBF) return 0x02;

            return 0xFF;
           
        }

        private byte[] cmdIC_SetPatientWeight = { 0xA9, Convert.ToByte('1'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };
        public byte IC_SetPatientWeight( int newValue) {

            try
            {
                string nd = newValue.ToString("0000");

                // Builds a new array sized to the digit string plus the one command byte copied
                // from cmdRunner_SetPatientWeight. A five-digit value therefore still fits and is
                // sent whole, and 72 gives 0xA9 '0' '0' '7' '2'.
                byte[] cmdRunner_SetPatientWeight_newValue = new byte[nd.Length + cmdRunner_SetPatientWeight.Length];
                cmdRunner_SetPatientWeight.CopyTo(cmdRunner_SetPatientWeight_newValue, 0);

                for (int ch = 0; ch < nd.Length; ch++)
                {
                    cmdRunner_SetPatientWeight_newValue[ch + 1] = Convert.ToByte(nd[ch]);
               }
                // Sent without reading a reply. The result is ignored and every exception is
                // swallowed, so the method returns 0x00 even when nothing reached the device.
                byte[] bRet = SendCommandNoRetTCP(cmdRunner_SetPatientWeight_newValue);

            }
            catch
            {

            }
            return 0x00;
        }

        public byte IC_SetPatientAge(int newValue)
         {

            try
            {
                string nd = newValue.ToString("0000");

                // Same framing as IC_SetPatientWeight, with command byte 0xA7.
                byte[] cmdRunner_SetPatientAge_new = new byte[nd.Length + cmdRunner_SetPatientAge.Length];
                cmdRunner_SetPatientAge.CopyTo(cmdRunner_SetPatientAge_new, 0);

                for (int ch = 0; ch < nd.Length; ch++)
                {
                    cmdRunner_SetPatientAge_new[ch + 1] = Convert.ToByte(nd[ch]);
                }
                byte[] bRet = SendCommandNoRetTCP(cmdRunner_SetPatientAge_new);




            }
            catch
            {

            }
            return 0x00;
         }

        public byte IC_SetPatientGender(int newValue)
         {
            try
            {
                string nd = newValue.ToString("0000");

                // Same framing, with command byte 0xA6. The int goes out as four padded digits, so
                // 1 is sent as '0' '0' '0' '1'.
                byte[] cmdRunner_SetPatientGender_new = new byte[nd.Length + cmdRunner_SetPatientGender.Length];
                cmdRunner_SetPatientGender.CopyTo(cmdRunner_SetPatientGender_new, 0);

                for (int ch = 0; ch < nd.Length; ch++)
                {
                    cmdRunner_SetPatientGender_new[ch + 1] = Convert.ToByte(nd[ch]);
                }
                byte[] bRet = SendCommandNoRetTCP(cmdRunner_SetPatientGender_new);




            }
            catch
            {

            }
            return 0x00;
         }

        public byte IC_SetFCMax(int newValue)
         {

            try
            {
                string nd = newValue.ToString("0000");

                // Same framing, with command byte 0xA5.
                byte[] cmdRunner_SetFCMax_new = new byte[nd.Length + cmdRunner_SetFCMax.Length];
                cmdRunner_SetFCMax.CopyTo(cmdRunner_SetFCMax_new, 0);

                for (int ch = 0; ch < nd.Length; ch++)
                {
                    cmdRunner_SetFCMax_new[ch + 1] = Convert.ToByte(nd[ch]);
                }
                byte[] bRet = SendCommandNoRetTCP(cmdRunner_SetFCMax_new);




            }
            catch
            {

            }
            return 0x00;
         }

        private byte[] cmdIC_SetAutoStop = { 0xAA };
        public byte IC_SetAutoStop()
        {
            byte[] bRet = SendCommandTCP(cmdIC_SetAutoStop, 1);
            if (null == bRet) return 0xFF;
            if (bRet[0] == 0xBA) return 0x00;
            if (bRet[0] == 0xBE) return 0x01;
            if (bRet[0] == 0xBF) return 0x02;

            return 0xFF;
        }

        private byte[] cmdIC_SetAutoCoolDown = { 0xAB };
        public byte IC_SetAutoCoolDown()
        {
            byte[] bRet = SendCommandTCP(cmdIC_SetAutoCoolDown, 1);
            if (null == bRet) return 0xFF;
            if (bRet[0] == 0xBB) return 0x00;
            if (bRet[0] == 0xBE) return 0x01;
            if (bRet[0] == 0xBF) return 0x02;

            return 0xFF;
        }


        byte[] cmdIC_SetCustom2 = { 0xAE };
        byte[] cmdIC_SetCustom3 = { 0xAF };

        #endregion

        #region COMMAND Send BPM
        private byte[] cmdRunner_GetBPM = { 0xAD };

        public string IC_GetBPM()
        {
            string ret = "";
            // A numRet of 5 waits for the header and four value bytes. The value arrives as ASCII
            // characters, so {0xBD, '0', '0', '7', '5'} yields "0075". Bytes that never arrived
            // stay 0 and come back as NUL characters.
            byte[] bRet = SendCommandTCP(cmdRunner_GetBPM, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xBD)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        #endregion

        #region COMMAND State Request
        public string StateReq_BeltStatus()
        {
            string ret = string.Empty;
            // Reads two bytes: header 0xD0 and a binary status byte. The status byte is returned
            // as decimal text, so byte 3 gives "3" rather than a character.
            byte[] bRet = SendCommandTCP(cmdStateReq_BeltStatus, 2);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xD0)
            {
                ret = bRet[1].ToString();
            }
            else
            {
                ret = "-1";
            }


            return ret;
        }

        /// <summary>
        /// Instance field initialisers all run before any method can be called, so declaring
        /// command arrays below the methods that use them works.
        /// </summary>
        byte[] cmdStateReq_BeltStatus = { 0xC0 };

        private byte[] cmdStateReq_CurrActualSpeed = { 0xC1 };
        public string StateReq_CurrActualSpeed()
        {
            string ret = "";
            // The four ASCII characters after header 0xD1 are copied as they are. The elevation,
            // distance and calorie queries below decode their replies the same way.
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrActualSpeed, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xD1)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }



        private byte[] cmdRunner_IsTrackMaster = { 0xC8 };

        public string StateReq_IsTreadMill()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdRunner_IsTrackMaster, 5);

            // The null check sits in this same test because this method, unlike the others, has no
            // early return.
            if ((bRet != null) && (bRet[0] == 0xD8))
            {
                // Zero bytes become spaces, so a short identifier is padded: {0xD8, 'T', 'M', 0,
                // 0} gives "TM  ".
                ret += (bRet[1] != 0) ? Convert.ToChar(bRet[1]) : ' ';
                ret += (bRet[2] != 0) ? Convert.ToChar(bRet[2]) : ' ';
                ret += (bRet[3] != 0) ? Convert.ToChar(bRet[3]) : ' ';
                ret += (bRet[4] != 0) ? Convert.ToChar(bRet[4]) : ' ';
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        /// <summary>
        /// Command bytes for the patient and FCMax setters. Each call copies its byte into a new
        /// array, so these never change.
        /// </summary>
        private byte[] cmdRunner_SetPatientWeight = { 0xA9 };
        private byte[] cmdRunner_SetPatientAge = { 0xA7 };
        private byte[] cmdRunner_SetPatientGender = { 0xA6 };
        private byte[] cmdRunner_SetFCMax = { 0xA5 };


        private byte[] cmdStateReq_CurrActualElevation = { 0xC2 };
        public string StateReq_CurrActualElevation()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrActualElevation, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xD2)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        private byte[] cmdStateReq_CurrLapTimeOrStageTime = { 0xC5 };
        public string StateReq_CurrLapTimeOrstageTime()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrLapTimeOrStageTime, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xD5)
            {
                // A high byte of 0xFF is taken as 0, so only the low byte then counts: {0xD5,
                // 0x3C, 0xFF} gives 60 seconds, "00:01:00".
                if (bRet[2] == 0xFF) bRet[2] = 0;
                // Little-endian 16-bit seconds, low byte first: {0xD5, 0x10, 0x0E} is 0x0E10,
                // which is 3600 s and shows as "01:00:00". The largest reachable value, 0xFEFF or
                // 65279 s, stays under a day and shows as "18:07:59", so Hours never wraps.
                ushort totalSeconds = (ushort)((bRet[2] << 8) + bRet[1]);
                TimeSpan t = new TimeSpan(0, 0, (int)totalSeconds);

                ushort hor = (ushort)t.Hours;
                ushort min = (ushort)t.Minutes;
                ushort sec = (ushort)t.Seconds;

                ret = String.Format("{0:00}:{1:00}:{2:00}", hor, min, sec);

            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        private byte[] cmdStateReq_CurrDistance = { 0xC7 };
        public string StateReq_CurrDistance()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrDistance, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xD7)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        private byte[] cmdStateReq_CurrCalories = { 0xCB };
        public string StateReq_CurrCalories()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrCalories, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xDB)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }


        private byte[] cmdStateReq_CurrCustom1 = { 0xCE };
               public string StateReq_Custom1()
        {
            string ret = "";
            byte[] bRet = SendCommandTCP(cmdStateReq_CurrCustom1, 5);
            if (null == bRet) return "-1";

            if (bRet[0] == 0xDD)
            {
                ret += Convert.ToChar(bRet[1]);
                ret += Convert.ToChar(bRet[2]);
                ret += Convert.ToChar(bRet[3]);
                ret += Convert.ToChar(bRet[4]);
            }
            else
            {
                ret = "-1";
            }

            return ret;
        }

        #endregion

        #endregion
    }
}
