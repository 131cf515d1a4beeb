using System;
using System.Net.Sockets;
using Norrozo;

namespace BeldaLix
{
	/// <summary>
	/// RunnerDotErgolineDemo is a runner dot that simulates the 
	/// Ergoline bikes in demo mode (no hardware required). It simulates a drive 
	/// by deriving speed and heart rate from the Watts set.
	/// </summary>
	public class RunnerDotErgolineDemo : RunnerDotBase
	{
		private DateTime	LastRead = DateTime.Now;
		public int				demoSpeed;
		public int				demoWatt;
		public int				demoCardio;
		public int				demoBorg;
		public int				demoWork;
		public int				demoDeltaEx;
		
		

		public RunnerDotErgolineDemo(string dotName, string tipoMacchina, int minWatt, int maxWatt)
			: base(dotName)
		{
			tipoBike = tipoMacchina;
			this.minWatt = minWatt;
			this.maxWatt = maxWatt;
			WriteVariable("Started", "0");
		}

		public override void OnInstall()
		{
			base.OnInstall();
			if (string.IsNullOrEmpty(tipoBike))
			{
				tipoBike = "R 1";
			}
			Variables.Add("Type", "Bike");
			Variables.Add("Model", tipoBike);
			Variables.Add("Rpm", "000");
			Variables.Add("Watt", "0");					//workload reale
			Variables.Add("WattSet", "0");			//workload settato
			Variables.Add("Bpm", "000");
			Variables.Add("Distance", "000");
			Variables.Add("Calories", "000");
			Variables.Add("AlarmCardio", "0");	//cardio fuori range 0 = in range 1 = fuori range
			Variables.Add("Note", "0");
		}

		protected override void OnTick()
		{
			if (Variables.Contains("Started"))
			{
				if (Variables["Started"].ToString() == "1")
				{
					if (Variables.Contains("Rpm"))
					{
						if (demoSpeed > 0)
						{
							RecalcTimeEsercizio();
						}
						if (Log != null)
						{
							//verifico se è passato almeno 1 secondo dall'ultimo giro
							if ((this.LastReadExTime - this.LastLogTime).TotalSeconds >= 1.0)
							{
								this.LastLogTime = this.LastReadExTime;
								// update the test log
								LogVariable("TimeSecReg", "TimeSecReg", "sec");
								LogVariable("Bpm", "Bpm", "Bpm");
								LogVariable("Rpm", "Rpm", "Rpm");
								LogVariable("Watt", "Watt", "Watt");
								LogVariable("Distance", "Distance", "mt");
								LogVariable("Calories", "Calories", "kcal");
								LogVariable("DeltaEx", "DeltaEx", "DeltaEx");
								LogVariable("Borg", "Borg", "Borg");
								LogVariable("Work", "Work", "Work");
								LogVariable("Note", "Note", "Note");
							}
						}
					}
				}
			}

			lock (Variables)
			{
				// TimeSpan.Seconds is only the seconds component, so this fires roughly every two
				// seconds and misses when a whole minute or more has passed since LastRead.
				if ((DateTime.Now - LastRead).Seconds > 1)
				{
					LastRead = DateTime.Now;
					string testName;
					int deltaEx = 0;
					int valueLoad = 0;

					testName = Variables.StringVariable("TestName");
					if (!string.IsNullOrEmpty(testName))
						deltaEx = Variables.IntVariable("DeltaEx", 0);

					// DeltaEx is a percentage applied on top of the set load and is only read
					// while a test name is set; for example 200 W with DeltaEx 10 gives 200 +
					// 2000/100 = 220 W, with integer division dropping any fraction.
					valueLoad = demoWatt + ((demoWatt * deltaEx) / 100);

					// The values written here are those computed on the previous pass, so a change
					// of load shows up one refresh later.
					WriteVariable("Watt", valueLoad.ToString());
					WriteVariable("Bpm", demoCardio.ToString());
					WriteVariable("Rpm", demoSpeed.ToString());
					WriteVariable("Borg", demoBorg.ToString());
					WriteVariable("DeltaEx", demoDeltaEx.ToString());
					WriteVariable("Work", demoWork.ToString());
					/* scrivo su dictionary di base questi valori che al momento non sono sulla macchina demo*/
					WriteVariable(this.Name + "/Distance", "0");
					WriteVariable(this.Name + "/Calories", "0");

					// Two Random instances made back to back can share a time-based seed, so both
					// jitters may come out equal.
					Random rndIntHr = new Random();
					// Heart rate follows speed: at 50 rpm this is 85 + 5*12 = 145, plus 0 or 1
					// from Random.Next(0, 2), whose upper bound is exclusive.
					demoCardio = 85 + (int)(((double)demoSpeed / (double)10) * 12) + rndIntHr.Next(0, 2);
					Random rndInt = new Random();
					// Speed falls as load rises: 200 W gives (600-200)/10 = 40 rpm, 600 W gives 0,
					// plus 0 or 1 of jitter.
					demoSpeed = (int)(((600d - demoWatt) / 10d) + rndInt.Next(0, 2));
					RecalcCardioAlarm();
					RecalcLavoroIstantaneo();
				}
			}

			base.OnTick();
		}

