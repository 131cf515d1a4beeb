/*
 * Simulates a treadmill for the kernel by feeding made-up readings into the same Variables store a
 * real machine would fill. The speed, elevation, Borg and DeltaEx setters clamp the requested
 * value, write the matching "Set" variable and keep a copy in a demo field. OnTick reads those
 * demo fields at most every 500 ms, publishes them as live readings and derives heart rate and
 * distance from the set speed. Start, pause and stop move the Started variable between "1", "2"
 * and "0". OnSetTestStep converts a test step's speed and elevation into tenths and applies the
 * DeltaEx percentage and the speed limit.
 */
namespace BeldaLix
{
	using System;

	using Norrozo;

	public class RunnerDotTrackMasterDemo:RunnerDotBase
	{
		/// <summary>
		/// Time of the last simulated read; the Borg and DeltaEx setters and OnSetTestStep reset
		/// it, which pushes the next read back by 500 ms.
		/// </summary>
		private DateTime LastRead=DateTime.Now;
		/// <summary>
		/// Simulated readings; speed and elevation are integers in tenths of the values
		/// OnSetTestStep receives, so 6.5 is stored as 65.
		/// </summary>
		private int demoSpeed=0;
		private int demoCardio=0;
		private int demoBorg=0;
		private int demoDeltaEx=0;
		private int demoWork=0;
		private int demoElevation=0;
		private int demoDistance=0;		

		public RunnerDotTrackMasterDemo(string dotName)
			:base(dotName)
		{
			// Started holds "0" after a stop, "1" while running and "2" while paused; every start,
			// stop and pause decision reads it.
			this.WriteVariable("Started","0");
		}

		public RunnerDotTrackMasterDemo(string dotName,string tipoMacchina, int speedMax, int elevationMin, int elevationMax)
			:base(dotName)
		{
			// These bounds clamp OnSetSpeed, OnSetSpeedDelta, OnSetElevationDelta and
			// OnSetLimiteMaxDelta; the one-argument constructor leaves them as the base class
			// holds them.
			this.tipoBelt=tipoMacchina;
			this.speedMax=speedMax;
			this.elevationMin=elevationMin;
			this.elevationMax=elevationMax;
			this.WriteVariable("Started","0");
		}
		
		public override void OnInstall()
		{
			base.OnInstall();
			base.Variables.Add("Type","Treadmill");
			// An empty model falls back to "9" before it is published.
			if(string.IsNullOrEmpty(tipoBelt))
			{
				tipoBelt="9";
			}
			base.Variables.Add("Model",tipoBelt);
			base.Variables.Add("State","00");
			base.Variables.Add("Speed","0000");
			base.Variables.Add("SpeedSet","0000");
			base.Variables.Add("Elevation","000");
			base.Variables.Add("ElevationSet","000");
			base.Variables.Add("Distance","000");
			base.Variables.Add("Calories","000");
			base.Variables.Add("Bpm","000");
			base.Variables.Add("AlarmCardio","0");
			base.Variables.Add("Note","0");
		}

