using System;
using System.Text;

using System.Net;
using System.Net.Sockets;

using System.Threading;
using System.Diagnostics;

namespace BeldaLix
{
    /// <summary>
    /// Client for the treadmill's TCP protocol. Each command is one code byte, optionally followed
    /// by four ASCII digits. Each reply starts with a status byte and carries at most four data
    /// bytes.
    /// </summary>
    public class ProtocolTrackMasterTCP
    {
        
        /// <summary>
        /// A single socket is shared by every command. OpenSocketTCP replaces this instance
        /// whenever it reconnects, so never cache the reference elsewhere.
        /// </summary>
        public System.Net.Sockets.Socket sok = null;
        public IPEndPoint epIP;
        public IPAddress ipAddr;
        public bool IsConnected;

        string el;

        #region Comandi Runner => IC
        byte[] cmdStateReq_BeltStatus = { 0XC0 };
        byte[] cmdStateReq_CurrActualSpeed = { 0XC1 };
        byte[] cmdStateReq_CurrActualElevation = { 0XC2 };
        byte[] cmdStateReq_CurrLapTimeOrStageTime = { 0XC5 };
        byte[] cmdStateReq_CurrDistance = { 0XC7 };
        byte[] cmdStateReq_CurrCalories = { 0XCB };
        byte[] cmdStateReq_CurrCustom1 = { 0XCE };