		public override void OnSetWatt(int newValue)
		{
			//correttore per non stressare il driver
			LastRead = DateTime.Now;
			WriteVariable("WattSet", newValue.ToString());
			demoWatt = newValue;			
		}

		public override void OnSetWattDelta(int deltaValue)
		{
			if (Variables.Contains("WattSet"))
			{
				try
				{
					int currentVal = Convert.ToInt32(Variables["WattSet"].ToString());
					currentVal += deltaValue;
					currentVal = Math.Max(currentVal, 0);
					// The load delta is clamped to 0..600 W, the range where the speed formula
					// stays at or above zero.
					currentVal = Math.Min(currentVal, 600);
					//correttore per non stressare il driver
					LastRead = DateTime.Now;
					WriteVariable("WattSet", currentVal.ToString());
					demoWatt = currentVal;
				}
				catch
				{ }
			}
		}

		public override void OnSetBorg(int newValue)
		{
			//correttore per non stressare il driver
			LastRead = DateTime.Now;
			WriteVariable("BorgSet", newValue.ToString());
			demoBorg = newValue;
		}

		public override void OnSetBorgDelta(int deltaValue)
		{
			if (Variables.Contains("BorgSet"))
			{
				try
				{
					int currentVal = Convert.ToInt32(Variables["BorgSet"].ToString());
					currentVal += deltaValue;
					// The Borg value is kept within the engine bounds BorgMin..BorgMax.
					currentVal = Math.Max(currentVal, Engine.BorgMin);
					currentVal = Math.Min(currentVal, Engine.BorgMax);
					//correttore per non stressare il driver
					LastRead = DateTime.Now;
					WriteVariable("BorgSet", currentVal.ToString());
					demoBorg = currentVal;
				}
				catch
				{ }
			}
		}

		public override void OnSetLimiteMaxOffOn()
		{
			if (Variables.Contains("LimiteMax"))
			{
				try
				{
					//legge il valore corrente
					string currentVal = Variables.StringVariable("LimiteMax");
					//verifica se non è vuoto
					if (string.IsNullOrEmpty(currentVal) || currentVal != "--")
					{
						WriteVariable("LimiteMax", "--");
						WriteVariable("LimiteMaxSet", 0);
					}
					else
					{
						//legge il valore di WattSet
						if (Variables.Contains("WattSet"))
						{
							int currentWatt = Variables.IntVariable("WattSet", 0);
							WriteVariable("LimiteMax", currentWatt);
							WriteVariable("LimiteMaxSet", currentWatt);
						}
					}
				}
				catch
				{ }
			}
		}

		public override void OnSetLimiteMaxDelta(int deltaValue)
		{
			if (Variables.Contains("LimiteMaxSet") && Variables.Contains("LimiteMax"))
			{
				try
				{
					//legge il valore corrente di LimiteMax
					string currentVal = Variables.StringVariable("LimiteMax");
					// When the limit is off ("--"), deltas are ignored.
					if (currentVal != "--")
					{
						int currentLimit = Convert.ToInt32(Variables["LimiteMaxSet"].ToString());
						currentLimit += deltaValue;
						currentLimit = Math.Max(currentLimit, this.minWatt);
						// The limit stays within the minWatt..maxWatt range given to the
						// constructor.
						currentLimit = Math.Min(currentLimit, this.maxWatt);
						WriteVariable("LimiteMax", currentLimit.ToString());
						WriteVariable("LimiteMaxSet", currentLimit.ToString());
						//Se il valore corrente di WattSet (workload corrente)
						//è maggiore di LimiteMax allora si aggiorna immediatamente
						if (Variables.Contains("WattSet"))
						{
							int currentWatt = Variables.IntVariable("WattSet", 0);
							// Lowering the limit below the current load pulls the load down at
							// once through OnSetWatt.
							if (currentLimit < currentWatt)
							{
								OnSetWatt(currentLimit);
							}
						}
					}
				}
				catch
				{ }
			}
		}


		public override void OnSetDeltaEx(int newValue)
		{
			base.OnSetDeltaEx(newValue);

			//correttore per non stressare il driver
			LastRead = DateTime.Now;
			demoDeltaEx = newValue;
		}

