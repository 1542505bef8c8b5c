namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// Interface to the autosampler, typically used as part of the
    /// auxiliary information associated with a raw data file.
    /// </summary>
    public class AutoSampler
    {
        /// <summary>
        /// Shape of vial trays currently supported.
        /// </summary>
        public enum TrayShapeType
        {
            /// <summary>
            /// Rectangular trays that contain slots in regular rows and columns.
            /// </summary>
            Rectangular,

            /// <summary>
            /// Circular trays that contain slots in a circular configuration.
            /// </summary>
            Circular,

            /// <summary>
            /// Pseudo-rectangular trays that contain slots in a staggered configuration with
            /// more rows than columns.
            /// </summary>
            StaggeredOdd,

            /// <summary>
            /// Pseudo-rectangular trays that contain slots in a staggered configuration with
            /// more columns than rows.
            /// </summary>
            StaggeredEven,

            /// <summary>
            /// Unknown tray shape.
            /// </summary>
            Unknown,

            /// <summary>
            /// Placeholder for illegal tray shape.
            /// </summary>
            Illegal
        }

        /// <summary>
        /// All position and size fields use -1 to mean "not set"; see the parameterless
        /// constructor.
        /// </summary>
        private int m_trayIndex;
        private int m_vialIndex;
        private int m_vialsPerTray;
        private int m_vialsPerTrayX;
        private int m_vialsPerTrayY;
        private TrayShapeType m_trayShape;
        private string m_trayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoSampler"/> class.
        /// </summary>
        /// <param name="autoSampler"><em>AutoSampler</em> instance to clone.</param>
        public AutoSampler(AutoSampler autoSampler)
        {
            // A null source leaves every field at zero and the tray shape at its first member,
            // Rectangular, unlike the parameterless constructor, which uses -1 and Unknown.
            if (autoSampler != null)
            {
                m_trayIndex = autoSampler.m_trayIndex;
                m_vialIndex = autoSampler.m_vialIndex;
                m_vialsPerTray = autoSampler.m_vialsPerTray;
                m_vialsPerTrayX = autoSampler.m_vialsPerTrayX;
                m_vialsPerTrayY = autoSampler.m_vialsPerTrayY;
                m_trayShape = autoSampler.m_trayShape;
                // Both branches give the same result; strings are immutable, so sharing the
                // reference is enough.
                if (autoSampler.m_trayName == null)
                {
                    m_trayName = null;
                }
                else
                {
                    m_trayName = autoSampler.m_trayName;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoSampler"/> class.
        /// </summary>
        public AutoSampler()
        {
            m_trayIndex = -1;
            m_vialIndex = -1;
            m_vialsPerTray = -1;
            m_vialsPerTrayX = -1;
            m_vialsPerTrayY = -1;
            m_trayShape = TrayShapeType.Unknown;
        }

        /// <summary>
        /// Gets or sets the 0-based tray index.
        /// </summary>
        /// 
        /// <value>
        /// Tray index.
        /// </value>
        public int TrayIndex
        {
            get
            {
                return m_trayIndex;
            }

            set
            {
                m_trayIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the 0-based vial index.
        /// </summary>
        /// 
        /// <value>
        /// Vial index.
        /// </value>
        public int VialIndex
        {
            get
            {
                return m_vialIndex;
            }

            set
            {
                m_vialIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the total number of positions in the vial tray.
        /// </summary>
        /// 
        /// <value>
        /// Total number of vial positions.
        /// </value>
        public int VialsPerTray
        {
            get
            {
                return m_vialsPerTray;
            }

            set
            {
                m_vialsPerTray = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of vial positions along the tray's X (width) axis.
        /// </summary>
        /// 
        /// <value>
        /// Vial positions along the tray's X axis.
        /// </value>
        public int VialsPerTrayX
        {
            get
            {
                return m_vialsPerTrayX;
            }

            set
            {
                m_vialsPerTrayX = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of vial positions along the tray's Y (length) axis.
        /// </summary>
        /// 
        /// <value>
        /// Vial positions along the tray's Y axis.
        /// </value>
        public int VialsPerTrayY
        {
            get
            {
                return m_vialsPerTrayY;
            }

            set
            {
                m_vialsPerTrayY = value;
            }
        }

        /// <summary>
        /// Gets or sets the shape of the vial tray.
        /// </summary>
        /// 
        /// <value>
        /// A <em>TrayShapeType</em> value specifying the shape of the tray.
        /// </value>
        public TrayShapeType TrayShape
        {
            get
            {
                return m_trayShape;
            }

            set
            {
                m_trayShape = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the tray.
        /// </summary>
        /// 
        /// <value>
        /// The name of the tray.
        /// </value>
        public string TrayName
        {
            get
            {
                // Null passes through unchanged; no empty-string default is substituted.
                if (m_trayName == null)
                {
                    return null;
                }

                return m_trayName;
            }

            set
            {
                if (value == null)
                {
                    m_trayName = null;
                }
                else
                {
                    m_trayName = value;
                }
            }
        }
    }
}
