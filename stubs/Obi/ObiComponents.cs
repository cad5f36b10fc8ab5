// Stand-in for Obi's other components and materials (colliders, force zone, renderers, foam, advector): they keep state.
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    public class ObiCollider2D : MonoBehaviour
    {
        public Collider2D SourceCollider { get; set; }
    }

    public class ObiRigidbody2D : MonoBehaviour
    {
    }

    public class ObiAmbientForceZone : MonoBehaviour
    {
        public float intensity;
    }

    public class ObiParticleRenderer : MonoBehaviour
    {
        public float radiusScale = 1;
    }

    /// <summary>
    /// Keeps its settings only: Obi's fluid renderer draws the fluid from its particle renderers,
    /// while this one draws nothing.
    /// </summary>
    public class ObiSimpleFluidRenderer : MonoBehaviour
    {
        public List<ObiParticleRenderer> particleRenderers = new List<ObiParticleRenderer>();
        public Material fluidMaterial;
        public float thicknessCutoff = 1.2f;
    }

    public class ObiFoamGenerator : MonoBehaviour
    {
    }

    public class ParticleAdvector : MonoBehaviour
    {
    }

    public abstract class ObiEmitterMaterial : ScriptableObject
    {
        public float resolution = 1;
    }

    public class ObiEmitterMaterialFluid : ObiEmitterMaterial
    {
    }
}