		public override void OnSetDeltaExDelta(int deltaValue)
		{
			base.OnSetDeltaExDelta(deltaValue);
			//correttore per non stressare il driver
			LastRead = DateTime.Now;
		}

		public override void OnStopTest()
		{
			// Started is "0" stopped, "1" running, "2" paused; stopping does nothing when already
			// stopped.
			int value = Variables.IntVariable("Started", 0);
			if (value != 0)
			{
				ResetTimeEsercizio();
				WriteVariable("Started", "0");
				WriteVariable("WattSet", "0");
				WriteVariable("TestStep", "-1");
				WriteVariable("AlarmCardio", "0");
				WriteVariable("LimiteMax", "--");
				WriteVariable("LimiteMaxSet", "0");
				WriteVariable("Borg", Engine.BorgMin);
				WriteVariable("DeltaEx", "0");
				OnSetBorg(Engine.BorgMin);
				OnSetDeltaEx(0);
				float workLoad = 0.0f;
				//carico di lavoro del primo step
				if (null != MyTest)
					workLoad = MyTest.Step[0].Load;
				//compongo la stringa
				string calories = GetCaloriesForRiepilogo();
				string distance = GetDistanceForRiepilogo();
				string bpm = GetBpmForRiepilogo();
				string watt = GetWattForRiepilogo(workLoad);
				string rpm = GetRpmForRiepilogo();

				// The summary holds five lines in a fixed order: calories, distance, bpm, watt,
				// rpm.
				WriteVariable("RiepilogoEx",
					calories + "\n" +
					distance + "\n" +
					bpm + "\n" +
					watt + "\n" +
					rpm
					);
				demoSpeed = 0;
				demoWatt = 0;
				demoCardio = 0;
				base.OnStopTest();
			}
		}

		public override void OnStartTest()
		{
			int stopped = Variables.IntVariable("Started", 0);
			// This covers both a fresh start and a resume from pause ("2"); only a start from "0"
			// resets the exercise time.
			if (stopped != 1)
			{
				base.OnStartTest();
				string started = Variables["Started"];
				string sWatt = Variables["WattSet"].ToString();
				int valWatt = 0;
				try
				{
					valWatt = Convert.ToInt32(sWatt);
				}
				catch
				{ }

				if (started == "0")
				{
					ExTime = TimeSpan.Zero;
				}
				WriteVariable("Started", "1");
				WriteVariable("RiepilogoEx", "");

				// Each start restarts the simulation at 12 rpm with the set load (WattSet), so a
				// resume from pause drives the bike again and the heart rate climbs from the next
				// refresh.
				demoSpeed = 12;
				demoWatt = valWatt;
				demoCardio = 0;
			}
		}

		public override void OnPauseTest()
		{
			base.OnPauseTest();

			int stat = Variables.IntVariable("Started", 0);
			if (stat != 2)
			{
				WriteVariable("Started", "2");
				demoSpeed = 0;
				demoWatt = 0;
			}
		}

		public override void OnSetTestStep(int step, double speedValue, double caricoValue)
		{
			// Steps apply only while running; a repeat of the same step is skipped unless
			// NeedRefreshStep forces it.
			if (Variables.IntVariable("Started", 0) == 1)
			{
				int prevStep = Variables.IntVariable("TestStep", -1);
				if (prevStep != step || NeedRefreshStep)
				{
					NeedRefreshStep = false;

					//->riproduco eventuali note audio per la step corrente
					string audioFile = string.Empty;
					audioFile = ReadVariable("Beep");
					if (audioFile != "")
					{
						audioFile = "./Suoni/" + audioFile;
						System.Media.SoundPlayer sndPlayerA = new System.Media.SoundPlayer(@audioFile);
						sndPlayerA.Play();
					}
					//<-fine riproduzione
					WriteVariable("TestStep", step.ToString());
					int workLoad = (int)caricoValue;

					int deltaEx = Variables.IntVariable("DeltaExSet", 0);

					try
					{
						// The step load is scaled by the DeltaExSet percentage before the limit is
						// applied, so the limit caps the scaled value.
						workLoad = workLoad + ((workLoad * deltaEx) / 100);
					}
					catch
					{ }

					int limMax = Variables.IntVariable("LimiteMaxSet", 0);

					// The cap applies only when the engine enables LimiteMaxBPM and a positive
					// limit is set.
					if (Engine.LimiteMaxBPM && limMax > 0)
					{
						if (workLoad > limMax)
						{
							workLoad = limMax;
						}
					}
					WriteVariable("WattSet", workLoad.ToString());
					demoWatt = workLoad;
				}
			}
		}
	}
}
