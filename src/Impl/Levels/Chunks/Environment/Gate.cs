/*
 * A barrier drawn as a line between two anchors, with a child BoxCollider2D named "Collider" laid
 * along that line. Awake marks the gate closed. A few frames after Start, the line and collider
 * are rebuilt from the anchors' world positions. Open removes the collider, shrinks the line over
 * half a second, plays the effects and broadcasts GateOpenedEN. OpenNow does the same at once,
 * without animation or effects. When the chunk is flipped, the collider's x scale is mirrored.
 */
using DG.Tweening;

using UnityEngine;

using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.Sound;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Fluid;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;

namespace Classes.Impl.Levels.Chunks.Environment
{
    public class Gate : LevelItemBase
    {
        /// <summary>
        /// Params: <see cref="Gate"/> - gate that just opened.
        /// </summary>
        public const string GateOpenedEN = "GateOpened";
        public LineRenderer LineRenderer;
        public GameObject Anchor1;
        public GameObject Anchor2;

        public BlinkEffect.BlinkInfo OpenBlink;
        public SoundData OpenSound;

        public override bool IsCollisionDetectionEnabled
        {
            get
            {
                return false;
            }
        }

        public override void OnChunkFlippedByXAxis()
        {
            // The collider is found by its exact child name; Open, OpenNow and
            // UpdateLineRendererPointsAndCollision all rely on that name.
            Transform collider = transform.Find("Collider");
            if (collider != null)
            {
                // This negates the current scale instead of forcing a sign, so every flip event
                // toggles it; the base call then handles FlipXKeepScaleObjects.
                collider.transform.SetScaleX(-collider.transform.GetScaleX());
            }

            base.OnChunkFlippedByXAxis();
        }

        /// <summary>
        /// Indicates whether this Gate is closed, or already opened.
        /// </summary>
        public bool IsClosed { get; private set; }

        public void Open()
        {
            // After the first call the gate is open, so repeated calls return early and
            // GateOpenedEN is broadcast only once.
            if (!IsClosed)
            {
                return;
            }

            IsClosed = false;

            Transform collider = transform.Find("Collider");
            if (collider != null)
            {
                Destroy(collider.gameObject);
            }

            if(LineRenderer != null)
            {
                // Tweens the width from its current value to 0 over 0.5 seconds and then hides the
                // line. The callback checks for null because the line may have been destroyed
                // before the tween ends.
                DOTween.To(()=>LineRenderer.widthMultiplier, (float value)=> LineRenderer.widthMultiplier = value, 0, 0.5f).SetEase(Ease.Linear).OnComplete(()=>
                {
                    if(LineRenderer !=null)
                        LineRenderer.gameObject.SetActive(false);
                });
            }
            

            SoundController.Instance.Play(OpenSound);
            GameEffectsBase.GetEffectInstanceInInstance<BlinkEffect>().Play(OpenBlink);
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            GameMessenger.Broadcast(GateOpenedEN, this);
        }

        public void OpenNow()
        {
            if (!IsClosed)
            {
                return;
            }

            IsClosed = false;

            Transform collider = transform.Find("Collider");
            if (collider != null)
            {
                Destroy(collider.gameObject);
            }

            if (LineRenderer != null)
            {
                LineRenderer.gameObject.SetActive(false);
            }

            GameMessenger.Broadcast(GateOpenedEN, this);
        }

        [ContextMenu("UpdateLineAndCollision")]
        public void UpdateLineRendererPointsAndCollision()
        {
            if (LineRenderer == null || Anchor1 == null || Anchor2 == null || transform == null)
            {
                return;
            }

            Vector3 pos1 = Anchor1.transform.position;
            Vector3 pos2 = Anchor2.transform.position;
            LineRenderer.SetPosition(0, Anchor1.transform.position);
            LineRenderer.SetPosition(1, Anchor2.transform.position);

            Transform colliderChild = transform.Find("Collider");
            // An existing "Collider" child with a BoxCollider2D is reused. Otherwise a new object
            // with that name is created and then parented below, so later Find calls locate it.
            BoxCollider2D collider = (colliderChild != null && colliderChild.GetComponent<BoxCollider2D>() != null) ? colliderChild.GetComponent<BoxCollider2D>() : new GameObject("Collider").AddComponent<BoxCollider2D>();
            if (collider == null)
            {
                return;
            }

            collider.transform.parent = transform;
            collider.transform.rotation = Quaternion.identity;

            // calculate distance
            float distance = Vector3.Distance(pos1, pos2);
            // The length equals the distance between the anchors and the thickness is fixed:
            // anchors at (0,0) and (3,4) give a size of (5, 0.022), centred at (1.5, 2).
            collider.size = new Vector2(distance, 0.022f);
            Vector3 pos = (pos1 + pos2) / 2.0f;
            collider.transform.position = (pos);
            // Only the local z is reset to 0, so the collider lies in the gate's plane.
            collider.transform.localPosition = new Vector3(collider.transform.localPosition.x, collider.transform.localPosition.y, 0);




            float angle;
            float dy = Mathf.Abs(pos1.y - pos2.y);
            float dx = Mathf.Abs(pos1.x - pos2.x);
            // The slope is taken as a positive value first and given its sign by the check below.
            // For (0,0) to (3,4) it is 4/3, which becomes about 53.13 degrees after Atan.
            angle = dy / dx;
            // A line that falls from left to right, such as (3,0) to (0,4), gets a negative slope
            // and so about -53.13 degrees.
            if ((pos1.y < pos2.y && pos1.x > pos2.x) || (pos2.y < pos1.y && pos2.x > pos1.x))
            {
                angle = -angle;
            }

            angle = Mathf.Rad2Deg * Mathf.Atan(angle);

            collider.transform.Rotate(0, 0, angle);


            // Sets the absolute rotation, so the result does not depend on the collider's earlier
            // rotation.
            collider.transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        protected override void Awake()
        {
            // Each gate starts closed. LineRenderer must be assigned, because it is used here
            // without a null check. The width is reset to 1 so the line is fully drawn.
            IsClosed = true;

            LineRenderer.gameObject.SetActive(true);
            LineRenderer.widthMultiplier = 1;

            base.Awake();
        }

        private void Start()
        {
            // Building from the anchors' world positions a few frames later lets the result
            // include changes made by then, such as the chunk's placement or its x-flip scale.
            GameScheduler.ScheduleInNextFrame(UpdateLineRendererPointsAndCollision, 3); // if 2 - not enough
        }
    }
}
