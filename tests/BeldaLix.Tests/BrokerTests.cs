/*
 * Runs dots, the broker and the kernel with no timer: TickUntil calls Kernel.Tick itself until a
 * condition holds, and each test then checks what arrived at the other end. A malformed command is
 * expected to get an empty reply rather than throw. The last test checks VariablesTable's typed
 * readers alone, with no kernel.
 */
using System;
using System.Diagnostics;
using BeldaLix;
using Norrozo;
using Xunit;

namespace BeldaLix.Tests
{
    /// <summary>
    /// Dots and the broker joined by the kernel, as the program runs them: the UI timer calls
    /// Kernel.Tick, which carries every dot's out queue to the broker and the broker's queued
    /// commands back to each dot.
    /// </summary>
    public class BrokerTests
    {
        /// <summary>
        /// Keeps the method parameter of the last call it receives so a test can see the call
        /// arrived, and answers with an empty reply.
        /// </summary>
        class CallDot : Dot
        {
            public string LastMethod;
            int ticks;

            public CallDot(string name) : base(name) { }

            // The status changes on every pass, as a running machine's does.
            protected override void OnTick()
            {
                Variables["Ticks"] = (ticks++).ToString();
            }

            public override string OnCall(DotLangCmd cmd)
            {
                LastMethod = cmd.StringParameter("method");
                return "";
            }
        }

        /// <summary>
        /// Ticks every 20 ms for at most 5 seconds, about 250 passes, and returns the condition's
        /// last value, so a timeout fails the Assert.True around it.
        /// </summary>
        static bool TickUntil(Kernel kernel, Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 5000)
            {
                kernel.Tick(null);
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        [Fact]
        public void SetSentByOneDotReachesTheOtherWithTheExactValue()
        {
            Kernel kernel = new Kernel();
            Dot sender = new Dot("Sender");
            CallDot target = new CallDot("Target");
            target.Variables.Add("PatientName", "");
            kernel.InstallDot(sender);
            kernel.InstallDot(target);
            // Writes only once the broker holds a memento of Target.
            TickUntil(kernel, () => kernel.MainBroker.DotMementos.ContainsKey("Target"));
            // Apostrophe, quotes, comma, colon and newline must all come through the command text
            // unchanged.
            string value = "D'Amico \"Gino\", 12:30\nriga due";

            sender.WriteVariable("Target/PatientName", value);

            Assert.True(TickUntil(kernel, () => target.ReadVariable("PatientName") == value));
        }

        [Fact]
        public void StatusIsReadBackThroughGetRes()
        {
            Kernel kernel = new Kernel();
            Dot dot = new Dot("COM1");
            dot.Variables.Add("Speed", "12,5");
            kernel.InstallDot(dot);
            string get = DotLangCmdFluent.Cmd("GET").Param("res", "COM1/Speed").Get();

            // The first GETs may run before the dot's status reaches the broker, so the read is
            // repeated between ticks until it gives 12,5.
            Assert.True(TickUntil(kernel, () => kernel.MainBroker.SendCommand(get) == "12,5"));
            // A variable the dot doesn't have is answered with #, not an empty string.
            Assert.Equal("#", kernel.MainBroker.SendCommand(DotLangCmdFluent.Cmd("GET").Param("res", "COM1/None").Get()));
        }

        [Fact]
        public void CallIsRoutedToTheDotWhileItsStatusChanges()
        {
            Kernel kernel = new Kernel();
            CallDot dot = new CallDot("COM1");
            kernel.InstallDot(dot);
            TickUntil(kernel, () => kernel.MainBroker.DotMementos.ContainsKey("COM1"));

            // Each call must reach the dot before the next is sent, while the dot's Ticks variable
            // changes on every pass.
            for (int i = 0; i < 10; i++)
            {
                string method = "Method" + i;
                kernel.MainBroker.SendCommand(DotLangCmdFluent.Cmd("CLL").Param("dot", "COM1").Param("method", method).Get());
                System.Threading.Thread.Sleep(120);
                Assert.True(TickUntil(kernel, () => dot.LastMethod == method), method);
            }
        }

        [Fact]
        public void UnmatchedBrokenOrFailingCommandsGiveEmptyReply()
        {
            Broker broker = new Broker();

            // An unknown command, truncated JSON, plain text and null all get an empty reply.
            Assert.Equal("", broker.SendCommand("{\"NOP\":{\"dot\":\"x\"}}"));
            Assert.Equal("", broker.SendCommand("{\"SET\":{\"dot\":"));
            Assert.Equal("", broker.SendCommand("not a command"));
            Assert.Equal("", broker.SendCommand(null));
            // SYN without "dot" makes the handler throw.
            Assert.Equal("", broker.SendCommand("{\"SYN\":{\"var_a\":\"1\"}}"));
            // A trailing comma after the last parameter is still accepted.
            Assert.Equal("{\"RET\":\"ok\"}", broker.SendCommand("{\"SYN\":{\"dot\":\"Page\",}}"));
        }

        [Fact]
        public void VariablesReadMissingEmptyAndCommaValues()
        {
            VariablesTable v = new VariablesTable();
            v.Add("Empty");
            v.Add("Distance", "1,25");
            v.Add("Step", "-10");

            // A missing variable and one added without a value both give the default, 7; with no
            // default a missing name throws.
            Assert.Equal(7, v.IntVariable("Missing", 7));
            Assert.Equal(7, v.IntVariable("Empty", 7));
            Assert.Equal(-10, v.IntVariable("Step"));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => v.IntVariable("Missing"));
            // "1,25" reads as 1.25, so the comma is the decimal separator.
            Assert.Equal(1.25, v.DoubleVariable("Distance", 0));
            Assert.Equal(-1.0, v.DoubleVariable("Empty", -1.0));
            Assert.Null(v.StringVariable("Missing"));
        }
    }
}
