/*
 * Holds one configured machine: its port, Type, Model and baud rate, which SetupMacchineOnCSV
 * stores as one semicolon-separated line in that field order.
 */
namespace Norrozo
{
    using System;
    
    public class SetupMacchina
    {
        private string _Type;
        private string _Model;
        private string _Port;
        private int _Baudrate;

        public string Type      { get { return _Type; }     set { _Type = value; } }
        public string Model     { get { return _Model; }    set { _Model = value; } }
        public string Port      { get { return _Port; }     set { _Port = value; } }
        public int Baudrate     { get { return _Baudrate; } set { _Baudrate = value; } }
    }
}
