/*
 * Keeps the player's currency balance in the game database, broadcasts a message when it changes,
 * adds one per collected gem and subtracts item prices on purchase.
 */
using Classes.Core;
using Classes.Core.Storage;
using Classes.Impl.Customization;
using Classes.Impl.Levels.Chunks.Environment;

namespace Classes.Impl.VirtualCurrency
{
	public class VirtualCurrencyController : SingletonBehaviour<VirtualCurrencyController>
	{
		public const string AmountChangedEN = "VirtualCurrencyAmountChanged";
		public int Amount
		{
			get { return GameDatabaseController.VirtualCurrencyAmount; }
			set
			{
				var prevValue = GameDatabaseController.VirtualCurrencyAmount;
				if(prevValue == value) return;
				
				// A negative value clamps to zero, so the broadcast below fires only when the
				// stored value really moves: a balance of 0 set to -5 stays 0 with no message.
				if (value < 0) value = 0;
				GameDatabaseController.VirtualCurrencyAmount = value;

				if(prevValue != value)
					GameMessenger.Broadcast(AmountChangedEN);
			}
		}

		private void InitializeGemsInteraction()
		{
			// Each collected gem adds one unit through the Amount setter.
			GameMessenger.AddEventListener<Gem>(Gem.CollectedEN, gem => Amount++);
		}

		public bool IsEnoughCurrencyToPurchaseItem(CustomizationItemBase item)
		{
			return Amount >= item.Gems;
		}

		public void PurchaseItem(CustomizationItemBase item)
		{
			// The balance is not checked here, so a price above the balance leaves zero.
			Amount -= item.Gems;
		}

		private void Awake()
		{
			InitializeGemsInteraction();
		}
	}
}
