/*
 * GruppoPazienti holds a group's ID, name and patient list as plain strings. GruppiPazienti is a
 * typed collection of them with lookups and ID generation. Both lookups scan the items in order,
 * compare exactly and with case, and stop at the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrozo
{
    public class GruppoPazienti
    {
        private String pID;
        private String pNomeGruppo;
        private String pListaPazienti;


        public String ID
        {
            get { return pID; }
            set { pID = value; }
        }

        public String NomeGruppo
        {
            get { return pNomeGruppo; }
            set { pNomeGruppo = value; }
        }

        public String ListaPazienti
        {
            get { return pListaPazienti; }
            set { pListaPazienti = value; }
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public GruppoPazienti()
        {
        }
    }

    public class GruppiPazienti : System.Collections.CollectionBase
    {
        public GruppiPazienti() : base()
        { }

        public void Add(GruppoPazienti tm)
        {
            List.Add(tm);
        }
        public GruppoPazienti this[int index]
        {
            get { return (GruppoPazienti)List[index]; }
            set { List[index] = value; }
        }


        /// <summary>
        /// Torna il gruppo dell'id passato, oppuper null
        /// </summary>
        /// <param name="ID">ID che cerco</param>
        /// <returns></returns>
        public GruppoPazienti GetPatientGroupFromId(string ID)
        {
            // Returns the first group whose ID matches exactly, or null if there is none, so "3"
            // does not match "0003".
            foreach (GruppoPazienti p in this)
            {
                if (p.ID == ID)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Torna true se esiste un gruppo con quel nome
        /// </summary>
        /// <param name="nome"></param>
        /// <returns></returns>
        public bool PatientGroupNameExist(string nome)
        {
            // Matches names exactly and with case, so "Gruppo" and "gruppo" count as different
            // names.
            foreach (GruppoPazienti p in this)
            {
                if (p.NomeGruppo == nome)
                {
                    return true;
                }
            }
            return false;
        }

        public string NextID
        {
            get
            {
                // Takes the largest numeric ID plus one, and skips IDs that cannot be converted.
                // Example: "0003", "abc" and "0010" give "0011", and an empty collection gives
                // "0001". Past 9999 the result simply grows longer, as in "10000".
                int maxId = 0;

                foreach (GruppoPazienti p in this)
                {
                    try
                    {
                        maxId = Math.Max(maxId, Convert.ToInt32(p.ID));
                    }
                    catch
                    {
                    }
                }
                maxId = maxId + 1;

                return maxId.ToString("0000");
            }
        }
    }

}
