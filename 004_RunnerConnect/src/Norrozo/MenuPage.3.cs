/*
 * Builds and refreshes one machine's panel on the menu page. CreateDotShapes adds a column of
 * shapes whose names are a prefix plus the dot name, such as "bpm" + "COM3". Every later lookup
 * depends on that naming, both FindName and the EndsWith scan. Most shapes are positioned relative
 * to PageShapes.Last or to a named shape, so the order of the add calls is the layout.
 * SetActionButtonsStatus, called for each machine on every Tick, reads Started, TestName,
 * NoConnect, NeedAggiorna and AllarmeFungo from the machine. It switches the buttons between
 * active, disabled and stop looks and rewrites their commands, so a disabled button sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using BeldaLix;
using Norrozo;

using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Norrozo {
    partial class MenuPage : RunnerPage {

        /// <summary>
        /// Lays out one machine's column at offsetX/offsetY. A treadmill (Type "Treadmill") gets
        /// speed and elevation rows with ± buttons; any other type gets watt and rpm rows.
        /// LimiteMaxBPM adds a maximum-limit row and enlarges the backdrop from 705 to 750 px, the
        /// same row height Init uses. Init holds the lock on dot.Variables while this runs.
        /// </summary>
        public void CreateDotShapes(Dot dot, int offsetX, int offsetY) {
            Shape newShape;

            string IDMachina = dot.Name;

            bool IsTreadmill   = (dot.Variables["Type"].ToString() == "Treadmill");
            // Started and NoConnect count as "1" only if the variable exists. Type is read without
            // that check.
            bool IsStarted     = (dot.Variables.Contains("Started")   && (dot.Variables["Started"].ToString()== "1"));
            bool IsNoConnect   = (dot.Variables.Contains("NoConnect") && (dot.Variables["NoConnect"].ToString() == "1"));

            // Pixel sizes for the column. Several are reused as text sizes: separatorSize 15 for
            // value text, sepaironLarh 12 for button text and separatorAlarm 9 for unit labels.
            int titoloLarh = 90;
            int exerciseLarh = 120;
            int exerciseAlth = 180;
            int buttonLarh = 40;
            int buttonAlth = 40;
            int borderLarh = 75;
            int borderAlth = 36;
            int sepaironLarh = 12;
            int separatorSize = 15;
            int separatorAlarm = 9;
            int testButtonLarh = 310;
            int testLarh = 100;
            int graficoLarh = 150;

            // The backdrop sits 10 px outside the column origin, 330 px wide and drawn with alpha
            // 0.2. AlarmCardioToShape recolours it, and the visibility toggle in
            // SetActionButtonsStatus leaves it shown.
            newShape = new Shape();
            newShape.Name = "alarm" + dot.Name;
            newShape.X = offsetX-10;
            newShape.Y = offsetY-10;
            newShape.Width = 330;
            if (MyEngine.LimiteMaxBPM) {
                newShape.Height = 750;
            } else {
                newShape.Height = 705;
            }
            newShape.BackColor = Color.LightGray;
            newShape.IsOpaque = true;
            newShape.Alpha = 0.2f;
            this.PageShapes.add(newShape);


            // The header button with a running or cycling image is pinned at the offset and
            // anchors the value stack below it. A started machine gets it disabled with no
            // command; otherwise it opens patient selection.
            newShape = new Shape();
            newShape.Name = "exerc" + dot.Name;
            newShape.SetImage(IsTreadmill ? ".\\running.png" : ".\\cycling.png");
            newShape.ImagePosX = 2;
            newShape.ImagePosY = 6;
            newShape.Width = testButtonLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;
            if (IsStarted) {
                MakeButtonDisabled(newShape);
            } else {
                MakeButtonActive(newShape);
                newShape.Command = DotLangCmdFluent.Cmd("selectAthlete").Param("dot", dot.Name).Param("index", IDMachina).Get();
            }
            newShape.ShapePositioners.Add(new FixedPositioner(offsetX, offsetY));
            this.PageShapes.add(newShape);

            //TEMPO
            newShape = new Shape();
            // From here each value field is aligned left with and placed below the previous shape.
            // The stack runs time, speed and elevation (treadmill) or watt and rpm, then bpm,
            // distance, calories, borg, work, deltaex and optionally limitemax.
            newShape.Name = "time" + IDMachina;
            newShape.X = offsetX;
            newShape.Y = offsetY;
            newShape.Width = exerciseLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //VELOCITA'
            if (IsTreadmill) {
                newShape = new Shape();
                // Speed and elevation rows exist only for treadmills; VariableOneDecToShape and
                // VariableElevationToShape find nothing to update on other machines.
                newShape.Name = ("speed" + IDMachina);
                newShape.Width = borderLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.IsOpaque = true;
                newShape.TextSize = separatorSize;

                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //ELEVAZIONE
            if (IsTreadmill) {
                newShape = new Shape();
                newShape.Name = ("elevation" + IDMachina);

                newShape.Width = borderLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.IsOpaque = true;
                newShape.TextSize = separatorSize;

                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //WATT            
            if (!IsTreadmill) {
                newShape = new Shape();
                // Watt and rpm rows exist only for non-treadmill machines.
                newShape.Name = ("watt" + IDMachina);
                newShape.Width = borderLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.DarkGray;
                newShape.IsOpaque = true;
                newShape.TextSize = separatorSize;

                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("rpm" + IDMachina);

                newShape.Width = borderLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.IsOpaque = true;
                newShape.TextSize = separatorSize;

                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

            }

            //BPM
            newShape = new Shape();
            newShape.Name = ("bpm" + IDMachina);

            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.LightYellow;
            newShape.BackColor = Color.Black;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //DISTANZA
            newShape = new Shape();
            newShape.Name = ("distance" + IDMachina);

            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //KCAL
            newShape = new Shape();
            newShape.Name = ("calories" + IDMachina);

            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //BORG
            newShape = new Shape();
            newShape.Name = ("borg" + IDMachina);
            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;            
            newShape.HoverColor = Color.DarkGray;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //Lavoro Istantaneo
            newShape = new Shape();
            newShape.Name = ("work" + IDMachina);

            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;
            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //Delta work ex
            newShape = new Shape();
            // The delta-ex value field is also a button: a click sends setDeltaExZero, which
            // resets delta-ex to 0.
            newShape.Name = ("deltaex" + IDMachina);
            newShape.Width = borderLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.HoverColor = Color.DarkGray;
            newShape.IsOpaque = true;
            newShape.TextSize = separatorSize;

            // Azzera deltaex al click sull'etichetta
            newShape.Command = DotLangCmdFluent.Cmd("setDeltaExZero").Param("dot", dot.Name).Param("index", IDMachina).Param("deltaex", "0").Get();
            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //Limite Massimo
            if (MyEngine.LimiteMaxBPM) {
                newShape = new Shape();
                // Clicking the maximum-limit value sends setLimiteMaxOffOn for this machine.
                newShape.Name = ("limitemax" + IDMachina);
                newShape.Width = borderLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.DarkGray;
                newShape.IsOpaque = true;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.TextSize = separatorSize;

                newShape.Command = DotLangCmdFluent.Cmd("setLimiteMaxOffOn").Param("dot", dot.Name).Param("index", IDMachina).Get();
                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.Last));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //Exercise Graph
            newShape = new ShapeRunner();
            // The test map graph goes under whichever row ends the stack: limitemax when
            // LimiteMaxBPM is on, otherwise deltaex. It is a ShapeRunner because
            // AggiornaGraficoTest casts it to draw the protocol.
            newShape.Name = "exgraph" + dot.Name;
            newShape.Text = MyEngine.Dictionary.Text("Test Map");
            newShape.Width = testButtonLarh;
            newShape.Height = graficoLarh;
            newShape.ForeColor = Color.Black;
            newShape.BackColor = Color.DarkGray;
            newShape.HoverColor = Color.Orange;
            newShape.IsOpaque = true;
            newShape.TextSize = 10;
            if (MyEngine.LimiteMaxBPM) {
                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.FindName("limitemax" + IDMachina)));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.FindName("limitemax" + IDMachina)));
            } else {
                newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.FindName("deltaex" + IDMachina)));
                newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.FindName("deltaex" + IDMachina)));
            }

            this.PageShapes.add(newShape);

            //grafico frequenza cardiaca
            newShape = new ShapeRunner();
            // The heart-rate graph goes under the test map. It is also a ShapeRunner, cast in
            // VariableToHeartgraph.
            newShape.Name = ("heartgraph" + IDMachina);
            newShape.Text = "GRAPHIC";
            newShape.Width = testButtonLarh;
            newShape.Height = testLarh;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Red;
            newShape.HoverColor = Color.Orange;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;
            newShape.ShapePositioners.Add(new AlignToLeftPositioner(this.PageShapes.FindName("exgraph" + IDMachina)));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.FindName("exgraph" + IDMachina)));
            this.PageShapes.add(newShape);

            //BARE Distanza

            newShape = new Shape();
            // Unit labels are placed 10 px to the right of their value field by name, because Last
            // now points at the graphs. Each is vertically centred on its field.
            newShape.Name = "lbl_km.mt" + IDMachina; ;
            newShape.Text = MyEngine.Dictionary.Text("Km.mt");
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = buttonLarh + 20;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("distance" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("distance" + IDMachina)));
            this.PageShapes.add(newShape);


            //BARE Calorie

            newShape = new Shape();
            newShape.Name = "lbl_UdmCal" + IDMachina;
            newShape.Text = "kcal";
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = buttonLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("calories" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("calories" + IDMachina)));
            this.PageShapes.add(newShape);

            //BARE Lavoro Istantaneo
            newShape = new Shape();
            newShape.Name = ("lbl_LavI" + IDMachina);
            newShape.Text = "% " + MyEngine.Dictionary.Text("Lavoro Istantaneo");
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = exerciseAlth;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("work" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("work" + IDMachina)));
            this.PageShapes.add(newShape);

            //BARE Rpm
            if (!IsTreadmill) {
                newShape = new Shape();
                newShape.Name = ("lbl_Rpm" + IDMachina);
                newShape.Text = "Rpm";
                newShape.TextAlignment = StringAlignment.Near;
                newShape.TextSize = separatorAlarm;
                newShape.Width = buttonLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.Black;
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("rpm" + IDMachina), 10));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("rpm" + IDMachina)));
                this.PageShapes.add(newShape);
            }

            //BARE Velocità
            if (IsTreadmill) {
                newShape = new Shape();
                newShape.Name = ("lbl_udmSpeed" + IDMachina);
                // The speed unit text comes from MyEngine.UnitaDiMisura, the same value Enter
                // sends to each machine as SpeedUnit.
                newShape.Text = MyEngine.UnitaDiMisura;
                newShape.TextAlignment = StringAlignment.Near;
                newShape.TextSize = separatorAlarm;
                newShape.Width = buttonLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.Black;
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("speed" + IDMachina), 10));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("speed" + IDMachina)));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                // Minus and plus buttons chain off Last with a 5 px gap, so the order label,
                // minus, plus sets their positions. A click sends delta -1, and the auto-repeat
                // command carries -2.
                newShape.Name = ("speedless" + IDMachina); ;
                newShape.Text = "-";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setSpeed").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-1").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setSpeed").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-2").Get();
                newShape.IsOpaque = true;

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("speedmore" + IDMachina);
                newShape.Text = "+";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setSpeed").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+1").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setSpeed").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+2").Get();
                newShape.IsOpaque = true;

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //BARE Elevazione
            if (IsTreadmill) {
                newShape = new Shape();
                newShape.Text = "%";
                newShape.Name = ("lbl_udmElev" + IDMachina);
                newShape.TextAlignment = StringAlignment.Near;
                newShape.TextSize = separatorAlarm;
                newShape.Width = buttonLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.Black;
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("elevation" + IDMachina), 10));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("elevation" + IDMachina)));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                // Elevation deltas are ±10 and ±20 because the display divides ElevationSet by 10.
                // For example, 50 shows as "05" and 60 as "06".
                newShape.Name = ("elevationless" + IDMachina);
                newShape.Text = "-";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setElevation").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-10").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setElevation").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-20").Get();
                newShape.IsOpaque = true;

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("elevationmore" + IDMachina);
                newShape.Text = "+";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setElevation").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+10").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setElevation").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+20").Get();
                newShape.IsOpaque = true;

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //BARE Watt
            if (!IsTreadmill) {
                newShape = new Shape();
                newShape.Name = ("lbl_Watt" + IDMachina);
                newShape.Text = "Watt";
                newShape.TextAlignment = StringAlignment.Near;
                newShape.TextSize = separatorAlarm;
                newShape.Width = buttonLarh;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.Black;
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("watt" + IDMachina), 10));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("watt" + IDMachina)));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                // Watt uses ±5 for both click and repeat, so holding the button does not change
                // the step size.
                newShape.Name = ("wattless" + IDMachina);
                newShape.Text = "-";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.IsOpaque = true;
                newShape.Command = DotLangCmdFluent.Cmd("setWatt").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-5").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setWatt").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-5").Get();

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("wattmore" + IDMachina);
                newShape.Text = "+";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.IsOpaque = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setWatt").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+5").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setWatt").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+5").Get();

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            // BARE Bpm
            newShape = new Shape();
            newShape.Text = "Bpm";
            newShape.Name = ("lbl_bpm" + IDMachina);
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = buttonLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("bpm" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("bpm" + IDMachina)));
            this.PageShapes.add(newShape);

            // The heart image sits 70 px right of the bpm value, hidden until VariableToHeartbeat
            // gives it an animation. Any exception while creating it is swallowed, leaving no
            // heartbeat shape for that machine.
            try {
                newShape = new Shape();
                newShape.Name = ("heartbeat" + IDMachina);
                newShape.SetImage(".\\heart.png");
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("bpm" + IDMachina), 70));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("bpm" + IDMachina)));
                newShape.Visible = false;
                this.PageShapes.add(newShape);
            } catch {
            }

            //BARE Borg
            newShape = new Shape();            
            newShape.Name = ("lbl_borg" + IDMachina);
            newShape.Text = "Borg";
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = buttonLarh;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("borg" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("borg" + IDMachina)));
            this.PageShapes.add(newShape);

            newShape = new Shape();
            // Borg buttons: ±1 per click, ±5 on repeat.
            newShape.Name = ("borgless" + IDMachina); ;
            newShape.Text = "-";
            newShape.Width = buttonAlth;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.HoverColor = Color.Orange;
            newShape.CanHover = true;
            newShape.AutoRepeat = true;
            newShape.AutoRepeatDelay = 100;
            newShape.IsOpaque = true;
            newShape.Command = DotLangCmdFluent.Cmd("setBorg").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-1").Get();
            newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setBorg").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-5").Get();

            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            newShape = new Shape();
            newShape.Name = ("borgmore" + IDMachina);
            newShape.Text = "+";
            newShape.Width = buttonAlth;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;            
            newShape.HoverColor = Color.Orange;
            newShape.CanHover = true;
            newShape.IsOpaque = true;
            newShape.AutoRepeat = true;
            newShape.AutoRepeatDelay = 100;
            newShape.Command = DotLangCmdFluent.Cmd("setBorg").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+1").Get();
            newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setBorg").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+5").Get();

            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //BARE Delta Work
            newShape = new Shape();
            newShape.Name = ("lbl_ModEs" + IDMachina);
            newShape.Text = "% " + MyEngine.Dictionary.Text("Modifica esercizio");
            newShape.TextAlignment = StringAlignment.Near;
            newShape.TextSize = separatorAlarm;
            newShape.Width = exerciseLarh + 15;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.Black;
            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("deltaex" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("deltaex" + IDMachina)));
            this.PageShapes.add(newShape);

            newShape = new Shape();
            // These delta-ex buttons start with ±5/±10. SetActionButtonsStatus disables them while
            // no test is loaded and restores them when one is.
            newShape.Name = ("deltaexless" + IDMachina);
            newShape.Text = "-";
            newShape.Width = buttonAlth;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.HoverColor = Color.Orange;
            newShape.CanHover = true;
            newShape.AutoRepeat = true;
            newShape.AutoRepeatDelay = 100;
            newShape.IsOpaque = true;
            newShape.Command = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-5").Get();
            newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-10").Get();

            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            newShape = new Shape();
            newShape.Name = ("deltaexmore" + IDMachina);
            newShape.Text = "+";
            newShape.Width = buttonAlth;
            newShape.Height = borderAlth;
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.Black;
            newShape.HoverColor = Color.Orange;
            newShape.CanHover = true;
            newShape.IsOpaque = true;
            newShape.AutoRepeat = true;
            newShape.AutoRepeatDelay = 100;
            newShape.Command = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+5").Get();
            newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+10").Get();

            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //BARE Limite Massimo
            if (MyEngine.LimiteMaxBPM) {
                // The maximum-limit label and its ±1/±5 buttons are added only when LimiteMaxBPM
                // is on, matching the limitemax value field.
                newShape = new Shape();
                newShape.Name = ("lbl_limite" + IDMachina);
                newShape.Text = MyEngine.Dictionary.Text("Limite Massimo");
                newShape.TextAlignment = StringAlignment.Near;
                newShape.TextSize = separatorAlarm;
                newShape.Width = exerciseLarh + 15;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.Black;
                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("limitemax" + IDMachina), 10));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("limitemax" + IDMachina)));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("limitemaxless" + IDMachina); ;
                newShape.Text = "-";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.IsOpaque = true;
                newShape.Command = DotLangCmdFluent.Cmd("setLimiteMax").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-1").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setLimiteMax").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "-5").Get();

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);

                newShape = new Shape();
                newShape.Name = ("limitemaxmore" + IDMachina);
                newShape.Text = "+";
                newShape.Width = buttonAlth;
                newShape.Height = borderAlth;
                newShape.ForeColor = Color.GhostWhite;
                newShape.BackColor = Color.Black;
                newShape.HoverColor = Color.Orange;
                newShape.CanHover = true;
                newShape.IsOpaque = true;
                newShape.AutoRepeat = true;
                newShape.AutoRepeatDelay = 100;
                newShape.Command = DotLangCmdFluent.Cmd("setLimiteMax").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+1").Get();
                newShape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setLimiteMax").Param("dot", dot.Name).Param("index", IDMachina).Param("delta", "+5").Get();

                newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.Last, 5));
                newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.Last));
                this.PageShapes.add(newShape);
            }

            //TIPO TAPIS ROULANT
            newShape = new Shape();
            // The machine label sits right of the time field. "COM3" shows as "3 - model". A
            // "TCP:" name keeps the part after its last '.', prefixed with "Wi", so a last part 27
            // gives "Wi27 - model". A name starting with "TCP" but not "TCP:" gets no text. A
            // click toggles the machine's connection.
            newShape.Name = ("type" + IDMachina);
            if (dot.Name.StartsWith("COM")) {
                newShape.Text = dot.Name.Replace("COM", "") + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
            } else if (dot.Name.StartsWith("TCP:")) {
                string t = dot.Name.Replace("TCP:", "");
                string[] numip = t.Split('.');
                t = "Wi" + numip[numip.Length - 1];
                newShape.Text = t + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
            }
            newShape.Width = exerciseAlth;
            newShape.Height = borderAlth;
            
            newShape.ForeColor = Color.GhostWhite;
            newShape.BackColor = Color.DarkGray;
            newShape.HoverColor = Color.Orange;
            newShape.IsOpaque = true;
            newShape.AutoRepeat = false;
            newShape.Command = DotLangCmdFluent.Cmd("SetMachineConnectionOffOn").Param("dot", dot.Name).Param("index", IDMachina).Get();

            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignToRightPositioner(this.PageShapes.FindName("time" + IDMachina), 10));
            newShape.ShapePositioners.Add(new CenterVerticallyPositioner(this.PageShapes.FindName("time" + IDMachina)));

            this.PageShapes.add(newShape);

            //START
            newShape = new Shape();
            // Start, pause, stop, recovery and note stack below the machine label, right-aligned
            // with it. Only their commands and texts are set here; SetActionButtonsStatus gives
            // them their colours on its first pass.
            newShape.Name = ("start" + IDMachina);

            newShape.Text = MyEngine.Dictionary.Text("START");
            newShape.Width = titoloLarh;
            newShape.Height = borderAlth;
            newShape.Command = DotLangCmdFluent.Cmd("selectTest").Param("dot", dot.Name).Param("index", IDMachina).Get();
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //PAUSE
            newShape = new Shape();
            newShape.Name = ("pause" + IDMachina);
            newShape.Text = MyEngine.Dictionary.Text("PAUSE");
            newShape.Width = titoloLarh;
            newShape.Height = borderAlth;
            newShape.Command = DotLangCmdFluent.Cmd("pauseTest").Param("dot", dot.Name).Param("index", IDMachina).Get();
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //STOP
            newShape = new Shape();
            newShape.Name = "stop" + IDMachina;

            newShape.Text = MyEngine.Dictionary.Text("STOP");
            newShape.Width = titoloLarh;
            newShape.Height = borderAlth;
            newShape.Command = DotLangCmdFluent.Cmd("stopTest").Param("dot", dot.Name).Param("index", IDMachina).Get();
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //END
            newShape = new Shape();
            newShape.Name = "end" + IDMachina;
            // The button captioned RECOVERY sends endTest, which jumps the running test to its
            // last step.
            newShape.Text = MyEngine.Dictionary.Text("RECOVERY");
            newShape.Width = titoloLarh;
            newShape.Height = borderAlth;
            newShape.Command = DotLangCmdFluent.Cmd("endTest").Param("dot", dot.Name).Param("index", IDMachina).Get();
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));
            this.PageShapes.add(newShape);

            //NOTE
            newShape = new Shape();
            newShape.Name = "note" + IDMachina;
            newShape.Text = MyEngine.Dictionary.Text("NOTE");
            newShape.Width = titoloLarh;
            newShape.Height = borderAlth;
            // Note gets the active look but no command here; the status refresh sets the note
            // command for states 0, 1 and 2.
            MakeButtonActive(newShape);
            newShape.ForeColor = Color.GhostWhite;
            newShape.IsOpaque = true;
            newShape.TextSize = sepaironLarh;

            newShape.ShapePositioners.Add(new AlignRightSidesPositioner(this.PageShapes.Last));
            newShape.ShapePositioners.Add(new AlignToBottomPositioner(this.PageShapes.Last));

            this.PageShapes.add(newShape);
        }

        /// <summary>
        /// Maps a model code to its display name through MyEngine.Modelli, and falls back to the
        /// code itself when no model matches.
        /// </summary>
        private string GetMachineModel(string modelCode) {
            ModelloMacchina mod = MyEngine.Modelli.FindCode(modelCode);
            if ((null != mod)) {
                return mod.Name;
            }
            return modelCode;
        }

        /// <summary>
        /// Sets the shape text from the dot's local PatientName and TestName using the short label
        /// form. Any exception leaves the text unchanged.
        /// </summary>
        void ShowExerciseAndPatient(Dot dot, Shape newShape) {
            try {
                string text = MachineTestToButton(dot.Variables.StringVariable("PatientName"), dot.Variables.StringVariable("TestName"));
                newShape.Text = text;
            } catch { }
        }

        /// <summary>
        /// Refreshes one machine's controls from its live variables. alarmDotStart is the machine's
        /// Started value. alarmActualDotStart stays -1 unless NeedAggiorna was raised or the cached
        /// "&lt;dot&gt;Started" in PageDot differs, so the start/stop group is rewritten only on a
        /// change. The machine label, delta-ex buttons and AllarmeFungo check run on every call.
        /// Any exception, for example a non-numeric Started such as "#", ends the refresh silently.
        /// </summary>
        private void SetActionButtonsStatus(Dot dot) {
            int alarmDotStart = -1;
            int alarmActualDotStart = -1;
            string testName = string.Empty;
            try {
                string noConnect = SendGetVariable(dot.Name + "/" + "NoConnect");
                bool needAggiorna = (SendGetVariable(dot.Name + "/" + "NeedAggiorna") == "1");
                testName = SendGetVariable(dot.Name + "/" + "TestName");
                alarmDotStart = System.Convert.ToInt32(SendGetVariable(dot.Name + "/" + "Started"));

                // NeedAggiorna is raised by the connection toggle. It is reset with a blocking
                // write, and it forces the button group to be rewritten with the current Started
                // value.
                if (needAggiorna) {
                    SendSetVariableSicura(dot.Name, "NeedAggiorna", "0");
                    needAggiorna = false;

                    alarmActualDotStart = alarmDotStart;

                    // NoConnect "0" shows the machine's shapes; any other value, including "#",
                    // hides them. In both branches the backdrop and machine label stay as they
                    // are.
                    if (noConnect == "0") {
                        // Shapes are matched by name ending with the machine name. The backdrop and
                        // type label stay visible, so the machine can be reconnected.
                        foreach (Shape sh in PageShapes) {
                            if (!string.IsNullOrEmpty(sh.Name)) {
                                if (sh.Name.EndsWith(dot.Name)) {
                                    Console.WriteLine("ShapeName:" + sh.Name);
                                    if (!sh.Name.StartsWith("alarm") && !sh.Name.StartsWith("type")) {
                                        sh.Visible = true;
                                    }
                                }
                            }
                        }
                    } else {
                        foreach (Shape sh in PageShapes) {
                            if (!string.IsNullOrEmpty(sh.Name)) {
                                if (sh.Name.EndsWith(dot.Name)) {
                                    Console.WriteLine("ShapeName:" + sh.Name);
                                    if (!sh.Name.StartsWith("alarm") && !sh.Name.StartsWith("type")) {
                                        sh.Visible = false;
                                    }
                                }
                            }
                        }
                    }
                }

                bool pWasTaken = false;
                try {
                    // The cache is read and written under the PageDot.Variables lock, the same
                    // lock Init takes when seeding it with -1. That seed makes the first refresh
                    // rewrite every button.
                    Monitor.Enter(this.PageDot.Variables, ref pWasTaken);

                    if (this.PageDot.Variables.IntVariable(dot.Name + "Started", -1) != alarmDotStart) {
                        alarmActualDotStart = alarmDotStart;
                        this.PageDot.WriteVariable(dot.Name + "Started", alarmActualDotStart);
                    }
                } finally {
                    if (pWasTaken) Monitor.Exit(this.PageDot.Variables);
                }

                Shape shape;

                // A machine with Started 0 gets an active label that toggles the connection. Any
                // other state disables the label and clears its command, so the connection can
                // only be toggled on a stopped machine. When NoConnect is not "0" the text gains
                // an "OFF - " prefix, for example "OFF - 3 - model".
                if (alarmDotStart == 0) {
                    //Testo wifi
                    string t = ((noConnect == "0") ? "" : "OFF - ");
                    shape = this.PageShapes.FindName("type" + dot.Name);
                    if (null != shape) {
                        if (dot.Name.StartsWith("COM")) {
                            shape.Text = t + dot.Name.Replace("COM", "") + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
                        } else if (dot.Name.StartsWith("TCP:")) {
                            string s = dot.Name.Replace("TCP:", "");
                            string[] numip = s.Split('.');
                            s = "Wi" + numip[numip.Length - 1];
                            shape.Text = t + s + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
                        }
                        shape.Command = DotLangCmdFluent.Cmd("SetMachineConnectionOffOn").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        MakeButtonActive(shape);
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                } else {
                    //Testo wifi
                    string t = ((noConnect == "0") ? "" : "OFF - ");
                    shape = this.PageShapes.FindName("type" + dot.Name);
                    if (null != shape) {
                        if (dot.Name.StartsWith("COM")) {
                            shape.Text = t + dot.Name.Replace("COM", "") + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
                        } else if (dot.Name.StartsWith("TCP:")) {
                            string s = dot.Name.Replace("TCP:", "");
                            string[] numip = s.Split('.');
                            s = "Wi" + numip[numip.Length - 1];
                            shape.Text =  t + s + " - " + GetMachineModel(dot.Variables["Model"].ToString().Trim());
                        }
                        shape.Command = "";
                        MakeButtonDisabled(shape);
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                }

                // Delta-ex plus and minus are usable only while the machine reports a test name.
                // Without one, both commands are emptied so clicks do nothing.
                if (!string.IsNullOrEmpty(testName) && (testName != "#")) {
                    shape = this.PageShapes.FindName("deltaexmore" + dot.Name);
                    if (null != shape) {
                        MakeButtonActiveDeltaEx(shape);
                        shape.Command = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", dot.Name).Param("delta", "5").Get();
                        shape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", dot.Name).Param("delta", "10").Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                    shape = this.PageShapes.FindName("deltaexless" + dot.Name);
                    if (null != shape) {
                        MakeButtonActiveDeltaEx(shape);
                        shape.Command = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", dot.Name).Param("delta", "-5").Get();
                        shape.AutoRepeatCommand = DotLangCmdFluent.Cmd("setDeltaEx").Param("dot", dot.Name).Param("index", dot.Name).Param("delta", "-10").Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                } else {
                    shape = this.PageShapes.FindName("deltaexmore" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabledDeltaEx(shape);
                        shape.Command = "";
                        shape.AutoRepeatCommand = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                    shape = this.PageShapes.FindName("deltaexless" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabledDeltaEx(shape);
                        shape.Command = "";
                        shape.AutoRepeatCommand = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                }

                string AllarmeFungo = SendGetVariable(dot.Name + "/" + "AllarmeFungo");
                Debug.WriteLine("Fungo in pageMain:" + AllarmeFungo);
                // AllarmeFungo "1" stops the test through the dot's OnStopTest. It is checked on
                // every refresh, not only on a state change.
                if (AllarmeFungo == "1") {
                    RunnerDotTrackMaster m = (RunnerDotTrackMaster)dot;
                    m.OnStopTest();
                }

                // Running (Started 1): start and the patient header are disabled, and stop and
                // pause turn red. Recovery is enabled only if a test name is set; with no test, as
                // in manual mode, there is no last step to jump to.
                if (alarmActualDotStart == 1) {
                    shape = this.PageShapes.FindName("start" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("stop" + dot.Name);
                    if (null != shape) {
                        MakeButtonActiveStop(shape);
                        shape.Command = DotLangCmdFluent.Cmd("stopTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("pause" + dot.Name);
                    if (null != shape) {
                        MakeButtonActiveStop(shape);
                        shape.Command = DotLangCmdFluent.Cmd("pauseTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("end" + dot.Name);
                    if (null != shape) {
                        // TestName is read again from the machine rather than reusing the value
                        // read at the top.
                        testName = SendGetVariable(dot.Name + "/" + "TestName");
                        if (!string.IsNullOrEmpty(testName) && (testName != "#")) {
                            MakeButtonActiveStop(shape);
                            shape.Command = DotLangCmdFluent.Cmd("endTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        } else {
                            MakeButtonDisabled(shape);
                            shape.Command = "";
                        }
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("print" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("note" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("note").Param("dot", dot.Name).Param("index", dot.Name).Get();                        
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("exerc" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                } else if (alarmActualDotStart == 0) {
                    shape = this.PageShapes.FindName("start" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.BackColor = Color.Green;
                        shape.HoverColor = Color.LightGreen;
                        shape.Command = DotLangCmdFluent.Cmd("selectTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("stop" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("pause" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("end" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("print" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("print").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("note" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("note").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("exerc" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("selectAthlete").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                } else if (alarmActualDotStart == 2) {
                    shape = this.PageShapes.FindName("start" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.BackColor = Color.Green;
                        shape.HoverColor = Color.LightGreen;
                        shape.Command = DotLangCmdFluent.Cmd("startTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("stop" + dot.Name);
                    if (null != shape) {
                        MakeButtonActiveStop(shape);
                        shape.Command = DotLangCmdFluent.Cmd("stopTest").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("end" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("pause" + dot.Name);
                    if (null != shape) {
                        MakeButtonDisabled(shape);
                        shape.Command = "";
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("print" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("print").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("note" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("note").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }

                    shape = this.PageShapes.FindName("exerc" + dot.Name);
                    if (null != shape) {
                        MakeButtonActive(shape);
                        shape.Command = DotLangCmdFluent.Cmd("selectAthlete").Param("dot", dot.Name).Param("index", dot.Name).Get();
                        this.Engine.UpdateAreas.AddShapeArea(shape);
                    }
                }
            } catch { }

        }

    }
}
