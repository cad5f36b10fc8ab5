// Stand-in for Obi's native interface class Oni: the contact, grid and constraint structs and the particle grid queries.
using System;
using UnityEngine;

public static class Oni
{
    public struct Contact
    {
        public Vector4 point;
        public float distance;
        /// <summary>The particle's solver index.</summary>
        public int particle;
        /// <summary>The collider's instance id.</summary>
        public int other;
    }

    public struct GridCell
    {
        public Vector3 center;
        public Vector3 size;
    }

    public struct ConstraintParameters
    {
        public int iterations;
    }

    /// <summary>The number of occupied cells of the solver's particle grid (see ObiSolver.CellSize).</summary>
    public static int GetParticleGridSize(IntPtr solver)
    {
        return Obi.ObiSolver.FromHandle(solver).ComputeGrid().Count;
    }

    /// <summary>Fills cells with the occupied grid cells, as many as fit.</summary>
    public static void GetParticleGrid(IntPtr solver, GridCell[] cells)
    {
        var grid = Obi.ObiSolver.FromHandle(solver).ComputeGrid();
        for (int i = 0; i < grid.Count && i < cells.Length; i++)
        {
            cells[i] = grid[i];
        }
    }
}
