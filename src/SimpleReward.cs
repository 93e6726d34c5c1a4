/*
 * Shows a reward's icon, background and quantity text, optionally on the UI sorting layer, and
 * records its name and family.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using TMPro;
using UnityEngine;

public class SimpleReward : BaseReward
{
	public SpriteRenderer icon;
	public SpriteRenderer background;
    public MeshRenderer quantityMesh;
    public TextMeshPro quantityText;
	public LocalizeNonRomanicSelector3D quantitySelector;

	private Animator animator;

    public void SetReward(string _rewardName, int quantity, string _family, bool isUI = false)
    {
		if (isUI)
		{
			this.icon.sortingLayerName = "UI";
			this.background.sortingLayerName = "UI";
			this.quantityMesh.sortingLayerName = "UI";
			// The quantity text gets order 1 on the UI layer so it draws above renderers left at a
			// lower order.
			this.quantityMesh.sortingOrder = 1;
		}
        SetQuantity(_rewardName, quantity);
        this.family = _family;
        this.rewardName = _rewardName;
    }

	public void SetTrigger(string trigger)
	{
		if (animator == null)
		{
			// The Animator is fetched only on first use and cached.
			animator = GetComponent<Animator>();
		}
		animator.SetTrigger(trigger);
	}

	void SetQuantity(string _rewardName, int quantity)
	{
		var text = string.Empty;
		switch (_rewardName)
		{
			case "Coins":
				text = quantity.ToString();
				break;

			case "Xp":
				text = quantity.ToString();
				break;

			// Unlimited lives is shown as a period built from minutes; every other name shows the
			// plain number.
			case "Unlimitedlives":
				text = TextUnlimitedLives(quantity);
				break;

			default:
				text = quantity.ToString();
				break;
		}

		// The localizing selector takes precedence; quantityText is only written when no selector
		// is set.
		if (quantitySelector != null)
		{
			quantitySelector.text = text;
		}
		else
		{
			quantityText.text = text;
		}
	}

	private string TextUnlimitedLives(int quantity)
	{	
		return RenneZoUtils.Instance.GetPeriodStringFromMinutes(quantity);
	}

}
