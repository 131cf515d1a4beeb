/*
 * Holds the list of known machine models, built from bike and treadmill entries, and answers
 * lookups between a model's code, its display name and its type. Lookups scan in insertion order
 * and take the first match. Where FindCode and FindModel return null on no match, the GetSafe
 * methods fall back to the input string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norrozo
{
    public class ModelliMacchine : CollectionBase
    {
        public ModelliMacchine()
        {

        }
        public void Add(ModelloMacchina tm)
        {
            List.Add(tm);
        }

        /// <summary>
        /// Fills only the bike fields; the speed and incline limits stay 0.
        /// </summary>
        public void AddBike(string code, string nome, int wattMin, int wattMax)
        {
            ModelloMacchina tm = new ModelloMacchina();
            tm.Type = "Bike";
            tm.Code = code;
            tm.Name = nome;
            tm.WattMin = wattMin;
            tm.WattMax = wattMax;
            List.Add(tm);
        }
        /// <summary>
        /// Fills only the treadmill fields; the watt limits stay 0.
        /// </summary>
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

        public ModelloMacchina this[int index]
        {
            get { return (ModelloMacchina)List[index]; }
            set { List[index] = value; }
        }

        public ModelloMacchina FindCode(string code)
        {
            foreach (ModelloMacchina tm in this)
            {
                if (tm.Code == code)
                    return tm;
            }
            return null;
        }
        public ModelloMacchina FindModel(string model)
        {
            foreach (ModelloMacchina tm in this)
            {
                if (tm.Name == model)
                    return tm;
            }
            return null;
        }
        /// <summary>
        /// Maps a code to its model name, returning the code itself when no entry matches.
        /// </summary>
        public string GetSafeModel(string code)
        {
            foreach (ModelloMacchina tm in this)
            {
                if (tm.Code == code)
                    return tm.Name;
            }
            return code;
        }
        /// <summary>
        /// Maps a model name to its code, returning the name itself when no entry matches.
        /// </summary>
        public string GetSafeCode(string model)
        {
            foreach (ModelloMacchina tm in this)
            {
                if (tm.Name == model)
                    return tm.Code;
            }
            return model;
        }

        /// <summary>
        /// Returns the first model of the given type, otherwise the first model of any type; on an
        /// empty list this[0] throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetFirstModel(string type)
        {
            foreach (ModelloMacchina tm in this)
            {
                if (tm.Type == type)
                {
                    return tm.Name;
                }
            }
            return this[0].Name;
        }
    }
}
