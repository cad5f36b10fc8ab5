/*
 * Serializable set of fluid quality settings. FluidController sets the solver's maximum particles
 * to NumFluidsInEmitter + 2 and applies the density iterations, substeps and thickness cutoff.
 * Emitters take the material, particle count and radius scale. ToString prints one line per
 * setting, and reading the material's resolution needs FluidMaterial assigned.
 */
using System;
using System.Text;
using UnityEngine;

namespace Classes.Impl.Fluid {
	[Serializable]
	public class FluidQualityPreset {
        public int NumFluidsInEmitter = 120;
        public float RadiusScale = 3.0f;
        public int SolverDensity = 2;
        public int SolverSubsteps = 2;
        public Obi.ObiEmitterMaterialFluid FluidMaterial;
        public float ThicknessCutoff = 2.0f;

        public override string ToString()
        {   
            var sb = new StringBuilder();
            sb.AppendLine("Emitter.NumFluids: " + NumFluidsInEmitter);
            sb.AppendLine("Renderer.RadiusScale: " + RadiusScale);
            sb.AppendLine("Renderer.ThicknessCutoff: " + ThicknessCutoff);
            sb.AppendLine("Solver.Substeps: " + SolverSubsteps);
            sb.AppendLine("Solver.Density: " + SolverDensity);
            sb.AppendLine("Material.Resolution: " + FluidMaterial.resolution);
            
            return sb.ToString();
        }
    }
}
