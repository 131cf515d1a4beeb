/*
 * Typed list of LogMessage entries. One add overload builds the entry from a timestamp and text;
 * the other takes a finished entry.
 */
using System;
using System.Collections;

namespace BeldaLix {
    public class LogMessages : CollectionBase {
        public LogMessages() {
        }

        public void add(DateTime timeStamp, string msg) {
            this.List.Add(new LogMessage(timeStamp, msg));
        }

        public void add(LogMessage logMsg) {
            this.List.Add(logMsg);
        }

        public LogMessage this[int index] {
            get { 
                return ((LogMessage)List[index]); 
            }
            set { 
                List[index] = value; 
            }
        }
    }
}
