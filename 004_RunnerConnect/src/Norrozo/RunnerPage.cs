/*
 * Gives pages two ways to reach the engine. Page changes and GUI commands are queued on
 * Engine.MainDot.InQueue, and nothing comes back to the caller. SET, GET and CLL commands are
 * built with DotLangCmdFluent and sent through Engine.MainBroker.SendCommand, and only the GET
 * overloads return its reply.
 */
using BeldaLix;
using System.Drawing;

namespace Norrozo
{
    public class RunnerPage : Page
    {
        public RunnerKernel MyEngine
        {
            // The cast throws InvalidCastException if the page was built with a kernel that is not
            // a RunnerKernel.
            get { return (RunnerKernel)base.Engine; }
        }

        public RunnerPage(Kernel core, Rectangle clientRectangle) : base(core, clientRectangle)
        {
        }

        public void ChangePage(string targetPage, string newPage)
        {
            // This only adds to MainDot's queue, so nothing is returned here.
            Engine.MainDot.InQueue.Add(DotLangCmdHelper.PageCmd(targetPage, newPage));
        }

        public void PostGuiCommand(string command)
        {
            Engine.MainDot.InQueue.Add(DotLangCmdHelper.SingleCmd(command));
        }

        public void SendSetVariable(string dotName, string varName, string newValue)
        {
            Engine.MainBroker.SendCommand(DotLangCmdFluent
                .Cmd("SET")
                .Param("dot", dotName)
                .Param("var", varName)
                .Param("value", newValue)
                .Get());
        }

        public string SendGetVariable(string resName)
        {
            return Engine.MainBroker.SendCommand(DotLangCmdFluent
                .Cmd("GET")
                .Param("res", resName)
                .Get());
        }


        /// <summary>
        /// Names the variable by its dot and var instead of the single res key used by the overload
        /// above.
        /// </summary>
        public string SendGetVariable(string dotName, string varName)
        {
            return Engine.MainBroker.SendCommand(DotLangCmdFluent
                .Cmd("GET")
                .Param("dot", dotName)
                .Param("var", varName)
                .Get());
        }

        public void SendCallMethod(string dotName, string methodName)
        {
            Engine.MainBroker.SendCommand(DotLangCmdFluent
                .Cmd("CLL")
                .Param("dot", dotName)
                .Param("method", methodName)
                .Get());
        }

        public void SendCommand(string dotName, string command)
        {
            Engine.MainBroker.SendCommand(command);
        }
    }
}
