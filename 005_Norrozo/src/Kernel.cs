/*
 * Central loop object that owns the installed dots, a message broker, the visible pages and a list
 * of areas to repaint. The constructor builds every collection, then creates the main dot with a
 * TimeAndDate variable and installs it, so it becomes the first entry in InstalledDots. Each Tick
 * sends queued commands from every dot through the broker, pulls pending broker messages into each
 * dot's in-queue, and then publishes the current time. The drawing, sizing, start and mouse hooks
 * are empty virtual methods that do nothing at this level.
 */
using System;
using System.Collections;
using BeldaLix;
using System.Drawing;
using System.Windows.Forms;

namespace Norrozo
{
  public class Kernel
  {
    #region VisiblePages
    private PagesTable _VisiblePages;
    public PagesTable VisiblePages
    {
        get { return _VisiblePages; }
        set { _VisiblePages = value; }
    }
    #endregion
    #region UpdateAreas
    private RedrawAreaCollection _UpdateAreas;
    public RedrawAreaCollection UpdateAreas
    {
        get { return _UpdateAreas; }
        set { _UpdateAreas = value; }
    }
    #endregion
    #region MainDot
    private Dot _MainDot;
    public Dot MainDot
    {
        get { return _MainDot; }
        set { _MainDot = value; }
    }
    #endregion
    #region MainBroker
    private Broker _MainBroker;
    public Broker MainBroker
    {
        get { return _MainBroker; }
        set { _MainBroker = value; }
    }
    #endregion
    #region InstalledDots
    private Dots _InstalledDots;
    public Dots InstalledDots
    {
        get { return _InstalledDots; }
        set { _InstalledDots = value; }
    }
    #endregion

    public Kernel()
    {
        VisiblePages=new PagesTable();
        UpdateAreas=new RedrawAreaCollection();
        MainBroker=new Broker();
        InstalledDots=new Dots();

        MainDot=new Dot("Norrozo");

        MainDot.Variables.Add("TimeAndDate");

        InstallDot(MainDot);


 
     }
     /// <summary>
     /// Appends the dot and returns true without checking anything about the add.
     /// </summary>
     public virtual bool InstallDot(Dot newDot)
     {
        InstalledDots.Add(newDot);
        return true;
     }


     /// <summary>
     /// OnUninstall runs before the dot is removed from InstalledDots; when neither lookup finds
     /// the name, nothing happens.
     /// </summary>
     public virtual void UninstallDot(String dotName)
     {
        BeldaLix.Dot dot=InstalledDots.Find(dotName);

        if(null != dot)
        {
          dot.OnUninstall();
        }

        int pos=InstalledDots.FindIndex(dotName);
        if(pos >= 0)
        {
            InstalledDots.RemoveAt(pos);
        }

     }


     public virtual void Draw(Graphics graphics)
     {
     }

     public virtual void SizeChanged(Rectangle clientRectangle)
     {
         
     }

     public virtual void Tick(Form form)
     {

         foreach (BeldaLix.Dot dot in InstalledDots)
         {
             // The out-queue lock stays held while each reply is added under the in-queue lock, so
             // the two locks are always taken out-queue first, then in-queue.
             lock (dot.OutQueue)
             {
                 if (dot.OutQueue.Count > 0)
                 {

                     // Process Queue
                     foreach (BeldaLix.CmdCommand cmd in dot.OutQueue)
                     {
                         // Each broker reply is queued back to the same dot whose command produced
                         // it.
                         string res = MainBroker.SendCommand(cmd.Message);
                         lock (dot.InQueue)
                         {
                             dot.InQueue.Add(res);
                         }
                     }
                     // The queue is cleared only after the foreach ends, so it isn't changed while
                     // it is being enumerated.
                     dot.OutQueue.Clear();
                 }
             }
         }

         //Query Threads
         foreach (BeldaLix.Dot dot in InstalledDots)
         {
             string msg = string.Empty;



             // Repeats until the broker returns null or an empty string for this dot's name, so
             // all pending messages are drained in one tick.
             do // read any commmands
             {
                 msg = MainBroker.GetCommand(dot.Name);

                 if (!string.IsNullOrEmpty(msg))
                 {
                     lock (dot.InQueue)
                     {
                         dot.InQueue.Add(msg);
                     }
                 }
             }
             while (!string.IsNullOrEmpty(msg));
         }


         // The text follows the current culture; for a long time such as 14:05:09, the replacement
         // below writes 14.05.09.
         string date = DateTime.Now.ToLongTimeString() + "\n" + DateTime.Today.ToLongDateString();

         // Send Variables
         MainDot.WriteVariable("TimeAndDate", date.Replace(":", ".").Replace(";", "."));
     }

     public virtual void Invalidate(Rectangle rect)
     { 
     }
     public virtual void Start()
     { 
     }
    #region Mouse
     public virtual void MouseUp(int posX,int posY)
     { 
     }
     public virtual void MouseMove(int posX,int posY)
     { 
     }
    public virtual void MouseDown(int posX,int posY)
     { 
     }
    #endregion
  }
}