        byte[] cmdIC_StartBelt_CDS_Enabled2 = { 0XA1 };
        byte[] cmdIC_StopBelt = { 0XA2 };

        
        /// <summary>
        /// Template for the code byte plus four ASCII digits. IC_SetSpeed overwrites bytes 1 to 4
        /// in place, so the digits from the last call stay in the array.
        /// </summary>
        byte[] cmdIC_SetSpeed = { 0XA3, Convert.ToByte('0'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };
        /// <summary>
        /// Same layout as the speed template. IC_SetElevation overwrites bytes 1 to 4 before each
        /// send.
        /// </summary>
        byte[] cmdIC_SetElevation = { 0XA4, Convert.ToByte('1'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };

        byte[] cmdIC_ResetDistanceTotalTimeEnergy = { 0XA8 };

        byte[] cmdIC_SetPatientWeight = { 0XA9, Convert.ToByte('1'), Convert.ToByte('2'), Convert.ToByte('3'), Convert.ToByte('4') };
        
        byte[] cmdIC_SetAutoStop = { 0XAA };
        byte[] cmdIC_SetAutoCoolDown = { 0XAB };
        byte[] cmdIC_SetCustom2 = { 0XAE };
        byte[] cmdIC_SetCustom3 = { 0XAF };

        byte[] cmdRunner_GetBPM = { 0XAD };
        byte[] cmdRunner_IsTrackMaster = { 0XC8 };

        /// <summary>
        /// These are the bare code bytes. The patient setters copy them into a new 5-byte array and
        /// append the digits, so these arrays are never modified.
        /// </summary>
        byte[] cmdRunner_SetPatientWeight = { 0XA9 };
        byte[] cmdRunner_SetPatientAge = { 0XA7 };
        byte[] cmdRunner_SetPatientGender = { 0XA6 };
        byte[] cmdRunner_SetFCMax = { 0XA5 };
        
        #endregion

        #region Socket Management

        /// <summary>
        /// Parses the address and prepares a stream socket, then connects at once. IPAddress.Parse
        /// throws on a malformed string before any socket exists.
        /// </summary>
        public ProtocolTrackMasterTCP(string _ips, int _port)
        {
            //OpenSocket
            ipAddr = IPAddress.Parse(_ips);
            epIP = new IPEndPoint(ipAddr, _port);

            //Create a TCP/IP Socket
            sok = new Socket(epIP.AddressFamily,
                        SocketType.Stream,
                        ProtocolType.Tcp);

            // The maximum TTL lets packets cross as many hops as possible before being dropped.
            sok.Ttl = 255;
            // Commands are only one to five bytes long. Disabling Nagle sends them immediately
            // instead of holding them back to coalesce with later data.
            sok.NoDelay = true;

            // Both timeouts are 1000 ms. A Send or Receive that blocks longer throws instead of
            // hanging the caller.
            sok.SendTimeout = 1000;
            sok.ReceiveTimeout = 1000;

            // Apriamo la COM
            OpenSocketTCP();
        }


        /// <summary>
        /// Keeps the endpoint and its address but then calls OpenSocketTCP, which builds a new
        /// socket whenever sok is not null. The passed socket is therefore replaced, not used.
        /// </summary>
        public ProtocolTrackMasterTCP(Socket _sender, IPEndPoint _epIP)
        {
            sok = _sender;
            epIP = _epIP;
            ipAddr = _epIP.Address;
            // Apriamo la COM
            OpenSocketTCP();  
            
        }
        #endregion

        #region Funzioni Socket
        #region Metodi Di utilta
        /// <summary>
        /// Lowercase two-digit hex per byte, with no separators. For example, { 0x0A, 0xFF }
        /// becomes "0aff".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        #endregion
        /// <summary>
        /// Sends one command and reads one reply. Returns the first five reply bytes, or null when
        /// any exception other than TimeoutException occurs.
        /// </summary>
        public byte[] SendCommandTCP(byte[] msg, int numRet)
        {
            byte[] bToRet = new byte[5];//preparo un oggetto da restituire
            try
            {
                //Controlliamo che il sok sia aperta
                if (!sok.Connected)
                {
                    // Reconnects on demand, so callers never need to open the socket themselves.
                    OpenSocketTCP();
                }

                //Pulisco il buffer in ingresso
                byte[] dummyBuffForIn;
                // Drops any leftover bytes first. This ensures the Receive below reads the reply
                // to this command and not the tail of an earlier exchange.
                if (sok.Available > 0)
                {
                    dummyBuffForIn = new byte[sok.Available];
                    sok.Receive(dummyBuffForIn);                    
                }
                int numBytes = sok.Send(msg);

                //Aspettiamo la risposta (massim 1 s di attesa)
                byte[] reply = new byte[1024];
                // A socket receive timeout surfaces as SocketException, not
                // System.TimeoutException. It ends in the general catch and yields null.
                int sentBytes = sok.Receive(reply);

                int numMsg = 0;
                //proviamo a riempire la struttura, qundi mi aspetto la risposta
                for (int i = 0; i < 5; i++)
                {
                    // Always copies five bytes, whatever the received count. Positions the device
                    // did not send stay 0 from the freshly allocated buffer.
                    bToRet[i] = reply[i];
                    numMsg++;
                }
                if (numMsg > 0)
                    return bToRet;

            }
            catch (System.TimeoutException te)
            {
                Debug.Print("Timeout:" + te.Message);
                // The socket is closed after a failure. The next command sees Connected as false
                // and reconnects.
                sok.Close();
                return bToRet;
            }
            catch (Exception e)
            {
                Debug.Print("Errore sok:" + e.Message);
                sok.Close();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Sends without reading a reply. On success it returns a fresh 5-byte array of zeros, so
        /// callers testing rep[0] see 0x00.
        /// </summary>
        public byte[] SendCommandNoRetTCP(byte[] msg)
        {
            byte[] bToRet = new byte[5];//preparo un oggetto da restituire
            try
            {
                //Controlliamo che il sok sia aperta
                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }

                //Pulisco il buffer in ingresso
                byte[] dummyBuffForIn;

                if (sok.Available > 0)
                {
                    // The same drain as in SendCommandTCP. Stale bytes would otherwise be left for
                    // the next reply read.
                    dummyBuffForIn = new byte[sok.Available];
                    sok.Receive(dummyBuffForIn);                    
                }

                int numBytes = sok.Send(msg);
               
            }
            catch (System.TimeoutException te)
            {
                
                // Shuts down both directions before closing, so a partially sent command is not
                // left half-open.
                sok.Shutdown(SocketShutdown.Both);
                sok.Close();
                return bToRet;
            }
            catch (Exception e)
            {
                
                sok.Shutdown(SocketShutdown.Both);
                sok.Close();
                return null;
            }
            return bToRet;
        }

        /// <summary>
        /// Returns the four type characters from StateReq_IsTreadMill, or "-1" when no valid reply
        /// is obtained.
        /// </summary>
        public string IsTrackMasterTCP()
        {
            string ret = "-1";
            try
            {
                ret = StateReq_IsTreadMill();                
            }
            catch (System.Exception ex)
            {
                Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : " + ex.Message);
            }

            return ret;
        }


        #endregion

        #region COM Management
        /// <summary>
        /// Only stores and returns the field. Nothing in this class reads it.
        /// </summary>
        public string ComName
        {
            get { return el; }
            set { el = value; }
        }

        /// <summary>
        /// Whenever a socket already exists, it is discarded and rebuilt with the same options.
        /// This is needed because a closed Socket cannot be connected again.
        /// </summary>
        public void OpenSocketTCP()
        {
           
            if (null != sok)
            {
                sok = new Socket(epIP.AddressFamily,
                        SocketType.Stream,
                        ProtocolType.Tcp);

                sok.Ttl = 255;
                sok.NoDelay = true;

                sok.SendTimeout = 1000;
                sok.ReceiveTimeout = 1000;
            }
            if (null != sok)
            {
                try
                {
                    // Connects to the stored endpoint. A failure is only logged and leaves
                    // IsConnected false; callers learn of it on the next Send.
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
        }

        public void CloseSocketTCP()
        {
            if (sok.Connected)
            {
                sok.Close();                
            }
        }

        #endregion

        #region Protocol



        #region Funzioni IC=>RUN
        /*
         (0xA1)
            Start belt/Enable 2% CDS. 
            Message format: “!A#”
            Return: “!B@#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code
                    “!BFF#” Execution refused, communication error
         */

        public byte IC_StartBelt1_CDS_Enabled2()
        {
            // Reply status mapping shared by the command methods: the executed code (command +
            // 0x10) maps to 0, 0xBE to 1, 0xBF to 2, and anything else or no reply to 0xFF.
            byte[] rep = this.SendCommandTCP(this.cmdIC_StartBelt_CDS_Enabled2, 1);
            if (null == rep)
            {
                return 0xff;
            }
            // 0xB1 is the start code 0xA1 plus 0x10. Every acknowledgement below follows the same
            // offset.
            if (rep[0] == 0xb1)
            {
                return 0;
            }
            else if (rep[0] == 0xbe)
            {
                return 1;
            }
            else if (rep[0] == 0xbf)
            {
                return 2;
            }

            return 0xff;

        }
        /*
         (0xA2)
            Stop belt 
            Message format: “!C#”
            Return: “!D@#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code
                    “!BFF#” Execution refused, communication error
        */
        public byte IC_StopBelt()
        {
            byte[] rep = this.SendCommandTCP(this.cmdIC_StopBelt, 1);
            if (null == rep)
            {
                return 0xff;
            }
            if (rep[0] == 0xb2)
            {
                return 0;
            }
            else if (rep[0] == 0xbe)
            {
                return 1;
            }
            else if (rep[0] == 0xbf)
            {
                return 2;
            }

            return 0xff;
        }

        /*
         (0xA3)
            Set speed (4 format numeric)
            Speed must be written in format: “0024”= 2.4 Km/h “0000”= 0 Km/h etc.
            Message format: “!E0XXX#”
            Return: “!F0#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code
                    “!BFF#” Execution refused, communication error
        */
        public byte IC_SetSpeed(int newSpeed)
        {
            // Pads to four digits, so 24 becomes "0024". A value above 9999, or a negative one,
            // yields five characters; the write to index 5 then throws, and the catch returns
            // 0xFF.
            string tmpSpeed = newSpeed.ToString("0000");
            try
            {
                for (int i = 0; i < tmpSpeed.Length; i++)
                {
                    this.cmdIC_SetSpeed[i + 1] = Convert.ToByte(tmpSpeed[i]);

                }

                // The device acknowledges with 0xB3, read as the reply's status byte.
                byte[] rep = this.SendCommandTCP(this.cmdIC_SetSpeed, 1);
                if (null == rep)
                {
                    return 0xff;
                }
                if (rep[0] == 0xb3)
                {
                    return 0;
                }
                else if (rep[0] == 0xbe)
                {
                    return 1;
                }
                else if (rep[0] == 0xbf)
                {
                    return 2;
                }
                return 0xff;
            }
            catch
            {

                return 0xff;
            }
        }

        /*
         (0xA4)
            Set elevation
        
            Elevation must be written in format: “1234”= 12.34 deg “0000”= 0.00 deg etc.
            Message format: “!F1XXXX#”
            Return: “!20#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code
                    “!BFF#” Execution refused, communication error
        */
        public byte IC_SetElevation(int newElevation)
        {
            // Same four-digit padding as speed. For example, 1234 becomes "1234", which the device
            // reads as 12.34.
            string tmpElevation = newElevation.ToString("0000");
            try
            {
                for (int i = 0; i < tmpElevation.Length; i++)
                {
                    this.cmdIC_SetElevation[i + 1] = Convert.ToByte(tmpElevation[i]);

                }

                byte[] rep = this.SendCommandTCP(this.cmdIC_SetElevation, 1);
                if (null == rep)
                {
                    return 0xff;
                }
                if (rep[0] == 0xb4)
                {
                    return 0;
                }
                else if (rep[0] == 0xbe)
                {
                    return 1;
                }
                else if (rep[0] == 0xbf)
                {
                    return 2;
                }
                return 0xff;
            }
            catch
            {

                return 0xff;
            }
        }

        /*
         (0xA8)
            Reset distance /total time/ energy
            
            Message format: “!H#”
            Return: “!I0#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code
                    “!BFF#” Execution refused, communication error
        */
        public byte IC_ResetDistanceTimeEnergy()
        {
            byte[] rep = this.SendCommandTCP(this.cmdIC_ResetDistanceTotalTimeEnergy, 1);
            if (null == rep)
            {
                return 0xff;
            }
            if (rep[0] == 0xb8)
            {
                return 0;
            }
            else if (rep[0] == 0xbe)
            {
                return 1;
            }
            else if (rep[0] == 0xbf)
            {
                return 2;
            }

            return 0xff;
        }

        /*
         (0xA9)
            Set patient weight
        
            New value must be written in format rage 0001-0150 according with scale of measure 
            selected in the TrackMaster.
            Message format: for example “!J0001#” or “!J0160#”
            Return: no response
        */
        public byte IC_SetPatientWeight(int newValue)
        {
            string tmpValue;
            try
            {
                tmpValue = newValue.ToString("0000");
                // The array is sized to the code byte plus the padded digits, normally 1 + 4 = 5.
                // Five-digit values still fit here, unlike in the fixed speed template.
                byte[] newCmd = new byte[tmpValue.Length + this.cmdRunner_SetPatientWeight.Length];

                this.cmdRunner_SetPatientWeight.CopyTo(newCmd, 0);
                for (int i = 0; i < tmpValue.Length; i++)
                {
                    // The digits start at index 1 because index 0 already holds the command byte
                    // copied just above.
                    newCmd[i + 1] = Convert.ToByte(tmpValue[i]);

                }

                byte[] rep = this.SendCommandNoRetTCP(newCmd);
            }
            catch
            {
            }
            // Always returns 0. The device sends no reply to this command, and send errors are
            // swallowed.
            return 0;
        }
        /*
         (0xA7)
            Set patient age
        
            New value must be written in format rage 0001-0150 according with scale of measure 
            selected in the TrackMaster.
            Message format: for example “!G0001#” or “!G0160#”
            Return: no response
         */
        public byte IC_SetPatientAge(int newValue)
        {
            string tmpValue;
            try
            {
                tmpValue = newValue.ToString("0000");
                byte[] newCmd = new byte[tmpValue.Length + this.cmdRunner_SetPatientAge.Length];

                this.cmdRunner_SetPatientAge.CopyTo(newCmd, 0);
                for (int i = 0; i < tmpValue.Length; i++)
                {
                    newCmd[i + 1] = Convert.ToByte(tmpValue[i]);

                }

                byte[] rep = this.SendCommandNoRetTCP(newCmd);
            }
            catch
            {
            }
            return 0;

        }

        /*
         (0xA6)
            Set patient gender
        
            New value: 0001=M 0002=F
            Message format: for example “!F0001#” or “!F0002#”
            Return: no response
            */
        public byte IC_SetPatientGender(int newValue)
        {
            string tmpValue;
            try
            {
                tmpValue = newValue.ToString("0000");
                byte[] newCmd = new byte[tmpValue.Length + this.cmdRunner_SetPatientGender.Length];

                this.cmdRunner_SetPatientGender.CopyTo(newCmd, 0);
                for (int i = 0; i < tmpValue.Length; i++)
                {
                    newCmd[i + 1] = Convert.ToByte(tmpValue[i]);

                }

                byte[] rep = this.SendCommandNoRetTCP(newCmd);
            }
            catch
            {
            }
            return 0;

        }

        /*
         (0xA5)
            Set calculated FCMax
        
            New value: format rage 0041-0199. Format is xyyy where : x=0(can be 1) yyy is FCMax 
                in dec. (ie: 0110=100 bpm ;0215= 150bpm, etc..)
            Message format: for example “!E0110#” or “!E0215#”
            Return: no response
         */
        public byte IC_SetFCMax(int newValue)
        {
            string tmpValue;
            try
            {
                // The value is sent as given, padded to four digits. For example, 110 becomes
                // "0110". Any leading flag digit must already be part of newValue.
                tmpValue = newValue.ToString("0000");
                byte[] newCmd = new byte[tmpValue.Length + this.cmdRunner_SetFCMax.Length];

                this.cmdRunner_SetFCMax.CopyTo(newCmd, 0);
                for (int i = 0; i < tmpValue.Length; i++)
                {
                    newCmd[i + 1] = Convert.ToByte(tmpValue[i]);

                }

                byte[] rep = this.SendCommandNoRetTCP(newCmd);
            }
            catch
            {
            }
            return 0;
        }

       /*
        (0xAA)
            Command execute autostop in TM.
            
            Message format: “!K#”
            Return: “!L0#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code (ie: tape not started and waiting to 
                    autostart)
            	    “!BFF#” Execution refused, communication error
        */
        public byte IC_SetAutoStop()
        {
            byte[] rep = this.SendCommandTCP(this.cmdIC_SetAutoStop, 1);
            if (null == rep)
            {
                return 0xff;
            }
            if (rep[0] == 0xba)
            {
                return 0;
            }
            else if (rep[0] == 0xbe)
            {
                return 1;
            }
            else if (rep[0] == 0xbf)
            {
                return 2;
            }

            return 0xff;
        }

        /*
         (0xAB)
            Command execute autocooldown in TM.
        
            Message format: “!M#”
            Return: “!N0#” Command executed
            	    “!B0XX#” Wrong activity status XX wrong activity code 
            	    “!BFF#” Execution refused, communication error
        */
        public byte IC_SetAutoCoolDown()
        {
            byte[] rep = this.SendCommandTCP(this.cmdIC_SetAutoCoolDown, 1);
            if (null == rep)
            {
                return 0xff;
            }
            if (rep[0] == 0xbb)
            {
                return 0;
            }
            else if (rep[0] == 0xbe)
            {
                return 1;
            }
            else if (rep[0] == 0xbf)
            {
                return 2;
            }

            return 0xff;
        }


        /*
         (0xAD)
            Get heart rate (bpm)
        
            TM communicates to Runner actual heart rate (if sensors of Runner are correctly inserted by 
            patient or by connected HF transmitter belt).
        */

        /*
          "0000"=”No FC detect” or ”sensor not connected”
          Message format: ““!OXXXX#”
          Return: “!Q0XXX#” Heart rate (if failed= no response)
        */
        public string IC_GetBPM()
        {
            string tmpVal = "";

            // On a 0xBD status, the four data bytes are returned as characters. "0000" means no
            // heart rate is detected.
            byte[] rep = this.SendCommandTCP(this.cmdRunner_GetBPM, 5);
            if (null == rep)
            {
                
                return "-1";
            }
            if (rep[0] == 0xbd)
            {
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);
                
            }
            else
            {
                    tmpVal = "-1";
            }
            return tmpVal;
        }


        /*
         (0xC8)
         IC records machine type of TM and communicates to Runner. Answer =“on yyyy”, where
         “on” is a flag that identifies TM type and “yyyy” is software version and subversion.
         “on” = “0000” -> TM type is RW02
         “on” = “0001” -> TM type is Track Master
         “on” = “0010” -> TM type is RW03
         “yyyy” =”0001” -> Version 1.00
         “yyyy” =”0102” -> Version 1.01
            Message format: >“!XXM#”
            Return: “!NXXXX#”
        */
        #endregion

        #region Funzioni Run=>IC

        /*
         (0xC0) Belt Status Request.
            When asked by running IC speed interface or by running TrackMaster Software PC with
            respective software installed, runner tells them about belt status (to let them know if belt is 
            already started or stopped, so IC or TrackMaster SW can open active or not active data 
            interface);
            >“!@#”
            <“!PX#”= x belt status XX belt status (1= belt stopped,0= belt started)
        */

        public string StateReq_BeltStatus()
        {
            string tmpVal = string.Empty;

            // Here the single data byte is returned as its decimal number, not as a character. For
            // example, a byte of 1 yields "1", not the character with code 1.
            byte[] rep = this.SendCommandTCP(this.cmdStateReq_BeltStatus, 2);
            if (null == rep)
            {

                return "-1";
           }
            if (rep[0] == 0xd0)
            {
                tmpVal = rep[1].ToString();

            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }
      
        /*
         (0xC1)
            Actual speed 
            Speed is valid only if belt is started
                >“!A#”
                <“!QXXX#” Speed value in format xx.x (km/h)
        */
        public string StateReq_CurrActualSpeed()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrActualSpeed, 5);
            if (null == rep)
            {
                
                return "-1";
            }
            
            if (rep[0] == 0xd1)
            {
                // The four data bytes are read as ASCII characters and returned unparsed.
                // Formatting into units is left to the caller.
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);
            }
            else
            {
                tmpVal = "-1";
            }

            return tmpVal;
        }

        /*
         (0xC8)
            TM records machine type of TM and communicates to Runner. Answer =“on yyyy”, where
            “on” is a command that identifies TM type and “yyyy” is software version and subversion.
            “i0” -> TM type is RW02
            “i1” -> TM type is Track Master
            “i2” -> TM type is RW03
            “yyyy” =”0001” -> Version 1.00
            “yyyy” =”0102” -> Version 1.01
            Answer message format: “!XXM#”
         */
        public string StateReq_IsTreadMill()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdRunner_IsTrackMaster, 5);
            if (null != rep)
            {
                if (rep[0] == 0xd8)
                {
                    // Zero bytes become spaces, so the result always has exactly four characters,
                    // even when the device pads with nulls.
                    tmpVal += (rep[1] != 0) ? Convert.ToChar(rep[1]) : ' ';
                    tmpVal += (rep[2] != 0) ? Convert.ToChar(rep[2]) : ' ';
                    tmpVal += (rep[3] != 0) ? Convert.ToChar(rep[3]) : ' ';
                    tmpVal += (rep[4] != 0) ? Convert.ToChar(rep[4]) : ' ';
                }
                else
                {
                    tmpVal = "-1";
                }

            }
            else
            {
                tmpVal = "-1";
            }

            return tmpVal;

        }

