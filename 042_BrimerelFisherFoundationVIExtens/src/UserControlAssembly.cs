namespace BrimerelFisher.Foundation.VIExtension {
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Provides access to the assembly containig the user control
	/// </summary>
	[DataContract]
	public class UserControlAssembly {
		/// <summary>
		/// Gets or sets assembly identifier
		/// </summary>
		[DataMember]
		public string Identifier { get; set; }

		/// <summary>
		/// Gets or sets the name of the assembly
		/// </summary>
		[DataMember]
		public string AssemblyName { get; set; }

		/// <summary>
		/// Gets or sets the assembly creation date
		/// </summary>
		[DataMember]
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the stream represeting the assembly
		/// </summary>
		[DataMember]
		public byte[] Stream { get; set; }
	}
}
