/*
 * Holds one bike machine's code, name and watt range. Each setter raises PropertyChanged with the
 * property's name so bound views refresh. It raises the event even when the value is unchanged,
 * and WattMin is never checked against WattMax.
 */
using System.ComponentModel;


namespace Norrozo
{
    public class DatiMacchinaBike : INotifyPropertyChanged
    {
        private string code;
        public string Code
        {
            get { return code; }
            set { code = value; NotifyPropertyChanged("Code"); }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        private int wattMin = 0;
        public int WattMin
        {
            get { return wattMin; }
            set { wattMin = value; NotifyPropertyChanged("WattMin"); }
        }

        private int wattMax = 0;
        public int WattMax
        {
            get { return wattMax; }
            set { wattMax = value; NotifyPropertyChanged("WattMax"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public DatiMacchinaBike()
        {

        }

    }
}
