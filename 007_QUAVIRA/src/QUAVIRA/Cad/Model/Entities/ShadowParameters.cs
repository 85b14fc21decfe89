namespace QUAVIRA.Cad.Model.Entities
{
    /// <summary>
    /// Shadow parameters.
    /// </summary>
    public class ShadowParameters
    {
        /// <summary>
        /// Gets or sets whether to cast shadows.
        /// </summary>
        /// <value>
        /// The default value is <c>true</c>.
        /// </value>
        public bool CastShadows
        {
            get
            {
                return castShadows;
            }
            set
            {
                castShadows = value;
            }
        }

        /// <summary>
        /// Gets or sets the shadow type.
        /// </summary>
        public LightShadowType ShadowType
        {
            get
            {
                return shadowType;
            }
            set
            {
                shadowType = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the shadow map.
        /// </summary>
        /// <value>
        /// The default value is 256.
        /// </value>
        public ushort ShadowMapSize
        {
            // The map size is an unsigned 16-bit value, so it can range from 0 to 65535; no check
            // enforces any particular size here.
            get
            {
                return shadowMapSize;
            }
            set
            {
                shadowMapSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the shadow map softness.
        /// </summary>
        /// <value>
        /// The default value is 1.
        /// </value>
        public byte ShadowMapSoftness
        {
            // Softness is a single byte, limiting it to 0 through 255; values are stored as given
            // without clamping.
            get
            {
                return shadowMapSoftness;
            }
            set
            {
                shadowMapSoftness = value;
            }
        }

        /// <summary>
        /// Gets or sets the shadow samples.
        /// </summary>
        /// <value>
        /// The default value is 16.
        /// </value>
        public ushort ShadowSamples
        {
            get
            {
                return shadowSamples;
            }
            set
            {
                shadowSamples = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to make shape visible.
        /// </summary>
        /// <value>
        /// The default value is <c>false</c>.
        /// </value>
        public bool ShapeVisible
        {
            get
            {
                return shapeVisible;
            }
            set
            {
                shapeVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended light shape.
        /// </summary>
        /// <value>
        /// The default value is <see cref="Entities.ExtendedLightShape.Sphere"/>.
        /// </value>
        public ExtendedLightShape ExtendedLightShape
        {
            get
            {
                return extendedLightShape;
            }
            set
            {
                extendedLightShape = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended light length.
        /// </summary>
        /// <value>
        /// The default value is 0.
        /// </value>
        public double ExtendedLightLength
        {
            get
            {
                return extendedLightLength;
            }
            set
            {
                extendedLightLength = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended light width.
        /// </summary>
        /// <value>
        /// The default value is 0.
        /// </value>
        public double ExtendedLightWidth
        {
            get
            {
                return extendedLightWidth;
            }
            set
            {
                extendedLightWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended light radius.
        /// </summary>
        /// <value>
        /// The default value is 0.
        /// </value>
        public double ExtendedLightRadius
        {
            get
            {
                return extendedLightRadius;
            }
            set
            {
                extendedLightRadius = value;
            }
        }

        /// <summary>
        /// Copy the values from <paramref name="from"/>.
        /// </summary>
        public void CopyFrom(ShadowParameters from)
        {
            // Every field is copied, including the enum shape and the three extent sizes; a field
            // added later must be copied here too or copies keep its default.
            castShadows = from.castShadows;
            shadowType = from.shadowType;
            shadowMapSize = from.shadowMapSize;
            shadowMapSoftness = from.shadowMapSoftness;
            shadowSamples = from.shadowSamples;
            shapeVisible = from.shapeVisible;
            extendedLightShape = from.extendedLightShape;
            extendedLightLength = from.extendedLightLength;
            extendedLightWidth = from.extendedLightWidth;
            extendedLightRadius = from.extendedLightRadius;
        }
        
        /// <summary>
        /// These initial values match the defaults documented on the properties: shadows on, a 256
        /// map, softness 1, 16 samples and a sphere shape; the shadow type starts at the enum's
        /// zero value.
        /// </summary>
        private bool castShadows = true;
        private LightShadowType shadowType;
        private ushort shadowMapSize = 256;
        private byte shadowMapSoftness = 1;
        private ushort shadowSamples = 16;
        private bool shapeVisible;
        /// <summary>
        /// Length, width and radius start at zero, so a fresh instance describes an extended light
        /// with no size until a caller sets them.
        /// </summary>
        private double extendedLightLength;
        private double extendedLightWidth;
        private double extendedLightRadius;
        private ExtendedLightShape extendedLightShape = Entities.ExtendedLightShape.Sphere;
    }
}
