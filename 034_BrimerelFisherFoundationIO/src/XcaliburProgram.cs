/*
 * Read-only managed record of one program entry taken from a native CProgram. It holds an action
 * type, a program or macro name, a parameter string, and the Enabled, Sync, QC, Standard, Unknown
 * and Other flags. Instances are made through FromXcaliburProgram and copied with a memberwise
 * clone.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public partial class XcaliburProgram : ICloneable
	{
		private XcaliburActionType m_ActionType;

		private bool m_Enabled;

		private bool m_Other;

		private string m_Parameters;

		private string m_ProgramMacroName;

		private bool m_QC;

		private bool m_Standard;

		private bool m_Sync;

		private bool m_Unknown;

		public XcaliburActionType Action
		{
			get
			{
				return m_ActionType;
			}
		}

		public bool Enabled
		{
			// Each bool getter in this class marshals its result as a single byte for native or
			// COM callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Enabled;
			}
		}

		public bool Other
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Other;
			}
		}

		public string Parameters
		{
			get
			{
				return m_Parameters;
			}
		}

		public string ProgramMacroName
		{
			get
			{
				return m_ProgramMacroName;
			}
		}

		public bool QC
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_QC;
			}
		}

		public bool Standard
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Standard;
			}
		}

		public bool Sync
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Sync;
			}
		}

		public bool Unknown
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Unknown;
			}
		}

		internal static unsafe XcaliburProgram FromXcaliburProgram(CProgram* program)
		{
			return new XcaliburProgram(program);
		}

		/// <summary>
		/// The memberwise copy is the whole clone: the two strings are shared, which their
		/// immutability allows, and no field is cloned on its own.
		/// </summary>
		public virtual Object Clone()
		{
			return (XcaliburProgram)(XcaliburProgram)MemberwiseClone();
		}
	}
}
