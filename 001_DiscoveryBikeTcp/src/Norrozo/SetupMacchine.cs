/*
 * SetupMacchina holds one discovered machine (type, model, port and baud rate). SetupMacchine is a
 * list of them built on CollectionBase, which the discovery fills and SetupMacchineOnCSV reads and
 * writes.
 */
using System;
using System.Collections;

namespace Norrozo
{
    public class SetupMacchina
    {
        private string xType;
        private string xModel;
        private string xPort;
        private int xBaudrate;
        public string Type
        {
            get { return xType; }
            set { xType = value; }
        }
        public string Model
        {
            get { return xModel; }
            set { xModel = value; }
        }
        public string Port
        {
            get { return xPort; }
            set { xPort = value; }
        }
        public int Baudrate
        {
            get { return xBaudrate; }
            set { xBaudrate = value; }
        }
        public SetupMacchina()
        {
        }
    }
    public class SetupMacchine : CollectionBase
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
            get { return ((SetupMacchina)List[index]); }
            set { List[index] = value; }
        }
        /// <summary>
        /// Last and First read from the underlying list, so on an empty collection they throw
        /// instead of returning null.
        /// </summary>
        public SetupMacchina Last
        {
            get { return ((SetupMacchina)List[Count-1]); }
        }
        public SetupMacchina First
        {
            get { return ((SetupMacchina)List[0]); }
        }
    }
}
