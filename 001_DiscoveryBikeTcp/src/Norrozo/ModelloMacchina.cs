/*
 * A plain data holder for one machine model, shared by treadmill and bike entries. Which fields
 * matter depends on Type: when the form saves the list, a "Treadmill" item writes SpeedMax,
 * InclineMin and InclineMax, and any other item writes SpeedMax and WattMax. Unset strings stay
 * null and numbers stay 0. The class does not check values; ranges such as a negative InclineMin
 * pass through as given.
 */
using System;

namespace Norrozo
{
    public class ModelloMacchina
    {
        private string xType;
        private string xCode;
        private string xName;
        private int xSpeedMax;
        private int xWattMin;
        private int xWattMax;
        private int xInclineMin;
        private int xInclineMax;
        public string Type
        {
            get { return xType; }
            set { xType = value; }
        }
        public string Code
        {
            get { return xCode; }
            set { xCode = value; }
        }
        public string Name
        {
            get { return xName; }
            set { xName = value; }
        }
        public int SpeedMax
        {
            get { return xSpeedMax; }
            set { xSpeedMax = value; }
        }
        public int WattMin
        {
            get { return xWattMin; }
            set { xWattMin = value; }
        }
        public int WattMax
        {
            get { return xWattMax; }
            set { xWattMax = value; }
        }
        public int InclineMin
        {
            get { return xInclineMin; }
            set { xInclineMin = value; }
        }
        public int InclineMax
        {
            get { return xInclineMax; }
            set { xInclineMax = value; }
        }
        public ModelloMacchina()
        {
        }
    }
}