		protected override void OnTick()
		{
			lock (this.Variables)
			{
				// Recalculation and logging run only while Started is above zero (running or
				// paused); the simulated read below runs in every state.
				if(this.Variables.IntVariable("Started",-1)>0)
				{
					RecalcTimeEsercizio();
					RecalcVO2Max();
					RecalcMETs();
					if(null!=this.Log)
					{
						LogVariable("TimeSecReg","TimeSecReg","sec");
						LogVariable("Bpm","Bpm","Bpm");
						LogVariable("Speed","Speed","km/h");
						LogVariable("Elevation","Elevation","%");
						LogVariable("Distance","Distance","Km.mt");
						LogVariable("Calories","Calories","kcal");
						LogVariable("Borg","Borg","Borg");
						LogVariable("DeltaEx","DeltaEx","DeltaEx");
						LogVariable("Work","Work","Work");
						LogVariable("VO2Max","VO2Max","ml/min/kg");
						LogVariable("METs","METs","MET");
						LogVariable("Note","Note","Note");
					}
				}
				// Questa simula la lettura di uno strumeno elettronico   
				if((DateTime.Now-LastRead).TotalMilliseconds>500)
				{
					LastRead= DateTime.Now;
					
					// Calcolo della velocita fissatta in modo che una variazione sia sempre percepibile dall'utente
					int deltaEx=0;
					// DeltaEx scales the speed only when a test is named: demoSpeed 80 with
					// DeltaEx 10 gives 80+80*10/100 = 88, with integer division truncating.
					string testName=this.Variables.StringVariable("TestName");
					if(!string.IsNullOrEmpty(testName))
					{
						deltaEx=this.Variables.IntVariable("DeltaEx",0);
					}					
					int demoSpeedDelta=demoSpeed+demoSpeed*deltaEx/100;
					if(demoDistance < 0) demoDistance=0;

					// Bpm and Distance were computed on the previous read, so they trail a speed
					// change by one cycle.
					this.WriteVariable("Speed",demoSpeedDelta);
					this.WriteVariable("Elevation",demoElevation);
					this.WriteVariable("Bpm",demoCardio);
					this.WriteVariable("Borg",demoBorg.ToString());
					this.WriteVariable("DeltaEx",demoDeltaEx.ToString());
					this.WriteVariable("Work",demoWork.ToString());
					this.WriteVariable("Distance",demoDistance.ToString("#,###"));

					this.WriteVariable("State","0");
					Random x=new Random();
					// Heart rate follows the set speed plus 0 to 4 random beats, e.g. demoSpeed 80
					// gives 40+(int)(8.0*13) = 144 to 148, then it is clamped to 0..300.
					demoCardio=40+((int)((double)demoSpeed/10*13))+x.Next(0,5);
					demoCardio=Math.Min(demoCardio,300);
					demoCardio=Math.Max(demoCardio,0);
					// Distance grows by 30% of demoSpeed per read (24 at speed 80) and is
					// published with thousands separators.
					demoDistance += ((int)(demoSpeed * 0.3));
					
					RecalcCardioAlarm();
					RecalcLavoroIstantaneo();
				}
			}
			base.OnTick();
		}

		public override void OnSetSpeedDelta(int deltaValue)
		{
			// The delta is added to the stored SpeedSet, not to demoSpeed; a missing value counts
			// as 0, and the result is clamped to 0..speedMax.
			int newValue=this.Variables.IntVariable("SpeedSet",0);
			newValue=newValue+deltaValue;
			newValue=Math.Min(newValue,speedMax);
			newValue=Math.Max(newValue,0);
			this.WriteVariable("SpeedSet",newValue.ToString());
			demoSpeed=newValue;
		}

		public override void OnSetSpeed(int newValue)
		{
			newValue=Math.Min(newValue,speedMax);
			newValue=Math.Max(newValue,0);
			this.WriteVariable("SpeedSet",newValue.ToString());
			demoSpeed=newValue;
		}

		public override void OnSetElevationDelta(int deltaValue)
		{
			int newValue=this.Variables.IntVariable("ElevationSet",0);
			newValue=newValue+deltaValue;
			newValue=Math.Min(newValue,elevationMax);
			newValue=Math.Max(newValue,elevationMin);
			this.WriteVariable("ElevationSet",newValue.ToString());
			demoElevation=newValue;
		}

		public override void OnSetBorg(int newValue)
		{
			LastRead=DateTime.Now;
			this.WriteVariable("BorgSet",newValue.ToString());
			demoBorg=newValue;
		}

