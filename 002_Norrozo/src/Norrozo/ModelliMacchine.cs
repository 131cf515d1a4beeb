/*
 * Keeps a list of machine models and maps between model codes and names in both directions.
 * AddBike and AddTreadmill fill a ModelloMacchina with its Type string and the limits that kind
 * uses. The lookups scan in insertion order, so when codes or names are duplicated, the first
 * entry added wins.
 */
namespace Norrozo
{
    using System;
    using System.Collections.Generic;

    public class ModelliMacchine : System.Collections.CollectionBase
    {
        public ModelliMacchine()
        {
        }

        //------------------------------------------------------------------------------------------

        public void Add(ModelloMacchina  tm)
        {
            // Goes through CollectionBase.List, which stores the item in the inner list and runs
            // the collection's validate and insert hooks.
            List.Add(tm);
        }


        //------------------------------------------------------------------------------------------
        public void AddBike(string code, string nome, int wattMin, int wattMax)
        {
            ModelloMacchina tm = new ModelloMacchina();
            // Only the watt fields are set here. The speed and incline fields stay 0.
            tm.Type = "Bike"; 
            tm.Code = code;
            tm.Name = nome;
            tm.WattMin = wattMin;
            tm.WattMax = wattMax;
            List.Add(tm);
        }

        //------------------------------------------------------------------------------------------
        public void AddTreadmill(string code, string nome, int speedMax, int inclineMin, int inclineMax)
        {
            ModelloMacchina tm = new ModelloMacchina();
            tm.Type = "Treadmill";
            tm.Code = code;
            tm.Name = nome;
            tm.SpeedMax = speedMax;
            tm.InclineMin = inclineMin;
            tm.InclineMax = inclineMax;
            List.Add(tm);
        }

        //-------------------------------------------------------------------------------
        public ModelloMacchina this[int index]
        {
            get
            {
                return (ModelloMacchina)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match. Returns null when no entry has the code.
        /// </summary>
        public ModelloMacchina FindCode(string code)
        {
            foreach (ModelloMacchina m in this)
            {
                if (m.Code == code) return m;
            }

            return null;
        }

        public ModelloMacchina FindModel(string model)
        {
            foreach (ModelloMacchina m in this)
            {
                if (m.Name == model) return m;
            }

            return null;
        }

        /// <summary>
        /// Falls back to the code itself when it is unknown, so callers always get text to show: an
        /// unmatched "X9" returns "X9".
        /// </summary>
        public string GetSafeModel(string code)
        {
            foreach (ModelloMacchina m in this)
            {
                if (m.Code == code)
                {
                    return m.Name;
                }
            }

            return code;
        }

        public string GetSafeCode(string model)
        {
            foreach (ModelloMacchina m in this)
            {
                if (m.Name == model)
                {
                    return m.Code;
                }
            }

            return model;
        }

        /// <summary>
        /// When no model has the type, returns the first entry's name. On an empty collection
        /// this[0] throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetFirstModel(string type)
        {
            foreach (ModelloMacchina m in this)
            {
                if (m.Type == type)
                {
                    return m.Name;
                }
            }

            return this[0].Name;
        }

    }


}
