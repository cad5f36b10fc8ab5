// Stand-in for Obi's ObiActor and ObiEmitter: particle slots in a solver, emitted at a rate set by speed, each once.
using System;
using UnityEngine;

namespace Obi
{
    /// <summary>
    /// An actor joins its solver's particle slots when Solver is set, and leaves when unset or destroyed. Particles live only
    /// in a solver: joining starts the actor empty, and a copy (Instantiate) starts outside any solver.
    /// </summary>
    public abstract class ObiActor : MonoBehaviour
    {
        [NonSerialized]
        private ObiSolver solver;
        [NonSerialized]
        private int[] solverIndices = new int[0];

        public ObiSolver Solver
        {
            get { return solver; }
            set
            {
                if (!ReferenceEquals(solver, value))
                {
                    LeaveSolver();
                    solver = value;
                    JoinSolver();
                }
            }
        }

        /// <summary>How many particle slots the actor takes in its solver.</summary>
        protected abstract int SlotCount { get; }

        protected abstract void ClearParticles();

        protected void JoinSolver()
        {
            ClearParticles();
            if (!ReferenceEquals(solver, null))
            {
                solverIndices = solver.Join(this, SlotCount);
            }
        }

        protected void LeaveSolver()
        {
            if (!ReferenceEquals(solver, null))
            {
                solver.Leave(this, solverIndices);
                solverIndices = new int[0];
            }
        }

        protected virtual void OnDestroy()
        {
            Solver = null;
        }
    }

    /// <summary>
    /// While enabled (and active) with speed > 0, the emitter activates ParticlesPerSecondPerSpeed × speed particles a second
    /// (scaled time, counted by its solver's frame) at its position, slot by slot, each slot once, up to NumParticles.
    /// An emitted particle lives (life 1, never ageing) until life[i] is set to 0.
    /// </summary>
    public class ObiEmitter : ObiActor
    {
        public const float ParticlesPerSecondPerSpeed = 20;

        public float speed = 1;
        [NonSerialized]
        public float[] life = new float[0];

        [NonSerialized]
        internal Vector3[] positions = new Vector3[0];
        private int numParticles;
        [NonSerialized]
        private float emitBudget;

        public ObiEmitterMaterial EmitterMaterial { get; set; }

        /// <summary>Setting it empties the emitter (nothing emitted) and resizes its solver slots.</summary>
        public int NumParticles
        {
            get { return numParticles; }
            set
            {
                LeaveSolver();
                numParticles = Math.Max(0, value);
                JoinSolver();
            }
        }

        /// <summary>How many particles have been emitted (dead ones included).</summary>
        [field: NonSerialized]
        public int ActiveParticles { get; private set; }

        protected override int SlotCount => numParticles;

        protected override void ClearParticles()
        {
            life = new float[numParticles];
            positions = new Vector3[numParticles];
            ActiveParticles = 0;
            emitBudget = 0;
        }

        internal bool IsAlive(int index)
        {
            return index < ActiveParticles && life[index] > 0;
        }

        internal void Emit(float deltaTime)
        {
            if (!isActiveAndEnabled || speed <= 0 || ActiveParticles >= numParticles)
            {
                return;
            }

            emitBudget += speed * ParticlesPerSecondPerSpeed * deltaTime;
            while (emitBudget >= 1 && ActiveParticles < numParticles)
            {
                positions[ActiveParticles] = transform.position;
                life[ActiveParticles] = 1;
                ActiveParticles++;
                emitBudget -= 1;
            }
        }
    }
}