		public override void OnSetBorgDelta(int deltaValue)
		{
			// The step only applies when BorgSet exists; a parse failure is swallowed and leaves
			// both BorgSet and demoBorg as they were.
			if(this.Variables.Contains("BorgSet"))
			{
				try
				{
					int newValue=Convert.ToInt32(Variables["BorgSet"].ToString());
					newValue=newValue+deltaValue;
					newValue=Math.Max(newValue,Engine.BorgMin);
					newValue=Math.Min(newValue,Engine.BorgMax);
					LastRead=DateTime.Now;
					this.WriteVariable("BorgSet",newValue.ToString());
					demoBorg=newValue;
				}
				catch{}
			}
		}

		public override void OnSetLimiteMaxOffOn()
		{
			if(this.Variables.Contains("LimiteMax"))
			{
				try
				{
					string limSet=this.Variables.StringVariable("LimiteMax");
					// Toggle: any value other than "--", even an empty one, turns the limit off;
					// "--" turns it on at the current SpeedSet.
					if(string.IsNullOrEmpty(limSet) || limSet!="--")
					{
						this.WriteVariable("LimiteMax","--");
						this.WriteVariable("LimiteMaxSet",0);
					}
					else
					{
						if(this.Variables.Contains("SpeedSet"))
						{
							int currentSpeed=this.Variables.IntVariable("SpeedSet",0);
							this.WriteVariable("LimiteMax",currentSpeed);
							this.WriteVariable("LimiteMaxSet",currentSpeed);
						}
					}
				}
				catch{}
			}
		}

		public override void OnSetLimiteMaxDelta(int deltaValue)
		{
			if(this.Variables.Contains("LimiteMaxSet")&&this.Variables.Contains("LimiteMax"))
			{
				try
				{
					string limAct=this.Variables.StringVariable("LimiteMax");
					// Deltas act only while the limit is on, and a new limit below the current
					// SpeedSet also lowers the set speed through OnSetSpeed.
					if(limAct!="--")
					{
						int newValue=Convert.ToInt32(Variables["LimiteMaxSet"].ToString());
						newValue=newValue+deltaValue;
						newValue=Math.Max(newValue,0);
						newValue=Math.Min(newValue,speedMax);
						this.WriteVariable("LimiteMax",newValue.ToString());
						this.WriteVariable("LimiteMaxSet",newValue.ToString());
						if(this.Variables.Contains("SpeedSet"))
						{
							int currentSpeed = this.Variables.IntVariable("SpeedSet",0);
							if(newValue<currentSpeed)
							{
								OnSetSpeed(newValue);
							}
						}
					}
				}
				catch{}
			}
		}

		public override void OnSetDeltaEx(int newValue)
		{
			base.OnSetDeltaEx(newValue);
			LastRead=DateTime.Now;
			demoDeltaEx=newValue;
		}

		public override void OnSetDeltaExDelta(int deltaValue)
		{
			base.OnSetDeltaExDelta(deltaValue);
			LastRead=DateTime.Now;
		}		

		public override void OnStopTest()
		{
			// Stopping while already stopped does nothing.
			if(this.Variables.IntVariable("Started",0)!=0)
			{
				this.ResetTimeEsercizio();
				this.WriteVariable("Started","0");
				this.WriteVariable("SpeedSet","0000");
				this.WriteVariable("ElevationSet","0000");
				this.WriteVariable("TestStep","-1");
				this.WriteVariable("AlarmCardio","0");
				this.WriteVariable("LimiteMax","--");
				this.WriteVariable("LimiteMaxSet","0");
				this.WriteVariable("Borg",Engine.BorgMin);
				this.WriteVariable("DeltaEx","0");
				this.OnSetBorg(Engine.BorgMin);
				this.OnSetDeltaEx(0);
				float speed=0;
				float load=0;
				// The summary uses the first step's speed and load when a test is loaded,
				// otherwise 0.
				if(null!=this.MyTest)
				{
					speed=this.MyTest.Step[0].Speed;
					load=this.MyTest.Step[0].Load;
				}
				string datiCalorieExRiepilogo=this.GetCaloriesForRiepilogo();
				string datiDistanceExRiepilogo=this.GetDistanceForRiepilogo();
				string datiBpmExRiepilogo=this.GetBpmForRiepilogo();
				string datiSpeedExRiepilogo=this.GetSpeedForRiepilogo(speed);
				string datiElevationExRiepilogo=this.GetElevationForRiepilogo(load);
				// Five summary lines joined by newlines; OnStartTest clears them again.
				this.WriteVariable("RiepilogoEx",datiCalorieExRiepilogo+"\n"+datiDistanceExRiepilogo+"\n"+datiBpmExRiepilogo+"\n"+datiSpeedExRiepilogo+"\n"+datiElevationExRiepilogo);
				demoSpeed=0;
				demoCardio=0;
				demoElevation=0;
				demoDistance=0;
				base.OnStopTest();
			}
		}

