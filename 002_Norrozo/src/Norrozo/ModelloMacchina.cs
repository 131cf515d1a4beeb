/*
 * Holds one machine model: a Type string, a code, a display name and numeric limits.
 * ModelliMacchine fills the watt pair for "Bike" entries and the speed and incline values for
 * "Treadmill" entries, leaving the other fields at 0.
 */
namespace Norrozo
{
    using System;
    
    public class ModelloMacchina
    {
        private string _Type;
        private string _Code;
        private string _Name;
        private int _SpeedMax;
        private int _WattMin;
        private int _WattMax;
        private int _InclineMin;
        private int _InclineMax;

        public string Type { get { return _Type; } set { _Type = value; } }
        public string Code { get { return _Code; } set { _Code = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }

        public int SpeedMax { get { return _SpeedMax; } set { _SpeedMax = value; } }
        public int WattMin { get { return _WattMin; } set { _WattMin = value; } }
        public int WattMax { get { return _WattMax; } set { _WattMax = value; } }
        public int InclineMin { get { return _InclineMin; } set { _InclineMin = value; } }
        public int InclineMax { get { return _InclineMax; } set { _InclineMax = value; } }
    }
}
