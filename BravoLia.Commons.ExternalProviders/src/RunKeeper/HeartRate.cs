using System.Runtime.Serialization;

namespace BravoLia.Commons.ExternalProviders.RunKeeper
{	
	[DataContract]
	public class heartRate
	{
		#region Members

		/// <summary>
		/// A 0.0 value is still emitted, as this member does not set EmitDefaultValue to false.
		/// </summary>
		[DataMember]
		// In seconds; can be floating-point, e.g. 3.579
		public double timestamp { get; set; }

		[DataMember]
		// bpm
		public int heart_rate { get; set; }
		#endregion
	}
}
