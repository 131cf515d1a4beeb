/*
 * Plain data record for one machine model: a type string, a code and a display name, plus watt
 * limits filled for bikes and speed and incline limits filled for treadmills. Every property only
 * reads or writes its backing field, with no validation, so unset strings stay null and unset
 * limits stay 0.
 */
using System;

namespace Norrozo
{
    public class ModelloMacchina
    {
        string _type;
        string _code;
        string _name;
        int _speedMax;
        int _wattMin;
        int _wattMax;
        int _inclineMin;
        int _inclineMax;

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int SpeedMax
        {
            get { return _speedMax; }
            set { _speedMax = value; }
        }
        public int WattMin
        {
            get { return _wattMin; }
            set { _wattMin = value; }
        }
        public int WattMax
        {
            get { return _wattMax; }
            set { _wattMax = value; }
        }
        public int InclineMin
        {
            get { return _inclineMin; }
            set { _inclineMin = value; }
        }
        public int InclineMax
        {
            get { return _inclineMax; }
            set { _inclineMax = value; }
        }
    }
}
