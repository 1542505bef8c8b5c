using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
  public partial class XcaliburSampleReport : ICloneable
  {
    #region Member fields

    private bool m_Enabled;
    private bool m_Other;
    private bool m_QC;
    private XcaliburReportSaveAsType m_SaveAs;
    private bool m_Standard;
    /// <summary>
    /// The template name that TemplateName returns. Nothing shown here defaults it to an empty
    /// string.
    /// </summary>
    private string m_TemplateName;
    private bool m_Unknown;
    #endregion

    #region Public API

    /// <summary>
    /// Gets a value indicating whether the report needs to be generated.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the generates the report otherwise [FALSE].
    /// </para>
    /// </returns>
    public bool Enabled
    {
      // One-byte boolean marshalling for interop callers of the report flags.
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_Enabled; }
    }

    /// <summary>
    /// Gets a value indicating whether the report needs to be generated for other type of sample.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the generates the report otherwise [FALSE].
    /// </para>
    /// </returns>
    public bool Other
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_Other; }
    }

    /// <summary>
    /// Gets a value indicating whether the report needs to be generated for QC type of sample.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the generates the report otherwise [FALSE].
    /// </para>
    /// </returns>
    public bool QC
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_QC; }
    }

    /// <summary>
    /// Gets one of the XcaliburReportSaveAsType enumeration values.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the XcaliburReportSaveAsType value.
    /// </para>
    /// </returns>
    public XcaliburReportSaveAsType SaveAs
    {
      get { return m_SaveAs; }
    }

    /// <summary>
    /// Gets a value indicating whether the report needs to be generated for standard type of sample.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the generates the report otherwise [FALSE].
    /// </para>
    /// </returns>
    public bool Standard
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_Standard; }
    }

    /// <summary>
    /// Gets the name of the report template. If there is no template name associated
    /// with instance of object then it will return with empty string.
    /// </summary>
    /// <returns>
    ///     <para>
    /// Returns the report template name.
    /// </para>
    /// </returns>
    public string TemplateName
    {
      get { return m_TemplateName; }
    }

    /// <summary>
    /// Gets a value indicating whether the report needs to be generated for unknown type of sample.
    /// </summary>
    /// <returns>
    ///     <para>
    /// [TRUE] if the generates the report otherwise [FALSE].
    /// </para>
    /// </returns>
    public bool Unknown
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return m_Unknown; }
    }

    #endregion

    /// <summary>
    /// The report pointer is used only during construction.
    /// </summary>
    internal static unsafe XcaliburSampleReport FromXcaliburSampleReport(CReport* report)
    {
      return new XcaliburSampleReport(report);
    }

    #region ICloneable Members

    /// <summary>
    /// Clones the XcaliburSampleReport object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // A shallow copy is complete: booleans, an enum and an immutable string.
      return (XcaliburSampleReport)this.MemberwiseClone();
    }

    #endregion
  }
}
