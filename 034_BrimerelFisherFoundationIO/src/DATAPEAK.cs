/*
 * Holds one peak as a plain mutable record: two double measurements, a float base-peak value, an
 * integer scan number and seven independent flags, each exposed through a property with no checks.
 * Instances can be copied with Clone.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
	public class DATAPEAK : ICloneable
	{
		private double m_Intensity;

		private double m_Position;

		/// <summary>
		/// Stored as a float, narrower than the double Intensity and Position, so a double must be
		/// cast explicitly and loses precision.
		/// </summary>
		private float m_BasePeak;

		private int m_Scan;

		private bool m_Saturated;

		private bool m_Fragmented;

		private bool m_Merged;

		private bool m_Exception;

		private bool m_Reference;

		private bool m_Modified;

		private bool m_LockPeak;

		/// <summary>
		/// MemberwiseClone copies every field, and all fields are value types, so the copy shares
		/// no state and changing a flag on it leaves the source untouched; callers cast the
		/// returned object back.
		/// </summary>
		public virtual object Clone()
		{
			return (DATAPEAK)MemberwiseClone();
		}

		/// <summary>
		/// Leaves every number at zero and every flag false.
		/// </summary>
		public DATAPEAK()
		{
		}

		public double Intensity
		{
			get
			{
				return m_Intensity;
			}
			set
			{
				m_Intensity = value;
			}
		}

		public double Position
		{
			get
			{
				return m_Position;
			}
			set
			{
				m_Position = value;
			}
		}

		public float BasePeak
		{
			get
			{
				return m_BasePeak;
			}
			set
			{
				m_BasePeak = value;
			}
		}

		public int Scan
		{
			get
			{
				return m_Scan;
			}
			set
			{
				m_Scan = value;
			}
		}

		public bool Saturated
		{
			// The U1 marshaling on this and the other flag accessors passes the bool to unmanaged
			// code as one byte rather than the default four-byte form.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Saturated;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Saturated = value;
			}
		}

		public bool Fragmented
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Fragmented;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Fragmented = value;
			}
		}

		public bool Merged
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Merged;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Merged = value;
			}
		}

		public bool Exception
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Exception;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Exception = value;
			}
		}

		public bool Reference
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Reference;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Reference = value;
			}
		}

		public bool Modified
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_Modified;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_Modified = value;
			}
		}

		public bool LockPeak
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_LockPeak;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_LockPeak = value;
			}
		}
	}
}
