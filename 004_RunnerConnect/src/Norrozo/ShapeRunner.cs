/*
 * Draws one of two charts on a shape, chosen by its Name: a heart-rate line graph for names
 * starting with "heartgraph", or an exercise-protocol bar chart for names starting with "exgraph".
 * SetBpmGraphValues turns samples into screen points kept in punti. SetTestGraphValues takes a
 * RunnerDotBase, rebuilds its protocols from logged Watt or Elevation/Speed samples when needed,
 * and turns each step into a rectangle in seconds and load or speed units. DrawContent later draws
 * both charts; the test rectangles are scaled to pixels only on the first draw after each
 * SetTestGraphValues call, because NeedRefreshTestGraph is cleared then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Norrozo
{
    public class ShapeRunner : Shape
    {

        /// <summary>
        /// Screen-space points of the heart-rate line, filled by SetBpmGraphValues and drawn by
        /// DrawContentHartGraph when there are at least two.
        /// </summary>
        protected PointF[] punti;

 
        /// <summary>
        /// One rectangle per protocol step (X = start second, Width = duration, Height = value).
        /// The drawing methods replace these with pixel rectangles.
        /// </summary>
        private RectangleF[] istoSeed;
        private RectangleF[] istoElevation;
        private RectangleF[] istoWatt;


        /// <summary>
        /// Same layout as the arrays above, but built from MyTestDelta and drawn dashed under the
        /// planned bars.
        /// </summary>
        private RectangleF[] istoSeedDelta;
        private RectangleF[] istoElevationDelta;
        private RectangleF[] istoWattDelta;


        /// <summary>
        /// Left and top margins in pixels between the shape edge and the plot area.
        /// </summary>
        private int mgx = 10; // Margine graph
        private int mgy = 10;

        /// <summary>
        /// Right and bottom margins subtracted to find the far edges of the plot area.
        /// </summary>
        private int mgx2 = 10; 
        private int mgy2 = 20;

        /// <summary>
        /// The heart graph's vertical scale always spans minPulse..maxPulse, a range of 180 beats,
        /// whatever the samples hold.
        /// </summary>
        private int minPulse = 30; // Limite inferiore pulsazioni cuore
        private int maxPulse = 210; // Limite superiore pulsazioni cuore
        /// <summary>
        /// Patient heart-rate limits. When both are positive, DrawContentHartGraph draws them as
        /// yellow dashed lines.
        /// </summary>
        private int minCardioPaziente;
        private int maxCardioPaziente;

        private Color GraphAxesColor = Color.LightBlue;
        private Color GraphLine1Color = Color.White;
        
        /// <summary>
        /// Axis lengths in pixels, recomputed from the plot area on each heart-graph update or
        /// draw.
        /// </summary>
        private int _LenAxisX;
        private int _LenAxisY;
        /// <summary>
        /// Heart-graph pixels per unit. These persist between calls, so coX keeps its last value
        /// unless SetBpmGraphValues resets it.
        /// </summary>
        private float coX = 1;
        private float coY = 1;
        /// <summary>
        /// Copy of the "Started" variable. A value of 1 tints the current step yellow; any other
        /// value tints it grey.
        /// </summary>
        private int isStartedTest;
        /// <summary>
        /// Set by SetTestGraphValues and cleared by DrawContentTest, so the test chart is mapped
        /// and drawn only once per update.
        /// </summary>
        private bool NeedRefreshTestGraph = false;
        private DateTime LastRefresh = DateTime.Now;

        /// <summary>
        /// Index of the current protocol step. The drawing methods use it to pick the highlighted
        /// bar and the labelled value.
        /// </summary>
        private int faseIndex;
        /// <summary>
        /// Percentage read from "DeltaExSet" and applied to the current step's value in the chart
        /// labels.
        /// </summary>
        private int deltaEx;

        private BeldaLix.RunnerDotBase _dot;


        public ShapeRunner()
        {
            isStartedTest = 0;
        }

        /// <summary>
        /// Rebuilds both protocols as equal-length steps from the log. A step is closed each time a
        /// sample falls more than durataStep seconds after the current window start. The step takes
        /// the last value seen inside that window, and the sample that crossed the boundary starts
        /// the next window. For example, with 30 s and samples at 0, 10, 20, 35, 50 and 70 s: at 35
        /// a step with the 20 s value is closed, at 70 a step with the 50 s value is closed, and a
        /// final step holds the 70 s value.
        /// </summary>
        private void CreaTestDaLog(int durataStep)
        {
           
            // Both step lists are emptied first so repeated calls do not append to an earlier
            // rebuild.
            _dot.MyTest.Step.Clear();
            _dot.MyTestDelta.Step.Clear();

            String nome = "Watt";
            // Bike mode is chosen from the "Type" variable here, while drawing chooses it from
            // MyTest.Tipo.
            if (_dot.Variables.StringVariable("Type").ToUpper() == "BIKE")
            {
                
                _dot.MyTest.Nome = "MANUALE";
                _dot.MyTest.Tipo = "Bike";

                _dot.MyTestDelta.Nome = "MANUALE";
                _dot.MyTestDelta.Tipo = "Bike";


              

                // With no Watt samples, both protocols are left with no steps.
                if (_dot.Log.Contains(nome) && _dot.Log[nome].Values.Count > 0) 
                { 
                    float ValoreWatt = 0;


                
                    int durataStepCorrente = durataStep;
                    DateTime oraInizio = _dot.Log[nome].Values.First.Time;
              
                    for (int i = 0; i < _dot.Log[nome].Values.Count; i++)
                {
                      
                      
                        if ((_dot.Log[nome].Values[i].Time - oraInizio).TotalSeconds <= durataStepCorrente)
                        {
                            ValoreWatt = (float)_dot.Log[nome].Values[i].Value;
                        }
                        else
                        {
                            oraInizio = _dot.Log[nome].Values[i].Time;

                            FaseTest fase = new FaseTest();
                            fase.Duration = durataStepCorrente;
                            fase.Load = ValoreWatt;

                            // The same FaseTest instance is added to both protocols, so changing
                            // one step's fields affects both lists.
                            _dot.MyTest.Step.Add(fase);
                            _dot.MyTestDelta.Step.Add(fase);
                        
                        }
                }

                    // The last window never crosses a boundary, so it is closed here using the
                    // final logged value.
                    FaseTest faseFinale = new FaseTest();
                    faseFinale.Duration= durataStepCorrente;
                    faseFinale.Load = (float)_dot.Log[nome].Values.Last.Value;

                    _dot.MyTest.Step.Add(faseFinale);
                    _dot.MyTestDelta.Step.Add(faseFinale);
                }
            }
            else
            {
                
                _dot.MyTest.Nome = "MANUALE";
                _dot.MyTest.Tipo = "Treadmill";

                _dot.MyTestDelta.Nome = "MANUALE";
                _dot.MyTestDelta.Tipo = "Tread,ill";

                nome = "Elevation";
                String nomeS = "Speed";
                if (_dot.Log.Contains(nome) && _dot.Log[nome].Values.Count > 0)
                {
                    float Inclinazione = 0;
                    float Velocita = 0;

                  
                    

                    int durataStepCorrente = durataStep;
                    DateTime oraInizio = _dot.Log[nome].Values.First.Time;

                    for (int i = 0; i < _dot.Log[nome].Values.Count; i++)
                    {


                        if ((_dot.Log[nome].Values[i].Time - oraInizio).TotalSeconds <= durataStepCorrente)
                        {
                            // Logged elevation and speed are stored at ten times their unit, hence
                            // the division by 10.
                            Inclinazione = (float)_dot.Log[nome].Values[i].Value / 10;
                            // Speed is read at the same index as elevation. If that index is
                            // missing, the previous speed is kept.
                            try
                            {
                                Velocita = (float)_dot.Log[nomeS].Values[i].Value / 10;
                            }
                            catch { }
                        }
                        else
                        {
                            oraInizio = _dot.Log[nome].Values[i].Time;

                            FaseTest fase = new FaseTest();
                            fase.Duration = durataStepCorrente;
                            fase.Load = Inclinazione;
                            fase.Speed = Velocita ;

                            _dot.MyTest.Step.Add(fase);
                            _dot.MyTestDelta.Step.Add(fase);

                        }
                    }

                    // If the Speed log lacks a last value, the final step is not added to either
                    // protocol.
                    try{

                        FaseTest faseFinale = new FaseTest();
                        faseFinale.Duration = durataStepCorrente;
                        faseFinale.Load = (float)_dot.Log[nome].Values.Last.Value / 10;
                        faseFinale.Speed = (float)_dot.Log[nomeS].Values.Last.Value / 10; 


                        _dot.MyTest.Step.Add(faseFinale);
                        _dot.MyTestDelta.Step.Add(faseFinale);
                    }
                    catch { }
                }
            }


        }

        /// <summary>
        /// Returns true only when the shape is an "exgraph" chart with a non-empty protocol and
        /// fresh histograms were built. A shape with Text set is skipped and returns false without
        /// storing dot.
        /// </summary>
        public bool  SetTestGraphValues(BeldaLix.RunnerDotBase dot)
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(this.Text))
            {
                ret = false;
                return ret;
            }


            _dot = dot;
           
           
            if (null != _dot.MyTest && null != _dot.MyTestDelta)
            {
                // A protocol named STOPTEST is replaced by empty protocols, so the following check
                // rebuilds both from the log.
                if (_dot.MyTest.Nome == "STOPTEST")
                {
                    _dot.MyTest = new Norrozo.TestProtocollo();
                    _dot.MyTestDelta = new Norrozo.TestProtocollo();
                }
                
                // Manual protocols are rebuilt from the log on every call, using 30-second steps.
                if(_dot.MyTest.Step.Count == 0 || _dot.MyTest.Nome== "MANUALE")
                {
                    CreaTestDaLog(30);
                }

                deltaEx = _dot.Variables.IntVariable("DeltaExSet", 0);

                if (null != _dot.MyTest.Step && null != _dot.MyTest.Step && _dot.MyTest.Step.Count > 0 &&
                    !String.IsNullOrEmpty(this.Name) && this.Name.Contains("exgraph"))
                {
                    NeedRefreshTestGraph = true;
                    int sec = _dot.Variables.IntVariable("TimeSec", 0);
                    isStartedTest = _dot.Variables.IntVariable("Started", 0);
                    

                    // In a manual protocol the last step is treated as current. Otherwise the
                    // elapsed TimeSec picks the step.
                    if (_dot.MyTest.Nome.ToUpper() == "MANUALE")
                    {
                        faseIndex = dot.MyTest.Step.Count-1; 
                    }
                    else
                    {
                        faseIndex = _dot.MyTest.FindStepIndex(sec);
                    }
                   
                    // Only the arrays for the active mode are built. The other mode's arrays are
                    // nulled so the drawing methods skip them.
                    if (_dot.MyTest.Tipo.ToUpper() != "BIKE")
                    {
                        
                       
                        istoWatt = null;
                        istoWattDelta = null;

                        istoSeed = GetSpeedIstograms(_dot.MyTest.Step);
                        istoElevation = GetLoadIstograms(_dot.MyTest.Step);

                        istoSeedDelta = GetSpeedIstograms(_dot.MyTestDelta.Step);
                        istoElevationDelta = GetLoadIstograms(_dot.MyTestDelta.Step);
                    }
                    else
                    {
                        istoWatt = GetLoadIstograms(_dot.MyTest.Step);
                        
                        istoSeed = null;
                        istoElevation = null;
                        istoSeedDelta = null;
                        istoElevationDelta = null;

                        istoWattDelta = GetLoadIstograms(_dot.MyTestDelta.Step);
                    }
                

                    ret = true;
                }
            }
           
            return ret;
        }

      

        /// <summary>
        /// Builds a stepped line with two points per step, at its start and end second and both at
        /// its load. For example, steps (60 s, 100) and (30 s, 150) give (0,100), (60,100),
        /// (60,150), (90,150).
        /// </summary>
        public PointF[] GetLoadPoints(FasiTest steps)
        {
            //creo due punti finali
            PointF[] puntiGrafico = new PointF[steps.Count * 2];
            int sec = 0;
            int cont = 0;
            for (int i = 0; i < steps.Count; i++)
            {
                puntiGrafico[cont].X = sec;
                puntiGrafico[cont].Y = steps[i].Load;
                cont++;
                sec = sec + steps[i].Duration;

                puntiGrafico[cont].X = sec;
                puntiGrafico[cont].Y = steps[i].Load;
                cont++;
            }
            return puntiGrafico;
        }

        /// <summary>
        /// One rectangle per step, laid end to end in time. For example, durations 60 and 30 give X
        /// values 0 and 60. Y stays 0 so heights can later be mapped upward from a baseline.
        /// </summary>
        public RectangleF[] GetLoadIstograms(FasiTest steps)
        {
            RectangleF[] puntiGrafico = new RectangleF[steps.Count];
            int sec = 0;
            int cont = 0;
            for (int i = 0; i < steps.Count; i++)
            {
                puntiGrafico[cont].X = sec;
                puntiGrafico[cont].Y = 0;
                puntiGrafico[cont].Height= steps[i].Load;
                puntiGrafico[cont].Width = steps[i].Duration;
               
                cont++;
                sec = sec + steps[i].Duration;

               
            }
            return puntiGrafico;
        }

        /// <summary>
        /// Identical to GetLoadIstograms except the bar height is the step's Speed.
        /// </summary>
        public RectangleF[] GetSpeedIstograms(FasiTest steps)
        {
            RectangleF[] puntiGrafico = new RectangleF[steps.Count];
            int sec = 0;
            int cont = 0;
            for (int i = 0; i < steps.Count; i++)
            {
                puntiGrafico[cont].X = sec;
                puntiGrafico[cont].Y = 0;
                puntiGrafico[cont].Height = steps[i].Speed;
                puntiGrafico[cont].Width = steps[i].Duration;

                cont++;
                sec = sec + steps[i].Duration;


            }
            return puntiGrafico;
        }

        /// <summary>
        /// Scales data-unit bars into dispRec. The widest right edge fills the width, and maxH
        /// fills the height, measured up from the bottom edge. ColumnMargin pixels are taken off
        /// each bar's width to leave gaps. For example, dispRec (10,20,300,100), bars ending at 120
        /// s and maxH 20 give coX 2.5 and coY 5. A bar (0..60 s, height 10) then becomes X 10,
        /// Width 147, Y 70, Height 50.
        /// </summary>
        public RectangleF[] MapIstogramsAuto(Rectangle  dispRec, RectangleF[] istos, float maxH, float ColumnMargin)
        { 
            RectangleF[] mappa = new RectangleF[istos.Length];
            // The result starts as a copy so zero-height bars can be recognised by their copied
            // height.
            istos.CopyTo(mappa, 0);
           


            float maxW = float.MinValue;
            float minW = float.MaxValue;
            float maxHI = 0;
            for (int i = 0; i < istos.Length; i++)
            {
                maxW = Math.Max(maxW, istos[i].X + istos[i].Width);
                minW = Math.Min(minW, istos[i].X);
                maxHI = Math.Max(maxHI, istos[i].Y + istos[i].Height);
            }

            float startX = dispRec.X;
            float startY = dispRec.Y + dispRec.Height;
            float coX = (float)dispRec.Width / maxW;
            float coY = (float)dispRec.Height / maxH;

            for (int i = 0; i < istos.Length; i++)
            {
                mappa[i].X = istos[i].X * coX + startX;
                mappa[i].Width = istos[i].Width * coX - ColumnMargin;
                // Heights above maxH are clamped in the input array itself. Zero or negative bars
                // become a 1-pixel line on the baseline.
                if (mappa[i].Height > 0)
                {
                    if (istos[i].Height > maxH)
                    {
                        istos[i].Height = maxH;
                    }
                    mappa[i].Y = istos[i].Y - istos[i].Height * coY + startY;
                    mappa[i].Height = istos[i].Height * coY;
                }
                else
                {
                    mappa[i].Y = istos[i].Y - 1 + startY;
                    mappa[i].Height = 1;
                }
            }

            return mappa;
        }

        /// <summary>
        /// Scales each bar height by delta percent from faseIndex onward, then clamps every bar to
        /// min..max. For example, a height of 10 with delta 20 becomes 12.
        /// </summary>
        public RectangleF[] GetIstogramsDeltaEx(RectangleF[] istos, int delta, int max, int min)
        {
            RectangleF[] risultato = new RectangleF[istos.Length];
            istos.CopyTo(risultato, 0);

            for (int i = 0; i < risultato.Length; ++i )
            {
                float altezza = 0;
                
                if (i >= faseIndex)
                {
                    altezza = delta;
                    
                }
                
                float vel = risultato[i].Height + risultato[i].Height * altezza / 100;
                if(vel < min){vel = min;}
                if(vel > max){vel = max;}

                risultato[i].Height = vel;
            }


            return risultato;
        }

        /// <summary>
        /// The dispRec here stores the right and bottom edge coordinates in its Width and Height
        /// fields, which is why the axis lengths subtract X and Y. For example, shape X 100, Width
        /// 400 gives X 110, "Width" 490, so the axis is 380 pixels long.
        /// </summary>
        public void SetBpmGraphValues(PointF[] ps, double min, double max, DateTime primo, DateTime ultimo, int minCP, int maxCP)
        {
           Rectangle dispRec = new Rectangle(this.X + mgx, this.Y + mgy, this.X + this.Width - mgx2, this.Y + this.Height - mgy2);

           minCardioPaziente = minCP;
           maxCardioPaziente = maxCP;

            // The array is sized even when the shape has no area, in which case every point stays
            // at (0,0).
            punti = new PointF[ps.Length];

           int dispH = maxPulse - minPulse;

           if (this.Width > 0 && this.Height > 0)
            {
                _LenAxisX = dispRec.Width - dispRec.X;
                _LenAxisY = dispRec.Height - dispRec.Y;

                float lenTempo = (float)(max - min);
                float deltaSec = (float)(ultimo - primo).TotalSeconds;
               
                // For example, a 180-pixel axis over the 180-beat range gives one pixel per beat.
                coY = (float)_LenAxisY / (float)dispH;

                // With fewer than ten samples, coX is set to 10. Otherwise it keeps its value from
                // the previous call.
                if (ps.Length < 10) { coX = 10; }

                // If the sample time span would overrun the axis, it is scaled to fill half the
                // axis length.
                if(deltaSec*coX > _LenAxisX) 
                {
                    coX = ((float)_LenAxisX / 2) / deltaSec;
                }

                for (int i = 0; i < ps.Length; i++)
                {
                    punti[i].X = dispRec.X + ps[i].X * coX;
                    // Points past the right edge are pinned to it.
                    if (punti[i].X > dispRec.Width) { punti[i].X = (float)dispRec.Width; }

                    // Height is measured up from the bottom edge, relative to minPulse.
                    // Non-positive samples sit on the baseline, and values above the range are
                    // pinned to the top.
                    punti[i].Y = dispRec.Height - ((ps[i].Y > 0 ) ? (ps[i].Y - minPulse) * coY : 0);
                    if (punti[i].Y < dispRec.Y) { punti[i].Y = dispRec.Y; }

                    
                }

                
            }
        }

        private void DrawContentTest(Graphics graphics)
        {
            try
            {

                // The flag is cleared before drawing, so a later paint without a new
                // SetTestGraphValues call does not remap bars that are already in pixels.
                if (null != _dot && NeedRefreshTestGraph && null != this.Name && this.Name.StartsWith("exgraph"))
                {
                    NeedRefreshTestGraph = false;
                    if (string.IsNullOrEmpty(this.Text))
                    {

                        //Imposto l'area del grafico
                        Rectangle areaGrafico = new System.Drawing.Rectangle(this.X + mgx, this.Y + mgy2, this.Width - mgx2 - mgx, this.Height - mgy2 - mgy);

                        // A negative step index is raised to 0 so the bar arrays can be indexed.
                        if (faseIndex < 0) { faseIndex = 0; }

                        if (_dot.MyTest.Tipo.ToUpper() == "BIKE")
                        {
                            DrawBike(graphics, areaGrafico);
                        }
                        else
                        {
                            DrawTreadmill(graphics, areaGrafico);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Draws the treadmill chart. The labels, the right-hand elevation axis and the left-hand
        /// speed axis are drawn first. The bars are then mapped to pixels, dashed delta bars are
        /// drawn beneath the planned ones, and the current step is shaded. Any exception stops
        /// drawing silently, and the area is returned unchanged.
        /// </summary>
        private Rectangle DrawTreadmill(Graphics graphics, Rectangle areaGrafico)
        {
            try
            {
                // (***) Funzione per disegnare la linea rapporto dell'andatura
                float[] dashValues = { 1.0F, 1.0F, 1.0F, 1.0F };
                Pen pen11 = Pens.Green;
                Pen pen22 = Pens.Red;

                Pen pen11D = new Pen(Color.LightGreen);
                Pen pen22D = new Pen(Color.Red);

                pen11D.DashPattern = dashValues;
                pen22D.DashPattern = dashValues;

                // The label uses the unmapped data value, so it must be read before
                // MapIstogramsAuto replaces the arrays. For example, a speed of 8.0 with deltaEx
                // 25 shows 10.0, capped at speedMax/10.
                float val = istoSeed[faseIndex].Height + istoSeed[faseIndex].Height * deltaEx / 100;
                val = (val > _dot.speedMax / 10f) ? (float)(_dot.speedMax / 10f) : val;

                graphics.DrawString("Speed - " + val.ToString("#.0") + "/" + ((int)_dot.speedMax / 10.0).ToString("#.0"), new Font("Arial", 8, FontStyle.Bold), Brushes.Green, areaGrafico.X, areaGrafico.Y - 15); 
               
                val = istoElevation[faseIndex].Height + istoElevation[faseIndex].Height * deltaEx / 100;
                val = (val > _dot.elevationMax / 10f) ? (float)(_dot.elevationMax / 10f) : val;

                graphics.DrawString("Carico - " + val.ToString("0") + "/" + ((int)_dot.elevationMax / 10.0).ToString("0"), new Font("Arial", 8, FontStyle.Bold), Brushes.Red, areaGrafico.X + 210, areaGrafico.Y - 15);

               
                // Disegna l'asse andatura
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y, areaGrafico.X - 3, areaGrafico.Y + areaGrafico.Height);
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y, areaGrafico.X - 6, areaGrafico.Y);
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y + areaGrafico.Height, areaGrafico.X - 6, areaGrafico.Y + areaGrafico.Height);

                // Disegna l'asse carico
                graphics.DrawLine(pen22, areaGrafico.X + areaGrafico.Width, areaGrafico.Y, areaGrafico.X + areaGrafico.Width, areaGrafico.Y + areaGrafico.Height);
                graphics.DrawLine(pen22, areaGrafico.X + areaGrafico.Width, areaGrafico.Y, areaGrafico.X + areaGrafico.Width + 3, areaGrafico.Y);
                graphics.DrawLine(pen22, areaGrafico.X + areaGrafico.Width, areaGrafico.Y + areaGrafico.Height, areaGrafico.X + areaGrafico.Width + 3, areaGrafico.Y + areaGrafico.Height);

                // Disegna le linee del rapporto
                istoSeed = MapIstogramsAuto(areaGrafico, istoSeed, _dot.speedMax / 10f, 3);
                istoElevation = MapIstogramsAuto(areaGrafico, istoElevation, _dot.elevationMax / 10f, 3);

                istoSeedDelta = MapIstogramsAuto(areaGrafico, istoSeedDelta, _dot.speedMax / 10f, 3);
                istoElevationDelta = MapIstogramsAuto(areaGrafico, istoElevationDelta, _dot.elevationMax / 10f, 3);


                if(null != istoSeedDelta)  graphics.DrawRectangles(pen11D, istoSeedDelta);
                if (null != istoElevationDelta) graphics.DrawRectangles(pen22D, istoElevationDelta);

                if (null != istoSeed) graphics.DrawRectangles(pen11, istoSeed);
                if (null != istoElevation) graphics.DrawRectangles(pen22, istoElevation);

                // Disegna il rettangolo della posizione attuale
                if (faseIndex >= 0)
                {
                    // Alpha 50 keeps the bars visible beneath the highlight.
                    Brush b = new SolidBrush(Color.FromArgb(50, 255, 255, 0));
                    if(isStartedTest != 1)
                    {
                        b = new SolidBrush(Color.FromArgb(50, 100, 100, 100));
                    }

                    // This indexes the pixel rectangles that replaced the data arrays above.
                    if(null != istoSeed) graphics.FillRectangle(b, istoSeed[faseIndex]);
                    if (null != istoElevation) graphics.FillRectangle(b, istoElevation[faseIndex]);
                }
              
            }
            catch { }
            return areaGrafico;
        }

        /// <summary>
        /// The bike equivalent of DrawTreadmill, with a single watt series whose label and vertical
        /// scale are both capped at maxWatt.
        /// </summary>
        private Rectangle DrawBike(Graphics graphics, Rectangle areaGrafico)
        {
            try
            {
                // (***) Funzione per disegnare la linea rapporto dell'andatura
                float[] dashValues = { 1.0F, 1.0F, 1.0F, 1.0F };
                Pen pen11 = Pens.Green;

                Pen pen11D = new Pen(Color.LightGreen);
                

                pen11D.DashPattern = dashValues;
                

                // For example, 200 W with deltaEx 10 is labelled 220, or maxWatt if that is lower.
                float val = istoWatt[faseIndex].Height + istoWatt[faseIndex].Height * deltaEx / 100;
                val = (val > _dot.maxWatt) ? _dot.maxWatt : val;

                graphics.DrawString("Watt - " + val.ToString("0") + "/" + _dot.maxWatt.ToString(), new Font("Arial", 8, FontStyle.Bold), Brushes.Green, areaGrafico.X, areaGrafico.Y - 15);


                // Disegna l'asse andatura
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y, areaGrafico.X - 3, areaGrafico.Y + areaGrafico.Height);
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y, areaGrafico.X - 6, areaGrafico.Y);
                graphics.DrawLine(pen11, areaGrafico.X - 3, areaGrafico.Y + areaGrafico.Height, areaGrafico.X - 6, areaGrafico.Y + areaGrafico.Height);

              

                // Disegna le linee del rapporto
                istoWatt = MapIstogramsAuto(areaGrafico, istoWatt, _dot.maxWatt, 3);

                istoWattDelta = MapIstogramsAuto(areaGrafico, istoWattDelta, _dot.maxWatt, 3);


                if (null != istoWattDelta) graphics.DrawRectangles(pen11D, istoWattDelta);

                if (null != istoWatt ) graphics.DrawRectangles(pen11, istoWatt);

                // Disegna il rettangolo della posizione attuale
                if (faseIndex >= 0)
                {
                    Brush b = new SolidBrush(Color.FromArgb(50, 255, 255, 0));
                    if (isStartedTest != 1)
                    {
                        b = new SolidBrush(Color.FromArgb(50, 100, 100, 100));
                    }

                    if (null != istoWatt) graphics.FillRectangle(b, istoWatt[faseIndex]);
                    
                }

            }
            catch { }
            return areaGrafico;
        }
        /// <summary>
        /// Draws the heart graph, then the test chart, then the base shape's content. Each helper
        /// checks the Name prefix itself, and any exception is swallowed.
        /// </summary>
        public override void DrawContent(Graphics graphics)
        {
            try
            {
                DrawContentHartGraph(graphics);
                DrawContentTest(graphics);
                base.DrawContent(graphics);

                if ((DateTime.Now - LastRefresh).TotalSeconds > 5)
                {
                    LastRefresh = DateTime.Now;
                }
            }
            catch { }
        }

        private void DrawContentHartGraph(Graphics graphics)
        {
            try
            {
                if (!String.IsNullOrEmpty(Name) && Name.StartsWith("heartgraph"))
                {
                    // Same edge-as-size rectangle convention as SetBpmGraphValues, so the axes
                    // line up with the points built there.
                    Rectangle dispRec = new Rectangle(this.X + mgx, this.Y + mgy, this.X + this.Width - mgx2, this.Y + this.Height - mgy2);

                    _LenAxisX = dispRec.Width - dispRec.X;
                    _LenAxisY = dispRec.Height - dispRec.Y;

                    // Disegna assi
                    Pen Blu = new Pen(GraphAxesColor);
                    // The horizontal axis runs along the bottom edge with a short downward tick at
                    // its right end. The vertical axis has a short left tick at its top.
                    Point[] firstAxis = { new Point(dispRec.X, dispRec.Height), new Point(dispRec.Width, dispRec.Height), new Point(dispRec.Width, dispRec.Height + 3) };
                    Point[] secondAxis = { new Point(dispRec.X, dispRec.Height), new Point(dispRec.X, dispRec.Y), new Point(dispRec.X - 3, dispRec.Y) };
                    graphics.DrawLines(Blu, firstAxis);
                    graphics.DrawLines(Blu, secondAxis);

                    if (punti != null && punti.Length > 1)
                    {
                        graphics.DrawLines(new Pen(GraphLine1Color, 1), punti);

                        // coY here comes from the last SetBpmGraphValues call, so the limit lines
                        // use the same scale as the plotted points.
                        if(minCardioPaziente > 0 && maxCardioPaziente > 0)
                        {
                            // Disegna assi cardio paziente
                            float[] dashValues = {5, 5, 5, 5};
                            // The axis pen is restyled only after both axes are drawn, so the axes
                            // stay solid light blue.
                            Blu.DashPattern = dashValues;
                            Blu.Color = Color.Yellow;
                            graphics.DrawLine(Blu, 
                                new Point(dispRec.X, dispRec.Height - (int)((minCardioPaziente - minPulse)* coY)), 
                                new Point(dispRec.Width, dispRec.Height - (int)((minCardioPaziente - minPulse) * coY)));

                            graphics.DrawLine(Blu,
                                new Point(dispRec.X, dispRec.Height - (int)((maxCardioPaziente - minPulse) * coY)),
                                new Point(dispRec.Width, dispRec.Height - (int)((maxCardioPaziente - minPulse) * coY)));
                        }

                    }
                }

               
            }
            catch { }
        }
    }

}
