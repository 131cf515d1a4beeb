/*
 * A typed list of DatiMacchinaBike built on CollectionBase. Add appends, and the indexer casts
 * each item back to DatiMacchinaBike.
 */
using System.Collections.Generic;
using System.Collections;

namespace Norrozo
{
    public class DatiMacchineBike : System.Collections.CollectionBase
    {
        public DatiMacchineBike() : base()
        { }

        public void Add(DatiMacchinaBike tm)
        {
            List.Add(tm);
        }
        public DatiMacchinaBike this[int index]
        {
            get { return (DatiMacchinaBike)List[index]; }
            set { List[index] = value; }
        }

    }
}