        /*
         (0xC2)
            Actual elevation 
            Elevation is valid only if belt is started
                >“!B#”
                <“!RX.XX#” Elevation value in format xx.xx (0.00 to max 25.00)
        */
        public string StateReq_CurrActualElevation()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrActualElevation, 5);
            if (null == rep)
            {

                return "-1";
            }
            if (rep[0] == 0xd2)
            {
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);

            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }

        /*
         (0xC5)
            Actual lab_time or stage_time
            Can be requested any time
            	>”!E#”
                <”!TX#” time in format hhmmss
        */
        public string StateReq_CurrLapTimeOrstageTime()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrLapTimeOrStageTime, 5);
            if (null == rep)
            {

                return "-1";
            }
            if (rep[0] == 0xd5)
            {
                // A high byte of 0xFF is treated as 0. Only the low byte then counts.
                if (rep[2] == 0xff)
                    rep[2] = 0;
                // Elapsed seconds as a little-endian 16-bit value. For example, rep[1] = 0x10 and
                // rep[2] = 0x0E give 0x0E10, which is 3600 s.
                ushort tmpTime = (ushort)((rep[2] << 8) | rep[1]);

                // The value is at most 65535 s, which is 18:12:15. Hours never reaches a day, so
                // the formatted string is complete.
                TimeSpan span = new TimeSpan(0, 0, tmpTime);

                ushort ore = (ushort)span.Hours;
                ushort minuti = (ushort)span.Minutes;
                ushort secondi = (ushort)span.Seconds;


                // Formats as hh:mm:ss, so 3600 s becomes "01:00:00".
                tmpVal = string.Format("{0:00}:{1:00}:{2:00}", ore, minuti, secondi);
            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }

        /*
         (0xC7)
            Actual distance
            Can be requested any time
            	>”!G#” 
                <”!WXXXX#” distance in format xx.xx (km)
         */
        public string StateReq_CurrDistance()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrDistance, 5);
            if (null == rep)
            {

                return "-1";
            }
            if (rep[0] == 0xd7)
            {
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);

            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }

        /*
            (0xCB)
            Actual calories
            Can be requested any time
                >”!K#”
                <”![XXXX#” burned calories in format xx.xx (kcal)
         */
        public string StateReq_CurrCalories()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrCalories, 5);
            if (null == rep)
            {

                return "-1";
            }
            if (rep[0] == 0xdb)
            {
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);

            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }

        /*
         * (0xCE)
                Actual Custom 1
                	>”!N#”
                    <”!]XXXX#” Custum 1 in form of xx.xx
                */
        public string StateReq_Custom1()
        {
            string tmpVal = "";

            byte[] rep = this.SendCommandTCP(this.cmdStateReq_CurrCustom1, 5);
            if (null == rep)
            {

                return "-1";
            }
            // 0xDD is the acknowledgement for 0xCE, that is, the command plus 0x10, the same
            // offset as the other requests.
            if (rep[0] == 0xdd)
            {
                tmpVal += Convert.ToChar(rep[1]);
                tmpVal += Convert.ToChar(rep[2]);
                tmpVal += Convert.ToChar(rep[3]);
                tmpVal += Convert.ToChar(rep[4]);

            }
            else
            {
                tmpVal = "-1";
            }
            return tmpVal;
        }
        #endregion

        #endregion

    }
}
