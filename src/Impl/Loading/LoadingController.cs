/*
 * Runs one loading pass over the active scene. The first StartLoadingIfNeeded call collects every
 * LoadingComponent under the scene's root objects, including inactive ones, that reports
 * ShouldLoad, and starts each of them. Update then checks every frame until all collected
 * components report finished, after which IsLoadingFinished is set.
 */
using System.Collections.Generic;
using System.Linq;
using Classes.Core;
using UnityEngine.SceneManagement;

namespace Classes.Impl.Loading
{
    public class LoadingController : SingletonBehaviour<LoadingController>
    {
        public bool IsLoadingStarted { get; private set; }
        public bool IsLoadingActive { get; private set; }
        public bool IsLoadingFinished { get; private set; }

        public List<LoadingComponent> LoadingComponents { get; private set; }

        public void StartLoadingIfNeeded()
        {
            if ( this.IsLoadingStarted )
            {
                return;
            }

            this.IsLoadingStarted = true;
            // LoadingComponents stays null until this first call, and Update reads it only while
            // IsLoadingActive is set.
            this.LoadingComponents = new List<LoadingComponent>();
            SceneManager.GetActiveScene().GetRootGameObjects().ToList().ForEach( g =>
            {
                this.LoadingComponents.AddRange( g.GetComponentsInChildren<LoadingComponent>( true ).Where( 
                    component => component.ShouldLoad ) );
            });

            if ( this.LoadingComponents.Any() )
            {
                foreach ( var c in this.LoadingComponents )
                {
                    c.StartLoading();
                }

                this.IsLoadingActive = true;
            }
            else
            {
                this.IsLoadingActive = false;
                this.IsLoadingFinished = true;
            }
        }
        
        private void Update()
        {
            if ( this.IsLoadingActive )
            {
                if ( this.LoadingComponents.All( c => c.IsLoadingFinished ) )
                {
                    this.IsLoadingActive = false;
                    this.IsLoadingFinished = true;
                }
            }
        }
    }
}
