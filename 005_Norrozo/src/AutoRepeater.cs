using System;

namespace Norrozo
{
    /// <summary>
    /// Times repeats while a shape is held: the first repeat after 1000 ms, the second after
    /// another 1000 ms, then every ShapeDelay ms.
    /// </summary>
    public class AutoRepeater
    {
        //current clicked shape for autorepeat function
        private Shape clickedShape = null;
        public Shape ClickedShape
        {
            get { return clickedShape; }
            set { clickedShape = value; }
        }

        //up-to-minute timer for autorepeat
        private DateTime lastClickedTime;
        public DateTime LastClickedTime
        {
            get { return lastClickedTime; }
            set { lastClickedTime = value; }
        }

        //interval of the autorepeat
        private int autoClickInterval;
        public int AutoClickInterval
        {
            get { return autoClickInterval; }
            set { autoClickInterval = value; }
        }

        //the maximum value for autorepeat delay
        private int shapeDelay;
        public int ShapeDelay
        {
            get { return shapeDelay; }
            set { shapeDelay = value; }
        }

        //autorepeat counter
        private int autoClicks;
        public int AutoClicks
        {
            get { return autoClicks; }
            set { autoClicks = value; }
        }

        public AutoRepeater(int shapeDelay)
        {
            Clear();
            ShapeDelay = shapeDelay;
        }

        //initialize the autorepeat vars
        public void Clear()
        {
            ClickedShape = null;
            LastClickedTime = DateTime.Now;
            AutoClickInterval = 1000; // 1 second
            AutoClicks = 0;
        }

        //general function for autoclick mechanism: a way to autorepeat a command when a shape is clicked without releasing pointer  
        public bool IsClickToRepeat()
        {
            bool result = false;

            if (ClickedShape != null)
            {
                //up-to-minute time difference
                double secondsSinceClick = (DateTime.Now - LastClickedTime).TotalMilliseconds;

                //if the just-elapsed seconds are greater, trigger the autorepeat and update vars
                if (secondsSinceClick > AutoClickInterval)
                {
                    result = true;
                    LastClickedTime = DateTime.Now;

                    //for the first n times use a time interval, then increase the speed of repeat
                    if (++AutoClicks > 1)
                    {
                        AutoClickInterval = ShapeDelay;
                    }
                }
            }

            return result;
        }
    }
}
