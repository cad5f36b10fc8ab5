/*
 * Marks an object as part of scene loading: the base start only flags it as started, and it counts
 * as finished once a subclass calls OnLoadingFinished.
 */
using UnityEngine;

namespace Classes.Impl.Loading
{
    public class LoadingComponent : MonoBehaviour
    {
        public bool IsLoadingStarted { get; private set; }
        public bool IsLoadingFinished { get; private set; }
        public virtual bool ShouldLoad => true;
        
        public virtual void StartLoading()
        {
            this.IsLoadingStarted = true;
        }

        protected void OnLoadingFinished()
        {
            this.IsLoadingFinished = true;
        }
    }
}
