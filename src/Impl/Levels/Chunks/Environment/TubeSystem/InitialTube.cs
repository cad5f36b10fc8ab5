/*
 * The output tube that starts a level's fluid; FindInScene returns one active instance, or null if
 * there is none.
 */
using UnityEngine;

using Classes.Core;

namespace Classes.Impl.Levels.Chunks.Environment.TubeSystem
{
    public class InitialTube : OutputTube
    {
        public static InitialTube FindInScene()
        {
            return FindObjectOfType<InitialTube>();
        }
    }
}
