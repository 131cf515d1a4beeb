using System;

namespace Norrozo {
	// Animates a shape in such a way as to change its opacity according to a
	// sinewave, making it look like it is pulsating (i.e. has a heartbeat)
	public class HeartbeatAnimation : Animation {
		float Alpha = 1;
		public float AlphaSpeed = 0;
		
		public HeartbeatAnimation(float alphaSpeed) {
			AlphaSpeed = alphaSpeed;
		}
		
		public override bool Animate(Shape shape) {
			Alpha += AlphaSpeed;
			shape.Alpha = Alpha;
			// Alpha can pass the 0 to 1 range by up to one step, so the shape only ever gets the
			// clamped value.
			shape.Alpha = Math.Max(shape.Alpha, 0);
			shape.Alpha = Math.Min(shape.Alpha, 1);
			shape.Visible = true;
			if (Alpha >= 1 || Alpha <= 0) {
				Alpha = Math.Max(Alpha, 0);
				Alpha = Math.Min(Alpha, 1);
				// At either limit the direction reverses, so the opacity rises and falls in a
				// linear triangle wave.
				AlphaSpeed *= -1;
			}
			// This always returns false.
			return false;
		}
	}
}
