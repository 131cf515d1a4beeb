/*
 * Talks to an exercise machine over a serial line using single-line text commands ended by a
 * carriage return. SendCommand writes a command and reads one reply line, while SendCommandNoResp
 * only writes. Both open the port on demand through OpenComPort, which uses the Com* properties.
 * The StateReq methods check a reply's leading letter and strip it, and the IC methods send
 * control commands and report whether the write went out. IsErgoLine disposes and replaces the
 * shared SerialPort and leaves it closed, so the next command reopens it with the Com* settings.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;

namespace BeldaLix
{
	public class ProtocolErgoline
	{
		private SerialPort sp;
		/// <summary>
		/// Set only by OpenComPort: true after a successful open or when the port was already open,
		/// false when opening throws; CloseComPort leaves it as it is.
		/// </summary>
		public bool IsConnected;
		
		#region comandi
		/// <summary>
		/// Format string for the power command; IC_TrasmittWatt fills it with a zero-padded number.
		/// </summary>
		private string cmdIC_TrasmitWatt = "W{0}";
		private string cmdIC_StartExWithFC = "S";
		private string cmdIC_StartExNoFC = "s";
		private string cmdIC_StartExNoFCMortara = "L";
		private string cmdIC_StopEx = "F";
		
		private string cmdStateReq_Watt = "B";
		private string cmdStateReq_RPM = "D";
		private string cmdStateReq_FC = "H";
		private string cmdStateReq_FC_systolic = "O";
		private string cmdStateReq_FC_diastolic = "U";
		private string cmdStateReq_Info = "I";
		private string cmdStateReq_Caliries = "xC";
		private string cmdStateReq_Distance = "xD";
		private string cmdStateReq_Time = "xT";
		#endregion
		
		public ProtocolErgoline()
		{
			sp = new SerialPort();
		}
		
		/// <summary>
		/// Metodo che verifica se sulla com indicata c'è un cicloergometro Ergoline
		/// </summary>
		/// <param name="_comPort">Porta seriale</param>
		/// <param name="_comBaud">BaudRate</param>
		/// <param name="_comPar">Parity</param>
		/// <param name="_comDataB">Data Bit</param>
		/// <param name="_comStop">Stop Bit</param>
		/// <returns>-1 se non trovato altrimenti stringa con risposta ai comandi inviati</returns>
		public string IsErgoLine(string _comPort,int _comBaud, Parity _comPar, int _comDataB, StopBits _comStop)
		{
			string rst = "-1";
			
			try{
				// Any earlier port object is disposed first, so every probe starts from a new
				// SerialPort for the given port name.
				if(null != sp){
					sp.Dispose();
					sp = null;
				}
				
				sp = new SerialPort(_comPort);
				
				if(sp.IsOpen){
					sp.Close();
				}
				
				sp.BaudRate = _comBaud;
				sp.Parity = _comPar;
				sp.DataBits = _comDataB;
				sp.StopBits = _comStop;
				// The probe uses 1000 ms timeouts, longer than the 200 ms that OpenComPort sets
				// for normal polling.
				sp.ReadTimeout = 1000;
				sp.WriteTimeout = 1000;
				sp.Handshake = Handshake.None;
				sp.DiscardNull = true;
				sp.DtrEnable = false;
				sp.RtsEnable = false;
				// Commands and replies end with a carriage return, and ReadLine waits for it.
				sp.NewLine = "\r";
				sp.Open();
				
				if(sp.IsOpen){
					int cont = 0;
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
					
					// The info command is sent once and, because cont stops at 1, retried at most
					// once if the reply does not start with R.
					string strIsErgo = SendCommand(cmdStateReq_Info); 
					while (cont < 1 && !strIsErgo.StartsWith("R")){
						cont++;
						sp.DiscardInBuffer();
						sp.DiscardOutBuffer();
						strIsErgo = SendCommand(cmdStateReq_Info);
						Debug.Print("{0}: cmdStateReq_Info <= {1}", sp.PortName, strIsErgo);
					}
					
					// Only a reply beginning with R counts as a match and is returned whole;
					// anything else gives -1.
					if(strIsErgo.StartsWith("R"))
						rst = strIsErgo;
					else
						rst = "-1";
				}
				
				if(sp.IsOpen){
					sp.Close();
				}
				
			}catch(Exception ex){
				// Any exception leaves rst at -1.
				Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : " + ex.Message);
			}
			
			return rst;
		}
		
		#region ProprietaSerialPort
		private string _comName;
		public string ComName
		{
			get { return _comName; }
			set { _comName = value; }
		}
		
		private int _comBaudRate;
		public int ComBaudRate
		{
			get { return _comBaudRate; }
			set { _comBaudRate = value; }
		}
		
		private Parity _comParity;
		public Parity ComParity
		{
			get { return _comParity; }
			set { _comParity = value; }
		}
		
		private int _comDataBits;
		public int ComDataBits
		{
			get { return _comDataBits; }
			set { _comDataBits = value; }
		}
		
		private StopBits _comStopBits;
		public StopBits ComStopBits
		{
			get { return _comStopBits; }
			set { _comStopBits = value; }
		}
		#endregion
		
		public void OpenComPort(){
			// An open port is left untouched, so changed Com* properties take effect only after
			// CloseComPort.
			if (!sp.IsOpen){
				try{
    				sp.PortName = this.ComName;
    				sp.BaudRate = this.ComBaudRate;
    				sp.Parity = this.ComParity;
    				sp.DataBits = this.ComDataBits;
    				sp.StopBits = this.ComStopBits;
    				// With 200 ms timeouts, a silent device makes SendCommand return TimeOut after
    				// about that long.
    				sp.ReadTimeout = 200;
    				sp.WriteTimeout = 200;
    				sp.Handshake = Handshake.None;
					sp.DiscardNull = true;
					sp.DtrEnable = false;
					sp.RtsEnable = false;
					sp.NewLine = "\r";
    				sp.Open();
				}catch (Exception ex){
					Debug.Print("ERRORE COMUNICAZIONE!!! Errore in openCom : "+ex.Message);
					IsConnected = false;
					return;
				}
			}
			IsConnected = true;
		}
		
		public void CloseComPort(){
			if (sp.IsOpen){
				sp.Close();
			}
		}
				
		/// <summary>
		/// Sends xD and expects a reply starting with D: "D1234" returns "1234", while any other
		/// reply flushes both buffers and returns an empty string.
		/// </summary>
		public string StateReq_Distance(){
			string resp = SendCommand(this.cmdStateReq_Distance);
			if (resp.StartsWith("D")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;			
		}
		
		/// <summary>
		/// Same pattern: command xC, accepted prefix C.
		/// </summary>
		public string StateReq_Calories (){
			string resp = SendCommand(this.cmdStateReq_Caliries);
			if (resp.StartsWith("C")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}
		
		/// <summary>
		/// Same pattern: command xT, accepted prefix T.
		/// </summary>
		public string StateReq_Time (){
			string resp = SendCommand(this.cmdStateReq_Time);
			if (resp.StartsWith("T")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}
		
		/// <summary>
		/// Same pattern: command B, accepted prefix B.
		/// </summary>
		public string StateReq_Watt (){
			string resp = SendCommand(this.cmdStateReq_Watt);
			if (resp.StartsWith("B")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}
		
		/// <summary>
		/// Same pattern, but command D is answered with the accepted prefix n.
		/// </summary>
		public string StateReq_RPM (){
			string resp = SendCommand(this.cmdStateReq_RPM);
			if (resp.StartsWith("n")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}
		
		/// <summary>
		/// Same pattern: command H, accepted prefix H.
		/// </summary>
		public string StateReq_FC (){
			string resp = SendCommand(cmdStateReq_FC);
			if (resp.StartsWith("H")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}

			return resp;
		}

		/// <summary>
		/// Same pattern: command O, accepted prefix O.
		/// </summary>
		public string StateReq_FC_systolic (){
			string resp = SendCommand(cmdStateReq_FC_systolic);
			if (resp.StartsWith("O")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}

		/// <summary>
		/// Same pattern: command U, accepted prefix U.
		/// </summary>
		public string StateReq_FC_diastolic (){
			string resp = SendCommand(cmdStateReq_FC_diastolic);
			if (resp.StartsWith("U")){
				resp = resp.Remove(0,1);
			}else{
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				resp = string.Empty;
			}
			return resp;
		}

		/// <summary>
		/// Returns the raw reply without checking a prefix, so SendCommand's own error strings pass
		/// through unchanged.
		/// </summary>
		public string StateReq_Info(){
			try{
				string resp = SendCommand(cmdStateReq_Info);
				return resp;
			}catch(Exception){
				if (sp.IsOpen){
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();
				}
				return "ERR";
			}
		}

		public bool IC_TrasmittWatt (int newValue){
			string resp;
			// Pads to at least three digits: 75 sends W075 and 1200 sends W1200.
			string strValue = newValue.ToString("000");
			
			resp = SendCommandNoResp(string.Format(cmdIC_TrasmitWatt, strValue));
			
			// True only means the write did not fail; no acknowledgement is read from the device.
			if (resp == "OK"){
				return true;
			}else
				return false;
		}

		/// <summary>
		/// Sends S; the result means the same as in IC_TrasmittWatt.
		/// </summary>
		public bool IC_StartExWithFC(){
			string resp;
			
			resp = SendCommandNoResp(cmdIC_StartExWithFC);
			
			if (resp == "OK"){
				return true;
			}else
				return false;
		}

		/// <summary>
		/// Sends s; the result means the same as in IC_TrasmittWatt.
		/// </summary>
		public bool IC_StartExNoFC(){
			string resp;
			
			resp = SendCommandNoResp(cmdIC_StartExNoFC);
			
			if (resp == "OK"){
				return true;
			}else
				return false;
		}

		/// <summary>
		/// Sends L; the result means the same as in IC_TrasmittWatt.
		/// </summary>
		public bool IC_StartExNoFCMortara(){
			string resp;
			
			resp = SendCommandNoResp(cmdIC_StartExNoFCMortara);
			
			if (resp == "OK"){
				return true;
			}else
				return false;
		}

		/// <summary>
		/// Sends F; the result means the same as in IC_TrasmittWatt.
		/// </summary>
		public bool IC_StopEx(){
			string resp;
			
			resp = SendCommandNoResp(cmdIC_StopEx);
			
			if (resp == "OK"){
				return true;
			}else
				return false;
		}

		public string SendCommand(string cmd){
			string resp = string.Empty;
			
			try{
				//Scrivi...
				if (!sp.IsOpen)
					OpenComPort();
				
				// Both buffers are emptied before writing, so a stale line from an earlier command
				// is not read as this command's answer.
				sp.DiscardInBuffer();
				sp.DiscardOutBuffer();
				
				sp.WriteLine(cmd);
				
				// Blocks until a carriage return arrives or ReadTimeout passes.
				resp = sp.ReadLine();
			}
			catch (TimeoutException){
				Debug.Print("ERRORE COMUNICAZIONE!!! TimeOut "+sp.PortName+" Comando: "+ cmd);
				return "TimeOut";
			}
			catch {
				Debug.Print("ERRORE COMUNICAZIONE!!! Errore "+sp.PortName+" Comando: "+ cmd);
				return "Errore";
			}
			
			return resp;
		}

		/// <summary>
		/// Writes without reading, so any reply from the device stays in the input buffer until the
		/// next command discards it.
		/// </summary>
		public string SendCommandNoResp (string cmd){
			string resp = "OK";

			try{
				if (!sp.IsOpen)
		    		OpenComPort();

				sp.DiscardOutBuffer();
				sp.DiscardInBuffer();
				sp.WriteLine(cmd);
			}
			catch (TimeoutException){
				Debug.Print("ERRORE COMUNICAZIONE!!! TimeOut "+sp.PortName+" Comando: "+ cmd);
				return "TimeOut";
			}
			catch {
				Debug.Print("ERRORE COMUNICAZIONE!!! Errore "+sp.PortName+" Comando: "+ cmd);
				return "Errore";
			}
			return resp;
		}
	}
}
