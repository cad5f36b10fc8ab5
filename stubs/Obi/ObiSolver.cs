// Stand-in for Obi's ObiSolver: the particle slots of its emitters, a coarse particle grid, and contacts handed in by the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    /// <summary>
    /// No fluid simulation: each frame (LateUpdate) the joined emitters emit, the contacts handed in since the last frame
    /// are raised in one OnCollision, then OnFrameEnd.
    /// </summary>
    public class ObiSolver : MonoBehaviour
    {
        public struct ParticleInActor
        {
            public ObiActor actor;
            public int indexInActor;
        }

        public class ObiCollisionEventArgs : EventArgs
        {
            public List<Oni.Contact> contacts = new List<Oni.Contact>();
        }

        /// <summary>The particle grid's cell edge, in world units.</summary>
        public const float CellSize = 0.5f;

        private static readonly Dictionary<IntPtr, ObiSolver> handles = new Dictionary<IntPtr, ObiSolver>();

        // Kept as set; the stand-in neither caps particles nor iterates.
        public int maxParticles = 5000;
        public uint substeps = 1;
        public Oni.ConstraintParameters densityConstraintParameters;

        /// <summary>Solver particle index -> its actor and index there; a free slot has no actor.</summary>
        [NonSerialized]
        public ParticleInActor[] particleToActor = new ParticleInActor[0];

        public event EventHandler<ObiCollisionEventArgs> OnCollision;
        public event EventHandler OnFrameEnd;

        // Runtime state: a copy (Instantiate) starts without emitters or contacts.
        [NonSerialized]
        private readonly List<ObiEmitter> emitters = new List<ObiEmitter>();
        [NonSerialized]
        private readonly List<Oni.Contact> pendingContacts = new List<Oni.Contact>();

        /// <summary>The handle the Oni functions take.</summary>
        public IntPtr OniSolver
        {
            get
            {
                var handle = new IntPtr(GetInstanceID());
                handles[handle] = this;
                return handle;
            }
        }

        internal static ObiSolver FromHandle(IntPtr handle)
        {
            return handles[handle];
        }

        /// <summary>
        /// Up to count live particles (lowest solver index first, each once per frame) touch the collider: they move to its
        /// world position and their contacts (distance 0, other = the collider's instance id) are raised next frame.
        /// Returns how many were handed.
        /// </summary>
        public int HandContacts(Collider2D collider, int count)
        {
            Vector3 point = collider.transform.position;
            int handed = 0;
            for (int i = 0; i < particleToActor.Length && handed < count; i++)
            {
                var slot = particleToActor[i];
                var emitter = slot.actor as ObiEmitter;
                if (emitter == null || !emitter.IsAlive(slot.indexInActor) || pendingContacts.Exists(c => c.particle == i))
                {
                    continue;
                }

                emitter.positions[slot.indexInActor] = point;
                pendingContacts.Add(new Oni.Contact { point = point, distance = 0, particle = i, other = collider.GetInstanceID() });
                handed++;
            }

            return handed;
        }

        /// <summary>Gives the actor count free particle slots.</summary>
        internal int[] Join(ObiActor actor, int count)
        {
            if (actor is ObiEmitter emitter)
            {
                emitters.Add(emitter);
            }

            var indices = new int[count];
            int next = 0;
            for (int i = 0; i < count; i++)
            {
                while (next < particleToActor.Length && !ReferenceEquals(particleToActor[next].actor, null))
                {
                    next++;
                }

                if (next == particleToActor.Length)
                {
                    Array.Resize(ref particleToActor, Math.Max(16, particleToActor.Length * 2));
                }

                particleToActor[next] = new ParticleInActor { actor = actor, indexInActor = i };
                indices[i] = next++;
            }

            return indices;
        }

        internal void Leave(ObiActor actor, int[] indices)
        {
            emitters.Remove(actor as ObiEmitter);
            foreach (int i in indices)
            {
                particleToActor[i] = default(ParticleInActor);
            }

            pendingContacts.RemoveAll(c => ReferenceEquals(particleToActor[c.particle].actor, null));
        }

        /// <summary>The occupied cells (CellSize squares) around live particles, in particle order.</summary>
        internal List<Oni.GridCell> ComputeGrid()
        {
            var cells = new List<Oni.GridCell>();
            var occupied = new HashSet<(int, int)>();
            foreach (var emitter in emitters)
            {
                // A destroyed emitter that never woke leaves no OnDestroy to free its slots.
                if (emitter == null)
                {
                    continue;
                }

                for (int i = 0; i < emitter.ActiveParticles; i++)
                {
                    var p = emitter.positions[i];
                    var key = ((int)Math.Floor(p.x / CellSize), (int)Math.Floor(p.y / CellSize));
                    if (emitter.IsAlive(i) && occupied.Add(key))
                    {
                        cells.Add(new Oni.GridCell
                        {
                            center = new Vector3((key.Item1 + 0.5f) * CellSize, (key.Item2 + 0.5f) * CellSize, 0),
                            size = new Vector3(CellSize, CellSize, CellSize)
                        });
                    }
                }
            }

            return cells;
        }

        private void LateUpdate()
        {
            foreach (var emitter in emitters.ToArray())
            {
                emitter.Emit(Time.deltaTime);
            }

            if (pendingContacts.Count > 0)
            {
                var args = new ObiCollisionEventArgs();
                args.contacts.AddRange(pendingContacts);
                pendingContacts.Clear();
                OnCollision?.Invoke(this, args);
            }

            OnFrameEnd?.Invoke(this, EventArgs.Empty);
        }

        private void OnDestroy()
        {
            handles.Remove(new IntPtr(GetInstanceID()));
        }
    }
}
