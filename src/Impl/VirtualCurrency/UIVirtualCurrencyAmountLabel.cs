/*
 * Shows the current currency amount in the Text on this object and refreshes it on each
 * amount-change broadcast while enabled.
 */
using Classes.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.VirtualCurrency
{
	public class UIVirtualCurrencyAmountLabel : MonoBehaviour
	{
		public Text UIText { get; private set; }
		
		public void UpdateText()
		{
			// The Text is looked up on first use, so whichever call comes first finds it.
			if(UIText == null)
				UIText = GetComponent<Text>();

			UIText.text = VirtualCurrencyController.Instance.Amount.ToString();
		}


		private void OnEnable()
		{
			UpdateText();
			GameMessenger.AddEventListener(VirtualCurrencyController.AmountChangedEN, UpdateText);
		}

		private void OnDisable()
		{
			// Removing the same handler stops a disabled label from reacting to broadcasts.
			GameMessenger.RemoveEventListener(VirtualCurrencyController.AmountChangedEN, UpdateText);
		}

		private void Awake()
		{
			UpdateText();
		}
	}
}
