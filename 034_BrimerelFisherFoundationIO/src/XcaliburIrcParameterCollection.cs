/*
 * Converts a native ion ratio test record into managed objects. XcaliburQualifierlon holds one
 * qualifier's mass, target ratio and window, and XcaliburIrcParameterCollection holds the test's
 * settings plus an index-based list of qualifiers. The collection's constructor reads the enable
 * flag, qualifier count, coelution, window type, standard and method type from the native
 * component and maps the native enums onto managed ones, but it leaves the list empty, so entries
 * arrive through Add. Both types are created only through internal factories, and the collection's
 * Clone copies each qualifier into a new list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
namespace BrimerelFisher.Foundation.IO
{
    //*************************************************************************
    //Qualifier Ion class
    public class XcaliburQualifierlon : ICloneable
    {
        /// <summary>
        /// Internal, so code in the assembly can set these directly; the public properties only
        /// read them.
        /// </summary>
        internal Double m_Mass;
        internal Double m_TargetRatio;
        internal Double m_Window;
        //constructor
        unsafe private XcaliburQualifierlon(CIonRatioTest* pIonRatioTest)
        {
            unsafe
            {
                // All three values are read from the native ion ratio test in one pass, and the
                // pointer is not kept after the constructor returns.
                m_Mass = DLLIOComponent.qualifierMass(pIonRatioTest);
                m_TargetRatio = DLLIOComponent.qualifierTargetRatio(pIonRatioTest);
                m_Window = DLLIOComponent.qualifierWindow(pIonRatioTest);
            }
        }
        //*************************************************************************
        //Qualifier Ion Propertiues
        public Double Mass
        {
            get { return m_Mass; }
        }
        public Double TargetRatio
        {
            get { return m_TargetRatio; }
        }
        public Double Window
        {
            get { return m_Window; }
        }
        //***************************************************
        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //does shallow copies of non-primitive objects
        public virtual Object Clone()
        {
            // All three fields are Doubles, so the memberwise copy shares nothing with this
            // qualifier.
            return ((XcaliburQualifierlon)MemberwiseClone());
        }
        unsafe static internal XcaliburQualifierlon FromXcaliburQualifierlon(CIonRatioTest* oldObject)
        {
            return new XcaliburQualifierlon(oldObject);
        }
    }
    //*************************************************************************
    //Xcalibur Ion Ratio Test Parameter collection Class
    public class XcaliburIrcParameterCollection : ICloneable, IEnumerable<XcaliburQualifierlon>
    {
        #region Private Variables
        private bool m_Enabled;
        /// <summary>
        /// The count reported by the native record, stored apart from the list. Add and Remove do
        /// not update it, so IonsCount and Count can differ.
        /// </summary>
        private Int32 m_IonsCount;
        private Double m_QualifierIonCoelution;
        private XcaliburConstraintType m_WindowsType;
        private XcaliburMethodType m_MethodsType;
        private Int32 m_Standard;
        private List<XcaliburQualifierlon> m_QualifierIon;
        #endregion
        //constructor
        unsafe private XcaliburIrcParameterCollection(CComponentIO* componentIO)
        {
            // Created empty; the native count goes into m_IonsCount, but no qualifiers are added
            // here.
            m_QualifierIon = new List<XcaliburQualifierlon>();//create collection
            m_IonsCount = DLLIOComponent.ircParamsNumQualifierIons(componentIO);
            // Only a native value of exactly 1 enables the test; 0, 2 or any other value gives
            // false.
            bool IRC = (1 == DLLIOComponent.ircParamsIRC(componentIO));
            m_Enabled = IRC;
            m_QualifierIonCoelution = DLLIOComponent.ircParamsQualIonCoelution(componentIO);

            // QJT_None maps to XRelative and QJT_Absolute to XAbsolute. With no default branch,
            // any other native value leaves m_WindowsType at the enum's default.
            switch (DLLIOComponent.ircParamsWindowType(componentIO))
            {
                case ion_ratio_window.QJT_None:
                    {
                        m_WindowsType = XcaliburConstraintType.XRelative;
                        break;
                    }

                case ion_ratio_window.QJT_Absolute:
                    {
                        m_WindowsType = XcaliburConstraintType.XAbsolute;

                        break;
                    }
            }

            m_Standard = DLLIOComponent.ircParamsStandard(componentIO);

            // The four native methods map one to one onto managed method types; the empty default
            // branch leaves m_MethodsType at the enum's default.
            switch (DLLIOComponent.ircParamsMethodType(componentIO))
            {
                case ion_ratio_method.IRT_WgtMethod:
                    {
                        m_MethodsType = XcaliburMethodType.XWeightedAverage;
                        break;
                    }
                case ion_ratio_method.IRT_NormMethod:
                    {
                        m_MethodsType = XcaliburMethodType.XNormalAverage;
                        break;
                    }

                case ion_ratio_method.IRT_StdRatio:
                    {
                        m_MethodsType = XcaliburMethodType.XUseStandard;
                        break;
                    }
                case ion_ratio_method.IRT_CustomRatio:
                    {
                        m_MethodsType = XcaliburMethodType.XManual;
                        break;
                    }
                default:
                    break;
            }
        }

        public Int32 IonsCount
        {
            get { return m_IonsCount; }
        }
        public Boolean Enabled
        {
            // U1 marshals the Boolean as one byte when the getter is used across interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_Enabled; }
        }
        public Double QualifierIonCoelution
        {
            get { return m_QualifierIonCoelution; }
        }
        public XcaliburConstraintType WindowsType
        {
            get { return m_WindowsType; }
        }
        public XcaliburMethodType MethodsType
        {
            get { return m_MethodsType; }
        }
        public Int32 Standard
        {
            get { return m_Standard; }
        }
        //******************************************************
        //methods
        public void Remove(Int32 index)
        {
            // Qualifiers after index move down one place, and an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            m_QualifierIon.RemoveAt(index);
        }

        //***************************************
        //member Item implementation 
        public XcaliburQualifierlon Item(Int32 index)
        {
            // Item and GetAt return the same element and throw the same way for an index out of
            // range.
            return m_QualifierIon[index];
        }
        //***************************************


        //member Add implementation 
        public XcaliburQualifierlon Add(Int32 index, XcaliburQualifierlon objXcaliburQualifierlon)
        {
            // Check for negative i
            if (index >= 0)
                index = index;
            else
                index = 0;
            // Insert nth position
            m_QualifierIon.Insert(index, (objXcaliburQualifierlon));
            // Return objXcaliburQualifierlon
            return (m_QualifierIon[index]);
        }

        //***************************************
        //member GetAt implementation 
        public XcaliburQualifierlon GetAt(Int32 index)
        {
            return m_QualifierIon[index];
        }
        //***************************************
        //member SetAt private implementation 
        internal void SetAt(Int32 index, XcaliburQualifierlon qualifierIon)
        {
            // Replaces an existing slot without changing Count; index must already be below Count.
            m_QualifierIon[index] = qualifierIon;
        }
        //***************************************
        //member Count implementation 
        public Int32 Count
        {
            get { return m_QualifierIon.Count; }
        }

        public virtual IEnumerator<XcaliburQualifierlon> GetEnumerator()
        {
            // The cast boxes the list's struct enumerator; a foreach over it throws
            // InvalidOperationException if the list changes mid-loop.
            return ((IEnumerator<XcaliburQualifierlon>)(m_QualifierIon.GetEnumerator()));
        }

        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return ((IEnumerator)(m_QualifierIon.GetEnumerator()));
        }//IEnumerable_GetEnumerator

        /// <summary>
        /// Non-generic enumeration goes through the public virtual method, so overriding that
        /// method changes it too.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerator)this.IEnumerable_GetEnumerator());
        }//GetEnumerator

        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //does shallow copies of non-primitive objects
        public virtual Object Clone()
        {
            // MemberwiseClone would share the qualifier list, so a new list is built from a clone
            // of each qualifier, in the same order; m_IonsCount and the other settings are copied
            // as values.
            XcaliburIrcParameterCollection copiedirparamscollection = (XcaliburIrcParameterCollection)MemberwiseClone();
            if ((m_QualifierIon != null))
            {
                // Create a clone collection
                copiedirparamscollection.m_QualifierIon = new List<XcaliburQualifierlon>();
                // Loop to clone
                foreach (XcaliburQualifierlon item in m_QualifierIon)
                {
                    // Insert current item
                    copiedirparamscollection.m_QualifierIon.Add(((XcaliburQualifierlon)(item.Clone())));
                }
            }
            return copiedirparamscollection;
        }//end clone	

        /// <summary>
        /// Internal factory through which other assembly code builds the collection from a native
        /// component pointer.
        /// </summary>
        unsafe internal static XcaliburIrcParameterCollection FromXcaliburIrcParametersCollection(CComponentIO* oldObject)
        {
            return new XcaliburIrcParameterCollection(oldObject);
        }
    }
}
