/*
 * Speaks a line-based text protocol to an exercise bike over TCP: each command is an ASCII string
 * with a carriage return appended, and queries read the reply up to the next carriage return.
 * Every send goes through SendCommandTCP (query, reply read) or SendCommandNoRespTCP (control
 * command, nothing read). Both reconnect first if the socket is not connected and discard any
 * bytes already waiting. The StateReq_ methods check the reply's leading tag letter and strip it,
 * returning an empty string on mismatch or failure, while the IC_ methods turn the send result
 * into a bool. All methods share the single socket in sok, and nothing in this class serialises
 * access to it.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace BeldaLix
{
    public class ProtocolErgolineTCP
    {
        /// <summary>
        /// Replaced by a new Socket on every OpenSocketTCP call, so a reference taken earlier can
        /// go stale; the runner reads sok.Connected directly.
        /// </summary>
        public Socket sok;
        /// <summary>
        /// Fixed at construction; every reconnect reuses this endpoint.
        /// </summary>
        public IPEndPoint epIP;
        public IPAddress ipAddr;
        /// <summary>
        /// Set only by OpenSocketTCP from the outcome of Connect; a link that drops later leaves it
        /// true until a later OpenSocketTCP call fails.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Only stored and returned by PortName; the runner fills it with its own name.
        /// </summary>
        private string _portName;	
        /// <summary>
        /// Format for the load command, filled by IC_TrasmittWatt with a three-digit value, so 75
        /// becomes W075.
        /// </summary>
        string cmdIC_TrasmitWatt = "W{0}";	
	    string cmdIC_StartExWithFC = "S";
        string cmdIC_StartExNoFC = "s";
        string cmdIC_StartExNoFCMortara = "L"; //Partenza senza rilevazioni Cardio
        string cmdIC_StopEx = "F";
        /// <summary>
        /// Query strings; each reply is expected to start with a tag letter that the matching
        /// StateReq_ method checks and strips.
        /// </summary>
        string cmdStateReq_Watt = "B";
        string cmdStateReq_RPM = "D";
        string cmdStateReq_FC = "H";
        string cmdStateReq_FC_systolic = "O";
        string cmdStateReq_FC_diastolic = "U";
        string cmdStateReq_Info = "I";
        string cmdStateReq_Caliries = "xC";
        string cmdStateReq_Distance = "xD";
        string cmdStateReq_Time = "xT";        

        /// <summary>
        /// Parses the address string, and IPAddress.Parse throws on an empty or malformed one. It
        /// then builds the endpoint and tries to connect at once; a failed connect does not throw
        /// but leaves IsConnected false.
        /// </summary>
        public ProtocolErgolineTCP(string _ips, int _port)
        {
            ipAddr = IPAddress.Parse(_ips);
            epIP = new IPEndPoint(ipAddr, _port);
            // This socket is replaced right away by OpenSocketTCP, which builds a fresh one with
            // the same settings before connecting.
            sok = new Socket(epIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            sok.Ttl = 255;
            sok.NoDelay = true;
            // The 1.5 s timeouts bound how long a silent or unreachable device can block a single
            // send or read.
            sok.SendTimeout = 1500;
            sok.ReceiveTimeout = 1500;
            OpenSocketTCP();
        }

        /// <summary>
        /// Sends a query and returns its reply without the trailing carriage return. It returns an
        /// empty string on an exception, a timeout, end of stream, or a reply with no carriage
        /// return.
        /// </summary>
        public string SendCommandTCP(String cmd)
        {
            byte[] bufCmd = Encoding.ASCII.GetBytes(cmd + "\r");
            byte[] bufResp = new byte[256];
            try
            {
                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }
                // The stream does not own the socket, so closing it below leaves the connection
                // open for the next command.
                NetworkStream st = new NetworkStream(sok);
                // Leftover bytes, such as a late reply to an earlier timed-out query, are read and
                // dropped so they are not taken as the answer to this command.
                if (sok.Available > 0)
                {
                    byte[] temp = new byte[sok.Available];
                    sok.Receive(temp);
                }
                st.Write(bufCmd, 0, bufCmd.Length); 
                int cnt = 0;
                int responsebyte = 0;
                do
                {                                                    
                    // Reads until a carriage return, waiting for a reply that arrives in pieces;
                    // a silent device times out and the catch returns empty.
                    responsebyte = st.ReadByte();
                    // A reply of 256 bytes or more with no carriage return overruns bufResp; the
                    // exception lands in the catch and the method returns empty.
                    bufResp[cnt++] = (byte)responsebyte;
                }
                while (responsebyte != 13 && responsebyte != -1);
                st.Close();
                // If the loop ended on -1, the last byte stored is 255 rather than a carriage
                // return, so the EndsWith test fails and empty is returned; bytes A, B, 13 give
                // cnt 3 and return AB.
                if (cnt > 0)
                {
                    string resp = Encoding.ASCII.GetString(bufResp).Substring(0, cnt);
                    if (resp.EndsWith("\r"))
                    {
                        return resp.Replace("\r", "");
                    }
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Returns "" once the command is written, or null when the link is down or the write
        /// fails, so the bool wrappers report false.
        /// </summary>
        public string SendCommandNoRespTCP(String cmd)
        {
            // UTF-8 gives the same bytes as ASCII for the letter and digit commands sent through
            // here.
            byte[] bufCmd = Encoding.UTF8.GetBytes(cmd + "\r");

            try
            {
                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }
                NetworkStream st = new NetworkStream(sok);
                // Pending input is drained here too, so bytes left from earlier exchanges do not
                // reach the next SendCommandTCP.
                if (sok.Available > 0)
                {
                    byte[] temp = new byte[sok.Available];
                    sok.Receive(temp);
                }
                st.Write(bufCmd, 0, bufCmd.Length);
                st.Close();
            }
            catch
            {
                return null;
            }
            return "";
        }

        /// <summary>
        /// Returns the device's info reply when it starts with R, otherwise -1, including when the
        /// send fails and SendCommandTCP returns empty.
        /// </summary>
        public string IsErgoLineTCP()
        {            
            string ret = "-1";
            try
            {
                if (!sok.Connected)
                {
                    OpenSocketTCP();
                }
                ret = SendCommandTCP(cmdStateReq_Info);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : " + e.Message);                
            }

            if (!ret.StartsWith("R"))
            {
                ret = "-1";
            }
            return ret;
        }

        /// <summary>
        /// Since sok is set in the constructor, this always discards the current socket and
        /// connects a freshly configured one. IsConnected records whether Connect succeeded, and a
        /// failure is only printed to the debug output.
        /// </summary>
        public void OpenSocketTCP()
        {
            if (sok != null)
            {
                sok = new Socket(epIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                sok.Ttl = 255;
                sok.NoDelay = true;
                sok.SendTimeout = 1500;
                sok.ReceiveTimeout = 1500;             
            }

            if (sok != null)
            {                
                try
                {
                    sok.Connect(epIP);
                    IsConnected = true;
                }
                catch
                {
                    System.Diagnostics.Debug.Print("ERRORE COMUNICAZIONE!!! Impossibile aprire il SOCKET!!!!");
                    IsConnected = false;
                }
            }
        }

        /// <summary>
        /// Closes only a socket that reports itself connected; one whose link has already dropped
        /// is not closed here.
        /// </summary>
        public void CloseSocketTCP()
        {
            if (sok.Connected)
            {
                sok.Close();
                sok.Dispose();
            }
        }

        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }        

        /// <summary>
        /// Returns the distance reply without its leading D, or empty if the reply is missing or
        /// carries another tag; the runner adds the decimal point.
        /// </summary>
        public string StateReq_Distance()
        {
            string value = SendCommandTCP(cmdStateReq_Distance);
            if (value.StartsWith("D"))
            {
                value = value.Remove(0, 1);
            }
            else
            {
                value = String.Empty;
            }            
            return value;
        }

        /// <summary>
        /// Same pattern as StateReq_Distance with the tag C; the runner writes the result
        /// unchanged.
        /// </summary>
        public string StateReq_Calories()
        {
            string value = SendCommandTCP(cmdStateReq_Caliries);
            if (value.StartsWith("C"))
            {
                value = value.Remove(0, 1);
            }
            else
            {
                value = String.Empty;
            }            
            return value;
        }

        /// <summary>
        /// Same pattern with the tag T; the runner splits the remainder into two-digit minutes and
        /// two-digit seconds.
        /// </summary>
        public string StateReq_Time()
        {
            string value = SendCommandTCP(cmdStateReq_Time);
            if (value.StartsWith("T"))
            {
                value = value.Remove(0, 1);
            }
            else
            {
                value = String.Empty;
            }            
            return value;
        }

        /// <summary>
        /// After checking for B this drops the first two characters, so the tag and the character
        /// after it are both removed.
        /// </summary>
        public string StateReq_Watt()
        {
            string val_ret;
            val_ret = SendCommandTCP(cmdStateReq_Watt);
            if (val_ret.StartsWith("B"))
            {
                val_ret = val_ret.Remove(0, 2);
            }
            else
            {
                val_ret = string.Empty;
            }
            return val_ret;
        }

        /// <summary>
        /// The reply is checked for a lowercase n, not the D that was sent, and its first two
        /// characters are removed.
        /// </summary>
        public string StateReq_RPM()
        {
            string val_ret;
            val_ret = SendCommandTCP(cmdStateReq_RPM);
            if (val_ret.StartsWith("n"))
            {
                val_ret = val_ret.Remove(0, 2);
            }
            else
            {
                val_ret = string.Empty;
            }
            return val_ret;
        }

        /// <summary>
        /// Tag H, then two characters stripped, as in StateReq_Watt.
        /// </summary>
        public string StateReq_FC()
        {
            string val_ret;
            val_ret = SendCommandTCP(cmdStateReq_FC);
            if (val_ret.StartsWith("H"))
            {
                val_ret = val_ret.Remove(0, 2);
            }
            else
            {
                val_ret = string.Empty;
            }
            return val_ret;
        }

        /// <summary>
        /// Tag O, then two characters stripped.
        /// </summary>
        public string StateReq_FC_systolic()
        {
            string val_ret;
            val_ret = SendCommandTCP(cmdStateReq_FC_systolic);
            if (val_ret.StartsWith("O"))
            {
                val_ret = val_ret.Remove(0, 2);
            }
            else
            {
                val_ret = string.Empty;
            }
            return val_ret;
        }

        /// <summary>
        /// Tag U, then two characters stripped.
        /// </summary>
        public string StateReq_FC_diastolic()
        {
            string val_ret;
            val_ret = SendCommandTCP(cmdStateReq_FC_diastolic);
            if (val_ret.StartsWith("U"))
            {
                val_ret = val_ret.Remove(0, 2);
            }
            else
            {
                val_ret = string.Empty;
            }
            return val_ret;
        }

        /// <summary>
        /// Returns the raw info reply with no tag check; send failures come back as an empty string
        /// from SendCommandTCP rather than as ERR.
        /// </summary>
        public string StateReq_Info()
        {
            try
            {
                string val_ret = SendCommandTCP(cmdStateReq_Info);            
                return val_ret;
            }
            catch
            {
                return "ERR";
            }
        }

        /// <summary>
        /// Sends W plus ToString("000"): 75 gives W075 and 150 gives W150, while 1200 gives four
        /// digits and -5 gives -005. True means only that the write went out.
        /// </summary>
        public bool IC_TrasmittWatt(int newValue)
        {
            string param = newValue.ToString("000");            
            string val_ret = SendCommandNoRespTCP(String.Format(cmdIC_TrasmitWatt, param));
            return val_ret != null;            
        }

        /// <summary>
        /// This and the other start and stop commands return true once written; no acknowledgement
        /// is read back.
        /// </summary>
        public bool IC_StartExWithFC()
        {
            string val_ret = SendCommandNoRespTCP(cmdIC_StartExWithFC);
            return val_ret != null;            
        }

        public bool IC_StartExNoFC()
        {            
            string val_ret = SendCommandNoRespTCP(cmdIC_StartExNoFC);            
            return val_ret != null;            
        }

        public bool IC_StartExNoFCMortara()
        {                        
            string val_ret = SendCommandNoRespTCP(cmdIC_StartExNoFCMortara);
            return val_ret != null;            
        }

        public bool IC_StopEx()
        {
            string val_ret = SendCommandNoRespTCP(cmdIC_StopEx);
            return val_ret != null;
        }        
    }
}
