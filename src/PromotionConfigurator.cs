/*
 * Passes the same promotion data to every action in the actions array, in array order.
 */
using UnityEngine;

public class PromotionConfigurator : MonoBehaviour
{
	public AbstractPromotionAction[] actions;

	

	public void InitComponent(Core.Json.SwrvePromotionJson _promotion)
	{
		for(int i = 0 , count= actions.Length; i < count; i ++)
		{
			actions[i].InitComponent(_promotion);
		}
	}
}
