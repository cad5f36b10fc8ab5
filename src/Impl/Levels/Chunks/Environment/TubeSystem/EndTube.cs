/*
 * The tube at the end of the chain. In Start, its target, written as a percentage, becomes an
 * absolute particle count. When filled, it broadcasts EndTubeFilledEN before the base handling
 * runs.
 */
using UnityEngine;

using Classes.Core;
using Classes.Impl.Fluid;
using System.Linq;

namespace Classes.Impl.Levels.Chunks.Environment.TubeSystem
{
    public class EndTube : InputTube
    {
        /// <summary>
        /// Params: <see cref="EndTube"/> - end tube that just filled.
        /// </summary>
        public const string EndTubeFilledEN = "EndTubeFilled";

        #region --- MonoBehaviour ---
        private void Start()
        {
            if (!RelativeTargetFluidsInside)
            {
                Debug.LogWarning("EndTube: RelativeTargetFluidsInside should be true");
                return;
            }

            // Fluid needed by tubes marked ReduceFluidFromEndTube, end tubes aside, is taken out
            // before the percentage is applied.
            var tubes = FindObjectsOfType<InputTube>().Where(tube => tube.ReduceFluidFromEndTube && !(tube is EndTube));
            int reducedFluidAmount = 0;
            foreach (InputTube tube in tubes)
            {
                reducedFluidAmount += tube.TargetFluidInsideAbsoluteValue;
            }

            // Example: with 500 particles in the emitter, 100 reserved by other tubes and a target
            // of 50, the target becomes 200.
            TargetFluidInside = (int)((FluidController.Instance.ActiveQualityPreset.NumFluidsInEmitter - reducedFluidAmount) * (TargetFluidInside / 100f));


            // Cleared so the value is treated as absolute from now on.
            RelativeTargetFluidsInside = false;

            // Small results are raised to a minimum of 2 particles.
            if (this.TargetFluidInside < 2)
            {
                TargetFluidInside = 2;
            }
        }

        public override void OnTubeFilled()
        {
            GameMessenger.Broadcast(EndTubeFilledEN, this);

            base.OnTubeFilled();
        }
        #endregion
    }
}
