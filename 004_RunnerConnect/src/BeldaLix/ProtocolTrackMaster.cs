/*
 * Drives a treadmill belt over a serial line using a byte protocol: one-byte request codes, some
 * followed by four ASCII digits, each answered by a reply whose first byte identifies it. All
 * methods share one SerialPort. OpenComPort configures it from the Com* properties, and every
 * command or query method goes through a SendCommand overload, which opens the port on demand,
 * writes the bytes and collects a reply. Most command methods turn the reply header into a byte
 * status (0 acknowledged, 1 and 2 for 0xBE and 0xBF, 255 otherwise), and query methods turn the
 * reply into a string, with "-1" for a missing or unexpected reply. IsTrackMaster is a separate
 * probe that replaces the port, opens it with the settings it is given, asks for the identity
 * reply and closes the port again.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Diagnostics;

namespace BeldaLix
{
    public class ProtocolTrackMaster
    {
        #region Var

        /// <summary>
        /// The single port used by every method. IsTrackMaster replaces it with a new instance, and
        /// OpenComPort reapplies the Com* settings whenever it is closed.
        /// </summary>
        SerialPort sp;
        /// <summary>
        /// Set only by OpenComPort: true after a successful open or when the port was already open,
        /// false when opening threw.
        /// </summary>
        public bool IsConnected;

        #region Porta Seriale

        /// <summary>
        /// Backing fields for the Com* properties. OpenComPort reads them each time it opens the
        /// port, so they must be set before the first command is sent.
        /// </summary>
        private String comName;
        private int comBaudRate;
        private Parity comParity;
        private int comDataBits;
        private StopBits comStopBits;

        /// <summary>
        /// Status requests in the 0xC0 range. Most are answered by the same low nibble in the 0xD0
        /// range (0xC1 gets 0xD1, 0xC5 gets 0xD5), but 0xCE is answered by 0xDD and 0xC8 by 0xD8,
        /// as the methods below check.
        /// </summary>
        byte[] cmdStateReq_BeltStatus = { 0xC0 };							// Richiesta stato Tapis Roulant
        byte[] cmdStateReq_CurrActualSpeed = { 0xC1 };						// Richiesta velocità attuale
        byte[] cmdStateReq_CurrActualElevation = { 0xC2 };					// Richiesta Inclinazione attuala
        byte[] cmdStateReq_CurrLapTimeOrStageTime = { 0xC5 };				// Richiesta tempo giro o stage time
        byte[] cmdStateReq_CurrDistance = { 0xC7 };							// Richiesta Distanza attuale
        byte[] cmdStateReq_CurrCalories = { 0xCB };							// Richiesta calorie attuali
        byte[] cmdStateReq_CurrCustom1 = { 0xCE };							// Richiesta cust1
        byte[] cmdStateReq_CurrFungo = { 0xCF };							// Richiesta stato fungo

        /// <summary>
        /// Commands in the 0xA0 range, acknowledged by the matching 0xB0-range byte (0xA1 gets
        /// 0xB1, 0xA2 gets 0xB2). 0xBE and 0xBF are the two other replies the methods recognise.
        /// </summary>
        byte[] cmdIC_StartBelt_CDS_Enabled2 = { 0xA1 };						// Start Belt
        byte[] cmdIC_StopBelt = { 0xA2 };									// Stop Belt	
        /// <summary>
        /// The four digit bytes after the opcode are placeholders. IC_SetSpeed overwrites them in
        /// place before each send, so this array keeps the last speed sent.
        /// </summary>
        byte[] cmdIC_SetSpeed = { 0xA3, System.Convert.ToByte('0'), System.Convert.ToByte('2'), System.Convert.ToByte('3'), System.Convert.ToByte('4') };       // Set Speed
        /// <summary>
        /// Same layout as the speed command; IC_SetElevation overwrites the four digits in place.
        /// </summary>
        byte[] cmdIC_SetElevation = { 0xA4, System.Convert.ToByte('1'), System.Convert.ToByte('2'), System.Convert.ToByte('3'), System.Convert.ToByte('4') };       // Set Elevation
        byte[] cmdIC_ResetDistanceTotalTimeEnergy = { 0xA8 };				// Setta a ‘0’ il valore della distanza, tempo totale ( totale, non solo di quello relativo alla fase iniziale) e  energia	
        byte[] cmdIC_SetPatientWeight = { 0xA9, System.Convert.ToByte('1'), System.Convert.ToByte('2'), System.Convert.ToByte('3'), System.Convert.ToByte('4') }; // Peso paziente
        byte[] cmdIC_SetAutoStop = { 0xAA };								// Set Auto Stop
        byte[] cmdIC_SetAutoCoolDown_pausa = { 0xAB };						// Set Auto cool down
        byte[] cmdIC_SetCustom2 = { 0xAE };         // Set M Custom 2
        byte[] cmdIC_SetCustom3 = { 0xAF };         // Set M Custom 3

        byte[] cmdRunner_GetBPM = { 0xAD };                                 // Get BPM

        byte[] cmdRunner_IsTrackMaster = { 0xc8 };                          // Get Is TrackMaster(D8)

        /// <summary>
        /// Opcode-only prefixes. The patient setters copy them into a fresh array and append the
        /// digits, so these fields are never modified.
        /// </summary>
        byte[] cmdRunner_SetPatientWeight = { 0xA9 }; // Peso paziente
        byte[] cmdRunner_SetPatientAge = { 0xA7 }; // Età paziente
        byte[] cmdRunner_SetPatientGender = { 0xA6 }; // Sesso paziente
        byte[] cmdRunner_SetFCMax = { 0xA5 }; // FC massima

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an unconfigured port so that sp is never null when IsOpen is checked before the
        /// first OpenComPort or IsTrackMaster call.
        /// </summary>
        public ProtocolTrackMaster()
        {            
            sp = new SerialPort();            
        }

        #endregion

        /// <summary>
        /// Probes a port with caller-supplied settings and 2000 ms timeouts, returning the four
        /// identity characters from StateReq_IsTreadMill, or "-1" if no valid reply came or any
        /// step threw. The port is always left closed, and sp is left as the new instance, so a
        /// later OpenComPort reconfigures it from the Com* properties.
        /// </summary>
        public string IsTrackMaster(String _comPort, int _comBaud, Parity _comPar, int _comDataB, StopBits _comStop)
        {
            string ret = "-1";
            try
            {
                // Releases the previous port handle before it is replaced, so the named port is
                // not held open by the old instance.
                if (null != sp)
                {
                    sp.Dispose();
                    sp = null;
                }
                sp = new SerialPort(_comPort);
                if (sp.IsOpen)
                {
                    sp.Close();
                }
                sp.BaudRate = _comBaud;
                sp.Parity = _comPar;
                sp.DataBits = _comDataB;
                sp.StopBits = _comStop;
                // Longer than the 200 ms that OpenComPort sets. The reading overload used by
                // StateReq_IsTreadMill only stops at a read timeout, so this probe lasts at least
                // about 2 seconds after the last reply byte.
                sp.ReadTimeout = 2000;
                sp.WriteTimeout = 2000;
                sp.Handshake = Handshake.None;
                sp.DiscardNull = true;
                sp.DtrEnable = false;
                sp.RtsEnable = false;

                sp.Open();
                if (sp.IsOpen)
                {
                    // Drops bytes left over from earlier traffic so they are not read as the start
                    // of the identity reply.
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    ret = StateReq_IsTreadMill();
                }
                // Closes the probe connection so the next SendCommand goes through OpenComPort
                // with the configured Com* values.
                if (sp.IsOpen)
                    sp.Close();
            }
            catch (Exception ex)
            {
                // Any failure (port missing, in use, or bad settings) leaves ret at "-1".
                Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : " + ex.Message);
            }

            return ret;
        }

        #region Get/Set attributi public

        /// <summary>
        /// Nome della porta seriale.
        /// </summary>
        public string ComName
        {
            get { return comName; }
            set { comName = value; }
        }

        /// <summary>
        /// Baud rate della porta seriale.
        /// </summary>	
        public int ComBaudRate
        {
            get { return comBaudRate; }
            set { comBaudRate = value; }
        }
        public Parity ComParity
        {
            get { return comParity; }
            set { comParity = value; }
        }
        public int ComDataBits
        {
            get { return comDataBits; }
            set { comDataBits = value; }
        }
        public StopBits ComStopBits
        {
            get { return comStopBits; }
            set { comStopBits = value; }
        }
        #endregion

        #region Methods

        #region OpenComPort

        //**************************************************************************
        // Name: OpenComPort
        // Parameters:  none (uses ComName, ComBaudRate, ComParity, ComDataBits, ComStopBits)
        // Description: If the port is not open, sets all the properties and then
        // opens the port
        //**************************************************************************
        public void OpenComPort()
        {
            // When the port is already open, nothing is reapplied; changes to the Com* properties
            // take effect only after CloseComPort and the next open.
            if (!sp.IsOpen)
            {
                try
                {
                    sp.PortName = ComName;
                    sp.BaudRate = ComBaudRate;
                    sp.Parity = ComParity;
                    sp.DataBits = ComDataBits;
                    sp.StopBits = ComStopBits;
                    // The short timeouts suit the 200 ms polling window in SendCommand(cmd, n).
                    // With them, the single-argument SendCommand waits about 200 ms after the last
                    // byte before returning.
                    sp.ReadTimeout = 200;
                    sp.WriteTimeout = 200;
                    sp.Handshake = Handshake.None;
                    sp.DiscardNull = true;
                    sp.DtrEnable = false;
                    sp.RtsEnable = false;

                    sp.Open();
                }
                catch
                {
                    // Whatever the exception, it is reported as the port being in use. The method
                    // then returns without throwing, and callers see the failure only through
                    // IsConnected.
                    Debug.Print("ERRORE COMUNICAZIONE!!! Porta seriale già aperta da un'altra applicazione!!!!");
                    IsConnected = false;
                    return;
                }
            }
            IsConnected = true;
        }

        #endregion

        #region CloseComPort
        /// <summary>
        /// Chiude la porta seriale.
        /// </summary>
        public void CloseComPort()
        {
            if (sp.IsOpen)
                sp.Close();
        }


        #endregion

        #region IC_StartBelt1_CDS_Enabled2
        /// <summary>
        /// Sends 0xA1 and expects one reply byte. It returns 0 for 0xB1, 1 for 0xBE, 2 for 0xBF and
        /// 255 for anything else. A missing reply gives 0xFF, which is the same value as 255, so
        /// both read alike to the caller.
        /// </summary>
        public byte IC_StartBelt1_CDS_Enabled2()
        {
            // Invia Comando per avviare Belt e attendi Risposta
            byte[] ret = SendCommand(cmdIC_StartBelt_CDS_Enabled2, 1);

            if (null == ret)
            {
                // Reached when SendCommand found no byte within 200 ms or the port could not be
                // used.
                Debug.Print("{0}: IC_StartBelt1_CDS_Enabled2 = null", this.sp.PortName);
                return(0xFF);
            }

            if (ret[0] == 0xB1)
            {
                return(0);
            }
            else
            {
                if (ret[0] == 0xBE)
                {
                   return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                if (ret[0] == 0xBF)
                {
                    return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }
            }

            return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
        }
        #endregion

        #region IC_StopBelt
        /// <summary>
        /// Sends 0xA2 and maps the single reply byte the same way as the start command, with 0xB2
        /// as the acknowledgement; no reply also gives 0xFF.
        /// </summary>
        public byte IC_StopBelt()
        {
            // Invia Comando per fermare Belt e attendi Risposta
            byte[] ret = SendCommand(cmdIC_StopBelt, 1);

            if (null == ret)
            {
                Debug.Print("{0}: cmdIC_StopBelt <= null", this.sp.PortName);
                return(0xFF);
            }

            if (ret[0] == 0xB2)
            {
                return(0);
            }
            else
            {
                if (ret[0] == 0xBE)
                {
                    return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                if (ret[0] == 0xBF)
                {
                    return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }
            }

            return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
        }

        #endregion

        #region IC_SetSpeed
        /// <summary>
        /// Formats the speed as four zero-padded ASCII digits after 0xA3: 123 gives "0123", sent as
        /// A3 30 31 32 33. Values above 9999 or below -999 give a five-character string, so writing
        /// index 5 of the five-byte array throws and the catch returns 0xFF without sending
        /// anything.
        /// </summary>
        public byte IC_SetSpeed(int newSpeed)
        {
            string newSpeedString = newSpeed.ToString("0000");
            try
            {

                for (int i = 0; i < newSpeedString.Length; i++)
                {
                    // Writes into the shared field, so the array keeps these digits until the next
                    // call.
                    cmdIC_SetSpeed[i + 1] = System.Convert.ToByte(newSpeedString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(cmdIC_SetSpeed, 1);

                if (null == ret)
                {
                    Debug.Print("{0}: cmdIC_SetSpeed <= null", this.sp.PortName);
                    return(0xFF);
                }

                // 0xB3 acknowledges the speed; 0xBE and 0xBF give 1 and 2 as in the other
                // commands.
                if (ret[0] == 0xB3)
                {
                    return(0);
                }

                if (ret[0] == 0xBE)
                {
                    return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                if (ret[0] == 0xBF)
                {
                    return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }
            catch
            {
                return(0xFF);
            }        
        }
        #endregion

        #region IC_SetElevation
        /// <summary>
        /// Same encoding as IC_SetSpeed with opcode 0xA4 and acknowledgement 0xB4. For example, 45
        /// is sent as A4 30 30 34 35, and out-of-range values throw inside the try and return 0xFF.
        /// </summary>
        public byte IC_SetElevation(int newElevation)
        {
            string newElevationString = newElevation.ToString("0000");
            try
            {

                for (int i = 0; i < newElevationString.Length; i++)
                {
                    cmdIC_SetElevation[i + 1] = System.Convert.ToByte(newElevationString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(cmdIC_SetElevation, 1);

                if (null == ret)
                {
                    Debug.Print("{0}: cmdIC_SetElevation <= null", this.sp.PortName);
                    return(0xFF);
                }

                if (ret[0] == 0xB4)
                {
                    return(0);
                }

                if (ret[0] == 0xBE)
                {
                    return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                if (ret[0] == 0xBF)
                {
                    return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
                }

                return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }
            catch
            {
                return(0xFF);
            }        
        }
        #endregion

        #region IC_ResetDistanceTimeEnergy
        /// <summary>
        /// Sends 0xA8 and expects 0xB8 as its one-byte acknowledgement. The status mapping is the
        /// same as the other commands.
        /// </summary>
        public byte IC_ResetDistanceTimeEnergy()
        {
            // Invia Comando e attendi Risposta
            byte[] ret = SendCommand(cmdIC_ResetDistanceTotalTimeEnergy, 1);

            if (null == ret)
            {
                Debug.Print("{0}: cmdIC_ResetDistanceTotalTimeEnergy <= null", this.sp.PortName);
                return(0xFF);
            }

            if (ret[0] == 0xB8)
            {
                return(0);
            }

            if (ret[0] == 0xBE)
            {
                return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            if (ret[0] == 0xBF)
            {
                return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
        }
        #endregion

        #region IC_SetPatientWeight
        /// <summary>
        /// Sends 0xA9 followed by the value as zero-padded ASCII digits, and returns 0 on every
        /// path. The reply is read but not inspected, and exceptions are swallowed.
        /// </summary>
        public byte IC_SetPatientWeight(int newValue)
        {
            try
            {
                string newSpeedString = newValue.ToString("0000");

                // Sized from the formatted string, so a five-character value such as 12345 still
                // fits: six bytes, A9 31 32 33 34 35, are sent instead of the index overflowing as
                // it does in IC_SetSpeed.
                byte[] tmp = new byte[newSpeedString.Length + cmdRunner_SetPatientWeight.Length];
                cmdRunner_SetPatientWeight.CopyTo(tmp, 0);
                for (int i = 0; i < newSpeedString.Length; i++)
                {
                    tmp[i + 1] = System.Convert.ToByte(newSpeedString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(tmp, 1);
            }
            catch
            {
            }        
            return(0);
        }
        /// <summary>
        /// Same encoding and fixed return value of 0 as IC_SetPatientWeight, with opcode 0xA7.
        /// </summary>
        public byte IC_SetPatientAge(int newValue)
        {
            try
            {
                string newSpeedString = newValue.ToString("0000");

                byte[] tmp = new byte[newSpeedString.Length + cmdRunner_SetPatientAge.Length];
                cmdRunner_SetPatientAge.CopyTo(tmp, 0);
                for (int i = 0; i < newSpeedString.Length; i++)
                {
                    tmp[i + 1] = System.Convert.ToByte(newSpeedString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(tmp, 1);
            }
            catch
            {
            }        
            return(0);
        }
        /// <summary>
        /// Same encoding and fixed return value of 0 as IC_SetPatientWeight, with opcode 0xA6. The
        /// gender value is also sent as four digits, for example 1 as "0001".
        /// </summary>
        public byte IC_SetPatientGender(int newValue)
        {
            try
            {
                string newSpeedString = newValue.ToString("0000");

                byte[] tmp = new byte[newSpeedString.Length + cmdRunner_SetPatientGender.Length];
                cmdRunner_SetPatientGender.CopyTo(tmp, 0);
                for (int i = 0; i < newSpeedString.Length; i++)
                {
                    tmp[i + 1] = System.Convert.ToByte(newSpeedString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(tmp, 1);
            }
            catch
            {
            }        
            return(0);
        }
        /// <summary>
        /// Same encoding and fixed return value of 0 as IC_SetPatientWeight, with opcode 0xA5.
        /// </summary>
        public byte IC_SetFCMax(int newValue)
        {
            try
            {
                string newSpeedString = newValue.ToString("0000");

                byte[] tmp = new byte[newSpeedString.Length + cmdRunner_SetFCMax.Length];
                cmdRunner_SetFCMax.CopyTo(tmp, 0);
                for (int i = 0; i < newSpeedString.Length; i++)
                {
                    tmp[i + 1] = System.Convert.ToByte(newSpeedString[i]);
                }
                // Invia Comando e attendi Risposta
                byte[] ret = SendCommand(tmp, 1);
            }
            catch
            {
            }        
            return(0);
        }
        #endregion

        #region IC_SetAutoStop
        /// <summary>
        /// Sends 0xAA and expects 0xBA; the other replies map to 1, 2 or 255, and no reply to 0xFF.
        /// </summary>
        public byte IC_SetAutoStop()
        {

            // Invia Comando e attendi Risposta
            byte[] ret = SendCommand(cmdIC_SetAutoStop, 1);

            if (null == ret)
            {
                Debug.Print("{0}: cmdIC_SetAutoStop <= null", this.sp.PortName);
                return(0xFF);
            }

            if (ret[0] == 0xBA)
            {
                return(0);
            }

            if (ret[0] == 0xBE)
            {
                return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            if (ret[0] == 0xBF)
            {
                return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
        }
        #endregion

        #region IC_SetAutoCoolDown_Pausa
        /// <summary>
        /// Sends 0xAB and expects 0xBB, with the same status mapping as the other one-byte
        /// commands.
        /// </summary>
        public byte IC_SetAutoCoolDown_Pausa()
        {

            // Invia Comando e attendi Risposta
            byte[] ret = SendCommand(cmdIC_SetAutoCoolDown_pausa, 1);

            if (null == ret)
            {
                Debug.Print("{0}: cmdIC_SetAutoCoolDown <= null", this.sp.PortName);
                return(0xFF);
            }

            if (ret[0] == 0xBB)
            {
                return(0);
            }

            if (ret[0] == 0xBE)
            {
                return(1);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            if (ret[0] == 0xBF)
            {
                return(2);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
            }

            return(255);    //cerco di forzare la ritrasmissione senza che debba aspettare che scada
        }
        #endregion

        #region IC_GetBPM
        /// <summary>
        /// Waits for five bytes: the 0xBD header and four characters that are returned as sent,
        /// without checking that they are digits. A missing reply or another header gives "-1".
        /// </summary>
        public string IC_GetBPM()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdRunner_GetBPM, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdRunner_GetBPM <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xbd)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion







        #region StateReq_BeltStatus
        /// <summary>
        /// Waits for a two-byte reply with header 0xD0. The second byte is returned as its decimal
        /// text, so 0x03 gives "3" and 0xFF gives "255".
        /// </summary>
        public string StateReq_BeltStatus()
        {
            string ret = String.Empty;
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_BeltStatus, 2);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_BeltStatus <= null", this.sp.PortName);
                return("-1");
            }

            if (tmp[0] == 0xD0)
            {
                ret = tmp[1].ToString();
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_CurrActualSpeed
        /// <summary>
        /// Expects header 0xD1 and returns the next four bytes as characters, exactly as the device
        /// sent them.
        /// </summary>
        public string StateReq_CurrActualSpeed()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrActualSpeed, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrActualSpeed <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xD1)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_IsTreadMill
        /// <summary>
        /// Uses the overload that reads until a timeout, so it accepts any reply of up to five
        /// bytes. Zero bytes, including the unfilled positions of a short reply, become spaces: D8
        /// 41 42 with nothing after gives "AB" followed by two spaces.
        /// </summary>
        public string StateReq_IsTreadMill()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdRunner_IsTrackMaster);
            if (null != tmp)
            {
                if (tmp[0] == 0xD8)
                {
                    ret += tmp[1] == 0 ? ' ' : System.Convert.ToChar(tmp[1]);
                    ret += tmp[2] == 0 ? ' ' : System.Convert.ToChar(tmp[2]);
                    ret += tmp[3] == 0 ? ' ' : System.Convert.ToChar(tmp[3]);
                    ret += tmp[4] == 0 ? ' ' : System.Convert.ToChar(tmp[4]);
                }
                else
                {
                    ret = "-1";
                }
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_CurrActualElevation
        /// <summary>
        /// Expects header 0xD2 and returns four raw characters, like the speed query.
        /// </summary>
        public string StateReq_CurrActualElevation()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrActualElevation, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrActualElevation <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xD2)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_CurrActualLapTimeOrstageTime
        /// <summary>
        /// Reads a 16-bit second count, with byte 1 as the low byte and byte 2 as the high byte,
        /// and formats it as hh:mm:ss. The pattern FF FF 00 00 is reported as "-2", and a wrong
        /// header as "-1".
        /// </summary>
        public string StateReq_CurrLapTimeOrstageTime()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrLapTimeOrStageTime, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrLapTimeOrStageTime <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xD5)
            {
                if (tmp[1] == 0xFF && tmp[2] == 0xFF && tmp[3] ==0 && tmp[4] == 0)
                    return "-2";
                
                // A high byte of 0xFF is treated as zero, so 05 FF gives 5 seconds ("00:00:05")
                // rather than 65285.
                if (tmp[2] == 0xff)
                    tmp[2] = 0;

                // Example: bytes 10 0E give 0x0E10 = 3600 seconds, which formats as "01:00:00".
                // The largest value, 65535, gives "18:12:15", so Hours never wraps past a day.
                ushort tmp2 = ((ushort)(tmp[2] << 8 | tmp[1]));
                TimeSpan ts = new TimeSpan(0, 0, tmp2);
                UInt16 hh = ((UInt16)ts.Hours);
                UInt16 mm = ((UInt16)ts.Minutes);
                UInt16 ss = ((UInt16)ts.Seconds);

                ret = string.Format("{0:00}:{1:00}:{2:00}", hh, mm, ss);

            }
            else
            {
                Debug.Print("La risposta del 0xC5 NON è 0xD5!!");
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_CurrFungo
        /// <summary>
        /// Returns "-2" when the 0xDF reply carries four 0xFF bytes and "0" for any other 0xDF
        /// reply, so the payload is read only as that all-ones flag. A missing reply or other
        /// header gives "-1".
        /// </summary>
        public string StateReq_CurrFungo()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrFungo, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrLapTimeOrStageTime <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xDF)
            {
                if (tmp[1] == 0xFF && tmp[2] == 0xFF && tmp[3] == 0xFF && tmp[4] == 0xFF)
                    return "-2";
                return "0";
            }

            Debug.Print("La risposta del 0xCF NON è 0xDF!!");
            ret = "-1";
            return(ret);
        }
        #endregion

        #region StateReq_CurrDistance
        /// <summary>
        /// Expects header 0xD7 and returns four raw characters.
        /// </summary>
        public string StateReq_CurrDistance()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrDistance, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrDistance <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xD7)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_CurrCalories
        /// <summary>
        /// Expects header 0xDB and returns four raw characters.
        /// </summary>
        public string StateReq_CurrCalories()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrCalories, 5);

            if (null == tmp)
            {
                Debug.Print("{0}: cmdStateReq_CurrCalories <= null", this.sp.PortName);
                return("-1");
            }
            if (tmp[0] == 0xDB)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion

        #region StateReq_Custom1
        /// <summary>
        /// Uses the read-until-timeout overload and expects header 0xDD, not 0xDE. It returns four
        /// raw characters, or "-1" without a debug message.
        /// </summary>
        public string StateReq_Custom1()
        {
            string ret = "";
            // Invia Comando e attendi Risposta
            byte[] tmp = SendCommand(cmdStateReq_CurrCustom1);

            if (null == tmp)
            {
                return("-1");
            }
            if (tmp[0] == 0xDD)
            {
                ret += System.Convert.ToChar(tmp[1]);
                ret += System.Convert.ToChar(tmp[2]);
                ret += System.Convert.ToChar(tmp[3]);
                ret += System.Convert.ToChar(tmp[4]);
            }
            else
            {
                ret = "-1";
            }
            return(ret);
        }
        #endregion


        #region Send Commands
        /// <summary>
        /// Sends cmd and polls every 10 ms for up to 200 ms until at least numByteToReceive bytes
        /// are buffered, then returns exactly that many. Extra reply bytes stay in the driver
        /// buffer until the next call discards them. On timeout, or on any exception (for example,
        /// the port could not be opened, so the discard below throws), it returns null.
        /// </summary>
        public byte[] SendCommand(byte[] cmd, int numByteToReceive)
        {
            byte[] ciccia = new byte[numByteToReceive];
            try
            {
                if (!sp.IsOpen)
                    OpenComPort();

                // Clears leftovers from an earlier, longer or late reply. Without this, a stale
                // byte would be taken as this reply's header.
                sp.DiscardInBuffer();
                sp.DiscardOutBuffer();

                sp.Write(cmd, 0, cmd.Length);
                // This deadline, not the port's ReadTimeout, bounds the wait. A Read that returns
                // fewer bytes than asked keeps the loop polling until the deadline.
                DateTime testa_fissa = DateTime.Now.AddMilliseconds(200);

                while (DateTime.Now < testa_fissa)//aspetto che tutti i bytes siano ricevuti e scaduto il timeout
                {
                    if (sp.BytesToRead >= numByteToReceive) //se ho ricevuto tutti i bytes richiesti
                    {
                        int numBytesLetti = sp.Read(ciccia, 0, numByteToReceive);
                        if (numBytesLetti == numByteToReceive)
                        {
                            return ciccia;
                        }
                    }
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Collects reply bytes one at a time until ReadByte throws TimeoutException, then returns
        /// the five-byte buffer with unfilled positions left at zero. A reply longer than five
        /// bytes overruns the buffer, and the general catch returns null. The input buffer is not
        /// discarded first, unlike the other overload.
        /// </summary>
        public byte[] SendCommand(byte[] cmd)
        {
            byte[] bufferRet = new byte[5];        
            try
            {
                if (!sp.IsOpen)
                    OpenComPort();

                sp.Write(cmd, 0, cmd.Length);

                int idx = 0;
                int i = 0;
                do
                {
                    // Blocks for up to ReadTimeout per byte, so the call always ends only after
                    // one full timeout has passed with no further data.
                    i = sp.ReadByte();
                    if (i >= 0)
                    {
                        bufferRet[idx] = (byte)i;
                        idx++;
                    }
                } while (i >= 0);

            }
            catch (TimeoutException)
            {
                return bufferRet;
            }
            catch
            {
                return null;
            }
            return null;
        }


        /// <summary>
        /// Writes cmd without reading any reply and always returns a new five-byte array of zeros,
        /// whether the write succeeded, timed out or failed.
        /// </summary>
        public byte[] SendCommandNoRet(byte[] cmd)
        {
            byte[] bufferRet = new byte[5];
            try
            {
                if (!sp.IsOpen)
                    OpenComPort();

                sp.Write(cmd, 0, cmd.Length);
            }
            catch (TimeoutException)
            {
                return bufferRet;
            }
            catch
            {
                return bufferRet;
            }
            return bufferRet;
        }

        #endregion
        #endregion
    }
}
