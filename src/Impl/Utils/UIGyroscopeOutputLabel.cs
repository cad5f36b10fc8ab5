/*
 * Debug label that writes the device gyroscope's attitude, gravity, rotation rate and user
 * acceleration to a Text every frame. It optionally rotates an image on Z, either to the
 * gyroscope's raw attitude or to the fluid controller's wind rotation.
 */
using Classes.Core.Utils.Extensions;
using Classes.Impl.Fluid;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Utils
{
    public class UIGyroscopeOutputLabel : MonoBehaviour
    {
        public UnityEngine.UI.Text Text;

        public Image RotationVisualization;

        private void Awake()
        {
            // Turns the gyroscope on once at startup so Update has readings to show.
            Input.gyro.enabled = true;
        }

        private void Update()
        {
            // Forces the label visible each frame, even when only the disabled message is shown.
            Text.enabled = true;

            // Gyroscope can be unavailable or switched off after Awake; the label then shows a
            // message and the visualization is not updated.
            if (!Input.gyro.enabled)
            {
                Text.text = "Gyroscope Disabled";
                return;
            }

            var sb = new StringBuilder();

            sb.AppendLine("att: " + Input.gyro.attitude.ToString());
            sb.AppendLine("atte: " + Input.gyro.attitude.eulerAngles.ToString());

            sb.AppendLine("g: " + Input.gyro.gravity.ToString());
            sb.AppendLine("rotRate: " + Input.gyro.rotationRate + " " + Input.gyro.rotationRateUnbiased);
            sb.AppendLine("ua:" + Input.gyro.userAcceleration.ToString());

            Text.text = sb.ToString();

            if (RotationVisualization != null)
            {
                // When the controller reports gyroscope wind force as unsupported, the raw
                // attitude Z angle is shown; otherwise the controller's
                // FakeFluidWindGyroscopeRotation is used.
                if (!FluidController.Instance.IsGyroscopeWindForceSupported)
                {
                    RotationVisualization.transform.SetRotationZ(Input.gyro.attitude.eulerAngles.z);
                }
                else
                {
                    RotationVisualization.transform.SetRotationZ(FluidController.Instance.FakeFluidWindGyroscopeRotation);
                }
            }
        }
    }
}
