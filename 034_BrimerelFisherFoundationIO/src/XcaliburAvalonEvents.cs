/*
 * Turns native event records into read-only managed events and keeps them in an index-based list.
 * XcaliburAvalonEvent copies its kind, opcode, time and value out of the pointer once, in its
 * private constructor, which other assembly code reaches through FromXcaliburAvalonEvent; no field
 * keeps the pointer. XcaliburAvalonEventCollection starts empty from its internal factory and is
 * filled through Add. It is read by index or with foreach, and edited with Remove and the internal
 * SetAt. Clone on the collection builds a new list of cloned events, so the copy and the original
 * can be changed independently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace BrimerelFisher.Foundation.IO
{
    //XcaliburAvalonEvent class

    public class XcaliburAvalonEvent : ICloneable
    {
        private Double m_Time;
        private Double m_Value;
        private XcaliburAvalonEventKind m_Kind;
        private XcaliburAvalonEventOpcode m_OpCode;
        /// <summary>
        /// The native type code is cast to Int32 and mapped: 0 gives XInitialEvent and 1 gives
        /// XTimedEvent. The switch has no default branch, so any other code, such as 2, leaves
        /// m_Kind at the enum's default value. The pointer only has to stay valid while this
        /// constructor runs.
        /// </summary>
        unsafe private XcaliburAvalonEvent(CFalconEvent* pFalconEvent)
        {
            switch ((Int32)DLLIOComponent.AvalonEventType(pFalconEvent))
            {
                case 0:
                    {
                        m_Kind = XcaliburAvalonEventKind.XInitialEvent;
                        break;
                    }

                case 1:
                    {
                        m_Kind = XcaliburAvalonEventKind.XTimedEvent;
                        break;
                    }
            }
            // The kind is cast and switched above, but the raw opcode is converted by
            // XcaliburCommon.GetAvalonEventOpcode.
            m_OpCode = XcaliburCommon.GetAvalonEventOpcode((Int32)DLLIOComponent.AvalonEventOpcode(pFalconEvent));
            m_Time = DLLIOComponent.AvalonEventTime(pFalconEvent);
            m_Value = DLLIOComponent.AvalonEventValue(pFalconEvent);
        }

        //properties
        public XcaliburAvalonEventKind Kind
        {
            get { return m_Kind; }
        }
        public XcaliburAvalonEventOpcode OPCode
        {
            get { return m_OpCode; }
        }
        public Double Time
        {
            get { return m_Time; }
        }
        public Double Value
        {
            get { return m_Value; }
        }


        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //does shallow copies of non-primitive objects
        public virtual Object Clone()
        {
            // All four fields are value types, so the memberwise copy shares nothing with this
            // event.
            return ((XcaliburAvalonEvent)MemberwiseClone());
        }
        unsafe static internal XcaliburAvalonEvent FromXcaliburAvalonEvent(CFalconEvent* oldObject)
        {
            return new XcaliburAvalonEvent(oldObject);
        }
    }

    //XcaliburAvalonEventCollection class
    public class XcaliburAvalonEventCollection : IEnumerable<XcaliburAvalonEvent>, ICloneable
    {
        private List<XcaliburAvalonEvent> m_AvalonEvent;//Event Collection

        //constructor

        private XcaliburAvalonEventCollection()
        {
            m_AvalonEvent = new List<XcaliburAvalonEvent>();//create collection
        }

        //XcaliburAvalonEvent methods 
        public XcaliburAvalonEvent Add(Int32 index, XcaliburAvalonEvent avalonEvent)
        {
            // Check for negative i
            if (index >= 0)
                index = index;
            else
                index = 0;
            // Insert nth position
            m_AvalonEvent.Insert(index, (avalonEvent));
            // Return avalonEvent
            return (m_AvalonEvent[index]);
        }
        //***************************************
        //member Item implementation 
        public XcaliburAvalonEvent Item(Int32 index)
        {
            // Item and GetAt return the same element; an index below 0, or at or past Count,
            // throws ArgumentOutOfRangeException from the list.
            return m_AvalonEvent[index];
        }
        //***************************************
        //member Remove implementation 
        public void Remove(Int32 index)
        {
            // Events after index move down one place, so an index saved before the call may then
            // point at a different event.
            m_AvalonEvent.RemoveAt(index);
        }
        //***************************************
        //member GetAt implementation 
        public XcaliburAvalonEvent GetAt(Int32 index)
        {
            return m_AvalonEvent[index];
        }
        //***************************************
        //member SetAt private implementation 
        internal void SetAt(Int32 index, XcaliburAvalonEvent avalonEvent)
        {
            // Replaces an existing slot without changing Count; it cannot append, so index must
            // already be below Count.
            m_AvalonEvent[index] = avalonEvent;
        }
        //***************************************
        //member Count implementation 
        public Int32 Count
        {
            get { return m_AvalonEvent.Count; }
        }

        public virtual IEnumerator<XcaliburAvalonEvent> GetEnumerator()
        {
            // The cast boxes the list's struct enumerator; a foreach over it throws
            // InvalidOperationException if Add, Remove or SetAt changes the list mid-loop.
            return ((IEnumerator<XcaliburAvalonEvent>)(m_AvalonEvent.GetEnumerator()));
        }

        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return ((IEnumerator)(m_AvalonEvent.GetEnumerator()));
        }//IEnumerable_GetEnumerator

        /// <summary>
        /// Non-generic enumeration goes through the public virtual method, so overriding
        /// IEnumerable_GetEnumerator changes it too.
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
            // MemberwiseClone alone would leave both collections sharing one list, so that list is
            // replaced with a new one holding a clone of each event, in the same order.
            XcaliburAvalonEventCollection copiedAvalonEventsCollection = (XcaliburAvalonEventCollection)MemberwiseClone();
            if ((m_AvalonEvent != null))
            {
                // Create a clone collection
                copiedAvalonEventsCollection.m_AvalonEvent = new List<XcaliburAvalonEvent>();
                // Loop to clone
                foreach (XcaliburAvalonEvent item in m_AvalonEvent)
                {
                    // Insert current item
                    copiedAvalonEventsCollection.m_AvalonEvent.Add(((XcaliburAvalonEvent)(item.Clone())));
                }
            }
            return copiedAvalonEventsCollection;
        }//end clone	

        /// <summary>
        /// Returns an empty collection; since the constructor is private, this factory and Clone
        /// are the ways to obtain an instance.
        /// </summary>
        internal static XcaliburAvalonEventCollection FromXcaliburAvalonEventsCollection()
        {
            return new XcaliburAvalonEventCollection();
        }
    }
}
