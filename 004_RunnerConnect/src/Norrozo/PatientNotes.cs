using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Norrozo
{
    /// <summary>
	/// Contenitore strongly-typed di oggetti Note di paziente collegate al tempo di esercizio
    /// </summary>
    public class PatientNotes : CollectionBase
    {
        // Constructors
		#region // Constructors


		///<summary>
        /// Inizializza una nuova istanza della classe System.Collections.CollectionBase che è vuota.
        ///</summary>
        public PatientNotes ()
        { }

		#endregion
        
		
        // Properties
		#region // Proprietà

        /// <summary>
		/// Restituisce o imposta il Note di paziente collegato al tempo di esercizio all’indice specificato.
        /// Parametri
        /// Restituisce o imposta l'Note di paziente collegato al tempo di esercizio all’indice specificato.
        /// index
        /// L'indice in base zero dell'oggetto PatientNote da ottenere o impostare.
        /// </summary>
        public PatientNote this[int index]
        {
            get 
            {
                return ((PatientNote)List[index]);
            }
            set 
            {
                List[index] = value;
            }
        }
        #endregion

        // Methods

        #region // Metodi

        /// <summary>
        /// Aggiunge un oggetto alla fine di System.Collections.CollectionBase.List.
        /// Parametri
        /// tm : L'oggetto da aggiungere alla fine di System.Collections.CollectionBase.List.
        /// </summary>
        public void Add(PatientNote tm)
        {
                List.Add(tm);
        }
        #endregion

		public PatientNote GetFromIdDate (string id, DateTime dt)
		{
			// Ids are compared as at least four digits, so "7" finds notes stored as "0007".
			id = id.PadLeft (4, '0');

			// Tries dt, then 1, 2 and 3 seconds earlier; the first note at the smallest offset
			// wins.
			for (int i = 0; i > -4; i--)
			{
				foreach (PatientNote pn in this)
				{
					if (pn.IdPaziente == id)
						if (pn.DataOraNota == dt.AddSeconds (i))
							return pn;
				}
			}

			return null;
		}

		public string NextID
		{
			get
			{
				int max = 0;

				foreach (PatientNote pn in this)
				{
					try
					{
						// Non-numeric ids are skipped, so an empty list or one with only such ids
						// yields "0001".
						max = Math.Max (max, Convert.ToInt32 (pn.IdPaziente));
					}
					catch {}
				}

				int next = ++max;
				// Ids above 9999 print with more than four digits.
				return next.ToString ("0000");
			}
		}
    }
}
