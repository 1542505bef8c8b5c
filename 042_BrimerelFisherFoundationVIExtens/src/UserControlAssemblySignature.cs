namespace BrimerelFisher.Foundation.VIExtension {
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Provides a signature that uniquely identifies UserControls
	/// </summary>
	[DataContract]
	public class UserControlAssemblySignature {
		/// <summary>
		/// Gets or sets the assembly identifier
		/// </summary>
		[DataMember]
		public string Identifier { get; set; }

		/// <summary>
		/// Gets or sets the assembly creation date
		/// </summary>
		[DataMember]
		public DateTime CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the MD5 hash of the file
		/// </summary>
		[DataMember]
		public string Md5Hash { get; set; }
	}
}
