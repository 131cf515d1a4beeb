/*
 * Stores per-machine connection settings and reads or writes them as semicolon-separated text.
 * SetupMacchina holds port, type, model and baud rate, and SetupMacchine is a typed list of them.
 * SetupMacchineOnCSV turns that list into one line per machine and back again, with file access
 * going through FilesManagement.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace Norrozo
{
	public class SetupMacchina
	{
		private string fl;
		public string Type {
			get { return fl; }
			set { fl = value; }
		}
		
		private string fm;
		public string Model {
			get { return fm; }
			set { fm = value; }
		}
		
		private string fo;
		public string Port {
			get { return fo; }
			set { fo = value; }
		}
		
		private int fp;
		public int Baudrate {
			get { return fp; }
			set { fp = value; }
		}

	}
	
	public class SetupMacchine : System.Collections.CollectionBase
	{
		public SetupMacchine()
		{}

		public void Add( SetupMacchina tm )
		{
			List.Add( tm );
		}
		
		public SetupMacchina this[ int index ]  
		{
			get  
			{
				return( ( SetupMacchina ) List[index] );
			}	
			set  
			{
				List[index] = value;
			}
		}		

		public SetupMacchina Last  
		{
			get  
			{
				// Throws on an empty list, since Count-1 is then -1.
				return( ( SetupMacchina ) List[Count-1] );
			}
		}		
		
		public SetupMacchina First  
		{
			get  
			{
				return( ( SetupMacchina ) List[0] );
			}
		}		
	}

	
	public class SetupMacchineOnCSV
	{
	
		private const string fldSeparator = ";";
		private const string lnSeparator = "\n";
	
		public SetupMacchineOnCSV()
		{
		}
		
		public SetupMacchine LoadFromFile (string filePath){

			SetupMacchine machinesList = new SetupMacchine();
			
			string fileText = FilesManagement.ContentOfFile(filePath);
			
			if (!string.IsNullOrEmpty(fileText)){
				string[] lines = FilesManagement.SplitList(fileText, lnSeparator);
				
				if (lines != null && lines.Length > 0){
					for (int i = 0; i < lines.Length; i++){
						
						string[] fields = FilesManagement.SplitList(lines[i], fldSeparator);
						
						// Lines with fewer than four fields are skipped; the field order is port,
						// type, model, baud rate.
						if (fields != null && fields.Length > 3){
							SetupMacchina machine = new SetupMacchina();
							machine.Port = fields[0];
							machine.Type = fields[1];
							machine.Model = fields[2];							
							// A baud rate that is not an integer leaves Baudrate at 0, and the
							// machine is still added.
							try {
								machine.Baudrate = Convert.ToInt32( fields[3] );
							} catch {}													
							machinesList.Add (machine);
						}
					}
				}
			}
			return machinesList;
		}
		
		public void SaveToFile (SetupMacchine list, string filePath){
			
			StringBuilder outContent = new StringBuilder();
			
			foreach (SetupMacchina machine in list){
				
				AppendSafeField(outContent, machine.Port);
				AppendSafeField(outContent, machine.Type);
				AppendSafeField(outContent, machine.Model);
				// Every field, the last one included, is followed by a semicolon, so a line reads
				// like COM3;Bike;ModelX;9600; and only the first four fields are read back.
				AppendSafeField(outContent, machine.Baudrate.ToString());
				
				outContent.Append(lnSeparator);
			}
			
			FilesManagement.WriteContentAsFile(filePath, outContent.ToString());
		}
		
		private void AppendSafeField(StringBuilder sb, string inputField){
			// A semicolon inside a value becomes a dot and a newline becomes a space, so a value
			// cannot shift columns or split a line; the field must not be null.
			sb.Append(inputField.Replace(fldSeparator,".").Replace(lnSeparator, " "));
			sb.Append(fldSeparator);
		}

	}
}
