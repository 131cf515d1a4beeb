/*
 * Holds timed numeric readings and the summary math over them. A Measure owns one Samples list.
 * Callers append Sample objects through Values.add. The Calc methods, GetPoints and the
 * elapsed-time helpers all read that list by index. Samples also keeps a running Min and Max as
 * items are added, while Measures and MeasuresLog group Measure objects by position or by string
 * key.
 */
using System;
using System.Drawing;

namespace BeldaLix
{
	//************************************************
	// CLASSE MISURA
	//************************************************
	public class Measure
	{
		//**********************
		// PROPRIETA E CAMPI
		//**********************
		public Samples Values;
		
		private string _Name;
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		
		private string fk;
		public string Udm {
			get { return fk; }
			set { fk = value; }
		}
		
		/// <summary>
		/// Reads the first sample's time, so it throws when Values is empty; ElapsedMilliseconds
		/// checks Count before calling it.
		/// </summary>
		public DateTime StartTime {
			get { return Values.First.Time; }
		}
				
		//**********************
		// COSTRUTTORI
		//**********************
		public Measure(string measureName)
		{
			Name = measureName;
			Values = new Samples();
		}
		
		public Measure(string measureName, string udm)
		{
			Name = measureName;
			Udm = udm;
			Values = new Samples();
		}
		
		//**********************
		// METODI
		//**********************
		
		//
		// CalcMaxValue
		//
		public double CalcMaxValue( )
		{
			// Starting at 0.0 makes an empty list return 0.0 and keeps the result from going below
			// 0; for values -3 and -1 the result is 0.
			double max = (double)0.0;
			
			for (int i = 0; i < Values.Count; i++){
				max = Math.Max(((Sample)Values[i]).Value, max);
			}
			return max;				
		}

		//
		// CalcMinValue
		//
		public double CalcMinValue( )
		{
			double min = double.MaxValue;
			
			for (int i = 0; i < Values.Count; i++){
				min = Math.Min(((Sample)Values[i]).Value, min);
			}
			// With no samples the loop leaves double.MaxValue untouched, so the empty case is
			// mapped to 0.0 here.
			if (Values.Count==0) min = 0.0;
			return min;
		}
		
		//
		// CalcAverageValue
		//
		public double CalcAverageValue( )
		{
			double ave = 0.0;
			
			for (int i = 0; i < Values.Count; i++){
				ave += ((Sample)Values[i]).Value; 
			}
			
			// For 2, 4 and 9 this gives 15/3 = 5; with no samples it is 0.0/0, which yields NaN.
			return ave/Values.Count;
		}
		
		//
		// GetPoints
		//
		public PointF[] GetPoints (){
			PointF[] pts = new PointF[Values.Count];
			for (int i = 0; i < Values.Count; i++){
				// X is the sample's index, not its time, so points are evenly spaced whatever the
				// interval between samples.
				pts[i].X = (float)i; 
				pts[i].Y = (float)Values[i].Value;	
			}
			return pts;
		}
		
		//
		// Verifica se passato il minimo dalll'ultima misura
		//
		public bool ElapsedFromLastSample(DateTime refTime, double minLapse){
			// With no samples there is nothing to wait for, so it returns true; with the last
			// sample 250 ms before refTime, a minLapse of 200 gives true and 300 gives false.
			if (Values.Count > 0)
				return (refTime - Values.Last.Time).TotalMilliseconds >= minLapse;
			else
				return true;
		}
		
		//
		// Tempo trascorso da quando si è iniziata la misura in millisecondi
		//
		public double ElapsedMilliseconds(){
			if (Values.Count > 0){
				// Measures the span from first to last sample, not up to the current time, so a
				// single sample gives 0.
				return (Values.Last.Time - this.StartTime).TotalMilliseconds;
			}
			else
				return 0.0;
		}
	}
	
	//************************************************
	// CLASSE CAMPIONE
	//************************************************
	public class Sample
	{
		private double _SampleValue;
		public double Value {
			get {return _SampleValue;}
			set { _SampleValue = value; }
		}

		private DateTime _SampleTime;
		public DateTime Time {
			get {return _SampleTime;}
			set { _SampleTime = value; }	
		}
		
		public Sample(DateTime sampleTime, double sampleValue)
		{
			_SampleValue = sampleValue;
			_SampleTime = sampleTime;
		}
	}

	//************************************************
	// CLASSE CAMPIONI
	//************************************************
	public class Samples : System.Collections.CollectionBase
	{
		/// <summary>
		/// Min and Max start at -99999999.0 and 99999999.0 so that the first added value replaces
		/// both. Only add updates them, so replacing an item through the indexer or removing one
		/// leaves them unchanged.
		/// </summary>
		private double _MinValue;
		public double Min {
			get { return _MinValue; }
		}
		
		private double _MaxValue;
		public double Max {
			get { return _MaxValue; }
		}
		
		public Samples()
		{
			_MinValue = 99999999.0;
			_MaxValue = -99999999.0;
		}
		
		public void add( Sample shp )
		{
			List.Add( shp );
			
			_MinValue = Math.Min(_MinValue, shp.Value);
			_MaxValue = Math.Max(_MaxValue, shp.Value);
		}
		
		public Sample this[ int index ]  
		{
			get  
			{
				return( ( Sample ) List[index] );
			}	
			set  
			{
				List[index] = value;
			}
		}		
		
		/// <summary>
		/// Returns null on an empty list, unlike First, whose List[0] throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Sample Last {
			get {
				if (base.Count > 0)
					return ( ( Sample ) List[base.Count-1]);
				else
					return null;
			}
		}
		
		public Sample First  
		{
			get  
			{
				return( ( Sample ) List[0] );
			}
		}		
	}
	
	//************************************************
	// CLASSE MISURE
	//************************************************
	public class Measures : System.Collections.CollectionBase
	{
		public void add( Measure shp )
		{
			List.Add( shp );
		}
		
		public Measure this[ int index ]  
		{
			get  
			{
				return( ( Measure ) List[index] );
			}	
			set  
			{
				List[index] = value;
			}
		}		
	}
	
	public class MeasuresLog
	{
		/// <summary>
		/// The Hashtable getter returns null for an absent key. The setter adds or replaces, so
		/// storing under an existing key drops the earlier Measure.
		/// </summary>
		private System.Collections.Hashtable Table;
		public System.Collections.ICollection Keys {
			get { return Table.Keys; }
		}
		
		public MeasuresLog(){
			Table = new System.Collections.Hashtable();
		}
		
		public bool Contains(string key){
			return Table.Contains(key);
		}
		
		public Measure this[string key]{
			get{return (Measure)Table[key];}
			set{Table[key] = value;}
		}
		
		public int Count {
			get { return Table.Count; }
		}

		
	}

}
