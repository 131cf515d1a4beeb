/*
 * Typed list of SetupMacchina entries kept in insertion order, as SetupMacchineOnCSV reads and
 * writes them.
 */
namespace Norrozo
{
    using System.Collections.Generic;

    public class SetupMacchine : System.Collections.CollectionBase
    {
        public SetupMacchine()
        {

        }

        public void Add(SetupMacchina tm)
        {
            List.Add(tm);
        }


        public SetupMacchina this[int index]
        {
            get
            {
                return (SetupMacchina)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Last and First index directly, so on an empty list both throw
        /// ArgumentOutOfRangeException. Check Count first.
        /// </summary>
        public SetupMacchina Last
        {
            get
            {
                return (SetupMacchina)List[Count - 1];
            }

        }

        public SetupMacchina First
        {
            get
            {
                return (SetupMacchina)List[0];
            }

        }
    }


}
