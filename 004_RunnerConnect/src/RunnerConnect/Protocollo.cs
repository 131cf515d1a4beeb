/*
 * Dialog that edits one TestProtocollo: its name and its list of phases (duration, load, speed).
 * The phases are copied into a BindingList shown in the grid, which always ends with one blank
 * spare phase. A step chart of load and, for treadmill protocols, speed is redrawn in panelGraph
 * after every grid change. Only OK copies the name and the non-empty phases back into Test, and
 * Test and Engine must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization;
using System.Windows.Forms.DataVisualization.Charting;


namespace RunnerConnect
{
	using Norrozo;
	
	// Form Protocollo
	public partial class Protocollo : Form
	{
		/// <summary>
		/// Rebuilt by AggiornaGrafico and drawn by panel1_Paint; the constructor creates empty
		/// paths so a paint before Load has something to draw.
		/// </summary>
		public System.Drawing.Drawing2D.GraphicsPath pathLoad;
		public System.Drawing.Drawing2D.GraphicsPath pathSpeed;
		private Norrozo.TestProtocollo test;
		private Norrozo.RunnerKernel engine;

		public Protocollo()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			pathLoad = new System.Drawing.Drawing2D.GraphicsPath();
			pathSpeed = new System.Drawing.Drawing2D.GraphicsPath();
		}
		
		public Norrozo.TestProtocollo Test {
			get {
				return test;
			}
			set {
				test = value;
			}
		}

		public Norrozo.RunnerKernel Engine {
			get {
				return engine;
			}
			set {
				engine = value;
			}
		}
		
		/// <summary>
		/// Working copy of the phases bound to the grid; its last item is kept as a blank spare
		/// row.
		/// </summary>
		BindingList<FaseTest> steps = new BindingList<FaseTest>();
		
		private void Protocollo_Load(object sender, System.EventArgs e) {
			// The grid edits copies of the phases, so Cancel leaves the stored protocol as it was.
			foreach(FaseTest p in Test.Step)
				steps.Add(new FaseTest { Duration = p.Duration, Load = p.Load, Speed = p.Speed });
			// Mono's DataGridView throws when a row is typed into the new row of a bound grid, so
			// the grid keeps an empty last step of its own instead: once it is typed into, another
			// follows it, and OK leaves out the empty steps.
			dataGridView1.AllowUserToAddRows = false;
			steps.Add(new FaseTest());
			
			dataGridView1.DataSource = steps;

			textBoxNome.Text = Test.Nome;
			
			// For Bike the Load header becomes "Watt", so the loop below gives it no "%" unit and
			// only translates it.
			if(Test.Tipo == "Bike") {
				dataGridView1.Columns["Speed"].Visible = false;
				dataGridView1.Columns["Load"].HeaderText = "Watt";
			}
			
			Text = labelProtocollo.Text = Engine.Dictionary.Text("Protocol");

			string uom;
			foreach(DataGridViewColumn col in dataGridView1.Columns) {
				uom = "";
				// Headers still hold property names here, so the unit is chosen before
				// translation, e.g. Duration becomes its translation plus " (s)".
				if(col.HeaderText == "Speed")
					uom = Test.UnitaDiMisura;
				else if(col.HeaderText == "Load")
					uom = "%";
				else if(col.HeaderText == "Duration")
					uom = "s";
				    
				col.HeaderText = Engine.Dictionary.Text(col.HeaderText);
				if(!String.IsNullOrEmpty(uom))
					col.HeaderText += String.Format(" ({0})",uom);
			}

			AggiornaGrafico();
			dataGridView1.Focus();

		}
		
		/// <summary>
		/// Replaces both paths with new ones on every call, so a non-treadmill protocol keeps an
		/// empty speed path. Any exception is ignored and leaves the paths as far as they were
		/// built.
		/// </summary>
		void AggiornaGrafico()
		{
			// Calcolo punti
			try {
				pathLoad = new System.Drawing.Drawing2D.GraphicsPath();
				pathSpeed = new System.Drawing.Drawing2D.GraphicsPath();
				
				PointF[] lpoints = GetLoadPoints();
				// A Y margin of 0.1 widens the range by 10% of its span above and below, so flat
				// tops do not touch the panel edge.
				MapPolylineAuto(lpoints, panelGraph, 0, 0.1);

				pathLoad.StartFigure();
				pathLoad.AddLines(lpoints);
				

				if(Test.Tipo == "Treadmill") {
					PointF[] spoints = GetSpeedPoints();
					MapPolylineAuto(spoints, panelGraph, 0, 0.1);
					
					pathSpeed.StartFigure();
					pathSpeed.AddLines(spoints);
				}
				
			} catch {
			}
			
			
			
		}

		/// <summary>
		/// Emits two points per phase, at its start and end time, so the chart is a staircase; e.g.
		/// phases (60 s, 5) and (30 s, 8) give (0,5), (60,5), (60,8), (90,8). The blank spare phase
		/// adds two points at the final time with value 0.
		/// </summary>
		public PointF[] GetSpeedPoints() {
			PointF[] points = new PointF[steps.Count * 2];
			int cursor = 0;
			int z = 0;
			for (int i = 0; i < steps.Count; ++i) {
				points[z].X = cursor;
				points[z].Y = (float)steps[i].Speed;
				z++;
	
				cursor += steps[i].Duration;
				
				points[z].X = cursor;
				points[z].Y = (float)steps[i].Speed;
				z++;
			}
			return points;
		}
		
		/// <summary>
		/// Same staircase as GetSpeedPoints, built from Load instead of Speed.
		/// </summary>
		public PointF[] GetLoadPoints() {
			PointF[] points = new PointF[steps.Count * 2];
			int cursor = 0;
			int z = 0;
			for (int i = 0; i < steps.Count; ++i) {
				points[z].X = cursor;
				points[z].Y = (float)steps[i].Load;
				z++;
	
				cursor += steps[i].Duration;
				
				points[z].X = cursor;
				points[z].Y = (float)steps[i].Load;
				z++;
			}
			return points;
		}
		
		// Maps a world coordinates to the client coordinates using simple scaling
		public void MapPolyline(PointF[] points, Panel control, RectangleF worldCoordinates) {
			// The origin sits at the panel's bottom left and the Y scale is negative, so larger
			// values go up. A zero world width or height gives a scale of 0, collapsing that axis
			// onto the edge; e.g. a width of 388 px over 90 s gives about 4.31 px per second.
			float x = control.ClientRectangle.Left;
			float y = control.ClientRectangle.Top + control.ClientRectangle.Height;
			float w = worldCoordinates.Width != 0 ? control.ClientRectangle.Width / worldCoordinates.Width : 0;
			float h = worldCoordinates.Height != 0 ? control.ClientRectangle.Height / worldCoordinates.Height * -1 : 0;
			
			for (int i = 0; i < points.Length; ++i) {
				points[i].X = (points[i].X - worldCoordinates.X) * w + x;
				points[i].Y = (points[i].Y - worldCoordinates.Y) * h + y;
			}
		}
		

		/// <summary>
		/// Fits the points to the panel with no margins.
		/// </summary>
		public void MapPolylineAuto(PointF[] points, Panel control) {
			MapPolylineAuto(points, control, 0, 0);
		}
		
		// Automatically calculates world coordinates and maps polyline coordinates to Client coordinates.
		public void MapPolylineAuto(PointF[] points, Panel control, double marginScaleX, double marginScaleY) {
			float maxX = float.MinValue;
			float minX = float.MaxValue;
			float maxY = float.MinValue;
			float minY = float.MaxValue;
			
			for (int i = 0; i < points.Length; ++i) {
				maxX = Math.Max(maxX, points[i].X);
				minX = Math.Min(minX, points[i].X);
				maxY = Math.Max(maxY, points[i].Y);
				minY = Math.Min(minY, points[i].Y);
			}
			
			// Margins scale with the data span; e.g. Y from 0 to 8 with 0.1 becomes -0.8 to 8.8.
			// When all values are equal the span stays 0 and MapPolyline flattens them.
			if(marginScaleY != 0 || marginScaleX != 0) {
				float my = (float)marginScaleY * (maxY - minY);
				float mx = (float)marginScaleX * (maxX - minX);
				minY = minY - my;
				maxY = maxY + my;
				minX = minX - mx;
				maxX = maxX + mx;
			}

			MapPolyline(points, control, new RectangleF(minX, minY, maxX - minX, maxY - minY));
		}
		
		void buttonOK_Click(object sender, EventArgs e) {
			// Hyphens in the name are replaced with underscores. The edited phases are copied
			// into the stored protocol, leaving out the empty ones.
			Test.Nome = textBoxNome.Text.Replace("-","_");
			// Test.Step is cleared and refilled, so the caller's protocol object changes in place;
			// a phase is skipped only when all three fields are zero.
			Test.Step.Clear();
			foreach(FaseTest f in steps) {
				if(f.Duration == 0 && f.Load == 0 && f.Speed == 0)
					continue;
				FaseTest t = new FaseTest();
				t.Duration = f.Duration;
				t.Load = f.Load;
				t.Speed = f.Speed;
				
				Test.Step.Add(t);
			}
		}
		
		/// <summary>
		/// Draws load in green and speed in red on every paint.
		/// </summary>
		void panel1_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			e.Graphics.DrawPath(new Pen(Color.Green, 2), pathLoad);
			e.Graphics.DrawPath(new Pen(Color.Red, 2), pathSpeed);
		}
		
		/// <summary>
		/// Typing into the spare last row appends a new blank one, keeping the spare at the end,
		/// and the chart is redrawn.
		/// </summary>
		void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex == steps.Count - 1)
				steps.Add(new FaseTest());
			AggiornaGraficoAllaGriglia();
		}
		
		void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			AggiornaGraficoAllaGriglia();
		}
		
		void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			AggiornaGraficoAllaGriglia();
		}
		
		/// <summary>
		/// Refresh repaints the panel at once, since rebuilding the paths does not invalidate it.
		/// </summary>
		private void AggiornaGraficoAllaGriglia() {
			AggiornaGrafico();
			panelGraph.Refresh();
		}
	}
}