		public override void OnStartTest()
		{
			if(this.Variables.IntVariable("Started",0)!=1)
			{
				base.OnStartTest();
				// State is read after base.OnStartTest: "0" is a fresh start that also zeroes
				// ExTime, and "2" resumes from a pause; both restart demoSpeed from SpeedSet,
				// which stays 0 if parsing fails.
				string state=this.Variables["Started"];
				string speedSet=this.Variables["SpeedSet"].ToString();
				string elevationSet=this.Variables["ElevationSet"].ToString();
				int newValue=0;
				int newValueEl=0;
				try
				{
					newValue=Convert.ToInt32(speedSet);
					newValueEl=Convert.ToInt32(elevationSet);
				}
				catch{}
				if(state=="0")
				{
					this.ExTime=TimeSpan.Zero;
					demoSpeed=newValue;
				}
				else if(state=="2")
				{
					demoSpeed=newValue;
				}
				this.WriteVariable("Started","1");	
				this.WriteVariable("RiepilogoEx","");
			}
		}

		public override void OnPauseTest()
		{
			base.OnPauseTest();
			if(this.Variables.IntVariable("Started",0)!=2)
			{
				this.WriteVariable("Started","2");	
				// Only the simulated speed drops to zero, and SpeedSet keeps its value so that a
				// later start can resume from it.
				demoSpeed=0;
			}
		}

		public override void OnSetTestStep(int step,double speedValue,double elevationValue)
		{
			LastRead=DateTime.Now;
			// Steps apply only while running, and only when the step number changes or
			// NeedRefreshStep asks for it, so repeated calls for one step don't replay the beep or
			// reset speed.
			if(this.Variables.IntVariable("Started",0)==1)
			{						
				int prec=this.Variables.IntVariable("TestStep",-1);
				if(prec!=step || base.NeedRefreshStep)
				{
					base.NeedRefreshStep=false;
					string fileSuono=string.Empty;
					if((fileSuono=base.ReadVariable("Beep"))!="")
					{
						fileSuono="./Suoni/"+fileSuono;
						System.Media.SoundPlayer musica=new System.Media.SoundPlayer(fileSuono);
						musica.Play();
					}
					this.WriteVariable("TestStep",step.ToString());
					int newValue2=this.Variables.IntVariable("DeltaExSet",0);
					try
					{
						// velocità relativa
						speedValue=speedValue + (speedValue*newValue2/100);
					}
					catch{}
					// Example: 6.5 with DeltaExSet 10 becomes 7.15; with LimiteMaxBPM on and
					// LimiteMaxSet 70 it is capped to 7.0 and stored as 70.
					int lim=this.Variables.IntVariable("LimiteMaxSet",0);
					if(Engine.LimiteMaxBPM && lim>0)
					{
						if(speedValue*10 > lim)
						{
							speedValue=lim/10.0;
						}
					}
					this.WriteVariable("SpeedSet",((int)(speedValue*10)).ToString());
					this.WriteVariable("ElevationSet",((int)(elevationValue*10)).ToString());
					// Convertion for internal demo simulation 
					demoSpeed=(int)(speedValue*10);
					demoElevation=(int)(elevationValue*10);
				}
			}
		}
	}
}
