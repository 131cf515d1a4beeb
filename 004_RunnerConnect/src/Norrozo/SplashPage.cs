/*
 * A white splash page shows one centred logo. The logo's pulse animation carries a page command,
 * sent to Engine.MainDot, that switches the main page to the menu.
 */
using BeldaLix;
using System.Drawing;

namespace Norrozo
{
    public class SplashPage : RunnerPage
    {
        public SplashPage(Kernel core, Rectangle clientRectangle) :
            base(core, clientRectangle)
        {
        }

        public override void Init()
        {
            Name = "Splash page";
            BackgroundColor = Color.White;

            var sha01 = new Shape();
            sha01.SetImage(@".\beldalix-logo.png");
            sha01.ShapeAnimations.Add(new PulseAnimation(0.01f, DotLangCmdHelper.PageCmd("main", "menu"), Engine.MainDot));
            // Rectangle is a struct, so the positioner keeps the ClientRectangle value from the
            // moment Init runs.
            sha01.ShapePositioners.Add(new CenterPositioner(ClientRectangle));
            PageShapes.add(sha01);
        }
    }
}
