/*
 * Builds the dark-grey exit page showing one centered white shape whose text comes from the
 * dictionary lookup for stopping machines.
 */
using System.Collections.Generic;
using System.Drawing;
using NorrozoEngine;

namespace Norrozo
{
	public class StoppingPage : RunnerPage
	{
		public StoppingPage(Kernel core, Rectangle clientRectangle)
			: base(core, clientRectangle) { }

		public override void Init()
		{
			Name = "Exit page";
			BackgroundColor = Color.DarkGray;
			Shape sha2 = new Shape();
			sha2.Text = MyEngine.Dictionary.Text("Stopping machines..");
			sha2.TextAlignment = StringAlignment.Center;
			sha2.TextSize = 30f;
			sha2.Width = 600;
			sha2.Height = 300;
			sha2.ForeColor = Color.White;
			// Keeps the 600 by 300 shape centered within the page's client rectangle.
			sha2.ShapePositioners.Add(new CenterPositioner(this.ClientRectangle));
			this.PageShapes.add(sha2);
		}
	}
}
