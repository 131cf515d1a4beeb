/*
 * Holds one patient note (patient id, timestamp, practice fields and text) and offers static
 * helpers that flatten note text, pack a numeric id and a time into one number, and split a string
 * on its last 14 characters to get an id and a time back.
 */
using System;

namespace Norrozo
{
	public class PatientNote
	{
		// Variabili da sistema
		private string _IdPaziente;
		private DateTime _DataOraNota;
		private string _Practice;
		private string _PracticeTime;
		
		// Variabili da paziente
		private string _TestoNota;
		
		public string IdPaziente {
			get {
				return _IdPaziente;
			}
			set {
				_IdPaziente = value;
			}
		}
		
		public DateTime DataOraNota {
			get {
				return _DataOraNota;
			}
			set {
				_DataOraNota = value;
			}
		}
		
		public String Practice {
			get { 
				return _Practice;
			}
			set { 
				_Practice = value;
			}
		}
		
		public string PracticeTime {
			get { 
				return _PracticeTime;
			}
			set { 
				_PracticeTime = value;
			}
		}
		
		public string TestoNota {
			get {
				return _TestoNota;
			}
			set {
				_TestoNota = value;
			}
		}
		
		
		/// <summary>
		/// Turns each semicolon into a pipe and removes carriage returns and line feeds, so the
		/// result is one line with no semicolons; a null argument throws.
		/// </summary>
		public static string NormalizzaNota(string t) {
			return t.Replace(";","|").Replace("\n", "").Replace("\r","");
		}

		/// <summary>
		/// Adds the seconds elapsed since 2000-01-01 to the id times 10^12, in long arithmetic, and
		/// returns the absolute value; e.g. id "3" at 100 s past that date gives 3000000000100. A
		/// non-numeric id returns 0.
		/// </summary>
		public static double SegnaPostoNota(string ids, DateTime NotaTime) {
			int iIdNota;
            double DeltaS;
            double DeltaY;
            
            try{
               iIdNota = Convert.ToInt32(ids);
               TimeSpan t;
               t = (NotaTime - new DateTime(2000,1,1,0,0,0));
                     	
               DeltaS = Math.Abs(t.TotalSeconds + (iIdNota*1000000000000));
               DeltaY = DeltaS;

			} catch {
                    DeltaY = 0;
                  
            }
            
            return DeltaY;
		}
		
		
		/// <summary>
		/// Drops the last 14 characters, e.g. 17 characters leave the first 3; a null or shorter
		/// string gives an empty string.
		/// </summary>
		public static string GetNotaIdFromSegnaPostoNota(string spn) {
			
			string returnedValue = null;
            try{
               returnedValue = spn.Substring(0,spn.Length-14);
 
                     	
			} catch {
				returnedValue = "";
            }
            return returnedValue;
		}
		
		public static DateTime GetNotaDataFromSegnaPostoNota(string spn) {
			
			DateTime returnedValue;
			string Nota;
			double DeltaS;
			
            try{
            	
            	Nota = string.Empty;
			    // Takes the last 14 characters, cuts them at the first dot, parses them as seconds
			    // in the current culture and adds them to 2000-01-01; any failure returns the
			    // current time.
			    Nota = spn.Substring(spn.Length-14,spn.Length-(spn.Length-14)).Split('.')[0];
			    
			    DeltaS = Convert.ToDouble(Nota);
			    
			    returnedValue = (new DateTime(2000,1,1,0,0,0)).AddSeconds(DeltaS);
            	    	
			} catch {
				returnedValue = DateTime.Now;
            }
            
      		return returnedValue;
		}
	}
}
